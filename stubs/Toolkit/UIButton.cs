// Stand-in for the GUI toolkit's UIButton and UIButton3D.
public class UIButton : UIControl {
   public enum CONTROL_STATE { NORMAL }

   public void SetControlState(CONTROL_STATE s) { }
}

public class UIButton3D : UIControl { }
