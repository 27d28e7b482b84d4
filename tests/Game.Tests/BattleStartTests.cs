/*
 * Drives the game from the main menu to a player's first moves in a battle, and checks the battle
 * rules those moves depend on. Each test either types console commands through Game (game.Do,
 * game.screen) or taps controls directly, advances time with Engine.Run, Step or RunUntil, and
 * ends by asserting that Engine.Errors is empty. The helpers set up state by writing straight into
 * the managers under The.One: Battle() starts a fight, Hand and Numerals replace the player's
 * cards and calculator numerals, YellowDeck and YellowHand replace the enemy's cards through
 * PlayerPrefs, and Deploy waits for a deployment coroutine to finish. Keys written to PlayerPrefs
 * remain for the rest of a test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A battle up to the player's first moves: the star map, the battle confirmation, the versus
/// doors and setup with the enemy's first turn, the calculator, and paying for and deploying cards.
/// </summary>
public class BattleStartTests
{
   /// <summary>
   /// B reads battleMgr from The.One on each access instead of keeping a copy, so it always returns
   /// the manager of the battle that is loaded at that moment.
   /// </summary>
   static BattleMgr B { get { return The.One.battleMgr; } }

   /// <summary>
   /// Into a battle against Fancybot with deck 1, to the player's first turn on an empty board: the
   /// dev option of pacifist commanders has the enemy pass its first turn.
   /// </summary>
   static Game Battle() {
      Game game = Game.AtMainMenu();
      The.One.persistenceMgr.pacifistCommanders = true;
      // The flag is saved before game.Battle() runs, so it is already set while the battle sets up
      // and plays the enemy's first turn.
      The.One.persistenceMgr.SavePrefs();
      game.Battle();
      // The helpers and tests that follow tap controls on the assumption that setup is over and
      // the player can act.
      Assert.Equal(Team.BlueTeam, B.turnMgr.currentTeam);
      return game;
   }

   /// <summary>
   /// Taps (or double taps) the control as the console does, then runs the game for a second.
   /// </summary>
   static void Tap(Component c, bool twice = false) {
      // Because && short-circuits, the second tap runs only if the first returned true, and no
      // frame runs between the two taps. The assert fails if either tap returns false.
      Assert.True(ControlInput.Tap(c.gameObject) && (!twice || ControlInput.Tap(c.gameObject)));
      // One second of game time lets whatever the tap started run before the caller makes its
      // asserts.
      Engine.Run(1);
   }

   /// <summary>
   /// The blue hand becomes these cards, dealt by the hand into its first slots.
   /// </summary>
   static List<CombatCard> Hand(params string[] names) {
      // The hand is reset before dealing, so the returned list holds exactly the cards the hand
      // shows.
      B.cardHand.Reset();
      List<CombatCard> cards = new List<CombatCard>();
      for( int i = 0; i < names.Length; i++ ) {
         // Each card is taken from the shared pool and configured by name, so the list returns the
         // same objects that sit in the hand.
         CombatCard card = The.One.combatCardPool.Pop().GetComponent<CombatCard>();
         card.Configure(names[i]);
         // Index i becomes slot i, so Hand("SMC GRUNT", "GUNG HO!") puts the grunt in slot 0 and
         // GUNG HO! in slot 1.
         B.cardHand.DealCard(card.gameObject, (CardHand.CardSlot)i, false);
         cards.Add(card);
      }
      B.cardHand.EnableAllCards();
      // A single step applies the enabling before the caller's first tap.
      Engine.Step();
      return cards;
   }

   /// <summary>
   /// The calculator is dealt these numerals into its first slots.
   /// </summary>
   static List<Numeral> Numerals(params int[] values) {
      CalculatorLogic calc = B.calcLogic;
      calc.ResetAllNumerals();
      for( int i = 0; i < values.Length; i++ ) {
         // DealCard is a coroutine, so it is started on the calculator itself. The loop casts
         // index i to CalculatorLogic.CardSlot, in the same way as Hand.
         calc.StartCoroutine(calc.DealCard((CalculatorLogic.CardSlot)i, values[i], false));
      }
      Engine.Step();
      // The result is the first values.Length entries of the calculator's list, in list order.
      // Tests index it as if entry i holds the i-th value, so Numerals(3, 4, 150, 2) gives nums[2]
      // the value 150.
      return calc.cardHandNumerals.numerals.Take(values.Length).ToList();
   }

   /// <summary>
   /// The battlefield deploys the card for the team whose turn it is, to the end.
   /// </summary>
   static void Deploy(string name, LaneID lane) {
      bool done = false;
      // DeployTroop receives the Card record from csvMgr rather than a hand card. Wrapping it in
      // Then sets done once it finishes, and RunUntil stops waiting at its limit of 20, which
      // makes the assert fail if the deployment never completes.
      B.battlefield.StartCoroutine(Then(B.battlefield.DeployTroop(The.One.csvMgr.GetCard(name), lane), () => done = true));
      Assert.True(Engine.RunUntil(() => done, 20));
   }

   /// <summary>
   /// Yielding a Coroutine makes Unity resume this one only after that coroutine has finished, so
   /// after() runs once, at the end. Both coroutines run on the battlefield, so if the battlefield
   /// is disabled they stop and after() is never called.
   /// </summary>
   static IEnumerator Then(IEnumerator loop, System.Action after) {
      yield return B.battlefield.StartCoroutine(loop);
      after();
   }

   static List<TroopSprite> Troops(LaneID lane, Team team) {
      // A troop can occupy several zones of a lane. Distinct makes it count once: the SMC TITAN
      // occupies both BlueTube and Blue8 but counts as one troop. Empty zones give a null
      // occupant, and the null check drops them.
      return B.battlefield.battleLanes.zoneDict[lane].Values.Select(z => z.Occupant).Where(t => t != null && t.team == team).Distinct().ToList();
   }

   /// <summary>
   /// The enemy's draw pile becomes these cards.
   /// </summary>
   static void YellowDeck(params string[] names) {
      // The names are stored comma-joined under a test key, so ("A", "B") is saved as "A,B" and
      // loaded in that order as yellow's draw pile. A name that contains a comma would be split
      // into two.
      PlayerPrefs.SetString("test_yellow", string.Join(",", names));
      B.cardPileMgr.LoadPlayerPrefDeck("test_yellow", Team.YellowTeam);
   }

   /// <summary>
   /// The enemy's hand becomes these cards, dealt from a draw pile of them.
   /// </summary>
   static List<Card> YellowHand(params string[] names) {
      B.cardHandYellow.Reset();
      YellowDeck(names);
      // Deal draws from the replaced pile. The hand is then read back, so callers see what was
      // drawn rather than the names they passed.
      B.cardHandYellow.Deal();
      return YellowHand();
   }

   static List<Card> YellowHand() {
      // The hand's buckets are flattened into one list of Card records. The order follows the
      // order in which the dictionary and its buckets enumerate.
      return B.cardHandYellow.cardHandBuckets.Values.SelectMany(bucket => bucket).Select(c => c.card).ToList();
   }

   static TroopSprite Occupant(LaneID lane, ZoneID zone) {
      // Returns null when the zone is empty. Troops applies its null check to occupants read from
      // this same zone table.
      return B.battlefield.battleLanes.zoneDict[lane][zone].Occupant;
   }

   // ---------------------------------------------------------------------------------------------
   // The jobs
   // ---------------------------------------------------------------------------------------------

   [Fact]
   public void StarMapShowsTheUnlockedCommandersDragsAndOpensTheConfirmation() {
      Game game = Game.AtMainMenu();
      MainMenu menu = The.One.mainMenu;
      Assert.True(menu.discoveredCommanderGOs[(int)EnemyCommander.Fancybot].activeSelf);
      Assert.True(menu.undiscoveredCommanderGOs[(int)EnemyCommander.Stardog].activeSelf);
      // At the start the player's level is too low for Stardog, so it shows only its lock box and
      // no button.
      Assert.Contains("StardogLocked/unlockBox: UNLOCK AT | LEVEL 2!", game.screen);
      Assert.DoesNotContain("StardogButton", game.screen);

      Vector3 before = menu.starMap.starMapPanel.transform.localPosition;
      game.Do("drag starMapPanel -50 30");
      // A drag moves the panel's local position by exactly the drag vector, here (-50, 30, 0).
      Assert.Equal(before + new Vector3(-50, 30, 0), menu.starMap.starMapPanel.transform.localPosition);

      game.Do("tap FancybotButton");
      // Lines on the screen begin with a control state: "tap" for a control that can be tapped and
      // "off" for one that cannot. After a commander is chosen, deck 1 can be tapped.
      Assert.Contains("tap   BattleConfirm(Clone)/Deck1Button", game.screen);
      Assert.True(The.One.battleConfirm.enemySpriteGOs[(int)EnemyCommander.Fancybot].activeInHierarchy);
      // The opponent is recorded as soon as the commander is tapped, before any deck is picked.
      Assert.Equal(EnemyCommander.Fancybot, The.One.gameMgr.opposingCommander);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void BattleConfirmationShowsCardsAndMedalsRetreatsAndStartsWithDeck1() {
      Game game = Game.AtMainMenu();
      game.Do("tap FancybotButton");
      Assert.Contains("off   BattleConfirm(Clone)/Deck2Button", game.screen);
      Assert.Contains("off   BattleConfirm(Clone)/Deck3Button", game.screen);

      game.Do("tap CardsButton");
      GameObject popup = The.One.battleConfirm.cardCollectionPopupGO;
      int fancybotCards = The.One.csvMgr.GetCardsByOwner("FANCYBOT").Count;
      // Only the popup's direct children that carry a CardCatalogListItem are counted. Their
      // number must equal the number of cards the CSV gives to FANCYBOT.
      Assert.Equal(fancybotCards, popup.transform.Cast<Transform>().Count(t => t.GetComponent<CardCatalogListItem>() != null));
      game.Do("tap CloseCardsButton");
      Assert.False(popup.activeSelf);
      Assert.Null(popup.GetComponentInChildren<CardCatalogListItem>());
      game.Do("tap MedalsButton");
      Assert.Contains("CloseMedalsButton", game.screen);
      game.Do("key escape");
      Assert.DoesNotContain("CloseMedalsButton", game.screen);

      game.Do("tap RetreatButton");
      // Retreating resets the opponent to None and returns to the star map.
      Assert.Equal(EnemyCommander.None, The.One.gameMgr.opposingCommander);
      Assert.Contains("FancybotButton", game.screen);
      game.Do("tap FancybotButton");
      // Escape on the confirmation also goes back to the star map, and the asserts below check
      // that it does not open the exit prompt.
      game.Do("key escape");
      Assert.Contains("FancybotButton", game.screen);
      Assert.DoesNotContain("Deck1Button", game.screen);
      Assert.DoesNotContain("EXIT THE GAME?", game.screen);

      // Once this key is 1, deck 2 becomes tappable and deck 3 stays off.
      PlayerPrefs.SetInt("player1_deck2_edited", 1);
      game.Do("tap FancybotButton");
      Assert.Contains("tap   BattleConfirm(Clone)/Deck2Button", game.screen);
      Assert.Contains("off   BattleConfirm(Clone)/Deck3Button", game.screen);
      game.Do("tap Deck1Button");
      // Choosing deck 1 sets the PlayerPrefs key the battle loads its deck from, and it sets the
      // first-protip flag.
      Assert.Equal("player1_deck1", The.One.battleTransitionMgr.deckNameToLoad);
      Assert.Equal(1, PlayerPrefs.GetInt("player1_first_protip"));
      Assert.Contains("Battle(Clone)/DashboardRight/FightButton", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void VersusDoorsCloseOverTheSetupAndTheEnemyPlaysFirst() {
      Game game = Game.AtMainMenu();
      // The saved deck 1 holds two COMMANDO cards.
      PlayerPrefs.SetString("player1_deck1", "COMMANDO,COMMANDO");
      game.Do("tap FancybotButton");
      // The control is tapped directly and the game runs for one second, so the screen can be
      // checked while the transition is still running, before the console settles.
      ControlInput.Tap(game.console.Find("Deck1Button"));
      Engine.Run(1);
      VS vs = The.One.vs;
      // At x 0 both doors are closed over the screen, and the yellow deck can be replaced before
      // setup deals the enemy its cards.
      Assert.Equal(0, vs.blue.transform.position.x);
      Assert.Equal(0, vs.yellow.transform.position.x);
      Assert.True(vs.yellowNameSprites[(int)EnemyCommander.Fancybot].gameObject.activeSelf);
      // Of this hand, only COSMO CAT fits Fancybot's one deploy point of the first turn.
      YellowDeck("SPACE DUMP", "FANCY DRONE", "COSMO CAT", "DEATH HAWK", "AIRLOCK MISHAP");

      game.console.Settle();
      game.screen = game.console.Screen();
      // Unity's overloaded == treats a destroyed object as null, so this shows that the VS object
      // is gone once the console has settled.
      Assert.True(vs == null);
      Assert.Equal(The.One.mainCamera.screenWidthMagnified, B.dashBottom.packedSprite.width);
      Assert.Equal(10, B.CommanderBlue.maxHp);
      Assert.Equal(The.One.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).hp, B.CommanderYellow.maxHp);
      Assert.Contains("CommanderBlue/hpText: 10", game.screen);
      List<Transform> deck = B.cardHand.transform.Cast<Transform>().Where(slot => slot.childCount > 0).Select(slot => slot.GetChild(0)).ToList();
      Assert.Equal(4, deck.Count);
      deck.AddRange(B.cardPileMgr.drawPileBlueGO.transform.Cast<Transform>());
      List<string> names = deck.Select(card => card.GetComponent<CombatCard>().card.cardName).ToList();
      Assert.Equal(2, names.Count(name => name == "COMMANDO"));
      // The hand holds 4 cards and the draw pile holds the rest, 10 in all. With 9 distinct names
      // and exactly 2 COMMANDO cards, each other name appears once.
      Assert.Equal(10, names.Count);
      Assert.Equal(9, names.Distinct().Count());

      // This test does not use Battle(), so the enemy plays its first turn and waits on TAP TO
      // CONTINUE with the card it played shown large.
      Assert.Equal(Team.YellowTeam, B.turnMgr.currentTeam);
      Assert.Equal(4, YellowHand().Count);
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: COSMO CAT", game.screen);
      Assert.Contains("tap   TapToContinue(Clone)/TapToContinueButton: TAP TO CONTINUE", game.screen);
      game.Do("tap TapToContinueButton");
      Assert.Equal(Team.BlueTeam, B.turnMgr.currentTeam);
      Assert.Contains("troopBucketGO/COSMO_CAT_", game.screen);
      // After continuing, the COSMO CAT troop is on the board and yellow's turn count is 1.
      Assert.Equal(1, B.turnMgr.currentTurnCounts[(int)Team.YellowTeam]);
      Assert.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CalculatorDealsTheLevelsNumeralsCombinesAndClears() {
      Game game = Battle();
      DashboardRight dash = B.calcLogic.dashboardRight;
      List<Numeral> slots = B.calcLogic.cardHandNumerals.numerals;
      Assert.Equal(4, slots.Count(n => n.gameObject.activeSelf));
      // At the start of a battle, four numerals are active and each lies between 1 and 10.
      Assert.All(slots.Take(4), n => Assert.InRange(n.numeral, 1, 10));
      Assert.Contains("Numeral0/label: " + slots[0].numeral, game.screen);
      // The numerals are laid out over their projectors, one to each of the 3x3 cells.
      List<BTButton> projectors = B.calcLogic.cardHandNumerals.projectors;
      // All nine numerals are checked, inactive ones included.
      Assert.All(Enumerable.Range(0, 9), i => Assert.Equal(projectors[i].transform.position, slots[i].transform.position));

      List<Numeral> nums = Numerals(3, 4, 150, 2);
      Tap(nums[0].buttonNormal);
      Tap(dash.addButton.uiButton);
      Tap(nums[1].buttonNormal);
      // Tapping 3, then add, then 4 puts the result, 7, on the numeral tapped second and hides the
      // one tapped first.
      Assert.Equal(7, nums[1].numeral);
      Assert.False(nums[0].gameObject.activeSelf);
      Assert.Contains("Numeral1/label: 7", game.Do("look"));
      Tap(dash.clearButton.uiButton);
      // Clear returns both numerals to their dealt values and shows the hidden one again.
      Assert.Equal(new int[] { 3, 4 }, new int[] { nums[0].numeral, nums[1].numeral });
      Assert.True(nums[0].gameObject.activeSelf);

      Tap(nums[2].buttonNormal);
      Tap(dash.multiplyButton.uiButton);
      Tap(nums[3].buttonNormal);
      // 150 × 2 = 300, which is over 199, so the calculator overloads, shows the overload sprite
      // and turns off the add button.
      Assert.Equal(300, nums[3].numeral);
      Assert.True(B.calcLogic.isOverloaded);
      Assert.True(nums[3].overloadSprite.gameObject.activeSelf);
      Assert.Contains("off   Battle(Clone)/DashboardRight/AddButton/Button", game.Do("look"));
      // Clear gives back the operators that the overload took.
      Tap(dash.clearButton.uiButton);
      Tap(nums[0].buttonNormal);
      Tap(dash.addButton.uiButton);
      Tap(nums[1].buttonNormal);
      // After the clear, 3 + 4 works again, which shows that the add button can be used once more.
      Assert.Equal(7, nums[1].numeral);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CardsArePaidForThenDeployedCancelledOrShownLarge() {
      Game game = Battle();
      List<CombatCard> hand = Hand("SMC GRUNT", "GUNG HO!", "COMMANDO");
      List<Numeral> nums = Numerals(1, 2);

      // A double tap shows the card large, and tapping the overlay hides it.
      Tap(hand[2].button, true);
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: COMMANDO", game.Do("look"));
      Tap(The.One.expandedCard.overlayButton);
      Assert.False(The.One.expandedCard.isVisible);

      Tap(nums[0].buttonNormal);
      // Selecting numeral 1 and then the grunt card opens lane selection.
      Tap(hand[0].button);
      Assert.Contains("SelectLane: SELECT A LANE", game.Do("look"));
      game.Do("tap CancelDeploymentButton");
      Assert.DoesNotContain("LaneButtonB", game.screen);
      // Cancelling puts the card back under a slot of the hand, which is why the check looks at
      // its grandparent.
      Assert.Equal(B.cardHand.transform, hand[0].transform.parent.parent);

      Tap(nums[0].buttonNormal);
      Tap(hand[0].button);
      game.Do("tap LaneButtonB");
      TroopSprite grunt = Occupant(LaneID.B, ZoneID.BlueTube);
      Assert.Equal("SMC GRUNT", grunt.card.cardName);
      Assert.False(nums[0].gameObject.activeSelf);
      // After deployment the grunt stands in lane B's blue tube, the numeral is used up, and the
      // card is moved directly under the blue discard pile.
      Assert.Equal(B.cardPileMgr.discardPileBlueGO.transform, hand[0].transform.parent);

      Tap(nums[1].buttonNormal);
      Tap(hand[1].button);
      Assert.Equal(1, grunt.troop.attackPoints);
      game.Do("tap LaneButtonB");
      // GUNG HO! changes nothing until a lane is tapped. Tapping lane B then raises the grunt's
      // attack from 1 to 2.
      Assert.Equal(2, grunt.troop.attackPoints);

      // A double tap on a troop on the board also shows its card large.
      Tap(grunt.button, true);
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: SMC GRUNT", game.Do("look"));
      Assert.Empty(Engine.Errors);
   }

   // ---------------------------------------------------------------------------------------------
   // The rules they rest on
   // ---------------------------------------------------------------------------------------------

   [Fact]
   public void CommandersUnlockByPlayerLevelAndTheLastCommanderBeaten() {
      Game game = Game.AtMainMenu();
      The.One.persistenceMgr.xp = 3000;
      // With 3000 XP the level is recomputed to 4.
      The.One.xpMgr.RefreshLevelInfo();
      PlayerPrefs.SetInt("max_commander", 3);
      // Opening the confirmation and retreating from it redraws the star map with the new XP and
      // max_commander values.
      game.Do("tap FancybotButton");
      game.Do("tap RetreatButton");

      Assert.Contains("LVL: 4", game.screen);
      Assert.Contains("tap   MainMenu(Clone)/starMap/starMapPanel/Stardog/StardogButton", game.screen);
      Assert.Contains("tap   MainMenu(Clone)/starMap/starMapPanel/CplKrak/CplKrakButton", game.screen);
      // Stardog and Cpl Krak can be tapped. Cytosinor waits on beating Cpl Krak, and Sgt Blok is
      // still undiscovered.
      Assert.Contains("CytosinorLocked/unlockBox: DEFEAT CPL KRAK | TO UNLOCK!", game.screen);
      Assert.True(The.One.mainMenu.undiscoveredCommanderGOs[(int)EnemyCommander.SgtBlok].activeSelf);
      Assert.DoesNotContain("SgtBlokButton", game.screen);
      game.Do("tap StardogButton");
      Assert.Equal(EnemyCommander.Stardog, The.One.gameMgr.opposingCommander);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CalculatorCombinesInTapOrderAndOverloadsPast199EitherWay() {
      Battle();
      DashboardRight dash = B.calcLogic.dashboardRight;
      List<CombatCard> hand = Hand("SMC GRUNT");
      List<Numeral> nums = Numerals(3, 7, 60, 5);

      Tap(dash.subtractButton.uiButton);
      // An operator tapped before any numeral is selected does nothing.
      Assert.Null(B.calcLogic.selectedOperatorButton);
      Tap(nums[3].buttonNormal);
      Tap(nums[3].buttonNormalSelected);
      // Tapping the selected numeral's selected button clears the selection.
      Assert.Null(B.calcLogic.selectedNumeral);
      Tap(nums[3].buttonNormal);
      Tap(nums[0].buttonNormal);
      Assert.Equal(new int[] { 3, 5 }, new int[] { nums[0].numeral, nums[3].numeral });
      // Tapping a second numeral with no operator moves the selection to it and changes no values.
      Assert.Same(nums[0], B.calcLogic.selectedNumeral);

      Tap(dash.subtractButton.uiButton);
      Tap(nums[1].buttonNormal);
      // The first numeral tapped minus the second gives 3 − 7 = −4, and the result lands on the
      // second numeral.
      Assert.Equal(-4, nums[1].numeral);
      Assert.Same(nums[1], B.calcLogic.selectedNumeral);
      Tap(dash.multiplyButton.uiButton);
      Tap(nums[2].buttonNormal);
      // −4 × 60 = −240 is below −199, so this overloads as well. The overloaded numeral loses its
      // tap and label, the operators turn off, and the hand's cards cannot be tapped.
      Assert.Equal(-240, nums[2].numeral);
      Assert.True(B.calcLogic.isOverloaded);
      Assert.False(nums[2].tapEnabled);
      Assert.False(nums[2].label.gameObject.activeSelf);
      Assert.False(dash.subtractButton.uiButton.controlIsEnabled);
      Assert.False(hand[0].tapEnabled);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void ACardIsPaidOnlyWithANumeralOfItsCost() {
      Battle();
      List<CombatCard> hand = Hand("COMMANDO");
      List<Numeral> nums = Numerals(2, 3);
      GameObject laneB = B.deploymentMgr.laneButtonB.gameObject;

      Tap(hand[0].button);
      // Without a numeral, tapping the card opens no lanes.
      Assert.False(laneB.activeSelf);
      Tap(nums[0].buttonNormal);
      Tap(hand[0].button);
      // Numeral 2 does not pay for COMMANDO, so the card tap is ignored until 2 is deselected and
      // 3 is selected.
      Assert.False(laneB.activeSelf);
      Tap(nums[0].buttonNormalSelected);
      Tap(nums[1].buttonNormal);
      Tap(hand[0].button);
      Assert.True(laneB.activeSelf);
      Assert.Same(hand[0].gameObject, B.cardPileMgr.selectedCardGO);
      // While a card is being deployed, the other numeral cannot be tapped.
      Assert.False(nums[0].tapEnabled);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void TroopsGetOnlyTheLanesTheEnemyHasNotSealedButTacticsGetAll() {
      Battle();
      List<CombatCard> hand = Hand("SMC GRUNT", "GUNG HO!");
      List<Numeral> nums = Numerals(1, 2);
      // The seal entry is stored under the yellow team, yet it is the blue troop card that loses
      // lane A below.
      B.battlefield.activeEffects[LaneID.A][Team.YellowTeam].Add("TRANSPORT SEAL");
      DeploymentManager deploy = B.deploymentMgr;

      Tap(nums[0].buttonNormal);
      Tap(hand[0].button);
      // The troop card gets lanes B and C only. The GUNG HO! tactic below gets all three lanes.
      Assert.Equal(new bool[] { false, true, true }, new bool[] { deploy.laneButtonA.gameObject.activeSelf, deploy.laneButtonB.gameObject.activeSelf, deploy.laneButtonC.gameObject.activeSelf });
      Tap(deploy.cancelButton);
      Tap(nums[1].buttonNormal);
      Tap(hand[1].button);
      Assert.Equal(new bool[] { true, true, true }, new bool[] { deploy.laneButtonA.gameObject.activeSelf, deploy.laneButtonB.gameObject.activeSelf, deploy.laneButtonC.gameObject.activeSelf });
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void DeployingMakesRoomInTheTubeAndAFullLaneCrushesTheFarUnit() {
      Battle();
      // One MUTATE SWARM card fills two zones with two separate troops.
      Deploy("MUTATE SWARM", LaneID.A);
      Assert.Equal("MUTATE SWARM", Occupant(LaneID.A, ZoneID.BlueTube).card.cardName);
      Assert.Equal("MUTATE SWARM", Occupant(LaneID.A, ZoneID.Blue8).card.cardName);
      Assert.Equal(2, Troops(LaneID.A, Team.BlueTeam).Count);

      Deploy("SMC TITAN", LaneID.B);
      TroopSprite titan = Occupant(LaneID.B, ZoneID.BlueTube);
      // The titan is a single troop that occupies both BlueTube and Blue8.
      Assert.Same(titan, Occupant(LaneID.B, ZoneID.Blue8));
      Deploy("SMC GRUNT", LaneID.B);
      Assert.Equal("SMC GRUNT", Occupant(LaneID.B, ZoneID.BlueTube).card.cardName);
      // Deploying into the tube pushes the titan one zone forward, from Blue8 to Blue7.
      Assert.Same(titan, Occupant(LaneID.B, ZoneID.Blue7));

      // The zone casts assume that ZoneID values 1 to 19 are lane zones. Zones 1 to 10 get 10 blue
      // grunts and zones 11 to 19 get 9 yellow ones, which fills lane C.
      for( int zone = 1; zone <= 19; zone++ ) {
         B.battlefield.PlaceTroop(zone <= 10 ? Team.BlueTeam : Team.YellowTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.C, (ZoneID)zone);
      }
      Engine.Run(2);
      TroopSprite far = Occupant(LaneID.C, ZoneID.YellowTube);
      Deploy("COMMANDO", LaneID.C);
      Assert.Equal("COMMANDO", Occupant(LaneID.C, ZoneID.BlueTube).card.cardName);
      // Blue goes from 10 to 11 troops and yellow from 9 to 8. The troop removed is the one in
      // yellow's tube, and one squashed unit is counted.
      Assert.Equal(11, Troops(LaneID.C, Team.BlueTeam).Count);
      Assert.Equal(8, Troops(LaneID.C, Team.YellowTeam).Count);
      Assert.DoesNotContain(far, Troops(LaneID.C, Team.YellowTeam));
      Assert.Equal(1, The.One.medalMgr.squashedUnitsYellowTotal);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void InstantTacticsActAtOnceOnACommanderTheWholeBoardOrTheEnemyHand() {
      Battle();
      List<CombatCard> hand = Hand("ORGANIC ALLOYS", "OSCAR MIKE!", "BRAIN BLAST!");
      List<Numeral> nums = Numerals(4, 5, 4);
      B.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.A, ZoneID.Blue5);
      B.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("COMMANDO"), LaneID.C, ZoneID.Blue5);
      YellowHand("ELECWAVE", "SMC GRUNT", "ORGANIC ALLOYS");
      int hp = B.CommanderBlue.currentHp;

      Tap(nums[0].buttonNormal);
      Tap(hand[0].button);
      Assert.False(B.deploymentMgr.laneButtonA.gameObject.activeSelf);
      // ORGANIC ALLOYS opens no lane buttons and heals the blue commander by 5.
      Assert.True(Engine.RunUntil(() => B.CommanderBlue.currentHp == hp + 5, 10));

      Tap(nums[1].buttonNormal);
      Tap(hand[1].button);
      Assert.True(Occupant(LaneID.A, ZoneID.Blue5).card.HasAbility("DOUBLE TIME"));
      // OSCAR MIKE! gives DOUBLE TIME to the blue troops in both lanes A and C.
      Assert.True(Occupant(LaneID.C, ZoneID.Blue5).card.HasAbility("DOUBLE TIME"));

      Tap(nums[2].buttonNormal);
      Tap(hand[2].button);
      // BRAIN BLAST! leaves only SMC GRUNT of the three cards in the enemy hand.
      Assert.Equal(new string[] { "SMC GRUNT" }, YellowHand().Select(c => c.cardName));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void LaneTacticsActOnTheLaneTapped() {
      Battle();
      List<CombatCard> hand = Hand("FIRE AT WILL!", "TRANSPORT SEAL");
      List<Numeral> nums = Numerals(5, 9);
      B.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("COMBAT DATABOT"), LaneID.A, ZoneID.Yellow5);
      B.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.A, ZoneID.Yellow6);
      B.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Yellow6);
      Engine.Run(1);

      Tap(nums[0].buttonNormal);
      Tap(hand[0].button);
      Assert.Equal(2, Troops(LaneID.A, Team.YellowTeam).Count);
      Tap(B.deploymentMgr.laneButtonA.buttonScript);
      Engine.Run(3);
      // FIRE AT WILL! on lane A removes both yellow troops there and leaves lane B's troop
      // standing.
      Assert.Empty(Troops(LaneID.A, Team.YellowTeam));
      Assert.Single(Troops(LaneID.B, Team.YellowTeam));

      Tap(nums[1].buttonNormal);
      Tap(hand[1].button);
      Tap(B.deploymentMgr.laneButtonC.buttonScript);
      Assert.True(B.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C));
      // Blue's TRANSPORT SEAL on lane C seals yellow's lane C, not blue's, and shows yellow's tube
      // seal.
      Assert.False(B.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.C));
      Assert.True(B.battlefield.tubeSealYellowLaneC.activeSelf);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void TheEnemyPlaysItsAffordableCardsInHandPriorityOrder() {
      Game game = Battle();
      YellowHand("SMC GRUNT", "SMC BUNKER", "ORGANIC ALLOYS");
      // The flag is turned off without SavePrefs, and the asserts below show the enemy still
      // playing on its next turn.
      The.One.persistenceMgr.pacifistCommanders = false;
      Assert.Equal(2, The.One.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).meta[1]);

      game.Do("tap FightButton/Button");
      // ORGANIC ALLOYS is played first even though it was dealt third. SMC GRUNT comes next, and
      // SMC BUNKER is never played.
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: ORGANIC ALLOYS", game.screen);
      game.Do("tap TapToContinueButton");
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: SMC GRUNT", game.screen);
      game.Do("tap TapToContinueButton");
      Assert.Equal(Team.BlueTeam, B.turnMgr.currentTeam);
      List<TroopSprite> yellow = Troops(LaneID.A, Team.YellowTeam).Concat(Troops(LaneID.B, Team.YellowTeam)).Concat(Troops(LaneID.C, Team.YellowTeam)).ToList();
      Assert.Single(yellow, t => t.card.cardName == "SMC GRUNT");
      Assert.DoesNotContain(yellow, t => t.card.cardName == "SMC BUNKER");
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void EnemyLanesAreChosenByTheCardsLanePriorities() {
      Battle();
      B.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Blue5);
      B.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.C, ZoneID.Yellow5);
      Engine.Run(1);
      // Setting yellow as the current team makes UtilAI judge the lanes from the enemy's side.
      B.turnMgr.currentTeam = Team.YellowTeam;
      Card fireAtWill = The.One.csvMgr.GetCard("FIRE AT WILL!");

      Assert.Equal(new LaneID[] { LaneID.B }, UtilAI.GetBestLanesForCard(fireAtWill));
      Assert.Equal(new LaneID[] { LaneID.C }, UtilAI.GetBestLanesForCard(The.One.csvMgr.GetCard("GUNG HO!")));
      Assert.Empty(UtilAI.GetBestLanesForCard(fireAtWill, new List<LaneID> { LaneID.B }));
      // FIRE AT WILL! picks lane B, where the blue grunt stands, and GUNG HO! picks lane C, where
      // yellow's own grunt stands. With B excluded, FIRE AT WILL! has no lane left, while SMC
      // GRUNT can go to all three lanes.
      Assert.Equal(new LaneID[] { LaneID.A, LaneID.B, LaneID.C }, UtilAI.GetBestLanesForCard(The.One.csvMgr.GetCard("SMC GRUNT")));
      Assert.True(UtilAI.CheckForAtLeastOneValidLane(The.One.csvMgr.GetCard("ELECWAVE")));
      Assert.False(UtilAI.CheckForAtLeastOneValidLane(The.One.csvMgr.GetCard("SPORE BURST")));
      Dictionary<string, int> stats = UtilAI.GetLaneStats(LaneID.B, Team.YellowTeam);
      // From yellow's side, lane B holds 1 enemy and 0 friendlies.
      Assert.Equal(new int[] { 1, 0 }, new int[] { stats["enemies"], stats["friendlies"] });

      B.battlefield.activeEffects[LaneID.A][Team.YellowTeam].Add("TRANSPORT SEAL");
      // Once yellow has a seal on lane A, TRANSPORT SEAL is offered only lanes B and C.
      Assert.Equal(new LaneID[] { LaneID.B, LaneID.C }, UtilAI.GetBestLanesForCard(The.One.csvMgr.GetCard("TRANSPORT SEAL")));
      Assert.Empty(Engine.Errors);
   }
}
