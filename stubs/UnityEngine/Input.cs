// Stand-in for the Unity engine: keyboard and mouse devices whose state the host or a test sets,
// input actions that resolve their binding paths against them each frame, and the legacy Input class.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public string name { get; }
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }
        internal ButtonControl(string name) => this.name = name;

        /// <summary>Stand-in hooks: the host or a test presses and releases the control.</summary>
        public void Press() { if (!isPressed) { isPressed = true; wasPressedThisFrame = true; } }
        public void Release() { if (isPressed) { isPressed = false; wasReleasedThisFrame = true; } }
        internal void EndFrame() => wasPressedThisFrame = wasReleasedThisFrame = false;
        public float ReadValue() => isPressed ? 1 : 0;
    }

    public sealed class KeyControl : ButtonControl { internal KeyControl(string name) : base(name) { } }

    public sealed class Vector2Control
    {
        Vector2 value;
        public Vector2 ReadValue() => value;
        /// <summary>Stand-in hook: moves the pointer.</summary>
        public void Set(Vector2 v) => value = v;
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public enum Key
    {
        None, Space, Enter, Tab, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();
        readonly Dictionary<Key, KeyControl> keys = Enum.GetValues<Key>().Skip(1).ToDictionary(k => k, k => new KeyControl(ControlName(k)));

        static string ControlName(Key k)
        {
            string n = k.ToString();
            if (n.StartsWith("Digit")) return n.Substring(5);
            return char.ToLowerInvariant(n[0]) + n.Substring(1);
        }

        public KeyControl this[Key key] => keys[key];
        public KeyControl tabKey => keys[Key.Tab];
        internal IEnumerable<ButtonControl> allKeys => keys.Values;
        internal ButtonControl Find(string name) => keys.Values.FirstOrDefault(k => k.name == name);
    }

    public sealed class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl("leftButton");
        /// <summary>
        /// Only leftButton resolves here. Unity mouse paths such as rightButton or middleButton
        /// give null, so bindings to them read 0.
        /// </summary>
        internal ButtonControl Find(string name) => name == "leftButton" ? leftButton : null;
    }

    public enum InputActionType { Value, Button, PassThrough }
    enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputActionMap
    {
        public string name { get; }
        readonly List<InputAction> actions = new List<InputAction>();
        public InputActionMap(string name) => this.name = name;
        public bool enabled => actions.Any(a => a.enabled);
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actions.Add(action);
            return action;
        }
        public void Enable() { foreach (var a in actions) a.Enable(); }
        public void Disable() { foreach (var a in actions) a.Disable(); }
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction action;
            public bool performed => action.phase == InputActionPhase.Performed;
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }

        public struct CompositeSyntax
        {
            internal Binding composite;
            public CompositeSyntax With(string name, string binding) { composite.parts[name] = binding; return this; }
        }

        internal sealed class Binding
        {
            public string path, composite;
            public Dictionary<string, string> parts = new Dictionary<string, string>();
        }

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        InputActionPhase phase = InputActionPhase.Disabled;
        public event Action<CallbackContext> started, performed, canceled;
        readonly List<Binding> bindings = new List<Binding>();
        object value;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public InputAction AddBinding(string path) { bindings.Add(new Binding { path = path }); return this; }
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var b = new Binding { composite = composite };
            bindings.Add(b);
            return new CompositeSyntax { composite = b };
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
            value = null;
            InputState.actions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            bool inProgress = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            enabled = false;
            InputState.actions.Remove(this);
            value = null;
            if (inProgress) Raise(canceled);
            phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object v = value ?? Read();
            if (v is TValue t) return t;
            // A value of another type gives default here, and a Vector2 read as float gives its
            // length. Unity instead throws InvalidOperationException when the requested type
            // doesn't match the bound control's.
            if (typeof(TValue) == typeof(float) && v is Vector2 vec) return (TValue)(object)vec.magnitude;
            return default;
        }

        void Raise(Action<CallbackContext> handlers)
        {
            if (handlers == null) return;
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
                try { h(new CallbackContext { action = this }); } catch (Exception e) { Debug.LogException(e); }
        }

        static float Magnitude(object v) => v is Vector2 vec ? vec.magnitude : v is float f ? Math.Abs(f) : 0;

        object Read()
        {
            object best = null;
            foreach (var b in bindings)
            {
                object v;
                if (b.composite == "2DVector")
                {
                    float P(string part) => b.parts.TryGetValue(part, out var p) ? InputState.Button(p) : 0;
                    var vec = new Vector2(P("Right") - P("Left"), P("Up") - P("Down"));
                    v = vec.magnitude > 1 ? vec * (1 / vec.magnitude) : vec;
                }
                else if (b.composite == "1DAxis")
                    v = (b.parts.TryGetValue("Positive", out var pos) ? InputState.Button(pos) : 0) - (b.parts.TryGetValue("Negative", out var neg) ? InputState.Button(neg) : 0);
                else if (b.path == "<Mouse>/position") v = Mouse.current.position.ReadValue();
                else v = InputState.Button(b.path);
                if (best == null || Magnitude(v) > Magnitude(best)) best = v;
            }
            return best ?? 0f;
        }

        internal void Update()
        {
            object old = value, now = Read();
            value = now;
            bool changed = old == null ? Magnitude(now) > 0 : !Equals(old, now);
            bool actuated = Magnitude(now) > (type == InputActionType.Button ? 0.5f : 0);
            bool wasActuated = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            if (type == InputActionType.PassThrough)
            {
                if (changed) { phase = InputActionPhase.Performed; Raise(performed); }
                return;
            }
            if (actuated && !wasActuated)
            {
                phase = InputActionPhase.Started; Raise(started);
                phase = InputActionPhase.Performed; Raise(performed);
            }
            else if (actuated && changed && type == InputActionType.Value) Raise(performed);
            else if (!actuated && wasActuated) { phase = InputActionPhase.Canceled; Raise(canceled); phase = InputActionPhase.Waiting; }
        }
    }

    static class InputState
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();

        internal static float Button(string path)
        {
            var parts = path.Trim('<').Split(">/");
            ButtonControl c = parts[0] == "Keyboard" ? Keyboard.current.Find(parts[1]) : parts[0] == "Mouse" ? Mouse.current.Find(parts[1]) : null;
            return c?.ReadValue() ?? 0;
        }

        internal static void Update() { foreach (var a in actions.ToList()) if (a.enabled) a.Update(); }

        internal static void EndFrame()
        {
            foreach (var k in Keyboard.current.allKeys) k.EndFrame();
            Mouse.current.leftButton.EndFrame();
        }

        internal static void Reset() { actions.Clear(); Keyboard.current = new Keyboard(); Mouse.current = new Mouse(); }
    }
}

namespace UnityEngine
{
    using UnityEngine.InputSystem;

    public enum KeyCode { LeftArrow, RightArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public TouchPhase phase; }

    /// <summary>The legacy input class, reading the same devices as the input actions.</summary>
    public static class Input
    {
        static InputSystem.Controls.ButtonControl Key(KeyCode k) => Keyboard.current[Enum.Parse<Key>(k.ToString())];
        public static bool GetKeyUp(KeyCode k) => Key(k).wasReleasedThisFrame;
        /// <summary>Button 0 is the left mouse button, the only one the scripts read.</summary>
        public static bool GetMouseButton(int button) => Mouse.current.leftButton.isPressed;
        public static bool GetMouseButtonDown(int button) => Mouse.current.leftButton.wasPressedThisFrame;
        /// <summary>There is no touch screen on these machines.</summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }
}
