/*
 * Holds tuning data for mask enemies as an asset made from the editor's Create menu, plus helpers
 * that turn it into per-spawn values. GetDifficultyT maps player height onto 0 to 1. The interval,
 * size and swoop-duration helpers reshape that ratio through difficultyCurve, blend between their
 * easy and hard fields, add symmetric random jitter and enforce a lower bound. SelectMaskPrefab
 * picks a prefab either uniformly or by spawnWeights. OnValidate runs in the editor when values
 * change or the asset loads, keeping related fields ordered and the weight array sized to the
 * prefab list.
 */
using UnityEngine;

namespace Alvitec.Enemies
{
    /// <summary>
    /// Configuration for the mask spawning system.
    /// Difficulty scales based on player height - higher = faster/bigger swoops.
    /// </summary>
    [CreateAssetMenu(fileName = "MaskSpawnerSettings", menuName = "Alvitec/Mask Spawner Settings")]
    public class MaskSpawnerSettings : ScriptableObject
    {
        [Header("Mask Prefabs")]
        [Tooltip("Array of mask prefabs to spawn.")]
        public MaskEnemy[] maskPrefabs;

        [Header("Difficulty Ramping")]
        [Tooltip("Player height at which difficulty starts ramping up.")]
        public float difficultyRampStartHeight = 50f;

        [Tooltip("Player height at which difficulty reaches maximum.")]
        public float difficultyRampEndHeight = 500f;

        [Tooltip("How the difficulty ramps up over height.")]
        public AnimationCurve difficultyCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        [Header("Spawn Timing")]
        [Tooltip("Height player must reach before masks start spawning.")]
        public float spawnStartHeight = 30f;

        [Tooltip("Delay after game start before spawning begins (even if height reached).")]
        public float initialSpawnDelay = 5f;

        [Tooltip("Seconds between spawns when game is easy (start of game).")]
        public float slowSpawnInterval = 10f;

        [Tooltip("Seconds between spawns when game is hard (late game).")]
        public float fastSpawnInterval = 2f;

        [Tooltip("Random variance added/subtracted from spawn interval (in seconds).")]
        [Range(0f, 2f)]
        public float spawnIntervalVariance = 0.5f;

        [Header("Swoop Speed")]
        [Tooltip("Swoop duration when game is easy (slower swoops).")]
        public float slowSwoopDuration = 1.5f;

        [Tooltip("Swoop duration when game is hard (faster swoops).")]
        public float fastSwoopDuration = 0.4f;

        [Tooltip("Random variance added to swoop duration (in seconds).")]
        [Range(0f, 0.5f)]
        public float swoopDurationVariance = 0.2f;

        [Tooltip("Easing curve for swoop movement (default: start slow, accelerate).")]
        public AnimationCurve swoopCurve = new AnimationCurve(
            new Keyframe(0f, 0f, 0f, 0f),
            new Keyframe(1f, 1f, 2f, 0f)
        );

        [Header("Swoop Arc")]
        [Tooltip("How much the swoop path curves downward (0 = straight line, 1 = deep arc).")]
        [Range(0f, 2f)]
        public float arcHeight = 0.5f;

        [Tooltip("Where along the path the arc peaks (0 = start, 0.5 = middle, 1 = end).")]
        [Range(0f, 1f)]
        public float arcPeakPosition = 0.5f;

        [Header("Swoop Path")]
        [Tooltip("How far offscreen masks spawn.")]
        public float spawnOffscreenDistance = 3f;

        [Tooltip("Base height above player where masks spawn.")]
        public float spawnHeightAbovePlayer = 2f;

        [Tooltip("Random variance for spawn height.")]
        public float spawnHeightVariance = 1f;

        [Tooltip("How far past the screen masks travel before despawning.")]
        public float overshootDistance = 5f;

        [Header("Target Offset")]
        [Tooltip("Minimum height above player to target.")]
        public float minTargetHeightAbovePlayer = 0.5f;

        [Tooltip("Maximum height above player to target.")]
        public float maxTargetHeightAbovePlayer = 2f;

        [Header("Size")]
        [Tooltip("Base size multiplier applied to all masks.")]
        public float baseSizeMultiplier = 1f;

        [Tooltip("Size multiplier at max difficulty.")]
        public float maxDifficultySizeMultiplier = 1.5f;

        [Tooltip("Random size variance added to each mask.")]
        public float sizeRandomVariance = 0.2f;

        [Tooltip("Size multiplier at start of swoop (if scaleOverSwoop is true).")]
        public float startSizeMultiplier = 0.5f;

        [Tooltip("Size multiplier at end of swoop (if scaleOverSwoop is true).")]
        public float endSizeMultiplier = 1.5f;

