using Alvitec.Core;
using UnityEngine;

namespace Alvitec.Player
{
    /// <summary>
    /// The score is the greatest height the player has reached above the start height.
    /// Attach to: GameManager GameObject
    /// </summary>
    public class PlayerScoreTracker : MonoBehaviour
    {
        [SerializeField] private Transform playerTransform;

        private float _startHeight;
        private float _score;

        private void Start()
        {
            if (playerTransform != null)
            {
                ResetScore(playerTransform.position.y);
            }
        }

        private void Update()
        {
            if (playerTransform == null) return;

            // Only a new best height counts, so falling never lowers the score.
            float height = playerTransform.position.y - _startHeight;
            if (height > _score)
            {
                _score = height;
                GameEvents.OnScoreChanged?.Invoke(_score);
            }
        }

        public float GetScore()
        {
            return _score;
        }

        public void ResetScore(float startY)
        {
            _startHeight = startY;
            _score = 0f;
            GameEvents.OnScoreChanged?.Invoke(_score);
        }
    }
}
