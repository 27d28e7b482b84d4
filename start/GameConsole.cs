using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The console's side of the host: runs the game one command at a time and describes the screen.
/// After each command (and at the start) frames run until the screen has not changed for 2.5
/// seconds of game time (at most 20 seconds); `wait` runs exactly the time asked for instead.
/// </summary>
public class GameConsole
{
   const int SettleFrames = 75;
   const int MaxFrames = 600;

   bool _quit;

   public GameConsole(string dataDir, bool development = false, string script = null) {
      Scene.Build(dataDir, development, script);
   }

   /// <summary>
   /// True after `quit` or once the game called Application.Quit.
   /// </summary>
   public bool ended { get { return _quit || Engine.quit; } }

   /// <summary>
   /// Runs the first frames and returns the screen.
   /// </summary>
   public string Start() {
      Settle();
      return Screen();
   }

   /// <summary>
   /// Runs one command line and returns what it printed followed by the screen.
   /// </summary>
   public string Run(string line) {
      string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if( words.Length == 0 ) {
         return string.Empty;
      }
      string said;
      try {
         said = Do(words[0].ToLowerInvariant(), words, line.Trim());
      } catch( FormatException ) {
         said = "bad number in: " + line.Trim();
      }
      if( said == null ) {
         return string.Empty;
      }
      return said + Environment.NewLine + (ended ? "(the game has ended)" + Environment.NewLine : Screen());
   }

   string Do(string command, string[] words, string line) {
      switch( command ) {
      case "quit":
         _quit = true;
         return null;
      case "look":
         return words.Length > 1 ? Look(Rest(line, 1)) : "screen:";
      case "wait":
         Engine.Run(Number(words, 1));
         return "waited " + Number(words, 1) + " s";
      case "key":
         KeyCode key;
         if( words.Length < 2 || !Enum.TryParse(words[1], true, out key) ) {
            return "no such key";
         }
         Input.PressKey(key);
         Settle();
         return "pressed " + key;
      case "tap":
      case "doubletap":
      case "hold":
      case "drag":
      case "slide":
      case "type":
         return Control(command, words, line);
      default:
         return "commands: tap PATH | doubletap PATH | hold PATH SECONDS | drag PATH DX DY | slide PATH VALUE | type PATH TEXT | key escape | wait SECONDS | look [PATH] | quit";
      }
   }

   string Control(string command, string[] words, string line) {
      if( words.Length < 2 ) {
         return command + " what?";
      }
      string path = command.EndsWith("tap") ? Rest(line, 1) : words[1];
      string error;
      GameObject go = Find(path, out error);
      if( go == null && command == "tap" && GUI.drawnButtons.Contains(Rest(line, 1)) ) {
         GUI.Press(Rest(line, 1));
         Settle();
         return "pressed " + Rest(line, 1);
      }
      if( go == null && command == "type" && GUI.drawnFields.ContainsKey(path) ) {
         GUI.Type(path, Rest(line, 2));
         Settle();
         return "typed into " + path;
      }
      if( go == null ) {
         return error;
      }
      // Only what the screen lists takes input.
      string tapped = PathOf(go);
      if( !go.activeInHierarchy || !InView(go) || !Responds(go.GetComponent<UIControl>()) ) {
         return tapped + " is not a control on screen";
      }
      bool delivered;
      switch( command ) {
      case "tap": delivered = ControlInput.Tap(go); break;
      case "doubletap": delivered = ControlInput.Tap(go) && ControlInput.Tap(go); break;
      case "hold": delivered = ControlInput.Hold(go, Number(words, 2)); break;
      case "drag": delivered = ControlInput.Drag(go, Number(words, 2), Number(words, 3)); break;
      case "slide": delivered = ControlInput.Slide(go, Number(words, 2)); break;
      default: delivered = ControlInput.Type(go, Rest(line, 2)); break;
      }
      if( !delivered ) {
         return tapped + " took no input (disabled)";
      }
      Settle();
      return command + " " + tapped;
   }

