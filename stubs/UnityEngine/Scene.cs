// Stand-in for Unity's scene components: Transform, Camera, physics, renderers, lights, particles, Animator and audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal override void CopyFrom(Component c)
        {
            var t = (Transform)c;
            (localPosition, localRotation, localScale) = (t.localPosition, t.localRotation, t.localScale);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var (pos, rot) = (position, rotation);
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) (position, rotation) = (pos, rot);
            Refresh();
        }

        internal void Refresh()
        {
            foreach (var b in GetComponentsInChildren<Behaviour>(true)) b.Refresh();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5;
        public bool orthographic;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The projection is always orthographic, even when orthographic is false, while Unity
            // would use fieldOfView for a perspective camera.
            var h = orthographicSize;
            var w = h * Screen.width / Screen.height;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * w, (p.y / Screen.height * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default;
            var dir = direction.normalized;
            // Only enabled BoxColliders on active objects are tested, with no distance limit or
            // layer mask, while Unity tests every collider type and accepts both.
            foreach (var c in Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled))
                if (c.Hit(origin, dir, out var d, out var n) && (hit.collider == null || d < hit.distance))
                    hit = new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c };
            return hit.collider != null;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        // Ray against the box in its own space, slab by slab.
        internal bool Hit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            var o = transform.InverseTransformPoint(origin) - center;
            var d = transform.InverseTransformPoint(origin + dir) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var axis = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, half = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
                var ax = i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
                if (Math.Abs(di) < 1e-9) { if (Math.Abs(oi) > half) { distance = 0; normal = default; return false; } continue; }
                float t1 = (-half - oi) / di, t2 = (half - oi) / di;
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = di > 0 ? -ax : ax; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            normal = (transform.rotation * axis).normalized;
            return near <= far && near >= 0;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;

        internal void Step(float dt)
        {
            transform.position += velocity * dt;
            velocity += Physics.gravity * dt;
            if (angularVelocity.magnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        public Material material = new Material();
        internal override void CopyFrom(Component c) => material = new Material { color = material.color };
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Once set, isPlaying stays true, since nothing stops the system, while Unity's becomes
        /// false when the system finishes or is stopped.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    // A clip's event: at time seconds after its trigger, functionName(stringParameter) on the animator's object.
    public class AnimationEvent
    {
        public float time;
        public string functionName, stringParameter;
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, AnimationEvent[]> clips = new Dictionary<string, AnimationEvent[]>();

        public void SetTrigger(string name)
        {
            // The trigger here directly schedules the named clip's events, and a name with no clip
            // does nothing; Unity instead sets a trigger parameter on the Animator's state
            // machine.
            if (!clips.TryGetValue(name, out var events)) return;
            foreach (var e in events)
                Frames.At(Time.time + e.time, () => { if (this && gameObject.activeInHierarchy) SendMessage(e.functionName, e.stringParameter); });
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // The sound device: playing prints the clip's name.
    public class AudioSource : Behaviour
    {
        float end;
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public bool isPlaying => loop ? end > 0 : Time.time < end;

        public void Play()
        {
            // A null clip throws here, and pitch does not change the end time; Unity's Play does
            // not throw when no clip is set, and its playback time depends on pitch.
            end = Time.time + clip.length;
            Console.WriteLine("Sound: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop() => end = 0;
    }
}

namespace UnityEngine
{
    // Named by UniRx's trigger signatures; nothing here raises them.
    public class Collision { }
    public class Collision2D { }
    public class Collider2D : Component { }
    public class Joint2D : Component { }
}
