using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A battle, part 2: the Fight button and the turns after it, the enemy's turns, score and bonuses,
/// victory, defeat and the debrief; then the rules they rest on.
/// </summary>
public class BattleEndTests
{
   static BattleMgr B { get { return The.One.battleMgr; } }

   static List<T> All<T>(Transform t, List<T> into = null) {
      into = into ?? new List<T>();
      into.AddRange(t.gameObject.GetComponents<T>());
      foreach( Transform child in t ) All(child, into);
      return into;
   }

   static string Path(Component c) { return GameConsole.PathOf(c.gameObject); }

   static string GameLog() { return File.ReadAllText(Game.DataFile("gamelog.txt")); }

   static List<string> Saved(string key) { return new List<string>(PlayerPrefs.GetString(key).Split(',')); }

   static bool PlayersTurn(Game game) { return game.screen.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button"); }

   /// <summary>
   /// Pays for each troop card in hand that a numeral on the calculator matches and deploys it in lane B.
   /// </summary>
   static void DeployWhatFits(Game game) {
      foreach( CombatCard card in All<CombatCard>(B.cardHand.transform) ) {
         Numeral n = All<Numeral>(B.calcLogic.cardHandNumerals.transform).Find(x => x.gameObject.activeInHierarchy && x.numeral == card.card.cost);
         if( card.card.role == CardRole.Tactic || n == null ) continue;
         game.Do("tap " + Path(n.buttonNormal));
         game.Do("tap " + Path(card.button));
         game.Do("tap LaneButtonB");
      }
   }

   /// <summary>
   /// Plays until the battle is over: taps through the enemy's cards, and on the player's turn
   /// deploys what fits (if asked) and taps FIGHT. Returns the fights.
   /// </summary>
   static int PlayOut(Game game, bool deploy, Action beforeFight = null) {
      int fights = 0;
      for( int i = 0; i < 100 && !The.One.gameMgr.isGameOver; i++ ) {
         if( game.screen.Contains("tap   TapToContinue") ) {
            game.Do("tap TapToContinueButton");
         } else if( PlayersTurn(game) ) {
            if( deploy ) DeployWhatFits(game);
            if( beforeFight != null ) beforeFight();
            game.Do("tap FightButton/Button");
            fights++;
         } else {
            game.Do("wait 5");
         }
      }
      game.Do("look");
      return fights;
   }

   // ---- the jobs ----

   [Fact]
   public void AWonBattleEndsInTheVictorySequenceAndTheDebriefPaysOutAndSaves() {
      // Level 3, so Stardog can be fought; beating him unlocks CPL KRAK.
      Game game = Game.AtMainMenu(2900);
      // Seeded for a battle in which a COMMANDO reaches the enemy tube.
      UnityEngine.Random.InitState(66);
      game.Battle("Stardog");
      B.CommanderBlue.currentHp = 30;
      int score = 0;
      int fights = PlayOut(game, true, () => {
         B.CommanderYellow.currentHp = Math.Min(B.CommanderYellow.currentHp, 1);
         score = B.scoreMgr.currentScore;
      });

      // Troops advanced down the lane and one in the enemy tube hit the commander.
      Assert.True(fights >= 5);
      Assert.Contains("BlueTeam COMMANDO_LaneB_ZoneYellowTube attacked the enemy base", GameLog());
      Assert.Contains("Battle(Clone)/battlefield/troopBucketGO/COMMANDO_LaneB_ZoneYellowTube", game.screen);
      Assert.Contains("CommanderYellow/hpText: -1", game.screen);
      // The victory sequence: overkill, the VICTORY sprite slid to the centre, the HP turned
      // into score, and the game waits for a tap.
      Assert.Contains("PLAYER 1 was VICTORIOUS", GameLog());
      Assert.Contains("position (0.0, 0.0, -0.0)", game.Do("look VICTORY(Clone)"));
      Assert.Contains("CommanderBlue/hpText: 0", game.screen);
      Assert.Contains("tap   TapToContinue(Clone)/TapToContinueButton: TAP TO CONTINUE", game.screen);
      Assert.Equal(0, Time.timeScale);
      Assert.Equal(3, PlayerPrefs.GetInt("max_commander"));
      int final = B.scoreMgr.currentScore;
      Assert.True(final > score + 30 * 10);

      // The buttons wait for the results.
      Assert.DoesNotContain("DeckEditorButton", game.Do("tap TapToContinueButton"));
      game.Do("wait 10");
      Assert.Contains("Debrief(Clone)/combatPointsText: COMBAT POINTS: " + final, game.screen);
      Assert.Contains("TURN " + B.turnMgr.currentTurnCounts[1] + " VICTORY: ", game.screen);
      int earned = int.Parse(The.One.debrief.finalScoreRightText.Text.Split(Environment.NewLine)[4]);
      // Below level 20 what is added stays under the level after next (5 at 5000 XP).
      Assert.Equal(2900 + Math.Min(earned, 5000 - 2900 - 1), SavedXp());
      Assert.Contains("text  Debrief(Clone)/Victory/LevelUp/levelUpNewLevelText: 4", game.screen);
      // The loot is in the saved library, the medals shown are saved for Stardog.
      List<string> loot = All<CombatCard>(The.One.debrief.lootGO.transform).ConvertAll(c => c.card.cardName);
      Assert.NotEmpty(loot);
      Assert.Equal(20 + loot.Count, Saved("player1_library").Count);
      Assert.All(loot, name => Assert.Contains(name, Saved("player1_library")));
      List<string> medals = The.One.debrief.medalTexts.FindAll(t => t.gameObject.activeSelf).ConvertAll(t => t.Text);
      Assert.NotEmpty(medals);
      Assert.All(medals, m => Assert.Contains(m, Saved("player1_medals_Stardog")));

      game.Do("tap DeckEditorButton");
      Assert.Contains("DeckEditor(Clone)/GlassAnchorGO/MainButtonsAnchor/ExitButton: EXIT", game.screen);
      Assert.DoesNotContain("  tap   Debrief(Clone)", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void TheEnemyPlaysTurnAfterTurnUntilThePlayerFallsAndTheDefeatDebriefLeadsBack() {
      Game game = Game.AtMainMenu().Battle();
      B.CommanderBlue.currentHp = 3;
      PlayOut(game, false);

      // The enemy played cards turn after turn, until the player's HP ran out.
      Assert.True(B.turnMgr.currentTurnCounts[2] >= 3);
      string[] log = GameLog().Split('\n');
      Assert.True(log.Count(l => l.Contains("YellowTeam deployed") || l.Contains("YellowTeam used")) >= 3);
      Assert.Contains("PLAYER 1 was DEFEATED", GameLog());
      // No VICTORY sprite; a tap goes to the defeat debrief and from there to the main menu.
      Assert.Contains("tap   TapToContinue(Clone)/TapToContinueButton: TAP TO CONTINUE", game.screen);
      Assert.Null(game.console.Find("VICTORY(Clone)"));
      game.Do("tap TapToContinueButton");
      game.Do("wait 4");
      Assert.Contains("text  Debrief(Clone)/Enemy/avatarSpeechText: Fancybot wins.", game.screen);
      Assert.Contains("tap   Debrief(Clone)/Defeat/TapAnywhereButton", game.screen);
      Assert.DoesNotContain("Debrief(Clone)/Victory", game.screen);
      game.Do("tap TapAnywhereButton");
      Assert.Contains("MainMenu(Clone)/playerXPLabel: PLAYER ONE | LVL: 1 | NEXT:500", game.screen);
      Assert.Equal(20, Saved("player1_library").Count);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void ClearingTheCalculatorTwiceAndEmptyingTheHandScoreTheBonusesAndEndTheTurn() {
      Game game = Game.AtMainMenu().Battle();
      while( !PlayersTurn(game) ) game.Do("tap TapToContinueButton");
      // The hand down to two troop cards; each is paid with the only numeral on the calculator.
      List<CombatCard> hand = All<CombatCard>(B.cardHand.transform);
      List<CombatCard> troops = hand.FindAll(c => c.card.role != CardRole.Tactic).GetRange(0, 2);
      hand.FindAll(c => !troops.Contains(c)).ForEach(c => B.cardHand.Discard(c.gameObject));
      int score = B.scoreMgr.currentScore;
      for( int i = 0; i < 2; i++ ) {
         B.calcLogic.ResetAllNumerals();
         B.calcLogic.StartCoroutine(B.calcLogic.DealCard(CalculatorLogic.CardSlot.TopLeft, troops[i].card.cost));
         game.Do("wait 1");
         Numeral n = B.calcLogic.cardHandNumerals.numerals[0];
         game.Do("tap " + Path(i == 0 ? n.buttonNormal : n.buttonCalculord));
         game.Do("tap " + Path(troops[i].button));
         Assert.True(ControlInput.Tap(game.console.Find("LaneButtonB")));
         UIButton banner = i == 0 ? B.bonusMgr.calculordBonusButton : B.bonusMgr.doubleCalculordBonusButton;
         Assert.True(Engine.RunUntil(() => banner.gameObject.activeInHierarchy, 5));
         if( i == 0 ) {
            game.Do("wait 3");
            // A first Calculord deals the larger calculator and the turn goes on.
            Assert.Equal(The.One.xpMgr.levelInfo.maxCalcSizeCalculord, B.calcLogic.NumeralCount());
            Assert.True(PlayersTurn(game));
            Assert.Equal(score + 10 * troops[0].card.metaCost + 100, B.scoreMgr.currentScore);
         }
      }
      // The second card is the second Calculord and empties the hand: Star Nerd, and the turn ends.
      // Scored: each card 10 x its place in the turn x its deploy cost; Calculord 100, the second 250;
      // Star Nerd 200, and 300 more with a Calculord before it.
      Assert.True(Engine.RunUntil(() => B.bonusMgr.starNerdBonusButton.gameObject.activeInHierarchy, 5));
      Assert.Equal(score + 10 * troops[0].card.metaCost + 100 + 20 * troops[1].card.metaCost + 250 + 200 + 300, B.scoreMgr.currentScore);
      Assert.True(Engine.RunUntil(() => B.turnMgr.currentTeam == Team.YellowTeam, 30));
      // Both Calculord bonuses used the whole calculator: 4 + 5 numerals this turn.
      Assert.Equal(9, B.calculordRatingMgr.calculordRating);
      Assert.Equal(1, B.calculordRatingMgr.roundCount);
      Assert.Empty(Engine.Errors);
   }

   // ---- the rules ----

   /// <summary>
   /// The player's turn on an empty board, against a commander who from now on plays no cards
   /// (the development option), with only troop cards in the player's hand.
   /// </summary>
   static Game Board() {
      Game game = Game.AtMainMenu().Battle();
      while( !PlayersTurn(game) ) game.Do("tap TapToContinueButton");
      The.One.persistenceMgr.pacifistCommanders = true;
      The.One.gameMgr.allTroopSprites.ToArray().ToList().ForEach(t => t.Recycle());
      All<CombatCard>(B.cardHand.transform).FindAll(c => c.card.role == CardRole.Tactic).ForEach(c => B.cardHand.Discard(c.gameObject));
      B.CommanderBlue.currentHp = B.CommanderYellow.currentHp = 20;
      return game;
   }

   /// <summary>
   /// A troop placed on the board as a resumed game places it, then readied as at its turn start.
   /// </summary>
   static TroopSprite Place(Team team, string card, LaneID lane, ZoneID zone) {
      TroopSprite t = B.battlefield.PlaceTroop(team, The.One.csvMgr.GetCard(card), lane, zone);
      t.TurnStartedEventHandler();
      return t;
   }

   /// <summary>
   /// Taps FIGHT and runs the player's advance, push and combat until the turn passes (or the battle ends).
   /// </summary>
   static void Fight(Game game) {
      Assert.True(ControlInput.Tap(game.console.Find("FightButton/Button")));
      Assert.True(Engine.RunUntil(() => B.turnMgr.currentTeam == Team.YellowTeam || The.One.gameMgr.isGameOver, 60));
   }

   [Fact]
   public void CombatCounterStrikesFirstArmorBlocksSplashSkipsFlyersAndHealersRepair() {
      Game game = Board();
      TroopSprite commando = Place(Team.BlueTeam, "COMMANDO", LaneID.A, ZoneID.Midway);
      TroopSprite trooper = Place(Team.YellowTeam, "BLOK TROOPER", LaneID.A, ZoneID.Yellow1);
      Place(Team.BlueTeam, "SUPPORT GUNNER", LaneID.B, ZoneID.Midway);
      TroopSprite grunt = Place(Team.YellowTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow1);
      TroopSprite drone = Place(Team.YellowTeam, "FANCY DRONE", LaneID.B, ZoneID.Yellow2);
      TroopSprite grunt2 = Place(Team.YellowTeam, "SMC GRUNT", LaneID.B, ZoneID.Yellow3);
      TroopSprite titan = Place(Team.BlueTeam, "SMC TITAN", LaneID.C, ZoneID.Midway);
      TroopSprite enemyTitan = Place(Team.YellowTeam, "SMC TITAN", LaneID.C, ZoneID.Yellow1);
      TroopSprite engineer = Place(Team.YellowTeam, "COSMIUM ENGINEER", LaneID.C, ZoneID.Yellow3);

      Fight(game);

      // Lane A: the COUNTER STRIKE trooper shoots first and the commando dies before it fires.
      Assert.Null(commando.troop);
      Assert.Equal(3, trooper.troop.healthPoints);
      // Lane B: the gunner kills the grunt; its SPLASH passes over the flyer to the grunt behind.
      Assert.Null(grunt.troop);
      Assert.Equal(3, drone.troop.healthPoints);
      Assert.Equal(1, grunt2.troop.healthPoints);
      Assert.Equal(10, B.scoreMgr.currentScore);
      // Lane C: ARMOR 1 takes 4 down to 3, then the engineer REPAIRs 2 of it.
      Assert.Equal(3, enemyTitan.troop.healthPoints);
      Assert.Equal(4, titan.troop.healthPoints);
      Assert.Same(engineer, B.battlefield.battleLanes.zoneDict[LaneID.C][ZoneID.Yellow3].Occupant);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void InTurboRageStillAddsApAndSplashOnATankAtTheLanesEndHitsTheBase() {
      Game game = Board();
      The.One.persistenceMgr.isTurboMode = true;
      Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.Midway);
      TroopSprite shrieker = Place(Team.YellowTeam, "MUTATE SHRIEKER", LaneID.A, ZoneID.Yellow1);
      Place(Team.BlueTeam, "SUPPORT GUNNER", LaneID.B, ZoneID.Yellow8);
      TroopSprite tank = Place(Team.YellowTeam, "SMC TITAN", LaneID.B, ZoneID.YellowTube);

      Fight(game);

      // Lane A: the hit costs the shrieker 1 HP, and RAGE 1 adds to its 2 AP as it does without turbo.
      Assert.Equal(1, shrieker.troop.healthPoints);
      Assert.Equal(3, shrieker.troop.attackPoints);
      // Lane B: no zone is left behind the tank, so the SPLASH hits the base.
      Assert.Equal(3, tank.troop.healthPoints);
      Assert.Equal(19, B.CommanderYellow.currentHp);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void TroopsAdvanceFourZonesStructuresHoldAndMinesHitAllButFlyers() {
      Game game = Board();
      Dictionary<LaneID, Dictionary<ZoneID, Zone>> zones = B.battlefield.battleLanes.zoneDict;
      TroopSprite drone = Place(Team.BlueTeam, "FANCY DRONE", LaneID.A, ZoneID.BlueTube);
      zones[LaneID.A][ZoneID.Blue7].DropLandMine(Team.YellowTeam, 2);
      TroopSprite bunker = Place(Team.BlueTeam, "SMC BUNKER", LaneID.B, ZoneID.Blue7);
      TroopSprite grunt = Place(Team.BlueTeam, "SMC GRUNT", LaneID.B, ZoneID.BlueTube);
      TroopSprite runner = Place(Team.BlueTeam, "SMC RUNNER", LaneID.C, ZoneID.BlueTube);
      zones[LaneID.C][ZoneID.Blue4].DropLandMine(Team.YellowTeam, 2);

      Fight(game);

      // The flyer goes its 4 zones over the mine, which stays.
      Assert.Equal(ZoneID.Blue5, drone.zone.ZoneID);
      Assert.Equal(3, drone.troop.healthPoints);
      Assert.True(zones[LaneID.A][ZoneID.Blue7].hasLandMine[Team.YellowTeam]);
      // The structure holds still, and the grunt stops behind it.
      Assert.Equal(ZoneID.Blue7, bunker.zone.ZoneID);
      Assert.Equal(ZoneID.Blue8, grunt.zone.ZoneID);
      // DOUBLE TIME: 6 more zones; the mine on the way costs 2 HP and is gone.
      Assert.Equal(ZoneID.Yellow1, runner.zone.ZoneID);
      Assert.Equal(1, runner.troop.healthPoints);
      Assert.False(zones[LaneID.C][ZoneID.Blue4].hasLandMine[Team.YellowTeam]);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void PushersShoveTheEnemyBackAndCrushItInItsTubeThenHitTheBase() {
      Game game = Board();
      TroopSprite crusher = Place(Team.BlueTeam, "COSMIUM ENGINEER", LaneID.A, ZoneID.Yellow7);
      TroopSprite crushed = Place(Team.YellowTeam, "SMC GRUNT", LaneID.A, ZoneID.YellowTube);
      TroopSprite pusher = Place(Team.BlueTeam, "COSMIUM ENGINEER", LaneID.B, ZoneID.Blue1);
      TroopSprite pushed = Place(Team.YellowTeam, "BLOK TROOPER", LaneID.B, ZoneID.Yellow1);
      // Lane C as lane A, beside the player's own bunker.
      Place(Team.BlueTeam, "SMC BUNKER", LaneID.C, ZoneID.Blue5);
      Place(Team.BlueTeam, "COSMIUM ENGINEER", LaneID.C, ZoneID.Yellow7);
      TroopSprite crushedBesideBunker = Place(Team.YellowTeam, "SMC GRUNT", LaneID.C, ZoneID.YellowTube);

      Fight(game);

      // Lane A: the engaged pusher crushes the grunt in the tube, moves in and hits the base for 1.
      Assert.Null(crushed.troop);
      Assert.Null(crushedBesideBunker.troop);
      Assert.Equal(2, The.One.medalMgr.squashedUnitsYellowTotal);
      Assert.Equal(ZoneID.YellowTube, crusher.zone.ZoneID);
      Assert.Equal(18, B.CommanderYellow.currentHp);
      // Lane B: the trooper is shoved back a zone and the pusher follows.
      Assert.Equal(ZoneID.Yellow2, pushed.zone.ZoneID);
      Assert.Equal(ZoneID.Yellow1, pusher.zone.ZoneID);
      // The enemy's turn goes on once the commander has said his line, and comes back.
      Assert.True(Engine.RunUntil(() => B.turnMgr.currentTeam == Team.BlueTeam && B.dashboard.fightButton.controlIsEnabled, 30));
      // A troop with only its base behind it stays where it is.
      TroopSprite inTube = Place(Team.BlueTeam, "SMC GRUNT", LaneID.A, ZoneID.BlueTube);
      inTube.Retreat(true);
      Assert.False(inTube.isMoving);
      Assert.Equal(ZoneID.BlueTube, inTube.zone.ZoneID);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void BaseHitsScoreEachHpAndOverkillAndTheBattleEndsWhenTheTurnDoes() {
      Game game = Board();
      B.CommanderYellow.currentHp = 2;
      Place(Team.BlueTeam, "SMC TITAN", LaneID.A, ZoneID.YellowTube);
      Place(Team.BlueTeam, "COMMANDO", LaneID.B, ZoneID.Yellow8);

      Fight(game);
      // A gone troop left in the list does not stop the ending.
      The.One.gameMgr.allTroopSprites.Add(null);

      // 4 + 2 damage: six points of base damage at 10 each, four of them overkill at 20.
      Assert.True(The.One.gameMgr.isGameOver);
      Assert.Equal(-4, B.CommanderYellow.currentHp);
      Assert.Equal(6 * 10 + 4 * 20, B.scoreMgr.currentScore);
      Assert.Equal(TurnManager.Phase.None, B.turnMgr.phase);
      // Perfectionist adds half, then each HP left is worth 10.
      game.Do("look");
      Assert.True(Engine.RunUntil(() => Time.timeScale == 0, 30));
      Assert.Equal(140 + 70 + 20 * 10, B.scoreMgr.currentScore);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void AnEnemyInThePlayersTubeEndsTheBattleTheMomentThePlayerFalls() {
      Game game = Board();
      B.CommanderBlue.currentHp = 1;
      Place(Team.YellowTeam, "COMMANDO", LaneID.A, ZoneID.Blue8);
      Place(Team.YellowTeam, "COMMANDO", LaneID.B, ZoneID.Blue8);

      Fight(game);
      Assert.True(Engine.RunUntil(() => The.One.gameMgr.isGameOver, 30));

      // The first hit ends it mid-combat: no HP below 0 and the second commando never fires.
      Assert.Equal(0, B.CommanderBlue.currentHp);
      Assert.Equal(TurnManager.Phase.Pushing, B.turnMgr.phase);
      Assert.True(Engine.RunUntil(() => Time.timeScale == 0, 30));
      Assert.Contains("PLAYER 1 was DEFEATED", GameLog());
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void JunkHurtsWhoeverHoldsItTubeTroopsHitTheBaseAndFortifyHealsAtTheTurnStart() {
      Game game = Board();
      Place(Team.BlueTeam, "SMC BUNKER", LaneID.A, ZoneID.Blue8);
      Place(Team.YellowTeam, "COMMANDO", LaneID.B, ZoneID.Blue8);
      B.cardHand.StartCoroutine(B.cardHand.InsertTrapCard("SPACE GARBAGE"));
      B.cardHand.StartCoroutine(B.cardHand.InsertTrapCard("MUTATE INTRUDER!"));
      B.cardHandYellow.StartCoroutine(B.cardHandYellow.InsertTrapCard("SPACE GARBAGE"));
      game.Do("wait 1");
      // A skull stopped and started again blinks to the new loop alone.
      CombatCard junk = B.cardHand.InstancesOfCard("SPACE GARBAGE")[0];
      junk.SkullStartBlinking();
      Engine.Run(0.1f);
      junk.SkullStopBlinking();
      junk.SkullStartBlinking();
      Engine.Run(0.2f);
      Assert.True(junk.skullGO.GetComponent<Renderer>().enabled);
      junk.SkullStopBlinking();

      Fight(game);
      Assert.Equal(20 - 1 - 5, B.CommanderBlue.currentHp);
      // The enemy's SPACE GARBAGE costs it 1 and its commando in the tube hits for 2; once the
      // commander has said his line, the player's turn comes and the FORTIFY bunker heals 1.
      Assert.True(Engine.RunUntil(() => B.turnMgr.currentTeam == Team.BlueTeam && B.dashboard.fightButton.controlIsEnabled, 30));
      Assert.Equal(19, B.CommanderYellow.currentHp);
      Assert.Equal(14 - 2 + 1, B.CommanderBlue.currentHp);
      // When that takes the enemy's last HP on its own turn, the battle ends at once.
      B.CommanderYellow.currentHp = 1;
      Fight(game);
      Assert.True(Engine.RunUntil(() => The.One.gameMgr.isGameOver, 30));
      Assert.Equal(0, B.CommanderYellow.currentHp);
      Assert.Equal(Team.YellowTeam, B.turnMgr.currentTeam);
      Assert.Equal(TurnManager.Phase.Advancement, B.turnMgr.phase);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void ALaneTheEnemySealedRefusesThePlayersTroopsUntilTheEnemysNextTurn() {
      Game game = Board();
      Fight(game);
      // The enemy's TRANSPORT SEAL on lane B, run as its AI runs a tactic.
      B.tactics.StartCoroutine(B.tactics.Execute(The.One.csvMgr.GetCard("TRANSPORT SEAL"), LaneID.B));
      Assert.True(B.battlefield.tubeSealBlueLaneB.activeInHierarchy);
      Assert.True(Engine.RunUntil(() => B.turnMgr.currentTeam == Team.BlueTeam && B.dashboard.fightButton.controlIsEnabled, 30));
      game.Do("look");

      CombatCard card = All<CombatCard>(B.cardHand.transform).Find(c => c.card.role != CardRole.Tactic);
      B.calcLogic.ResetAllNumerals();
      B.calcLogic.StartCoroutine(B.calcLogic.DealCard(CalculatorLogic.CardSlot.TopLeft, card.card.cost));
      game.Do("wait 1");
      game.Do("tap " + Path(B.calcLogic.cardHandNumerals.numerals[0].buttonNormal));
      game.Do("tap " + Path(card.button));
      Assert.Contains("LaneButtonA", game.screen);
      Assert.DoesNotContain("LaneButtonB", game.screen);
      Assert.Contains("LaneButtonC", game.screen);
      game.Do("tap LaneButtonC");

      // The seal lasts through the player's turn and is lifted when the enemy's turn starts.
      Assert.True(B.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.B));
      Fight(game);
      Assert.False(B.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.B));
      Assert.False(B.battlefield.tubeSealBlueLaneB.activeInHierarchy);
      Assert.Empty(Engine.Errors);
   }

   /// <summary>
   /// The debrief of a win over that commander, the battle having left that score, turn count and
   /// rating; runs until its buttons show. Returns the XP it says was earned.
   /// </summary>
   static int Debrief(Game game, EnemyCommander commander, int score, int turns, int rating) {
      The.One.gameMgr.opposingCommander = commander;
      // The battle (and so its score keeper) is loaded and started first.
      Assert.NotNull(B);
      Engine.Step();
      B.scoreMgr.currentScore = score;
      B.turnMgr.currentTurnCounts[1] = turns;
      B.calculordRatingMgr.calculordRating = rating;
      The.One.debrief.StartCoroutine(The.One.debrief.Victory());
      Assert.True(Engine.RunUntil(() => The.One.debrief.MainMenuButton.gameObject.activeInHierarchy, 30), string.Join("\n", Engine.Errors));
      game.Do("look");
      string[] right = The.One.debrief.finalScoreRightText.Text.Split(Environment.NewLine);
      int subtotal = int.Parse(right[0]);
      float ratingFactor = The.One.csvMgr.scoreAmountDict["CALCULORD_RATING_" + Mathf.Clamp(rating, 0, 18)];
      Assert.Equal("X " + ratingFactor, right[1]);
      Assert.Equal("X 1", right[2]);
      Assert.Equal((int)Math.Round(subtotal * ratingFactor), int.Parse(right[4]));
      return int.Parse(right[4]);
   }

   static int SavedXp() {
      The.One.persistenceMgr.xp = -1;
      The.One.persistenceMgr.LoadPrefs();
      return The.One.persistenceMgr.xp;
   }

   [Fact]
   public void XpIsTheSubtotalTimesRatingAndMultiplierAddedBelowTheLevelAfterNext() {
      Game game = Game.AtMainMenu();

      // 300 points and a turn-5 win (800) at rating 5 (x1.5): more than the cap of 1499 below level 3.
      int earned = Debrief(game, EnemyCommander.Fancybot, 300, 5, 5);
      Assert.True(earned >= 1650);
      Assert.Contains("CALCULORD RATING OF 5:", The.One.debrief.finalScoreLeftText.Text);
      Assert.Equal(1499, SavedXp());
      Assert.Equal(2, The.One.xpMgr.levelInfo.level);
      Assert.Contains("text  Debrief(Clone)/Victory/LevelUp/levelUpNewLevelText: 2", game.screen);

      // Shadow Nerd's multiplier is in the levels table too; a rating below 0 counts as 0. His
      // cards are not in the library, so no COLLECTOR medal.
      game.Do("tap MainMenuButton");
      earned = Debrief(game, EnemyCommander.ShadowNerd, 100, 12, -1);
      Assert.True(earned >= 600);
      Assert.Equal(1499 + earned, SavedXp());
      Assert.Contains("text  Debrief(Clone)/Victory/LevelUp/levelUpNewLevelText: 3", game.screen);
      Assert.DoesNotContain("COLLECTOR", Saved("player1_medals_ShadowNerd"));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void LevelTwentyAddsTravelHatebitAndPastItEachWinDropsAnExtraCard() {
      Game game = Game.AtMainMenu(85500);
      Assert.Equal(19, The.One.xpMgr.levelInfo.level);
      // Every campaign commander's cards can come as that extra card.
      Assert.Contains("OMEGA TANK", The.One.csvMgr.GetAllEligibleCardNames(true));
      Debrief(game, EnemyCommander.Fancybot, 10000, 2, 0);
      Assert.Equal(20, The.One.xpMgr.levelInfo.level);
      Assert.Contains("TRAVEL HATEBIT", Saved("player1_library"));
      Assert.False(The.One.debrief.extraLootLabel.gameObject.activeInHierarchy);

      game.Do("tap MainMenuButton");
      int cards = Saved("player1_library").Count;
      Debrief(game, EnemyCommander.Fancybot, 10000, 2, 0);
      // Level 21's XP was reached: one more card, and the XP goes back to level 20's.
      Assert.True(The.One.debrief.extraLootLabel.gameObject.activeInHierarchy);
      Assert.True(Saved("player1_library").Count >= cards + 1);
      Assert.Equal(The.One.csvMgr.GetLevel(20).xp, SavedXp());
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void LootGoesIntoTheSavedLibraryUnlessThreeAreOwnedAndTheClubSlotNeedsItsSku() {
      Game game = Game.AtMainMenu();
      // The starter deck holds two SMC GRUNT; a third is owned as after the tutorial's loot.
      The.One.deckMgr.AddCardToLibrary("SMC GRUNT");
      Debrief debrief = The.One.debrief;
      The.One.gameMgr.opposingCommander = EnemyCommander.Fancybot;
      int cards = Saved("player1_library").Count, numerals = Saved("player1_library_numerals").Count;

      Assert.Equal(0, debrief.DropCard(Vector3.zero, false, "", CardRarity.Common));
      Card dropped = The.One.csvMgr.GetCard(Saved("player1_library").Last());
      Assert.Equal(cards + 1, Saved("player1_library").Count);
      Assert.Equal(CardRarity.Common, dropped.rarity);
      Assert.Contains(dropped.cardName, The.One.csvMgr.GetCardNamesByOwner("FANCYBOT"));

      debrief.DropCard(Vector3.zero, false, "", CardRarity.Numeral);
      Assert.Equal(numerals + 1, Saved("player1_library_numerals").Count);

      // A fourth copy is shown as surplus XP instead (100 for a common), and not added.
      Assert.Equal(100, debrief.DropCard(Vector3.zero, false, "SMC GRUNT"));
      Assert.Equal(3, Saved("player1_library").Count(n => n == "SMC GRUNT"));

      // The club slot only teases without the funclub SKU, and drops rare or better with it.
      Assert.Equal(0, debrief.DropCard(Vector3.zero, true));
      Assert.True(debrief.clubButton.activeSelf);
      Assert.Equal(cards + 1, Saved("player1_library").Count);
      The.One.persistenceMgr.ownedSkus.Add("funclub");
      debrief.DropCard(Vector3.zero, true);
      Assert.Equal(cards + numerals + 3, Saved("player1_library").Count + Saved("player1_library_numerals").Count);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void MedalsAreAwardedForTheBattlesFlagsAndCountsAndSavedOncePerCommander() {
      Game game = Game.AtMainMenu().Battle();
      while( !PlayersTurn(game) ) game.Do("tap TapToContinueButton");
      MedalMgr medals = The.One.medalMgr;
      // An offensive card played loses TACTICIAN and HOPLITE; a hit on the player's base loses BORDER GUARD.
      medals.CardSuccessfullyUsedEventHandler(The.One.csvMgr.GetCard("COMMANDO"));
      B.CommanderBlue.StartCoroutine(B.CommanderBlue.Damage(1));
      medals.squashedUnitsYellowTotal = 20;
      medals.pointsHealedBlueTotal = 40;
      B.scoreMgr.currentScore = 50000;
      B.turnMgr.currentTurnCounts[1] = 1;
      medals.AwardMedals();
      medals.AwardMedals();

      List<string> won = Saved("player1_medals_Fancybot");
      Assert.Equal(new[] { "BARBARIAN", "COMPACTOR", "EPIC STAR NERD", "INDESTRUCTIBLE", "JUGGERNAUT", "KRYPTO KING",
         "PERFECTIONIST", "SURGEON", "TRUE CALCULORD" }, won);
      Assert.Equal("", PlayerPrefs.GetString("player1_medals_Stardog"));

      // Next battle: long, with no card played nor hit taken; the new medals join those won.
      medals.Reset();
      B.turnMgr.currentTurnCounts[1] = 30;
      medals.AwardMedals();
      Assert.Equal(won.Concat(new[] { "BORDER GUARD", "HOPLITE", "TACTICIAN", "UNDER SIEGE" }), Saved("player1_medals_Fancybot"));
      Assert.Empty(Engine.Errors);
   }
}
