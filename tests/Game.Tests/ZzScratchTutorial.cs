using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchTutorial
{
   readonly ITestOutputHelper _out;
   public ZzScratchTutorial(ITestOutputHelper o) { _out = o; }

   static List<CombatCard> All(Transform t, List<CombatCard> into) {
      foreach( CombatCard c in t.gameObject.GetComponents<CombatCard>() ) into.Add(c);
      foreach( Transform child in t ) All(child, into);
      return into;
   }

   [Fact]
   public void Play() {
      Game game = new Game();
      game.Do("tap TapToStartButton");
      game.Do("tap Numeral0/NormalButton");
      game.Do("tap AddButton/Button");
      game.Do("tap Numeral1/NormalButton");
      game.Do("tap " + The.One.csvMgr.GetCard("COMMANDO").code + "/Button");
      game.Do("tap LaneButtonB");
      game.Do("tap FightButton/Button");
      BattleMgr b = The.One.battleMgr;
      for( int turn = 0; turn < 80; turn++ ) {
         string s = game.screen;
         if( s.Contains("TUTORIAL COMPLETE") || s.Contains("MainMenuButton") ) break;
         if( s.Contains("tap   TapToContinue") ) { game.Do("tap TapToContinueButton"); continue; }
         if( s.Contains("tap   Battle(Clone)/DashboardRight/FightButton/Button") ) {
            bool played = true;
            while( played ) {
               played = false;
               List<Numeral> ns = b.calcLogic.cardHandNumerals.numerals.FindAll(x => x.gameObject.activeInHierarchy);
               foreach( CombatCard card in All(b.cardHand.transform, new List<CombatCard>()) ) {
                  if( card.card.role == CardRole.Tactic ) continue;
                  Numeral pay = ns.Find(x => x.numeral == card.card.cost);
                  if( pay == null ) {
                     foreach( Numeral x in ns ) foreach( Numeral y in ns ) {
                        if( pay == null && x != y && x.numeral + y.numeral == card.card.cost ) {
                           x.NormalTapped(); ControlInput.Tap(b.dashboard.addButton.uiButton.gameObject); y.NormalTapped(); pay = y;
                        }
                     }
                  } else pay.NormalTapped();
                  if( pay == null ) continue;
                  ControlInput.Tap(card.button.gameObject);
                  game.Do("tap LaneButton" + "ABC"[card.GetHashCode() % 3]);
                  played = true;
                  break;
               }
            }
            game.Do("tap FightButton/Button");
            _out.WriteLine("turn " + turn + " hp " + b.CommanderBlue.currentHp + "/" + b.CommanderYellow.currentHp);
            continue;
         }
         _out.WriteLine("STUCK: phase " + b.turnMgr.phase + " team " + b.turnMgr.currentTeam + " speech " + The.One.speechMgr.state);
         game.Do("wait 5");
         if (turn > 70) _out.WriteLine(s);
      }
      _out.WriteLine(game.screen);
      foreach( Exception e in Engine.Errors ) _out.WriteLine(e.ToString());
   }
}
