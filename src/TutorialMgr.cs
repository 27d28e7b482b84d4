using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial battle against Sgt Slam. The first turn is on the rails: the player combines 1 and
/// 2, pays for a COMMANDO with the 3, deploys it and presses Fight, one step at a time, each shown
/// in the speech bubble with an arrow and only its own control enabled. A step advances only on
/// the event handler that reports it. After that turn the battle is played out as any other.
/// </summary>
public class TutorialMgr : MonoBehaviour
{
   enum Step { None, FirstNumeral, Operator, SecondNumeral, Card, Lane, Deployed, Fight, Advance, Pushing }

   Step _step = Step.None;
   CombatCard _card;
   Dictionary<GameObject, Pooler> _arrows = new Dictionary<GameObject, Pooler>();

   /// <summary>
   /// Started on the BattleTransitionManager; the lesson itself runs here, so Reset stops it.
   /// </summary>
   public IEnumerator DoTutorial() {
      yield return StartCoroutine(OnRails());
   }

   IEnumerator OnRails() {
      BattleMgr b = The.One.battleMgr;
      CalculatorLogic calc = b.calcLogic;

      // Deal: the lesson's hand is one COMMANDO; the rest of the hand comes when the turn is over.
      _card = b.cardPileMgr.DrawSpecific(Team.BlueTeam, "COMMANDO").GetComponent<CombatCard>();
      b.cardHand.DealCard(_card.gameObject, CardHand.CardSlot.TopLeft);

      // The player's turn; the calculator deals at its start, and the lesson's numerals replace those.
      b.turnMgr.StartCoroutine(b.turnMgr.BeginDeploymentPhase(Team.BlueTeam));
      while (calc.NumeralCount() == 0 || calc.spawningNumerals > 0) {
         yield return null;
      }
      The.One.speechMgr.StopCoroutine("RandomTauntLoop");
      b.cardHand.DisableAllCards();
      calc.ResetAllNumerals();
      yield return StartCoroutine(calc.DealCard(CalculatorLogic.CardSlot.TopLeft, 1));
      yield return StartCoroutine(calc.DealCard(CalculatorLogic.CardSlot.TopCenter, 2));
      calc.DisableAllNumerals();

      Numeral first = calc.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.TopLeft];
      Numeral second = calc.cardHandNumerals.numerals[(int)CalculatorLogic.CardSlot.TopCenter];

      calc.EnableTapForNumeral(CalculatorLogic.CardSlot.TopLeft);
      _step = Step.FirstNumeral;
      yield return StartCoroutine(Await(Step.FirstNumeral, "Tap the 1.", The.One.tutorialArrowAngledPool, first.transform));
      calc.DisableAllNumerals();

      b.dashboard.addButton.controlIsEnabled = true;
      yield return StartCoroutine(Await(Step.Operator, "Tap + to add.", The.One.tutorialArrowStraightPool, b.dashboard.addButton.transform));
      b.dashboard.addButton.controlIsEnabled = false;

      calc.EnableTapForNumeral(CalculatorLogic.CardSlot.TopCenter);
      yield return StartCoroutine(Await(Step.SecondNumeral, "Tap the 2. 1 + 2 = 3.", The.One.tutorialArrowAngledPool, second.transform));
      calc.DisableAllNumerals();

      _card.tapEnabled = true;
      yield return StartCoroutine(Await(Step.Card, "Tap the COMMANDO. It costs 3.", The.One.tutorialArrowAngledPool, _card.transform));
      _card.tapEnabled = false;

      // Only the lane the arrow points at responds.
      b.deploymentMgr.laneButtonA.tapEnabled = false;
      b.deploymentMgr.laneButtonC.tapEnabled = false;
      yield return StartCoroutine(Await(Step.Lane, "Tap this lane to deploy it.", The.One.tutorialArrowStraightPool, b.deploymentMgr.laneButtonB.transform));
      b.deploymentMgr.laneButtonA.tapEnabled = true;
      b.deploymentMgr.laneButtonC.tapEnabled = true;
      yield return StartCoroutine(Await(Step.Deployed, null, null, null));

      b.dashboard.fightButton.controlIsEnabled = true;
      yield return StartCoroutine(Await(Step.Fight, "Tap FIGHT to end your turn.", The.One.tutorialArrowStraightPool, b.dashboard.fightButton.transform));

