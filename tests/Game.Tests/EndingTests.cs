using UnityEngine;
using Xunit;

public class EndingTests
{
   /// <summary>
   /// A player at level 12 with every commander unlocked, on the main menu.
   /// </summary>
   internal static Game Veteran() {
      Game game = new Game();
      PlayerPrefs.SetInt("tutorial_complete", 1);
      PlayerPrefs.SetInt("max_commander", 9);
      The.One.persistenceMgr.xp = 33000;
      The.One.persistenceMgr.SavePrefs();
      The.One.xpMgr.RefreshLevelInfo();
      game.Do("tap TapToStartButton");
      return game;
   }

   /// <summary>
   /// Starts a battle from the main menu and wins it on the first turn: the enemy's HP is lowered
   /// to 0, the player fights and taps through the victory.
   /// </summary>
   internal static void Win(Game game, string commander) {
      game.Battle(commander);
      for( int i = 0; i < 5 && !game.screen.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button"); i++ ) {
         game.Do("tap TapToContinueButton");
      }
      The.One.battleMgr.CommanderYellow.currentHp = 0;
      game.Do("tap FightButton/Button");
      game.Do("tap TapToContinueButton");
   }

   [Fact]
   public void FirstHateBitWinPlaysTheEndingThenTheDebriefAndOnlyOnce() {
      Game game = Veteran();
      Win(game, "HateBit");
      Assert.Contains("tap   Credits(Clone)/CreditsOverlay", game.screen);
      Assert.DoesNotContain("Debrief(Clone)", game.screen);

      game.Do("tap CreditsOverlay");
      game.Do("wait 20");
      Assert.Contains("Hate Bit loses.", game.screen);
      Assert.Contains("tap   Debrief(Clone)/Victory/MainMenuButton", game.screen);
      // The debrief read the prefs back from the save, so the flag was saved.
      Assert.True(The.One.persistenceMgr.credits);

      game.Do("tap MainMenuButton");
      Win(game, "HateBit");
      Assert.DoesNotContain("Credits(Clone)/CreditsOverlay", game.screen);
      Assert.Contains("Hate Bit loses.", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void OptionsCreditsRollOnlyTheCreditsThenReturnToTheMainMenu() {
      Game game = Game.AtMainMenu();
      game.Do("tap OptionsButton");
      game.Do("tap CreditsButton");
      Assert.Contains("tap   Credits(Clone)/CreditsOverlay", game.screen);
      Assert.DoesNotContain("MainMenu(Clone)", game.screen);

      game.Do("wait 20");
      Assert.Contains("tap   MainMenu(Clone)/MenuButtons/OptionsButton", game.screen);
      Assert.DoesNotContain("CreditsOverlay", game.screen);
      Assert.False(The.One.persistenceMgr.credits);
      Assert.Empty(Engine.Errors);
   }
}
