/*
 * Drives a built game scene frame by frame to check the follow camera and the background tiler
 * from their positions alone. The camera tests trace its start above the player, its idle wait,
 * its slow scroll, its catch-up and its refusal to move down. The background tests check that
 * three tiles stay stacked at one tile height around the camera, move at half the camera's speed
 * and wrap. A second tiler, added with or without a prefab, shows the 10-unit default height and
 * that a missing prefab only logs an error.
 */
using System.Linq;
using Alvitec.Background;
using Alvitec.Example;
using UnityEngine;
using Xunit;

namespace Alvitec.Tests
{
    public class CameraAndBackgroundTests
    {
        [Fact]
        public void Camera_starts_above_the_player_waits_scrolls_catches_up_and_never_goes_down()
        {
            GameScene scene = Play.NewScene();
            Transform camera = scene.FollowCamera.transform, player = scene.Player.transform;

            Play.Seconds(1.5f);
            // 1.5 s after building, the camera is still at the player's 0 plus a 2-unit offset, so
            // it has not yet scrolled.
            Assert.Equal(2f, camera.position.y, 0.001f);
            Play.Seconds(1f);
            Assert.InRange(camera.position.y, 2.4f, 2.6f);
            // The view reaches 5 units above and below the camera.
            Assert.Equal(camera.position.y + 5f, scene.FollowCamera.GetTopY(), 0.001f);
            Assert.Equal(camera.position.y - 5f, scene.FollowCamera.GetBottomY(), 0.001f);

            player.position = new Vector3(0f, 20f, 0f);
            float before = camera.position.y;
            Play.Frames(1);
            // After one frame the camera has moved at least 1 unit toward the player's 20 plus
            // offset, without jumping past 21.
            Assert.InRange(camera.position.y, before + 1f, 21f);
            Play.Seconds(1.5f);
            // The target is 20 + 2 = 22, and 1.5 s more brings the camera to within 0.1 of it.
            Assert.True(camera.position.y >= 21.9f);

            player.position = new Vector3(0f, -50f, 0f);
            before = camera.position.y;
            Play.Seconds(1f);
            // A player far below the view never pulls the camera down.
            Assert.True(camera.position.y >= before);

            scene.FollowCamera.ResetCamera(new Vector3(0f, 10f, 0f));
            // Resetting to y 10 places the camera at 10 + 2 offset.
            Assert.Equal(12f, camera.position.y, 0.001f);
        }

        [Fact]
        public void Background_tiles_stack_around_the_camera_move_with_parallax_and_wrap_by_the_whole_stack()
        {
            GameScene scene = Play.NewScene();
            Transform camera = scene.FollowCamera.transform;
            Play.Frames(1);
            // Tiles are 12 high and sit one below, one at and one above the camera's y.
            AssertStacked(scene.Background, 12f, camera.position.y - 12f);

            scene.Player.transform.position = new Vector3(0f, 30f, 0f);
            float cameraY = camera.position.y, tileY = TileYs(scene.Background)[0];
            Play.Frames(1);
            // Parallax of 0.5: a tile moves by half of the camera's move in that frame.
            Assert.Equal(tileY + (camera.position.y - cameraY) * 0.5f, TileYs(scene.Background)[0], 0.001f);

            Play.Seconds(5f);
            float[] ys = TileYs(scene.Background);
            // 5 s of catching up to y 30 would leave unwrapped tiles behind; every tile stays
            // within 18 of the camera, and the stack is still 12 apart.
            Assert.All(ys, y => Assert.InRange(y, camera.position.y - 18f, camera.position.y + 18f));
            AssertStacked(scene.Background, 12f, ys[0]);

            scene.Background.Reset();
            AssertStacked(scene.Background, 12f, camera.position.y - 12f);
        }

        [Fact]
        public void Background_tile_is_10_high_without_a_sprite_and_a_tiler_without_prefab_logs_and_the_game_goes_on()
        {
            GameScene scene = Play.NewScene();
            BackgroundTiler plain = AddTiler(scene, Engine.CreatePrefab("Plain"));
            // The null-prefab tiler runs inside the log capture so its error message is caught,
            // and the second of frames shows the game keeps running.
            string log = Play.Log(() =>
            {
                AddTiler(scene, null);
                Play.Seconds(1f);
            });

            Assert.Contains("Error: BackgroundTiler: No background prefab assigned!", log);
            // A prefab without a sprite gives tiles 10 high.
            AssertStacked(plain, 10f, scene.FollowCamera.transform.position.y - 10f);
        }

        private static BackgroundTiler AddTiler(GameScene scene, GameObject prefab)
        {
            var tilerObject = new GameObject("Tiler");
            // The fields are set while the object is inactive, so activation comes only after both
            // are in place.
            tilerObject.SetActive(false);
            BackgroundTiler tiler = tilerObject.AddComponent<BackgroundTiler>();
            GameScene.Set(tiler, "backgroundPrefab", prefab);
            GameScene.Set(tiler, "cameraTransform", scene.FollowCamera.transform);
            tilerObject.SetActive(true);
            return tiler;
        }

        private static float[] TileYs(BackgroundTiler tiler) =>
            Play.ActiveChildren(tiler.transform).Select(t => t.position.y).OrderBy(y => y).ToArray();

        private static void AssertStacked(BackgroundTiler tiler, float tileHeight, float lowestY)
        {
            float[] ys = TileYs(tiler);
            Assert.Equal(3, ys.Length);
            // Sorted by y, tile i must sit i tile heights above the lowest, within 0.01.
            for (int i = 0; i < ys.Length; i++) Assert.Equal(lowestY + i * tileHeight, ys[i], 0.01f);
        }
    }
}