        [Tooltip("Easing curve for size scaling during swoop.")]
        public AnimationCurve sizeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        [Tooltip("If true, masks scale during swoop.")]
        public bool scaleOverSwoop;
        
        [Header("Spawn Weights")]
        [Tooltip("If true, uses weights below. If false, all masks have equal chance.")]
        public bool useSpawnWeights;
        
        [Tooltip("Weights for each mask prefab. Higher = more likely to spawn. Only used if useSpawnWeights is true.")]
        public float[] spawnWeights;

        [Header("Pool Settings")]
        [Tooltip("Number of mask instances to pre-create for each prefab type.")]
        public int poolSizePerPrefab = 5;

        [Tooltip("Volume for spawn sound.")]
        [Range(0f, 1f)]
        public float spawnSoundVolume = 0.3f;

        [Tooltip("Volume for mask sounds.")]
        [Range(0f, 1f)]
        public float maskAudioVolume = 0.5f;

        [Header("Audio")]
        [Tooltip("Sound played when a new mask spawns.")]
        public AudioClip spawnSound;

        [Tooltip("Sound played when mask is swooping.")]
        public AudioClip swoopSound;

        [Tooltip("Sound played when mask hits player.")]
        public AudioClip hitSound;

        #region Difficulty Calculations

        /// <summary>
        /// Returns a 0-1 value based on player height.
        /// 0 = easy (before ramp start), 1 = hard (after ramp end).
        /// </summary>
        public float GetDifficultyT(float playerHeight)
        {
            // Heights below the ramp start give zero difficulty. With the defaults 50 and 500,
            // height 275 gives 0.5 and anything above 500 is clamped to 1.
            if (playerHeight < difficultyRampStartHeight)
                return 0f;

            return Mathf.Clamp01(Mathf.InverseLerp(difficultyRampStartHeight, difficultyRampEndHeight, playerHeight));
        }

        /// <summary>
        /// Gets spawn interval based on current difficulty, with random variance.
        /// </summary>
        public float GetSpawnInterval(float playerHeight)
        {
            float t = GetDifficultyT(playerHeight);
            t = difficultyCurve.Evaluate(t);
            
            // Example with default values at t 0.5: Lerp(10, 2, 0.5) is 6, and jitter of up to
            // ±0.5 gives 5.5 to 6.5 seconds. The result is never under 0.5.
            float baseInterval = Mathf.Lerp(slowSpawnInterval, fastSpawnInterval, t);
            // UnityEngine.Random's float Range includes both ends, so the jitter is symmetric
            // around the base.
            float randomVariance = Random.Range(-spawnIntervalVariance, spawnIntervalVariance);
            
            return Mathf.Max(0.5f, baseInterval + randomVariance);
        }

        /// <summary>
        /// Gets size multiplier based on current difficulty, with random variance.
        /// </summary>
        public float GetSizeMultiplier(float playerHeight)
        {
            float t = GetDifficultyT(playerHeight);
            t = difficultyCurve.Evaluate(t);
            
            // At full difficulty with defaults the base is 1.5, and jitter of ±0.2 gives 1.3 to
            // 1.7. The 0.1 floor keeps a mask from shrinking to nothing or going negative.
            float baseSize = Mathf.Lerp(baseSizeMultiplier, maxDifficultySizeMultiplier, t);
            float randomVariance = Random.Range(-sizeRandomVariance, sizeRandomVariance);
            
            return Mathf.Max(0.1f, baseSize + randomVariance);
        }

        /// <summary>
        /// Gets swoop duration based on current difficulty, with random variance.
        /// </summary>
        public float GetSwoopDuration(float playerHeight)
        {
            float t = GetDifficultyT(playerHeight);
            t = difficultyCurve.Evaluate(t);
            
            // The blend runs from the slow to the fast duration, so higher difficulty means
            // shorter swoops: at t 1 with defaults, 0.4 ± 0.2 gives 0.2 to 0.6 seconds.
            float baseDuration = Mathf.Lerp(slowSwoopDuration, fastSwoopDuration, t);
            float randomVariance = Random.Range(-swoopDurationVariance, swoopDurationVariance);
            
            return Mathf.Max(0.1f, baseDuration + randomVariance);
        }

        public float GetTargetHeightOffset()
        {
            // Defaults give an offset between 0.5 and 2; OnValidate keeps the maximum at or above
            // the minimum.
            return Random.Range(minTargetHeightAbovePlayer, maxTargetHeightAbovePlayer);
        }

        public float GetSpawnHeightOffset()
        {
            // Defaults give 2 ± 1, a spawn point 1 to 3 units above the player.
            return spawnHeightAbovePlayer + Random.Range(-spawnHeightVariance, spawnHeightVariance);
        }

