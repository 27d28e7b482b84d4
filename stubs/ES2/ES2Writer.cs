// Stand-in for Easy Save 2's ES2Writer: collects tagged values and writes the whole file on Save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Each tagged Write encodes its value into a fresh in-memory BinaryWriter and keeps the bytes
/// under its tag; collections are written as a count, then each element or key-value pair. Save
/// then rewrites the file with just these tags.
/// </summary>
public class ES2Writer : IDisposable {
   public BinaryWriter writer;
   internal Dictionary<string, KeyValuePair<string, byte[]>> tags = new Dictionary<string, KeyValuePair<string, byte[]>>();
   private string identifier;

   internal ES2Writer(string identifier) { this.identifier = identifier; }

   public static ES2Writer Create(string identifier) { return new ES2Writer(identifier); }

   public void Write<T>(T param, string tag) { WriteTag(param, typeof(T), tag); }
   public void Write<T>(List<T> param, string tag) { WriteTag(param, typeof(List<T>), tag); }
   public void Write<TKey, TValue>(Dictionary<TKey, TValue> param, string tag) { WriteTag(param, typeof(Dictionary<TKey, TValue>), tag); }

   // Untagged: writes the array into the value being written (used by ES2Type.Write).
   public void Write<T>(T[] param) { WriteValue(param, typeof(T[])); }

   // The file is written anew with the tags this writer holds.
   public void Save() { ES2.Store(identifier, tags); }

   public void Dispose() { }

   private void WriteTag(object value, Type type, string tag) {
      MemoryStream ms = new MemoryStream();
      writer = new BinaryWriter(ms);
      WriteValue(value, type);
      writer.Flush();
      tags[tag] = new KeyValuePair<string, byte[]>(type.ToString(), ms.ToArray());
   }

   private void WriteValue(object value, Type type) {
      if (type.IsArray || typeof(IList).IsAssignableFrom(type)) {
         Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
         IList list = (IList)value;
         writer.Write(list.Count);
         foreach (object o in list) WriteValue(o, element);
      }
      else if (typeof(IDictionary).IsAssignableFrom(type)) {
         Type[] kv = type.GetGenericArguments();
         IDictionary dict = (IDictionary)value;
         writer.Write(dict.Count);
         foreach (DictionaryEntry e in dict) { WriteValue(e.Key, kv[0]); WriteValue(e.Value, kv[1]); }
      }
      else ES2Type.For(type).Write(value, this);
   }
}
