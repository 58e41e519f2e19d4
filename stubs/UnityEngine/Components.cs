// Stand-in for the Unity engine (not here): the built-in components, 2D contacts and sound.
// There is no renderer, no physics beyond velocity and contacts, and no sound device.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        /// <summary>Width over height of a 16:9 screen.</summary>
        public float aspect = 16f / 9f;

        /// <summary>The camera on the active object tagged MainCamera.</summary>
        public static Camera main => Engine.Active<Camera>().Find(c => c.CompareTag("MainCamera"));
    }

    public class Texture2D : Object
    {
        /// <summary>A blank texture: no pixels are kept.</summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            return new Sprite { bounds = new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size) };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
    }

    /// <summary>Moves its object by linearVelocity each frame; no gravity, no forces.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
    }

    /// <summary>Keeps the position its object has at the end of each frame.</summary>
    public class TrailRenderer : Component
    {
        internal readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount => positions.Count;

        public void Clear() => positions.Clear();
    }

    public abstract class Collider2D : Component
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public override Bounds bounds =>
            new Bounds(transform.position, new Vector3(size.x * transform.localScale.x, size.y * transform.localScale.y, 0f));
    }

    public class Collision2D
    {
        internal Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Component
    {
        /// <summary>No sound device here: the clip, position and volume go to the log.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
            Debug.Log($"Sound {clip.name} at ({position.x:0.00}, {position.y:0.00}), volume {volume:0.00}");
    }
}