        /// <summary>
        /// Picks a random mask prefab from the array.
        /// </summary>
        public MaskEnemy SelectMaskPrefab(float playerHeight)
        {
            // Callers receive null when no prefabs are configured and must handle it.
            if (maskPrefabs == null || maskPrefabs.Length == 0)
            {
                Debug.LogError("MaskSpawnerSettings: No mask prefabs assigned!");
                return null;
            }
            
            // If weights not enabled or no weights, pick uniformly
            if (!useSpawnWeights || spawnWeights == null || spawnWeights.Length != maskPrefabs.Length)
            {
                // The int overload of Random.Range excludes its maximum, so every index from 0 to
                // Length - 1 can be drawn.
                return maskPrefabs[Random.Range(0, maskPrefabs.Length)];
            }
            
            // Weighted random selection
            float totalWeight = 0f;
            for (int i = 0; i < spawnWeights.Length; i++)
            {
                totalWeight += spawnWeights[i];
            }
            
            // All-zero weights leave no range to sample, so selection falls back to uniform.
            if (totalWeight <= 0f)
            {
                return maskPrefabs[Random.Range(0, maskPrefabs.Length)];
            }
            
            // Example with weights [1, 3]: the total is 4, a roll up to 1 picks the first prefab,
            // and anything above picks the second, giving about 25% and 75%.
            float randomValue = Random.Range(0f, totalWeight);
            float cumulative = 0f;
            
            for (int i = 0; i < maskPrefabs.Length; i++)
            {
                cumulative += spawnWeights[i];
                if (randomValue <= cumulative)
                {
                    return maskPrefabs[i];
                }
            }
            
            // Fallback (shouldn't reach here)
            return maskPrefabs[0];
        }

        #region Validation

        private void OnValidate()
        {
            // Resize weights array if needed
            if (maskPrefabs != null)
            {
                // When the length differs, every entry is replaced with 1, so existing custom
                // weights are discarded, not carried over.
                if (spawnWeights == null || spawnWeights.Length != maskPrefabs.Length)
                {
                    float[] newWeights = new float[maskPrefabs.Length];
                    for (int i = 0; i < newWeights.Length; i++)
                    {
                        newWeights[i] = 1f;
                    }
                    spawnWeights = newWeights;
                }
            }
            
            // Order matters because each clamp uses a value fixed just above it. Slow is floored
            // first, fast is held between 0.5 and slow, and the jitter is capped at half the fast
            // interval (a fast interval of 2 allows at most 1).
            slowSpawnInterval = Mathf.Max(0.5f, slowSpawnInterval);
            fastSpawnInterval = Mathf.Clamp(fastSpawnInterval, 0.5f, slowSpawnInterval);
            spawnIntervalVariance = Mathf.Clamp(spawnIntervalVariance, 0f, fastSpawnInterval * 0.5f);

            slowSwoopDuration = Mathf.Max(0.1f, slowSwoopDuration);
            fastSwoopDuration = Mathf.Clamp(fastSwoopDuration, 0.1f, slowSwoopDuration);
            // Same chain for swoops: the default fast duration of 0.4 caps the variance at 0.2,
            // exactly the default.
            swoopDurationVariance = Mathf.Clamp(swoopDurationVariance, 0f, fastSwoopDuration * 0.5f);

            difficultyRampStartHeight = Mathf.Max(0f, difficultyRampStartHeight);
            // Keeps the ramp at least one unit wide, so GetDifficultyT always has a real span to
            // interpolate over.
            difficultyRampEndHeight = Mathf.Max(difficultyRampStartHeight + 1f, difficultyRampEndHeight);

            // Every size multiplier is kept at 0.1 or more, so masks cannot be scaled to zero or
            // mirrored.
            baseSizeMultiplier = Mathf.Max(0.1f, baseSizeMultiplier);
            maxDifficultySizeMultiplier = Mathf.Max(0.1f, maxDifficultySizeMultiplier);
            startSizeMultiplier = Mathf.Max(0.1f, startSizeMultiplier);
            endSizeMultiplier = Mathf.Max(0.1f, endSizeMultiplier);

            spawnOffscreenDistance = Mathf.Max(0f, spawnOffscreenDistance);
            overshootDistance = Mathf.Max(0f, overshootDistance);

            minTargetHeightAbovePlayer = Mathf.Max(0f, minTargetHeightAbovePlayer);
            // Ensures GetTargetHeightOffset gets its bounds in order.
            maxTargetHeightAbovePlayer = Mathf.Max(minTargetHeightAbovePlayer, maxTargetHeightAbovePlayer);
        }

        #endregion

        #endregion
    }
}
