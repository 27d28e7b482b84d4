// Stand-in for Unity's UnityEngine.Object: null-equality of destroyed objects, names, Instantiate (a live deep copy) and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
   public class Object
   {
      internal bool destroyed;
      string _name = string.Empty;

      public virtual string name { get { return _name; } set { _name = value; } }

      public static bool operator ==(Object x, Object y) {
         bool xNull = (object)x == null, yNull = (object)y == null;
         if( xNull && yNull ) return true;
         if( yNull ) return x.destroyed;
         if( xNull ) return y.destroyed;
         return ReferenceEquals(x, y);
      }

      public static bool operator !=(Object x, Object y) { return !(x == y); }

      public override bool Equals(object other) {
         if( other != null && !(other is Object) ) return false;
         return this == (Object)other;
      }

      public override int GetHashCode() { return base.GetHashCode(); }

      public override string ToString() { return name + " (" + GetType().FullName + ")"; }

      public static Object Instantiate(Object original) {
         if( original == null ) throw new ArgumentException("The Object you want to instantiate is null.");
         // Casts to GameObject, so any other Object, a component included, throws
         // InvalidCastException here, unlike Unity, which copies any Object and, for a component,
         // its whole GameObject.
         return CloneTree((GameObject)original);
      }

      public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
         Object copy = Instantiate(original);
         Transform t = ((GameObject)copy).transform;
         t.position = position;
         t.rotation = rotation;
         return copy;
      }

      /// <summary>Destroyed at the end of the current frame.</summary>
      public static void Destroy(Object obj) {
         if( (object)obj != null && !obj.destroyed ) Engine.pendingDestroy.Add(obj);
      }

      // ---- the copy: every object of the tree first, then the fields, then Awake ----

      static GameObject CloneTree(GameObject original) {
         Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
         GameObject root = CloneObjects(original, null, map);
         root.name = original.name + "(Clone)";
         root.transform.localPosition = original.transform.position;
         root.transform.localRotation = original.transform.rotation;
         foreach( KeyValuePair<Object, Object> pair in map ) {
            if( pair.Key is Component && !(pair.Key is Transform) ) CopyFields((Component)pair.Key, (Component)pair.Value, map);
         }
         Engine.Wake(root);
         return root;
      }

      static GameObject CloneObjects(GameObject original, Transform parent, Dictionary<Object, Object> map) {
         GameObject go = new GameObject(original.name);
         go.activeSelf0 = original.activeSelf;
         map[original] = go;
         map[original.transform] = go.transform;
         Transform from = original.transform, to = go.transform;
         to.localPositionRaw = from.localPositionRaw;
         to.localRotationRaw = from.localRotationRaw;
         to.localScaleRaw = from.localScaleRaw;
         if( parent != null ) {
            to.parentRaw = parent;
            parent.children.Add(to);
         }
         foreach( Component c in original.components ) {
            if( c is Transform ) continue;
            Component made = go.AddComponentRaw(c.GetType());
            map[c] = made;
         }
         foreach( Transform child in from.children ) CloneObjects(child.gameObject, to, map);
         return go;
      }

      static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();

      /// <summary>
      /// The fields a copy takes, as Unity serializes them: of the game's classes the public
      /// ones; of the stand-ins' own classes every field (their state stands for the
      /// serialized one); never delegates or [NonSerialized] fields.
      /// </summary>
      static List<FieldInfo> CopiedFields(Type type) {
         List<FieldInfo> fields;
         if( copiedFields.TryGetValue(type, out fields) ) return fields;
         fields = new List<FieldInfo>();
         for( Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType ) {
            bool ours = t.Assembly == typeof(Object).Assembly;
            foreach( FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) ) {
               if( f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) ) continue;
               // Only public, writable fields of the game's classes are copied, and private fields
               // marked [SerializeField] keep their defaults, unlike Unity, which copies them.
               if( ours || (f.IsPublic && !f.IsInitOnly) ) fields.Add(f);
            }
         }
         copiedFields[type] = fields;
         return fields;
      }

      static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
         foreach( FieldInfo f in CopiedFields(from.GetType()) ) f.SetValue(to, CopyValue(f.GetValue(from), map));
      }

      /// <summary>
      /// References to objects of the copied tree point at their copies; arrays, lists and
      /// dictionaries are copied; other objects are shared.
      /// </summary>
      static object CopyValue(object value, Dictionary<Object, Object> map) {
         if( value == null || value is string || value.GetType().IsValueType ) return value;
         if( value is Object ) {
            Object mapped;
            return map.TryGetValue((Object)value, out mapped) ? mapped : value;
         }
         Type type = value.GetType();
         if( value is Array ) {
            Array from = (Array)value;
            Array to = Array.CreateInstance(type.GetElementType(), from.Length);
            for( int i = 0; i < from.Length; i++ ) to.SetValue(CopyValue(from.GetValue(i), map), i);
            return to;
         }
         if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ) {
            IList to = (IList)Activator.CreateInstance(type);
            foreach( object item in (IList)value ) to.Add(CopyValue(item, map));
            return to;
         }
         // Dictionaries are copied here, though Unity does not serialize them, so in Unity a
         // clone's dictionary field keeps what its own initializer gave.
         if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) ) {
            IDictionary to = (IDictionary)Activator.CreateInstance(type);
            foreach( DictionaryEntry e in (IDictionary)value ) to[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
            return to;
         }
         // Any other object is shared with the original, an instance of a [Serializable] class
         // included, unlike Unity, which gives the clone its own copy.
         return value;
      }
   }
}
