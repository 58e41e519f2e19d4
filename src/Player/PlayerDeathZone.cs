using Alvitec.Camera;
using Alvitec.Core;
using UnityEngine;

namespace Alvitec.Player
{
    /// <summary>
    /// Ends the run when the player drops below the camera's view.
    /// Attach to: GameManager GameObject
    /// </summary>
    public class PlayerDeathZone : MonoBehaviour
    {
        [SerializeField] private Transform playerTransform;
        [SerializeField] private VerticalFollowCamera followCamera;

        private bool _hasDied;

        private void Update()
        {
            if (_hasDied || playerTransform == null || followCamera == null) return;

            // Reported once: a player that stays below the view is not reported every frame.
            if (playerTransform.position.y < followCamera.GetBottomY())
            {
                _hasDied = true;
                GameEvents.OnPlayerDied?.Invoke();
            }
        }

        // Called on game restart
        public void Reset()
        {
            _hasDied = false;
        }
    }
}
