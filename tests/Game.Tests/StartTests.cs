/*
 * Checks the way from the title into the main menu, and the exit confirmation on the main menu.
 * The first test starts the game under a day-first date culture, and it also checks that the saved
 * medals are checked again against the saved library on the title tap.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
   [Fact]
   public void TitleTapLeadsToTheMainMenuWithThePlayersLevel() {
      // The game starts on a device whose dates put the day first.
      CultureInfo culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("en-GB");
      Game game;
      try {
         game = new Game();
      } finally {
         // The culture is restored in finally, so later tests don't run under en-GB even if the
         // start throws.
         CultureInfo.CurrentCulture = culture;
      }
      Assert.Contains("TAP TO START", game.screen);
      PlayerPrefs.SetInt("tutorial_complete", 1);
      // Each SHADOW card owned once keeps Shadow Nerd's COLLECTOR medal but not EPIC COLLECTOR.
      PlayerPrefs.SetString("player1_medals_ShadowNerd", "COLLECTOR,EPIC COLLECTOR");
      PlayerPrefs.SetString("player1_library", string.Join(",", The.One.csvMgr.GetCardNamesByOwner("SHADOW")));

      game.Do("tap TapToStartButton");

      Assert.Contains("LVL: 1", game.screen);
      Assert.Contains("MainMenu(Clone)/starMap/starMapPanel/Fancybot/FancybotButton", game.screen);
      Assert.DoesNotContain("TAP TO START", game.screen);
      // With each SHADOW card owned only once, the title tap drops EPIC COLLECTOR and keeps
      // COLLECTOR.
      Assert.Equal("COLLECTOR", PlayerPrefs.GetString("player1_medals_ShadowNerd"));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void EscapeOnTheMainMenuAsksBeforeExiting() {
      Game game = Game.AtMainMenu();

      game.Do("key escape");
      Assert.Contains("ExitConfirm/ExitOverlay/OkayButton", game.screen);
      game.Do("tap CancelButton");
      Assert.DoesNotContain("EXIT THE GAME?", game.screen);

      game.Do("key escape");
      game.Do("tap OkayButton");
      // Confirming the exit sets the console's ended flag.
      Assert.True(game.console.ended);
   }
}
