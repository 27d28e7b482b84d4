// Stand-in for Unity's GameObject: components, active state, Find, and BroadcastMessage by method name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
   public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

   public sealed class GameObject : Object
   {
      internal readonly List<Component> components = new List<Component>();
      internal bool activeSelf0 = true;
      /// <summary>Made while a prefab was being built: never wakes or updates.</summary>
      internal readonly bool isAsset;
      readonly Transform _transform;

      public GameObject(string name) {
         this.name = name;
         isAsset = Engine.BuildingAsset;
         _transform = (Transform)AddComponentRaw(typeof(Transform));
         if( !isAsset ) Engine.objects.Add(this);
      }

      public GameObject gameObject { get { return this; } }
      public Transform transform { get { return _transform; } }

      public bool activeSelf { get { return activeSelf0; } }

      public bool activeInHierarchy {
         get { return activeSelf0 && (_transform.parentRaw == null || _transform.parentRaw.gameObject.activeInHierarchy); }
      }

      /// <summary>
      /// Unlike Unity, which sends OnEnable when an object is activated and OnDisable when it is
      /// deactivated, this stub sends neither: activating only sends Awake through Engine.Wake, and
      /// deactivating only stops coroutines.
      /// </summary>
      public void SetActive(bool value) {
         if( activeSelf0 == value ) return;
         activeSelf0 = value;
         if( value ) Engine.Wake(this);
         else Engine.StopInactiveCoroutines();
      }

      internal Component AddComponentRaw(Type type) {
         Component c = (Component)Activator.CreateInstance(type, true);
         c.gameObject0 = this;
         components.Add(c);
         if( c is Camera && !isAsset ) Engine.cameras.Add((Camera)c);
         return c;
      }

      public Component AddComponent(Type type) {
         Component c = AddComponentRaw(type);
         // The new script gets Awake at once but, unlike Unity, no OnEnable.
         if( c is MonoBehaviour && !isAsset && activeInHierarchy ) Engine.Awake((MonoBehaviour)c);
         return c;
      }

      public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

      public Component GetComponent(Type type) {
         foreach( Component c in components ) {
            if( type.IsInstanceOfType(c) ) return c;
         }
         return null;
      }

      public T GetComponent<T>() {
         foreach( Component c in components ) {
            if( c is T ) return (T)(object)c;
         }
         return default(T);
      }

      public T[] GetComponents<T>() {
         List<T> found = new List<T>();
         foreach( Component c in components ) {
            if( c is T ) found.Add((T)(object)c);
         }
         return found.ToArray();
      }

      /// <summary>Depth first through this object and its children, active objects only.</summary>
      public T GetComponentInChildren<T>() {
         if( !activeInHierarchy ) return default(T);
         T own = GetComponent<T>();
         if( own != null ) return own;
         foreach( Transform child in _transform.children ) {
            T found = child.gameObject.GetComponentInChildren<T>();
            if( found != null ) return found;
         }
         return default(T);
      }

      /// <summary>The first live active object with that name.</summary>
      public static GameObject Find(string name) {
         foreach( GameObject go in Engine.objects ) {
            if( !go.destroyed && go.name == name && go.activeInHierarchy ) return go;
         }
         return null;
      }

      public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, SendMessageOptions.RequireReceiver); }

      /// <summary>Calls the method on every script of this object and its active children.</summary>
      public void BroadcastMessage(string methodName, SendMessageOptions options) {
         if( !Broadcast(methodName) && options == SendMessageOptions.RequireReceiver ) Engine.Log.WriteLine("Error: BroadcastMessage " + methodName + " has no receiver!");
      }

      bool Broadcast(string methodName) {
         if( !activeInHierarchy ) return false;
         bool received = Send(methodName);
         for( int i = 0; i < _transform.children.Count; i++ ) {
            received |= _transform.children[i].gameObject.Broadcast(methodName);
         }
         return received;
      }

      bool Send(string methodName) {
         if( !activeInHierarchy ) return false;
         bool received = false;
         foreach( Component c in components.ToArray() ) {
            if( c is MonoBehaviour ) received |= Engine.Call((MonoBehaviour)c, methodName);
         }
         return received;
      }
   }
}
