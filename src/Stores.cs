/*
 * Two Unity components handle what the game keeps between sessions. PersistenceMgr keeps player
 * settings and progress in an encrypted ES2 file, all.txt. On Start it moves any older PlayerPrefs
 * keys into that file and deletes them. It also writes battle snapshots to asg.txt and dbv.txt by
 * passing one shared writer to each subsystem reached through The.One, and each subsystem writes
 * its own tagged values. The two Valid...SaveExists properties confirm that every tag a snapshot
 * needs is present before a resume is offered. MedalMgr tracks per-battle medal conditions through
 * event handlers, takes part in those snapshots under "mm-" tags, and at battle end adds earned
 * medals to a per-opponent record kept in PlayerPrefs as comma-joined strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The persistence manager.
/// </summary>
public class PersistenceMgr : MonoBehaviour 
{
	/// <summary>
	/// Appended as the password query parameter to every all.txt path, so LoadPrefs, the migration
	/// saves and SavePrefs must all use this same value. asg.txt and dbv.txt are opened without it
	/// and without the encrypt parameter.
	/// </summary>
	private const string ep1 = "SAVE_FILE_PASSWORD_PLACEHOLDER";
	
	public string currentLogFile { get; set; }
	public bool isTurboMode { get; set; }
	public bool unlockAllEnemies { get; set; }
	public bool payAnyNumeral { get; set; }
	public bool pacifistCommanders { get; set; }
	public bool credits { get; set; }
	public bool editedDeck2 { get; set; }
	public bool editedDeck3 { get; set; }
	public bool tutorialPointsGot { get; set; }
	/// <summary>
	/// Starts at 1 rather than 0 in Awake, and the legacy migration also falls back to 1.
	/// </summary>
	public int deckEditorOverviewStep { get; set; }
	/// <summary>
	/// LoadPrefs replaces this list outright, either from all.txt or from the legacy string, and
	/// never merges the two.
	/// </summary>
	public List<string> ownedSkus { get; set; }
	
	public int xp { get; set; }
	
	/// <summary>
	/// Unity calls Awake before Start, so these defaults are in place before LoadPrefs runs. Any
	/// value missing from both all.txt and PlayerPrefs keeps the value set here.
	/// </summary>
	public void Awake()
	{
		this.currentLogFile = "calculords1.log.csv";
		this.isTurboMode = false;
		this.unlockAllEnemies = false;
		this.payAnyNumeral = false;
		this.pacifistCommanders = false;
		this.credits = false;
		this.editedDeck2 = false;
		this.editedDeck3 = false;
		this.tutorialPointsGot = false;
		this.deckEditorOverviewStep = 1;
		this.ownedSkus = new List<string>();
		this.xp = 0;
	}
	
	public void Start()
	{
		LoadPrefs();
	}
	
	/// <summary>
	/// Reads all.txt first, then lets each legacy PlayerPrefs key override the loaded value. Each
	/// migrated value is saved into all.txt under the same tag SavePrefs uses, and the old key is
	/// then deleted, so the migration happens once per key. Each tag is read only when TagExists
	/// reports it, so a file written before a field existed leaves that field at its Awake default.
	/// </summary>
	public void LoadPrefs()
	{
		if( ES2.Exists( "all.txt" ) )
		{
			// Uses the same encrypt and password parameters as SavePrefs. The file can only be
			// read back with the settings it was written with.
			using( ES2Reader reader = ES2Reader.Create("all.txt?encrypt=true&password="+ep1) )
			{
				if( reader.TagExists("clfl") ) this.currentLogFile = reader.Read<string>("clfl");
				if( reader.TagExists("itbm") ) this.isTurboMode = reader.Read<bool>("itbm");
				if( reader.TagExists("uale") ) this.unlockAllEnemies = reader.Read<bool>("uale");
				if( reader.TagExists("panm") ) this.payAnyNumeral = reader.Read<bool>("panm");
				if( reader.TagExists("pcms") ) this.pacifistCommanders = reader.Read<bool>("pcms");
				if( reader.TagExists("sawe") ) this.credits = reader.Read<bool>("sawe");
				if( reader.TagExists("edtw") ) this.editedDeck2 = reader.Read<bool>("edtw");
				if( reader.TagExists("edth") ) this.editedDeck3 = reader.Read<bool>("edth");
				if( reader.TagExists("gtup") ) this.tutorialPointsGot = reader.Read<bool>("gtup");
				if( reader.TagExists("deos") ) this.deckEditorOverviewStep = reader.Read<int>("deos");
				if( reader.TagExists("owsk") ) this.ownedSkus = reader.ReadList<string>("owsk");
				if( reader.TagExists("epts") ) this.xp = reader.Read<int>("epts");
			}
		}
		
		if( PlayerPrefs.HasKey( "current_log_file" ) )
		{
			this.currentLogFile = PlayerPrefs.GetString("current_log_file");
			
			// Saving before deleting the key means an interruption between the two steps leaves
			// the value in at least one place. The next run then simply migrates it again.
			ES2.Save( this.currentLogFile, "all.txt?encrypt=true&tag=clfl&password="+ep1 );
			PlayerPrefs.DeleteKey("current_log_file");
		}
		
		if( PlayerPrefs.HasKey( "turbo_mode" ) )
		{
			// Legacy booleans were stored as ints. Only 1 reads as true; 0, 2 or any other value
			// reads as false.
			this.isTurboMode = (PlayerPrefs.GetInt("turbo_mode") == 1);
			
			ES2.Save( this.isTurboMode, "all.txt?encrypt=true&tag=itbm&password="+ep1 );
			PlayerPrefs.DeleteKey("turbo_mode");
		}
		
		if( PlayerPrefs.HasKey( "credits" ) )
		{
			this.credits = (PlayerPrefs.GetInt("credits") == 1);
			
			ES2.Save( this.credits, "all.txt?encrypt=true&tag=sawe&password="+ep1 );
			PlayerPrefs.DeleteKey("credits");
		}
		
		if( PlayerPrefs.HasKey( "player1_deck2_edited" ) )
		{
			this.editedDeck2 = (PlayerPrefs.GetInt("player1_deck2_edited") == 1);
			
			ES2.Save( this.editedDeck2, "all.txt?encrypt=true&tag=edtw&password="+ep1 );
			PlayerPrefs.DeleteKey("player1_deck2_edited");
		}
		
		if( PlayerPrefs.HasKey( "player1_deck3_edited" ) )
		{
			this.editedDeck3 = (PlayerPrefs.GetInt("player1_deck3_edited") == 1);
			
			ES2.Save( this.editedDeck3, "all.txt?encrypt=true&tag=edth&password="+ep1 );
			PlayerPrefs.DeleteKey("player1_deck3_edited");
		}
		
		if( PlayerPrefs.HasKey( "tutorial_pts" ) )
		{
			this.tutorialPointsGot = (PlayerPrefs.GetInt("tutorial_pts") == 1);
			
			ES2.Save( this.tutorialPointsGot, "all.txt?encrypt=true&tag=gtup&password="+ep1 );
			PlayerPrefs.DeleteKey("tutorial_pts");
		}
		
		if( PlayerPrefs.HasKey( "deck_editor_tutorial_step" ) )
		{
			// HasKey has already confirmed the key, so the stored int is returned and the fallback
			// of 1 does not come into play here.
			this.deckEditorOverviewStep = PlayerPrefs.GetInt("deck_editor_tutorial_step", 1);
			
			ES2.Save( this.deckEditorOverviewStep, "all.txt?encrypt=true&tag=deos&password="+ep1 );
			PlayerPrefs.DeleteKey("deck_editor_tutorial_step");
		}
		
		if( PlayerPrefs.HasKey( "player1_xp" ) )
		{
			this.xp = PlayerPrefs.GetInt("player1_xp");
			
			ES2.Save( this.xp, "all.txt?encrypt=true&tag=epts&password="+ep1 );
			PlayerPrefs.DeleteKey("player1_xp");
		}
		
		if( PlayerPrefs.HasKey( "owned_skus" ) )
		{
			// The legacy SKU list is one comma-separated string, so "a,b" becomes ["a","b"]. Split
			// keeps empty pieces, so an empty stored string gives a list with one empty entry.
			string[] ownedSKUsArray = (PlayerPrefs.GetString("owned_skus")).Split( new char[] {','} );
			this.ownedSkus = new List<string>();
			for(int i = 0; i < ownedSKUsArray.Length; i++)
			{
				this.ownedSkus.Add( ownedSKUsArray[i] );
			}
			
			ES2.Save( this.ownedSkus, "all.txt?encrypt=true&tag=owsk&password="+ep1 );
			PlayerPrefs.DeleteKey("owned_skus");
		}
		
		// obsolete
		if( PlayerPrefs.HasKey( "unlock_all_enemies" ) )
		{
			// The value is discarded, not migrated, so unlockAllEnemies keeps whatever all.txt or
			// Awake gave it. The same holds for the two obsolete keys below.
			PlayerPrefs.DeleteKey("unlock_all_enemies");
		}
		
		// obsolete
		if( PlayerPrefs.HasKey( "pay_any_numeral" ) )
		{
			PlayerPrefs.DeleteKey("pay_any_numeral");
		}
		
		// obsolete
		if( PlayerPrefs.HasKey( "pacifist_commanders" ) )
		{
			PlayerPrefs.DeleteKey("pacifist_commanders");
		}
	}
	
	/// <summary>
	/// Writes every field under exactly the tags LoadPrefs reads. Renaming a tag here without
	/// changing it there would drop that value on the next load. Nothing reaches disk until
	/// writer.Save() runs.
	/// </summary>
	public void SavePrefs()
	{
		using( ES2Writer writer = ES2Writer.Create("all.txt?encrypt=true&password="+ep1) )
		{
			writer.Write( this.currentLogFile, "clfl" );
			writer.Write( this.isTurboMode, "itbm" );
			writer.Write( this.unlockAllEnemies, "uale" );
			writer.Write( this.payAnyNumeral, "panm" );
			writer.Write( this.pacifistCommanders, "pcms" );
			writer.Write( this.credits, "sawe" );
			writer.Write( this.editedDeck2, "edtw" );
			writer.Write( this.editedDeck3, "edth" );
			writer.Write( this.tutorialPointsGot, "gtup" );
			writer.Write( this.deckEditorOverviewStep, "deos" );
			writer.Write( this.ownedSkus, "owsk" );
			writer.Write( this.xp, "epts" );
			
			writer.Save();
		}
	}
	
	public void SaveGameInProgress()
	{
		// asg.txt is the same name that ValidAutoSaveExists and GetAutoSaveReader look for, so
		// only a save made through this overload can be resumed by them.
		SaveGameInProgress( "asg.txt" );
	}
	
	/// <summary>
	/// Every subsystem writes its own tags into the one shared writer, and writer.Save() commits
	/// them together. The tag list in ValidAutoSaveExists has to match what these calls write; the
	/// mm- tags there match MedalMgr.SaveState one for one, all 19 of them.
	/// </summary>
	public void SaveGameInProgress( string filename )
	{
		using( ES2Writer writer = ES2Writer.Create(filename) )
		{
			The.One.gameMgr.SaveState(writer);
			The.One.battleMgr.turnMgr.SaveState(writer);
			The.One.battleMgr.battlefield.SaveState(writer);
			The.One.battleMgr.calcLogic.SaveState(writer);
			The.One.battleMgr.cardHand.SaveState(writer);
			The.One.battleMgr.cardHandYellow.SaveState(writer);
			The.One.battleMgr.cardPileMgr.SaveState(writer);
			The.One.battleMgr.CommanderBlue.SaveState(writer);
			The.One.battleMgr.CommanderYellow.SaveState(writer);
			The.One.battleMgr.AI.SaveState(writer);
			The.One.medalMgr.SaveState(writer);
			The.One.battleMgr.scoreMgr.SaveState(writer);
			The.One.battleMgr.bonusMgr.SaveState(writer);
			The.One.battleMgr.calculordRatingMgr.SaveState(writer);
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Writes a smaller snapshot for the post-victory debrief: game, turn, medal, score, rating and
	/// debrief state. Battlefield, hand, card pile, commander and AI state are left out, which is
	/// why ValidVictorySaveExists checks for no bf-, c-, ch-, cp- or ai- tags.
	/// </summary>
	public void SaveVictoryInProgress()
	{
		using( ES2Writer writer = ES2Writer.Create("dbv.txt") )
		{
			The.One.gameMgr.SaveState(writer);
			The.One.battleMgr.turnMgr.SaveState(writer);
			The.One.medalMgr.SaveState(writer);
			The.One.battleMgr.scoreMgr.SaveState(writer);
			The.One.battleMgr.calculordRatingMgr.SaveState(writer);
			The.One.debrief.SaveState(writer);
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Returns true only when asg.txt exists and holds every listed tag. A single missing tag
	/// returns false, so a partly written snapshot, or one from a version with fewer tags, is not
	/// offered. When a SaveState method gains a tag, add it here too.
	/// </summary>
	public bool ValidAutoSaveExists
	{
		get
		{
			if( !ES2.Exists("asg.txt") ) return false;
			
			using( ES2Reader reader = The.One.persistenceMgr.GetAutoSaveReader() )
			{
				if( !reader.TagExists("g-cmdr") ) return false;
				
				if( !reader.TagExists("tm-crtm") ) return false;
				if( !reader.TagExists("tm-phse") ) return false;
				if( !reader.TagExists("tm-tcts") ) return false;
				
				if( !reader.TagExists("bf-efba") ) return false;
				if( !reader.TagExists("bf-efbb") ) return false;
				if( !reader.TagExists("bf-efbc") ) return false;
				if( !reader.TagExists("bf-efya") ) return false;
				if( !reader.TagExists("bf-efyb") ) return false;
				if( !reader.TagExists("bf-efyc") ) return false;
				if( !reader.TagExists("bf-tgon") ) return false;
				if( !reader.TagExists("bf-tcdn") ) return false;
				if( !reader.TagExists("bf-ttms") ) return false;
				if( !reader.TagExists("bf-taps") ) return false;
				if( !reader.TagExists("bf-thps") ) return false;
				if( !reader.TagExists("bf-tstn") ) return false;
				if( !reader.TagExists("bf-zlmt") ) return false;
				if( !reader.TagExists("bf-zlmd") ) return false;
				
				if( !reader.TagExists("c-nmdk") ) return false;
				if( !reader.TagExists("c-drpl") ) return false;
				if( !reader.TagExists("c-iscl") ) return false;
				if( !reader.TagExists("c-isdc") ) return false;
				if( !reader.TagExists("c-isol") ) return false;
				if( !reader.TagExists("c-nuto") ) return false;
				if( !reader.TagExists("c-nutt") ) return false;
				if( !reader.TagExists("c-cnms") ) return false;
				if( !reader.TagExists("c-cons") ) return false;
				if( !reader.TagExists("c-cnac") ) return false;
				
				if( !reader.TagExists("ch-cutt") ) return false;
				if( !reader.TagExists("ch-cnms") ) return false;
				if( !reader.TagExists("hy-cnms") ) return false;
				
				if( !reader.TagExists("cp-dkbl") ) return false;
				if( !reader.TagExists("cp-dkyl") ) return false;
				if( !reader.TagExists("cp-drpb") ) return false;
				if( !reader.TagExists("cp-dcpb") ) return false;
				if( !reader.TagExists("cp-drpy") ) return false;
				if( !reader.TagExists("cp-dcpy") ) return false;
				
				if( !reader.TagExists("cmdr-chpb") ) return false;
				if( !reader.TagExists("cmdr-chpy") ) return false;
				
				if( !reader.TagExists("ai-mptt") ) return false;
				if( !reader.TagExists("ai-nxcd") ) return false;
				if( !reader.TagExists("ai-nxli") ) return false;
				if( !reader.TagExists("ai-rmdt") ) return false;
				
				if( !reader.TagExists("mm-matb") ) return false;
				if( !reader.TagExists("mm-brbn") ) return false;
				if( !reader.TagExists("mm-brgd") ) return false;
				if( !reader.TagExists("mm-clct") ) return false;
				if( !reader.TagExists("mm-eclc") ) return false;
				if( !reader.TagExists("mm-epsn") ) return false;
				if( !reader.TagExists("mm-hplt") ) return false;
				if( !reader.TagExists("mm-idsb") ) return false;
				if( !reader.TagExists("mm-invd") ) return false;
				if( !reader.TagExists("mm-mklr") ) return false;
				if( !reader.TagExists("mm-pfct") ) return false;
				if( !reader.TagExists("mm-prph") ) return false;
				if( !reader.TagExists("mm-skna") ) return false;
				if( !reader.TagExists("mm-tcld") ) return false;
				if( !reader.TagExists("mm-tctc") ) return false;
				if( !reader.TagExists("mm-syut") ) return false;
				if( !reader.TagExists("mm-phbt") ) return false;
				if( !reader.TagExists("mm-ddtt") ) return false;
				if( !reader.TagExists("mm-cutt") ) return false;
				
				if( !reader.TagExists("sc-tktt") ) return false;
				if( !reader.TagExists("sc-cscr") ) return false;
				if( !reader.TagExists("bm-dclb") ) return false;
				
				if( !reader.TagExists("cr-crtg") ) return false;
				if( !reader.TagExists("cr-rdct") ) return false;
				if( !reader.TagExists("cr-nmud") ) return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Works the same way for dbv.txt, with tags matching SaveVictoryInProgress. These include
	/// db-dcns from the debrief, which the autosave check does not require.
	/// </summary>
	public bool ValidVictorySaveExists
	{
		get
		{
			if( !ES2.Exists("dbv.txt") ) return false;
			
			using( ES2Reader reader = ES2Reader.Create("dbv.txt") )
			{
				if( !reader.TagExists("g-cmdr") ) return false;
				
				if( !reader.TagExists("db-dcns") ) return false;
				
				if( !reader.TagExists("tm-crtm") ) return false;
				if( !reader.TagExists("tm-phse") ) return false;
				if( !reader.TagExists("tm-tcts") ) return false;
				
				if( !reader.TagExists("mm-matb") ) return false;
				if( !reader.TagExists("mm-brbn") ) return false;
				if( !reader.TagExists("mm-brgd") ) return false;
				if( !reader.TagExists("mm-clct") ) return false;
				if( !reader.TagExists("mm-eclc") ) return false;
				if( !reader.TagExists("mm-epsn") ) return false;
				if( !reader.TagExists("mm-hplt") ) return false;
				if( !reader.TagExists("mm-idsb") ) return false;
				if( !reader.TagExists("mm-invd") ) return false;
				if( !reader.TagExists("mm-mklr") ) return false;
				if( !reader.TagExists("mm-pfct") ) return false;
				if( !reader.TagExists("mm-prph") ) return false;
				if( !reader.TagExists("mm-skna") ) return false;
				if( !reader.TagExists("mm-tcld") ) return false;
				if( !reader.TagExists("mm-tctc") ) return false;
				if( !reader.TagExists("mm-syut") ) return false;
				if( !reader.TagExists("mm-phbt") ) return false;
				if( !reader.TagExists("mm-ddtt") ) return false;
				if( !reader.TagExists("mm-cutt") ) return false;
				
				if( !reader.TagExists("sc-tktt") ) return false;
				if( !reader.TagExists("sc-cscr") ) return false;
				
				if( !reader.TagExists("cr-crtg") ) return false;
				if( !reader.TagExists("cr-rdct") ) return false;
				if( !reader.TagExists("cr-nmud") ) return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Returns null when asg.txt is missing, so callers must check for null. The caller owns the
	/// returned reader and has to dispose it.
	/// </summary>
	public ES2Reader GetAutoSaveReader()
	{
		if( !ES2.Exists("asg.txt") ) return null;
		
		return ES2Reader.Create("asg.txt");
	}
}

/// <summary>
/// The medal manager.
/// </summary>
public class MedalMgr : MonoBehaviour 
{
	/// <summary>
	/// Lists, per opponent, every medal name won so far. LoadMedalsWon rebuilds it from
	/// PlayerPrefs, and SaveMedalsWon writes it back; it is not part of the battle snapshots.
	/// </summary>
	public Dictionary<EnemyCommander,List<string>> medalsWon { get; set; }
	public List<string> medalsAwardedThisBattle { get; set; }
	/// <summary>
	/// Reset sets some of these flags true, and the handlers below clear them when the player
	/// breaks the condition. Flags Reset sets false, such as isInvader, must be set true during the
	/// battle for their medal.
	/// </summary>
	public bool isBarbarian { get; set; }
	public bool isBorderGuard { get; set; }
	public bool isCollector { get; set; }
	public bool isEpicCollector { get; set; }
	public bool isEpicStarNerd { get; set; }
	public bool isHoplite { get; set; }
	public bool isIndestructible { get; set; }
	public bool isInvader { get; set; }
	public bool isMasterKiller { get; set; }
	public bool isPerfectionist { get; set; }
	public bool isPurpleHeart { get; set; }
	public bool isShockAndAwe { get; set; }
	public bool isTrueCalculord { get; set; }
	public bool isTactician { get; set; }
	/// <summary>
	/// Checked against thresholds in AwardMedals: at least 20 gives COMPACTOR, and
	/// pointsHealedBlueTotal at least 40 gives SURGEON.
	/// </summary>
	public int squashedUnitsYellowTotal { get; set; }
	public int pointsHealedBlueTotal { get; set; }
	public int damageDoneThisTurn { get; set; }
	public int cardsUsedThisTurn { get; set; }
	
	public void Awake()
	{
		// The dictionary has to exist before Reset, because LoadMedalsWon indexes into it.
		this.medalsWon = new Dictionary<EnemyCommander, List<string>>();
		this.Reset();
	}
	
	/// <summary>
	/// Reloads medalsWon from PlayerPrefs, which discards any unsaved changes to it, then restores
	/// every per-battle flag and counter to its starting value.
	/// </summary>
	public void Reset()
	{
		this.LoadMedalsWon();
		
		this.medalsAwardedThisBattle = new List<string>();
		this.isBarbarian = true;
		this.isBorderGuard = true;
		this.isCollector = false;
		this.isEpicCollector = false;
		this.isEpicStarNerd = true;
		this.isHoplite = true;
		this.isIndestructible = true;
		this.isInvader = false;
		this.isMasterKiller = false;
		this.isPerfectionist = true;
		this.isPurpleHeart = false;
		this.isShockAndAwe = false;
		this.isTrueCalculord = true;
		this.isTactician = true;
		this.squashedUnitsYellowTotal = 0;
		this.pointsHealedBlueTotal = 0;
		this.damageDoneThisTurn = 0;
		this.cardsUsedThisTurn = 0;
	}
	
	/// <summary>
	/// Writes only per-battle state. medalsWon is left out because it persists separately through
	/// PlayerPrefs.
	/// </summary>
	public void SaveState( ES2Writer writer )
	{
		writer.Write( this.medalsAwardedThisBattle, "mm-matb" );
		writer.Write( this.isBarbarian, "mm-brbn" );
		writer.Write( this.isBorderGuard, "mm-brgd" );
		writer.Write( this.isCollector, "mm-clct" );
		writer.Write( this.isEpicCollector, "mm-eclc" );
		writer.Write( this.isEpicStarNerd, "mm-epsn" );
		writer.Write( this.isHoplite, "mm-hplt" );
		writer.Write( this.isIndestructible, "mm-idsb" );
		writer.Write( this.isInvader, "mm-invd" );
		writer.Write( this.isMasterKiller, "mm-mklr" );
		writer.Write( this.isPerfectionist, "mm-pfct" );
		writer.Write( this.isPurpleHeart, "mm-prph" );
		writer.Write( this.isShockAndAwe, "mm-skna" );
		writer.Write( this.isTrueCalculord, "mm-tcld" );
		writer.Write( this.isTactician, "mm-tctc" );
		writer.Write( this.squashedUnitsYellowTotal, "mm-syut" );
		writer.Write( this.pointsHealedBlueTotal, "mm-phbt" );
		writer.Write( this.damageDoneThisTurn, "mm-ddtt" );
		writer.Write( this.cardsUsedThisTurn, "mm-cutt" );
	}
	
	/// <summary>
	/// Reads all 19 tags without TagExists checks, so it relies on ValidAutoSaveExists or
	/// ValidVictorySaveExists having confirmed them first. The tags must match SaveState exactly.
	/// </summary>
	public void RestoreState( ES2Reader reader )
	{
		this.LoadMedalsWon();

		this.medalsAwardedThisBattle = reader.ReadList<string>("mm-matb");
		this.isBarbarian = reader.Read<bool>("mm-brbn");
		this.isBorderGuard = reader.Read<bool>("mm-brgd");
		this.isCollector = reader.Read<bool>("mm-clct");
		this.isEpicCollector = reader.Read<bool>("mm-eclc");
		this.isEpicStarNerd = reader.Read<bool>("mm-epsn");
		this.isHoplite = reader.Read<bool>("mm-hplt");
		this.isIndestructible = reader.Read<bool>("mm-idsb");
		this.isInvader = reader.Read<bool>("mm-invd");
		this.isMasterKiller = reader.Read<bool>("mm-mklr");
		this.isPerfectionist = reader.Read<bool>("mm-pfct");
		this.isPurpleHeart = reader.Read<bool>("mm-prph");
		this.isShockAndAwe = reader.Read<bool>("mm-skna");
		this.isTrueCalculord = reader.Read<bool>("mm-tcld");
		this.isTactician = reader.Read<bool>("mm-tctc");
		this.squashedUnitsYellowTotal = reader.Read<int>("mm-syut");
		this.pointsHealedBlueTotal = reader.Read<int>("mm-phbt");
		this.damageDoneThisTurn = reader.Read<int>("mm-ddtt");
		this.cardsUsedThisTurn = reader.Read<int>("mm-cutt");
	}
	
	/// <summary>
	/// Casts 0 through 10 to EnemyCommander and gives each a fresh list. The key uses the enum's
	/// string form, so a named value appends its name and an unnamed one appends its number. For
	/// example, a stored "HOPLITE,,TACTICIAN" yields two medals and one warning for the empty
	/// middle token.
	/// </summary>
	public void LoadMedalsWon()
	{
		for (int i = 0; i <= 10; i++) 
		{
			EnemyCommander enemy = (EnemyCommander)i;
			this.medalsWon[enemy] = new List<string>();
			string medalsWonStr = PlayerPrefs.GetString ("player1_medals_" + enemy, string.Empty);
			if (medalsWonStr != string.Empty) 
			{
				string[] tokens = medalsWonStr.Split (',');
				foreach (string token in tokens) 
				{
					if (token != null && token != string.Empty) 
					{
						this.medalsWon[enemy].Add(token);
					}
					else
					{
						Debug.LogWarning("empty medal name");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The inverse of LoadMedalsWon over the same 0 to 10 range. An empty list is stored as an
	/// empty string, which loads back as an empty list. A medal name containing a comma would load
	/// back as two names.
	/// </summary>
	public void SaveMedalsWon()
	{
		for (int i = 0; i <= 10; i++) 
		{
			EnemyCommander enemy = (EnemyCommander)i;
			PlayerPrefs.SetString ("player1_medals_" + enemy, string.Join(",", this.medalsWon[enemy].ToArray()));
		}
	}
	
	/// <summary>
	/// Appends each earned medal to medalsAwardedThisBattle, then merges them into the opponent's
	/// record. Flag medals come from state gathered during the battle; the rest are computed here.
	/// For example, a blue turn count of 1 and a score of 52000 add JUGGERNAUT and KRYPTO KING.
	/// </summary>
	public void AwardMedals()
	{
		EnemyCommander opponent = The.One.gameMgr.opposingCommander;
		
		// barbarian
		if (this.isBarbarian) 
		{
			this.medalsAwardedThisBattle.Add( "BARBARIAN" );
		}
		// border guard
		if (this.isBorderGuard) 
		{
			this.medalsAwardedThisBattle.Add( "BORDER GUARD" );
		}
		// collector
		if (this.isCollector) 
		{
			this.medalsAwardedThisBattle.Add( "COLLECTOR" );
		}
		// compactor
		if (this.squashedUnitsYellowTotal >= 20) 
		{
			this.medalsAwardedThisBattle.Add( "COMPACTOR" );
		}
		// epic collector
		if (this.isEpicCollector) 
		{
			this.medalsAwardedThisBattle.Add( "EPIC COLLECTOR" );
		}
		// epic star nerd
		if (this.isEpicStarNerd) 
		{
			this.medalsAwardedThisBattle.Add( "EPIC STAR NERD" );
		}
		// hoplite
		if (this.isHoplite) 
		{
			this.medalsAwardedThisBattle.Add( "HOPLITE" );
		}
		// indestructible
		if (this.isIndestructible) 
		{
			this.medalsAwardedThisBattle.Add( "INDESTRUCTIBLE" );
		}
		// invader
		if (this.isInvader) 
		{
			this.medalsAwardedThisBattle.Add( "INVADER" );
		}
		// juggernaut
		if (The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] == 1) 
		{
			this.medalsAwardedThisBattle.Add( "JUGGERNAUT" );
		}
		// krypto king
		if (The.One.battleMgr.scoreMgr.currentScore >= 50000) 
		{
			this.medalsAwardedThisBattle.Add( "KRYPTO KING" );
		}
		// master killer
		if (this.isMasterKiller) 
		{
			this.medalsAwardedThisBattle.Add( "MASTER KILLER" );
		}
		// perfectionist
		if (this.isPerfectionist) 
		{
			this.medalsAwardedThisBattle.Add( "PERFECTIONIST" );
		}
		// purple heart
		if (this.isPurpleHeart) 
		{
			this.medalsAwardedThisBattle.Add( "PURPLE HEART" );
		}
		// shock and awe
		if (this.isShockAndAwe) 
		{
			this.medalsAwardedThisBattle.Add( "SHOCK AND AWE" );
		}
		// surgeon
		if (this.pointsHealedBlueTotal >= 40) 
		{
			this.medalsAwardedThisBattle.Add( "SURGEON" );
		}
		// tactician
		if (this.isTactician) 
		{
			this.medalsAwardedThisBattle.Add( "TACTICIAN" );
		}
		// true calculord
		if (this.isTrueCalculord) 
		{
			this.medalsAwardedThisBattle.Add( "TRUE CALCULORD" );
		}
		// under siege
		if (The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] >= 30) 
		{
			this.medalsAwardedThisBattle.Add( "UNDER SIEGE" );
		}
		
		// medalsWon[opponent] exists only for the values 0 to 10 that LoadMedalsWon filled. The
		// Contains check keeps each medal at most once per opponent, even when the same medal is
		// won again.
		foreach( string medal in this.medalsAwardedThisBattle )
		{
			if(!this.medalsWon[opponent].Contains(medal))
			{
				this.medalsWon[opponent].Add(medal);
			}
		}
		
		// Persists right away, so a medal counts as won even if the battle snapshots are never
		// written.
		this.SaveMedalsWon();
	}
	
	/// <summary>
	/// Each role clears two of the three flags. Playing only Offensive cards keeps BARBARIAN, only
	/// Push keeps HOPLITE, and only Tactic keeps TACTICIAN; any other role clears none of them.
	/// </summary>
	public void CardSuccessfullyUsedEventHandler( Card card )
	{
		// instead of checking (blue card played before yellow),
		// simply check (player == blue)
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) 
		{
			
			// tactician  (No Offensive or Push Cards played.)
			if (card.role == CardRole.Offensive || card.role == CardRole.Push) 
			{
				this.isTactician = false;
			}
			// hoplite  (No Offensive or Tactic Cards played.)
			if (card.role == CardRole.Offensive || card.role == CardRole.Tactic) 
			{
				this.isHoplite = false;
			}
			// barbarian  (No Push or Tactic Cards played.)
			if (card.role == CardRole.Push || card.role == CardRole.Tactic) 
			{
				this.isBarbarian = false;
			}
			The.One.medalMgr.cardsUsedThisTurn++;
		}
	}
	
	/// <summary>
	/// Once isInvader is true, the outer check skips every later scan for the rest of the battle.
	/// Each lane from A to C is tested in turn, and the first lane fully held by blue ends the
	/// search with true.
	/// </summary>
	public void FinishedDeployingTroopSpriteEventHandler( TroopSprite troopSprite )
	{
		// invasion complete
		if (!this.isInvader && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) 
		{
			// for each lane, check if Blue occupies all the zones
			for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++) 
			{
				// Starts each lane as a candidate. The inner loop resets it to false on the first
				// failing zone, so the value carried out reflects only the last lane scanned.
				this.isInvader = true;
				
				// Relies on ZoneID values from One to NineTeen, and LaneID values from A to C,
				// being contiguous integers. Each of those zones must be present in zoneDict.
				for (int j = (int)ZoneID.One; j <= (int)ZoneID.NineTeen; j++) 
				{
					Zone z = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
					// An empty zone fails the lane, and so does a zone held by a yellow unit.
					if (!z.IsOccupied || z.Occupant.team == Team.YellowTeam) 
					{
						this.isInvader = false;
						break;
					}
				}
				
				if (this.isInvader) break;
			}
		}
	}
	
	public void ClearTappedEventHandler()
	{
		// A single tap-clear event loses PERFECTIONIST for the rest of the battle, and only Reset
		// turns the flag back on.
		this.isPerfectionist = false;
	}
}
