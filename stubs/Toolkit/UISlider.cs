// Stand-in for the GUI toolkit's UISlider: a value from 0 to 1.
using UnityEngine;

public class UISlider : UIControl {
   private float value;

   public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}
