// Stand-in for Unity's Resources: text assets from the Resources folder beside the program, and prefabs the game registers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
   public class TextAsset : Object
   {
      readonly string _text;

      internal TextAsset(string text) { _text = text; }

      public string text { get { return _text; } }
   }

   public static class Resources
   {
      static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
      static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

      /// <summary>Stand-in only: where text assets are read from.</summary>
      public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

      /// <summary>Stand-in only: build makes the prefab at its first Load, as an asset named after the path's last part.</summary>
      public static void Register(string path, Func<GameObject> build) {
         builders[path] = build;
         prefabs.Remove(path);
      }

      /// <summary>The registered prefab, else the text of path.csv under the folder, else null.</summary>
      public static Object Load(string path) {
         GameObject prefab;
         if( prefabs.TryGetValue(path, out prefab) ) return prefab;
         Func<GameObject> build;
         if( builders.TryGetValue(path, out build) ) {
            bool was = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try {
               prefab = build();
            } finally {
               Engine.BuildingAsset = was;
            }
            if( prefab != null ) prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = prefab;
            return prefab;
         }
         string file = Path.Combine(folder, path + ".csv");
         if( !File.Exists(file) ) return null;
         TextAsset asset = new TextAsset(File.ReadAllText(file));
         asset.name = path.Substring(path.LastIndexOf('/') + 1);
         return asset;
      }

      public static void UnloadUnusedAssets() { }
   }
}
