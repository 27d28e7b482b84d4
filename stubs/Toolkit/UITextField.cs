// Stand-in for the GUI toolkit's UITextField: text reads Text.
public class UITextField : UIControl {
   public string text { get { return Text; } }
}
