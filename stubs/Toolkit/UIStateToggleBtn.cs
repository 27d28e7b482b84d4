// Stand-in for the GUI toolkit's UIStateToggleBtn: a tap moves to the next of its named states before the delegates and method run.
using System;

public class UIStateToggleBtn : UIControl {
   public string[] states = { "Unchecked", "Checked" };
   private int state;

   public string StateName { get { return states[state]; } }

   public void SetToggleState(string stateName) {
      int i = Array.IndexOf(states, stateName);
      if (i >= 0) state = i;
   }

   internal override void OnInput(ref POINTER_INFO ptr) {
      if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) state = (state + 1) % states.Length;
      base.OnInput(ref ptr);
   }
}
