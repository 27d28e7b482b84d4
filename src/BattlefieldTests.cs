/*
 * Sets up a fixed development battle against HateBit. The coroutine resets the battle managers,
 * hides menus and speech, starts AI combat and sets both commanders' HP. One frame later it places
 * a hand-picked layout of Blue and Yellow troops, then gives Blue the turn in the Deployment phase
 * with the dashboard enabled.
 */
using System.Collections;
using UnityEngine;

public class BattlefieldTests : MonoBehaviour {
	/// <summary>
	/// Stops any coroutine started on this component, including a running OpenDevBattlefield, and
	/// unloads unused assets.
	/// </summary>
	public void Reset() {
		StopAllCoroutines();
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Must be started with StartCoroutine because it yields once. The setup before the yield runs
    /// in the calling frame, and the troop placement runs one frame later.
    /// </summary>
    public IEnumerator OpenDevBattlefield() {
        // Sets the opponent and reloads saved prefs first, then calls Reset on the battlefield,
        // dashboard, both commanders, turn, score, medal and rating managers and both card hands.
        The.One.gameMgr.opposingCommander = EnemyCommander.HateBit;
        
        The.One.persistenceMgr.LoadPrefs();
        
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
		
		// Hides the main menu, the expanded card, the lane buttons and all speech, then centres
		// the battle manager on screen.
		The.One.mainMenu.Hide();
		The.One.expandedCard.Hide();
		
		The.One.battleMgr.deploymentMgr.HideLaneButtons();
		
        The.One.speechMgr.HideAllSpeech();
        Util.CenterOnScreen(The.One.battleMgr.gameObject);

		The.One.battleMgr.AI.StartCombat();
        
        // Blue's max HP is 10 during the tutorial; otherwise it is the starting health of the
        // current XP level.
        The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
        The.One.battleMgr.CommanderBlue.avatar.Idle();
        
        // Yellow's max HP is read from AI.commanderInfo after StartCombat has run.
        The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
        
        // HP incrementing starts for both commanders only after their max HP has been set.
        The.One.battleMgr.CommanderBlue.StartIncrementingHp();
        The.One.battleMgr.CommanderYellow.StartIncrementingHp();

        yield return null;
        
        TroopSprite troopSprite = null;

        // Blue gets thirteen fixed placements across lanes A, B and C. troopSprite is overwritten
        // on each placement and is read only after some Yellow placements.
        troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("DEATH HAWK"), LaneID.A, ZoneID.Blue8);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC TITAN"), LaneID.A, ZoneID.Blue7);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE HUNTER"), LaneID.B, ZoneID.BlueTube);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("HOVER DOZER"), LaneID.B, ZoneID.Blue7);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("BIO SAUCER"), LaneID.B, ZoneID.Blue5);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("BIO SAUCER"), LaneID.B, ZoneID.Blue3);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("ASTRO NINJA"), LaneID.B, ZoneID.Blue2);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.B, ZoneID.Blue1);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.B, ZoneID.Midway);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("VTOL FIRELICH"), LaneID.C, ZoneID.Blue8);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("ASTRO NINJA"), LaneID.C, ZoneID.Blue7);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.C, ZoneID.Blue6);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.C, ZoneID.Blue5);

		// Three of the eleven Yellow troops are COSMO WRECKER cards that get the PHALANX ability,
		// with -1 as the second argument, and are renamed HATE WRECKERS through the placed
		// sprite's card. The two in lane A sit in Blue zones. The COSMO WRECKER in lane B Yellow5
		// is left unchanged.
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.A, ZoneID.Blue6);
		troopSprite.card.AddAbility("PHALANX", -1);
		troopSprite.card.cardDisplayName = "HATE WRECKERS";
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.A, ZoneID.Blue1);
		troopSprite.card.AddAbility("PHALANX", -1);
		troopSprite.card.cardDisplayName = "HATE WRECKERS";
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMO CAT"), LaneID.B, ZoneID.Yellow1);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SUPPORT GUNNER"), LaneID.B, ZoneID.Yellow3);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMIUM ENGINEER"), LaneID.B, ZoneID.Yellow4);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.B, ZoneID.Yellow5);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("MUTATE SHRIEKER"), LaneID.B, ZoneID.Yellow6);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COMBAT DATABOT"), LaneID.C, ZoneID.Midway);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("LT. NAILS"), LaneID.C, ZoneID.Yellow1);
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.C, ZoneID.Yellow2);
		troopSprite.card.AddAbility("PHALANX", -1);
		troopSprite.card.cardDisplayName = "HATE WRECKERS";
		troopSprite = The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("OMEGA TANK"), LaneID.C, ZoneID.Yellow4);
		
		// Gives the turn to Blue in the Deployment phase and enables the whole dashboard.
		The.One.battleMgr.turnMgr.currentTeam = Team.BlueTeam;
		The.One.battleMgr.turnMgr.phase = TurnManager.Phase.Deployment;
		The.One.battleMgr.dashboard.EnableAll();
    }
}
