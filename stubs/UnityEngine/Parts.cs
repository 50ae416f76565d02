// Engine stand-in: Unity's rendering, audio, animation and physics parts. Unity's work is not rebuilt here: each keeps
// what the scripts set on it and reads back (DESIGN.md). There is no collision detection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader named as asked; Unity's Shader.Find returns null for a
        /// shader it does not know.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class Texture : Object
    {
        public int width = 64, height = 64;
    }
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D(string name) { this.name = name; }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = "Material"; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }

        T Get<T>(string key) { return props.TryGetValue(key, out var v) ? (T)v : default(T); }
        public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get<float>(propertyName); }
        public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
        public Color GetColor(string propertyName) { return props.ContainsKey(propertyName) ? Get<Color>(propertyName) : Color.white; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "_Offset"] = offset; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    }

    // A model's renderer; blank art gives it four material slots.
    public partial class Renderer : Component
    {
        Material[] _materials = { Blank(), Blank(), Blank(), Blank() };
        static Material Blank() { return new Material(Shader.Find("Diffuse")); }
        public bool enabled = true;
        public bool castShadows, receiveShadows;
        public Material material { get { return _materials[0]; } set { _materials[0] = value; } }
        public Material[] materials { get { return _materials; } set { _materials = value; } }

        internal override void CopyTo(Component clone, Func<object, object> remap)
        {
            var r = (Renderer)clone;
            r.enabled = enabled; r.castShadows = castShadows; r.receiveShadows = receiveShadows;
            r._materials = _materials.Select(m => m == null ? null : new Material(m)).ToArray();
        }
    }

    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f, farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (var r in Engine.roots.ToArray())
                    foreach (var c in r.GetComponentsInChildren<Camera>())
                        if (c.enabled && c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }
    }

    public partial class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;
        internal bool playing;
        internal float startedAt;
        // Plays for its clip's length of game time, or until stopped when it loops.
        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { playing = clip != null; startedAt = Time.time; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Does nothing here and leaves isPlaying as it was, where Unity plays the clip once
        /// through this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        /// <summary>
        /// Does nothing in this stub; Unity makes a temporary object at the point, plays the clip
        /// there and then destroys it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public static partial class AudioListener
    {
        public static float volume = 1f;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0 }
    public enum PlayMode { StopSameLayer = 0 }

    public sealed partial class AnimationEvent
    {
        public string functionName, stringParameter;
        public float time, floatParameter;
    }

    public partial class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        float _length;
        public WrapMode wrapMode;
        public AnimationClip(string name, float length) { this.name = name; _length = length; }
        public float length { get { return _length; } }
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public partial class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f, time;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        public float length { get { return clip.length; } }
    }

    // Keeps clips by name; the playing clip's time advances with game time and fires its events.
    public partial class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        internal AnimationState playing;

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name gets a new state with an empty clip of length zero, where
                // Unity's indexer returns null.
                if (!states.TryGetValue(name, out var s))
                    states[name] = s = new AnimationState { name = name, clip = new AnimationClip(name, 0f), wrapMode = wrapMode };
                return s;
            }
        }
        public void AddClip(AnimationClip clip, string newName) { var s = this[newName]; s.clip = clip; s.wrapMode = clip.wrapMode; }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            playing = this[animation];
            playing.time = 0f; playing.enabled = true;
            // Always true here, and the mode is ignored; Unity returns false when there is no such
            // animation to play.
            return true;
        }
        public void CrossFade(string animation) { if (playing == null || playing.name != animation || !playing.enabled) Play(animation); }
        /// <summary>
        /// The fade length is ignored and the new clip starts at once, where Unity blends the two
        /// clips over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation); }
        public bool isPlaying { get { return playing != null && playing.enabled; } }
        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

        internal override void CopyTo(Component clone, Func<object, object> remap)
        {
            var a = (Animation)clone;
            a.clip = clip; a.wrapMode = wrapMode; a.playAutomatically = playAutomatically;
            foreach (var s in states.Values) a.states[s.name] = new AnimationState { name = s.name, clip = s.clip, speed = s.speed, wrapMode = s.wrapMode, blendMode = s.blendMode, layer = s.layer };
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (var a in Engine.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Animation>()))
                if (a.enabled && a.isPlaying) a.Advance(dt);
        }

        void Advance(float dt)
        {
            var s = playing;
            float before = s.time;
            s.time += dt * s.speed;
            foreach (var e in s.clip.events.ToArray())
                if (e.time > before && e.time <= s.time || (before == 0f && e.time == 0f && s.time > 0f))
                    gameObject.SendMessage(e.functionName, e.stringParameter ?? (object)e.floatParameter, SendMessageOptions.DontRequireReceiver);
            var mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
            if (s.time >= s.length)
            {
                if (mode == WrapMode.Loop && s.length > 0f) s.time %= s.length;
                else if (mode != WrapMode.ClampForever && mode != WrapMode.Loop && mode != WrapMode.PingPong) { s.time = s.length; s.enabled = false; }
            }
        }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        /// <summary>
        /// The whole of force divided by mass goes into the velocity at once; Unity's default force
        /// mode applies it over one physics step, so at the default 0.02 s step Unity's change in
        /// velocity is 50 times smaller.
        /// </summary>
        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass; }
        /// <summary>
        /// The position is ignored, so no spin results; Unity also adds torque when the point is
        /// off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        public void AddExplosionForce(float force, Vector3 position, float radius) { AddExplosionForce(force, position, radius, 0f); }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards)
        {
            var d = transform.position - position;
            if (d.magnitude <= radius) AddForce((d.normalized + Vector3.up * upwards) * force * (1f - d.magnitude / Mathf.Max(radius, 0.0001f)));
        }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public partial class Collider : Component
    {
        public bool enabled = true;
    }

    public enum CollisionFlags { None = 0, Below = 4 }

    // Moves its transform by the motion it is given; only the host's flat ground is in its way: the motion stops
    // where the controller's bottom would go below it.
    public partial class CharacterController : Collider
    {
        public float height = 2f;
        public Vector3 center, velocity;
        public bool isGrounded;
        public CollisionFlags Move(Vector3 motion)
        {
            var position = transform.position + motion;
            float bottom = position.y + center.y - height / 2f;
            isGrounded = Host.Ground.HasValue && bottom <= Host.Ground.Value;
            if (isGrounded) position.y += Host.Ground.Value - bottom;
            velocity = Time.deltaTime > 0f ? (position - transform.position) / Time.deltaTime : Vector3.zero;
            transform.position = position;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public partial class TextMesh : Component
    {
        public string text = "";
    }

    public static partial class Physics
    {
        // There is no collision detection to tell what to ignore.
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
        public static void IgnoreLayerCollision(int a, int b) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { }

        // The colliders on active objects whose position lies within the radius.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Engine.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Collider>())
                .Where(c => c.enabled && Vector3.Distance(c.transform.position, position) <= radius).ToArray();
        }
    }
}
