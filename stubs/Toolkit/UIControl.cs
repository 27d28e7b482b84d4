// Stand-in for the GUI toolkit's control base: enabled flag, text, input delegates and the method invoked by name on a tap.
using System.Collections;
using System.Reflection;
using UnityEngine;

public class UIControl : SpriteRoot {
   public bool controlIsEnabled = true;
   public MonoBehaviour scriptWithMethodToInvoke;
   public string methodToInvoke = "";
   public AudioSource soundOnClick;
   public string Text { get; set; } = "";
   private EZInputDelegate inputDelegate;

   public void SetInputDelegate(EZInputDelegate d) { inputDelegate = d; }
   public void AddInputDelegate(EZInputDelegate d) { inputDelegate += d; }

   // The input delegates first; a tap then plays soundOnClick and calls methodToInvoke (no parameter, any access)
   // on scriptWithMethodToInvoke, starting it as a coroutine when it returns one.
   internal virtual void OnInput(ref POINTER_INFO ptr) {
      if (inputDelegate != null) inputDelegate(ref ptr);
      if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP) return;
      if (soundOnClick != null) soundOnClick.Play();
      if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
      MethodInfo m = scriptWithMethodToInvoke.GetType().GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
      if (m == null) { Debug.Log("UIControl " + name + ": no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name); return; }
      object result = m.Invoke(scriptWithMethodToInvoke, BindingFlags.DoNotWrapExceptions, null, null, null);
      if (result is IEnumerator) scriptWithMethodToInvoke.StartCoroutine((IEnumerator)result);
   }
}
