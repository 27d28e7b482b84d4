using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleEndTests
{
   readonly ITestOutputHelper _out;
   public BattleEndTests(ITestOutputHelper o) { _out = o; }

   static BattleMgr B { get { return The.One.battleMgr; } }

   static List<T> All<T>(Transform t, List<T> into = null) {
      into = into ?? new List<T>();
      into.AddRange(t.gameObject.GetComponents<T>());
      foreach( Transform child in t ) All(child, into);
      return into;
   }

   /// <summary>
   /// A new player (tutorial done) picks the commander and deck 1; the random numbers are seeded so
   /// the battle repeats.
   /// </summary>
   static Game Battle(string commander = "Fancybot", int seed = 1) {
      Game game = new Game();
      PlayerPrefs.SetInt("tutorial_complete", 1);
      game.Do("tap TapToStartButton");
      UnityEngine.Random.InitState(seed);
      game.Do("tap " + commander + "Button");
      game.Do("tap Deck1Button");
      return game;
   }

   /// <summary>
   /// Pays for every troop card in hand that a numeral on the calculator matches, deploying it in the lane.
   /// </summary>
   static int DeployWhatFits(Game game, string lane = "LaneButtonB") {
      int deployed = 0;
      foreach( CombatCard card in All<CombatCard>(B.cardHand.transform) ) {
         if( card.card.role == CardRole.Tactic ) continue;
         Numeral n = All<Numeral>(B.calcLogic.cardHandNumerals.transform).Find(x => x.gameObject.activeInHierarchy && x.numeral == card.card.cost);
         if( n == null ) continue;
         game.Do("tap " + GameConsole.PathOf(n.buttonNormal.gameObject));
         game.Do("tap " + GameConsole.PathOf(card.button.gameObject));
         string r = game.Do("tap " + lane);
         Log("deploy " + card.card.cardName + ": " + r.Split('\n')[0]);
         if( r.StartsWith("tap") ) deployed++;
      }
      return deployed;
   }

   /// <summary>
   /// Plays on until the debrief shows: taps through the enemy's cards, and on the player's turn
   /// deploys what fits (when asked) and taps FIGHT.
   /// </summary>
   public static Action<string> Log = s => {};
   static int PlayOut(Game game, bool deploy, int maxCommands = 80) {
      int fights = 0; bool logged = false;
      for( int i = 0; i < maxCommands && !game.screen.Contains("Debrief(Clone)"); i++ ) {
         if( game.screen.Contains("tap   TapToContinue") ) {
            game.Do("tap TapToContinueButton");
         } else if( game.screen.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button") ) {
            if( deploy ) DeployWhatFits(game);
            game.Do("tap FightButton/Button");
            fights++;
         } else {
            game.Do("wait 5");
         }
         if( Engine.Errors.Count > 0 && !logged ) { logged = true; Log(System.IO.File.ReadAllText(Application.persistentDataPath + "/gamelog.txt")); }
         Log(DateTime.Now.ToString("ss.fff") + " " + B.turnMgr.currentTeam + " " + B.turnMgr.phase + " hp " + B.CommanderBlue.currentHp + "/" + B.CommanderYellow.currentHp + " errs " + Engine.Errors.Count + " " + game.screen.Split('\n')[0] + " troops " + string.Join(",", The.One.gameMgr.allTroopSprites.ConvertAll(t => t.name)));
      }
      return fights;
   }

   [Fact]
   public void Explore() {
      DateTime t0 = DateTime.Now; Log = _out.WriteLine;
      Game game = Battle();
      B.CommanderYellow.currentHp = 1; B.CommanderBlue.currentHp = 30;
      int fights = PlayOut(game, true);
      _out.WriteLine((DateTime.Now - t0) + " fights " + fights + "\n" + game.screen);
      foreach( Exception e in Engine.Errors ) _out.WriteLine(e.ToString());
      _out.WriteLine(System.IO.File.ReadAllText(Application.persistentDataPath + "/gamelog.txt"));
   }
}
