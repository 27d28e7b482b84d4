/*
 * Drives the game through the Game helper's console commands to check the options menu, the
 * in-battle pause, the restart and quit confirmations, cloud sync, the sound volumes and the game
 * log. Most tests start at the main menu with Game.AtMainMenu, change a setting, then call
 * Game.Restart on the same data folder, so any value seen afterwards must have come from
 * PlayerPrefs or files saved there. Each test ends by asserting Engine.Errors is empty. Because
 * The.One and the data folder are shared static state, the assembly runs its tests one at a time.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests
{
   [Fact]
   public void VolumesSetInTheOptionsAreAppliedSavedAndHoldAfterANewStart() {
      Game game = Game.AtMainMenu();
      game.Do("tap OptionsButton");
      game.Do("slide MusicVolumeSlider 0.25");
      game.Do("slide SoundFXVolumeSlider 0.5");
      // The music slider's value reaches the music source at once, while the options menu is still
      // open.
      Assert.Equal(0.25f, The.One.soundMgr.themeMainSource.volume);
      // Tapping the overlay outside the panel closes the options, so the slider no longer appears
      // in the screen dump.
      game.Do("tap OptionsOverlay");
      Assert.DoesNotContain("MusicVolumeSlider", game.screen);

      // Restart first asserts the previous run logged no errors, then starts a new game on the
      // same data folder, so the volumes checked next can only come from what was saved.
      GameConsole console = Game.Restart();
      Assert.Equal(0.25f, The.One.soundMgr.themeMainSource.volume);
      Assert.Equal(0.5f, The.One.soundMgr.buttonSource.volume);
      console.Run("tap TapToStartButton");
      console.Run("tap OptionsButton");
      // Reopened after the restart, the sliders show the saved values rather than their defaults.
      Assert.Equal(0.25f, The.One.optionsMenu.MusicVolumeSlider.Value);
      Assert.Equal(0.5f, The.One.optionsMenu.SoundFXVolumeSlider.Value);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void TurboIsSavedAndTheEnemyThenPlaysItsCardsWithoutShowingThem() {
      Game game = Game.AtMainMenu();
      game.Do("tap OptionsButton");
      game.Do("tap TurboModeToggle");
      // Escape closes the options without the overlay tap, and the toggle's state must already be
      // saved, because the next step restarts.
      game.Do("key escape");

      GameConsole console = Game.Restart();
      Assert.True(The.One.persistenceMgr.isTurboMode);
      console.Run("tap TapToStartButton");
      console.Run("tap FancybotButton");
      // With turbo saved, the enemy's turn no longer stops on a TAP TO CONTINUE reveal, yet its
      // play still reaches the game log as a YellowTeam line.
      Assert.DoesNotContain("TAP TO CONTINUE", console.Run("tap Deck1Button"));
      Assert.Contains("YellowTeam ", File.ReadAllText(Game.DataFile("gamelog.txt")));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void RestartAfterItsConfirmationDeletesTheAutosaveAndBeginsTheSameBattle() {
      Game game = Game.AtMainMenu().Battle();
      game.Do("tap OptionButton/Button");
      game.Do("tap RestartButton");
      // The restart button only opens a confirmation popup, so the autosave is still on disk at
      // this point.
      Assert.True(File.Exists(Game.DataFile("asg.txt")));

      // A commander reset in the middle of a hit, as the restart resets both, has none left.
      Commander yellow = The.One.battleMgr.CommanderYellow;
      // The pool's child count is taken before the hit, so the later equality shows that an
      // interrupted hit leaves the bomb pool as it found it.
      int bombs = The.One.bombEffectPool.transform.childCount;
      yellow.StartCoroutine(yellow.Damage(5));
      // One engine step starts the Damage coroutine, so the commander is in the middle of the hit
      // when Reset is called.
      Engine.Step();
      yellow.Reset();
      Assert.False(yellow.isTakingDamage || yellow.isAnimating);
      Assert.Equal(0, yellow.damageLeftToTake);
      Assert.Equal(bombs, The.One.bombEffectPool.transform.childCount);

      // The Okay button is tapped directly rather than through Do, so the autosave's deletion is
      // checked right after the tap, before Settle lets the new battle run.
      ControlInput.Tap(game.console.Find("RestartPopup/OkayButton"));
      Assert.False(File.Exists(Game.DataFile("asg.txt")));
      game.console.Settle();

      Assert.Equal(EnemyCommander.Fancybot, The.One.gameMgr.opposingCommander);
      // Splitting on the start message yields one more piece than there are matches, e.g. "a X b X
      // c" gives 3 pieces; 2 therefore means the original start plus the restarted one.
      Assert.Equal(2, File.ReadAllText(Game.DataFile("gamelog.txt")).Split("started a match with FANCYBOT").Length - 1);
      Assert.Contains("CommanderYellow/hpText: 10", game.screen);
      // Pausing set the time scale to 0, and the restart must put it back to 1.
      Assert.Equal(1f, Time.timeScale);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void QuitAfterItsConfirmationDeletesTheAutosaveAndReturnsToTheMainMenu() {
      Game game = Game.AtMainMenu().Battle();
      // Escape opens the pause options, which hold the Quit button; the popup's Okay then
      // confirms.
      game.Do("key escape");
      game.Do("tap QuitButton");
      game.Do("tap QuitPopup/OkayButton");

      Assert.Contains("FancybotButton", game.screen);
      Assert.DoesNotContain("Battle(Clone)", game.screen);
      Assert.False(File.Exists(Game.DataFile("asg.txt")));
      Assert.Equal(1f, Time.timeScale);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void RateAndFeedbackOpenTheirAddressesAndCloudSyncShowsTheWaitAndItsMessages() {
      Game game = Game.AtMainMenu();
      StringWriter log = new StringWriter();
      // Game set Engine.Log to TextWriter.Null; a StringWriter is put in its place so the OpenURL
      // lines written by Rate and Feedback can be read.
      Engine.Log = log;
      game.Do("tap OptionsButton");
      game.Do("tap RateButton");
      Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=example.studio.cardbattle", log.ToString());
      // Opening a link closes the options panel, which is why it is reopened before each button.
      Assert.DoesNotContain("TurboModeToggle", game.screen);
      game.Do("tap OptionsButton");
      game.Do("tap FeedbackButton");
      Assert.Contains("OpenURL: mailto:support@studio.example", log.ToString());

      game.Do("tap OptionsButton");
      game.Do("tap CloudOptionsButton");
      game.Do("tap SaveToCloudButton");
      ControlInput.Tap(game.console.Find("CloudSavePopup/OkayButton"));
      // Checked before Settle: while the save is pending, the wait label and the spinner are both
      // showing.
      Assert.Contains("modalWaitLabel: SAVING TO CLOUD...", game.console.Screen());
      Assert.True(The.One.optionsMenu.spinner.gameObject.activeSelf);
      game.console.Settle();
      Assert.DoesNotContain("SAVING TO CLOUD...", game.console.Screen());
      // Once the save has finished, the wait label is gone and the normal options panel shows
      // again.
      Assert.Contains("NormalOptions/TurboModeToggle", game.console.Screen());

      game.Do("tap CloudOptionsButton");
      game.Do("tap LoadFromCloudButton");
      ControlInput.Tap(game.console.Find("CloudLoadPopup/OkayButton"));
      Assert.Contains("modalWaitLabel: LOADING FROM CLOUD...", game.console.Screen());
      game.console.Settle();
      // On a fresh data folder the load finds nothing, and that message stays on screen until its
      // Okay button is tapped.
      Assert.Contains("modalWaitLabel: NO CLOUD DATA FOUND!", game.console.Screen());
      game.Do("tap ModalWait/OkayButton");
      Assert.DoesNotContain("modalWaitLabel", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void EscapeInABattlePausesItAndAgainSavesTheChangesAndResumesIt() {
      Game game = Game.AtMainMenu().Battle();
      game.Do("key escape");
      Assert.Equal(0f, Time.timeScale);
      game.Do("slide SoundFXVolumeSlider 0.3");
      // Moving a slider while paused leaves the game paused.
      Assert.Equal(0f, Time.timeScale);

      game.Do("key escape");
      Assert.Equal(1f, Time.timeScale);
      Assert.DoesNotContain("TurboModeToggle", game.screen);
      // The second escape resumes play and saves the slider; GetFloat's default of 1 means an
      // unsaved value would read 1, not 0.3.
      Assert.Equal(0.3f, PlayerPrefs.GetFloat("player1_fx_volume", 1f));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void ABattleWritesItsLinesToTheGameLogInTheDataFolder() {
      Game game = Game.AtMainMenu().Battle();
      // Continuing lets the enemy's turn run, which writes the YellowTeam line.
      game.Do("tap TapToContinueButton");

      string[] lines = File.ReadAllLines(Game.DataFile("gamelog.txt"));
      // Each log line ends with "> " followed by the message, so EndsWith skips whatever prefix
      // comes before it.
      Assert.EndsWith("> PLAYER 1 started a match with FANCYBOT", lines[0]);
      Assert.Contains(lines, line => line.Contains("> YellowTeam "));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void SoundMgrScalesMusicAndEffectsSeparatelyFromEachSourcesAuthoredVolume() {
      new Game();
      SoundMgr sound = The.One.soundMgr;
      // maxVolumes holds each source's authored volume; music is 0.8 × 0.5 = 0.4 while the death
      // effect stays at 1, then effects are 0.6 × 0.5 = 0.3 while the theme stays at 0.4.
      sound.maxVolumes[sound.themeBattleSource] = 0.8f;
      sound.maxVolumes[sound.deathSource] = 0.6f;

      sound.SetMusicVolume(0.5f);
      Assert.Equal(0.4f, sound.themeBattleSource.volume);
      Assert.Equal(1f, sound.deathSource.volume);

      sound.SetSoundFXVolume(0.5f);
      Assert.Equal(0.3f, sound.deathSource.volume);
      Assert.Equal(0.4f, sound.themeBattleSource.volume);
   }

   [Fact]
   public void TheGameLogKeepsTheLast100LinesAcrossStarts() {
      new Game();
      for( int i = 1; i <= 60; i++ ) {
         The.One.gameLogMgr.WriteLine("line " + i);
      }
      GameConsole console = Game.Restart();
      for( int i = 61; i <= 105; i++ ) {
         The.One.gameLogMgr.WriteLine("line " + i);
      }

      string[] lines = File.ReadAllLines(Game.DataFile("gamelog.txt"));
      Assert.Equal(GameLogMgr.maxLogFileLines, lines.Length);
      Assert.EndsWith("> line 6", lines[0]);
      Assert.EndsWith("> line 105", lines[99]);

      // The options' View Log shows them in its message panel until Okay.
      PlayerPrefs.SetInt("tutorial_complete", 1);
      console.Run("tap TapToStartButton");
      console.Run("tap OptionsButton");
      // View Log joins the saved lines with " | ", starting from the oldest line kept.
      Assert.Contains(lines[0] + " | " + lines[1], console.Run("tap ViewLogButton"));
      Assert.DoesNotContain("> line 105", console.Run("tap ModalWait/OkayButton"));
      Assert.Empty(Engine.Errors);
   }
}
