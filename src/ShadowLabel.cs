/*
 * Keeps a foreground and a background SpriteText showing the same string, set through text.
 */
using UnityEngine;

#pragma warning disable 162

public class ShadowLabel : MonoBehaviour {
   public SpriteText fgLabel;
   public SpriteText bgLabel;
   string _text = string.Empty;
   public string text {
      get { return _text; }
      set {
         _text = value;
         fgLabel.Text = _text;
         bgLabel.Text = _text;
      }
   }

}
