/*
 * Runs the death-to-restart cycle while enabled. On player death it freezes time and shows the
 * game over screen with the current score. On restart it returns the player and each assigned
 * system to the start position, then raises OnGameStarted. Every reference is checked for null, so
 * a missing system is skipped instead of breaking the reset.
 */
using Alvitec.Camera;
using Alvitec.Platforms;
using Alvitec.Player;
using Alvitec.UI;
using UnityEngine;

namespace Alvitec.Core
{
    /// <summary>
    /// Handles game state: death, game over, and restart.
    /// Attach to: GameManager GameObject
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [Header("Player")]
        [SerializeField] private Transform playerTransform;
        [SerializeField] private Transform playerStartPosition;

        [Header("Systems")]
        [SerializeField] private VerticalFollowCamera followCamera;
        [SerializeField] private PlatformSpawner platformSpawner;
        [SerializeField] private PlayerDeathZone deathZone;
        [SerializeField] private PlayerScoreTracker scoreTracker;
        [SerializeField] private Background.BackgroundTiler backgroundTiler;

        [Header("UI")]
        [SerializeField] private AlvitecUI alvitecUI;

        /// <summary>
        /// Blocks repeated death events from re-pausing the game or reopening the game over screen
        /// until RestartGame clears it.
        /// </summary>
        private bool _isGameOver;
        private Rigidbody2D _playerRigidbody;
        private TrailRenderer _playerTrailRenderer;

        private void Awake()
        {
            if (playerTransform != null)
            {
                _playerRigidbody = playerTransform.GetComponent<Rigidbody2D>();
                // Searches the children as well as the player, since the trail may sit on a child
                // object.
                _playerTrailRenderer = playerTransform.GetComponentInChildren<TrailRenderer>();
            }
        }

        private void OnEnable()
        {
            // Static delegates keep these handlers alive, so OnDisable must remove them to stop
            // calls into a disabled or destroyed manager.
            GameEvents.OnPlayerDied += HandlePlayerDeath;
            GameEvents.OnGameRestarted += RestartGame;
        }

        private void OnDisable()
        {
            GameEvents.OnPlayerDied -= HandlePlayerDeath;
            GameEvents.OnGameRestarted -= RestartGame;
        }

        private void Start()
        {
            if (platformSpawner != null && playerStartPosition != null)
            {
                platformSpawner.SetStartHeight(playerStartPosition.position.y);
            }
        }

        private void HandlePlayerDeath()
        {
            if (_isGameOver) return;
            // Setting the flag first makes a second death event return early. The time scale of 0
            // that follows halts scaled time and physics steps until restart.
            _isGameOver = true;

            // Pause the game
            Time.timeScale = 0f;

            // Show game over UI
            float score = scoreTracker != null ? scoreTracker.GetScore() : 0f;
            if (alvitecUI != null)
            {
                alvitecUI.ShowGameOver(score);
            }
        }

        private void RestartGame()
        {
            // Unpause
            Time.timeScale = 1f;
            // Clearing the flag re-arms HandlePlayerDeath for the next run.
            _isGameOver = false;

            // Reset player position
            if (playerTransform != null && playerStartPosition != null)
            {
                playerTransform.position = playerStartPosition.position;

                if (_playerRigidbody != null)
                {
                    // Zeroing the velocity keeps the player from carrying the death's fall speed
                    // into the new run.
                    _playerRigidbody.linearVelocity = Vector2.zero;
                }

                // Clear trail
                if (_playerTrailRenderer != null)
                {
                    // Without clearing, the trail would draw a streak from the death point to the
                    // start.
                    _playerTrailRenderer.Clear();
                }
            }

            // Reset camera
            if (followCamera != null && playerStartPosition != null)
            {
                followCamera.ResetCamera(playerStartPosition.position);
            }

            // Reset platforms
            if (platformSpawner != null && playerStartPosition != null)
            {
                platformSpawner.ResetPlatforms();
                // Existing platforms are cleared before the start height is given again, the same
                // height Start supplies on the first run.
                platformSpawner.SetStartHeight(playerStartPosition.position.y);
            }

            // Reset death zone (this will also clear and respawn masks)
            if (deathZone != null)
            {
                deathZone.Reset();
            }

            // Reset score
            if (scoreTracker != null && playerStartPosition != null)
            {
                scoreTracker.ResetScore(playerStartPosition.position.y);
            }

            // Reset background
            if (backgroundTiler != null)
            {
                // BackgroundTiler.Reset lays the tiles out around the camera's current position,
                // so it runs after the camera has been reset.
                backgroundTiler.Reset();
            }

            // Notify other systems
            GameEvents.OnGameStarted?.Invoke();
        }
    }
}
