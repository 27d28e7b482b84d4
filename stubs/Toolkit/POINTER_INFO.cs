// Stand-in for the GUI toolkit's pointer record and input delegate type.
using UnityEngine;

public struct POINTER_INFO {
   public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, RELEASE_OFF, DRAG }

   public INPUT_EVENT evt;
   public UIControl targetObj;
   public Vector3 devicePos;     // where the pointer is now (world units)
   public Vector3 origPos;       // where it went down
   public Ray ray;               // hits nothing (no colliders)
   public float activeTime;      // unscaled time the pointer was last active
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
