using System.Diagnostics;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class H7Scratch {
   readonly ITestOutputHelper o; public H7Scratch(ITestOutputHelper o) { this.o = o; }
   [Fact] public void Time() {
      Stopwatch w = Stopwatch.StartNew();
      Game game = new Game(); o.WriteLine("new " + w.ElapsedMilliseconds);
      PlayerPrefs.SetInt("tutorial_complete", 1);
      foreach (string c in new[] { "tap TapToStartButton", "tap FancybotButton", "tap Deck1Button", "tap TapToContinueButton", "tap TapToContinueButton", "tap Numeral0/NormalButton", "look" }) {
         float t0 = UnityEngine.Time.realtimeSinceStartup;
         w.Restart(); game.Do(c); o.WriteLine(c + " " + w.ElapsedMilliseconds + " ms, game s " + (UnityEngine.Time.realtimeSinceStartup - t0));
      }
      w.Restart(); for (int i = 0; i < 30; i++) Engine.Step(); o.WriteLine("30 steps " + w.ElapsedMilliseconds);
      w.Restart(); for (int i = 0; i < 30; i++) game.console.Screen(); o.WriteLine("30 screens " + w.ElapsedMilliseconds);
   }
}
