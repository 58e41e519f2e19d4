/*
 * Keeps the camera on a height that only climbs: each frame `_maxY` rises at a fixed rate once the
 * start delay has passed, and it eases toward the player's offset height when the player is above
 * it. The result is then written into the transform's y. Start and ResetCamera set `_maxY` and the
 * delay clock, and GetBottomY/GetTopY report the visible vertical edges.
 */
using UnityEngine;

namespace Alvitec.Camera
{
    /// <summary>
    /// Vertical-only follow camera for Rise UP!
    /// Camera auto-scrolls upward + catches up to player.
    /// Never goes back down - maxY ratchet.
    /// </summary>
    public class VerticalFollowCamera : MonoBehaviour
    {
        [Header("Target")]
        [SerializeField] private Transform playerTransform;

        [Header("Follow Settings")]
        [Tooltip("Camera looks this much above the player")]
        [SerializeField] private float verticalOffset = 2f;

        [Tooltip("How smoothly the camera follows when player is ahead")]
        [SerializeField] private float smoothSpeed = 5f;

        [Header("Auto Scroll")]
        [Tooltip("Constant upward scroll speed")]
        [SerializeField] private float autoScrollSpeed = 1f;

        [Tooltip("Delay before auto-scroll starts (gives player time to react)")]
        [SerializeField] private float autoScrollDelay = 2f;

        /// <summary>
        /// Camera height that LateUpdate only ever increases; only Start and ResetCamera can set it
        /// lower.
        /// </summary>
        private float _maxY;
        private float _gameStartTime;
        private UnityEngine.Camera _camera;

        private void Awake()
        {
            _camera = GetComponent<UnityEngine.Camera>();
        }

        private void Start()
        {
            _gameStartTime = Time.time;
            if (playerTransform != null)
            {
                _maxY = playerTransform.position.y + verticalOffset;
                Vector3 pos = transform.position;
                pos.y = _maxY;
                transform.position = pos;
            }
        }

        /// <summary>
        /// Runs after Update, so it reads the player's position for this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (playerTransform == null) return;

            // Auto-scroll after delay
            if (Time.time >= _gameStartTime + autoScrollDelay)
            {
                // Scaled by deltaTime so the climb is per second: at speed 1 the camera rises one
                // unit each second.
                _maxY += autoScrollSpeed * Time.deltaTime;
            }

            // Camera catches up to player if player is ahead
            float targetY = playerTransform.position.y + verticalOffset;
            if (targetY > _maxY)
            {
                // Here t = smoothSpeed * deltaTime, for example 5 * 0.02 = 0.1, which closes 10%
                // of the gap each frame; Lerp clamps t at 1.
                _maxY = Mathf.Lerp(_maxY, targetY, smoothSpeed * Time.deltaTime);
            }

            Vector3 pos = transform.position;
            pos.y = _maxY;
            transform.position = pos;
        }

        public float GetBottomY()
        {
            // orthographicSize is half the view height, so a camera at y 10 with size 5 gives a
            // bottom of 5.
            return transform.position.y - _camera.orthographicSize;
        }

        public float GetTopY()
        {
            return transform.position.y + _camera.orthographicSize;
        }

        /// <summary>
        /// Restarts the scroll delay and may move the camera down, which LateUpdate never does.
        /// </summary>
        public void ResetCamera(Vector3 startPosition)
        {
            _gameStartTime = Time.time;
            _maxY = startPosition.y + verticalOffset;
            Vector3 pos = transform.position;
            pos.y = _maxY;
            transform.position = pos;
        }
    }
}
