// Stand-in for Unity's immediate-mode GUI (GUILayout in OnGUI): draws nothing, lists the buttons drawn each frame, and presses a button for the host.
using System.Collections.Generic;

namespace UnityEngine
{
   public static class GUI
   {
      static readonly List<string> pressed = new List<string>();
      static List<string> drawing = new List<string>();

      /// <summary>Stand-in only: the labels of the buttons drawn in the last frame.</summary>
      public static List<string> drawnButtons = new List<string>();

      /// <summary>Stand-in only: the next OnGUI's button with this label returns true, once.</summary>
      public static void Press(string label) { pressed.Add(label); }

      internal static bool Button(string label) {
         drawing.Add(label);
         return pressed.Remove(label);
      }

      internal static void BeginFrame() { drawing = new List<string>(); }

      internal static void EndFrame() {
         drawnButtons = drawing;
         pressed.Clear();
      }

      internal static void Clear() {
         pressed.Clear();
         drawing = new List<string>();
         drawnButtons = new List<string>();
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
      public static void Label(string text, params GUILayoutOption[] options) { }
      public static string TextField(string text) { return text; }
   }
}
