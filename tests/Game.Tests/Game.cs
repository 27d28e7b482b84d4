using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start program runs it, on a fresh data folder (the previous game's is removed),
/// driven with the console's commands; screen holds what the last command printed.
/// </summary>
public class Game
{
   static string _lastData;

   public readonly GameConsole console;
   public string screen;

   public Game(string script = null, bool development = false) {
      if( _lastData != null && Directory.Exists(_lastData) ) {
         Directory.Delete(_lastData, true);
      }
      _lastData = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(_lastData);
      Engine.Log = TextWriter.Null;
      UnityEngine.Random.InitState(1);
      console = new GameConsole(_lastData, development, script);
      screen = console.Start();
   }

   public string Do(string command) {
      screen = console.Run(command);
      return screen;
   }

   /// <summary>
   /// A new player past the tutorial, with that much XP saved, taps the title to the main menu.
   /// </summary>
   public static Game AtMainMenu(int xp = 0, bool development = false) {
      Game game = new Game(null, development);
      PlayerPrefs.SetInt("tutorial_complete", 1);
      if( xp > 0 ) {
         The.One.persistenceMgr.xp = xp;
         The.One.persistenceMgr.SavePrefs();
         The.One.xpMgr.RefreshLevelInfo();
      }
      game.Do("tap TapToStartButton");
      return game;
   }

   /// <summary>
   /// From the main menu into the battle against that commander with deck 1.
   /// </summary>
   public Game Battle(string commander = "Fancybot") {
      Commander(commander);
      Do("tap Deck1Button");
      return this;
   }

   /// <summary>
   /// Drags the star map until the commander's button is in view, then taps it.
   /// </summary>
   public Game Commander(string commander) {
      float x = console.Find(commander + "Button").transform.position.x;
      Do("drag starMapPanel " + (-x).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0");
      Do("tap " + commander + "Button");
      return this;
   }

   /// <summary>
   /// The program started again on the same data folder. A new scene clears Engine.Errors, so
   /// those of the run before must be none.
   /// </summary>
   public static GameConsole Restart(bool development = false) {
      Xunit.Assert.Empty(Engine.Errors);
      GameConsole console = new GameConsole(Application.persistentDataPath, development);
      console.Start();
      return console;
   }

   public static string DataFile(string name) {
      return Path.Combine(Application.persistentDataPath, name);
   }
}
