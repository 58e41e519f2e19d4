/*
 * Plays the built scene to check the platform spawner from the positions of its active children.
 * The spawner fills the space from the start height up to a line above the view, with gaps and x
 * positions in the configured ranges. It recycles platforms below the view without growing its
 * pool, and it refills from scratch after a reset and a new start height. An empty prefab array
 * leaves the scene without platforms.
 */
using System.Linq;
using Alvitec.Example;
using Alvitec.Platforms;
using UnityEngine;
using Xunit;

namespace Alvitec.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void Platforms_fill_up_to_the_spawn_line_are_recycled_below_and_start_over_on_reset()
        {
            GameScene scene = Play.NewScene();
            PlatformSpawnerSettings settings = scene.PlatformSettings;
            Play.Frames(1);
            AssertFilled(scene, 0f);

            // Climbing 100 spawns far more platforms than the pool holds, and the pool does not grow.
            scene.Player.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0f, 20f);
            // 20 units a second for 5 seconds climbs 100 units.
            Play.Seconds(5f);
            float despawnY = scene.FollowCamera.GetBottomY() - settings.DespawnBelowDistance;
            float lowestTop = Platforms(scene).Min(p => p.position.y) + 0.25f;
            // The lowest top is between the despawn line and one gap plus one platform height
            // above it, so platforms below the line have gone.
            Assert.InRange(lowestTop, despawnY, despawnY + settings.MaxVerticalGap + 0.5f);
            // The pool stays at its initial size.
            Assert.Equal(settings.InitialPoolSize, scene.Platforms.transform.childCount);

            // Player, camera, spawner and start height are all reset before the next frame
            // refills.
            scene.Player.transform.position = Vector3.zero;
            scene.FollowCamera.ResetCamera(Vector3.zero);
            scene.Platforms.ResetPlatforms();
            scene.Platforms.SetStartHeight(0f);
            Play.Frames(1);
            AssertFilled(scene, 0f);
        }

        [Fact]
        public void An_empty_prefab_array_spawns_nothing()
        {
            GameScene scene = Play.NewScene();
            scene.PlatformSettings.PlatformPrefabs = new GameObject[0];
            Play.Seconds(1f);
            Assert.Empty(Platforms(scene));
        }

        private static Transform[] Platforms(GameScene scene) =>
            Play.ActiveChildren(scene.Platforms.transform).OrderBy(p => p.position.y).ToArray();

        // Each platform of the scene is 0.5 high; edge-to-edge gaps and X stay in range up to the line.
        private static void AssertFilled(GameScene scene, float startY)
        {
            PlatformSpawnerSettings settings = scene.PlatformSettings;
            float lastTop = startY;
            foreach (Transform platform in Platforms(scene))
            {
                // Each gap runs from the previous top, or the start height, to this platform's
                // bottom.
                float gap = platform.position.y - 0.25f - lastTop;
                Assert.InRange(gap, settings.MinVerticalGap - 0.001f, settings.MaxVerticalGap + 0.001f);
                Assert.InRange(platform.position.x, settings.MinX, settings.MaxX);
                lastTop = platform.position.y + 0.25f;
            }
            float spawnLine = scene.FollowCamera.GetTopY() + settings.SpawnAheadDistance;
            // Filling stops once the last top reaches the line above the view, overshooting by at
            // most one gap and one platform.
            Assert.InRange(lastTop, spawnLine, spawnLine + settings.MaxVerticalGap + 0.5f);
        }
    }
}
