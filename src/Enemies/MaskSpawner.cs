using System.Collections.Generic;
using UnityEngine;
using Alvitec.Core;

namespace Alvitec.Enemies
{
    using Camera = UnityEngine.Camera;

    /// <summary>
    /// Spawner for mask enemies with difficulty scaling and object pooling.
    /// </summary>
    public class MaskSpawner : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Transform playerTransform;
        [SerializeField] private Camera mainCamera;
        [SerializeField] private MaskSpawnerSettings settings;

        [Header("Debug")]
        [SerializeField] private bool showDebugInfo = false;

        // Object pool
        private Dictionary<MaskEnemy, Queue<MaskEnemy>> maskPools;
        private Dictionary<MaskEnemy, MaskEnemy> instancePrefabs;
        private List<MaskEnemy> activeMasks;
        
        // State
        private float spawnTimer;
        private float gameStartTime;
        private bool spawningEnabled;
        private bool playerDied;
        private float highestPlayerHeight;
        private int totalSpawned;
        /// <summary>
        /// This is refreshed only when a spawn is attempted, so between spawns it can be out of
        /// date.
        /// </summary>
        private int currentActiveCount;

        private void Awake()
        {
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            maskPools = new Dictionary<MaskEnemy, Queue<MaskEnemy>>();
            instancePrefabs = new Dictionary<MaskEnemy, MaskEnemy>();
            activeMasks = new List<MaskEnemy>();
        }

