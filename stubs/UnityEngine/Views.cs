// Stand-in for the engine's prefab loading: builds a GameObject template from a view file (<path>.prefab, XML), sets the fields it names (refs, prefabs, values, lists, and <Object> for a plain serialized class) and fills unset engine/plug-in fields with blank objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    internal static class Views
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Load(string file, string resourcePath)
        {
            XDocument doc;
            try { doc = XDocument.Load(file); }
            catch (Exception e) { Debug.LogError("View " + resourcePath + " cannot be read: " + e.Message); return null; }
            return Build(doc, resourcePath);
        }

        internal static GameObject LoadText(string xml, string name)
        {
            XDocument doc;
            try { doc = XDocument.Parse(xml); }
            catch (Exception e) { Debug.LogError("View " + name + " cannot be read: " + e.Message); return null; }
            return Build(doc, name);
        }

        static GameObject Build(XDocument doc, string resourcePath)
        {
            bool before = EngineLoop.buildingAsset;
            EngineLoop.buildingAsset = true;
            try
            {
                List<KeyValuePair<Component, XElement>> parts = new List<KeyValuePair<Component, XElement>>();
                GameObject root = Build(doc.Root, null, parts, resourcePath);
                foreach (KeyValuePair<Component, XElement> p in parts) SetFields(p.Key, p.Value, root, resourcePath);
                foreach (KeyValuePair<Component, XElement> p in parts) FillBlanks(p.Key);
                return root;
            }
            finally { EngineLoop.buildingAsset = before; }
        }

        static string Attr(XElement e, string name) { XAttribute a = e.Attribute(name); return a == null ? null : a.Value; }

        static GameObject Build(XElement e, Transform parent, List<KeyValuePair<Component, XElement>> parts, string view)
        {
            GameObject go = new GameObject(Attr(e, "name") ?? "GameObject");
            string tag = Attr(e, "tag");
            if (!string.IsNullOrEmpty(tag)) go.tag = tag;
            string layer = Attr(e, "layer");
            if (!string.IsNullOrEmpty(layer)) go.layer = int.Parse(layer, CultureInfo.InvariantCulture);
            string active = Attr(e, "active");
            if (!string.IsNullOrEmpty(active)) go.activeFlag = bool.Parse(active);
            if (parent != null) go.tr.AttachTo(parent);
            foreach (XElement child in e.Elements())
            {
                if (child.Name.LocalName == "GameObject") { Build(child, go.tr, parts, view); continue; }
                if (child.Name.LocalName != "Component") continue;
                Type t = TypeFinder.Find(Attr(child, "type"));
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogError("View " + view + ": no component type " + Attr(child, "type"));
                    continue;
                }
                Component c = t == typeof(Transform) ? go.tr : go.AddComponentInternal(t, false);
                parts.Add(new KeyValuePair<Component, XElement>(c, child));
            }
            return go;
        }

        static void SetFields(object target, XElement e, GameObject root, string view)
        {
            foreach (XElement f in e.Elements("Field"))
            {
                string name = Attr(f, "name");
                Type memberType;
                Action<object> set = Setter(target, name, out memberType);
                if (set == null) { Debug.LogError("View " + view + ": " + target.GetType().Name + " has no field " + name); continue; }
                try { set(Value(f, memberType, root, view)); }
                catch (Exception ex) { Debug.LogError("View " + view + ": field " + target.GetType().Name + "." + name + ": " + ex.Message); }
            }
        }

        // <Object> holds the fields of a value of a plain serialized class, as Unity saves such fields inline.
        static object PlainObject(XElement o, Type type, GameObject root, string view)
        {
            object value = Cloner.CreateInstance(type);
            SetFields(value, o, root, view);
            return value;
        }

        static Action<object> Setter(object target, string name, out Type memberType)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (fi != null) { memberType = fi.FieldType; return v => fi.SetValue(target, v); }
                PropertyInfo pi = t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.CanWrite) { memberType = pi.PropertyType; return v => pi.SetValue(target, v, null); }
            }
            memberType = null;
            return null;
        }

        static object Value(XElement f, Type type, GameObject root, string view)
        {
            string r = Attr(f, "ref");
            if (r != null) return Ref(root, r, type, view);
            string prefab = Attr(f, "prefab");
            if (prefab != null) return Prefab(prefab, type);
            string value = Attr(f, "value");
            if (value != null) return Parse(value, type);
            Type et = ElementType(type);
            if (et == null)
            {
                if (f.Element("Field") != null) return PlainObject(f, type, root, view);
                XElement o = f.Element("Object");
                return o == null ? null : PlainObject(o, type, root, view);
            }
            List<object> items = new List<object>();
            foreach (XElement i in f.Elements()) items.Add(Item(i, et, root, view));
            return MakeCollection(type, et, items);
        }

        // One element of a list: <Ref path>, <Prefab path>, or an element with ref/prefab/value
        // attributes or with <Field> children (a plain serialized class).
        static object Item(XElement i, Type et, GameObject root, string view)
        {
            string path = Attr(i, "path");
            if (i.Name.LocalName == "Ref" && path != null) return Ref(root, path, et, view);
            if (i.Name.LocalName == "Prefab" && path != null) return Prefab(path, et);
            return Value(i, et, root, view);
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        static object MakeCollection(Type type, Type et, List<object> items)
        {
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            IList l = (IList)Activator.CreateInstance(type);
            foreach (object o in items) l.Add(o);
            return l;
        }

        static object Ref(GameObject root, string path, Type type, string view)
        {
            Transform t = path == "." || string.IsNullOrEmpty(path) ? root.tr : root.tr.Find(path);
            if (t == null) throw new ArgumentException("no object at " + path);
            return Pick(t.gameObject, type);
        }

        static object Pick(GameObject go, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject))) return go;
            if (type == typeof(Transform)) return go.tr;
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                Component c = go.GetComponent(type);
                if (c == null) throw new ArgumentException(go.name + " has no " + type.Name);
                return c;
            }
            throw new ArgumentException("a reference cannot fill a " + type.Name);
        }

        static object Prefab(string path, Type type)
        {
            GameObject template = Resources.Load(path, typeof(GameObject)) as GameObject;
            if (template == null) throw new ArgumentException("no view " + path);
            return Pick(template, type);
        }

        static object Parse(string s, Type type)
        {
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsPrimitive) return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            float[] n = Array.ConvertAll(s.Split(','), x => float.Parse(x.Trim(), CultureInfo.InvariantCulture));
            float At(int i) { return i < n.Length ? n[i] : 0f; }
            if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
            if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
            if (type == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
            if (type == typeof(Quaternion)) return new Quaternion(At(0), At(1), At(2), n.Length > 3 ? n[3] : 1f);
            if (type == typeof(Color)) return new Color(At(0), At(1), At(2), n.Length > 3 ? n[3] : 1f);
            if (type == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
            throw new ArgumentException("a value cannot fill a " + type.Name);
        }

        static bool IsEngineOrPlugin(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return a == "UnityEngine" || a == "Assembly-CSharp-firstpass";
        }

        // Unset serialized fields of engine or plug-in types get blank objects, as a prefab's placeholders
        // would be; arrays and lists of them become empty. Fields of the game's own types stay as the view set
        // them, and so do the fields of engine and plug-in classes themselves, where null has a meaning
        // (e.g. a message target that is null means the object itself).
        static void FillBlanks(Component c)
        {
            foreach (FieldInfo f in Serial.Fields(c.GetType()))
            {
                Type ft = f.FieldType;
                if (IsEngineOrPlugin(f.DeclaringType) || f.GetValue(c) != null) continue;
                Type et = ElementType(ft);
                if (et != null)
                {
                    if (IsEngineOrPlugin(et) && typeof(Object).IsAssignableFrom(et))
                        f.SetValue(c, MakeCollection(ft, et, new List<object>()));
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(ft) || !IsEngineOrPlugin(ft) || ft == typeof(Object) || ft == typeof(Component)) continue;
                if (ft.IsAssignableFrom(c.GetType())) continue;
                // In Unity an unassigned object reference in a prefab reads as null. Here an unset
                // field of an engine or plug-in type gets a blank object instead, so code that
                // tests such a field for null finds a value.
                object blank = Blank(c.transform, f.Name, ft);
                if (blank != null) f.SetValue(c, blank);
            }
        }

        static object Blank(Transform holder, string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Transform) || typeof(Component).IsAssignableFrom(type))
            {
                Type concrete = type == typeof(GameObject) || type == typeof(Transform) ? type : Concrete(type);
                if (concrete == null) return null;
                GameObject go = new GameObject(name);
                go.tr.AttachTo(holder);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.tr;
                return go.AddComponentInternal(concrete, false);
            }
            return Placeholder(type, name);
        }

        // The class to create for a field or load of type t: t itself, or its first concrete subclass.
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            Type best = null;
            // Among several concrete subclasses, the one with the ordinally smallest simple name
            // wins, so the choice does not depend on the order GetTypes returns.
            foreach (Type s in t.Assembly.GetTypes())
                if (!s.IsAbstract && t.IsAssignableFrom(s) && (best == null || string.CompareOrdinal(s.Name, best.Name) < 0)) best = s;
            return best;
        }

        // A blank asset of an engine or plug-in type: a texture, material, sound… or, for a component
        // (an atlas, a font), a template holding it. Other types have no placeholder.
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || !typeof(Object).IsAssignableFrom(type) || !IsEngineOrPlugin(type)) return null;
            Type concrete = Concrete(type);
            if (concrete == null) return null;
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                bool before = EngineLoop.buildingAsset;
                EngineLoop.buildingAsset = true;
                try
                {
                    GameObject go = new GameObject(name);
                    return concrete == typeof(Transform) ? go.tr : go.AddComponentInternal(concrete, false);
                }
                finally { EngineLoop.buildingAsset = before; }
            }
            Object o = (Object)Cloner.CreateInstance(concrete);
            o.name = name;
            return o;
        }
    }
}
