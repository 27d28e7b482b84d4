// Stand-in for the GUI toolkit's input path (not toolkit API): the console program and the tests drive controls only through
// these calls. Each finds the control on the GameObject, sends it pointer events and steps engine frames (unscaled, so it
// works while Time.timeScale is 0). A control takes input only while controlIsEnabled and active in the hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ControlInput {
   // PRESS, a frame, then TAP (the release on the control, which calls methodToInvoke), a frame. False if not delivered.
   public static bool Tap(GameObject go) {
      UIControl c = go.GetComponent<UIControl>();
      Vector3 at = At(c);
      if (!Send(c, POINTER_INFO.INPUT_EVENT.PRESS, at, Vector3.zero)) return false;
      Engine.Step();
      Send(c, POINTER_INFO.INPUT_EVENT.TAP, at, Vector3.zero);
      Engine.Step();
      return true;
   }

   // PRESS, then NO_CHANGE each frame for `seconds` (activeTime rising), then RELEASE (no TAP).
   public static bool Hold(GameObject go, float seconds) {
      UIControl c = go.GetComponent<UIControl>();
      Vector3 at = At(c);
      if (!Send(c, POINTER_INFO.INPUT_EVENT.PRESS, at, Vector3.zero)) return false;
      float end = Time.realtimeSinceStartup + seconds;
      do {
         Engine.Step();
         Send(c, POINTER_INFO.INPUT_EVENT.NO_CHANGE, at, Vector3.zero);
      } while (Time.realtimeSinceStartup < end - 1e-4f);
      Send(c, POINTER_INFO.INPUT_EVENT.RELEASE, at, Vector3.zero);
      Engine.Step();
      return true;
   }

   // PRESS, DRAG over 5 frames moving the pointer by (dx, dy) in world units, RELEASE. A UIInteractivePanel moves with
   // the pointer (within its drag boundary) before its delegates hear the DRAG.
   public static bool Drag(GameObject go, float dx, float dy) {
      UIControl c = go.GetComponent<UIControl>();
      Vector3 at = At(c);
      if (!Send(c, POINTER_INFO.INPUT_EVENT.PRESS, at, Vector3.zero)) return false;
      Vector3 step = new Vector3(dx, dy, 0) / 5f;
      for (int i = 1; i <= 5; i++) {
         Engine.Step();
         if (c is UIInteractivePanel && Ready(c)) ((UIInteractivePanel)c).DragBy(step);
         Send(c, POINTER_INFO.INPUT_EVENT.DRAG, at, step * i);
      }
      Send(c, POINTER_INFO.INPUT_EVENT.RELEASE, at, step * 5);
      Engine.Step();
      return true;
   }

   // PRESS, the slider's Value set, DRAG, RELEASE.
   public static bool Slide(GameObject go, float value) {
      UISlider s = go.GetComponent<UISlider>();
      Vector3 at = At(s);
      if (!Send(s, POINTER_INFO.INPUT_EVENT.PRESS, at, Vector3.zero)) return false;
      Engine.Step();
      s.Value = value;
      Send(s, POINTER_INFO.INPUT_EVENT.DRAG, at, Vector3.zero);
      Engine.Step();
      Send(s, POINTER_INFO.INPUT_EVENT.RELEASE, at, Vector3.zero);
      Engine.Step();
      return true;
   }

   // Sets the text field's text.
   public static bool Type(GameObject go, string text) {
      UITextField f = go.GetComponent<UITextField>();
      if (!Ready(f)) return false;
      f.Text = text;
      Engine.Step();
      return true;
   }

   // The texts shown by the SpriteText and the control on this object.
   public static List<string> Texts(GameObject go) {
      List<string> texts = new List<string>();
      SpriteText t = go.GetComponent<SpriteText>();
      if (t != null && !string.IsNullOrEmpty(t.Text)) texts.Add(t.Text);
      UIControl c = go.GetComponent<UIControl>();
      if (c != null && !string.IsNullOrEmpty(c.Text)) texts.Add(c.Text);
      return texts;
   }

   private static Vector3 At(UIControl c) { return c != null ? c.transform.position : Vector3.zero; }

   private static bool Ready(UIControl c) { return c != null && c.controlIsEnabled && c.gameObject.activeInHierarchy; }

   // The pointer went down at the control's position `from` and is `moved` away from there.
   private static bool Send(UIControl c, POINTER_INFO.INPUT_EVENT evt, Vector3 from, Vector3 moved) {
      if (!Ready(c)) return false;
      POINTER_INFO ptr = new POINTER_INFO();
      ptr.evt = evt;
      ptr.targetObj = c;
      ptr.origPos = from;
      ptr.devicePos = from + moved;
      ptr.ray = new Ray(ptr.devicePos, Vector3.forward);
      ptr.activeTime = Time.realtimeSinceStartup;
      // As in the engine's script calls, an exception is logged into Engine.Errors and play goes on.
      try { c.OnInput(ref ptr); }
      catch (Exception e) { Engine.Errors.Add(e); Engine.Log.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
      return true;
   }
}
