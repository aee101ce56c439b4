// Stands in for Unity's built-in components (Camera, renderers, colliders, CanvasGroup, TextMesh, Animator, Animation,
// particles, AudioSource) as plain value holders, plus Physics and Gizmos.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f, orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main
        {
            get { return Runtime.FindAll(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
        // Screen and world coordinates coincide in the stand-in.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, Vector3.forward); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// The getter returns the shared material itself, unlike Unity, which gives the renderer
        /// its own copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Collider : Component { public bool enabled = true; }
    public sealed class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public sealed class TextMesh : Component { public string text = ""; }

    public struct AnimatorStateInfo
    {
        // No animation controller runs here: every state is reached at once.
        public bool IsName(string name) { return true; }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed = 1f;
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
        /// <summary>
        /// Ignored, so no transition fires.
        /// </summary>
        public void SetTrigger(string name) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        /// <summary>
        /// Ignored in this stub.
        /// </summary>
        public void ForceStateNormalizedTime(float normalizedTime) { }
        public void Rebind() { ints.Clear(); }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public void AddClip(AnimationClip clip, string newName) { }
    }

    public sealed class ParticleSystem : Component { public float duration = 5f; }
    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public void Emit() { }
    }
    public sealed class EllipsoidParticleEmitter : ParticleEmitter { }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;
        public bool isPlaying { get { return playing && !paused; } }
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = paused = false; }
        public void Pause() { paused = playing; }
        public void UnPause() { paused = false; }
    }

    public static class Physics
    {
        // The ray hits the nearest enabled box collider of an active object that it passes through (boxes unrotated,
        // centred on their object).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            // Only box colliders are tested, and scale is ignored, unlike Unity, which tests every
            // collider type.
            foreach (BoxCollider c in Runtime.FindAll(typeof(BoxCollider), false))
            {
                Vector3 p = c.transform.position, o = ray.origin, d = ray.direction;
                float near = 0, far = float.MaxValue;
                if (c.enabled && Slab(o.x, d.x, p.x, c.size.x, ref near, ref far) && Slab(o.y, d.y, p.y, c.size.y, ref near, ref far)
                    && Slab(o.z, d.z, p.z, c.size.z, ref near, ref far) && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { collider = c, point = o + d * near };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Slab(float o, float d, float centre, float size, ref float near, ref float far)
        {
            if (d == 0) return System.Math.Abs(o - centre) <= size / 2;
            float t1 = (centre - size / 2 - o) / d, t2 = (centre + size / 2 - o) / d;
            near = System.Math.Max(near, System.Math.Min(t1, t2));
            far = System.Math.Min(far, System.Math.Max(t1, t2));
            return near <= far;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing in this stub.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
