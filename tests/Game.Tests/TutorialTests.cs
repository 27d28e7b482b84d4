/*
 * Checks the tutorial that a new player enters from the title, without tutorial_complete set.
 * While on its rails, only the current step's own event moves it on. After Fight it goes off the
 * rails and plays out as a normal battle up to the debrief. The options menu can start it again,
 * and quitting from it puts its arrow back in its pool.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
   /// <summary>
   /// The prefix the screen dump puts before the tutorial's speech text.
   /// </summary>
   const string Bubble = "yellowSpriteText: ";

   static string CommandoButton() {
      // Cards in the hand are named after their card's code, so the tap path is built from
      // COMMANDO's code.
      return The.One.csvMgr.GetCard("COMMANDO").code + "/Button";
   }

   [Fact]
   public void FirstRunTutorialIsPlayedThroughToTheDebrief() {
      Game game = new Game();
      game.Do("tap TapToStartButton");
      Assert.Contains(Bubble + "Tap the 1.", game.screen);

      game.Do("tap Numeral0/NormalButton");
      game.Do("tap AddButton/Button");
      game.Do("tap Numeral1/NormalButton");
      // After the first numeral, + and the second numeral, Numeral1's label reads 3.
      Assert.Contains("Numeral1/label: 3", game.screen);
      game.Do("tap " + CommandoButton());
      // Only the lane the arrow points at responds.
      game.Do("tap LaneButtonA");
      game.Do("tap LaneButtonC");
      Assert.DoesNotContain("COMMANDO_Lane", game.screen);
      game.Do("tap LaneButtonB");
      Assert.Contains("COMMANDO_LaneB", game.screen);
      Assert.True(The.One.battleMgr.deploymentMgr.laneButtonA.tapEnabled && The.One.battleMgr.deploymentMgr.laneButtonC.tapEnabled);
      game.Do("tap FightButton/Button");

      // Off the rails: the enemy plays its turn, then the player's turn comes round.
      Assert.True(The.One.gameMgr.tutorialIsOffTheRails);
      for( int i = 0; i < 10 && game.screen.Contains("TapToContinueButton"); i++ ) {
         game.Do("tap TapToContinueButton");
      }
      Assert.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button", game.screen);
      Assert.Equal(4, The.One.battleMgr.calcLogic.NumeralCount());

      // Setting the yellow commander's HP to 0 makes the next Fight end the battle in a win.
      The.One.battleMgr.CommanderYellow.currentHp = 0;
      game.Do("tap FightButton/Button");

      Assert.Contains("TUTORIAL COMPLETE", game.screen);
      // The loot is the two cards themselves, not surplus XP, and they join the saved library.
      foreach( string name in new[] { "COMMANDO", "SMC GRUNT" } ) {
         // Each card must appear as a loot card's name label, and afterwards the saved library
         // holds it three times.
         Assert.Matches("Victory/Loot/[^/\n]+/cardNameLabel: " + name + "\n", game.screen);
         Assert.Equal(3, PlayerPrefs.GetString("player1_library").Split(',').Count(n => n == name));
      }
      Assert.DoesNotContain("SURPLUS", game.screen);
      Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete", 0));
      game.Do("tap MainMenuButton");
      Assert.Contains("FancybotButton", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void OnRailsStepsAdvanceOnlyOnTheirOwnEvent() {
      Game game = new Game();
      game.Do("tap TapToStartButton");
      TutorialMgr tutorial = The.One.battleMgr.tutorialMgr;
      CombatCard card = The.One.battleMgr.cardHand.GetComponentInChildren<CombatCard>();

      // Out of order: a card before a numeral, the other numeral, Fight, and the other steps' events.
      game.Do("tap " + CommandoButton());
      game.Do("tap Numeral1/NormalButton");
      Assert.Contains("FightButton/Button took no input", game.Do("tap FightButton/Button"));
      tutorial.CombatCardSingleTapEventHandler(card);
      tutorial.MathButtonTappedEventHandler(The.One.battleMgr.dashboard.addButton);
      tutorial.LaneButtonTapEventHandler();
      tutorial.FightButtonTappedEventHandler();
      tutorial.AdvancementPhaseFinishedEventHandler();
      game.Do("wait 1");
      // After all of these, the first step's bubble still shows, no numeral is selected, lane B is
      // still hidden and the phase is still Deployment.
      Assert.Contains(Bubble + "Tap the 1.", game.screen);
      Assert.Null(The.One.battleMgr.calcLogic.selectedNumeral);
      Assert.False(The.One.battleMgr.deploymentMgr.laneButtonB.gameObject.activeSelf);
      Assert.Equal(TurnManager.Phase.Deployment, The.One.battleMgr.turnMgr.phase);

      // Its own event moves it on, and only the next step's control is enabled.
      game.Do("tap Numeral0/NormalButton");
      // The right numeral moves the tutorial to the addition step, where Add takes taps and
      // Subtract stays off.
      Assert.Contains(Bubble + "Tap + to add.", game.screen);
      Assert.Contains("tap   Battle(Clone)/DashboardRight/AddButton/Button", game.screen);
      Assert.Contains("off   Battle(Clone)/DashboardRight/SubtractButton/Button", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void OptionsTutorialButtonStartsItAgainAndQuittingResetsIt() {
      Game game = Game.AtMainMenu();
      game.Do("tap OptionsButton");
      game.Do("tap TutorialButton");
      Assert.Contains(Bubble + "Tap the 1.", game.screen);
      // While the tutorial is shown, its arrow is the tutorial manager's first child.
      Transform arrow = The.One.battleMgr.tutorialMgr.transform.GetChild(0);

      game.Do("tap OptionButton/Button");
      game.Do("tap QuitButton");
      game.Do("tap QuitPopup/OkayButton");

      Assert.Contains("FancybotButton", game.screen);
      // Quitting the battle puts the arrow back under its pool.
      Assert.Equal(The.One.tutorialArrowAngledPool.transform, arrow.parent);
      Assert.Empty(Engine.Errors);
   }
}
