// Stand-in for Unity's Physics.RaycastAll, Ray, RaycastHit and box colliders: a ray hits the colliders whose box holds its origin's x and y.
using System.Collections.Generic;

namespace UnityEngine
{
   public struct Ray
   {
      public Vector3 origin, direction;

      public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
   }

   public struct RaycastHit
   {
      Collider _collider;

      internal RaycastHit(Collider collider) { _collider = collider; }

      public Collider collider { get { return _collider; } }
   }

   public class Collider : Component
   {
      internal virtual bool Holds(float x, float y) { return false; }
   }

   public class BoxCollider : Collider
   {
      public Vector3 size = Vector3.one;

      internal override bool Holds(float x, float y) {
         Vector3 c = transform.position;
         Vector3 s = Vector3.Scale(size, transform.lossyScale);
         return System.Math.Abs(x - c.x) <= System.Math.Abs(s.x) / 2 && System.Math.Abs(y - c.y) <= System.Math.Abs(s.y) / 2;
      }
   }

   public static class Physics
   {
      /// <summary>Every collider of an active object whose box holds the ray's origin (x, y).</summary>
      public static RaycastHit[] RaycastAll(Ray ray) {
         List<RaycastHit> hits = new List<RaycastHit>();
         foreach( GameObject go in Engine.objects ) {
            if( go.destroyed || !go.activeInHierarchy ) continue;
            foreach( Component c in go.components ) {
               if( c is Collider && ((Collider)c).Holds(ray.origin.x, ray.origin.y) ) hits.Add(new RaycastHit((Collider)c));
            }
         }
         return hits.ToArray();
      }
   }
}
