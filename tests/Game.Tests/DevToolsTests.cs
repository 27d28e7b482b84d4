/*
 * Tests the developer tools through the text console and checks screen dumps, PlayerPrefs, files
 * in the persistent data path and manager state through The.One. InBattle turns on pacifist
 * enemies before starting a battle, so the player holds the turn at once. DevOptions opens the dev
 * panel from whichever options button the current screen has: "OptionsButton" on the main menu and
 * "OptionButton/Button" in battle. Most facts end by asserting that Engine.Errors stayed empty,
 * and the last fact but two checks that none of these tools appear in a build without the
 * development flag.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools of a development build: the options menu's dev options, the dev
/// battlefield, the battle debug overlay, the scene scripts started by name and AnimateAgain.
/// </summary>
public class DevToolsTests
{
   /// <summary>A battle against Fancybot with pacifist enemies, so the player's turn comes at once.</summary>
   static Game InBattle() {
      Game game = Game.AtMainMenu(development: true);
      // The pacifist flag must be set before the battle starts, and tapping the overlay closes the
      // menu.
      DevOptions(game, "OptionsButton");
      game.Do("tap PacifistCommandersToggle");
      game.Do("tap OptionsOverlay");
      return game.Battle();
   }

   static void DevOptions(Game game, string opener) {
      game.Do("tap " + opener);
      game.Do("tap DevOptionsButton");
   }

   /// <summary>
   /// Splitting keeps the stored order, so comparing arrays checks both the order and the count of
   /// entries.
   /// </summary>
   static string[] Library() {
      return PlayerPrefs.GetString("player1_library").Split(',');
   }

   [Fact]
   public void DevOptionsAreSavedAndUnlockEnemiesSetTheXpPayWithAnyNumeralAndKeepTheEnemyPeaceful() {
      Game game = Game.AtMainMenu(development: true);
      DevOptions(game, "OptionsButton");
      foreach( string toggle in new[] { "UnlockAllEnemiesToggle", "PayAnyNumeralToggle", "PacifistCommandersToggle" } ) {
         game.Do("tap " + toggle);
      }
      // The 5000 typed as XP must show as LVL: 5 after the restart.
      game.Do("type XPTextField 5000");
      game.Do("tap OptionsOverlay");

      // The restart reloads from saved prefs, so the flags read here show what was stored.
      GameConsole console = Game.Restart(true);
      PersistenceMgr saved = The.One.persistenceMgr;
      Assert.True(saved.unlockAllEnemies && saved.payAnyNumeral && saved.pacifistCommanders);
      string screen = console.Run("tap TapToStartButton");
      Assert.Contains("LVL: 5", screen);
      Assert.Contains("active yes", console.Run("look HateBitButton"));
      Assert.DoesNotContain("unlockBox", screen);

      console.Run("tap FancybotButton");
      screen = console.Run("tap Deck1Button");
      // No continue prompt, blue still to act and no YellowTeam line in the game log together show
      // the enemy never took a turn.
      Assert.DoesNotContain("TAP TO CONTINUE", screen);
      Assert.Equal(Team.BlueTeam, The.One.battleMgr.turnMgr.currentTeam);
      Assert.DoesNotContain("> YellowTeam ", File.ReadAllText(Game.DataFile("gamelog.txt")));

      CombatCard card = console.Find("Card Slot TopLeft").GetComponentInChildren<CombatCard>();
      // Picks a visible numeral whose value differs from the card's cost; with payAnyNumeral on,
      // that card still reaches the lane prompt.
      Numeral other = The.One.battleMgr.calcLogic.cardHandNumerals.numerals.First(n => n.gameObject.activeInHierarchy && n.numeral != card.card.cost);
      ControlInput.Tap(other.buttonNormal.gameObject);
      screen = console.Run("tap " + GameConsole.PathOf(card.button.gameObject));
      Assert.Contains("SELECT A LANE", screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void FillAndNukeLibraryActOnlyAfterTheirConfirmation() {
      Game game = Game.AtMainMenu(development: true);
      DevOptions(game, "OptionsButton");
      string[] starter = Library();
      game.Do("tap FillLibraryButton");
      // Cancel must leave the saved library exactly as the starter.
      game.Do("tap FillLibraryPopup/CancelButton");
      Assert.Equal(starter, Library());

      game.Do("tap FillLibraryButton");
      game.Do("tap FillLibraryPopup/OkayButton");
      Assert.DoesNotContain("tap   OptionsMenu(Clone)/OptionsOverlay/FillLibraryPopup", game.screen);
      // Filling gives three copies of each card whose owner is not "N/A" or whose name contains
      // TRAVEL HATE, and eight of each numeral; if 40 cards qualify, the library holds 120
      // entries.
      int owned = The.One.csvMgr.cards.Cast<CsvCard>().Count(c => c.owner != "N/A" || c.name.Contains("TRAVEL HATE"));
      Assert.Equal(3 * owned, Library().Length);
      Assert.Equal(8 * The.One.csvMgr.numbers.Count, PlayerPrefs.GetString("player1_library_numerals").Split(',').Length);

      // Nuking restores the starter library and also writes it as deck 3.
      game.Do("tap NukeLibraryButton");
      game.Do("tap NukeLibraryPopup/OkayButton");
      Assert.Equal(starter, Library());
      Assert.Equal(string.Join(",", starter), PlayerPrefs.GetString("player1_deck3"));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void InBattleSaveStateWritesASnapshotAndTheAutosaveDrawAgainRedealsAndVictoryNowOpensTheDebrief() {
      Game game = InBattle();
      // The autosave is deleted first, so its presence afterwards proves SaveState wrote it.
      File.Delete(Game.DataFile("asg.txt"));
      DevOptions(game, "OptionButton/Button");
      game.Do("tap SaveStateButton");
      // Exactly one snapshot is expected, named "sg", a capitalised three-letter word, two digits,
      // a dash and a dotted time, such as sgAbc12-9.05.30.txt.
      string snapshot = Directory.GetFiles(Application.persistentDataPath, "sg*-*.txt").Single();
      Assert.Matches(@"sg[A-Z][a-z]{2}\d\d-\d{1,2}\.\d\d\.\d\d\.txt$", snapshot);
      Assert.True(File.Exists(Game.DataFile("asg.txt")));
      Assert.Contains("SAVED TO FILE: " + Path.GetFileName(snapshot), game.screen);
      game.Do("tap SaveStatePopup/OkayButton");
      Assert.DoesNotContain("SAVED TO FILE", game.screen);

      int discarded = The.One.battleMgr.cardPileMgr.discardPiles[Team.BlueTeam].Count;
      // Draw again discards the four cards in hand, so the pile grows by 4 and four fresh card
      // names show, with the time scale back at 1.
      game.Do("tap DrawAgainButton");
      Assert.Equal(1f, Time.timeScale);
      Assert.Equal(discarded + 4, The.One.battleMgr.cardPileMgr.discardPiles[Team.BlueTeam].Count);
      Assert.Equal(4, game.screen.Split("cardNameLabel").Length - 1);

      DevOptions(game, "OptionButton/Button");
      game.Do("tap VictoryNowButton");
      Assert.Contains("Shadow Nerd loses.", game.screen);
      Assert.Contains("Victory/MainMenuButton", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void BattlefieldTestOpensTheFixedBoardAgainstHateBitAndItPlays() {
      Game game = InBattle();
      // Troops in play (a bunker deployed by the player) are cleared first.
      The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC BUNKER"), LaneID.A, ZoneID.Blue5);
      DevOptions(game, "OptionButton/Button");
      game.Do("tap BattlefieldTestButton");
      Assert.DoesNotContain("tap   OptionsMenu", game.screen);
      // The fixed board sets the yellow commander at 24 HP and places an omega tank in lane C,
      // yellow zone 4.
      Assert.Contains("CommanderYellow/hpText: 24", game.screen);
      Assert.Contains("troopBucketGO/OMEGA_TANK_LaneC_ZoneYellow4", game.screen);
      Assert.Equal(24, The.One.gameMgr.allTroopSprites.Count);
      Assert.Equal(EnemyCommander.HateBit, The.One.gameMgr.opposingCommander);

      // One fight has the blue titan attack, leaves fewer than 24 troops and hands the turn back
      // to blue.
      game.Do("tap FightButton/Button");
      Assert.Contains("BlueTeam SMC_TITAN_LaneA_ZoneBlue7 attacked", File.ReadAllText(Game.DataFile("gamelog.txt")));
      Assert.True(The.One.gameMgr.allTroopSprites.Count < 24);
      Assert.Equal(Team.BlueTeam, The.One.battleMgr.turnMgr.currentTeam);
      Assert.Contains("FightButton/Button", game.screen);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void DebugOverlayPlacesTheChosenTroopInATappedZoneAndSetsUpItsScenarios() {
      Game game = InBattle();
      // Tapping a zone opens the overlay's placement entry for that zone, then the team and the
      // troop are chosen.
      game.Do("tap LaneA/Zone5");
      game.Do("tap Place Troop in Lane A Zone Blue5");
      game.Do("tap Yellow Team");
      Assert.Contains("gui   OMEGA TANK", game.screen);
      game.Do("tap OMEGA TANK");
      Assert.Contains("troopBucketGO/OMEGA_TANK_LaneA_ZoneBlue5", game.screen);
      Assert.Equal(Team.YellowTeam, The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.A][ZoneID.Blue5].Occupant.team);
      // After placing, the overlay collapses to its Debug Options entry as the last line; carriage
      // returns are removed so the ending matches on any line-ending style.
      Assert.EndsWith("gui   Debug Options\n", game.screen.Replace("\r", ""));

      game.Do("tap Debug Options");
      game.Do("tap Battlefield Scenarios");
      game.Do("tap Gajilion Yellow Troops");
      // The scenario fills the board with 42 yellow grunts.
      Assert.Equal(42, The.One.gameMgr.allTroopSprites.Count(t => t.team == Team.YellowTeam && t.card.cardName == "SMC GRUNT"));

      game.Do("tap Debug Options");
      game.Do("tap Battlefield Scenarios");
      game.Do("tap Self-Destruct Base");
      // This scenario replaces the board with 6 troops, 3 of them SECTION EIGHTER.
      Assert.Equal(3, The.One.gameMgr.allTroopSprites.Count(t => t.card.cardName == "SECTION EIGHTER"));
      Assert.Equal(6, The.One.gameMgr.allTroopSprites.Count);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void WithoutADevelopmentBuildNeitherTheDevOptionsButtonNorTheDebugOverlayShows() {
      Game game = Game.AtMainMenu();
      Assert.DoesNotContain("DevOptionsButton", game.Do("tap OptionsButton"));
      Assert.Contains("TurboModeToggle", game.screen);
      game.Do("tap OptionsOverlay");
      game.Battle();
      // Without the flag, no overlay gui lines and no tappable zones appear in battle.
      Assert.DoesNotContain("gui ", game.screen);
      Assert.DoesNotContain("LaneA/Zone5", game.screen);
   }

   [Fact]
   public void SceneScriptsStartedByNameOpenTheirScreenOrMoveTheirObjects() {
      // Each row pairs a scene script name with text its screen must contain once new Game starts
      // that script.
      string[,] shown = {
         { "LayoutTestTitle", "Title(Clone)/tapGO: TAP TO START" },
         { "LayoutTestMainMenu", "MainMenu(Clone)/playerXPLabel: PLAYER ONE" },
         { "LayoutTestOptionMenu", "OptionsMenu(Clone)/OptionsOverlay/NormalOptions/TurboModeToggle" },
         { "LayoutTestVictory", "loses." },
         { "LayoutTestDefeat", "Debrief(Clone)/Defeat/TapAnywhereLabel: TAP TO CONTINUE" },
         { "LayoutTestDeckEditor", "DeckEditor(Clone)/LibraryAnchorGO/LibraryHeader: LIBRARY" },
         { "LayoutTestStory", "tap   Story(Clone)/StoryOverlay" },
         { "LayoutTestCredits", "tap   Credits(Clone)/CreditsOverlay" },
      };
      for( int i = 0; i < shown.GetLength(0); i++ ) {
         Assert.Contains(shown[i, 1], new Game(shown[i, 0]).screen);
         Assert.Empty(Engine.Errors);
      }

      Game game = new Game("LayoutTestVS");
      // BlueDoor starts at the origin and is gone after 3 seconds of waiting.
      Assert.Contains("position (0.0, 0.0, 0.0)", game.Do("look BlueDoor"));
      Assert.Contains("active yes", game.Do("look YellowDoor/UracillonName"));
      game.Do("wait 3");
      Assert.Contains("nothing at BlueDoor", game.Do("look BlueDoor"));
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void AnimateAgainOnTheDebugOverlayReplaysTheDashboardAndNumeralAppearAnimation() {
      Game game = InBattle();
      UIButton fight = The.One.battleMgr.calcLogic.dashboardRight.fightButton.uiButton;
      UIButton numeral = The.One.battleMgr.calcLogic.cardHandNumerals.numerals[0].buttonNormal;
      // The width is taken before the replay so the shrink and the restore can be compared with
      // it.
      float width = fight.width;
      game.Do("tap Debug Options");

      // The tap goes through ControlInput, and the sizes are read before console.Settle runs the
      // animation to its end.
      ControlInput.Tap(game.console.Find("AnimateAgainButton"));
      Assert.True(fight.width < width);
      Assert.Equal(1f, numeral.height);
      game.console.Settle();
      Assert.Equal(width, fight.width);
      Assert.True(numeral.height > 1f);
      Assert.Empty(Engine.Errors);
   }
}
