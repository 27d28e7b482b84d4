/*
 * Loads every game data table through CsvReaderX and turns rows into game objects on request.
 * Reload fills the raw row lists and builds three lookup dictionaries: score amounts by event,
 * tactic card texts by name, and commander stats by enemy. It then raises isReady, which other
 * components poll before reading. Lookup methods scan the raw lists linearly and build fresh Card,
 * Ability or XPLevel objects on each call. Dialog lookups share a mutable pool with UseDialog so
 * quotes rotate, and random picks combine owner and rarity columns with the SKUs held by
 * The.One.persistenceMgr.
 */
using UnityEngine;
using System.Collections.Generic;

public class CsvMgr : MonoBehaviour {
	
	private static CsvMgr _instance;
	/// <summary>
	/// Stays false until the first Reload finishes; DeckManager's Start waits on it before touching
	/// card data.
	/// </summary>
	private bool _isReady = false;
	private List<ICsv> _cards;
	private List<ICsv> _abilities;
	private List<ICsv> _dialog;	
	private List<ICsv> _decks;
	private List<ICsv> _tactics;
	private List<ICsv> _commanders;
	private List<ICsv> _levels;
	private List<ICsv> _scoring;
	private List<ICsv> _numbers;
	/// <summary>
	/// Reload never clears these dictionaries, so keys from an earlier load survive unless a new
	/// row overwrites them.
	/// </summary>
	private Dictionary<string, Dictionary<string,string>> _tacticDict = new Dictionary<string, Dictionary<string,string>>();
	private Dictionary<string, float> _scoreAmountDict = new Dictionary<string, float>();
	private Dictionary<EnemyCommander, CommanderInfo> _commanderDict = new Dictionary<EnemyCommander, CommanderInfo>();
	/// <summary>
	/// Holds rows already fetched by GetDialog that UseDialog has not yet removed; see those two
	/// methods for the rotation.
	/// </summary>
	private List<ICsv> _dialogPool = new List<ICsv>();
	
	public bool isReady		{ get { return _isReady;	} }
	public List<ICsv> cards	{ get { return _cards;		} }
	public List<ICsv> abilities	{ get { return _abilities;	} }	
	public List<ICsv> dialog	{ get { return _dialog;		} }
	public List<ICsv> decks	{ get { return _decks;		} }
	public List<ICsv> tactics	{ get { return _tactics;	} }
	public List<ICsv> commanders	{ get { return _commanders;	} }
	public List<ICsv> levels	{ get { return _levels;	} }
	public List<ICsv> scoring	{ get { return _scoring;	} }
	public List<ICsv> numbers	{ get { return _numbers;	} }
	public Dictionary<string, Dictionary<string,string>> tacticDict { 
		get { return _tacticDict;		}
		set { _tacticDict = value; }
	}
	public Dictionary<string, float> scoreAmountDict { 
		get { return _scoreAmountDict;		}
		set { _scoreAmountDict = value; }
	}
	
	public Dictionary<EnemyCommander, CommanderInfo> commanderDict { 
		get { return _commanderDict;		}
		set { _commanderDict = value; }
	}
	
	public List<ICsv> dialogPool {
		get { return _dialogPool; }
	}
	
	/// <summary>
	/// Loading in Awake fills the tables before other components' Start, although they still check
	/// isReady.
	/// </summary>
	public void Awake () {
		Reload();
	}
	
