/*
 * Static delegate fields let systems announce deaths, starts, restarts and score changes.
 */
using System;

namespace Alvitec.Core
{
    public static class GameEvents
    {
        public static Action OnPlayerDied;
        public static Action OnGameStarted;
        public static Action OnGameRestarted;
        public static Action<float> OnScoreChanged;
    }
}
