// Stand-in for the GUI toolkit's UIButton and UIButton3D.
using UnityEngine;

public class UIButton : UIControl {
   public enum CONTROL_STATE { NORMAL }

   public CONTROL_STATE controlState;

   public void SetControlState(CONTROL_STATE s) { controlState = s; }
}

public class UIButton3D : UIControl { }
