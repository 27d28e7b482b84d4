// Stand-in for Unity's Application, Time, Debug, Screen and Input (keys pressed by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
   public static class Application
   {
      static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");

      public static int targetFrameRate { get; set; } = -1;

      /// <summary>This program's identifier, after the studio.example address the game writes to.</summary>
      public static string bundleIdentifier { get { return "example.studio.cardbattle"; } }

      /// <summary>Settable by the host (stand-in only); the folder is made when asked for.</summary>
      public static string persistentDataPath {
         get {
            Directory.CreateDirectory(_persistentDataPath);
            return _persistentDataPath;
         }
         set { _persistentDataPath = value; }
      }

      public static void Quit() { Engine.quit = true; }

      public static void OpenURL(string url) { Engine.Log.WriteLine("OpenURL: " + url); }
   }

   public static class Time
   {
      public static float time { get { return (float)Engine.time; } }
      public static float deltaTime { get { return (float)(Engine.FrameSeconds * Engine.timeScale); } }
      public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }

      public static float timeScale {
         get { return Engine.timeScale; }
         set { Engine.timeScale = value; }
      }
   }

   public static class Debug
   {
      /// <summary>Settable by the host (stand-in only): false unless started as a development build.</summary>
      public static bool isDebugBuild { get; set; }

      public static void Log(object message) { Engine.Log.WriteLine(Text(message)); }
      public static void LogWarning(object message) { Engine.Log.WriteLine("Warning: " + Text(message)); }
      public static void LogError(object message) { Engine.Log.WriteLine("Error: " + Text(message)); }
      public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
      public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

      static string Text(object message) { return message == null ? "Null" : message.ToString(); }
   }

   public static class Screen
   {
      public static int width { get { return 960; } }
      public static int height { get { return 640; } }
   }

   public enum KeyCode { Escape = 27 }

   public static class Input
   {
      static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

      /// <summary>Stand-in only: GetKeyDown(key) is true during the next frame.</summary>
      public static void PressKey(KeyCode key) { pressed.Add(key); }

      public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

      internal static void BeginFrame() {
         down.UnionWith(pressed);
         pressed.Clear();
      }

      internal static void EndFrame() { down.Clear(); }

      internal static void Clear() {
         pressed.Clear();
         down.Clear();
      }
   }
}
