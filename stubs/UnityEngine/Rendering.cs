// Stand-in for Unity's Camera, Renderer and Material: nothing is drawn; sizes, enabled state and colours are kept.
using System;

namespace UnityEngine
{
   public class Camera : Behaviour
   {
      public float orthographicSize = 5;

      /// <summary>The first camera of an active object: the one the scene made.</summary>
      public static Camera main {
         get {
            foreach( Camera c in Engine.cameras ) {
               if( !c.destroyed && c.gameObject.activeInHierarchy ) return c;
            }
            return null;
         }
      }
   }

   public class Renderer : Component
   {
      public bool enabled = true;
      Material _material;
      [NonSerialized] bool _ownMaterial;

      /// <summary>This renderer's own material: a copy's first use makes it its own, as in Unity.</summary>
      public Material material {
         get {
            if( _material == null ) _material = new Material();
            else if( !_ownMaterial ) _material = new Material { color = _material.color, name = _material.name };
            _ownMaterial = true;
            return _material;
         }
      }
   }

   public class Material : Object
   {
      public Color color = Color.white;

      internal Material() { }
   }
}
