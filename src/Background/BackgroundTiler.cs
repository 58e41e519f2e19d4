/*
 * Keeps a fixed set of copies of one background prefab stacked vertically behind the camera, so
 * the backdrop never runs out. Awake measures a tile and spawns the copies as children. Start and
 * Reset lay them out in a column around the camera. Each LateUpdate shifts every copy by the
 * camera's vertical movement times the parallax factor, then WrapTiles recycles copies that drift
 * too far above or below the camera. _lastCameraY links one frame to the next, so it must be
 * rebased whenever the tiles are laid out again, or the next frame applies a stale jump.
 */
using UnityEngine;

namespace Alvitec.Background
{
    /// <summary>
    /// Creates an infinite tiling background that loops vertically.
    /// Uses multiple instances of the same prefab for seamless wrapping.
    /// </summary>
    public class BackgroundTiler : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private GameObject backgroundPrefab;
        [SerializeField] private Transform cameraTransform;

        [Header("Tiling")]
        [Tooltip("Height of one background tile (auto-detected from SpriteRenderer if 0)")]
        [SerializeField] private float tileHeight;
        [Tooltip("Number of background instances to use (2-3 recommended)")]
        [Range(2, 5)]
        [SerializeField] private int instanceCount = 3;

        [Header("Parallax")]
        [Tooltip("1 = moves with camera, 0 = static, 0.5 = half speed parallax")]
        [Range(0f, 1f)]
        [SerializeField] private float parallaxFactor = 1f;

        [Header("Positioning")]
        [Tooltip("Z position for background (should be behind everything)")]
        [SerializeField] private float zPosition = 10f;

        private GameObject[] _instances;
        /// <summary>
        /// Span of the whole column (tileHeight × instanceCount). A wrapped tile jumps by this much
        /// so it lands past the opposite end; for example, 10-unit tiles × 3 copies give 30.
        /// </summary>
        private float _totalHeight;
        /// <summary>
        /// Camera Y at the previous LateUpdate, used to turn the camera's absolute position into a
        /// per-frame delta.
        /// </summary>
        private float _lastCameraY;

        private void Awake()
        {
            if (backgroundPrefab == null)
            {
                Debug.LogError("BackgroundTiler: No background prefab assigned!");
                // Leaving _instances null here makes LateUpdate and InitialPositionTiles do
                // nothing.
                return;
            }

            // Auto-detect tile height from prefab
            if (tileHeight <= 0f)
            {
                tileHeight = GetPrefabHeight(backgroundPrefab);
            }

            // Must follow height detection, since _totalHeight is derived from tileHeight.
            _totalHeight = tileHeight * instanceCount;
            CreateInstances();
        }

        private void Start()
        {
            if (cameraTransform != null)
            {
                // Seeds the delta baseline so the first LateUpdate does not treat the camera's
                // whole distance from zero as movement.
                _lastCameraY = cameraTransform.position.y;
            }
            InitialPositionTiles();
        }

        private void LateUpdate()
        {
            if (cameraTransform == null || _instances == null) return;

            // Apply parallax
            float cameraDeltaY = cameraTransform.position.y - _lastCameraY;
            _lastCameraY = cameraTransform.position.y;

            // With factor 1 the tiles move exactly with the camera and look fixed on screen. With
            // 0.5, a 2-unit camera rise lifts the tiles 1 unit, so the backdrop appears to slide
            // down 1 unit.
            float parallaxOffset = cameraDeltaY * parallaxFactor;

            for (int i = 0; i < _instances.Length; i++)
            {
                Vector3 pos = _instances[i].transform.position;
                pos.y += parallaxOffset;
                _instances[i].transform.position = pos;
            }

            // Update positions to keep tiling
            WrapTiles();
        }

        private void CreateInstances()
        {
            _instances = new GameObject[instanceCount];

            for (int i = 0; i < instanceCount; i++)
            {
                // Copies are parented to this object, so they are grouped under it and destroyed
                // with it.
                _instances[i] = Instantiate(backgroundPrefab, transform);
                _instances[i].name = $"Background_{i}";
            }
        }

        private void InitialPositionTiles()
        {
            if (_instances == null || cameraTransform == null) return;

            float camY = cameraTransform.position.y;
            float camX = cameraTransform.position.x;

            // Position tiles contiguously, centered on camera
            float startY = camY - tileHeight;

            for (int i = 0; i < _instances.Length; i++)
            {
                Vector3 pos = new Vector3(camX, startY + (i * tileHeight), zPosition);
                _instances[i].transform.position = pos;
            }
        }

        private void WrapTiles()
        {
            float camY = cameraTransform.position.y;
            float camX = cameraTransform.position.x;

            // Check each instance and wrap if too far from center
            for (int i = 0; i < _instances.Length; i++)
            {
                Vector3 pos = _instances[i].transform.position;
                pos.x = camX; // Keep X centered on camera

                // If tile goes below view, move to top
                while (pos.y < camY - (tileHeight * 1.5f))
                {
                    pos.y += _totalHeight;
                }

                // If tile goes above view, move to bottom
                while (pos.y > camY + (tileHeight * 1.5f))
                {
                    pos.y -= _totalHeight;
                }

                _instances[i].transform.position = pos;
            }
        }

        private float GetPrefabHeight(GameObject prefab)
        {
            SpriteRenderer sr = prefab.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null)
            {
                // Reads only the root's SpriteRenderer, using its sprite bounds times the root's Y
                // scale, so a 5-unit sprite at scale 2 gives 10. Without a sprite on the root, the
                // 10-unit fallback applies.
                return sr.sprite.bounds.size.y * prefab.transform.localScale.y;
            }
            
            // Default fallback
            return 10f;
        }

        // Called on game restart
        public void Reset()
        {
            if (cameraTransform != null)
            {
                // Rebases the parallax baseline before re-laying the tiles, so the restart's
                // camera jump is not added as parallax.
                _lastCameraY = cameraTransform.position.y;
            }
            InitialPositionTiles();
        }
    }
}
