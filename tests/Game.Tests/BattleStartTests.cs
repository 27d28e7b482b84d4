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
   static BattleMgr B { get { return The.One.battleMgr; } }

   static Game Menu() {
      Game game = new Game();
      PlayerPrefs.SetInt("tutorial_complete", 1);
      game.Do("tap TapToStartButton");
      return game;
   }

   /// <summary>
   /// Into a battle against Fancybot with deck 1, through the enemy's first turn to the player's.
   /// </summary>
   static Game Battle() {
      Game game = Menu();
      game.Do("tap FancybotButton");
      game.Do("tap Deck1Button");
      for( int i = 0; i < 10 && game.screen.Contains("tap   TapToContinue"); i++ ) {
         game.Do("tap TapToContinueButton");
      }
      return game;
   }

   static string Tap(Game game, Component c, string command = "tap") {
      return game.Do(command + " " + GameConsole.PathOf(c.gameObject));
   }

   /// <summary>
   /// The blue hand becomes these cards, dealt by the hand into its first slots.
   /// </summary>
   static List<CombatCard> Hand(params string[] names) {
      B.cardHand.Reset();
      List<CombatCard> cards = new List<CombatCard>();
      for( int i = 0; i < names.Length; i++ ) {
         CombatCard card = The.One.combatCardPool.Pop().GetComponent<CombatCard>();
         card.Configure(names[i]);
         B.cardHand.DealCard(card.gameObject, (CardHand.CardSlot)i, false);
         cards.Add(card);
      }
      B.cardHand.EnableAllCards();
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
         calc.StartCoroutine(calc.DealCard((CalculatorLogic.CardSlot)i, values[i], false));
      }
      Engine.Step();
      return calc.cardHandNumerals.numerals.Take(values.Length).ToList();
   }

   static TroopSprite Occupant(LaneID lane, ZoneID zone) {
      return B.battlefield.battleLanes.zoneDict[lane][zone].Occupant;
   }

   // ---------------------------------------------------------------------------------------------
   // The jobs
   // ---------------------------------------------------------------------------------------------

   [Fact]
   public void StarMapShowsTheUnlockedCommandersDragsAndOpensTheConfirmation() {
      Game game = Menu();
      MainMenu menu = The.One.mainMenu;
      Assert.True(menu.discoveredCommanderGOs[(int)EnemyCommander.Fancybot].activeSelf);
      Assert.True(menu.undiscoveredCommanderGOs[(int)EnemyCommander.Stardog].activeSelf);
      Assert.Contains("StardogLocked/unlockBox: UNLOCK AT | LEVEL 2!", game.screen);
      Assert.DoesNotContain("StardogButton", game.screen);

      Vector3 before = menu.starMap.starMapPanel.transform.localPosition;
      game.Do("drag starMapPanel -50 30");
      Assert.Equal(before + new Vector3(-50, 30, 0), menu.starMap.starMapPanel.transform.localPosition);

      game.Do("tap FancybotButton");
      Assert.Contains("tap   BattleConfirm(Clone)/Deck1Button", game.screen);
      Assert.True(The.One.battleConfirm.enemySpriteGOs[(int)EnemyCommander.Fancybot].activeInHierarchy);
      Assert.Equal(EnemyCommander.Fancybot, The.One.gameMgr.opposingCommander);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void BattleConfirmationShowsCardsAndMedalsRetreatsAndStartsWithDeck1() {
      Game game = Menu();
      game.Do("tap FancybotButton");
      Assert.Contains("off   BattleConfirm(Clone)/Deck2Button", game.screen);
      Assert.Contains("off   BattleConfirm(Clone)/Deck3Button", game.screen);

      game.Do("tap CardsButton");
      GameObject popup = The.One.battleConfirm.cardCollectionPopupGO;
      int fancybotCards = The.One.csvMgr.GetCardsByOwner("FANCYBOT").Count;
      Assert.Equal(fancybotCards, popup.transform.Cast<Transform>().Count(t => t.GetComponent<CardCatalogListItem>() != null));
      game.Do("tap CloseCardsButton");
      Assert.False(popup.activeSelf);
      Assert.Null(popup.GetComponentInChildren<CardCatalogListItem>());
      game.Do("tap MedalsButton");
      Assert.Contains("CloseMedalsButton", game.screen);
      game.Do("key escape");
      Assert.DoesNotContain("CloseMedalsButton", game.screen);

      game.Do("tap RetreatButton");
      Assert.Equal(EnemyCommander.None, The.One.gameMgr.opposingCommander);
      Assert.Contains("FancybotButton", game.screen);
      game.Do("tap FancybotButton");
      game.Do("key escape");
      Assert.Contains("FancybotButton", game.screen);
      Assert.DoesNotContain("Deck1Button", game.screen);

      PlayerPrefs.SetInt("player1_deck2_edited", 1);
      game.Do("tap FancybotButton");
      Assert.Contains("tap   BattleConfirm(Clone)/Deck2Button", game.screen);
      Assert.Contains("off   BattleConfirm(Clone)/Deck3Button", game.screen);
      game.Do("tap Deck1Button");
      Assert.Equal("player1_deck1", The.One.battleTransitionMgr.deckNameToLoad);
      Assert.Equal(1, PlayerPrefs.GetInt("player1_first_protip"));
      Assert.Contains("Battle(Clone)/DashboardRight/FightButton", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void VersusDoorsCloseOverTheSetupAndTheEnemyPlaysFirst() {
      Game game = Menu();
      game.Do("tap FancybotButton");
      ControlInput.Tap(game.console.Find("Deck1Button"));
      Engine.Run(1);
      VS vs = The.One.vs;
      Assert.Equal(0, vs.blue.transform.position.x);
      Assert.Equal(0, vs.yellow.transform.position.x);
      Assert.True(vs.yellowNameSprites[(int)EnemyCommander.Fancybot].gameObject.activeSelf);

      game.console.Settle();
      game.screen = game.console.Screen();
      Assert.True(vs == null);
      Assert.Equal(The.One.mainCamera.screenWidthMagnified, B.dashBottom.packedSprite.width);
      Assert.Equal(10, B.CommanderBlue.maxHp);
      Assert.Equal(The.One.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).hp, B.CommanderYellow.maxHp);
      Assert.Contains("CommanderBlue/hpText: 10", game.screen);
      int inHand = B.cardHand.transform.Cast<Transform>().Count(slot => slot.childCount > 0);
      Assert.Equal(4, inHand);
      Assert.Equal(20, inHand + B.cardPileMgr.drawPileBlueGO.transform.childCount);
      Assert.True(B.cardHandYellow.cardHandBuckets.Values.Sum(bucket => bucket.Count) > 0);

      Assert.Equal(Team.YellowTeam, B.turnMgr.currentTeam);
      Assert.Contains("ownerLabel: SOURCE: | FANCYBOT", game.screen);
      Assert.Contains("tap   TapToContinue(Clone)/TapToContinueButton: TAP TO CONTINUE", game.screen);
      for( int i = 0; i < 10 && game.screen.Contains("tap   TapToContinue"); i++ ) {
         game.Do("tap TapToContinueButton");
      }
      Assert.Equal(Team.BlueTeam, B.turnMgr.currentTeam);
      Assert.Equal(1, B.turnMgr.currentTurnCounts[(int)Team.YellowTeam]);
      Assert.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CalculatorDealsTheLevelsNumeralsCombinesAndClears() {
      Game game = Battle();
      List<Numeral> slots = B.calcLogic.cardHandNumerals.numerals;
      Assert.Equal(4, slots.Count(n => n.gameObject.activeSelf));
      Assert.All(slots.Take(4), n => Assert.InRange(n.numeral, 1, 10));
      Assert.Contains("Numeral0/label: " + slots[0].numeral, game.screen);

      List<Numeral> nums = Numerals(3, 4, 150, 2);
      Tap(game, nums[0].buttonNormal);
      game.Do("tap AddButton/Button");
      Tap(game, nums[1].buttonNormal);
      Assert.Equal(7, nums[1].numeral);
      Assert.False(nums[0].gameObject.activeSelf);
      Assert.Contains("Numeral1/label: 7", game.screen);
      game.Do("tap ClearButton/Button");
      Assert.Equal(new int[] { 3, 4 }, new int[] { nums[0].numeral, nums[1].numeral });
      Assert.True(nums[0].gameObject.activeSelf);

      Tap(game, nums[2].buttonNormal);
      game.Do("tap MultiplyButton/Button");
      Tap(game, nums[3].buttonNormal);
      Assert.Equal(300, nums[3].numeral);
      Assert.True(B.calcLogic.isOverloaded);
      Assert.True(nums[3].overloadSprite.gameObject.activeSelf);
      Assert.Contains("off   Battle(Clone)/DashboardRight/AddButton/Button", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void CardsArePaidForThenDeployedCancelledOrShownLarge() {
      Game game = Battle();
      List<CombatCard> hand = Hand("SMC GRUNT", "GUNG HO!", "COMMANDO");
      List<Numeral> nums = Numerals(1, 2);
      DeploymentManager deploy = B.deploymentMgr;

      Tap(game, hand[2].button, "doubletap");
      Assert.True(The.One.expandedCard.isVisible);
      Assert.Contains("CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel: COMMANDO", game.screen);
      Tap(game, The.One.expandedCard.overlayButton);
      Assert.False(The.One.expandedCard.isVisible);

      Tap(game, nums[0].buttonNormal);
      Tap(game, hand[0].button);
      Assert.Contains("SelectLane: SELECT A LANE", game.screen);
      game.Do("tap CancelDeploymentButton");
      Assert.DoesNotContain("LaneButtonB", game.screen);
      Assert.Equal(B.cardHand.transform, hand[0].transform.parent.parent);

      Tap(game, nums[0].buttonNormal);
      Tap(game, hand[0].button);
      game.Do("tap LaneButtonB");
      TroopSprite grunt = Occupant(LaneID.B, ZoneID.BlueTube);
      Assert.Equal("SMC GRUNT", grunt.card.cardName);
      Assert.False(nums[0].gameObject.activeSelf);
      Assert.Equal(B.cardPileMgr.discardPileBlueGO.transform, hand[0].transform.parent);

      Tap(game, nums[1].buttonNormal);
      Tap(game, hand[1].button);
      Assert.Equal(1, grunt.troop.attackPoints);
      game.Do("tap LaneButtonB");
      Assert.Equal(2, grunt.troop.attackPoints);

      Tap(game, grunt.button, "doubletap");
      Assert.Contains("cardNameLabel: SMC GRUNT", game.screen);
      Assert.Empty(Engine.Errors);
   }
}
