using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// Builds the UI objects that the scenes and prefabs hold. Positions are local to the parent, in
    /// the 640x1136 reference units of the canvas.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// A screen-overlay canvas: at the screen centre, scaled from the 640-wide reference.
        /// </summary>
        public static GameObject Canvas(string name, int sortingOrder = 0)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<Canvas>().sortingOrder = sortingOrder;
            float scale = Screen.width / (float)Global.CanvasRefWidth();
            go.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            go.transform.localScale = new Vector3(scale, scale, 1);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Global.CanvasRefWidth(), Screen.height / scale);
            return go;
        }

        public static GameObject Node(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            return go;
        }

        public static Image Image(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool raycast = false)
        {
            Image image = Node(parent, name, x, y, w, h).AddComponent<Image>();
            image.raycastTarget = raycast;
            return image;
        }

        public static Text Text(Transform parent, string name, string text = "", float x = 0, float y = 0, float w = 400, float h = 60)
        {
            Text t = Node(parent, name, x, y, w, h).AddComponent<Text>();
            t.text = text;
            t.raycastTarget = false;
            return t;
        }

        /// <summary>
        /// A button with its label child "Text", calling target.method (with arg, if given).
        /// </summary>
        public static Button Button(Transform parent, string name, Object target, string method, float x, float y, float w = 200, float h = 80, object arg = null)
        {
            Image image = Image(parent, name, x, y, w, h, true);
            Button b = image.gameObject.AddComponent<Button>();
            b.targetGraphic = image;
            if (target != null)
            {
                b.onClick.AddPersistentListener(target, method, arg);
            }
            Text(image.transform, "Text", string.Empty, 0, 0, w, h);
            return b;
        }

        /// <summary>
        /// Sets a button's fixed label, as the scene's art would show it.
        /// </summary>
        public static void Label(Button button, string text)
        {
            button.transform.Find("Text").GetComponent<Text>().text = text;
        }

        /// <summary>
        /// A toggle of a group with its child "Label", calling target.method(arg) on each change.
        /// </summary>
        public static Toggle Toggle(Transform parent, string name, ToggleGroup group, Object target, string method, int arg, float x, float y, float w = 160, float h = 60)
        {
            Image image = Image(parent, name, x, y, w, h, true);
            Toggle t = image.gameObject.AddComponent<Toggle>();
            t.targetGraphic = image;
            t.group = group;
            t.onValueChanged.AddPersistentListener(target, method, arg);
            Text(image.transform, "Label", string.Empty, 0, 0, w, h);
            return t;
        }

        public static void Trigger(GameObject go, EventTriggerType type, Object target, string method)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddPersistentListener(target, method);
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// A panel that takes raycasts over the whole screen, so nothing behind it can be tapped.
        /// </summary>
        public static Image Blocker(Transform parent, string name)
        {
            return Image(parent, name, 0, 0, 2000, 4000, true);
        }
    }
}
