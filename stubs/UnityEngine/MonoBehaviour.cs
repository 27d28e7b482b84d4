// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines), and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
   public class Component : Object
   {
      internal GameObject gameObject0;

      public GameObject gameObject { get { return gameObject0; } }
      public Transform transform { get { return gameObject0.transform; } }
      public override string name { get { return gameObject0.name; } set { gameObject0.name = value; } }

      public T GetComponent<T>() { return gameObject0.GetComponent<T>(); }
      public T GetComponentInChildren<T>() { return gameObject0.GetComponentInChildren<T>(); }
      public void BroadcastMessage(string methodName) { gameObject0.BroadcastMessage(methodName); }
   }

   public class Behaviour : Component
   {
   }

   public class MonoBehaviour : Behaviour
   {
      internal bool awoken, started;

      public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

      /// <summary>Runs the named IEnumerator method; only such coroutines stop by name.</summary>
      public Coroutine StartCoroutine(string methodName) {
         IEnumerator routine = Engine.CallForRoutine(this, methodName);
         if( routine == null ) {
            Engine.Log.WriteLine("Error: Coroutine '" + methodName + "' couldn't be started!");
            return null;
         }
         return Engine.StartCoroutine(this, routine, methodName);
      }

      public void StopCoroutine(string methodName) {
         foreach( Coroutine c in Engine.coroutines.ToArray() ) {
            if( c.owner == this && c.methodName == methodName ) c.done = true;
         }
      }

      public void StopAllCoroutines() {
         foreach( Coroutine c in Engine.coroutines.ToArray() ) {
            if( c.owner == this ) c.done = true;
         }
      }
   }

   public class YieldInstruction { }

   public sealed class WaitForSeconds : YieldInstruction
   {
      internal readonly float seconds;

      public WaitForSeconds(float seconds) { this.seconds = seconds; }
   }

   public sealed class WaitForEndOfFrame : YieldInstruction { }

   /// <summary>A running coroutine; yielding it waits until it ends.</summary>
   public sealed class Coroutine : YieldInstruction
   {
      internal MonoBehaviour owner;
      internal IEnumerator routine;
      internal string methodName;
      internal bool done;
      internal int waitFrame;              // resumes no earlier than this frame
      internal double waitTime;            // nor before this Time.time
      internal int endOfFrame = -1;        // waits for the end of this frame
      internal Coroutine waitFor;          // waits until this one ends
      internal readonly List<Coroutine> waiters = new List<Coroutine>();

      internal Coroutine() { }
   }
}
