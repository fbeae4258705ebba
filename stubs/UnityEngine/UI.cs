// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and the
// Canvas). Not Unity itself: only the members the game's scripts call. Nothing is rendered; a
// graphic's rect is its world position and sizeDelta x world scale, for the pointer and for the
// start's click and show commands.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        /// <summary>
        /// A call set in the inspector: copied with its object, and given its fixed argument when
        /// it has one, else the event's own.
        /// </summary>
        internal class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
        }

        internal List<PersistentCall> mPersistent = new List<PersistentCall>();

        /// <summary>
        /// What the inspector would set: a call to a public method of a scene or prefab object.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object argument = null)
        {
            PersistentCall c = new PersistentCall();
            c.target = target;
            c.method = method;
            c.argument = argument;
            mPersistent.Add(c);
        }

        protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (PersistentCall c in mPersistent.ToArray())
            {
                if (c.target == null)
                {
                    continue;
                }
                MethodInfo m = c.target.GetType().GetMethod(c.method, BindingFlags.Instance | BindingFlags.Public);
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { c.argument ?? (hasDynamic ? dynamicArgument : null) };
                try
                {
                    m.Invoke(c.target, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall c in mPersistent)
            {
                e.AddPersistentListener((Object)Engine.Remap(c.target, map), c.method, c.argument);
            }
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mCalls.Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (UnityAction a in mCalls.ToArray())
            {
                a();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>
        /// True when the screen point lies in this graphic's rect.
        /// </summary>
        internal bool Contains(Vector2 p)
        {
            Vector3 c = transform.position;
            Vector3 s = transform.lossyScale;
            Vector2 size = rectTransform.sizeDelta;
            float hw = Math.Abs(size.x * s.x) / 2f;
            float hh = Math.Abs(size.y * s.y) / 2f;
            return p.x >= c.x - hw && p.x <= c.x + hw && p.y >= c.y - hh && p.y <= c.y + hh;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : Behaviour
    {
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool>
        {
        }

        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool mIsOn;

        /// <summary>
        /// A change fires onValueChanged; turning one on turns off the others of its group.
        /// </summary>
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value)
                {
                    return;
                }
                mIsOn = value;
                if (value && group != null)
                {
                    foreach (GameObject go in Engine.All(false))
                    {
                        Toggle t = go.GetComponent<Toggle>();
                        if (t != null && t != this && t.group == group && t.isOn)
                        {
                            t.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        internal void Fire(EventTriggerType type)
        {
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID == type)
                {
                    e.callback.Invoke(new BaseEventData(EventSystem.current));
                }
            }
        }
    }

    /// <summary>
    /// A pointer press goes to the topmost graphic that takes raycasts under it, and reaches the
    /// nearest EventTrigger above that graphic; the release goes to the same trigger.
    /// </summary>
    public class EventSystem : Behaviour
    {
        static EventTrigger sPressed;
        static Selectable sPressedSelectable;

        public static EventSystem current
        {
            get { return (EventSystem)Object.FindObjectOfType(typeof(EventSystem)); }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
        }

        /// <summary>
        /// The topmost active graphic taking raycasts whose rect holds the point, or null.
        /// </summary>
        public static Graphic RaycastTop(Vector2 point)
        {
            Graphic top = null;
            foreach (GameObject go in Engine.DrawOrder())
            {
                foreach (Component c in go.mComponents)
                {
                    Graphic g = c as Graphic;
                    if (g != null && g.enabled && g.raycastTarget && g.Contains(point))
                    {
                        top = g;
                    }
                }
            }
            return top;
        }

        /// <summary>
        /// The button or toggle a tap on this graphic reaches, if it can be used.
        /// </summary>
        static Selectable SelectableAt(Graphic g)
        {
            for (Transform t = g == null ? null : g.transform; t != null; t = t.parent)
            {
                Selectable s = t.GetComponent<Selectable>();
                if (s != null)
                {
                    return s.interactable && s.enabled ? s : null;
                }
            }
            return null;
        }

        /// <summary>
        /// A button calls onClick; a toggle of a group turns on, else it flips.
        /// </summary>
        public static void Click(Selectable s)
        {
            Button b = s as Button;
            if (b != null)
            {
                b.onClick.Invoke();
                return;
            }
            Toggle t = s as Toggle;
            if (t != null)
            {
                t.isOn = t.group != null || !t.isOn;
            }
        }

        internal static void DispatchPointer()
        {
            if (Input.Released && sPressedSelectable != null)
            {
                Selectable s = sPressedSelectable;
                sPressedSelectable = null;
                if (s == SelectableAt(RaycastTop(Input.mousePosition)))
                {
                    Click(s);
                }
            }
            if (Input.Pressed)
            {
                sPressed = null;
                Graphic g = RaycastTop(Input.mousePosition);
                sPressedSelectable = SelectableAt(g);
                for (Transform t = g == null ? null : g.transform; t != null; t = t.parent)
                {
                    EventTrigger trigger = t.GetComponent<EventTrigger>();
                    if (trigger != null)
                    {
                        sPressed = trigger;
                        trigger.Fire(EventTriggerType.PointerDown);
                        break;
                    }
                }
            }
            else if (Input.Released && sPressed != null)
            {
                EventTrigger trigger = sPressed;
                sPressed = null;
                if (trigger != null)
                {
                    trigger.Fire(EventTriggerType.PointerUp);
                }
            }
        }
    }
}
