// Host, the stand-in for the Unity player: helpers for the scene code, as the editor places and wires objects.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Small helpers for the scene code: what the editor does when objects are placed and wired.</summary>
    static class Kit
    {
        /// <summary>
        /// Creates a named GameObject that is optionally parented, positioned, layered and tagged.
        /// SetParent with worldPositionStays false keeps the local transform, so `at` is relative
        /// to the parent. The active state is applied last, after every other setting.
        /// </summary>
        public static GameObject New(string name, Component parent = null, Vector3? at = null, string layer = null, string tag = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (at.HasValue) go.transform.localPosition = at.Value;
            if (layer != null) go.layer = LayerMask.NameToLayer(layer);
            if (tag != null) go.tag = tag;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// A null GameObject parent becomes a null Component through ?. and the object is made at
        /// the root. Otherwise the parent's Transform, itself a Component, is forwarded to the
        /// overload above.
        /// </summary>
        public static GameObject New(string name, GameObject parent, Vector3? at = null, string layer = null, string tag = null, bool active = true) =>
            New(name, parent?.transform, at, layer, tag, active);

        /// <summary>
        /// Adds the component and runs the optional init on it before returning, so callers can set
        /// fields inline.
        /// </summary>
        public static T Add<T>(this GameObject go, Action<T> init = null) where T : Component
        {
            var c = go.AddComponent<T>();
            init?.Invoke(c);
            return c;
        }

        /// <summary>Builds a prefab asset: an object kept out of every scene, to be instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            // go is assigned inside the callback given to Engine.Build. The method returns
            // whatever that callback created after it ran build and passed the object to
            // Engine.Asset.
            GameObject go = null;
            Engine.Build(() => { go = New(name); build(go); Engine.Asset(go); });
            return go;
        }

        /// <summary>
        /// Mono audio at 100 Hz with seconds times 100 samples, so the clip lasts the requested
        /// time. For example, 10 seconds gives 1000 samples. The int cast truncates, so 0.005
        /// seconds gives 0 samples.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

        public static Button Button(GameObject parent, string name, UnityEngine.Object target, string method, object argument = null)
        {
            var button = New(name, parent).Add<Button>();
            // The optional argument is passed along with the listener, as with SelectAvatar's 0
            // and 1.
            button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        public static T Text<T>(GameObject parent, string name, string text = "", bool active = true) where T : TMP_Text
        {
            // The label may start inactive, but its text is still set so it is ready when shown.
            var label = New(name, parent, active: active).Add<T>();
            label.text = text;
            return label;
        }

        public static TMP_InputField Field(GameObject parent, string name) => New(name, parent).Add<TMP_InputField>();

        public static Slider Slider(GameObject parent, string name, float max, UnityEngine.Object target = null, string method = null, float value = 0)
        {
            // maxValue is set before value, so the value is applied against the new range. For
            // example, max 200 with value 0.
            var slider = New(name, parent).Add<Slider>(s => { s.maxValue = max; s.value = value; });
            // A listener is attached only when a target is given; HUD sliders get none.
            if (target != null) slider.onValueChanged.AddPersistentListener(target, method);
            return slider;
        }

        public static Image Image(GameObject parent, string name, bool rect = false, bool active = true)
        {
            // Unlike New, this sets no position, layer or tag. rect true gives the object a
            // RectTransform. The parent must be non-null because its transform is read directly.
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go.Add<Image>();
        }

        /// <summary>
        /// The collider's center defaults to the origin when none is given.
        /// </summary>
        public static BoxCollider Box(this GameObject go, Vector3 size, bool trigger = false, Vector3? center = null) =>
            go.Add<BoxCollider>(b => { b.size = size; b.isTrigger = trigger; b.center = center ?? Vector3.zero; });

        public static Rigidbody Body(this GameObject go, bool kinematic, bool gravity = false) =>
            go.Add<Rigidbody>(r => { r.isKinematic = kinematic; r.useGravity = gravity; });

        public static Material Material(string name, Color color)
        {
            var m = new Material(name);
            m.color = color;
            return m;
        }
    }
}
