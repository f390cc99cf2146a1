// Stand-in for the Unity engine's built-in components: Animator and Animation state that runs with time,
// AudioSource playback time, particle systems, lights, renderers and materials, colliders, rigid bodies,
// meshes. Nothing is drawn or simulated beyond what the project reads back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float start, len;
        /// <summary>
        /// Follows Time.time from when Play set the state, so Animator.speed has no effect; in
        /// Unity the speed scales a state's progress.
        /// </summary>
        public float normalizedTime { get { return len > 0 ? (Time.time - start) / len : 1f; } }
        public float length { get { return len; } }
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
        public int fullPathHash { get { return Animator.StringToHash(stateName ?? ""); } }
        /// <summary>
        /// Both hashes come from the whole stored name, so they are equal; in Unity the full path
        /// includes the layer name and the short name does not.
        /// </summary>
        public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
        public bool loop;
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public class RuntimeAnimatorController : Object { }

    /// <summary>Parameters, triggers and a current state per layer. There is no controller asset:
    /// Play/CrossFade set the state, which then runs its length (StateLengths, 1 s by default).</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly HashSet<string> triggers = new HashSet<string>();
        public readonly Dictionary<AvatarIKGoal, (Vector3 pos, float posWeight, Quaternion rot, float rotWeight)> ik = new Dictionary<AvatarIKGoal, (Vector3, float, Quaternion, float)>();
        public readonly Dictionary<string, float> StateLengths = new Dictionary<string, float>();
        readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        public float speed = 1f;
        public bool isInitialized { get { return isActiveAndEnabled; } }
        internal override void Copied() { base.Copied(); }

        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        /// <summary>
        /// This hash differs from Unity's; Play(int, …) maps back only hashes made here and
        /// otherwise takes the number's digits as the state name.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (var ch in name) h = h * 31 + ch; hashNames[h] = name; return h; } }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(hashNames.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime); }
        /// <summary>
        /// With no controller, nothing ever consumes a trigger: it stays set until ResetTrigger,
        /// whereas in Unity a transition that uses it clears it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool v) { parameters[name] = v; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public void SetFloat(string name, float v) { parameters[name] = v; }
        /// <summary>
        /// The damping time and delta are ignored and the value is set at once; Unity moves the
        /// parameter toward it over time.
        /// </summary>
        public void SetFloat(string name, float v, float damp, float dt) { parameters[name] = v; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
        public void Play(string state) { Play(state, -1, 0f); }
        public void Play(string state, int layer) { Play(state, layer, 0f); }
        public void Play(string state, int layer, float normalizedTime)
        {
            float len = StateLengths.TryGetValue(state, out var l) ? l : 1f;
            states[Math.Max(layer, 0)] = new AnimatorStateInfo { stateName = state, len = len, start = Time.time - normalizedTime * len };
        }
        /// <summary>
        /// Switches state at once with no blend, and IsInTransition always answers false, while
        /// Unity blends over the given duration.
        /// </summary>
        public void CrossFade(string state, float duration) { Play(state, -1, 0f); }
        public void CrossFade(string state, float duration, int layer) { Play(state, layer, 0f); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return states.TryGetValue(layer, out var s) ? s : new AnimatorStateInfo { stateName = "", start = 0, len = 0 };
        }
        public bool IsInTransition(int layer) { return false; }
        public void SetIKPosition(AvatarIKGoal g, Vector3 p) { var v = Get(g); v.pos = p; ik[g] = v; }
        public void SetIKPositionWeight(AvatarIKGoal g, float w) { var v = Get(g); v.posWeight = w; ik[g] = v; }
        public void SetIKRotation(AvatarIKGoal g, Quaternion r) { var v = Get(g); v.rot = r; ik[g] = v; }
        public void SetIKRotationWeight(AvatarIKGoal g, float w) { var v = Get(g); v.rotWeight = w; ik[g] = v; }
        (Vector3 pos, float posWeight, Quaternion rot, float rotWeight) Get(AvatarIKGoal g) { return ik.TryGetValue(g, out var v) ? v : (Vector3.zero, 0f, Quaternion.identity, 0f); }
    }

    /// <summary>Legacy animation: one clip played at a time, for its length.</summary>
    public class Animation : Behaviour
    {
        public float clipLength = 1f;
        float startedAt = -1;
        public string playing;
        public bool isPlaying { get { return startedAt >= 0 && Time.time - startedAt < clipLength; } }
        /// <summary>Plays the default clip: the one played last.</summary>
        public bool Play() { return Play(playing ?? "default"); }
        public bool Play(string name) { playing = name; startedAt = Time.time; return true; }
        public void Stop() { startedAt = -1; }
        public void Stop(string name) { if (playing == name) Stop(); }
        public void Rewind() { if (startedAt >= 0) startedAt = Time.time; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { RawName = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
    }

    public static class AudioListener { public static float volume = 1f; public static bool pause; }

    /// <summary>Playback position runs with time while playing, until the clip's length (or loops).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
        public float volume = 1f, pitch = 1f, spatialBlend;
        float pos;
        bool playing, paused;
        AudioClip playedClip;
        public readonly List<AudioClip> OneShots = new List<AudioClip>();
        public bool isPlaying { get { return playing && !paused; } }
        public float time { get { return pos; } set { pos = value; } }
        internal override void OnActiveChanged(bool on)
        {
            if (on) { Engine.FrameEnded -= Tick; Engine.FrameEnded += Tick; if (playOnAwake && clip && !playing) Play(); }
            else { Engine.FrameEnded -= Tick; playing = false; }
        }
        void Tick(float dt)
        {
            if (destroyed) { Engine.FrameEnded -= Tick; return; }
            if (!isPlaying || !clip) return;
            // Playback advances by the frame's scaled delta, so Time.timeScale slows or stops it
            // here; Unity's audio runs independently of timeScale.
            pos += dt * pitch;
            if (pos >= clip.length) { if (loop) pos = Mathf.Repeat(pos, clip.length); else { playing = false; pos = 0; } }
        }
        public void Play()
        {
            if (!isActiveAndEnabled) return;
            // A paused source resumes where it was; a stopped or finished one (or a new clip) starts from 0.
            if (!(playing && paused && playedClip == clip)) pos = 0;
            playedClip = clip; playing = clip; paused = false;
            Engine.FrameEnded -= Tick; Engine.FrameEnded += Tick;
        }
        /// <summary>
        /// The delay is ignored and playback starts at once.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// Only records the clip in OneShots; Unity plays it alongside the current sound, at the
        /// given volume.
        /// </summary>
        public void PlayOneShot(AudioClip c) { OneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float vol) { OneShots.Add(c); }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public void Stop() { playing = false; paused = false; pos = 0; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int maxParticles = 1000;
        public int particleCount { get; private set; }
        public bool playOnAwake = true;
        public EmissionModule emission { get { return new EmissionModule { owner = this }; } }
        internal bool emissionOn = true;
        public MainModule main { get { return new MainModule { owner = this }; } }
        public Color startColor = Color.white;
        public float startSize = 1f, startLifetime = 5f, startSpeed = 5f, duration = 5f;
        public bool loop = true;
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            // Only the flags change: nothing emits over time, so particleCount moves only through
            // Emit and Clear.
            isPlaying = true;
            if (withChildren) foreach (var ch in GetComponentsInChildren<ParticleSystem>(true)) if (ch != this) ch.isPlaying = true;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren) foreach (var ch in GetComponentsInChildren<ParticleSystem>(true)) if (ch != this) ch.isPlaying = false;
        }
        public void Pause() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        public void Emit(int count) { particleCount = Mathf.Min(maxParticles, particleCount + count); }
        public struct EmissionModule
        {
            internal ParticleSystem owner;
            public bool enabled { get { return owner.emissionOn; } set { owner.emissionOn = value; } }
        }
        public struct MainModule
        {
            internal ParticleSystem owner;
            public Color startColor { get { return owner.startColor; } set { owner.startColor = value; } }
            public bool loop { get { return owner.loop; } set { owner.loop = value; } }
            public int maxParticles { get { return owner.maxParticles; } set { owner.maxParticles = value; } }
        }
        public class Particle { }
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f;
        public LightType type = LightType.Directional;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader, never null, whereas Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { RawName = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader s) { shader = s; RawName = s ? s.name : "Material"; }
        public Material(Material m) { shader = m.shader; RawName = m.RawName; props = new Dictionary<string, object>(m.props); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { return props.TryGetValue(n, out var v) ? (float)v : 0f; }
        public void SetInt(string n, int v) { props[n] = (float)v; }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { return props.TryGetValue(n, out var v) ? (Color)v : Color.white; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public Vector4 GetVector(string n) { return props.TryGetValue(n, out var v) ? (Vector4)v : Vector4.zero; }
        public void SetMatrix(string n, Matrix4x4 m) { props[n] = m; }
        public Matrix4x4 GetMatrix(string n) { return props.TryGetValue(n, out var v) ? (Matrix4x4)v : Matrix4x4.identity; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { return props.TryGetValue(n, out var v) ? (Texture)v : null; }
        public void SetTextureOffset(string n, Vector2 o) { props[n + "_Offset"] = o; }
        public Vector2 GetTextureOffset(string n) { return props.TryGetValue(n + "_Offset", out var v) ? (Vector2)v : Vector2.zero; }
    }

    public class Renderer : Component
    {
        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        /// <summary>True while the bounds are in front of an enabled camera and overlap its view.</summary>
        public bool isVisible
        {
            get
            {
                if (!on || !gameObject.activeInHierarchy) return false;
                var b = bounds;
                foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
                {
                    var v = Enumerable.Range(0, 8).Select(i => cam.WorldToViewportPoint(new Vector3(
                        (i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z))).Where(p => p.z > 0).ToList();
                    if (v.Count > 0 && v.Min(p => p.x) <= 1 && v.Max(p => p.x) >= 0 && v.Min(p => p.y) <= 1 && v.Max(p => p.y) >= 0) return true;
                }
                return false;
            }
        }
        Material[] mats = { new Material(Shader.Find("Standard")) };
        bool shared = true;
        internal override void Copied() { mats = (Material[])mats.Clone(); shared = true; }
        public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
        public Material material
        {
            get { Own(); return mats[0]; }
            set { mats = new[] { value }; shared = false; }
        }
        public Material[] materials { get { Own(); return mats; } set { mats = value; shared = false; } }
        void Own() { if (shared) { mats = mats.Select(m => m ? new Material(m) : m).ToArray(); shared = false; } }
        public Bounds bounds
        {
            // A box at the object's position sized by its world scale, whatever the mesh; Unity's
            // bounds enclose the rendered mesh.
            get { var t = transform; return new Bounds(t.position, t.lossyScale); }
        }
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }

    public struct CombineInstance { public Mesh mesh; public Matrix4x4 transform; public int subMeshIndex; }
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public int vertexCount { get { return vertices.Length; } }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        /// <summary>
        /// mergeSubMeshes and each subMeshIndex are ignored; Unity honours both.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var tr = new List<int>(); var u = new List<Vector2>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                int b = v.Count;
                v.AddRange(c.mesh.vertices.Select(p => useMatrices ? c.transform.MultiplyPoint3x4(p) : p));
                tr.AddRange(c.mesh.triangles.Select(i => i + b));
                u.AddRange(c.mesh.uv);
            }
            vertices = v.ToArray(); triangles = tr.ToArray(); uv = u.ToArray();
        }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
    }
    /// <summary>
    /// mesh and sharedMesh return the same object here; in Unity reading mesh gives this filter its
    /// own copy.
    /// </summary>
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public virtual Bounds bounds { get { var t = transform; return new Bounds(t.TransformPoint(center), Vector3.Scale(t.lossyScale, size)); } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }
    public class BoxCollider : Collider { }
    /// <summary>
    /// The radius (and the capsule's height) do not shape the bounds: every collider kind uses the
    /// base box of center and size.
    /// </summary>
    public class SphereCollider : Collider { public float radius = 0.5f; }
    public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
    /// <summary>Added to an object, it takes the object's MeshFilter mesh; its bounds are that mesh's in the world.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh; public bool convex;
        internal override void Attach(GameObject go) { base.Attach(go); sharedMesh = go.GetComponent<MeshFilter>()?.sharedMesh; }
        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null || sharedMesh.vertexCount == 0) return base.bounds;
                var w = sharedMesh.vertices.Select(transform.TransformPoint).ToList();
                var min = new Vector3(w.Min(p => p.x), w.Min(p => p.y), w.Min(p => p.z));
                var max = new Vector3(w.Max(p => p.x), w.Max(p => p.y), w.Max(p => p.z));
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
        public Vector3 relativeVelocity;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    /// <summary>Body state only: forces add to the velocity, nothing integrates (the host moves bodies).</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        // As in Unity, a force changes the velocity only at the next physics step (after FixedUpdate).
        Vector3 pending;
        static readonly List<Rigidbody> pushed = new List<Rigidbody>();
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: pending += f * Time.fixedDeltaTime / mass; break;
                case ForceMode.Acceleration: pending += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: pending += f / mass; break;
                default: pending += f; break;
            }
            if (!pushed.Contains(this)) pushed.Add(this);
        }
        internal static void Simulate()
        {
            foreach (var rb in pushed) { if (rb && !rb.isKinematic) rb.velocity += rb.pending; rb.pending = Vector3.zero; }
            pushed.Clear();
        }
        /// <summary>
        /// The position is ignored, so no turning force arises, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force) { AddForce(f, mode); }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray.origin, ray.direction, out hit, maxDistance); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, maxDistance); }
        public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray.origin, ray.direction, out _, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(origin, direction, out _, maxDistance); }
        /// <summary>
        /// The layer mask is dropped in every overload that takes one, and the test is against
        /// axis-aligned bounds, not the collider's shape.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { return Raycast(origin, direction, out hit, maxDistance); }
        /// <summary>Against the bounds of every enabled collider in the scene; the nearest hit wins.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            var ray = new Ray(origin, direction);
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled) continue;
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < hit.distance)
                    hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hit.collider != null;
        }
    }
}
