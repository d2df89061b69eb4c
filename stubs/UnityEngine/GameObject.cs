// Stand-in for UnityEngine's GameObject: a named, tagged node holding components, with active flags, lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true;
        internal bool dontDestroyOnLoad;
        // A prefab template (a loaded view): not part of the scene, gets no messages, found by no Find.
        internal bool isAsset;
        string tagName = "Untagged";

        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// logs an error for others.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineLoop.buildingAsset;
            tr = (Transform)AddComponentInternal(typeof(Transform), false);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }

        public string tag
        {
            get { return tagName; }
            // Any string is kept as the tag here, with null or empty becoming "Untagged", whereas
            // Unity rejects a tag that is not defined in its tag list.
            set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentTr)
                    if (!t.gameObject.activeFlag) return false;
                return true;
            }
        }
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        // In the running scene: not a template and not destroyed.
        internal bool InScene { get { return !isAsset && !destroyed; } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool before = activeInHierarchy;
            activeFlag = value;
            bool after = activeInHierarchy;
            if (before == after || !InScene) return;
            if (after) EngineLoop.ActivateTree(this);
            else EngineLoop.DeactivateTree(this);
        }

        // ---- components ----

        internal Component AddComponentInternal(Type type, bool wake)
        {
            if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent: " + type + " is not a Component");
            if (type.IsAbstract) throw new ArgumentException("AddComponent: " + type + " is abstract");
            Component c;
            Component.constructingFor = this;
            try { c = (Component)Cloner.CreateInstance(type); }
            finally { Component.constructingFor = null; }
            c.go = this;
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.Register(mb);
                if (wake && InScene && activeInHierarchy) EngineLoop.Activate(mb);
            }
            return c;
        }

        /// <summary>
        /// No check here stops a second Transform from being added, unlike Unity, which refuses to
        /// add a Transform to an object that already has one.
        /// </summary>
        public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }
        public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T), true); }
        public Component AddComponent(string className)
        {
            Type t = TypeFinder.Find(className);
            if (t == null) { Debug.LogError("AddComponent: no type named " + className); return null; }
            return AddComponent(t);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.destroyed && TypeFinder.NameMatches(c.GetType(), type)) return c;
            return null;
        }

        static Component[] Components(List<Object> l, Type type)
        {
            return (Component[])TypedArray(l, typeof(Component).IsAssignableFrom(type) ? type : typeof(Component));
        }

        List<Object> Own(Type type)
        {
            List<Object> l = new List<Object>();
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l;
        }
        public Component[] GetComponents(Type type) { return Components(Own(type), type); }
        public T[] GetComponents<T>() { return (T[])TypedArray(Own(typeof(T)), typeof(T)); }

        internal void CollectInChildren(Type type, bool includeInactive, List<Object> into, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                into.Add(c);
                if (firstOnly) return;
            }
            foreach (Transform child in tr.children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Object> l = new List<Object>();
            CollectInChildren(type, false, l, true);
            return l.Count > 0 ? (Component)l[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        List<Object> InChildren(Type type, bool includeInactive)
        {
            List<Object> l = new List<Object>();
            CollectInChildren(type, includeInactive, l, false);
            return l;
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Components(InChildren(type, includeInactive), type); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])TypedArray(InChildren(typeof(T), includeInactive), typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }
        List<Object> InParent(Type type, bool includeInactive)
        {
            List<Object> l = new List<Object>();
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                l.AddRange(t.gameObject.Own(type));
            }
            return l;
        }
        public Component[] GetComponentsInParent(Type type, bool includeInactive) { return Components(InParent(type, includeInactive), type); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return (T[])TypedArray(InParent(typeof(T), includeInactive), typeof(T)); }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendTo(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = tr; t != null; t = t.parentTr)
                received |= Messages.SendTo(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object parameter)
        {
            bool received = Messages.SendTo(this, methodName, parameter);
            foreach (Transform child in tr.children.ToArray())
                received |= child.gameObject.Broadcast(methodName, parameter);
            return received;
        }

        // ---- finding ----

        internal static List<GameObject> SceneRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (Object o in live.Values)
            {
                GameObject go = o as GameObject;
                if ((object)go != null && go.InScene && go.tr.parentTr == null) roots.Add(go);
            }
            return roots;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                // A path of names; with a leading '/' its first name must be a root.
                bool rootOnly = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (Object o in live.Values)
                {
                    GameObject start = o as GameObject;
                    if ((object)start == null || !start.InScene || start.name != first || !start.activeInHierarchy) continue;
                    if (rootOnly && start.tr.parentTr != null) continue;
                    if (slash < 0) return start;
                    Transform t = start.tr.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (Object o in live.Values)
            {
                GameObject go = o as GameObject;
                if ((object)go != null && go.InScene && go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined simply matches no object, giving null here and an empty array
        /// from FindGameObjectsWithTag, whereas Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (Object o in live.Values)
            {
                GameObject go = o as GameObject;
                if ((object)go != null && go.InScene && go.tagName == tag && go.activeInHierarchy) return go;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (Object o in live.Values)
            {
                GameObject go = o as GameObject;
                if ((object)go != null && go.InScene && go.tagName == tag && go.activeInHierarchy) l.Add(go);
            }
            return l.ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed || dying) return;
            EngineLoop.DestroyTree(this);
        }
    }
}
