using System.Collections.Generic;
using Alvitec.Camera;
using UnityEngine;

namespace Alvitec.Platforms
{
    /// <summary>
    /// Spawns pooled platforms ahead of the camera and returns those left far below it.
    /// Attach to: PlatformSpawner GameObject
    /// </summary>
    public class PlatformSpawner : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private PlatformSpawnerSettings settings;
        [SerializeField] private VerticalFollowCamera followCamera;

        // Free instances by prefab, and the free queue each instance goes back to.
        private readonly Dictionary<GameObject, Queue<GameObject>> _pools = new Dictionary<GameObject, Queue<GameObject>>();
        private readonly Dictionary<GameObject, Queue<GameObject>> _poolOfInstance = new Dictionary<GameObject, Queue<GameObject>>();
        private readonly List<GameObject> _activePlatforms = new List<GameObject>();
        // Top edge of the highest platform; the start height counts as one.
        private float _lastTopY;

        private void Awake()
        {
            if (settings == null || settings.PlatformPrefabs == null || settings.PlatformPrefabs.Length == 0) return;

            for (int i = 0; i < settings.InitialPoolSize; i++)
            {
                GameObject platform = CreateInstance(settings.PlatformPrefabs[i % settings.PlatformPrefabs.Length]);
                _poolOfInstance[platform].Enqueue(platform);
            }
        }

        private void Update()
        {
            if (settings == null || followCamera == null) return;

            SpawnAhead();
            DespawnBelow();
        }

        private void SpawnAhead()
        {
            if (settings.PlatformPrefabs == null || settings.PlatformPrefabs.Length == 0) return;

            while (_lastTopY < followCamera.GetTopY() + settings.SpawnAheadDistance)
            {
                GameObject prefab = settings.PlatformPrefabs[Random.Range(0, settings.PlatformPrefabs.Length)];
                GameObject platform = _pools[prefab].Count > 0 ? _pools[prefab].Dequeue() : CreateInstance(prefab);

                // The gap is edge to edge, so the centre sits half a platform above the gap.
                float halfHeight = GetHeight(platform) * 0.5f;
                float gap = Random.Range(settings.MinVerticalGap, settings.MaxVerticalGap);
                float x = Random.Range(settings.MinX, settings.MaxX);
                platform.transform.position = new Vector3(x, _lastTopY + gap + halfHeight, 0f);
                platform.SetActive(true);
                _activePlatforms.Add(platform);
                _lastTopY += gap + halfHeight * 2f;
            }
        }

        private void DespawnBelow()
        {
            float despawnY = followCamera.GetBottomY() - settings.DespawnBelowDistance;

            // Backward, so RemoveAt does not skip the platform that moves into the removed slot.
            for (int i = _activePlatforms.Count - 1; i >= 0; i--)
            {
                GameObject platform = _activePlatforms[i];
                if (platform.transform.position.y + GetHeight(platform) * 0.5f < despawnY)
                {
                    ReturnToPool(platform);
                    _activePlatforms.RemoveAt(i);
                }
            }
        }

        private GameObject CreateInstance(GameObject prefab)
        {
            if (!_pools.ContainsKey(prefab))
            {
                _pools[prefab] = new Queue<GameObject>();
            }

            GameObject platform = Instantiate(prefab, transform);
            platform.SetActive(false);
            _poolOfInstance[platform] = _pools[prefab];
            return platform;
        }

        private void ReturnToPool(GameObject platform)
        {
            platform.SetActive(false);
            _poolOfInstance[platform].Enqueue(platform);
        }

        private float GetHeight(GameObject platform)
        {
            // World height, as BackgroundTiler measures a tile: sprite bounds times the Y scale.
            SpriteRenderer sr = platform.GetComponent<SpriteRenderer>();
            return sr != null && sr.sprite != null ? sr.sprite.bounds.size.y * platform.transform.localScale.y : 0f;
        }

        // Called on game restart
        public void ResetPlatforms()
        {
            foreach (GameObject platform in _activePlatforms)
            {
                ReturnToPool(platform);
            }

            _activePlatforms.Clear();
        }

        public void SetStartHeight(float y)
        {
            _lastTopY = y;
        }
    }
}
