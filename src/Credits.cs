using UnityEngine;

/// <summary>
/// The ending and credits panel. Declared only; the behaviour comes with its own issue.
/// </summary>
public class Credits : MonoBehaviour
{
   public bool isVictory { get; set; }

   public void Reset() {
   }

   public void InitLayout() {
   }

   public void PlayEnding() {
   }

   public void PlayOnlyCredits() {
   }
}
