/*
 * Plays the built scene to check the mask spawner: its timing, pool reuse, swoop path and contact
 * with the player. Spawns are found by watching which children of the spawner become active, and
 * counted from the engine's sound log lines. The player is kept far to the side when a swoop must
 * not end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvitec.Core;
using Alvitec.Example;
using UnityEngine;
using Xunit;

namespace Alvitec.Tests
{
    public class MaskTests
    {
        [Fact]
        public void Masks_wait_for_the_height_and_the_delay_spawn_at_the_ramps_interval_and_stop_on_death()
        {
            GameScene scene = Play.NewScene();
            // Far to the side, so no swoop reaches the player; climbing as fast as the view scrolls.
            scene.Player.transform.position = new Vector3(100f, 0f, 0f);
            // The player climbs 1 unit a second so that the view keeps scrolling.
            scene.Player.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0f, 1f);
            var spawnTimes = new List<float>();
            string log = Play.Log(() =>
            {
                float first = NextSpawn(scene);
                // The first mask comes about 10 seconds in, gated by both the start height and the
                // initial delay.
                Assert.InRange(first, 10f, 10.1f);
                // At low difficulty the spawn interval is about 10 seconds.
                Assert.InRange(NextSpawn(scene) - first, 9.5f, 10.5f);

                GameEvents.OnGameStarted?.Invoke();
                float restart = Time.time;
                // A restart despawns all active masks at once.
                Assert.Empty(Play.ActiveChildren(scene.Masks.transform));
                // After a restart the next spawn comes 5 to 5.1 seconds later.
                Assert.InRange(NextSpawn(scene) - restart, 5f, 5.1f);

                scene.Player.transform.position = new Vector3(100f, 600f, 0f);
                // At 600, past the difficulty ramp, the interval drops to about 2 seconds.
                float atTop = NextSpawn(scene);
                Assert.InRange(NextSpawn(scene) - atTop, 1.5f, 2.5f);

                // After a death no mask spawns, though one was due every 2.5 seconds at most.
                GameEvents.OnPlayerDied?.Invoke();
                Play.Seconds(5f);
            });
            // Five spawns happen before the death: first, second, after restart, at the top and
            // the next; none after it.
            Assert.Equal(5, log.Split('\n').Count(line => line.StartsWith("Sound MaskSpawn")));
        }

        [Fact]
        public void Masks_go_back_to_their_pool_and_are_reused()
        {
            GameScene scene = Play.NewScene();
            scene.MaskSettings.poolSizePerPrefab = 2;
            scene.MaskSettings.initialSpawnDelay = 0f;
            // With no delay and no height gate, masks spawn from the first frames.
            scene.MaskSettings.spawnStartHeight = 0f;
            scene.Player.transform.position = new Vector3(100f, 600f, 0f);
            scene.Player.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0f, 1f);
            Transform spawner = scene.Masks.transform;

            int mostAtOnce = 0;
            for (int i = 0; i < 10; i++)
            {
                NextSpawn(scene);
                mostAtOnce = Math.Max(mostAtOnce, Play.ActiveChildren(spawner).Count);
            }
            // Two instances exist from the start; the pool only grows beyond that when more masks
            // were active at once.
            Assert.Equal(Math.Max(2, mostAtOnce), spawner.childCount);

            scene.Masks.DespawnAllMasks();
            Assert.Empty(Play.ActiveChildren(spawner));
            int instances = spawner.childCount;
            scene.Masks.ForceSpawnMask(0);
            Assert.Single(Play.ActiveChildren(spawner));
            // A spawn after despawning reuses an existing instance, so the child count stays the
            // same.
            Assert.Equal(instances, spawner.childCount);
        }

        [Fact]
        public void A_mask_swoops_from_off_one_side_to_past_the_other_dipping_toward_the_player()
        {
            GameScene scene = Play.NewScene();
            scene.Player.transform.position = new Vector3(100f, 20f, 0f);
            Play.Frames(1);
            Transform mask = null;
            float deepest = 0f;
            string log = Play.Log(() =>
            {
                scene.Masks.ForceSpawnMask(0);
                mask = Play.ActiveChildren(scene.Masks.transform).Single();
            });
            Vector3 start = mask.position, startScale = mask.localScale;
            bool flipX = mask.GetComponent<SpriteRenderer>().flipX;
            while (mask.gameObject.activeSelf)
            {
                Play.Frames(1);
                if (Math.Abs(mask.position.y - start.y) > Math.Abs(deepest)) deepest = mask.position.y - start.y;
            }

            // The view is 5 high on each side of the camera at a 16:9 aspect, so its half width is
            // about 8.89.
            float halfWidth = 5f * 16f / 9f;
            Assert.Equal(halfWidth + 3f, Math.Abs(start.x), 0.001f);
            // The mask starts 3 beyond one side of the view and is deactivated once it is 5 past
            // the other side.
            Assert.Equal(-Math.Sign(start.x) * (halfWidth + 5f), mask.position.x, 0.001f);
            // A mask entering from the right is flipped.
            Assert.Equal(start.x > 0f, flipX);
            // The spawn is 1 to 3 above the player at 20.
            Assert.InRange(start.y, 21f, 23f);
            // arcHeight 0.5: the deepest point is halfway to the target, 0.5 to 2 above the player.
            Assert.InRange(start.y + deepest * 2f, 20.5f - 0.02f, 22f + 0.02f);
            // The mask grows to three times its starting width during the swoop.
            Assert.Equal(3f, mask.localScale.x / startScale.x, 0.001f);
            Assert.Contains("Sound MaskSwoop at", log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_mask_touching_the_player_ends_the_run(bool trigger)
        {
            GameScene scene = Play.NewScene();
            scene.MaskSettings.maskPrefabs[0].GetComponent<BoxCollider2D>().isTrigger = trigger;
            Play.Frames(1);
            string log = Play.Log(() =>
            {
                scene.Masks.ForceSpawnMask(0);
                // Moving the mask onto the player makes them touch on the next frame.
                Play.ActiveChildren(scene.Masks.transform).Single().position = scene.Player.transform.position;
                Play.Frames(1);
            });
            Assert.Equal(0f, Time.timeScale);
            Assert.True(scene.GameOverPanel.activeSelf);
            Assert.Contains("Sound MaskHit at", log);
        }

        // Runs frames until a mask becomes active, and returns the time it did.
        private static float NextSpawn(GameScene scene)
        {
            List<Transform> before = Play.ActiveChildren(scene.Masks.transform);
            // Stops after 2000 frames, 40 seconds at 0.02 s a frame.
            for (int frame = 0; frame < 2000; frame++)
            {
                Play.Frames(1);
                if (Play.ActiveChildren(scene.Masks.transform).Except(before).Any()) return Time.time;
                // Only masks that became active since the previous frame count as new.
                before = Play.ActiveChildren(scene.Masks.transform);
            }
            throw new Xunit.Sdk.XunitException("no mask spawned");
        }
    }
}
