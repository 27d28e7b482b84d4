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
}
