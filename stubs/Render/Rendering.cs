// Plain stand-in for Unity's rendering components (UnityEngine): keeps state, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            // Any name gets a shader, created on first request and reused afterwards, whereas
            // Unity's Shader.Find returns null for a shader it does not find.
            if (!_found.TryGetValue(name, out var s)) _found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        internal Renderer owner;
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { shader = source.shader; name = source.name; _floats = new Dictionary<string, float>(source._floats); }
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloatArray(string name, float[] values) => this.values[name] = values.Clone();
        public void SetVectorArray(string name, Vector4[] values) => this.values[name] = values.Clone();
        public float[] GetFloatArray(string name) => values.TryGetValue(name, out var v) && v is float[] f ? (float[])f.Clone() : null;
    }

    public class Renderer : Component
    {
        Material[] _mats = new Material[0];
        MaterialPropertyBlock _block;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get => _mats.Length > 0 ? _mats[0] : null;
            set { if (_mats.Length == 0) _mats = new Material[1]; _mats[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])_mats.Clone(); set => _mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        // Unity gives each renderer its own copies of its materials on first access of material(s).
        public Material material { get => Own(0); set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < _mats.Length; i++) Own(i); return (Material[])_mats.Clone(); }
            set => sharedMaterials = value;
        }
        Material Own(int i)
        {
            if (i >= _mats.Length || _mats[i] == null) return null;
            if (_mats[i].owner != this) _mats[i] = new Material(_mats[i]) { owner = this, name = _mats[i].name + " (Instance)" };
            return _mats[i];
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            foreach (var kv in properties.values) _block.values[kv.Key] = kv.Value;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            if (_block != null) foreach (var kv in _block.values) dest.values[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        /// <summary>
        /// An index outside the stored positions is ignored silently here, whereas Unity logs an
        /// error for it.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < _positions.Length) _positions[index] = position; }
        public Vector3 GetPosition(int index) => index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool _playing;
        float _t0;
        int _maxParticles = 1000;
        MinMaxCurve _startSpeed = 5f, _startLifetime = 5f;
        bool _loop = true;
        float _duration = 5f;
        Vector3 _shapePosition;
        float _shapeLength = 5f;

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps._maxParticles; set => ps._maxParticles = Math.Max(0, value); }
            public MinMaxCurve startSpeed { get => ps._startSpeed; set => ps._startSpeed = value; }
            public MinMaxCurve startLifetime { get => ps._startLifetime; set => ps._startLifetime = value; }
            public bool loop { get => ps._loop; set => ps._loop = value; }
            public float duration { get => ps._duration; set => ps._duration = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 position { get => ps._shapePosition; set => ps._shapePosition = value; }
            public float length { get => ps._shapeLength; set => ps._shapeLength = value; }
        }

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        // Playing: from Play until Stop, or until duration + lifetime have passed when not looping (scaled time).
        public bool isPlaying => _playing && (_loop || Time.time - _t0 < _duration + _startLifetime.constant);
        // Plain model of the default emission (10 per second, each living startLifetime), capped at maxParticles.
        public int particleCount => isPlaying ? Math.Min(_maxParticles, 1 + (int)(10f * Math.Min(Time.time - _t0, _startLifetime.constant))) : 0;

        public void Play(bool withChildren = true) => Set(withChildren, true);
        public void Stop(bool withChildren = true) => Set(withChildren, false);
        void Set(bool withChildren, bool play)
        {
            var all = new List<ParticleSystem> { this };
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) all.Add(ps);
            foreach (var ps in all)
            {
                if (play && ps.isPlaying) continue;
                ps._playing = play;
                ps._t0 = Time.time;
            }
        }
        void OnDisable() => _playing = false;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name == stateName || name.EndsWith("." + stateName) && stateName != "";
    }

    public class Animator : Behaviour
    {
        // Per layer: current state name, unscaled time it started and normalized time it started at.
        // Plain state: every state lasts 1 s and runs in unscaled time (as a menu animator set to UnscaledTime).
        string[] _state = new string[0];
        float[] _t0 = new float[0], _n0 = new float[0];
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // A negative layer plays on layer 0 here, whereas Unity, given -1, plays the first
            // state with that name on any layer.
            int l = Math.Max(0, layer);
            if (l >= _state.Length) { Array.Resize(ref _state, l + 1); Array.Resize(ref _t0, l + 1); Array.Resize(ref _n0, l + 1); }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (_state[l] == stateName) return;
                normalizedTime = 0f;
            }
            _state[l] = stateName;
            _t0[l] = Time.unscaledTime;
            _n0[l] = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            bool has = layerIndex >= 0 && layerIndex < _state.Length && _state[layerIndex] != null;
            float t = has ? _n0[layerIndex] + (Time.unscaledTime - _t0[layerIndex]) * speed : Time.unscaledTime * speed;
            return new AnimatorStateInfo { stateName = has ? _state[layerIndex] : "", length = 1f, normalizedTime = t };
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Perspective projection of a world point to pixels (z: distance in front of the camera).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)pixelWidth / pixelHeight;
            float x = v.x / (v.z * h * aspect), y = v.y / (v.z * h);
            return new Vector3((x * 0.5f + 0.5f) * pixelWidth, (y * 0.5f + 0.5f) * pixelHeight, v.z);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing here, whereas Unity draws a wire sphere in the Scene view in the current
        /// Gizmos.color.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
