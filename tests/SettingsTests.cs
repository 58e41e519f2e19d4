/*
 * Checks MaskSpawnerSettings on its own, with random variance set to zero and a fixed seed, so its
 * formulas give exact values. It covers difficulty ramping between heights with lower floors, mask
 * picking with and without weights, and OnValidate putting ranges in order. No scene is built.
 */
using System.Linq;
using Alvitec.Enemies;
using UnityEngine;
using Xunit;

namespace Alvitec.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Difficulty_ramps_interval_size_and_duration_between_the_ramp_heights_with_floors()
        {
            UnityEngine.Random.InitState(1);
            var settings = ScriptableObject.CreateInstance<MaskSpawnerSettings>();
            settings.spawnIntervalVariance = 0f;
            settings.sizeRandomVariance = 0f;
            settings.swoopDurationVariance = 0f;

            // Below the ramp start the difficulty is 0; 275 is halfway between the start and end
            // heights, and 1000 is past the end and clamped to 1.
            Assert.Equal(0f, settings.GetDifficultyT(49f));
            Assert.Equal(0.5f, settings.GetDifficultyT(275f), 0.001f);
            Assert.Equal(1f, settings.GetDifficultyT(1000f));
            // The interval runs from 10 at the bottom of the ramp to 2 at the top.
            Assert.Equal(10f, settings.GetSpawnInterval(0f), 0.001f);
            // 100 is a ninth of the ramp; the ease-in-out curve makes that 0.0342 of the way.
            Assert.Equal(10f - 8f * 0.0342f, settings.GetSpawnInterval(100f), 0.01f);
            Assert.Equal(2f, settings.GetSpawnInterval(1000f), 0.001f);
            Assert.Equal(1.5f, settings.GetSizeMultiplier(1000f), 0.001f);
            Assert.Equal(0.4f, settings.GetSwoopDuration(1000f), 0.001f);

            settings.fastSpawnInterval = 0.1f;
            settings.maxDifficultySizeMultiplier = 0f;
            settings.fastSwoopDuration = 0f;
            // At full difficulty the interval, size multiplier and swoop duration are floored at
            // 0.5, 0.1 and 0.1.
            Assert.Equal(0.5f, settings.GetSpawnInterval(1000f));
            Assert.Equal(0.1f, settings.GetSizeMultiplier(1000f));
            Assert.Equal(0.1f, settings.GetSwoopDuration(1000f));

            for (int i = 0; i < 50; i++)
            {
                // 50 draws must fall in the target range of 0.5 to 2 and the spawn range of 1 to
                // 3.
                Assert.InRange(settings.GetTargetHeightOffset(), 0.5f, 2f);
                Assert.InRange(settings.GetSpawnHeightOffset(), 1f, 3f);
            }
        }

        [Fact]
        public void A_mask_is_picked_uniformly_unless_weights_fit_the_prefabs_and_total_above_zero()
        {
            UnityEngine.Random.InitState(1);
            MaskEnemy first = Engine.CreatePrefab("A").AddComponent<MaskEnemy>();
            MaskEnemy second = Engine.CreatePrefab("B").AddComponent<MaskEnemy>();
            var settings = ScriptableObject.CreateInstance<MaskSpawnerSettings>();
            settings.maskPrefabs = new[] { first, second };
            // 100 picks show which prefabs can come up at all.
            MaskEnemy[] Picks() => Enumerable.Range(0, 100).Select(_ => settings.SelectMaskPrefab(0f)).Distinct().ToArray();

            settings.spawnWeights = new[] { 0f, 1f };
            // Weights are ignored until they are switched on.
            Assert.Equal(2, Picks().Length);
            settings.useSpawnWeights = true;
            // With a zero weight, the first prefab never comes up.
            Assert.Equal(new[] { second }, Picks());
            settings.spawnWeights = new[] { 0f, 0f };
            // All-zero weights and weights that do not fit the two prefabs both fall back to a
            // uniform pick.
            Assert.Equal(2, Picks().Length);
            settings.spawnWeights = new[] { 1f };
            Assert.Equal(2, Picks().Length);

            settings.maskPrefabs = new MaskEnemy[0];
            // With no prefabs the pick is null and logs an error.
            string log = Play.Log(() => Assert.Null(settings.SelectMaskPrefab(0f)));
            Assert.Contains("No mask prefabs assigned", log);
        }

        [Fact]
        public void OnValidate_orders_the_ranges_and_fits_the_weights_to_the_prefabs()
        {
            var settings = ScriptableObject.CreateInstance<MaskSpawnerSettings>();
            settings.maskPrefabs = new MaskEnemy[3];
            settings.spawnWeights = new[] { 5f };
            settings.slowSpawnInterval = 4f;
            settings.fastSpawnInterval = 8f;
            settings.spawnIntervalVariance = 3f;
            settings.difficultyRampStartHeight = -10f;
            settings.difficultyRampEndHeight = -20f;
            settings.minTargetHeightAbovePlayer = 1f;
            settings.maxTargetHeightAbovePlayer = 0f;
            Engine.Validate(settings);

            // One weight for three prefabs is replaced by a weight of 1 each.
            Assert.Equal(new[] { 1f, 1f, 1f }, settings.spawnWeights);
            // The fast interval 8 is lowered to the slow 4, and the variance 3 drops to 2.
            Assert.Equal(4f, settings.fastSpawnInterval);
            Assert.Equal(2f, settings.spawnIntervalVariance);
            // A negative ramp start becomes 0, and an end at or below it becomes 1 above the
            // start.
            Assert.Equal(0f, settings.difficultyRampStartHeight);
            Assert.Equal(1f, settings.difficultyRampEndHeight);
            // A maximum below the minimum is raised to it.
            Assert.Equal(1f, settings.maxTargetHeightAbovePlayer);

            settings.spawnWeights = new[] { 2f, 0f, 7f };
            Engine.Validate(settings);
            // Weights that fit the prefabs are kept as they are, zeros included.
            Assert.Equal(new[] { 2f, 0f, 7f }, settings.spawnWeights);
        }
    }
}
