/*
 * Holds the battle-wide state: the opposing commander, whether the game is over or in the
 * tutorial, and registries of troop sprites and combat cards. It maps each commander value to the
 * strings used for cards, sprites, prefabs and the versus screen. Its coroutines let callers wait
 * until every registered troop stops animating, moving or deploying. GameOverMan halts the battle
 * subsystems and runs victory scoring or records defeat, then pauses time until the player taps.
 * EndCombat later resets those subsystems and recycles everything in the registries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameMgr : MonoBehaviour 
{
	#region Singleton

	private static GameMgr _thisInstance;

	#endregion

	#region Member Variables

	private static GameObject _thisGameObject;

	/// <summary>
	/// Counts Overkill calls; the spoken line fires only when this reaches exactly 3.
	/// </summary>
	private int _overkillCount;

	private EnemyCommander _opposingCommander;
	private List<TroopSprite> _allTroopSprites = new List<TroopSprite>();
	private List<CombatCard> _allCombatCards = new List<CombatCard>();
	private List<CombatCardYellow> _allYellowCombatCards = new List<CombatCardYellow>();

	/// <summary>
	/// Only meaningful against SgtSlam, the commander that isTutorial checks. It splits the
	/// tutorial into on-rails and off-rails modes below.
	/// </summary>
	private bool _tutorialIsOffTheRails;

	#endregion

	#region Properties

	public bool isGameOver { get; set; }
	public PackedSprite victorySprite { get; set; }
	public EnemyCommander lastCommanderFought { get; set; }

	public EnemyCommander opposingCommander {
		get { return _opposingCommander; }
		set { _opposingCommander = value; }
	}
	
	public string opposingCommanderCardOwnerName { get { return CardOwnerNameForCommander (_opposingCommander); } }
	public string opposingCommanderSpriteName { get { return SpriteNameForCommander(_opposingCommander); } }
	public string opposingCommanderVersusName { get { return VersusNameForCommander(_opposingCommander); } }
	public string opposingCommanderPrefabName { get { return PrefabNameForCommander(_opposingCommander); } }

	public List<TroopSprite> allTroopSprites {
		get { return _allTroopSprites; }
		set { _allTroopSprites = value; }
	}

	public List<CombatCard> allCombatCards {
		get { return _allCombatCards; }
		set { _allCombatCards = value; }
	}
	
	public List<CombatCardYellow> allYellowCombatCards {
		get { return _allYellowCombatCards; }
		set { _allYellowCombatCards = value; }
	}

	public bool tutorialIsOffTheRails {
		get { return _tutorialIsOffTheRails; }
		set { this._tutorialIsOffTheRails = value;}
	}

	public bool isTutorial { 
        get { return _opposingCommander == EnemyCommander.SgtSlam; } 
    }

    public bool isOnRailsTutorial { 
        get { return !_tutorialIsOffTheRails && _opposingCommander == EnemyCommander.SgtSlam; } 
    }

    public bool isOffRailsTutorial { 
        get { return _tutorialIsOffTheRails && _opposingCommander == EnemyCommander.SgtSlam; } 
    }

	#endregion

	#region Behaviors

	public void Awake() 
	{
		// Starts true, so the game counts as over until something else clears the flag.
		// GameOverMan sets it true again.
		isGameOver = true;
		lastCommanderFought = EnemyCommander.None;
	}

	public void SaveState(ES2Writer writer)
	{
		// The commander is stored as its int value, so RestoreState depends on the enum's numbers
		// staying the same.
		writer.Write((int)_opposingCommander, "g-cmdr");
	}
	
	public void RestoreState(ES2Reader reader)
	{
		_opposingCommander = (EnemyCommander)reader.Read<int>("g-cmdr");
	}
	#region Accepting Card Text from Commander Type

	/// <summary>
	/// Fancybot has its own case here, so only None or an unlisted value yields "ERROR". The three
	/// methods below instead fall back to FANCYBOT.
	/// </summary>
	public static string CardOwnerNameForCommander(EnemyCommander commander) {
		switch (commander) {
			case EnemyCommander.Fancybot: return "FANCYBOT";
			case EnemyCommander.SgtSlam: return "SGT SLAM";
			case EnemyCommander.Stardog: return "STARDOG";
			case EnemyCommander.CplKrak: return "CPL KRAK";
			case EnemyCommander.Cytosinor: return "CYTOSINOR";
			case EnemyCommander.SgtBlok: return "SGT BLOK";
			case EnemyCommander.Cosblast: return "COSBLAST";
			case EnemyCommander.Uracillon: return "URACILLON";
			case EnemyCommander.HateBit: return "HATE BIT";
			case EnemyCommander.ShadowNerd: return "SHADOW";
			default: return "ERROR";
		}
	}

	public static string SpriteNameForCommander(EnemyCommander commander)
	{
		switch (commander) {
		case EnemyCommander.SgtSlam: return "SGT SLAM";
		case EnemyCommander.Stardog: return "STARDOG";
		case EnemyCommander.CplKrak: return "CPL KRAK";
        case EnemyCommander.Cytosinor: return "CYTOSINOR";
        case EnemyCommander.SgtBlok: return "SGT BLOK";
        case EnemyCommander.Cosblast: return "COSBLAST";
        case EnemyCommander.Uracillon: return "URACILLON";
        case EnemyCommander.HateBit: return "HATE BIT";
        case EnemyCommander.ShadowNerd: return "SHADOW NERD";
		default: return "FANCYBOT";
		}
	}

	public static string PrefabNameForCommander(EnemyCommander commander) {
		switch (commander) {
			case EnemyCommander.SgtSlam: return "SGTSLAM";
			case EnemyCommander.Stardog: return "STARDOG";
			case EnemyCommander.CplKrak: return "CPLKRAK";
			case EnemyCommander.Cytosinor: return "CYTOSINOR";
			case EnemyCommander.SgtBlok: return "SGTBLOK";
			case EnemyCommander.Cosblast: return "COSBLAST";
			case EnemyCommander.Uracillon: return "URACILLON";
			case EnemyCommander.HateBit: return "HATEBIT";
			case EnemyCommander.ShadowNerd: return "SHADOWNERD";
			default: return "FANCYBOT";
		}
	}

	public static string VersusNameForCommander(EnemyCommander commander)
	{
		switch (commander) {
		case EnemyCommander.SgtSlam: return "GUNNY SLAM";
		case EnemyCommander.Stardog: return "STARDOG";
		case EnemyCommander.CplKrak: return "CPL. KRAK";
        case EnemyCommander.Cytosinor: return "CYTOSINOR";
        case EnemyCommander.SgtBlok: return "SGT. BLOK";
        case EnemyCommander.Cosblast: return "COSBLAST";
        case EnemyCommander.Uracillon: return "URACILLON";
        case EnemyCommander.HateBit: return "HATE BIT!!!";
        case EnemyCommander.ShadowNerd: return "SHADOW NERD";
		default: return "FANCYBOT";
		}
	}

	#endregion
	/// <summary>
	/// Polls every frame and ends only after a full pass finds no troop with a playing effect
	/// sprite or in a death or effect state. It always yields at least one frame and skips null
	/// entries.
	/// </summary>
	public IEnumerator WaitForAllTroopEffectAnims () {
		bool wait = true;
		while (wait) {
			wait = false;
			for (int i = 0; i < The.One.gameMgr.allTroopSprites.Count; i++) {
				var troopSprite = The.One.gameMgr.allTroopSprites [i];
				if (troopSprite != null) {
					if (troopSprite.effectSprite.IsAnimating () || troopSprite.state == TroopSprite.State.AnimatingDeath || troopSprite.state == TroopSprite.State.AnimatingEffect) {
						wait = true;
					}
				}
			}
			yield return null;
		}
	}

	public IEnumerator WaitForAllTroopsToStopMoving() 
	{
		// Waits on each troop in turn from the end of the list. Troops already passed are not
		// rechecked. If entries are removed during a yield, the index can exceed Count, and that
		// case is logged and skipped rather than read.
		for (int i = _allTroopSprites.Count - 1; i >= 0; i--) {
			if (i >= 0 && i < _allTroopSprites.Count) {
				TroopSprite troopSprite = _allTroopSprites [i];
				while (troopSprite != null && troopSprite.isMoving) {
					yield return null;
				}
			} else {
				Debug.LogWarningFormat ("WaitForAllTroopsToStopMoving: {0} is out of range!", i);
			}
		}
	}

	public IEnumerator WaitForAllTroopsToStopDeploying() 
	{
		for (int i = _allTroopSprites.Count - 1; i >= 0; i--) {
			if (i >= 0 && i < _allTroopSprites.Count) {
				TroopSprite troopSprite = _allTroopSprites [i];
				while (troopSprite != null && troopSprite.state == TroopSprite.State.Deploying) {
					yield return null;
				}
			} else {
				Debug.LogWarningFormat ("WaitForAllTroopsToStopDeploying: {0} is out of range!", i);
			}
		}
	}
	
	/// <summary>
	/// Each call adds the OVERKILL_HP score and flashes the sprite, so a hit that takes Yellow from
	/// -1 to -3 scores twice.
	/// </summary>
	public void Overkill() {
        _overkillCount++;
		The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict ["OVERKILL_HP"]);
        StartCoroutine(The.One.battleMgr.scoreMgr.FlashOverkillSprite());

        if (The.One.persistenceMgr.isTurboMode == false && _overkillCount == 3) {
            The.One.speechMgr.Speak("OVERKILL", false, -1);
        }
	}

	/// <summary>
	/// Runs on this component, so stopping the battle subsystems' coroutines here does not end this
	/// sequence.
	/// </summary>
	public IEnumerator GameOverMan() {
		isGameOver = true;
		The.One.battleMgr.battlefield.StopAllCoroutines ();
		The.One.battleMgr.turnMgr.StopAllCoroutines (); 
		The.One.battleMgr.AI.StopAllCoroutines ();
		The.One.battleMgr.tactics.StopAllCoroutines ();
		The.One.battleMgr.bonusMgr.StopAllCoroutines ();
		The.One.battleMgr.calcLogic.StopAllCoroutines ();
		The.One.battleMgr.deploymentMgr.StopAllCoroutines ();
		The.One.battleMgr.dashboard.DisableAll ();
		// The one-frame yield comes before the troop clean-up, so troop sprites are stopped on the
		// frame after the subsystems.
		yield return null;
		
		// Stop all the pending animations of the troops,
		// so their sprites aren't left hanging.
		foreach (var troopSprite in _allTroopSprites) {
			if (troopSprite == null) continue;
			troopSprite.StopShooting ();
			troopSprite.StopShouting ();
			troopSprite.StopAllCoroutines ();
		}
		
		The.One.soundMgr.FadeOutTheme (SoundMgr.SoundName.ThemeBattle);

		// The SgtSlam tutorial returns to its on-rails script. None of the victory scoring, the
		// pause or the tap prompt below runs for it.
		if (_opposingCommander == EnemyCommander.SgtSlam) {
			_tutorialIsOffTheRails = false;
			The.One.battleMgr.tutorialMgr.ContinueWithoutTapping ();
		} 
        else {
			The.One.battleMgr.calcLogic.DisableAllNumerals ();
			The.One.battleMgr.cardHand.DisableAllCards ();
			The.One.battleMgr.dashboard.DisableAll ();
			
			// Victory is decided by Yellow's count alone. Reaching here with Yellow above 0 logs a
			// defeat.
			if (The.One.battleMgr.CommanderYellow.currentHp <= 0) {
				The.One.gameLogMgr.WriteLine ("PLAYER 1 was VICTORIOUS");
                // Shock and Awe needs the win on Blue's turn with at least 40 points of commander
                // damage that turn, counted in Commander.Damage.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.medalMgr.damageDoneThisTurn >= 40) {
					The.One.medalMgr.isShockAndAwe = true;
				}
				if (The.One.battleMgr.CommanderBlue.currentHp == 1) {
					The.One.medalMgr.isPurpleHeart = true;
				}
				
				The.One.battleMgr.CommanderYellow.avatar.Defeated ();
                
                // Perfectionist Medal
                if (The.One.medalMgr.isPerfectionist) {
                    The.One.battleMgr.scoreMgr.perfectionistSprite.gameObject.SetActive(true);
                    The.One.battleMgr.scoreMgr.perfectionistSprite.transform.position = new Vector3 (The.One.mainCamera.screenHalfWidthMagnified, The.One.battleMgr.scoreMgr.perfectionistSprite.transform.position.y, The.One.battleMgr.scoreMgr.perfectionistSprite.transform.position.z);
                    The.One.soundMgr.PlayOneShot (SoundMgr.SoundName.Bonus1);
                    // Adds half the current score. For example, 2000 becomes 3000.
                    The.One.battleMgr.scoreMgr.AddPoints(The.One.battleMgr.scoreMgr.currentScore * 0.5f);
                    yield return new WaitForSeconds(0.5f);
                }

				// The victory sprite is loaded once and reused by later games. EndCombatLoop only
				// moves it off-screen.
				if (victorySprite == null) {
					GameObject victorySpriteGO = (GameObject)Instantiate (Resources.Load ("Prefabs/VICTORY"));
					victorySprite = victorySpriteGO.GetComponent<PackedSprite> ();
				}
				
				// It slides in from x = -480 at 40 units per step, one step every 0.02 s. That
				// takes 12 steps, about 0.24 s, and any overshoot is snapped to the origin.
				victorySprite.transform.position = new Vector3 (-480, 0, 0);
				victorySprite.GetComponent<FixedSpriteLayer>().UpdateZ();
				while (victorySprite.transform.position.x < 0) {
					victorySprite.transform.Translate (Vector3.right * 40.0f);
					if (victorySprite.transform.position.x > 0) {
						victorySprite.transform.position = Vector3.zero;
					}
					victorySprite.GetComponent<FixedSpriteLayer>().UpdateZ();
					yield return new WaitForSeconds (0.02f);
				}

				// Store the enemy commander that the player just beat into the
				// User Defaults, just in case it's the highest they've beat.
				if ((int)_opposingCommander > PlayerPrefs.GetInt ("max_commander", (int)EnemyCommander.Fancybot)) {
					PlayerPrefs.SetInt ("max_commander", (int)_opposingCommander);
					PlayerPrefs.Save ();
				}
				
				// Convert the player's remaining hp into score
				while (The.One.battleMgr.CommanderBlue.currentHp > 0) {
					The.One.battleMgr.CommanderBlue.currentHp--;
					The.One.battleMgr.CommanderBlue.UpdateHpText ();
					The.One.battleMgr.scoreMgr.AddPoints (The.One.csvMgr.scoreAmountDict ["EACH_HP_AFTER_VICTORY"]);
					The.One.soundMgr.PlayOneShot (SoundMgr.SoundName.JRPGText);
					yield return new WaitForSeconds (0.1f);
				}
			}
            else {
				The.One.gameLogMgr.WriteLine ("PLAYER 1 was DEFEATED");
			}
			
			// Show the game over sprite and then wait for the player to tap
			Time.timeScale = 0;
			The.One.overlay.Show (The.One.battleMgr.battlefield, "EndCombatContinueTapped", SpriteLayer.ExpandedCardOverlay);
            The.One.tapToContinue.Show (The.One.battleMgr.battlefield, "EndCombatContinueTapped");
        }
	}


	public void EndCombat() {
		StartCoroutine(EndCombatLoop());
	}
	
	/// <summary>
	/// Stops coroutines on the AI, hand, speech and deployment components, then resets the battle
	/// subsystems and moves the battle off-screen. One frame later it recycles every registered
	/// troop and card.
	/// </summary>
	public IEnumerator EndCombatLoop() {
		The.One.battleMgr.AI.StopAllCoroutines ();	
		The.One.battleMgr.cardHand.StopAllCoroutines ();
		The.One.speechMgr.StopAllCoroutines ();
		The.One.battleMgr.deploymentMgr.StopAllCoroutines ();
		
		The.One.battleMgr.tactics.Reset();
		The.One.battleMgr.battlefield.Reset ();
		The.One.battleMgr.tutorialMgr.Reset();
		The.One.battleMgr.deploymentMgr.Reset ();
		The.One.battleTransitionMgr.Reset();
		
		if (victorySprite != null) {
			victorySprite.gameObject.MoveOffScreen();
		}
		
		The.One.battleMgr.gameObject.MoveOffScreen();
		The.One.tapToContinue.Hide();
        The.One.overlay.Hide();
		yield return null;
		
		// Destroy all troop sprites (from the last round)
		for (int i = _allTroopSprites.Count - 1; i >= 0; i--) {
			if (_allTroopSprites.Count > i && _allTroopSprites[i] != null) {
				_allTroopSprites[i].StopAllCoroutines();
				_allTroopSprites[i].Recycle();
			}
		}
		
		for (int i = _allCombatCards.Count - 1; i >= 0; i--) {
			if (_allCombatCards.Count > i && _allCombatCards[i] != null) {
				_allCombatCards[i].SkullStopBlinking();
				_allCombatCards[i].StopAllCoroutines();
				_allCombatCards[i].Recycle();
			}
		}

		for (int i = _allYellowCombatCards.Count - 1; i >= 0; i--) {
			if (_allYellowCombatCards.Count > i && _allYellowCombatCards[i] != null) {
				// Yellow cards are shown face down again before being recycled.
				_allYellowCombatCards[i].cardBackSprite.PlayAnim("back");
				_allYellowCombatCards[i].StopAllCoroutines();
				_allYellowCombatCards[i].Recycle();
			}
		}

		// The expanded card is hidden only after another frame, once all recycling is done.
		yield return null;
		
		The.One.expandedCard.Hide();
	}
	#endregion
}