	public void Reload () {
		_cards = CsvReaderX.GetCsvCardsArray();
		_abilities = CsvReaderX.GetCsvAbilitiesArray();
		_dialog = CsvReaderX.GetCsvDialogArray();
		_decks = CsvReaderX.GetCsvDecksArray();
		_tactics = CsvReaderX.GetCsvTacticsArray();
		_commanders = CsvReaderX.GetCsvCommandersArray();
		_levels = CsvReaderX.GetCsvLevelsArray();
		_scoring = CsvReaderX.GetCsvScoringArray();
		_numbers = CsvReaderX.GetCsvNumberArray();
		// Each typed foreach casts rows to the concrete row class, so a list of another type would
		// throw InvalidCastException. Only rows with a non-blank event name and amount are kept.
		// An amount that does not parse stores 0, and a later row with the same event name
		// replaces an earlier one.
		foreach( CsvScoring scoring in _scoring) {
			if (scoring.event_name != null && !scoring.event_name.Trim().Equals(string.Empty)
				&& scoring.amount != null && !scoring.amount.Trim().Equals(string.Empty)) {
				float fAmount = 0;
				float.TryParse(scoring.amount, out fAmount);
				_scoreAmountDict[scoring.event_name] = fAmount;
				}
		}
		
		//tactics
		foreach(CsvTactic tactic in _tactics) {
			// Each tactic maps to a two-key dictionary, "small_card" and "big_card"; a repeated
			// tactic name keeps the last row.
			Dictionary<string, string> tacticInfo = new Dictionary<string, string>();
			tacticInfo["small_card"] = tactic.small_card;
			tacticInfo["big_card"] = tactic.big_card;
			_tacticDict[tactic.name] = tacticInfo;
		}
		
		//commanders
		foreach (CsvCommander commander in _commanders) {
			CommanderInfo info = new CommanderInfo();
			
			info.name = commander.name;
			
			// Names must match exactly, including case and spaces. Any other name leaves
			// enemyCommander unchanged here, and the row is then stored under that unchanged key,
			// replacing whatever row shared it.
			switch(commander.name) {
			case ("SGT SLAM"): info.enemyCommander = EnemyCommander.SgtSlam; break;
			case ("FANCYBOT"): info.enemyCommander = EnemyCommander.Fancybot; break;
			case ("STARDOG"): info.enemyCommander = EnemyCommander.Stardog; break;
			case ("CPL KRAK"): info.enemyCommander = EnemyCommander.CplKrak; break;
			case ("CYTOSINOR"): info.enemyCommander = EnemyCommander.Cytosinor; break;
			case ("SGT BLOK"): info.enemyCommander = EnemyCommander.SgtBlok; break;
			case ("COSBLAST"): info.enemyCommander = EnemyCommander.Cosblast; break;
			case ("URACILLON"): info.enemyCommander = EnemyCommander.Uracillon; break;
			case ("HATE BIT"): info.enemyCommander = EnemyCommander.HateBit; break;
			case ("SHADOW NERD"): info.enemyCommander = EnemyCommander.ShadowNerd; break;
			}
			
			// Every numeric cell goes through TryParse, which writes 0 to its out argument on
			// failure. An empty or malformed cell therefore yields 0, not the -1 it was
			// initialised with.
			int level = -1;
			int.TryParse(commander.level, out level);
			info.level = level;
			
			int hp = -1;
			int.TryParse(commander.hp, out hp);
			info.hp = hp;
			
			int handSize = -1;
			int.TryParse(commander.hand_size, out handSize);
			info.handSize = handSize;
			
			// Columns meta_t1 to meta_t9 land in meta[0] to meta[8], so info.meta must already
			// hold at least nine slots.
			int meta1 = -1;
			int.TryParse(commander.meta_t1, out meta1);
			info.meta[0] = meta1;
			
			int meta2 = -1;
			int.TryParse(commander.meta_t2, out meta2);
			info.meta[1] = meta2;
			
			int meta3 = -1;
			int.TryParse(commander.meta_t3, out meta3);
			info.meta[2] = meta3;
			
			int meta4 = -1;
			int.TryParse(commander.meta_t4, out meta4);
			info.meta[3] = meta4;
			
			int meta5 = -1;
			int.TryParse(commander.meta_t5, out meta5);
			info.meta[4] = meta5;
			
			int meta6 = -1;
			int.TryParse(commander.meta_t6, out meta6);
			info.meta[5] = meta6;
			
			int meta7 = -1;
			int.TryParse(commander.meta_t7, out meta7);
			info.meta[6] = meta7;
			
			int meta8 = -1;
			int.TryParse(commander.meta_t8, out meta8);
			info.meta[7] = meta8;
			
			int meta9 = -1;
			int.TryParse(commander.meta_t9, out meta9);
			info.meta[8] = meta9;
			
			
			_commanderDict[info.enemyCommander] = info;
			
		}
		
		// Set only after every list and dictionary above has been rebuilt.
		_isReady = true;
	}
	
