using UnityEngine;
using Alvitec.Core;

namespace Alvitec.Enemies
{
    using Camera = UnityEngine.Camera;

    /// <summary>
    /// Mask enemy that swoops across the screen to attack the player.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class MaskEnemy : MonoBehaviour
    {
        // Components
        private Transform playerTransform;
        private SpriteRenderer spriteRenderer;
        private Collider2D col;
        private Camera mainCamera;
        
        // Settings
        private MaskSpawnerSettings settings;
        
        // State
        private Vector3 swoopStartPos;
        private Vector3 swoopEndPos;
        private float swoopDuration;
        private float swoopTimer;
        private bool isActive;
        private float arcOffset;
        private float currentSize;
        private float startSize;
        private float endSize;

        /// <summary>
        /// Initializes the mask with references.
        /// </summary>
        public void Initialize(Transform player, Camera cam, MaskSpawnerSettings spawnerSettings)
        {
            // These references are set before OnSpawn, because SetupSwoop silently does nothing
            // when any of them is null.
            playerTransform = player;
            mainCamera = cam;
            settings = spawnerSettings;
        }

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            col = GetComponent<Collider2D>();
            
            // Initialize can run before Awake on a fresh instance, so Camera.main is only a
            // fallback when no camera was passed in.
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }
        }

        /// <summary>
        /// Called when mask is spawned from pool. Starts the swoop movement.
        /// </summary>
        public void OnSpawn(float sizeMultiplier, float duration)
        {
            SetupSwoop(sizeMultiplier, duration);
            isActive = true;
            
            // Play swoop sound
            PlaySound(settings?.swoopSound);
        }

        /// <summary>
        /// Called when mask is returned to pool.
        /// </summary>
        public void OnDespawn()
        {
            isActive = false;
        }

        /// <summary>
        /// Sets up the swoop trajectory from off-screen to off-screen.
        /// </summary>
        private void SetupSwoop(float sizeMultiplier, float duration)
        {
            if (playerTransform == null || mainCamera == null || settings == null)
            {
                return;
            }

            // Store size settings
            currentSize = sizeMultiplier;
            // Start and end sizes are the height-based size scaled by the settings multipliers;
            // for example, size 1.2 with multipliers 0.5 and 1.5 gives 0.6 growing to 1.8.
            startSize = currentSize * settings.startSizeMultiplier;
            endSize = currentSize * settings.endSizeMultiplier;
            
            // With scaling disabled, both ends collapse to the base size and UpdateSwoop never
            // touches the scale again.
            if (!settings.scaleOverSwoop)
            {
                startSize = currentSize;
                endSize = currentSize;
            }
            
            // Apply initial scale
            transform.localScale = Vector3.one * startSize;

            // Store duration (already calculated by spawner based on height)
            swoopDuration = duration;
            swoopTimer = 0f;

            // Get camera bounds in world space
            float cameraWidth = mainCamera.orthographicSize * 2f * mainCamera.aspect;
            Vector3 cameraPos = mainCamera.transform.position;

            // Determine spawn height (player's height + some vertical offset)
            float heightOffset = settings.GetSpawnHeightOffset();
            float spawnHeight = playerTransform.position.y + heightOffset;

            // Choose random direction (left to right or right to left)
            bool fromLeft = Random.value > 0.5f;

            // Calculate start and end positions
            float startX, endX;
            if (fromLeft)
            {
                // The start lies past the left edge by spawnOffscreenDistance and the end past the
                // right edge by overshootDistance, so the mask enters and leaves out of view.
                startX = cameraPos.x - cameraWidth / 2f - settings.spawnOffscreenDistance;
                endX = cameraPos.x + cameraWidth / 2f + settings.overshootDistance;
            }
            else
            {
                startX = cameraPos.x + cameraWidth / 2f + settings.spawnOffscreenDistance;
                endX = cameraPos.x - cameraWidth / 2f - settings.overshootDistance;
            }

            swoopStartPos = new Vector3(startX, spawnHeight, 0f);
            
            // Target player's body (center, not head)
            float targetHeight = settings.GetTargetHeightOffset();
            Vector3 playerTarget = playerTransform.position + Vector3.up * targetHeight;
            // The end point keeps the spawn height, so the straight path stays horizontal and any
            // movement toward the player comes only from the arc.
            swoopEndPos = new Vector3(endX, spawnHeight, 0f);
            
            // Calculate arc offset based on where player will be
            // arcOffset represents how much more the mask should dip toward player
            arcOffset = swoopStartPos.y - playerTarget.y;

            // Position at start
            transform.position = swoopStartPos;

            // Flip sprite to face travel direction
            spriteRenderer.flipX = !fromLeft;
        }

        private void Update()
        {
            if (!isActive)
            {
                return;
            }

            UpdateSwoop();
        }

        /// <summary>
        /// Moves the mask along its swoop trajectory.
        /// </summary>
        private void UpdateSwoop()
        {
            if (settings == null)
            {
                return;
            }
            
            // Scaled delta time is used, so the swoop freezes while the game is paused.
            swoopTimer += Time.deltaTime;
            
            // Calculate progress (0 to 1)
            float t = Mathf.Clamp01(swoopTimer / swoopDuration);
            
            // Apply swoop curve easing
            float easedT = settings.swoopCurve.Evaluate(t);
            
            // Calculate position along straight line (left to right progression)
            Vector3 straightPos = Vector3.Lerp(swoopStartPos, swoopEndPos, easedT);
            
            // Add arc offset using sine for smooth dip that peaks at arcPeakPosition
            float dipStrength;
            // The dip ramps linearly from 0 at t=0 up to 1 at arcPeakPosition and back down to 0
            // at t=1; a peak value of 0 or 1 makes one of these divisions divide by zero.
            if (easedT <= settings.arcPeakPosition)
            {
                // Rising to peak
                dipStrength = easedT / settings.arcPeakPosition;
            }
            else
            {
                // Falling from peak
                dipStrength = 1f - ((easedT - settings.arcPeakPosition) / (1f - settings.arcPeakPosition));
            }
            
            // Apply sine for smooth dip, multiplied by arcHeight for control
            float yOffset = Mathf.Sin(dipStrength * Mathf.PI * 0.5f) * arcOffset * settings.arcHeight;
            // The offset is subtracted, so a positive arcOffset pulls the mask down toward the
            // player, reaching full depth at the peak.
            straightPos.y -= yOffset;
            
            transform.position = straightPos;
            
            // Update size over time
            if (settings.scaleOverSwoop)
            {
                float sizeT = settings.sizeCurve.Evaluate(t);
                float currentScale = Mathf.Lerp(startSize, endSize, sizeT);
                transform.localScale = Vector3.one * currentScale;
            }
            
            // Check if swoop is complete
            if (t >= 1f)
            {
                isActive = false;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handles collision with player.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            // Both trigger and solid collisions are handled, so either kind of collider setup on
            // the prefab ends the run.
            if (other.CompareTag("Player"))
            {
                HandlePlayerCollision();
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                HandlePlayerCollision();
            }
        }

        /// <summary>
        /// Handles collision with player - triggers death.
        /// </summary>
        private void HandlePlayerCollision()
        {
            // Play hit sound
            PlaySound(settings?.hitSound);
            
            // Trigger player death via event system
            GameEvents.OnPlayerDied?.Invoke();
        }

        /// <summary>
        /// Plays a sound effect at the mask's position.
        /// </summary>
        private void PlaySound(AudioClip clip)
        {
            if (clip != null && settings != null)
            {
                // PlayClipAtPoint creates its own temporary source, so the sound keeps playing
                // after the mask is deactivated.
                AudioSource.PlayClipAtPoint(clip, transform.position, settings.maskAudioVolume);
            }
        }
    }
}
