// Stand-in for the engine's rendering: cameras, lights, shaders, textures, materials, renderers,
// meshes and particle systems keep their values and draw nothing; the screen is 1024 by 768. A
// camera sees straight ahead (+z from its place; its rotation is not applied), a pixel of the
// screen being PixelSize world units across, with the screen's centre at the camera's place. The
// physics finds colliders by distance, and a ray meets a collider's box, one world unit on a side
// around its object's place.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideAndDontSave
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            // The direction is kept as given, whereas the engine's Ray normalizes it; Meet's
            // distances here are therefore measured in lengths of this vector.
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in, whereas the engine's hit also reports the point, normal
        /// and distance of the hit.
        /// </summary>
        public Collider collider;
    }

    public class Collider : Component
    {
        // Where along the ray it enters this collider's box, if it does within distance.
        internal float? Meet(Ray ray, float distance)
        {
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            Vector3 place = transform.position;
            float[] centre = { place.x, place.y, place.z };
            float near = 0f, far = distance;
            for (int axis = 0; axis < 3; axis++)
            {
                float min = centre[axis] - 0.5f, max = centre[axis] + 0.5f;
                if (Mathf.Abs(direction[axis]) < 1e-6f)
                {
                    if (origin[axis] < min || origin[axis] > max)
                        return null;
                    continue;
                }
                float enter = (min - origin[axis]) / direction[axis], leave = (max - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(enter, leave));
                far = Mathf.Min(far, Mathf.Max(enter, leave));
                if (near > far)
                    return null;
            }
            return near;
        }
    }

    public static class Physics
    {
        // The colliders whose objects stand within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => (c.transform.position - position).magnitude <= radius).ToArray();
        }

        // The nearest collider, on a layer of layerMask, that the ray meets within distance.
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float? met = collider.Meet(ray, distance);
                if (met.HasValue && met.Value < nearest)
                {
                    nearest = met.Value;
                    hit.collider = collider;
                }
            }
            return hit.collider != null;
        }
    }

    public class Texture : Object
    {
    }

    // Nothing is drawn, so a texture keeps no pixels.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public int width { get; private set; }

        public int height { get; private set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            // A new texture every time, whereas the engine hands out textures from a pool that
            // ReleaseTemporary returns them to; here ReleaseTemporary does nothing.
            return new RenderTexture { width = width, height = height };
        }

        public static void ReleaseTemporary(RenderTexture texture)
        {
        }
    }

    public class Shader : Object
    {
        public bool isSupported
        {
            // Always true here, whereas the engine's answer depends on the device's graphics
            // support.
            get { return true; }
        }

        public static Shader Find(string name)
        {
            // A shader is made for any name, whereas the engine's Shader.Find gives null when no
            // shader has that name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material() : this(null)
        {
        }

        public Shader shader { get; set; }

        public HideFlags hideFlags { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // True only for properties set on this material, whereas the engine answers from the
            // shader's declared properties.
            return _properties.ContainsKey(propertyName);
        }

        private T Get<T>(string propertyName)
        {
            object value;
            return _properties.TryGetValue(propertyName, out value) && value is T ? (T)value : default(T);
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _properties[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            return Get<Texture>(propertyName);
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            _properties[propertyName] = vector;
        }

        public Vector4 GetVector(string propertyName)
        {
            return Get<Vector4>(propertyName);
        }

        public void SetColor(string propertyName, Color color)
        {
            _properties[propertyName] = (Vector4)color;
        }

        public Color GetColor(string propertyName)
        {
            return Get<Vector4>(propertyName);
        }

        public void SetFloat(string propertyName, float value)
        {
            _properties[propertyName] = value;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            _properties[propertyName + "_ST"] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            return Get<Vector2>(propertyName + "_ST");
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture destination, Material material, int pass)
        {
        }

        public static void BlitMultiTap(Texture source, RenderTexture destination, Material material, params Vector2[] offsets)
        {
        }
    }

    public class Renderer : Component
    {
        private Material[] _materials;

        public Material material
        {
            get { return materials[0]; }
            set { materials[0] = value; }
        }

        public Material[] materials
        {
            get { return _materials ?? (_materials = new[] { new Material() }); }
            set { _materials = value; }
        }

        // The renderer's first material; the stand-in keeps no separate instance of it.
        public Material sharedMaterial
        {
            get { return material; }
            set { material = value; }
        }

        public Bounds bounds { get; set; }

        public bool enabled { get; set; } = true;

        // Whether the engine has the renderer in view; it tells the object's scripts of a change.
        internal bool visible;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; } = new Mesh();
    }

    // A mesh: its points and their colours; the art is not here, so it has no points.
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Color[] colors { get; set; } = new Color[0];
    }

    public class MeshFilter : Component
    {
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public int cullingMask { get; set; } = -1;

        public DepthTextureMode depthTextureMode { get; set; }

        // The camera tagged as the main one: the first one named "Main Camera".
        public static Camera main
        {
            get
            {
                GameObject o = GameObject.Find("Main Camera");
                return o == null ? null : o.GetComponent<Camera>();
            }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // Only scales back to pixels, without the camera's place or PixelSize, whereas the
            // engine projects the point into the world through the camera.
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public const float PixelSize = 0.01f;

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0) * PixelSize;
            return new Ray(transform.position + offset, Vector3.forward);
        }
    }

    public class ParticleSystem : Component
    {
        public bool loop { get; set; }

        public float duration { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Playing lasts until Stop even without loop, whereas the engine's non-looping system
            // stops playing on its own.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        // A number from min to max.
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself is never returned, whereas the engine's
            // float Range includes max.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    // The engine's immediate-mode GUI: what is drawn is not shown anywhere.
    public static class GUI
    {
        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
        }
    }
}
