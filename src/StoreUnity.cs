using UnityEngine;

/// <summary>
/// The store panel. Declared only; the behaviour comes with its own issue.
/// </summary>
public class StoreUnity : MonoBehaviour
{
   public void Show() {
   }
}
