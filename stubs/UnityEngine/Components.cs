// Stand-in for the Unity engine (not the engine itself): the components that the scripts use. They
// keep their state and play, draw and simulate nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// Plays no clip and only prints a line naming the object when AudioListener.volume is
        /// above zero, unlike Unity, which plays the source's clip.
        /// </summary>
        public void Play()
        {
            if (AudioListener.volume > 0) Console.WriteLine("(sound of " + name + ")");
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Mesh
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    // Keeps its parameters; plays no clip.
    public class Animator : Component
    {
        private Dictionary<string, float> values = new Dictionary<string, float>();

        internal override Component Copy(GameObject owner)
        {
            Animator copy = (Animator)base.Copy(owner);
            copy.values = new Dictionary<string, float>(values);
            return copy;
        }

        public bool GetBool(string name) => values.GetValueOrDefault(name) != 0;
        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => values[name] = value;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Empty here: nothing falls or moves, unlike Unity's Rigidbody, which gravity and forces
    /// drive.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    // Never raised: there is no collision solver.
    public class Collision
    {
        public GameObject gameObject;
    }

    public class Camera : Component
    {
        public static Camera main { get; private set; }
        public float fieldOfView = 60f;

        public Camera()
        {
            // The first Camera constructed becomes main whatever its tag, unlike Unity, which
            // takes an enabled camera tagged MainCamera.
            if (main is null) main = this;
        }

        // Perspective, looking along z without rotation: screen px from the bottom left.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float depth = p.z - c.z, half = HalfHeight(depth);
            return new Vector3(Screen.width / 2f + (p.x - c.x) / half * Screen.height / 2f,
                               Screen.height / 2f + (p.y - c.y) / half * Screen.height / 2f, depth);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            float half = HalfHeight(s.z);
            return new Vector3(c.x + (s.x - Screen.width / 2f) / (Screen.height / 2f) * half,
                               c.y + (s.y - Screen.height / 2f) / (Screen.height / 2f) * half, c.z + s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));

        private float HalfHeight(float depth) => depth * (float)Math.Tan(fieldOfView * Math.PI / 360);
    }

    public static class Physics
    {
        // Against the axis-aligned box colliders of shown objects on the mask's layers, nearest first;
        // a ray that starts inside a box does not hit it.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (BoxCollider box in Engine.All<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = ray.origin[axis], d = ray.direction[axis];
                    // Uses only the box's position and size, ignoring the rotation, scale and
                    // center that Unity's boxes honour.
                    float min = box.transform.position[axis] - box.size[axis] / 2, max = min + box.size[axis];
                    if (d == 0)
                    {
                        if (o < min || o > max) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance && enter < hit.distance)
                    hit = new RaycastHit { distance = enter, rigidbody = box.GetComponentInParent<Rigidbody>() };
            }
            return hit.distance <= maxDistance;
        }
    }
}
