/*
 * Coroutines that move the game from menus into a battle: a fresh match, a resumed autosaved
 * match, or a restored victory debrief. Each path closes the versus doors and notes when they
 * finished closing. It then hides menus and resets or restores the battle managers reached through
 * The.One. Finally it waits out the rest of a minimum closed-door time, opens the doors and
 * switches music through ChangeMusic. A fresh match takes its blue decks from tutorial CSV data or
 * from player prefs named by deckNameToLoad. Reset stops the coroutines this component started and
 * frees unused assets.
 */
using UnityEngine;
using System.Collections;

public class BattleTransitionManager : MonoBehaviour
{
	/// <summary>
	/// Time.time at which CloseDoors finished; the door wait near the end of each transition is
	/// measured from here.
	/// </summary>
	float _doorClosedAt;
	float _minDoorCloseTime = 2.0f;
	
	public string deckNameToLoad {get; set;}
	
	public void Awake()
	{
		// Default deck for the non-tutorial path; TransitionIntoBattle also reads the same name
		// with "_numerals" appended, giving "player1_deck1_numerals".
		deckNameToLoad = "player1_deck1";
	}

	public void Reset()
	{
		// StopAllCoroutines stops only coroutines running on this component: the transitions,
		// ChangeMusic, and work started through this component's StartCoroutine such as deck
		// loading, dealing, the tutorial and the first deployment phase. Door coroutines run on vs
		// and the AI's PlayNextCard runs on the AI, so neither is stopped here.
		StopAllCoroutines();
		Resources.UnloadUnusedAssets();
	}
	
