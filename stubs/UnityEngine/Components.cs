// Stands in for the engine's built-in components and assets: renderers, sprites, materials,
// Animator, ParticleSystem, Camera, colliders and Physics.Raycast, ScriptableObject, TextAsset.
using System;
using System.Linq;

namespace UnityEngine
{
    // Art is never drawn: a sprite is a named blank.
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material argSource) { name = argSource.name; mainTextureOffset = argSource.mainTextureOffset; color = argSource.color; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type argType) => (ScriptableObject)Activator.CreateInstance(argType, true);
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string argText) { text = argText; }
        public string text { get; internal set; }
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        // As in the engine, reading material gives this renderer its own copy.
        public Material material
        {
            // When no material is set, a blank one named after the renderer is made; there is no
            // shared material for it to copy.
            get { if (_material == null) _material = new Material { name = name + " (Instance)" }; return _material; }
            set => _material = value;
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    // Triggers are recorded, not animated.
    public class Animator : Behaviour
    {
        public string LastTrigger { get; private set; }
        public float speed { get; set; } = 1;
        public void SetTrigger(string argName) { LastTrigger = argName; }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule { public float duration; }
        public MainModule main = new MainModule { duration = 1 };
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        /// <summary>
        /// Nothing is emitted, and isPlaying stays true until Stop whatever main.duration says; the
        /// engine's non-looping system stops by itself when its run ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // Orthographic, honouring its transform. A camera added to an object whose transform is untouched
    // is set to look straight down on the board (x/z plane, centred on cell 2.5, 2.5).
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 6;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = Color.black;
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;

        public Camera()
        {
            var t = gameObject?.transform;
            if (t != null && t.localPosition == Vector3.zero && t.localRotation.w == 1)
            {
                t.position = new Vector3(2.5f, 10, 2.5f);
                t.rotation = Quaternion.Euler(90, 0, 0);
            }
        }

        /// <summary>
        /// Falls back to any enabled camera when none is tagged MainCamera; the engine's
        /// Camera.main gives null then.
        /// </summary>
        public static Camera main => Engine.FindAll(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.CompareTag("MainCamera") ? 0 : 1).FirstOrDefault();

        public Vector3 ScreenToWorldPoint(Vector3 argScreen)
        {
            float h = orthographicSize * 2, w = h * aspect;
            var local = new Vector3((argScreen.x / Screen.width - 0.5f) * w, (argScreen.y / Screen.height - 0.5f) * h, argScreen.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 argWorld)
        {
            var local = Quaternion.Inverse(transform.rotation) * (argWorld - transform.position);
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3((local.x / w + 0.5f) * Screen.width, (local.y / h + 0.5f) * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 argScreen) => new Ray(ScreenToWorldPoint(new Vector3(argScreen.x, argScreen.y, nearClipPlane)), transform.forward);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only BoxCollider overrides this, so Physics.Raycast here never hits any other kind of
        /// collider, unlike the engine.
        /// </summary>
        internal virtual bool Intersect(Ray argRay, out float argDistance) { argDistance = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the box's local space; the ray parameter is the same there as in the world.
        internal override bool Intersect(Ray argRay, out float argDistance)
        {
            var o = transform.InverseTransformPoint(argRay.origin);
            var d = transform.InverseTransformPoint(argRay.origin + argRay.direction) - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, cs = { center.x, center.y, center.z }, ss = { size.x, size.y, size.z };
            argDistance = 0;
            for (int i = 0; i < 3; i++)
            {
                float min = cs[i] - ss[i] / 2, max = cs[i] + ss[i] / 2;
                if (Math.Abs(ds[i]) < 1e-7f) { if (os[i] < min || os[i] > max) return false; continue; }
                float t1 = (min - os[i]) / ds[i], t2 = (max - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0) return false;
            // A ray starting inside the box hits at distance 0, whereas the engine's raycast does
            // not report a collider that contains its origin.
            argDistance = Math.Max(near, 0);
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static bool Raycast(Ray argRay, out RaycastHit argHit) => Raycast(argRay, out argHit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray argRay, out RaycastHit argHit, float argMaxDistance) => Raycast(argRay, out argHit, argMaxDistance, DefaultRaycastLayers);
        // Colliders of active objects on the layer mask; the nearest hit wins.
        public static bool Raycast(Ray argRay, out RaycastHit argHit, float argMaxDistance, int argLayerMask)
        {
            argHit = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Engine.FindAll(typeof(Collider)))
            {
                if (!c.enabled || (argLayerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(argRay, out float distance) && distance <= argMaxDistance && distance < best)
                {
                    best = distance;
                    argHit = new RaycastHit { collider = c, distance = distance, point = argRay.GetPoint(distance) };
                }
            }
            return argHit.collider != null;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    // Only named by a using directive in the game; the namespace needs a member.
    public sealed class Tilemap : Component { }
}
