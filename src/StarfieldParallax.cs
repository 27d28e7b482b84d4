using UnityEngine;

/// <summary>
/// The star layers behind the panels. They follow the star map's position, each child layer
/// moving at half the rate of the one before it, so the farther layers move less.
/// </summary>
public class StarfieldParallax : MonoBehaviour
{
   public float parallax = 0.5f;

   /// <summary>
   /// The deck editor's glass pane in world units, where the stars show through.
   /// </summary>
   public Rect spaceWindowRect { get; set; }

   public void SetPosition(Vector2 position) {
      float rate = parallax;
      for( int i = 0; i < transform.childCount; i++ ) {
         Transform layer = transform.GetChild(i);
         layer.localPosition = new Vector3(position.x * rate, position.y * rate, layer.localPosition.z);
         rate *= parallax;
      }
   }
}
