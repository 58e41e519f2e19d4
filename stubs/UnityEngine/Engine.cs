// Stand-in for the Unity engine (not here): the scene and the player loop that the engine runs
// itself, and the few calls a host needs that Unity has no public API for.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>A prefab stands outside the scene: no lifecycle, frames or contacts.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, true, true);

        /// <summary>Runs OnValidate, as the editor does when it loads an asset.</summary>
        public static void Validate(Object asset) => Send(asset, "OnValidate");

        /// <summary>
        /// One frame: Start where due, then physics (rigidbodies move, contacts begin), Update,
        /// LateUpdate, and the trails take their positions.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = Active<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours) StartOnce(behaviour);
            // Physics steps once per frame here, with the frame's scaled time, unlike Unity, which
            // steps it on a fixed timestep that can run zero or several times in one frame.
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.linearVelocity * Time.deltaTime);
            }
            BeginContacts();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeSelf))
            {
                StartOnce(behaviour);
                Send(behaviour, "Update");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeSelf)) Send(behaviour, "LateUpdate");
            foreach (TrailRenderer trail in Active<TrailRenderer>()) trail.positions.Add(trail.transform.position);
        }

        /// <summary>Empties the scene as unloading it does, and starts time over.</summary>
        public static void ClearScene()
        {
            // Only OnDisable is sent in this stub; Unity also sends OnDestroy to objects when
            // their scene unloads.
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>()) Send(behaviour, "OnDisable");
            scene.Clear();
            touching.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
        }

        internal static List<T> Active<T>() =>
            scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour)) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        internal static void Send(object target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void StartOnce(MonoBehaviour behaviour)
        {
            if (behaviour.started) return;
            behaviour.started = true;
            Send(behaviour, "Start");
        }

        private static void BeginContacts()
        {
            List<Collider2D> colliders = Active<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    // Only enter messages are sent, and neither side needs a Rigidbody2D; Unity
                    // also sends Stay and Exit messages, and reports contacts only when one side
                    // has a Rigidbody2D.
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendAll(a.gameObject, "OnTriggerEnter2D", b);
                        SendAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                        SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                    }
                }
            }
            touching = now;
        }

        private static void SendAll(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray()) Send(behaviour, message, arg);
        }
    }
}
