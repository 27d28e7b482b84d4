using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
   static string[] Sorted(string file) {
      return File.ReadAllLines(Game.DataFile(file)).OrderBy(l => l).ToArray();
   }

   static string[] Lines(string screen, string part) {
      return screen.Split('\n').Where(l => l.StartsWith("  ") && l.Contains(part)).ToArray();
   }

   /// <summary>
   /// The console paths of a numeral and of a troop card in the hand whose cost it pays as it is.
   /// </summary>
   static string[] PayableTroop() {
      System.Collections.Generic.List<Numeral> numerals = The.One.battleMgr.calcLogic.cardHandNumerals.numerals;
      foreach( Transform slot in The.One.battleMgr.cardHand.transform ) {
         foreach( Transform go in slot ) {
            Card card = go.GetComponent<CombatCard>().card;
            int i = numerals.FindIndex(n => n.gameObject.activeSelf && n.numeral == card.cost);
            if( i >= 0 && card.role != CardRole.Tactic ) {
               return new[] { "tap Numeral" + i + "/NormalButton", "tap " + go.name + "/Button" };
            }
         }
      }
      return null;
   }

   [Fact]
   public void ABattleQuitMidwayComesBackAsItWasAndGoesOn() {
      // Seeded so that the first hand holds a troop a numeral pays.
      Game game = Game.AtMainMenu();
      Random.InitState(2);
      // Up to the enemy's first card shown: it has chosen it and saved.
      game.Battle();
      string[] enemyCard = Lines(game.screen, "CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel");
      Assert.Single(enemyCard);

      // Quit while the enemy shows its card: it comes back with the same card and goes on.
      GameConsole console = Game.Restart();
      string screen = console.Run("wait 5");
      Assert.Equal(enemyCard, Lines(screen, "CombatCardExpanded(Clone)/positioner/CardShell(Clone)/cardNameLabel"));
      for( int i = 0; i < 8 && screen.Contains("TAP TO CONTINUE"); i++ ) {
         screen = console.Run("tap TapToContinueButton");
      }
      Assert.Equal(Team.BlueTeam, The.One.battleMgr.turnMgr.currentTeam);

      // The player pays a troop with a numeral and deploys it in lane B, then quits.
      string[] pay = PayableTroop();
      console.Run(pay[0]);
      console.Run(pay[1]);
      screen = console.Run("tap LaneButtonB");
      Assert.Contains("_LaneB_ZoneBlueTube", screen);
      string[] saved = Sorted("asg.txt");

      console = Game.Restart();
      string resumed = console.Run("wait 3");
      The.One.persistenceMgr.SaveGameInProgress("resumed.txt");
      Assert.Equal(saved, Sorted("resumed.txt"));
      Assert.Equal(Lines(screen, "  Battle(Clone)/"), Lines(resumed, "  Battle(Clone)/"));

      console.Run("tap FightButton/Button");
      Assert.Equal(Team.YellowTeam, The.One.battleMgr.turnMgr.currentTeam);
      Assert.Equal(1, The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam]);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void AVictoryQuitDuringTheDebriefShowsTheSameLootWithoutAddingItAgain() {
      Game game = Game.AtMainMenu(development: true);
      game.Do("tap OptionsButton");
      game.Do("tap DevOptionsButton");
      // Quit once the first two loot slots have dropped, before the debrief ends.
      ControlInput.Tap(game.console.Find("VictoryNowButton"));
      Engine.Run(4.5f);
      string[] loot = Lines(game.console.Screen(), "Debrief(Clone)/Victory/Loot/");
      string library = PlayerPrefs.GetString("player1_library") + "|" + PlayerPrefs.GetString("player1_library_numerals");
      Assert.Equal(2, loot.Count(l => l.Contains("cardNameLabel") || l.Contains("NumeralCard")));

      GameConsole console = Game.Restart();
      string screen = console.Run("wait 10");
      Assert.Equal(loot, Lines(screen, "Debrief(Clone)/Victory/Loot/"));
      Assert.Equal(library, PlayerPrefs.GetString("player1_library") + "|" + PlayerPrefs.GetString("player1_library_numerals"));
      Assert.Contains("TOTAL XP EARNED", screen);

      Assert.Contains("LVL:", console.Run("tap MainMenuButton"));
      Assert.False(File.Exists(Game.DataFile("dbv.txt")));
      Assert.Contains("TAP TO START", Game.Restart().Screen());
   }

   [Fact]
   public void AResumedEnemyPlaysItsSavedCardInTheSavedLane() {
      // Cytosinor sends a troop to lane A while it holds none there.
      Game game = Game.AtMainMenu(3000);
      PlayerPrefs.SetInt("max_commander", 4);
      game.Do("tap FancybotButton");
      game.Do("tap RetreatButton");
      game.Battle("Cytosinor");
      // Saved while the COMMANDO goes to lane C, with an SMC GRUNT it can pay ahead of it in the hand.
      ES2.Save(new Dictionary<int, string> { { 0, "SMC GRUNT" }, { 1, "COMMANDO" } }, "asg.txt?tag=hy-cnms");
      ES2.Save(The.One.csvMgr.GetCard("COMMANDO").code, "asg.txt?tag=ai-nxcd");
      ES2.Save((int)LaneID.C, "asg.txt?tag=ai-nxli");
      ES2.Save(5, "asg.txt?tag=ai-mptt");

      GameConsole console = Game.Restart();
      console.Run("wait 5");
      console.Run("tap TapToContinueButton");
      TroopSprite troop = The.One.battleMgr.battlefield.battleLanes.zoneDict[LaneID.C][ZoneID.YellowTube].Occupant;
      Assert.Equal("COMMANDO", troop.card.cardName);
      Assert.Empty(Engine.Errors);
   }

   [Fact]
   public void AnAutosaveLackingATagIsRefusedAndTheGameStartsAtTheTitle() {
      Game.AtMainMenu().Battle();
      Assert.True(The.One.persistenceMgr.ValidAutoSaveExists);
      string file = Game.DataFile("asg.txt");
      File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("bm-dclb\t")));

      Assert.False(The.One.persistenceMgr.ValidAutoSaveExists);
      Assert.Contains("TAP TO START", Game.Restart().Screen());
   }
}
