/*
 * Keeps the canvas in step with game events: score changes rewrite the score label, a game start
 * hides the game-over panel, and a restart click raises the restart event. ShowGameOver fills in
 * the rounded final score and shows the panel.
 */
using Alvitec.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.UI
{
    /// <summary>
    /// Shows the score while playing, and the game-over panel with the final score and restart.
    /// Attach to: Canvas GameObject
    /// </summary>
    public class AlvitecUI : MonoBehaviour
    {
        [Header("Score")]
        [SerializeField] private Text scoreText;

        [Header("Game Over")]
        [SerializeField] private GameObject gameOverPanel;
        [SerializeField] private Text finalScoreText;
        [SerializeField] private Button restartButton;

        /// <summary>
        /// restartButton must be assigned before the object is enabled, or AddListener is reached
        /// through null and throws.
        /// </summary>
        private void OnEnable()
        {
            GameEvents.OnScoreChanged += UpdateScore;
            GameEvents.OnGameStarted += HideGameOver;
            restartButton.onClick.AddListener(RequestRestart);
        }

        private void OnDisable()
        {
            GameEvents.OnScoreChanged -= UpdateScore;
            GameEvents.OnGameStarted -= HideGameOver;
            restartButton.onClick.RemoveListener(RequestRestart);
        }

        private void Start()
        {
            HideGameOver();
        }

        public void ShowGameOver(float score)
        {
            // Rounds half to even, so 12.5 shows 12 and 13.5 shows 14.
            finalScoreText.text = Mathf.RoundToInt(score).ToString();
            gameOverPanel.SetActive(true);
        }

        private void HideGameOver()
        {
            gameOverPanel.SetActive(false);
        }

        private void UpdateScore(float score)
        {
            scoreText.text = Mathf.RoundToInt(score).ToString();
        }

        private void RequestRestart()
        {
            GameEvents.OnGameRestarted?.Invoke();
        }
    }
}
