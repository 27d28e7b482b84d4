// Stand-in for Easy Save 2's static ES2 class: tagged values in plain files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ES2 {
   // A file holds one line per tag: tag, value type, base64 of the value's bytes. Nothing is encrypted.
   public static bool Exists(string identifier) { return File.Exists(PathOf(identifier)); }

   public static void Delete(string identifier) { File.Delete(PathOf(identifier)); }

   // Writes one tag into the file and keeps the file's other tags.
   public static void Save<T>(T param, string identifier) {
      Dictionary<string, KeyValuePair<string, byte[]>> tags = File.Exists(PathOf(identifier)) ? Load(identifier) : new Dictionary<string, KeyValuePair<string, byte[]>>();
      using (ES2Writer w = new ES2Writer(identifier)) {
         w.Write(param, TagOf(identifier));
         foreach (var kv in w.tags) tags[kv.Key] = kv.Value;
      }
      Store(identifier, tags);
   }

   internal static string PathOf(string identifier) {
      return Path.Combine(Application.persistentDataPath, identifier.Split('?')[0]);
   }

   // The query's tag; encrypt and password are ignored.
   internal static string TagOf(string identifier) {
      int q = identifier.IndexOf('?');
      if (q < 0) return null;
      foreach (string part in identifier.Substring(q + 1).Split('&'))
         if (part.StartsWith("tag=")) return part.Substring(4);
      return null;
   }

   internal static Dictionary<string, KeyValuePair<string, byte[]>> Load(string identifier) {
      var tags = new Dictionary<string, KeyValuePair<string, byte[]>>();
      foreach (string line in File.ReadAllLines(PathOf(identifier))) {
         string[] f = line.Split('\t');
         if (f.Length == 3) tags[f[0]] = new KeyValuePair<string, byte[]>(f[1], Convert.FromBase64String(f[2]));
      }
      return tags;
   }

   internal static void Store(string identifier, Dictionary<string, KeyValuePair<string, byte[]>> tags) {
      string path = PathOf(identifier);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      var lines = new List<string>();
      foreach (var kv in tags) lines.Add(kv.Key + "\t" + kv.Value.Key + "\t" + Convert.ToBase64String(kv.Value.Value));
      File.WriteAllLines(path, lines);
   }
}
