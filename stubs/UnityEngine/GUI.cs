// Stand-in for Unity's immediate-mode GUI (GUILayout in OnGUI): draws nothing, lists the buttons and text fields drawn each frame, and presses a button or types into a field for the host.
using System.Collections.Generic;

namespace UnityEngine
{
   public static class GUI
   {
      static readonly List<string> pressed = new List<string>();
      static List<string> drawing = new List<string>();
      static readonly Dictionary<string, string> typing = new Dictionary<string, string>();
      static Dictionary<string, string> fieldsDrawing = new Dictionary<string, string>();
      static string label = string.Empty;

      /// <summary>Stand-in only: the labels of the buttons drawn in the last frame.</summary>
      public static List<string> drawnButtons = new List<string>();

      /// <summary>Stand-in only: the text fields drawn in the last frame, each named by the label drawn before it, with its text.</summary>
      public static Dictionary<string, string> drawnFields = new Dictionary<string, string>();

      /// <summary>Stand-in only: the next OnGUI's button with this label returns true, once.</summary>
      public static void Press(string label) { pressed.Add(label); }

      /// <summary>Stand-in only: the next OnGUI's text field of this name returns text, once.</summary>
      public static void Type(string field, string text) { typing[field] = text; }

      internal static bool Button(string label) {
         drawing.Add(label);
         return pressed.Remove(label);
      }

      internal static void Label(string text) { label = text.TrimEnd(':'); }

      internal static string TextField(string text) {
         string typed;
         if( typing.TryGetValue(label, out typed) ) {
            typing.Remove(label);
            text = typed;
         }
         fieldsDrawing[label] = text;
         return text;
      }

      internal static void BeginFrame() {
         drawing = new List<string>();
         fieldsDrawing = new Dictionary<string, string>();
         label = string.Empty;
      }

      internal static void EndFrame() {
         drawnButtons = drawing;
         drawnFields = fieldsDrawing;
         pressed.Clear();
         typing.Clear();
      }

      internal static void Clear() {
         pressed.Clear();
         drawing = new List<string>();
         drawnButtons = new List<string>();
         typing.Clear();
         fieldsDrawing = new Dictionary<string, string>();
         drawnFields = new Dictionary<string, string>();
      }
   }

   public sealed class GUILayoutOption { }

   public static class GUILayout
   {
      public static bool Button(string text) { return GUI.Button(text); }
      public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
      public static void BeginArea(Rect screenRect) { }
      public static void EndArea() { }
      public static void BeginHorizontal() { }
      public static void EndHorizontal() { }
      public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
      public static void EndScrollView() { }
      public static void Box(string text) { }
      public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(text); }
      public static string TextField(string text) { return GUI.TextField(text); }
   }
}
