// Stand-in for Easy Save 2's ES2Type serializers: the base class, ES2_float and the bool/int/string ones (namespace ES2Types).
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class ES2Type {
   public Type type;
   public int key;

   public ES2Type(Type type) { this.type = type; }

   public abstract void Write(object data, ES2Writer writer);
   public abstract object Read(ES2Reader reader);

   private static Dictionary<Type, ES2Type> all = new Dictionary<Type, ES2Type>();

   // The serializer for a value type: the ES2Type subclasses with a parameterless constructor, here and in the
   // loaded assemblies that use this one (such as the game's ES2_AudioClip).
   internal static ES2Type For(Type t) {
      if (!all.ContainsKey(t)) {
         foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
            if (a != typeof(ES2Type).Assembly && !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == "Stubs")) continue;
            foreach (Type c in a.GetTypes())
               if (c.IsSubclassOf(typeof(ES2Type)) && !c.IsAbstract && c.GetConstructor(Type.EmptyTypes) != null) {
                  ES2Type s = (ES2Type)Activator.CreateInstance(c);
                  all[s.type] = s;
               }
         }
         if (!all.ContainsKey(t)) throw new NotSupportedException("ES2: no ES2Type for " + t);
      }
      return all[t];
   }
}

public sealed class ES2_float : ES2Type {
   public ES2_float() : base(typeof(float)) { }
   public override void Write(object data, ES2Writer writer) { writer.writer.Write((float)data); }
   public override object Read(ES2Reader reader) { return reader.reader.ReadSingle(); }
}

namespace ES2Types {
   public sealed class ES2_bool : ES2Type {
      public ES2_bool() : base(typeof(bool)) { }
      public override void Write(object data, ES2Writer writer) { writer.writer.Write((bool)data); }
      public override object Read(ES2Reader reader) { return reader.reader.ReadBoolean(); }
   }

   public sealed class ES2_int : ES2Type {
      public ES2_int() : base(typeof(int)) { }
      public override void Write(object data, ES2Writer writer) { writer.writer.Write((int)data); }
      public override object Read(ES2Reader reader) { return reader.reader.ReadInt32(); }
   }

   public sealed class ES2_string : ES2Type {
      public ES2_string() : base(typeof(string)) { }
      public override void Write(object data, ES2Writer writer) { writer.writer.Write((string)data); }
      public override object Read(ES2Reader reader) { return reader.reader.ReadString(); }
   }
}
