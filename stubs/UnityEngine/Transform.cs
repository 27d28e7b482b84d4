// Stand-in for Unity's Transform: the parent/child hierarchy, local and world position, rotation and scale kept consistent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
   public class Transform : Component, IEnumerable
   {
      internal Transform parentRaw;
      internal readonly List<Transform> children = new List<Transform>();
      internal Vector3 localPositionRaw;
      internal Quaternion localRotationRaw = Quaternion.identity;
      internal Vector3 localScaleRaw = Vector3.one;

      protected Transform() { }

      public Transform parent { get { return parentRaw; } set { SetParent(value, true); } }

      public void SetParent(Transform parent) { SetParent(parent, true); }

      /// <summary>Keeps the world position, rotation and scale unless worldPositionStays is false.</summary>
      public void SetParent(Transform parent, bool worldPositionStays) {
         if( parent == parentRaw ) return;
         Vector3 pos = position, scale = lossyScale;
         Quaternion rot = rotation;
         bool wasActive = gameObject.activeInHierarchy;
         if( parentRaw != null ) parentRaw.children.Remove(this);
         parentRaw = parent;
         if( parent != null ) parent.children.Add(this);
         if( worldPositionStays ) {
            position = pos;
            rotation = rot;
            Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
            localScaleRaw = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
         }
         bool isActive = gameObject.activeInHierarchy;
         if( isActive && !wasActive ) Engine.Wake(gameObject);
         if( wasActive && !isActive ) Engine.StopInactiveCoroutines();
      }

      public Vector3 localPosition { get { return localPositionRaw; } set { localPositionRaw = value; } }
      /// <summary>
      /// Only a setter here, unlike Unity, where localRotation can also be read.
      /// </summary>
      public Quaternion localRotation { set { localRotationRaw = value; } }
      public Vector3 localScale { get { return localScaleRaw; } set { localScaleRaw = value; } }

      public Vector3 position {
         get { return parentRaw == null ? localPositionRaw : parentRaw.TransformPoint(localPositionRaw); }
         set { localPositionRaw = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
      }

      public Quaternion rotation {
         get { return parentRaw == null ? localRotationRaw : parentRaw.rotation * localRotationRaw; }
         set { localRotationRaw = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
      }

      public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

      internal Vector3 lossyScale {
         get { return parentRaw == null ? localScaleRaw : Vector3.Scale(parentRaw.lossyScale, localScaleRaw); }
      }

      internal Vector3 TransformPoint(Vector3 p) {
         Vector3 inParent = localPositionRaw + localRotationRaw * Vector3.Scale(localScaleRaw, p);
         return parentRaw == null ? inParent : parentRaw.TransformPoint(inParent);
      }

      internal Vector3 InverseTransformPoint(Vector3 p) {
         Vector3 inParent = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
         Vector3 v = Quaternion.Inverse(localRotationRaw) * (inParent - localPositionRaw);
         return new Vector3(Div(v.x, localScaleRaw.x), Div(v.y, localScaleRaw.y), Div(v.z, localScaleRaw.z));
      }

      static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

      /// <summary>Moves along the object's own axes.</summary>
      public void Translate(Vector3 translation) { position = position + rotation * translation; }

      public void Rotate(Vector3 eulerAngles) { localRotationRaw = localRotationRaw * Quaternion.Euler(eulerAngles); }

      public int childCount { get { return children.Count; } }

      /// <summary>
      /// An index out of range throws ArgumentOutOfRangeException from the list here, unlike Unity,
      /// which throws a UnityException for a child out of bounds.
      /// </summary>
      public Transform GetChild(int index) { return children[index]; }

      /// <summary>A child by name, or a path of names separated by '/'.</summary>
      public Transform Find(string name) {
         Transform t = this;
         foreach( string part in name.Split('/') ) {
            Transform next = null;
            foreach( Transform child in t.children ) {
               if( child.name == part ) { next = child; break; }
            }
            if( next == null ) return null;
            t = next;
         }
         return t;
      }

      public Transform FindChild(string name) { return Find(name); }

      public IEnumerator GetEnumerator() {
         for( int i = 0; i < children.Count; i++ ) yield return children[i];
      }
   }
}
