using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvitec.Example;
using UnityEngine;
using Xunit;

// The engine's scene and time are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alvitec.Tests
{
    /// <summary>Runs the example's scene as the host does.</summary>
    public static class Play
    {
        public const float FrameTime = 0.02f;

        public static GameScene NewScene()
        {
            Engine.ClearScene();
            UnityEngine.Random.InitState(1);
            return GameScene.Build();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.RunFrame(FrameTime);
        }

        public static void Seconds(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

        public static List<Transform> ActiveChildren(Transform parent) =>
            Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf).ToList();

        /// <summary>What the engine logs while the action runs.</summary>
        public static string Log(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}
