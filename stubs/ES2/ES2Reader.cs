// Stand-in for Easy Save 2's ES2Reader: reads the tagged values of a file written by ES2 / ES2Writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ES2Reader : IDisposable {
   public BinaryReader reader;
   private Dictionary<string, KeyValuePair<string, byte[]>> tags;

   public static ES2Reader Create(string identifier) {
      return new ES2Reader { tags = ES2.Load(identifier) };
   }

   public bool TagExists(string tag) { return tags.ContainsKey(tag); }

   public T Read<T>(string tag) { return (T)ReadTag(typeof(T), tag); }
   public List<T> ReadList<T>(string tag) { return (List<T>)ReadTag(typeof(List<T>), tag); }
   public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag) { return (Dictionary<TKey, TValue>)ReadTag(typeof(Dictionary<TKey, TValue>), tag); }

   // Untagged: reads an array from the value being read (used by ES2Type.Read).
   public T[] ReadArray<T>(ES2Type type) {
      T[] array = new T[reader.ReadInt32()];
      for (int i = 0; i < array.Length; i++) array[i] = (T)type.Read(this);
      return array;
   }

   /// <summary>
   /// Empty in this stub, since Create has already read the whole file into memory, whereas Easy
   /// Save 2's reader closes the stream it holds.
   /// </summary>
   public void Dispose() { }

   private object ReadTag(Type type, string tag) {
      reader = new BinaryReader(new MemoryStream(tags[tag].Value));
      return ReadValue(type);
   }

   private object ReadValue(Type type) {
      if (typeof(IList).IsAssignableFrom(type)) {
         IList list = (IList)Activator.CreateInstance(type);
         int n = reader.ReadInt32();
         for (int i = 0; i < n; i++) list.Add(ReadValue(type.GetGenericArguments()[0]));
         return list;
      }
      if (typeof(IDictionary).IsAssignableFrom(type)) {
         Type[] kv = type.GetGenericArguments();
         IDictionary dict = (IDictionary)Activator.CreateInstance(type);
         int n = reader.ReadInt32();
         for (int i = 0; i < n; i++) { object k = ReadValue(kv[0]); dict[k] = ReadValue(kv[1]); }
         return dict;
      }
      return ES2Type.For(type).Read(this);
   }
}
