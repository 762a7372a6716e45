// Stand-in for the Unity engine: rendering components that only hold values, the camera's
// screen/world conversions, particle systems and the animator with its clip events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; foreach (var c in source.colors) colors[c.Key] = c.Value; }
        public Color color { get => GetColor("_BaseColor"); set => SetColor("_BaseColor", value); }
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.white;
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = Array.Empty<Material>();
        [NonSerialized] Material[] instances;
        public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
        public Material[] materials
        {
            get { return instances ??= sharedMaterials.Select(m => new Material(m)).ToArray(); }
            set { instances = value; }
        }
        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public Vector3 GetPosition(int index) => points[index];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        internal override void OnEngineEnable() { if (playOnAwake) Play(); }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int pixelWidth = 1920, pixelHeight = 1080;
        public static Camera main => Engine.LiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float TanHalf => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)pixelWidth / pixelHeight;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = local.x / (local.z * TanHalf * Aspect), y = local.y / (local.z * TanHalf);
            return new Vector3((x + 1) / 2 * pixelWidth, (y + 1) / 2 * pixelHeight, local.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / pixelWidth * 2 - 1, y = position.y / pixelHeight * 2 - 1;
            // The ray starts at the camera's position here, while Unity starts a perspective
            // camera's ray on its near clip plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x * TanHalf * Aspect, y * TanHalf, 1));
        }
    }

    /// <summary>
    /// Keeps its parameters and state. Clip events are clip data: at each animation update, a clip starts
    /// when its parameter was turned on (a bool), fired (a trigger) or set to its value (an int) since
    /// the last update, and after the clip's time the named method is called on the object's scripts;
    /// a bool found off stops its clips.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        public class ClipEvent
        {
            public string parameter, method;
            public float time;
            public int value;
            public bool anyValue = true;
        }

        public float speed = 1;
        public List<ClipEvent> clipEvents = new List<ClipEvent>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> changed = new HashSet<string>(), wasOn = new HashSet<string>();
        [NonSerialized] readonly List<(ClipEvent clip, float at)> playing = new List<(ClipEvent, float)>();

        /// <summary>The state last started with Play.</summary>
        public string currentState { get; private set; }

        /// <summary>Stand-in hook: the scene code attaches the clip events an animation would fire.</summary>
        public Animator AddClipEvent(string parameter, string method, float time, int? value = null)
        {
            clipEvents.Add(new ClipEvent { parameter = parameter, method = method, time = time, value = value ?? 0, anyValue = value == null });
            return this;
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => changed.Add(name);
        public void SetInteger(string name, int value) { parameters[name] = value; changed.Add(name); }
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// A parameter that was never set reads as false here, and as 0 in the two getters below,
        /// with no message, while Unity logs a warning that the parameter does not exist.
        /// </summary>
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        /// <summary>
        /// Only stateName is used here; layer and normalizedTime are ignored, while Unity uses them
        /// to pick the layer and the start time within the state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; playing.Clear(); }
        /// <summary>
        /// Does nothing here, while Unity's StopPlayback leaves the recorder's playback mode.
        /// </summary>
        public void StopPlayback() { }

        bool IsBool(string name) => parameters.TryGetValue(name, out var v) && v is bool;

        /// <summary>The animation update, once a frame after the scripts' Update.</summary>
        internal void UpdateClips()
        {
            foreach (var clip in clipEvents)
            {
                bool start = IsBool(clip.parameter)
                    ? GetBool(clip.parameter) && !wasOn.Contains(clip.parameter)
                    : changed.Contains(clip.parameter) && (clip.anyValue || GetInteger(clip.parameter) == clip.value);
                if (start && speed > 0) playing.Add((clip, Time.time + clip.time / speed));
            }
            playing.RemoveAll(p => IsBool(p.clip.parameter) && !GetBool(p.clip.parameter));
            changed.Clear();
            foreach (var p in playing.Where(p => p.at <= Time.time).ToList())
            {
                playing.Remove(p);
                if (isActiveAndEnabled) Engine.SendMessage(gameObject, p.clip.method, null);
            }
            wasOn.Clear();
            foreach (var p in parameters) if (p.Value is bool b && b) wasOn.Add(p.Key);
        }
    }
}