   /// <summary>
   /// Runs frames until the screen has stayed the same for SettleFrames frames, at most MaxFrames.
   /// </summary>
   public void Settle() {
      string last = Screen();
      int still = 0;
      for( int i = 0; i < MaxFrames && still < SettleFrames && !ended; i++ ) {
         Engine.Step();
         string now = Screen();
         still = now == last ? still + 1 : 0;
         last = now;
      }
   }

   /// <summary>
   /// The visible texts and controls, one a line with the object's path: "text" lines show what a
   /// label or button says, "tap" (or "drag", "slide", "type") lines the controls that respond ("off"
   /// when disabled), "gui" lines the debug
   /// buttons drawn last frame. Identical lines are counted.
   /// </summary>
   public string Screen() {
      List<string> lines = new List<string>();
      foreach( GameObject root in Engine.Roots ) {
         Describe(root.transform, lines);
      }
      foreach( string label in GUI.drawnButtons ) {
         lines.Add("gui   " + label);
      }
      foreach( KeyValuePair<string, string> field in GUI.drawnFields ) {
         lines.Add("gui   " + field.Key + " (type): " + field.Value);
      }
      StringBuilder sb = new StringBuilder();
      for( int i = 0; i < lines.Count; i++ ) {
         int n = 1;
         while( i + 1 < lines.Count && lines[i + 1] == lines[i] ) {
            n++;
            i++;
         }
         sb.Append("  ").Append(lines[i]).Append(n > 1 ? " (x" + n + ")" : "").Append(Environment.NewLine);
      }
      return sb.ToString();
   }

   void Describe(Transform t, List<string> lines) {
      GameObject go = t.gameObject;
      if( !go.activeInHierarchy ) {
         return;
      }
      if( InView(go) ) {
         string texts = string.Join(" / ", ControlInput.Texts(go)).Replace("\r", "").Replace("\n", " | ");
         if( Responds(go.GetComponent<UIControl>()) ) {
            bool off = !go.GetComponent<UIControl>().controlIsEnabled;
            lines.Add((off ? "off   " : Verb(go.GetComponent<UIControl>())) + PathOf(go) + (texts.Length > 0 ? ": " + texts : ""));
         } else if( texts.Length > 0 ) {
            lines.Add("text  " + PathOf(go) + ": " + texts);
         }
         if( go.name == "costAnchorGO" && t.childCount > 0 ) {
            // A card's cost is drawn with one digit sprite a character (CombatCard.Redraw).
            string cost = "";
            foreach( Transform digit in t ) {
               cost += digit.gameObject.name.Replace("(Clone)", "").Replace("neg", "-");
            }
            lines.Add("text  " + PathOf(go) + ": cost " + cost);
         }
         CardCatalogListItem item = go.GetComponent<CardCatalogListItem>();
         if( item != null ) {
            // A catalog item shows its card's portrait and a tick a copy (CardCatalogListItem.Configure).
            string card = "";
            foreach( Transform child in t ) {
               card = child.gameObject.name.EndsWith("(Clone)") ? child.gameObject.name.Replace("(Clone)", "") : card;
            }
            int ticks = (item.checkmark1GO.activeSelf ? 1 : 0) + (item.checkmark2GO.activeSelf ? 1 : 0) + (item.checkmark3GO.activeSelf ? 1 : 0);
            lines.Add("text  " + PathOf(go) + ": card " + card + ", ticks " + ticks);
         }
      }
      foreach( Transform child in t ) {
         Describe(child, lines);
      }
   }

   static string Verb(UIControl control) {
      return control is UIInteractivePanel ? "drag  " : control is UISlider ? "slide " : control is UITextField ? "type  " : "tap   ";
   }

