// Stand-in for Unity's PlayerPrefs: typed keys kept in playerprefs.txt under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
   public static class PlayerPrefs
   {
      // key -> type letter (i, f, s) + ':' + value
      static Dictionary<string, string> prefs;
      static string loadedFrom;

      static string File0 { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

      /// <summary>Read lazily, again after Engine.Reset or a change of persistentDataPath.</summary>
      static Dictionary<string, string> Prefs {
         get {
            string file = File0;
            if( prefs == null || loadedFrom != file ) {
               prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
               loadedFrom = file;
            }
            return prefs;
         }
      }

      internal static void Drop() { prefs = null; }

      static string Get(string key, char type) {
         string value;
         return Prefs.TryGetValue(key, out value) && value[0] == type ? value.Substring(2) : null;
      }

      /// <summary>Written through, so nothing is lost when the program ends.</summary>
      static void Set(string key, char type, string value) {
         // Each change writes the whole file at once, and DeleteKey does the same, unlike Unity,
         // which keeps changes in memory until Save or a normal quit.
         Prefs[key] = type + ":" + value;
         Save();
      }

      public static int GetInt(string key) { return GetInt(key, 0); }
      public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
      public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
      public static string GetString(string key) { return GetString(key, string.Empty); }
      public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }

      public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
      public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
      public static void SetString(string key, string value) { Set(key, 's', value ?? string.Empty); }

      public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

      public static void DeleteKey(string key) {
         if( Prefs.Remove(key) ) Save();
      }

      public static void Save() { File.WriteAllText(File0, JsonSerializer.Serialize(Prefs)); }
   }
}