      // The troops advance, then push and fight (started by AdvancementPhaseFinishedEventHandler);
      // the on-rails turn ends with the phase back at None.
      yield return StartCoroutine(Await(Step.Advance, null, null, null));
      while (b.turnMgr.phase != TurnManager.Phase.None) {
         yield return null;
      }
      _step = Step.None;

      // Off the rails: both hands are dealt and the enemy takes its turn, as in any battle.
      // The line is read before the enemy's turn starts (that turn waits while the bubble talks).
      The.One.gameMgr.tutorialIsOffTheRails = true;
      StartCoroutine(b.cardHand.Deal());
      StartCoroutine(b.cardHandYellow.Deal());
      yield return StartCoroutine(The.One.speechMgr.SayThisAndWait(Team.YellowTeam, "Now win: bring the enemy HP to 0."));
      yield return new WaitForSeconds(1.5f);
      The.One.speechMgr.HideAllSpeech();
      b.turnMgr.StartCoroutine(b.turnMgr.BeginDeploymentPhase(Team.YellowTeam));
   }

   /// <summary>
   /// Shows the step's line and arrow and waits until its event handler has moved the step on.
   /// </summary>
   IEnumerator Await(Step step, string line, Pooler arrows, Transform target) {
      if (line != null) {
         The.One.speechMgr.StartCoroutine(The.One.speechMgr.SayThisAndWait(Team.YellowTeam, line));
         GameObject arrow = arrows.Pop();
         arrow.transform.parent = transform;
         arrow.transform.position = target.position + new Vector3(0f, 24f, 0f);
         arrow.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.GUI;
         arrow.GetComponent<FixedSpriteLayer>().UpdateZ();
         _arrows[arrow] = arrows;
      }
      while (_step == step) {
         yield return null;
      }
      ReturnArrows();
   }

   void ReturnArrows() {
      foreach (KeyValuePair<GameObject, Pooler> kvp in _arrows) {
         kvp.Value.Add(kvp.Key);
      }
      _arrows.Clear();
   }

   void Advance(Step from) {
      if (_step == from) {
         _step = from + 1;
      }
   }

   /// <summary>
   /// Called by GameMgr.GameOverMan at the end of the tutorial battle instead of the victory or
   /// defeat tap: marks the tutorial done and goes on to the debrief.
   /// </summary>
   public void ContinueWithoutTapping() {
      PlayerPrefs.SetInt("tutorial_complete", 1);
      PlayerPrefs.Save();
      The.One.battleMgr.battlefield.EndCombatContinueTapped();
   }

   public void Reset() {
      StopAllCoroutines();
      _step = Step.None;
      _card = null;
      ReturnArrows();
      The.One.gameMgr.tutorialIsOffTheRails = false;
   }

   public void CardSuccessfullyUsedEventHandler(Card card) {
      if (_card != null && card == _card.card) {
         Advance(Step.Deployed);
      }
   }

   public void NumeralTappedEventHandler(Numeral numeral) {
      List<Numeral> numerals = The.One.battleMgr.calcLogic.cardHandNumerals.numerals;
      if (numeral == numerals[(int)CalculatorLogic.CardSlot.TopLeft]) {
         Advance(Step.FirstNumeral);
      } else if (numeral == numerals[(int)CalculatorLogic.CardSlot.TopCenter]) {
         Advance(Step.SecondNumeral);
      }
   }

   public void MathButtonTappedEventHandler(DashboardButton operatorButton) {
      if (operatorButton == The.One.battleMgr.calcLogic.dashboardRight.addButton) {
         Advance(Step.Operator);
      }
   }

   public void ClearTappedEventHandler() {
   }

   public void CombatCardSingleTapEventHandler(CombatCard combatCard) {
      if (combatCard == _card) {
         Advance(Step.Card);
      }
   }

   public void LaneButtonTapEventHandler() {
      Advance(Step.Lane);
   }

   public void FightButtonTappedEventHandler() {
      Advance(Step.Fight);
   }

   public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite) {
   }

   /// <summary>
   /// On the rails the advance does not start pushing by itself (Battlefield.AdvanceTroops).
   /// </summary>
   public void AdvancementPhaseFinishedEventHandler() {
      if (_step == Step.Advance) {
         _step = Step.Pushing;
         The.One.battleMgr.turnMgr.BeginPushingPhase();
      }
   }
}
