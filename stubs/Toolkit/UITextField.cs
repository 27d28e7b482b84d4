// Stand-in for the GUI toolkit's UITextField: Text and text are the same value.
public class UITextField : UIControl {
   public string text { get { return Text; } set { Text = value; } }
}
