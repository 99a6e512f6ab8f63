// Stand-in for the engine's graphics side (UnityEngine, UnityEngine.UI): textures, meshes,
// materials and renderers hold their data and draw nothing; Animator keeps its parameters;
// ParticleSystem, AnimationCurve, CanvasGroup, Camera with its projection, and Gizmos, which
// draws nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    /// <summary>
    /// One submesh and one UV channel.
    /// </summary>
    public sealed class Mesh : Object
    {
        private List<Vector3> _vertices = new List<Vector3>();
        private List<Vector3> _normals = new List<Vector3>();
        private List<Vector4> _uvs = new List<Vector4>();
        private List<int> _triangles = new List<int>();

        public Vector3[] vertices => _vertices.ToArray();
        public Vector3[] normals => _normals.ToArray();
        public int[] triangles => _triangles.ToArray();

        public int[] GetTriangles(int submesh) => triangles;

        public void GetUVs(int channel, List<Vector4> uvs)
        {
            uvs.Clear();
            uvs.AddRange(_uvs);
        }

        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToList();
        public void SetNormals(List<Vector3> inNormals) => _normals = inNormals.ToList();
        public void SetTriangles(List<int> inTriangles, int submesh) => _triangles = inTriangles.ToList();
        public void SetUVs(int channel, List<Vector4> uvs) => _uvs = uvs.ToList();
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
        public void SetVector(string name, Vector4 value) => _vectors[name] = value;
        public Vector4 GetVector(string name) => _vectors.GetValueOrDefault(name);
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public int positionCount;
    }

    /// <summary>
    /// Keeps the parameters that are set; a trigger stays set, as nothing here consumes it.
    /// </summary>
    public class Animator : Behaviour
    {
        [System.NonSerialized]
        private Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        [System.NonSerialized]
        private Dictionary<int, float> _floats = new Dictionary<int, float>();

        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => hash * 31 + c);

        public void SetTrigger(int id) => _bools[id] = true;
        public void SetBool(int id, bool value) => _bools[id] = value;
        public void SetFloat(int id, float value) => _floats[id] = value;
        public bool GetBool(int id) => _bools.GetValueOrDefault(id);
        public float GetFloat(int id) => _floats.GetValueOrDefault(id);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets the flag: no particles are emitted, and isPlaying never turns false again,
        /// while Unity's system emits particles and stops playing once a non-looping run ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Evaluates linearly between its keys, holding the end values beyond them.
    /// </summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys.OrderBy(k => k.time).ToArray();
        }

        /// <summary>
        /// Joins keys by straight lines, where Unity interpolates with each key's tangents. Before
        /// the first key or past the last, the end value is held. For example, with keys (0,0) and
        /// (1,2), time 0.5 finds next = 1 and lerps to 1, while time 3 finds no later key (-1) and
        /// gives the last value, 2.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            int next = System.Array.FindIndex(keys, k => k.time > time);
            if (next <= 0)
            {
                return next == 0 ? keys[0].value : keys[keys.Length - 1].value;
            }
            Keyframe a = keys[next - 1];
            Keyframe b = keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    /// <summary>
    /// A perspective camera looking along its forward axis, seeing the stand-in's fixed screen.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera.
        /// </summary>
        public static Camera main => EngineHost.Objects
            .Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = System.MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * position.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((position.x * 2 - 1) * halfWidth, (position.y * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>
        /// A ray from the camera through the screen pixel, starting on the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 onNearPlane = ViewportToWorldPoint(new Vector3(pos.x / Screen.width, pos.y / Screen.height, nearClipPlane));
            return new Ray(onNearPlane, onNearPlane - transform.position);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The base of UI components that show something.
    /// </summary>
    public abstract class Graphic : MonoBehaviour
    {
    }
}