        private void Start()
        {
            InitializePools();
            ResetSpawner();
        }

        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled spawner from
            // reacting to game events.
            GameEvents.OnPlayerDied += HandlePlayerDied;
            GameEvents.OnGameRestarted += HandleGameRestarted;
            GameEvents.OnGameStarted += HandleGameStarted;
        }

        private void OnDisable()
        {
            GameEvents.OnPlayerDied -= HandlePlayerDied;
            GameEvents.OnGameRestarted -= HandleGameRestarted;
            GameEvents.OnGameStarted -= HandleGameStarted;
        }

        /// <summary>
        /// Initializes object pools for mask prefabs.
        /// </summary>
        private void InitializePools()
        {
            if (settings == null || settings.maskPrefabs == null)
            {
                return;
            }

            foreach (var prefab in settings.maskPrefabs)
            {
                if (prefab == null)
                {
                    continue;
                }

                Queue<MaskEnemy> pool = new Queue<MaskEnemy>();

                // Pre-instantiate masks
                for (int i = 0; i < settings.poolSizePerPrefab; i++)
                {
                    // Pooled masks are parented to the spawner and start inactive; Initialize is
                    // called again on every spawn, so later changes to the references still take
                    // effect.
                    MaskEnemy mask = Instantiate(prefab, transform);
                    instancePrefabs[mask] = prefab;
                    mask.gameObject.SetActive(false);
                    mask.Initialize(playerTransform, mainCamera, settings);
                    pool.Enqueue(mask);
                }

                // A prefab listed twice reuses the same key, so the second pool replaces the first
                // and the first pool's instances are no longer in the map.
                maskPools[prefab] = pool;
            }
        }

        /// <summary>
        /// Resets the spawner state.
        /// </summary>
        private void ResetSpawner()
        {
            // Deactivate all masks
            foreach (var mask in activeMasks)
            {
                if (mask != null)
                {
                    ReturnToPool(mask, instancePrefabs[mask]);
                }
            }

            activeMasks.Clear();

            // Reset timer with initial delay
            spawnTimer = settings != null ? settings.initialSpawnDelay : 5f;
            gameStartTime = Time.time;
            spawningEnabled = false;
            playerDied = false;
            // Starting at 0 means a player who begins below zero still needs to rise above zero
            // before the height can count toward spawnStartHeight.
            highestPlayerHeight = 0f;
            totalSpawned = 0;
            currentActiveCount = 0;
        }

        private void Update()
        {
            if (settings == null || playerTransform == null)
            {
                return;
            }

            // Unity still calls Update while timeScale is 0, so this check keeps the time since
            // start and the height gates from advancing during a pause.
            if (Time.timeScale == 0f)
            {
                return;
            }

            UpdatePlayerHeight();
            CheckSpawnConditions();
            UpdateSpawnTimer();
            CleanupInactiveMasks();
        }

        /// <summary>
        /// Tracks the player's highest reached position.
        /// </summary>
        private void UpdatePlayerHeight()
        {
            float currentHeight = playerTransform.position.y;
            if (currentHeight > highestPlayerHeight)
            {
                highestPlayerHeight = currentHeight;
            }
        }

        /// <summary>
        /// Checks if spawning should be enabled.
        /// </summary>
        private void CheckSpawnConditions()
        {
            if (spawningEnabled || playerDied)
            {
                return;
            }

            // Enable spawning once the initial delay has passed AND the player has reached the start height
            bool delayPassed = Time.time - gameStartTime >= settings.initialSpawnDelay;
            bool heightReached = highestPlayerHeight >= settings.spawnStartHeight;

            if (delayPassed && heightReached)
            {
                spawningEnabled = true;
                // Setting the timer to zero makes the first mask appear in the same frame spawning
                // unlocks, because UpdateSpawnTimer runs immediately after this check.
                spawnTimer = 0f; // Spawn immediately when conditions are met
            }
        }

        /// <summary>
        /// Updates the spawn timer and spawns masks when ready.
        /// </summary>
        private void UpdateSpawnTimer()
        {
            if (!spawningEnabled)
            {
                return;
            }

            spawnTimer -= Time.deltaTime;

            if (spawnTimer <= 0f)
            {
                TrySpawnMask();
                // The interval is taken from the highest height reached, not the current one, so
                // falling back down never makes spawns less frequent.
                spawnTimer = settings.GetSpawnInterval(highestPlayerHeight);
            }
        }

        /// <summary>
        /// Attempts to spawn a mask enemy.
        /// </summary>
        private void TrySpawnMask()
        {
            // Get current enemy count
            currentActiveCount = CountActiveMasks();

            // Select prefab based on difficulty
            MaskEnemy prefab = settings.SelectMaskPrefab(highestPlayerHeight);
            if (prefab == null)
            {
                return;
            }

            // Get from pool
            MaskEnemy mask = GetFromPool(prefab);
            if (mask == null)
            {
                return;
            }

            // Get scaled properties based on height
            float sizeMultiplier = settings.GetSizeMultiplier(highestPlayerHeight);
            float swoopDuration = settings.GetSwoopDuration(highestPlayerHeight);

            // Activate and spawn
            mask.gameObject.SetActive(true);
            mask.Initialize(playerTransform, mainCamera, settings);
            mask.OnSpawn(sizeMultiplier, swoopDuration);

            activeMasks.Add(mask);
            totalSpawned++;

            // Play spawn sound
            if (settings.spawnSound != null)
            {
                AudioSource.PlayClipAtPoint(settings.spawnSound, playerTransform.position, settings.spawnSoundVolume);
            }
        }

        /// <summary>
        /// Gets a mask from the pool or creates a new one.
        /// </summary>
        private MaskEnemy GetFromPool(MaskEnemy prefab)
        {
            if (!maskPools.ContainsKey(prefab))
            {
                // A prefab that was not pooled at startup gets an empty queue here, so the lookup
                // below always finds a pool.
                maskPools[prefab] = new Queue<MaskEnemy>();
            }

            Queue<MaskEnemy> pool = maskPools[prefab];

            if (pool.Count > 0)
            {
                return pool.Dequeue();
            }

            // Pool exhausted, create new instance
            MaskEnemy newMask = Instantiate(prefab, transform);
            instancePrefabs[newMask] = prefab;
            newMask.Initialize(playerTransform, mainCamera, settings);
            return newMask;
        }

        /// <summary>
        /// Returns a mask to its pool.
        /// </summary>
        private void ReturnToPool(MaskEnemy mask, MaskEnemy prefab)
        {
            mask.OnDespawn();
            mask.gameObject.SetActive(false);

            if (maskPools.ContainsKey(prefab))
            {
                maskPools[prefab].Enqueue(mask);
            }
        }

        /// <summary>
        /// Removes inactive masks from the active list and returns them to their pools.
        /// </summary>
        private void CleanupInactiveMasks()
        {
            // The loop runs backward so that RemoveAt does not skip the element that shifts into
            // the removed slot.
            for (int i = activeMasks.Count - 1; i >= 0; i--)
            {
                MaskEnemy mask = activeMasks[i];
                // A destroyed mask compares equal to null through Unity's overloaded equality, so
                // destroyed masks are dropped here too.
                if (mask == null || !mask.gameObject.activeSelf)
                {
                    if (mask != null) ReturnToPool(mask, instancePrefabs[mask]);
                    activeMasks.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Counts currently active masks.
        /// </summary>
        private int CountActiveMasks()
        {
            int count = 0;
            foreach (var mask in activeMasks)
            {
                if (mask != null && mask.gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Handles player death event.
        /// </summary>
        private void HandlePlayerDied()
        {
            // Masks already in flight keep moving after death; only new spawns stop until a
            // restart or start event calls ResetSpawner.
            spawningEnabled = false;
            playerDied = true;
        }

        /// <summary>
        /// Handles game restart event.
        /// </summary>
        private void HandleGameRestarted()
        {
            ResetSpawner();
        }

        /// <summary>
        /// Handles game started event.
        /// </summary>
        private void HandleGameStarted()
        {
            ResetSpawner();
        }

        /// <summary>
        /// Forces immediate spawn of a mask (for testing).
        /// </summary>
        public void ForceSpawnMask(int prefabIndex)
        {
            if (settings == null || settings.maskPrefabs == null)
            {
                return;
            }

            if (prefabIndex < 0 || prefabIndex >= settings.maskPrefabs.Length)
            {
                return;
            }

            MaskEnemy prefab = settings.maskPrefabs[prefabIndex];
            if (prefab == null)
            {
                return;
            }

            MaskEnemy mask = GetFromPool(prefab);

            if (mask != null)
            {
                float sizeMultiplier = settings.GetSizeMultiplier(highestPlayerHeight);
                float swoopDuration = settings.GetSwoopDuration(highestPlayerHeight);

                mask.gameObject.SetActive(true);
                mask.Initialize(playerTransform, mainCamera, settings);
                mask.OnSpawn(sizeMultiplier, swoopDuration);

                activeMasks.Add(mask);
            }
        }

        /// <summary>
        /// Clears all active masks (for testing).
        /// </summary>
        public void DespawnAllMasks()
        {
            foreach (var mask in activeMasks)
            {
                if (mask != null)
                {
                    ReturnToPool(mask, instancePrefabs[mask]);
                }
            }

            activeMasks.Clear();
        }
    }
}
