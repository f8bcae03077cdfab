// Stand-in for the Unity engine's Object, GameObject, Component, Behaviour and MonoBehaviour:
// the scene graph, components, Instantiate, Destroy (a destroyed object compares equal to null)
// and the magic methods (Awake, OnEnable, Start, Update, OnDisable) found by name as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string mName = string.Empty;
        internal bool mDestroyed;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null)
            {
                GameObject copy = GameObject.Clone(go, null, new Dictionary<Object, Object>());
                copy.name = go.name + "(Clone)";
                return copy;
            }
            // Anything not a GameObject gets a shallow field copy that belongs to no scene, unlike
            // Unity, where instantiating a component copies its whole GameObject and returns the
            // matching component of the copy.
            return (Object)original.MemberwiseClone();
        }

        /// <summary>
        /// Destruction happens at once and no OnDestroy is called, unlike Unity, which defers it
        /// until after the current Update loop and calls OnDestroy on the object's scripts.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
                go.DestroyTree();
            else if (obj is Component)
                ((Component)obj).gameObject.RemoveComponent((Component)obj);
            obj.mDestroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        // Every GameObject made with new GameObject() or Instantiate is in the scene; objects read
        // from a bundle or from Resources are assets and are not.
        internal static readonly List<GameObject> sScene = new List<GameObject>();

        internal readonly List<Component> mComponents = new List<Component>();
        private bool mActive = true;
        internal bool mInScene;
        private Transform mTransform;

        public GameObject() : this(true)
        {
        }

        public GameObject(string name) : this(true)
        {
            this.name = name;
        }

        internal GameObject(bool inScene)
        {
            mInScene = inScene;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (inScene)
                sScene.Add(this);
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActive; }
        }

        public bool activeInHierarchy
        {
            get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActive == value)
                return;
            List<Behaviour> before = Behaviours(true);
            mActive = value;
            foreach (Behaviour b in before)
                b.RefreshEnabled();
        }

        // Behaviours on this object and below it.
        internal List<Behaviour> Behaviours(bool children)
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Component c in mComponents)
                if (c is Behaviour)
                    list.Add((Behaviour)c);
            if (children)
                foreach (Transform child in mTransform.mChildren)
                    list.AddRange(child.gameObject.Behaviours(true));
            return list;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in sScene.ToArray())
            {
                if (go && go.activeInHierarchy && (go.name == name || go.Path().EndsWith("/" + name)))
                    return go;
            }
            return null;
        }

        internal string Path()
        {
            return mTransform.parent == null ? name : mTransform.parent.gameObject.Path() + "/" + name;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in mComponents)
                if (c is T)
                    return (T)c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents)
                if (c is T)
                    list.Add((T)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>(GetComponents<T>());
            foreach (Transform child in mTransform.mChildren)
                list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.mGameObject = this;
            mComponents.Add(c);
            if (mInScene && c is Behaviour)
                ((Behaviour)c).RefreshEnabled();
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour)
                ((Behaviour)c).Disable();
            mComponents.Remove(c);
        }

        // Calls the named method on every enabled behaviour of this object, as Unity's SendMessage.
        public void SendMessage(string methodName)
        {
            foreach (Behaviour b in Behaviours(false))
                if (b.isActiveAndEnabled)
                    b.Invoke(methodName);
        }

        internal void DestroyTree()
        {
            foreach (Transform child in mTransform.mChildren.ToArray())
                Destroy(child.gameObject);
            foreach (Component c in mComponents.ToArray())
            {
                if (c is Behaviour)
                    ((Behaviour)c).Disable();
                c.mDestroyed = true;
            }
            mTransform.parent = null;
            sScene.Remove(this);
        }

        // Copies a hierarchy as Unity's Instantiate does: serialized state is copied, references
        // inside the copied hierarchy point at the copies, and the copy is in the scene.
        internal static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(false);
            dst.name = src.name;
            dst.mActive = src.mActive;
            map[src] = dst;
            map[src.mTransform] = dst.mTransform;
            dst.mTransform.mParent = parent;
            if (parent != null)
                parent.mChildren.Add(dst.mTransform);
            dst.mTransform.localPosition = src.mTransform.localPosition;
            dst.mTransform.localScale = src.mTransform.localScale;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.mGameObject = dst;
                // Every instance field declared from the component's own type up to Component is
                // copied, private and non-serialized ones too, unlike Unity, which copies only
                // serialized fields.
                foreach (FieldInfo f in Fields(c.GetType()))
                    f.SetValue(copy, CopyValue(f.GetValue(c)));
                if (c is Behaviour)
                    ((Behaviour)copy).mEnabled = ((Behaviour)c).mEnabled;
                dst.mComponents.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.mTransform.mChildren)
                Clone(child.gameObject, dst.mTransform, map);
            if (parent == null)
                dst.Remap(map);
            return dst;
        }

        private void Remap(Dictionary<Object, Object> map)
        {
            foreach (Component c in mComponents)
            {
                foreach (FieldInfo f in Fields(c.GetType()))
                {
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    if (o != null && map.ContainsKey(o))
                        f.SetValue(c, map[o]);
                    Array arr = v as Array;
                    if (arr != null)
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object && map.ContainsKey((Object)arr.GetValue(i)))
                                arr.SetValue(map[(Object)arr.GetValue(i)], i);
                }
            }
            foreach (Transform child in mTransform.mChildren)
                child.gameObject.Remap(map);
            mInScene = true;
            sScene.Add(this);
            foreach (Behaviour b in Behaviours(false))
                b.RefreshEnabled();
        }

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>
        /// Arrays and generic collections get a new container with the same elements, and any other
        /// value is passed through, so a nested class instance ends up shared by original and copy;
        /// Unity gives the copy its own instances of nested serializable classes.
        /// </summary>
        private static object CopyValue(object v)
        {
            if (v is Array)
                return ((Array)v).Clone();
            if (v is ICollection && v.GetType().IsGenericType)
                return Activator.CreateInstance(v.GetType(), v);
            return v;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public override string name
        {
            get { return mGameObject.name; }
            set { mGameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return mGameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return mGameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        private bool mAwoken;
        private bool mRunning;
        internal bool mStarted;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                mEnabled = value;
                RefreshEnabled();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mRunning; }
        }

        // Brings Awake, OnEnable and OnDisable up to date with the object's state in the scene.
        internal void RefreshEnabled()
        {
            if (mDestroyed || !mGameObject.mInScene || !mGameObject.activeInHierarchy)
            {
                Disable();
                return;
            }
            if (!mAwoken)
            {
                mAwoken = true;
                Invoke("Awake");
            }
            if (mEnabled && !mRunning)
            {
                mRunning = true;
                Invoke("OnEnable");
            }
            else if (!mEnabled)
                Disable();
        }

        internal void Disable()
        {
            if (!mRunning)
                return;
            mRunning = false;
            Invoke("OnDisable");
        }

        internal void Invoke(string method)
        {
            for (Type t = GetType(); t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        IEnumerator routine = m.Invoke(this, null) as IEnumerator;
                        if (routine != null)
                            ((MonoBehaviour)this).StartCoroutine(routine);
                    }
                    catch (TargetInvocationException ex)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                    return;
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoop.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.Stop(this);
        }
    }
}
