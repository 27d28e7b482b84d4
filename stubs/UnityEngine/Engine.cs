// Stand-in for the Unity player loop (not Unity API): the host steps frames of simulated time and calls the scripts' messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
   public static class Engine
   {
      /// <summary>Set by Application.Quit.</summary>
      public static bool quit;
      /// <summary>While true (a prefab builder runs), new objects are assets: they never wake or update.</summary>
      public static bool BuildingAsset;
      /// <summary>Where Debug.Log and Application.OpenURL print.</summary>
      public static TextWriter Log = Console.Out;
      /// <summary>Exceptions the scripts threw in engine calls (Awake, Start, Update, coroutines...); Unity logs them and goes on.</summary>
      public static readonly List<Exception> Errors = new List<Exception>();
      /// <summary>Raised each frame after Update.</summary>
      public static event Action FrameUpdate;

      internal static readonly List<GameObject> objects = new List<GameObject>();
      internal static readonly List<Camera> cameras = new List<Camera>();
      internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
      internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
      internal static readonly HashSet<Object> pendingDestroy = new HashSet<Object>(ReferenceEqualityComparer.Instance);
      internal static int frame;
      internal static double time, realtime;
      internal static float timeScale = 1;
      static bool inFrame, atEndOfFrame;

      internal static double FrameSeconds {
         get { return 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
      }

      /// <summary>The live root objects, in creation order.</summary>
      public static List<GameObject> Roots {
         get {
            List<GameObject> roots = new List<GameObject>();
            foreach( GameObject go in objects ) {
               if( !go.destroyed && go.transform.parentRaw == null ) roots.Add(go);
            }
            return roots;
         }
      }

      /// <summary>Destroys every object and starts time, input, GUI and PlayerPrefs afresh. Prefab registrations stay.</summary>
      public static void Reset() {
         foreach( GameObject go in objects ) MarkDestroyed(go);
         objects.Clear();
         cameras.Clear();
         behaviours.Clear();
         foreach( Coroutine c in coroutines ) c.done = true;
         coroutines.Clear();
         pendingDestroy.Clear();
         frame = 0;
         time = realtime = 0;
         timeScale = 1;
         quit = false;
         inFrame = atEndOfFrame = false;
         Errors.Clear();
         Input.Clear();
         GUI.Clear();
         PlayerPrefs.Drop();
      }

      /// <summary>
      /// One frame: Start, Update, FrameUpdate, coroutines, LateUpdate, OnGUI, end of frame
      /// (WaitForEndOfFrame, then Destroy); then time advances by one frame times timeScale.
      /// </summary>
      public static void Step() {
         frame++;
         inFrame = true;
         Input.BeginFrame();
         RunStarts();
         foreach( MonoBehaviour b in behaviours.ToArray() ) {
            if( b.started && Live(b) ) Call(b, "Update");
         }
         if( FrameUpdate != null ) Catch(FrameUpdate);
         foreach( Coroutine c in coroutines.ToArray() ) {
            if( !c.done && c.waitFor == null && c.endOfFrame < 0 && frame >= c.waitFrame && time >= c.waitTime - 1e-6 ) Advance(c);
         }
         foreach( MonoBehaviour b in behaviours.ToArray() ) {
            if( b.started && Live(b) ) Call(b, "LateUpdate");
         }
         GUI.BeginFrame();
         foreach( MonoBehaviour b in behaviours.ToArray() ) {
            if( b.started && Live(b) ) Call(b, "OnGUI");
         }
         GUI.EndFrame();
         atEndOfFrame = true;
         foreach( Coroutine c in coroutines.ToArray() ) {
            if( !c.done && c.endOfFrame >= 0 && c.endOfFrame <= frame ) {
               c.endOfFrame = -1;
               Advance(c);
            }
         }
         atEndOfFrame = false;
         DestroyPending();
         coroutines.RemoveAll(c => c.done);
         Input.EndFrame();
         inFrame = false;
         time += FrameSeconds * timeScale;
         realtime += FrameSeconds;
      }

      /// <summary>Steps frames for that many seconds of unscaled time (at least one frame).</summary>
      public static void Run(float seconds) {
         int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
         for( int i = 0; i < frames; i++ ) Step();
      }

      /// <summary>Steps frames until done() or maxSeconds of unscaled time have passed; returns done().</summary>
      public static bool RunUntil(Func<bool> done, float maxSeconds) {
         double end = realtime + maxSeconds - 1e-6;
         while( !done() ) {
            if( realtime >= end ) return false;
            Step();
         }
         return true;
      }

      // ---- lifecycle ----

      static bool Live(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

      /// <summary>Awake for the scripts of every object of the tree now active in the hierarchy.</summary>
      internal static void Wake(GameObject go) {
         if( go.isAsset || go.destroyed || !go.activeInHierarchy ) return;
         foreach( Component c in go.components.ToArray() ) {
            if( c is MonoBehaviour && !((MonoBehaviour)c).awoken ) Awake((MonoBehaviour)c);
         }
         foreach( Transform child in go.transform.children.ToArray() ) Wake(child.gameObject);
      }

      internal static void Awake(MonoBehaviour b) {
         b.awoken = true;
         behaviours.Add(b);
         Call(b, "Awake");
      }

      static void RunStarts() {
         bool any = true;
         while( any ) {
            any = false;
            foreach( MonoBehaviour b in behaviours.ToArray() ) {
               if( b.started || !Live(b) ) continue;
               b.started = any = true;
               MethodInfo m = Method(b.GetType(), "Start");
               if( m == null ) continue;
               object result = Invoke(b, m);
               if( result is IEnumerator ) StartCoroutine(b, (IEnumerator)result, null);
            }
         }
      }

      // ---- messages by name ----

      static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

      /// <summary>The instance method of that name taking no parameters, searching base classes too.</summary>
      static MethodInfo Method(Type type, string name) {
         MethodInfo found;
         if( methods.TryGetValue((type, name), out found) ) return found;
         for( Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType ) {
            foreach( MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) ) {
               if( m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0 ) found = m;
            }
         }
         methods[(type, name)] = found;
         return found;
      }

      /// <summary>Calls the named method if the script has it; returns whether it has.</summary>
      internal static bool Call(MonoBehaviour b, string name) {
         MethodInfo m = Method(b.GetType(), name);
         if( m == null ) return false;
         Invoke(b, m);
         return true;
      }

      internal static IEnumerator CallForRoutine(MonoBehaviour b, string name) {
         MethodInfo m = Method(b.GetType(), name);
         return m == null ? null : Invoke(b, m) as IEnumerator;
      }

      static object Invoke(MonoBehaviour b, MethodInfo m) {
         try {
            return m.Invoke(b, null);
         } catch( TargetInvocationException e ) {
            Report(e.InnerException);
            return null;
         }
      }

      static void Catch(Action a) {
         try { a(); } catch( Exception e ) { Report(e); }
      }

      static void Report(Exception e) {
         Errors.Add(e);
         Log.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
      }

      // ---- coroutines ----

      internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
         if( owner.gameObject.isAsset || !Live(owner) ) {
            Log.WriteLine("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
         }
         Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
         coroutines.Add(c);
         Advance(c);
         return c;
      }

      /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
      static void Advance(Coroutine c) {
         while( true ) {
            if( c.done ) return;
            bool more;
            try {
               more = c.routine.MoveNext();
            } catch( Exception e ) {
               Report(e);
               c.done = true;
               return;
            }
            if( c.done ) return;
            if( !more ) {
               c.done = true;
               foreach( Coroutine w in c.waiters.ToArray() ) {
                  if( !w.done && w.waitFor == c ) {
                     w.waitFor = null;
                     Advance(w);
                  }
               }
               return;
            }
            object y = c.routine.Current;
            c.waitFrame = frame + 1;
            c.waitTime = 0;
            // As in Unity, coroutines resume in the order they yielded.
            coroutines.Remove(c);
            coroutines.Add(c);
            if( y is Coroutine ) {
               Coroutine child = (Coroutine)y;
               if( child.done ) continue;
               child.waiters.Add(c);
               c.waitFor = child;
            } else if( y is WaitForSeconds ) {
               c.waitTime = time + ((WaitForSeconds)y).seconds;
            } else if( y is WaitForEndOfFrame ) {
               c.endOfFrame = inFrame && !atEndOfFrame ? frame : frame + 1;
            }
            return;
         }
      }

      /// <summary>Deactivating an object stops its scripts' coroutines, as in Unity.</summary>
      internal static void StopInactiveCoroutines() {
         foreach( Coroutine c in coroutines ) {
            if( !c.done && !Live(c.owner) ) c.done = true;
         }
      }

      // ---- destruction ----

      static void DestroyPending() {
         if( pendingDestroy.Count == 0 ) return;
         List<Object> all = new List<Object>(pendingDestroy);
         pendingDestroy.Clear();
         foreach( GameObject go in all ) {
            if( go.destroyed ) continue;
            if( go.transform.parentRaw != null ) go.transform.parentRaw.children.Remove(go.transform);
            MarkDestroyed(go);
         }
         objects.RemoveAll(go => go.destroyed);
         cameras.RemoveAll(c => c.destroyed);
         behaviours.RemoveAll(b => b.destroyed);
         foreach( Coroutine c in coroutines ) {
            if( c.owner.destroyed ) c.done = true;
         }
      }

      static void MarkDestroyed(GameObject go) {
         go.destroyed = true;
         foreach( Component c in go.components ) c.destroyed = true;
         foreach( Transform child in go.transform.children ) MarkDestroyed(child.gameObject);
      }
   }
}
