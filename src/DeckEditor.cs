using UnityEngine;

/// <summary>
/// The deck editor panel. Declared only; the behaviour comes with its own issue.
/// </summary>
public class DeckEditor : MonoBehaviour
{
   public enum State
   {
      Default,
      CardDetail
   }

   public State state { get; set; }

   public void Show() {
   }

   public void CombatCardDeckEditorTapEventHandler(CombatCard combatCard) {
   }
}