	public IEnumerator ChangeMusic()
	{
		// Fades out the main theme, waits one second, then restarts the looped battle theme;
		// callers yield on it, so whatever follows starts at least one second later.
		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeMain);
		yield return new WaitForSeconds(1.0f);
		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeBattle);
	}
	
	public IEnumerator TransitionIntoBattle()
	{
		//
		// Starting new game.
		//
		
		The.One.gameMgr.isGameOver = false;
		The.One.gameLogMgr.WriteLine("PLAYER 1 started a match with " + The.One.gameMgr.opposingCommanderVersusName);
		// Yielding on vs's own coroutine means nothing below runs until the doors are fully
		// closed, so the screen changes happen behind them.
		yield return The.One.vs.StartCoroutine(The.One.vs.CloseDoors());
		_doorClosedAt = Time.time;
		
		The.One.optionsMenu.Hide();
		The.One.UnloadBattleConfirm();
		
		// Layout and prefs are set up before the resets below, which clear cards, commanders,
		// turns, scores, medals and hands left from any earlier match.
		The.One.battleMgr.InitLayout();
		The.One.persistenceMgr.LoadPrefs();
		
		//
		// Destroy any existing card in play.
		//
		The.One.battleMgr.battlefield.Reset();
		The.One.battleMgr.dashboard.Reset();
		The.One.battleMgr.CommanderBlue.Reset();
		The.One.battleMgr.CommanderYellow.Reset();
		The.One.battleMgr.turnMgr.Reset();
		The.One.battleMgr.scoreMgr.Reset();
		The.One.medalMgr.Reset();
		The.One.battleMgr.cardHand.Reset();
		The.One.battleMgr.cardHandYellow.Reset();
		The.One.battleMgr.calculordRatingMgr.Reset();
		The.One.battleMgr.calcLogic.Reset();
		
		The.One.UnloadTitle();
		The.One.UnloadMainMenu();
		
		The.One.expandedCard.Hide();
		
		The.One.battleMgr.deploymentMgr.HideLaneButtons();
		The.One.speechMgr.HideAllSpeech();
		
		Util.CenterOnScreen(The.One.battleMgr.gameObject);
		PositionStarfieldForBattle();
		
		The.One.battleMgr.AI.StartCombat();
		
		// Blue's max HP is fixed at 10 in the tutorial and otherwise comes from the player's
		// current level info; Yellow's comes from the AI's commander info.
		The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
		The.One.battleMgr.CommanderBlue.avatar.Idle();
		The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
		The.One.battleMgr.CommanderYellow.avatar.Idle();
		
		// Tutorial matches load both blue decks from named CSV data and wait for each load; other
		// matches read them from player prefs without yielding.
		if(The.One.gameMgr.isTutorial)
		{
			yield return StartCoroutine(The.One.battleMgr.calcLogic.LoadCSVDeck("TUTORIAL NUMERALS"));
			yield return StartCoroutine(The.One.battleMgr.cardPileMgr.LoadCSVDeck("STARTER DECK", Team.BlueTeam));
		}
		else
		{
			The.One.battleMgr.calcLogic.LoadPlayerPrefDeck(deckNameToLoad + "_numerals");
			The.One.battleMgr.cardPileMgr.LoadPlayerPrefDeck(deckNameToLoad, Team.BlueTeam);
		}
	
		// The yellow deck always comes from CSV data named after the opposing commander's sprite
		// name, in both tutorial and normal matches.
		yield return StartCoroutine(The.One.battleMgr.cardPileMgr.LoadCSVDeck(The.One.gameMgr.opposingCommanderSpriteName, Team.YellowTeam));
	
		// Create extra bomb effects if needed.
		while(The.One.bombEffectPool.gameObject.transform.childCount < 40)
		{
			// The loop stops only once the pool's transform holds 40 children, so it relies on Add
			// attaching each new instance under that transform; a pool already at 40 or more gets
			// nothing.
			The.One.bombEffectPool.Add((GameObject) Instantiate(Resources.Load("Prefabs/" + The.One.bombEffectPool.prefabPath)));
		}
		
		// Shadow bunkers.
		if(The.One.gameMgr.opposingCommander == EnemyCommander.ShadowNerd)
		{
			// One bunker is placed for Yellow at Midway in each of lanes A, B and C before the
			// doors open.
			The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.A, ZoneID.Midway);
			The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.B, ZoneID.Midway);
			The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.C, ZoneID.Midway);
		}		
		
		// Remaining closed-door time: with the 2 s minimum and 0.5 s spent since closing, 1.5 s is
		// waited; if 2.5 s have passed the result is negative and the wait is skipped.
		float leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
		if(leaveDoorClosedHowLong > 0.0f) {
			yield return new WaitForSeconds(leaveDoorClosedHowLong);
		}
		
		// The doors open without being awaited, so HP incrementing and the music change go ahead
		// while they animate.
		The.One.vs.StartCoroutine(The.One.vs.OpenDoors());
		
		The.One.battleMgr.CommanderBlue.StartIncrementingHp();
		The.One.battleMgr.CommanderYellow.StartIncrementingHp();
		
		if(The.One.gameMgr.isTutorial)
		{
			// The tutorial runs its own script; dealing and the first deployment phase below are
			// skipped for it.
			StartCoroutine(The.One.battleMgr.tutorialMgr.DoTutorial());
		}

		yield return StartCoroutine(ChangeMusic());
		
		// The options button is enabled only after the music change finishes.
		The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
		if(!The.One.gameMgr.isTutorial)
		{
			StartCoroutine(The.One.battleMgr.cardHand.Deal());
			StartCoroutine(The.One.battleMgr.cardHandYellow.Deal());
			yield return null; // let the hand manager finish dealing for one frame or the stragegy manager will count the cards incorrectly
			StartCoroutine(The.One.battleMgr.turnMgr.BeginDeploymentPhase(Team.YellowTeam)); // start with enemy turn
		}
	}
	
	// Resume saved games.
	public IEnumerator TransitionIntoSavedBattle()
	{	
		The.One.persistenceMgr.LoadPrefs();
		// Game-level state is read from the autosave before anything else, ahead of the gameMgr
		// reads made by the starfield, log and HP steps below.
		using(ES2Reader reader = The.One.persistenceMgr.GetAutoSaveReader())
		{
			The.One.gameMgr.RestoreState(reader);
		}
		The.One.gameMgr.isGameOver = false;
		yield return null;
		yield return The.One.vs.StartCoroutine(The.One.vs.CloseDoors());
		_doorClosedAt = Time.time;
		
		The.One.optionsMenu.Hide();
		The.One.battleMgr.InitLayout();
		PositionStarfieldForBattle();
		
		The.One.UnloadMainMenu();
		The.One.expandedCard.Hide();
		
		The.One.battleMgr.deploymentMgr.HideLaneButtons();
	
		The.One.speechMgr.HideAllSpeech();
		
		yield return null;
		
		Util.CenterOnScreen(The.One.battleMgr.gameObject);
		
		//
		// Destroy any existing card in play.
		//
		The.One.battleMgr.battlefield.Reset();
		The.One.battleMgr.dashboard.Reset();
		The.One.battleMgr.CommanderBlue.Reset();
		The.One.battleMgr.CommanderYellow.Reset();
		The.One.battleMgr.turnMgr.Reset();
		The.One.battleMgr.scoreMgr.Reset();
		The.One.medalMgr.Reset();
		The.One.battleMgr.cardHand.Reset();
		The.One.battleMgr.cardHandYellow.Reset();
		The.One.battleMgr.calculordRatingMgr.Reset();
		// Unlike a fresh match, the AI is reset here rather than started with StartCombat, and its
		// state is restored from the save below.
		The.One.battleMgr.AI.Reset();
		The.One.battleMgr.calcLogic.Reset();
		
		// Restores run only after every reset above, so each manager is filled from a cleared
		// state; keep this block and the reset block in step when adding a manager.
		using(ES2Reader reader = The.One.persistenceMgr.GetAutoSaveReader())
		{
			The.One.battleMgr.battlefield.RestoreState(reader);
			The.One.battleMgr.CommanderBlue.RestoreState(reader);
			The.One.battleMgr.CommanderYellow.RestoreState(reader);
			The.One.battleMgr.turnMgr.RestoreState(reader);
			The.One.battleMgr.scoreMgr.RestoreState(reader);
			The.One.battleMgr.bonusMgr.RestoreState(reader);
			The.One.medalMgr.RestoreState(reader);
			The.One.battleMgr.cardPileMgr.RestoreState(reader);
			The.One.battleMgr.cardHand.RestoreState(reader);
			The.One.battleMgr.cardHandYellow.RestoreState(reader);
			The.One.battleMgr.calculordRatingMgr.RestoreState(reader);
			The.One.battleMgr.AI.RestoreState(reader);
			The.One.battleMgr.calcLogic.RestoreState(reader);
		}
		
		The.One.gameLogMgr.WriteLine("PLAYER 1 resumed a saved match with " + The.One.gameMgr.opposingCommanderVersusName);
		
		//
		// HP
		//
		The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
		The.One.battleMgr.CommanderBlue.avatar.Idle();
		The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
		The.One.battleMgr.CommanderYellow.avatar.Idle();

		float leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
		if(leaveDoorClosedHowLong > 0.0f) {
			yield return new WaitForSeconds(leaveDoorClosedHowLong);
		}
		
		The.One.vs.StartCoroutine(The.One.vs.OpenDoors());

		yield return StartCoroutine(ChangeMusic());
		
		// Advancement, Pushing and Combat resume with the dashboard disabled; every other phase
		// enables it.
		switch(The.One.battleMgr.turnMgr.phase)
		{
		case TurnManager.Phase.Advancement:
		case TurnManager.Phase.Pushing:
		case TurnManager.Phase.Combat:
			The.One.battleMgr.dashboard.DisableAll();
			break;
		default:
			The.One.battleMgr.dashboard.EnableAll();
			break;
		}
		
		if(The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
		{
			// If the save was taken on Yellow's turn, the AI's PlayNextCard coroutine is restarted
			// by name on the AI component.
			The.One.battleMgr.AI.StartCoroutine("PlayNextCard");
		}
		if(The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Pushing)
		{
			// A save taken mid-push re-enters the pushing phase, after the music has changed and
			// the dashboard state is set.
			The.One.battleMgr.turnMgr.BeginPushingPhase();
		}
	}

	public IEnumerator TransitionIntoSavedVictory()
	{
		The.One.persistenceMgr.LoadPrefs();
		// Victory state comes from the file "dbv.txt", opened here and again below, rather than
		// from the autosave reader.
		using(ES2Reader reader = ES2Reader.Create("dbv.txt"))
		{
			The.One.gameMgr.RestoreState(reader);
		}
		// Marks the game as over, unlike the two battle paths, which clear this flag.
		The.One.gameMgr.isGameOver = true;
		yield return null;
		yield return The.One.vs.StartCoroutine(The.One.vs.CloseDoors());
		_doorClosedAt = Time.time;
		
		The.One.optionsMenu.Hide();
		
		The.One.UnloadMainMenu();
		The.One.expandedCard.Hide();
		
		The.One.battleMgr.deploymentMgr.HideLaneButtons();
		The.One.speechMgr.HideAllSpeech();
			
		// The battle board is moved off screen instead of centered; only debrief, turn, medal,
		// score and rating state are restored below.
		Util.MoveOffScreen(The.One.battleMgr.gameObject);
		yield return null;
		
		using(ES2Reader reader = ES2Reader.Create("dbv.txt"))
		{
			The.One.debrief.RestoreState(reader);
			The.One.battleMgr.turnMgr.RestoreState(reader);
			The.One.medalMgr.RestoreState(reader);
			The.One.battleMgr.scoreMgr.RestoreState(reader);
			The.One.battleMgr.calculordRatingMgr.RestoreState(reader);
		}
		
		float leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
		if(leaveDoorClosedHowLong > 0.0f) {
			yield return new WaitForSeconds(leaveDoorClosedHowLong);
		}
		
		// Victory starts on the debrief before the doors open, and neither coroutine is awaited.
		The.One.debrief.StartCoroutine(The.One.debrief.Victory());
		The.One.vs.StartCoroutine(The.One.vs.OpenDoors());
		yield return StartCoroutine(ChangeMusic());
		
		The.One.battleMgr.dashboard.EnableAll();
		
		if(The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
		{
			The.One.battleMgr.AI.StartCoroutine("PlayNextCard");
		}
	}	

	public void PositionStarfieldForBattle()
	{
		// Sets a starfield offset for each opposing commander; HateBit and ShadowNerd share (0,
		// 2000), and any value without a case, such as None, leaves the starfield where it is.
		switch(The.One.gameMgr.opposingCommander)
		{
		case EnemyCommander.SgtSlam:
			The.One.starfield.SetPosition(new Vector2(0.0f, -100.0f));
			break;
		case EnemyCommander.Fancybot:
			The.One.starfield.SetPosition(new Vector2(200.0f, -400.0f));
			break;
		case EnemyCommander.Stardog:
			The.One.starfield.SetPosition(new Vector2(-500.0f, -400.0f));
			break;
		case EnemyCommander.CplKrak:
			The.One.starfield.SetPosition(new Vector2(-800.0f, -230.0f));
			break;
		case EnemyCommander.Cytosinor:
			The.One.starfield.SetPosition(new Vector2(-600.0f, 380.0f));
			break;
		case EnemyCommander.SgtBlok:
			The.One.starfield.SetPosition(new Vector2(0.0f, 0.0f));
			break;
		case EnemyCommander.Cosblast:
			The.One.starfield.SetPosition(new Vector2(-200.0f, -100.0f));
			break;
		case EnemyCommander.Uracillon:
			The.One.starfield.SetPosition(new Vector2(-300.0f, 550.0f));
			break;
		case EnemyCommander.HateBit:
			The.One.starfield.SetPosition(new Vector2(0.0f, 2000.0f));
			break;
		case EnemyCommander.ShadowNerd:
			The.One.starfield.SetPosition(new Vector2(0.0f, 2000.0f));
			break;
		}
	}
}
