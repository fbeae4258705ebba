// Stand-in for the Unity engine (UnityEngine): the object and component model. Not Unity itself:
// only the members the game's scripts call, with the engine behaviour they rely on
// (../shared/design.md). A destroyed object compares equal to null and converts to false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal bool mDestroyed;
        private string mName = string.Empty;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null ? IsNull(this) : other is Object && this == (Object)other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        /// <summary>
        /// A child object or its component marks its topmost ancestor as persistent. Unity only
        /// keeps root objects this way and logs a warning for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.mPersistent = true;
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.AllActive())
            {
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken;
        internal bool mStarted;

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

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return mGameObject.GetComponent(type);
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mPersistent;
        internal bool mIsAsset;
        internal string mScene;
        private readonly RectTransform mTransform;

        public GameObject(string name)
        {
            this.name = name;
            mIsAsset = Engine.BuildingPrefab;
            mScene = Engine.ActiveSceneName;
            // Every object gets a RectTransform, so casts to RectTransform always succeed. In
            // Unity a plain GameObject gets a Transform, and only UI objects get a RectTransform.
            mTransform = new RectTransform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            Engine.AddRoot(this);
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
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = mTransform.parent;
                return mActiveSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            mActiveSelf = value;
            if (value && activeInHierarchy)
            {
                Engine.Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (activeInHierarchy)
            {
                Engine.AwakeComponent(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Active objects only, by name or by a path that ends in "a/b".
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.AllActive())
            {
                // A path with a leading slash, such as "/a/b", matches nothing here. Unity reads
                // it as a path from a root object.
                if (name.Contains("/") ? Engine.PathOf(go).EndsWith("/" + name) || Engine.PathOf(go) == name : go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        private Vector3 mLocalPosition = Vector3.zero;
        private Vector3 mLocalScale = Vector3.one;
        private Quaternion mLocalRotation = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
        }

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        /// <summary>
        /// Rotation is ignored: the parent's position plus its world scale times localPosition.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (mParent == null)
                {
                    return mLocalPosition;
                }
                return mParent.position + Vector3.Scale(mParent.lossyScale, mLocalPosition);
            }
            set
            {
                if (mParent == null)
                {
                    mLocalPosition = value;
                    return;
                }
                Vector3 s = mParent.lossyScale;
                Vector3 d = value - mParent.position;
                mLocalPosition = new Vector3(d.x / s.x, d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
            }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            mParent = p;
            if (p != null)
            {
                p.mChildren.Add(this);
            }
            else
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
        }

        /// <summary>
        /// Direct children, inactive ones too, by name or "a/b" path.
        /// </summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.mChildren)
                {
                    if (c.gameObject.name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        public void SetAsLastSibling()
        {
            List<Transform> list = mParent != null ? mParent.mChildren : null;
            if (list != null)
            {
                list.Remove(this);
                list.Add(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
                Engine.AddRoot(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is. Unity reorders root objects within their scene.
            if (mParent == null)
            {
                return;
            }
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 mSizeDelta = new Vector2(100, 100);
        private Vector2 mOffsetMin;
        private Vector2 mOffsetMax;

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Vector2 offsetMin
        {
            get { return mOffsetMin; }
            set { mOffsetMin = value; }
        }

        public Vector2 offsetMax
        {
            get { return mOffsetMax; }
            set { mOffsetMax = value; }
        }
    }
}
