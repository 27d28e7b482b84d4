using UnityEngine;
using System.Collections;

/// <summary>
/// The story panel. Declared only; the behaviour comes with its own issue.
/// </summary>
public class Story : MonoBehaviour
{
   public void InitLayout() {
   }

   public IEnumerator PlayAnim() {
      yield break;
   }
}