   /// <summary>
   /// A control that does something when tapped: it names a method to call, has input delegates, or is a toggle or text field
   /// (borders, backgrounds and other sprites drawn as buttons are left out; so is no control at all).
   /// </summary>
   static bool Responds(UIControl control) {
      if( control == null ) {
         return false;
      }
      if( !string.IsNullOrEmpty(control.methodToInvoke) || control is UIStateToggleBtn || control is UITextField ) {
         return true;
      }
      foreach( FieldInfo f in typeof(UIControl).GetFields(BindingFlags.Instance | BindingFlags.NonPublic) ) {
         if( f.FieldType == typeof(EZInputDelegate) && f.GetValue(control) != null ) {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Within the camera's view: its position plus or minus orthographicSize (times the aspect
   /// ratio across).
   /// </summary>
   static bool InView(GameObject go) {
      Camera camera = Camera.main;
      if( camera == null ) {
         return true;
      }
      Vector3 c = camera.transform.position;
      Vector3 p = go.transform.position;
      float halfHeight = camera.orthographicSize;
      float halfWidth = halfHeight * UnityEngine.Screen.width / UnityEngine.Screen.height;
      return Math.Abs(p.x - c.x) <= halfWidth && Math.Abs(p.y - c.y) <= halfHeight;
   }

   string Look(string path) {
      string error;
      GameObject go = Find(path, out error);
      if( go == null ) {
         return error;
      }
      Transform t = go.transform;
      StringBuilder sb = new StringBuilder(PathOf(go));
      sb.Append(Environment.NewLine).Append("  position ").Append(t.position).Append("  local ").Append(t.localPosition);
      sb.Append(Environment.NewLine).Append("  scale ").Append(t.localScale).Append("  rotation ").Append(t.rotation.eulerAngles);
      sb.Append(Environment.NewLine).Append("  active ").Append(go.activeInHierarchy ? "yes" : "no").Append("  in view ").Append(InView(go) ? "yes" : "no");
      Renderer renderer = go.GetComponent<Renderer>();
      if( renderer != null ) {
         sb.Append("  colour ").Append(renderer.material.color);
      }
      foreach( string text in ControlInput.Texts(go) ) {
         sb.Append(Environment.NewLine).Append("  text: ").Append(text.Replace("\r", "").Replace("\n", " | "));
      }
      return sb.ToString();
   }

   /// <summary>
   /// The object at the path (names from the root joined by '/'), or the only one whose path ends
   /// with it; among several, the visible ones, then the active ones, are preferred.
   /// </summary>
   public GameObject Find(string path, out string error) {
      List<GameObject> all = new List<GameObject>();
      foreach( GameObject root in Engine.Roots ) {
         Collect(root.transform, all);
      }
      List<GameObject> found = all.FindAll(go => PathOf(go) == path);
      if( found.Count == 0 ) {
         found = all.FindAll(go => PathOf(go).EndsWith("/" + path));
      }
      List<GameObject> visible = found.FindAll(go => go.activeInHierarchy && InView(go));
      List<GameObject> active = found.FindAll(go => go.activeInHierarchy);
      List<GameObject> best = visible.Count > 0 ? visible : active.Count > 0 ? active : found;
      error = null;
      if( best.Count == 0 ) {
         error = "nothing at " + path;
         return null;
      }
      List<string> paths = new List<string>();
      foreach( GameObject go in best ) {
         if( !paths.Contains(PathOf(go)) ) {
            paths.Add(PathOf(go));
         }
      }
      if( paths.Count > 1 ) {
         error = path + " could be: " + string.Join(", ", paths);
         return null;
      }
      return best[0];
   }

   public GameObject Find(string path) {
      string error;
      return Find(path, out error);
   }

   static void Collect(Transform t, List<GameObject> all) {
      all.Add(t.gameObject);
      foreach( Transform child in t ) {
         Collect(child, all);
      }
   }

   public static string PathOf(GameObject go) {
      Transform t = go.transform;
      string path = go.name;
      while( t.parent != null ) {
         t = t.parent;
         path = t.gameObject.name + "/" + path;
      }
      return path;
   }

   static float Number(string[] words, int i) {
      if( words.Length <= i ) {
         throw new FormatException();
      }
      return float.Parse(words[i], CultureInfo.InvariantCulture);
   }

   static string Rest(string line, int skip) {
      string rest = line;
      for( int i = 0; i < skip; i++ ) {
         rest = rest.TrimStart();
         int space = rest.IndexOf(' ');
         rest = space < 0 ? string.Empty : rest.Substring(space + 1);
      }
      return rest.Trim();
   }
}
