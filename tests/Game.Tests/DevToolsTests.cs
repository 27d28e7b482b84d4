using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DevToolsTests
{
   readonly ITestOutputHelper _out;
   public DevToolsTests(ITestOutputHelper o) { _out = o; }

   [Fact]
   public void Scratch() {
      Game game = new Game(null, true);
      PlayerPrefs.SetInt("tutorial_complete", 1);
      game.Do("tap TapToStartButton");
      game.Do("tap OptionsButton");
      game.Do("tap DevOptionsButton");
      game.Do("tap PayAnyNumeralToggle"); game.Do("tap PacifistCommandersToggle");
      game.Do("tap OptionsOverlay");
      _out.WriteLine("pay " + The.One.persistenceMgr.payAnyNumeral);
      game.Do("tap FancybotButton");
      game.Do("tap Deck1Button");
      _out.WriteLine("pay " + The.One.persistenceMgr.payAnyNumeral);
      BattleMgr b = The.One.battleMgr;
      foreach( string nm in new[]{"SUPPORT GUNNER","COMMANDO","SMC GRUNT","SMC RUNNER"} ) foreach( CombatCard c in b.cardHand.InstancesOfCard(nm) ) _out.WriteLine(c.card.cardName + " " + c.card.cost + " tap " + c.tapEnabled + " " + c.transform.parent.name);
      foreach( Numeral n in b.calcLogic.cardHandNumerals.numerals ) _out.WriteLine("num " + n.numeral);
      _out.WriteLine(game.screen);
   }
}