	/// <summary>
	/// Returns a new Card built from the first row whose trimmed name or trimmed code equals the
	/// trimmed argument, or null when nothing matches. A null cardName throws at Trim.
	/// </summary>
	public Card GetCard (string cardName) {
		foreach(CsvCard cardInfo in _cards) {
			if (cardInfo.name.Trim() == cardName.Trim() || cardInfo.code.Trim() == cardName.Trim()) {
				Card newCard = new Card();
				newCard.code = cardInfo.code;
				newCard.cardName = cardInfo.name;
				newCard.cardDisplayName = cardInfo.name;
				newCard.tacticTextSmall = string.Empty;
				newCard.tacticTextBig = string.Empty;
				
				int cost = 0;
				int.TryParse(cardInfo.cost, out cost);
				newCard.cost = cost;
				
				int metaCost = 0;
				int.TryParse(cardInfo.meta_cost, out metaCost);
				newCard.metaCost = metaCost;
				
				// Enum.Parse is case-sensitive and throws on unknown or null text; the empty catch
				// keeps None for such cells.
				newCard.handPriority = AI.HandPriority.None;
				try {
					newCard.handPriority = (AI.HandPriority) System.Enum.Parse(typeof(AI.HandPriority), cardInfo.hand_priority);
				} catch {}
				
				// Groups are split by '|', and each group is a comma list of Lane=value or a bare
				// Lane. For example, "X=2,Y|Z" gives {X:"2", Y:""} and {Z:""}, provided X, Y and Z
				// name AI.LanePriority members. Unknown names, None, and entries with more than
				// one '=' are dropped, and a lane repeated within a group keeps its last value.
				if (!cardInfo.lane_priorities.Equals(string.Empty)) {
					List<string> cardLaneSet = new List<string>(cardInfo.lane_priorities.Split('|'));
					foreach( string laneSet in cardLaneSet) {
						Dictionary<AI.LanePriority, string> priorityDict = new Dictionary<AI.LanePriority, string>();
						string[] priority = laneSet.Split(',');
						foreach(string laneInfoStr in priority) {
							string[] laneInfo = laneInfoStr.Split('=');
							if (laneInfo.Length > 0) {
								
								AI.LanePriority priorityLane = AI.LanePriority.None;
								try {
									priorityLane = (AI.LanePriority) System.Enum.Parse(typeof(AI.LanePriority), laneInfo[0]);
								} catch {}
								
								if (priorityLane != AI.LanePriority.None) {	
									if (laneInfo.Length == 2) {
										priorityDict[priorityLane] = laneInfo[1];
									} else if (laneInfo.Length == 1) {
										priorityDict[priorityLane] = string.Empty;
									}
								}
							} else {
								Debug.LogWarning("could not parse lane priority (\"" + laneInfoStr + "\") for card: " + cardInfo.name);
							}
						}
						// One dictionary is appended per group even when every entry in it was
						// dropped.
						newCard.lanePriorities.Add(priorityDict);
					}
				}
				
				int attackPoints = 0;
				int.TryParse(cardInfo.ap, out attackPoints);
				newCard.attackPoints = attackPoints;
				
				int healthPoints = 0;
				int.TryParse(cardInfo.hp, out healthPoints);
				newCard.healthPoints = healthPoints;
				
				// Reads the same hp column as healthPoints, so a new card starts at full health.
				int maxHealthPoints = 0;
				int.TryParse(cardInfo.hp, out maxHealthPoints);
				newCard.maxHealthPoints = maxHealthPoints;
				
				newCard.role = CardRole.None;
				
				// Codes must match exactly; any unlisted value leaves the None set just above. The
				// type, target and rarity switches below follow the same rule.
				switch(cardInfo.role) {
				case "O": newCard.role = CardRole.Offensive; break;
				case "P": newCard.role = CardRole.Push; break;
				case "T": newCard.role = CardRole.Tactic; break;
				case "S": newCard.role = CardRole.Structure; break;
				}
				
				newCard.troopType = Troop.Type.None;
				switch (cardInfo.type) {
				case "Soldier": newCard.troopType = Troop.Type.Soldier; break;
				case "Mutate": newCard.troopType = Troop.Type.Mutate; break;
				case "Vehicle": newCard.troopType = Troop.Type.Vehicle; break;
				case "Instant": newCard.troopType = Troop.Type.Instant; break;
				case "Target Lane": newCard.troopType = Troop.Type.TargetLane; break;
				case "All Lanes": newCard.troopType = Troop.Type.AllLanes; break;
				case "Structure": newCard.troopType = Troop.Type.Structure; break;
				}
				
				newCard.tacticTargetType = TacticTargetType.None;
				switch (cardInfo.tactic_targets)
				{
					case "All": newCard.tacticTargetType = TacticTargetType.All; break;
					case "Enemies": newCard.tacticTargetType = TacticTargetType.Enemies; break;
					case "Flying": newCard.tacticTargetType = TacticTargetType.Flying; break;
					case "Friendlies": newCard.tacticTargetType = TacticTargetType.Friendlies; break;
					case "Mutates": newCard.tacticTargetType = TacticTargetType.Mutates; break;
					case "NonFlying": newCard.tacticTargetType = TacticTargetType.NonFlying; break;
				
				}

				
				
				
				int size = 0;
				int.TryParse(cardInfo.size, out size);
				newCard.troopSize = size;
				
				newCard.rarity = CardRarity.None;
				
				// A rarity cell of "DLC" is not listed here, so such cards get CardRarity.None
				// even though the random pickers below accept them.
				switch(cardInfo.rarity) {
				case "C": newCard.rarity = CardRarity.Common; break;
				case "R": newCard.rarity = CardRarity.Rare; break;
				case "RR": newCard.rarity = CardRarity.SuperRare; break;
				}
				
				// An ability is added only when its name cell is non-empty; a non-numeric
				// parameter arrives as 0.
				string ability1 = cardInfo.ability1;
				int ability1Param = -1;
				int.TryParse(cardInfo.ability1param, out ability1Param);
				if (!ability1.Equals(string.Empty)) {
					newCard.AddAbility(ability1,ability1Param);
				}
				
				
				string ability2 = cardInfo.ability2;
				int ability2Param = -1;
				int.TryParse(cardInfo.ability2param, out ability2Param);
				if (!ability2.Equals(string.Empty)) {
					newCard.AddAbility(ability2,ability2Param);
				}
				
				newCard.owner = cardInfo.owner;
				
				
				return newCard;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Owner is compared exactly, without trimming. Each match goes back through GetCard by name,
	/// so two rows sharing a name both yield copies of the first.
	/// </summary>
	public List<Card> GetCardsByOwner(string ownerName)	 {
		List<Card> cardList = new List<Card>();
		foreach (CsvCard cardInfo in _cards) {
			if (cardInfo.owner == ownerName) {
				cardList.Add(GetCard(cardInfo.name));
			}
		}
		return cardList;
	}
	
	public List<string> GetCardNamesByOwner(string ownerName)	 {
		List<string> cardList = new List<string>();
		foreach (CsvCard cardInfo in _cards) {
			if (cardInfo.owner == ownerName) {
				cardList.Add(cardInfo.name);
			}
		}
		return cardList;
	}
	
	/// <summary>
	/// Matches on the trimmed name only, never on a code, and takes the description from the
	/// big_card column; returns null when the name is absent.
	/// </summary>
	public Ability GetAbility (string abilityName) {
		foreach(CsvAbility ability in _abilities) {
			if (ability.name.Trim() == abilityName.Trim()) {
				Ability newAbility = new Ability();
				newAbility.name = ability.name;
				newAbility.description = ability.big_card;
				return newAbility;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Quotes come from the pool first. Only when the pool has none for this commander and
	/// situation is it refilled with every matching row. With quotes A, B and C, using A and B
	/// makes the next call return only C; after C is used, the next call returns all three again.
	/// </summary>
	public List<string> GetDialog (string commander, string situation)	 {
		List<string> dialogList = new List<string>();
		foreach (CsvDialog dialog in _dialogPool) {
			if (dialog.commander == commander && dialog.situation == situation) {
				dialogList.Add(dialog.quote);
			}
		}
		if (dialogList.Count == 0) {
			foreach (CsvDialog dialog in _dialog) {
				if (dialog.commander == commander && dialog.situation == situation) {
					_dialogPool.Add (dialog);
					dialogList.Add(dialog.quote);
				}
			}
		}
		return dialogList;
	}
	
	/// <summary>
	/// Removes the first pooled row with this exact quote text, whatever its commander or
	/// situation. The break is required, because removing from a List during foreach makes the
	/// loop's next step throw InvalidOperationException.
	/// </summary>
	public void UseDialog(string quote) {
		foreach (CsvDialog dialog in _dialogPool) {
			if (dialog.quote == quote) {
				_dialogPool.Remove(dialog);
				break;
			}
		}
	}
	
	/// <summary>
	/// Each row of the named deck adds its card qty times, in table order. A qty of "3" adds three
	/// copies, and an unparsable qty adds none.
	/// </summary>
	public List<string> GetDeck (string deckName)	 {
		List<string> deckList = new List<string>();
		foreach (CsvDeck deck in _decks) {
			if (deck.deck_name == deckName) {
				int cardQty = 0;
				int.TryParse(deck.qty, out cardQty);
				for (int i = 0; i < cardQty; ++i) {
					deckList.Add(deck.card);
				}
			}
		}
		return deckList;
	}
	
	/// <summary>
	/// Common maps to "C", Rare to "R" and SuperRare to "RR", and only SuperRare adds DLC owner
	/// names for owned SKUs. Rows whose rarity is "DLC" qualify at every rarity when their owner is
	/// listed. Returns an empty string when no row fits.
	/// </summary>
	public string GetRandomCardNameForOwnerAndRarity (string commander, CardRarity rarity)	 {
		List<string> ownerList = new List<string>();
		ownerList.Add(commander);
		List<string> cardList = new List<string>();
		string csvRarity = "C";
		if (rarity == CardRarity.Rare) {
			csvRarity = "R";
		} if (rarity == CardRarity.SuperRare) {
			csvRarity = "RR";
			
			if (The.One.persistenceMgr.ownedSkus.Contains("traxxfalcons")) {
				ownerList.Add("TRAXX DLC");
			}
			
			if (The.One.persistenceMgr.ownedSkus.Contains("andoroidjunior")) {
				ownerList.Add("A.JR. DLC");
			}
			
			if (The.One.persistenceMgr.ownedSkus.Contains("blobxzone")) {
				ownerList.Add("XZONE DLC");
			}
			
			if (The.One.persistenceMgr.ownedSkus.Contains("captdefensor")) {
				ownerList.Add("C.D. DLC");
			}
			
			if (The.One.persistenceMgr.ownedSkus.Contains("longbowpanzer")) {
				ownerList.Add("ARMOR DLC");
			}
		}
		foreach (CsvCard cardInfo in _cards) {
			if ( ownerList.Contains(cardInfo.owner) ) {
				if (cardInfo.rarity == csvRarity || cardInfo.rarity == "DLC")
					cardList.Add(cardInfo.name);
			}
		}
		if (cardList.Count > 0) {
			// The int overload of Random.Range excludes its maximum, so idx is always a valid
			// index.
			int idx = Random.Range (0, cardList.Count);
			return cardList[idx];
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Any rarity other than SuperRare selects "R" rows, Common included. excludeNumbers may be
	/// null, and an empty string means no candidate remained.
	/// </summary>
	public string GetRandomNumberForOwnerAndRarity (string commander, CardRarity rarity, List<string> excludeNumbers) {
		List<string> numberList = new List<string>();
		string csvRarity = "R";
		if (rarity == CardRarity.SuperRare) {
			csvRarity = "RR";
		}
		
		foreach (CsvNumber numberInfo in _numbers) {
			if ( numberInfo.commander == commander && numberInfo.rarity == csvRarity) {
				if (excludeNumbers == null || !excludeNumbers.Contains(numberInfo.number))
					numberList.Add (numberInfo.number);
			}
		}
		if (numberList.Count > 0) {
			int idx = UnityEngine.Random.Range (0, numberList.Count);
			return numberList[idx];
		}
		return string.Empty;
	}
	
	/// <summary>
	/// rare selects R, RR and DLC cards; otherwise only C cards. The owner list differs from the
	/// commander table, with "SHADOW" and no "SGT SLAM".
	/// </summary>
	public List<string> GetAllEligibleCardNames (bool rare = true) {
		// needed to figure out which v1.1 vs 1.0 cards are unlocked now
		The.One.persistenceMgr.LoadPrefs();
		
		List<string> cardList = new List<string>();
		List<string> ownerList = new List<string>();
		ownerList.Add("FANCYBOT");
		ownerList.Add("STARDOG");
		ownerList.Add("CPL KRAK");
		ownerList.Add("CYTOSINOR");
		ownerList.Add("SGT BLOK");
		ownerList.Add("COSBLAST");
		ownerList.Add("URACILLON");
		ownerList.Add("HATE BIT");
		ownerList.Add("SHADOW");
		
		// Adds one DLC owner name per owned SKU, the same mapping
		// GetRandomCardNameForOwnerAndRarity uses.
		if (The.One.persistenceMgr.ownedSkus.Contains("traxxfalcons")) {
			ownerList.Add("TRAXX DLC");
		}
		
		if (The.One.persistenceMgr.ownedSkus.Contains("andoroidjunior")) {
			ownerList.Add("A.JR. DLC");
		}
		
		if (The.One.persistenceMgr.ownedSkus.Contains("blobxzone")) {
			ownerList.Add("XZONE DLC");
		}
		
		if (The.One.persistenceMgr.ownedSkus.Contains("captdefensor")) {
			ownerList.Add("C.D. DLC");
		}
		
		if (The.One.persistenceMgr.ownedSkus.Contains("longbowpanzer")) {
			ownerList.Add("ARMOR DLC");
		}
		
		// A name is added once per matching row, so duplicate rows produce duplicate names.
		foreach (CsvCard cardInfo in _cards) {
			if (rare) {
				if ( ownerList.Contains(cardInfo.owner) ) {
					if (cardInfo.rarity == "R" || cardInfo.rarity == "RR" || cardInfo.rarity == "DLC")
						cardList.Add(cardInfo.name);
				}
			} else {
				if ( ownerList.Contains(cardInfo.owner) ) {
					if (cardInfo.rarity == "C")
						cardList.Add(cardInfo.name);
				}
			}
		}
		return cardList;
	}
	
	/// <summary>
	/// Returns null for any commander that Reload did not store.
	/// </summary>
	public CommanderInfo GetCommanderInfo (EnemyCommander commander) {
		return _commanderDict.ContainsKey(commander) ? _commanderDict[commander] : null;
	}
	
	/// <summary>
	/// With rows in ascending xp order, this keeps the highest threshold not above currentXp; the
	/// first row is always accepted as a start. With thresholds 0, 100 and 250 and currentXp 180,
	/// row 0 is taken, 100 replaces it, and 250 is skipped. At least one level row must exist, or
	/// foundCsvLevel stays null and the reads below throw.
	/// </summary>
	public XPLevel GetLevelForXP(int currentXp) {
		CsvLevel foundCsvLevel = null;
		foreach (CsvLevel csvLevel in _levels) {
			
			int comparingXP = -1;
			int.TryParse(csvLevel.xp, out comparingXP);
			
			int currentMaxXP = -1;
			if (foundCsvLevel != null) {
				int.TryParse(foundCsvLevel.xp, out currentMaxXP);
			} 
			
			if ( foundCsvLevel == null || (comparingXP > currentMaxXP && currentXp >= comparingXP ) )
			{
				foundCsvLevel = csvLevel;
			}
		}
		
		XPLevel info = new XPLevel();
		int level = -1;
		int.TryParse(foundCsvLevel.level, out level);
		info.level = level;
		info.levelUpFlavorText = foundCsvLevel.flavor_text;
		
		int handCards = -1;
		int.TryParse(foundCsvLevel.hand_cards, out handCards);
		info.maxCardsInHand = handCards;
		
		int calcSize = -1;
		int.TryParse(foundCsvLevel.calculator_numerals, out calcSize);
		info.maxCalcSize = calcSize;
		
		int calcordSize = -1;
		int.TryParse(foundCsvLevel.calculord_numerals, out calcordSize);
		info.maxCalcSizeCalculord = calcordSize;
		
		int health = -1;
		int.TryParse(foundCsvLevel.base_health, out health);
		info.startingHealth = health;
		
		// A blank multiplier cell yields 0, and info.multiplier must already exist on a new
		// XPLevel.
		float mult_FANCYBOT = 0;
		float mult_STARDOG = 0;
		float mult_CPL_KRAK = 0;
		float mult_CYTOSINOR = 0;
		float mult_SGT_BLOK = 0;
		float mult_COSBLAST = 0;
		float mult_URACILLON = 0;
		float mult_HATE_BIT = 0;
		float mult_SHADOW_NERD = 0;
		
		float.TryParse(foundCsvLevel.mult_FANCYBOT, out mult_FANCYBOT);
		float.TryParse(foundCsvLevel.mult_STARDOG, out mult_STARDOG);
		float.TryParse(foundCsvLevel.mult_CPL_KRAK, out mult_CPL_KRAK);
		float.TryParse(foundCsvLevel.mult_CYTOSINOR, out mult_CYTOSINOR);
		float.TryParse(foundCsvLevel.mult_SGT_BLOK, out mult_SGT_BLOK);
		float.TryParse(foundCsvLevel.mult_COSBLAST, out mult_COSBLAST);
		float.TryParse(foundCsvLevel.mult_URACILLON, out mult_URACILLON);
		float.TryParse(foundCsvLevel.mult_HATE_BIT, out mult_HATE_BIT);
		float.TryParse(foundCsvLevel.mult_SHADOW_NERD, out mult_SHADOW_NERD);
		
		info.multiplier[EnemyCommander.Fancybot] = mult_FANCYBOT;
		info.multiplier[EnemyCommander.Stardog] = mult_STARDOG;
		info.multiplier[EnemyCommander.CplKrak] = mult_CPL_KRAK;
		info.multiplier[EnemyCommander.Cytosinor] = mult_CYTOSINOR;
		info.multiplier[EnemyCommander.SgtBlok] = mult_SGT_BLOK;
		info.multiplier[EnemyCommander.Cosblast] = mult_COSBLAST;
		info.multiplier[EnemyCommander.Uracillon] = mult_URACILLON;
		info.multiplier[EnemyCommander.HateBit] = mult_HATE_BIT;
		info.multiplier[EnemyCommander.ShadowNerd] = mult_SHADOW_NERD;
		
		return info;
	}
	/// <summary>
	/// Level is 1-based and reads row level-1, so rows must be ordered by level and level must be
	/// at least 1. A level beyond the row count returns null.
	/// </summary>
	public XPLevel GetLevel(int level) {
		
		if (_levels.Count >= level ) {
			CsvLevel csvLevel = (CsvLevel)_levels[level-1];
			
			XPLevel info = new XPLevel();
			int levelNumber = -1;
			int.TryParse(csvLevel.level, out levelNumber);
			info.level = levelNumber;

			int xp = -1;
			int.TryParse(csvLevel.xp, out xp);
			info.xp = xp;
			
			info.levelUpFlavorText = csvLevel.flavor_text;
			
			int handCards = -1;
			int.TryParse(csvLevel.hand_cards, out handCards);
			info.maxCardsInHand = handCards;
			
			int calcSize = -1;
			int.TryParse(csvLevel.calculator_numerals, out calcSize);
			info.maxCalcSize = calcSize;
			
			int calcordSize = -1;
			int.TryParse(csvLevel.calculord_numerals, out calcordSize);
			info.maxCalcSizeCalculord = calcordSize;
			
			int health = -1;
			int.TryParse(csvLevel.base_health, out health);
			info.startingHealth = health;
			
			float mult_FANCYBOT = 0;
			float mult_STARDOG = 0;
			float mult_CPL_KRAK = 0;
			float mult_CYTOSINOR = 0;
			float mult_SGT_BLOK = 0;
			float mult_COSBLAST = 0;
			float mult_URACILLON = 0;
			float mult_HATE_BIT = 0;
			float mult_SHADOW_NERD = 0;
			
			float.TryParse(csvLevel.mult_FANCYBOT, out mult_FANCYBOT);
			float.TryParse(csvLevel.mult_STARDOG, out mult_STARDOG);
			float.TryParse(csvLevel.mult_CPL_KRAK, out mult_CPL_KRAK);
			float.TryParse(csvLevel.mult_CYTOSINOR, out mult_CYTOSINOR);
			float.TryParse(csvLevel.mult_SGT_BLOK, out mult_SGT_BLOK);
			float.TryParse(csvLevel.mult_COSBLAST, out mult_COSBLAST);
			float.TryParse(csvLevel.mult_URACILLON, out mult_URACILLON);
			float.TryParse(csvLevel.mult_HATE_BIT, out mult_HATE_BIT);
			float.TryParse(csvLevel.mult_SHADOW_NERD, out mult_SHADOW_NERD);
			
			info.multiplier[EnemyCommander.Fancybot] = mult_FANCYBOT;
			info.multiplier[EnemyCommander.Stardog] = mult_STARDOG;
			info.multiplier[EnemyCommander.CplKrak] = mult_CPL_KRAK;
			info.multiplier[EnemyCommander.Cytosinor] = mult_CYTOSINOR;
			info.multiplier[EnemyCommander.SgtBlok] = mult_SGT_BLOK;
			info.multiplier[EnemyCommander.Cosblast] = mult_COSBLAST;
			info.multiplier[EnemyCommander.Uracillon] = mult_URACILLON;
			info.multiplier[EnemyCommander.HateBit] = mult_HATE_BIT;
			info.multiplier[EnemyCommander.ShadowNerd] = mult_SHADOW_NERD;
			
			return info;
		}
		
		return null;
	}

}
