// Stand-in for DOTween's tweens (DG.Tweening): Tween, Tweener, Sequence and the enums the game names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
   public enum Ease { Linear, OutQuad }
   public enum LoopType { Yoyo = 1 }
   public enum LogBehaviour { ErrorsOnly }

   public abstract class Tween {
      internal float duration;
      internal Ease ease = Ease.OutQuad;
      internal bool relative;
      internal int loops = 1;
      internal LoopType loopType;
      internal float elapsed;
      internal bool started;
      internal bool complete;

      /// <summary>
      /// Only completion ends playing here, whereas in DOTween IsPlaying also returns false for a
      /// paused tween, and for a killed one (with a warning).
      /// </summary>
      public bool IsPlaying() { return !complete; }

      // Time since the tween's start across its loops; -1 loops plays forever.
      internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

      internal void Advance(float dt) {
         elapsed += dt;
         if (elapsed >= FullDuration) { elapsed = FullDuration; complete = true; }
         Goto(elapsed);
      }

      // Sets the target to where the tween is at `time`; start values are taken the first time.
      internal void Goto(float time) {
         if (!started) { started = true; Startup(); }
         int loop = duration > 0 ? (int)(time / duration) : 0;
         float pos = time - loop * duration;
         if (loops > 0 && loop >= loops) { loop = loops - 1; pos = duration; }
         float p = duration > 0 ? pos / duration : 1f;
         if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
         Apply(p);
      }

      internal abstract void Startup();
      internal abstract void Apply(float p);
      internal virtual bool TargetGone() { return false; }
   }

   // Tweens a Vector3 read by a getter and written by a setter.
   public class Tweener : Tween {
      internal UnityEngine.Object target;
      internal Func<Vector3> getter;
      internal Action<Vector3> setter;
      internal Vector3 startValue, endValue;
      internal bool snapping;

      internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) {
         this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
         DOTween.Add(this);
      }

      internal override void Startup() {
         startValue = getter();
         if (relative) endValue = startValue + endValue;
      }

      internal override void Apply(float p) {
         float e = ease == Ease.Linear ? p : p * (2f - p);
         Vector3 v = startValue + (endValue - startValue) * e;
         if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
         setter(v);
      }

      internal override bool TargetGone() { return (object)target != null && target == null; }
   }

   // Tweens placed on one timeline; a tween put in a sequence is played only by it.
   public class Sequence : Tween {
      private List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
      private float lastAt;

      internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

      public Sequence Append(Tween t) { return Insert(duration, t); }
      public Sequence Join(Tween t) { return Insert(lastAt, t); }

      public Sequence Insert(float atPosition, Tween t) {
         DOTween.Remove(t);
         items.Add(new KeyValuePair<float, Tween>(atPosition, t));
         lastAt = atPosition;
         duration = Mathf.Max(duration, atPosition + t.FullDuration);
         return this;
      }

      public float Duration() { return duration; }

      internal override void Startup() { }

      internal override void Apply(float p) {
         float time = p * duration;
         foreach (KeyValuePair<float, Tween> item in items)
            if (item.Value.started || time >= item.Key)
               item.Value.Goto(Mathf.Clamp(time - item.Key, 0f, item.Value.FullDuration));
      }
   }
}
