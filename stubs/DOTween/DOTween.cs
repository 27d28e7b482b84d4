// Stand-in for DOTween (DG.Tweening): DOTween's statics, the Transform shortcuts and the tween settings the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
   public static class DOTween {
      private static List<Tween> active = new List<Tween>();
      private static bool hooked;

      /// <summary>
      /// Empty in this stub, so the recycling, safe-mode and log settings passed in are ignored,
      /// whereas DOTween's Init applies them.
      /// </summary>
      public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

      public static Sequence Sequence() { return new Sequence(); }

      public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) {
         return new Tweener(null, getter, setter, endValue, duration);
      }

      // Tweens advance by Time.deltaTime once a frame; finished ones and those whose target was destroyed are dropped.
      internal static void Add(Tween t) {
         if (!hooked) { Engine.FrameUpdate += Update; hooked = true; }
         active.Add(t);
      }

      internal static void Remove(Tween t) { active.Remove(t); }

      private static void Update() {
         foreach (Tween t in active.ToArray()) {
            if (t.TargetGone()) t.complete = true;
            else t.Advance(Time.deltaTime);
            if (t.complete) active.Remove(t);
         }
      }
   }

   public static class ShortcutExtensions {
      public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) {
         return new Tweener(t, () => t.position, v => t.position = v, endValue, duration);
      }

      public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) {
         Tweener tw = new Tweener(t, () => new Vector3(t.position.x, 0, 0), v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(endValue, 0, 0), duration);
         tw.snapping = snapping;
         return tw;
      }

      public static Tweener DOMoveY(this Transform t, float endValue, float duration) {
         return new Tweener(t, () => new Vector3(0, t.position.y, 0), v => t.position = new Vector3(t.position.x, v.y, t.position.z), new Vector3(0, endValue, 0), duration);
      }

      public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) {
         return new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
      }

      public static Tweener DOScaleY(this Transform t, float endValue, float duration) {
         return new Tweener(t, () => new Vector3(0, t.localScale.y, 0), v => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z), new Vector3(0, endValue, 0), duration);
      }
   }

   public static class TweenSettingsExtensions {
      public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
      public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
      public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
   }
}
