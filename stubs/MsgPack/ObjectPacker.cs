// Replacement for the game's customised MsgPack library: ObjectPacker packs objects as MessagePack maps of their public fields.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;

namespace MsgPack {
    /// <summary>
    /// Packs an object as a MessagePack map of its public instance fields (nested objects as maps,
    /// arrays and lists as arrays, enums as integers, byte[] as bin, null as nil) and unpacks such
    /// bytes into a given type; keys with no matching field are skipped.
    /// </summary>
    public class ObjectPacker {
        /// <summary>
        /// Maps (type, field name) to the key written for that field; null writes the field name.
        /// </summary>
        public Func<Type, string, string> Encode;

        /// <summary>
        /// Maps (type, key read) back to a field name; null takes the key as the field name.
        /// </summary>
        public Func<Type, string, string> Decode;

        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, Dictionary<string, FieldInfo>> fieldMapCache = new ConcurrentDictionary<Type, Dictionary<string, FieldInfo>>();

        public byte[] Pack(object o) {
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            MessagePackWriter writer = new MessagePackWriter(buffer);
            Write(ref writer, o);
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        public T Unpack<T>(byte[] buf) {
            return (T)Unpack(typeof(T), buf, 0, buf.Length);
        }

        public object Unpack(Type type, byte[] buf, int offset, int size) {
            MessagePackReader reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf, offset, size));
            return Read(ref reader, type);
        }

        void Write(ref MessagePackWriter w, object o) {
            if (o == null) {
                w.WriteNil();
                return;
            }
            Type t = o.GetType();
            if (t.IsEnum) {
                WriteEnum(ref w, o);
                return;
            }
            switch (Type.GetTypeCode(t)) {
                case TypeCode.Boolean: w.Write((bool)o); return;
                case TypeCode.Char: w.Write((ushort)(char)o); return;
                case TypeCode.SByte: w.Write((sbyte)o); return;
                case TypeCode.Byte: w.Write((byte)o); return;
                case TypeCode.Int16: w.Write((short)o); return;
                case TypeCode.UInt16: w.Write((ushort)o); return;
                case TypeCode.Int32: w.Write((int)o); return;
                case TypeCode.UInt32: w.Write((uint)o); return;
                case TypeCode.Int64: w.Write((long)o); return;
                case TypeCode.UInt64: w.Write((ulong)o); return;
                case TypeCode.Single: w.Write((float)o); return;
                case TypeCode.Double: w.Write((double)o); return;
                case TypeCode.String: w.Write((string)o); return;
            }
            byte[] bytes = o as byte[];
            if (bytes != null) {
                w.Write(bytes);
                return;
            }
            IList list = o as IList;
            if (list != null) {
                w.WriteArrayHeader(list.Count);
                foreach (object item in list) {
                    Write(ref w, item);
                }
                return;
            }
            FieldInfo[] fields = GetFields(t);
            w.WriteMapHeader(fields.Length);
            foreach (FieldInfo f in fields) {
                w.Write(Encode != null ? Encode(t, f.Name) : f.Name);
                Write(ref w, f.GetValue(o));
            }
        }

        static void WriteEnum(ref MessagePackWriter w, object o) {
            Type u = Enum.GetUnderlyingType(o.GetType());
            if (u == typeof(ulong)) {
                w.Write(Convert.ToUInt64(o));
            } else {
                w.Write(Convert.ToInt64(o));
            }
        }

        /// <summary>
        /// Reads one value as type t; nil gives null.
        /// </summary>
        object Read(ref MessagePackReader r, Type t) {
            if (r.TryReadNil()) {
                return null;
            }
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum) {
                Type u = Enum.GetUnderlyingType(t);
                return Enum.ToObject(t, u == typeof(ulong) ? (object)r.ReadUInt64() : r.ReadInt64());
            }
            switch (Type.GetTypeCode(t)) {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Char: return (char)r.ReadUInt16();
                case TypeCode.SByte: return r.ReadSByte();
                case TypeCode.Byte: return r.ReadByte();
                case TypeCode.Int16: return r.ReadInt16();
                case TypeCode.UInt16: return r.ReadUInt16();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.UInt32: return r.ReadUInt32();
                case TypeCode.Int64: return r.ReadInt64();
                case TypeCode.UInt64: return r.ReadUInt64();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.String: return r.ReadString();
            }
            if (t == typeof(byte[])) {
                return r.ReadBytes().Value.ToArray();
            }
            if (t.IsArray) {
                Type elem = t.GetElementType();
                int n = r.ReadArrayHeader();
                Array a = Array.CreateInstance(elem, n);
                for (int i = 0; i < n; i++) {
                    a.SetValue(Read(ref r, elem), i);
                }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                Type elem = t.GetGenericArguments()[0];
                int n = r.ReadArrayHeader();
                IList list = (IList)Activator.CreateInstance(t, n);
                for (int i = 0; i < n; i++) {
                    object item = Read(ref r, elem);
                    list.Add(item == null && elem.IsValueType ? Activator.CreateInstance(elem) : item);
                }
                return list;
            }
            int count = r.ReadMapHeader();
            object obj = NewInstance(t);
            Dictionary<string, FieldInfo> map = GetFieldMap(t);
            for (int i = 0; i < count; i++) {
                string key = r.ReadString();
                string name = Decode != null ? Decode(t, key) : key;
                FieldInfo f;
                if (name == null || !map.TryGetValue(name, out f)) {
                    r.Skip();
                    continue;
                }
                object value = Read(ref r, f.FieldType);
                // A nil for a value-type field leaves the field as the instance had it.
                if (value != null || !f.FieldType.IsValueType) {
                    f.SetValue(obj, value);
                }
            }
            return obj;
        }

        /// <summary>
        /// A message class is built by Create on a blank instance (see Cmd); anything else, or a
        /// Cmd whose Create gives null, by its parameterless constructor, or blank if it has none.
        /// </summary>
        static object NewInstance(Type t) {
            if (typeof(Cmd).IsAssignableFrom(t) && !t.IsAbstract) {
                Cmd made = ((Cmd)RuntimeHelpers.GetUninitializedObject(t)).Create();
                if (made != null) {
                    return made;
                }
            }
            if (t.IsValueType) {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// Public instance fields, inherited ones included; a field hidden by one of the same name in
        /// a derived class is left out.
        /// </summary>
        static FieldInfo[] GetFields(Type t) {
            return fieldCache.GetOrAdd(t, type => {
                List<FieldInfo> list = new List<FieldInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                    if (names.Add(f.Name)) {
                        list.Add(f);
                    }
                }
                return list.ToArray();
            });
        }

        static Dictionary<string, FieldInfo> GetFieldMap(Type t) {
            return fieldMapCache.GetOrAdd(t, type => {
                Dictionary<string, FieldInfo> map = new Dictionary<string, FieldInfo>();
                foreach (FieldInfo f in GetFields(type)) {
                    map[f.Name] = f;
                }
                return map;
            });
        }
    }
}
