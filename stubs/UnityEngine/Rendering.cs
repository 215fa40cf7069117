// Stand-in for the Unity engine's rendering, particles and animation: they hold their values and
// draw, emit and animate nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public int renderQueue { get; set; } = 2000;

        public Material()
        {
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public bool HasProperty(string name)
        {
            return name == "_Color" || floats.ContainsKey(name) || colors.ContainsKey(name);
        }
    }

    public class Renderer : Component
    {
        Material shared;
        Material instance; // the copy this renderer made for itself, if any

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared; }
            set
            {
                if (!ReferenceEquals(value, instance)) instance = null;
                shared = value;
            }
        }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
                    shared = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        // Obsolete in Unity (startColor/endColor replace it), but still called.
        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    // Obsolete in Unity, but still called; kept here without an Obsolete attribute.
    public class GUIText : Behaviour
    {
        Material mat;

        public string text { get; set; } = string.Empty;

        public Material material
        {
            get { return mat ?? (mat = new Material()); }
            set { mat = value; }
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                // Unlike Unity, where reading an unknown state name gives null, this stub creates
                // a state with speed 1 for any name it has not seen and keeps it, so later reads
                // of that name get the same object.
                if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
                return state;
            }
        }

        /// <summary>
        /// Nothing is played here: the call only reports whether a clip is set, while Unity starts
        /// the clip playing.
        /// </summary>
        public bool Play() { return clip != null; }
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        Keyframe[] sorted;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])sorted.Clone(); }
            set
            {
                sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // Cubic Hermite between neighbouring keys, held at the end keys' values outside them.
        public float Evaluate(float time)
        {
            if (sorted.Length == 0) return 0f;
            var first = sorted[0];
            var last = sorted[sorted.Length - 1];
            if (time <= first.time) return first.value;
            if (time >= last.time) return last.value;
            int i = 1;
            while (sorted[i].time < time) i++;
            var k0 = sorted[i - 1];
            var k1 = sorted[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }

    public class PhysicMaterial : Object
    {
    }
}
