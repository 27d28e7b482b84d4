using UnityEngine;
using Xunit;

public class StartTests
{
   [Fact]
   public void TitleTapLeadsToTheMainMenuWithThePlayersLevel() {
      Game game = new Game();
      Assert.Contains("TAP TO START", game.screen);
      PlayerPrefs.SetInt("tutorial_complete", 1);

      game.Do("tap TapToStartButton");

      Assert.Contains("LVL: 1", game.screen);
      Assert.Contains("MainMenu(Clone)/starMap/starMapPanel/Fancybot/FancybotButton", game.screen);
      Assert.DoesNotContain("TAP TO START", game.screen);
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
      Assert.True(game.console.ended);
   }
}
