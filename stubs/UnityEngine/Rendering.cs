// Stand-in for the Unity engine: camera, assets, animator, UI and sound. Drawing, gizmos and sound
// only leave records that the host can read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Fixed, settable sizes here; Unity reads a camera's pixel size from the screen or target
        /// texture and does not let it be set.
        /// </summary>
        public int pixelWidth = 1920, pixelHeight = 1080;

        /// <summary>
        /// Takes the first enabled camera in the scene with no tag check, unlike Unity, which
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        float tanHalf => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float aspect => (float)pixelWidth / pixelHeight;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = (2f * pos.x / pixelWidth - 1f) * tanHalf * aspect, y = (2f * pos.y / pixelHeight - 1f) * tanHalf;
            // The ray starts at the camera's position; Unity starts it on the near clip plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        // For the host: where a world point shows on the screen (z: its depth).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * tanHalf * aspect) + 1f) / 2f * pixelWidth, (p.y / (p.z * tanHalf) + 1f) / 2f * pixelHeight, p.z);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component { }

    public class Material : Object
    {
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetInt(string key, int value) { ints[key] = value; }
        public int GetInt(string key) => ints.TryGetValue(key, out int v) ? v : 0;
        public void SetTexture(string key, Texture value) { textures[key] = value; }
        public Texture GetTexture(string key) => textures.TryGetValue(key, out Texture t) ? t : null;

        internal Material Copy() => new Material
        {
            name = name + "(Clone)", ints = new Dictionary<string, int>(ints), textures = new Dictionary<string, Texture>(textures)
        };
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string key, Color value) { values[key] = value; }
        public void SetMatrix(string key, Matrix4x4 value) { values[key] = value; }
        public void SetVector(string key, Vector4 value) { values[key] = value; }
    }

    // What one drawn mesh (or one instance) was drawn with: the renderer's record.
    public class DrawCall
    {
        public Mesh mesh;
        public Matrix4x4 matrix;
        public Material material;
        public int submesh, layer;
        public Dictionary<string, object> properties;
    }

    public static class Graphics
    {
        public static readonly List<DrawCall> calls = new List<DrawCall>();

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties)
        {
            calls.Add(new DrawCall
            {
                mesh = mesh, matrix = matrix, material = material, submesh = submeshIndex, layer = layer,
                properties = new Dictionary<string, object>(properties?.values ?? new Dictionary<string, object>())
            });
        }

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count) =>
            DrawMeshInstanced(mesh, submeshIndex, material, matrices, count, null, Rendering.ShadowCastingMode.On, true, 0);

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
            MaterialPropertyBlock properties, Rendering.ShadowCastingMode castShadows, bool receiveShadows, int layer)
        {
            // Shadow settings are ignored and any count is accepted, each instance becoming its
            // own DrawCall record, unlike Unity, which draws at most 1023 instances in one call.
            for (int i = 0; i < count; i++) DrawMesh(mesh, matrices[i], material, layer, null, submeshIndex, properties);
        }
    }

    public static class GL
    {
        public static bool invertCulling;
    }

    // A record of what the editor would draw.
    public class GizmoCall
    {
        public string kind;
        public Color color;
        public Vector3 from, to;
        public float radius;
    }

    public static class Gizmos
    {
        public static readonly List<GizmoCall> calls = new List<GizmoCall>();
        public static Color color = Color.white;

        static void Add(string kind, Vector3 from, Vector3 to, float radius) =>
            calls.Add(new GizmoCall { kind = kind, color = color, from = from, to = to, radius = radius });

        public static void DrawLine(Vector3 from, Vector3 to) => Add("line", from, to, 0f);
        public static void DrawSphere(Vector3 center, float radius) => Add("sphere", center, center, radius);
        public static void DrawWireSphere(Vector3 center, float radius) => Add("wire sphere", center, center, radius);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int playCount;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, since no clip is played; in Unity it turns false when
        /// the clip finishes. playCount has no Unity counterpart.
        /// </summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Straight lines between the keys, held flat past the ends.
        public float Evaluate(float time)
        {
            // Keyframes carry no tangents here; Unity's curve follows the key tangents between
            // keys rather than straight lines.
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class Animator : Behaviour
    {
        // Host-given clips: a state whose clip has a length ends after it, and its layer goes back to its first state.
        public List<AnimationClip> clips = new List<AnimationClip>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>(), firstStates = new Dictionary<int, string>();
        readonly Dictionary<int, float> times = new Dictionary<int, float>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(string stateName, int layer = 0)
        {
            if (!firstStates.ContainsKey(layer)) firstStates[layer] = stateName;
            states[layer] = stateName;
            times[layer] = 0f;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        AnimationClip Clip(string state) => clips.FirstOrDefault(c => c.name == state);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            states.TryGetValue(layerIndex, out string state);
            return new[] { new AnimatorClipInfo { clip = Clip(state) ?? new AnimationClip { name = state } } };
        }

        // Sends each clip event whose time passes to the components of this GameObject, disabled ones too.
        internal void Advance(float deltaTime)
        {
            foreach (int layer in states.Keys.ToList())
            {
                AnimationClip clip = Clip(states[layer]);
                if (clip == null || clip.length <= 0f) continue;
                float from = times[layer], to = from + deltaTime;
                times[layer] = to;
                foreach (AnimationEvent e in clip.events)
                    if (e.time > from && e.time <= to || e.time == 0f && from == 0f)
                        foreach (Component c in gameObject.components.ToList()) Host.Send(c, e.functionName);
                if (to >= clip.length && states[layer] == clip.name && times[layer] == to) Play(firstStates[layer], layer);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
