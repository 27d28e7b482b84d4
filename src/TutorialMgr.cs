using UnityEngine;
using System.Collections;

/// <summary>
/// The tutorial manager (battle against Sgt Slam). Declared only; the behaviour comes with its own issue.
/// </summary>
public class TutorialMgr : MonoBehaviour
{
   public IEnumerator DoTutorial() {
      yield break;
   }

   public void ContinueWithoutTapping() {
   }

   public void Reset() {
   }

   public void CardSuccessfullyUsedEventHandler(Card card) {
   }

   public void NumeralTappedEventHandler(Numeral numeral) {
   }

   public void MathButtonTappedEventHandler(DashboardButton operatorButton) {
   }

   public void ClearTappedEventHandler() {
   }

   public void CombatCardSingleTapEventHandler(CombatCard combatCard) {
   }

   public void LaneButtonTapEventHandler() {
   }

   public void FightButtonTappedEventHandler() {
   }

   public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite) {
   }

   public void AdvancementPhaseFinishedEventHandler() {
   }
}
