// Stand-in for the Unity engine: UnityEvents, the uGUI widgets, the event system and TextMeshPro.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call stored with the event, as the Inspector wires it: a target, a method and an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public Object objectArgument;
        public float floatArgument;
        public int intArgument;
        public string stringArgument;
        public int argumentKind;

        internal object Argument => argumentKind switch { 1 => floatArgument, 2 => intArgument, 3 => stringArgument, _ => objectArgument };
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in hook: wires a target's method the way the Inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            var call = new PersistentCall { target = target, methodName = methodName, hasArgument = argument != null };
            switch (argument)
            {
                case float f: call.floatArgument = f; call.argumentKind = 1; break;
                case int i: call.intArgument = i; call.argumentKind = 2; break;
                case string s: call.stringArgument = s; call.argumentKind = 3; break;
                case Object o: call.objectArgument = o; break;
            }
            persistentCalls.Add(call);
        }

        protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (var call in persistentCalls.ToList())
            {
                if (call.target == null) continue;
                var method = call.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .First(m => m.Name == call.methodName && m.GetParameters().Length == (call.hasArgument || hasDynamic ? 1 : 0));
                var args = method.GetParameters().Length == 0 ? null : new[] { call.hasArgument ? call.Argument : dynamicArgument };
                try { method.Invoke(call.target, args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokePersistent(null, false);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(arg0, true);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>Stand-in for the pointer's raycast: the UI object under the pointer, if any.</summary>
        public GameObject pointerOverObject;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public bool IsPointerOverGameObject() => pointerOverObject != null;
        /// <summary>
        /// The pointerId is ignored here, so every pointer reports the one pointerOverObject, while
        /// Unity checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
        internal override void OnEngineEnable() => current = this;
        internal override void OnEngineDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Image : Graphic { public Sprite sprite; }
    public class Text : Graphic { public string text = ""; }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Stand-in for a pointer click: the button is selected and its onClick runs.</summary>
        public void Click()
        {
            if (!isActiveAndEnabled || !interactable) return;
            Select();
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue, maxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();
        float current;
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }
    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public TMP_InputValidator inputValidator;
        public int caretPosition;

        public void ActivateInputField() => Select();

        /// <summary>Stand-in for typing: each character goes through the validator, as the field does.</summary>
        public void Type(string characters)
        {
            foreach (char c in characters)
            {
                if (inputValidator != null) { string t = text; int pos = caretPosition; inputValidator.Validate(ref t, ref pos, c); text = t; caretPosition = pos; }
                else { text = text.Insert(Mathf.Min(caretPosition, text.Length), c.ToString()); caretPosition++; }
            }
        }
    }

    /// <summary>
    /// A plain field here, so setting it raises no onValueChanged, unlike TMP_Dropdown, whose value
    /// setter raises it when the value changes.
    /// </summary>
    public class TMP_Dropdown : Selectable { public int value; }
}
