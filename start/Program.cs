using System;
using System.IO;

/// <summary>
/// Starts the game on the console: builds the main scene, runs it in simulated time and reads
/// commands from standard input, one a line, printing the screen after each.
/// Usage: start [--data DIR] [--development] [SCENE-SCRIPT]
/// </summary>
public static class Program
{
   public static int Main(string[] args) {
      string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".card-battle");
      bool development = false;
      string script = null;
      for( int i = 0; i < args.Length; i++ ) {
         if( args[i] == "--data" && i + 1 < args.Length ) {
            data = args[++i];
         } else if( args[i] == "--development" ) {
            development = true;
         } else if( args[i].StartsWith("-") ) {
            Console.Error.WriteLine("usage: start [--data DIR] [--development] [SCENE-SCRIPT]");
            return 2;
         } else {
            script = args[i];
         }
      }
      Directory.CreateDirectory(data);

      GameConsole game;
      try {
         game = new GameConsole(data, development, script);
      } catch( ArgumentException e ) {
         Console.Error.WriteLine(e.Message);
         return 2;
      }
      Console.Write(game.Start());
      string line;
      while( !game.ended && (line = Console.ReadLine()) != null ) {
         Console.Write(game.Run(line));
      }
      return 0;
   }
}
