/*
 * Plays whole runs of the built scene to check the game loop through the static GameEvents hooks
 * and the visible UI. The death zone fires its death event once per reset. The score tracks the
 * best height above a start height, and the first death pauses time and fixes the final score.
 * Restart puts player, camera, score, masks, platforms and background back to their starting
 * state. Handlers added to the static events are removed in finally blocks, because those events
 * outlive a single test.
 */
using System;
using System.Linq;
using Alvitec.Core;
using Alvitec.Example;
using UnityEngine;
using Xunit;

namespace Alvitec.Tests
{
    public class GameTests
    {
        [Fact]
        public void Falling_below_the_view_ends_the_run_once_until_the_death_zone_is_reset()
        {
            GameScene scene = Play.NewScene();
            int deaths = 0;
            Action died = () => deaths++;
            GameEvents.OnPlayerDied += died;
            try
            {
                // With the player left at 0, the rising view leaves it behind between 4.5 and 5.5
                // seconds.
                Play.Seconds(4.5f);
                Assert.Equal(0, deaths);
                Play.Seconds(1f);
                Assert.Equal(1, deaths);
                Play.Seconds(1f);
                // The zone keeps reporting nothing while the player stays below, until it is
                // reset.
                Assert.Equal(1, deaths);

                scene.DeathZone.Reset();
                Play.Frames(1);
                // After the reset the player is still below the view, so the death fires again on
                // the next frame.
                Assert.Equal(2, deaths);
            }
            finally
            {
                GameEvents.OnPlayerDied -= died;
            }
        }

        [Fact]
        public void The_score_is_the_best_height_above_the_start_and_shows_as_a_whole_number()
        {
            GameScene scene = Play.NewScene();
            scene.Player.transform.position = new Vector3(0f, 3f, 0f);
            Rigidbody2D body = scene.Player.GetComponent<Rigidbody2D>();
            Play.Frames(1);
            // The start height is taken as 3, where the player stands, so the score reads 0.
            Assert.Equal("0", scene.ScoreText.text);

            body.linearVelocity = new Vector2(0f, 5f);
            Play.Seconds(2f);
            // 5 units a second for 2 seconds is 10 above the start.
            Assert.Equal(10f, scene.Score.GetScore(), 0.1f);
            Assert.Equal("10", scene.ScoreText.text);

            body.linearVelocity = new Vector2(0f, -2f);
            Play.Seconds(1f);
            // Falling back 2 units leaves the best height, and so the score, at 10.
            Assert.Equal(10f, scene.Score.GetScore(), 0.1f);

            // The player is near 3 + 10 - 2 = 11, so the new start is the current height.
            scene.Score.ResetScore(11f);
            Assert.Equal(0f, scene.Score.GetScore());
            Assert.Equal("0", scene.ScoreText.text);
            body.linearVelocity = new Vector2(0f, 2f);
            Play.Seconds(1f);
            // Climbing 2 units a second for 1 second from the new start gives 2.
            Assert.Equal(2f, scene.Score.GetScore(), 0.1f);
        }

        [Fact]
        public void The_first_death_pauses_and_shows_the_score_and_later_reports_change_nothing()
        {
            GameScene scene = Play.NewScene();
            scene.Player.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0f, 4f);
            Play.Seconds(2f);
            GameEvents.OnPlayerDied?.Invoke();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(scene.GameOverPanel.activeSelf);
            // 4 units a second for 2 seconds gives 8, shown as a whole number.
            Assert.Equal("8", scene.FinalScoreText.text);

            float time = Time.time, playerY = scene.Player.transform.position.y;
            Play.Seconds(1f);
            Assert.Equal(time, Time.time);
            // With time scale 0, frames advance neither the clock nor the player.
            Assert.Equal(playerY, scene.Player.transform.position.y);

            scene.Player.transform.position = new Vector3(0f, 20f, 0f);
            Play.Frames(1);
            GameEvents.OnPlayerDied?.Invoke();
            Assert.Equal(0f, Time.timeScale);
            // A second death report after the player moved higher keeps the pause and the first
            // final score.
            Assert.Equal("8", scene.FinalScoreText.text);
        }

        [Fact]
        public void Restart_puts_everything_back_and_starts_the_game_again()
        {
            GameScene scene = Play.NewScene();
            Rigidbody2D body = scene.Player.GetComponent<Rigidbody2D>();
            body.linearVelocity = new Vector2(0f, 4f);
            Play.Seconds(6f);
            scene.Masks.ForceSpawnMask(0);
            scene.Player.transform.position = new Vector3(3f, -100f, 0f);
            // The player is far below the view with a mask active, so the next frame ends the run.
            Play.Frames(1);
            Assert.True(scene.GameOverPanel.activeSelf);

            int starts = 0;
            Action started = () => starts++;
            GameEvents.OnGameStarted += started;
            try
            {
                // The button's click starts the game again through the OnGameStarted event, which
                // fires once.
                scene.RestartButton.onClick.Invoke();
            }
            finally
            {
                GameEvents.OnGameStarted -= started;
            }

            Assert.Equal(1, starts);
            Assert.False(scene.GameOverPanel.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0f, scene.Player.transform.position.x);
            Assert.Equal(0f, scene.Player.transform.position.y);
            Assert.Equal(0f, body.linearVelocity.y);
            Assert.Equal(0, scene.Player.GetComponent<TrailRenderer>().positionCount);
            // The camera is back at the player's 0 plus its 2-unit offset.
            Assert.Equal(2f, scene.FollowCamera.transform.position.y);
            Assert.Equal(0f, scene.Score.GetScore());
            Assert.Equal("0", scene.ScoreText.text);
            Assert.Empty(Play.ActiveChildren(scene.Masks.transform));
            Assert.Empty(Play.ActiveChildren(scene.Platforms.transform));
            float[] tiles = Play.ActiveChildren(scene.Background.transform).Select(t => t.position.y).OrderBy(y => y).ToArray();
            // Three 12-high tiles stacked around the camera at 2: 2 - 12, 2 and 2 + 12.
            Assert.Equal(new[] { -10f, 2f, 14f }, tiles);

            Play.Frames(1);
            // Platforms are 0.5 high, so the lowest bottom is its center minus 0.25; its gap above
            // the start height 0 must lie within the allowed gap range.
            float lowest = Play.ActiveChildren(scene.Platforms.transform).Min(p => p.position.y) - 0.25f;
            Assert.InRange(lowest, scene.PlatformSettings.MinVerticalGap, scene.PlatformSettings.MaxVerticalGap);
        }
    }
}
