/*
 * Builds the game's objects in a fixed order, writes each script's private serialized fields
 * through reflection, and only then switches the objects on, so no script wakes before its
 * references are set. Add keeps each new object inactive and records it, and Set writes one named
 * private field. Prefab makes a template object with a centred sprite at 100 pixels per unit. The
 * returned GameScene's fields give the example and the tests direct handles on the camera, player,
 * spawners, score and UI.
 */
using System.Collections.Generic;
using System.Reflection;
using Alvitec.Background;
using Alvitec.Camera;
using Alvitec.Core;
using Alvitec.Enemies;
using Alvitec.Platforms;
using Alvitec.Player;
using Alvitec.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Alvitec.Example
{
    /// <summary>
    /// The game's scene, as a scene file would hold it: objects, prefabs with blank sprites,
    /// settings assets and the scripts' serialized fields. The example and the tests start from it.
    /// </summary>
    public class GameScene
    {
        public UnityEngine.Camera View;
        public VerticalFollowCamera FollowCamera;
        public GameObject Player;
        public Transform PlayerStart;
        public BackgroundTiler Background;
        public PlatformSpawnerSettings PlatformSettings;
        public PlatformSpawner Platforms;
        public MaskSpawnerSettings MaskSettings;
        public MaskSpawner Masks;
        public PlayerDeathZone DeathZone;
        public PlayerScoreTracker Score;
        public Text ScoreText;
        public GameObject GameOverPanel;
        public Text FinalScoreText;
        public Button RestartButton;
        public AlvitecUI UI;
        public GameManager GameManager;

        /// <summary>
        /// Every object made by Add, in creation order; Build activates them in this same order at
        /// its end.
        /// </summary>
        private readonly List<GameObject> _objects = new List<GameObject>();

        /// <summary>Builds the scene, then loads it: each object wakes (Awake, OnEnable) in order.</summary>
        public static GameScene Build()
        {
            var scene = new GameScene();

            GameObject camera = scene.Add("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 2f, -10f);
            scene.View = camera.AddComponent<UnityEngine.Camera>();
            scene.View.orthographic = true;
            // An orthographic size is half the view's height in units, so with the camera at y 2
            // the view spans y -3 to 7.
            scene.View.orthographicSize = 5f;
            scene.FollowCamera = camera.AddComponent<VerticalFollowCamera>();

            scene.Player = scene.Add("Player");
            scene.Player.tag = "Player";
            scene.Player.AddComponent<Rigidbody2D>();
            scene.Player.AddComponent<BoxCollider2D>();
            scene.Player.AddComponent<TrailRenderer>();
            // A new object sits at the origin, so the start point and the player both begin at y
            // 0.
            scene.PlayerStart = scene.Add("PlayerStart").transform;
            // The field name must match the script's private field exactly; a wrong name makes Set
            // throw.
            Set(scene.FollowCamera, "playerTransform", scene.Player.transform);

            // 1000 by 1200 pixels at 100 to a unit gives a tile of 10 by 12 units.
            GameObject backgroundPrefab = Prefab("Background", 1000, 1200);
            scene.Background = scene.Add("Background").AddComponent<BackgroundTiler>();
            Set(scene.Background, "backgroundPrefab", backgroundPrefab);
            Set(scene.Background, "cameraTransform", camera.transform);
            Set(scene.Background, "parallaxFactor", 0.5f);

            scene.PlatformSettings = ScriptableObject.CreateInstance<PlatformSpawnerSettings>();
            // Both are half a unit tall (50 pixels over 100); the first is 2 units wide and the
            // second 4.
            scene.PlatformSettings.PlatformPrefabs = new[] { Prefab("Platform", 200, 50), Prefab("WidePlatform", 400, 50) };
            scene.Platforms = scene.Add("PlatformSpawner").AddComponent<PlatformSpawner>();
            Set(scene.Platforms, "settings", scene.PlatformSettings);
            Set(scene.Platforms, "followCamera", scene.FollowCamera);

            GameObject maskPrefab = Prefab("Mask", 100, 100);
            maskPrefab.AddComponent<BoxCollider2D>().isTrigger = true;
            scene.MaskSettings = ScriptableObject.CreateInstance<MaskSpawnerSettings>();
            // The array holds the MaskEnemy component, not its object; instantiating a component
            // copies its whole object and returns the copy's matching component.
            scene.MaskSettings.maskPrefabs = new[] { maskPrefab.AddComponent<MaskEnemy>() };
            scene.MaskSettings.spawnStartHeight = 10f;
            scene.MaskSettings.scaleOverSwoop = true;
            // 4410 samples at 44100 Hz on one channel make a clip of 0.1 seconds.
            scene.MaskSettings.spawnSound = AudioClip.Create("MaskSpawn", 4410, 1, 44100, false);
            scene.MaskSettings.swoopSound = AudioClip.Create("MaskSwoop", 4410, 1, 44100, false);
            scene.MaskSettings.hitSound = AudioClip.Create("MaskHit", 4410, 1, 44100, false);
            Engine.Validate(scene.MaskSettings);
            scene.Masks = scene.Add("MaskSpawner").AddComponent<MaskSpawner>();
            Set(scene.Masks, "playerTransform", scene.Player.transform);
            Set(scene.Masks, "mainCamera", scene.View);
            Set(scene.Masks, "settings", scene.MaskSettings);

            // One object carries the death zone, the score tracker and the game manager, and their
            // scripts wake in the order they are added.
            GameObject systems = scene.Add("GameManager");
            scene.DeathZone = systems.AddComponent<PlayerDeathZone>();
            Set(scene.DeathZone, "playerTransform", scene.Player.transform);
            Set(scene.DeathZone, "followCamera", scene.FollowCamera);
            scene.Score = systems.AddComponent<PlayerScoreTracker>();
            Set(scene.Score, "playerTransform", scene.Player.transform);

            // The score label and the game-over panel are children of the canvas, and the restart
            // button is a child of the panel.
            GameObject canvas = scene.Add("Canvas");
            scene.ScoreText = scene.Add("ScoreText", canvas).AddComponent<Text>();
            scene.GameOverPanel = scene.Add("GameOverPanel", canvas);
            scene.FinalScoreText = scene.GameOverPanel.AddComponent<Text>();
            scene.RestartButton = scene.Add("RestartButton", scene.GameOverPanel).AddComponent<Button>();
            scene.UI = canvas.AddComponent<AlvitecUI>();
            Set(scene.UI, "scoreText", scene.ScoreText);
            Set(scene.UI, "gameOverPanel", scene.GameOverPanel);
            Set(scene.UI, "finalScoreText", scene.FinalScoreText);
            Set(scene.UI, "restartButton", scene.RestartButton);

            scene.GameManager = systems.AddComponent<GameManager>();
            Set(scene.GameManager, "playerTransform", scene.Player.transform);
            Set(scene.GameManager, "playerStartPosition", scene.PlayerStart);
            Set(scene.GameManager, "followCamera", scene.FollowCamera);
            Set(scene.GameManager, "platformSpawner", scene.Platforms);
            Set(scene.GameManager, "deathZone", scene.DeathZone);
            Set(scene.GameManager, "scoreTracker", scene.Score);
            Set(scene.GameManager, "backgroundTiler", scene.Background);
            Set(scene.GameManager, "alvitecUI", scene.UI);

            // Activating an object wakes its scripts. By now every Set has run, so AlvitecUI's
            // OnEnable finds its restart button assigned.
            foreach (GameObject gameObject in scene._objects) gameObject.SetActive(true);
            return scene;
        }

        /// <summary>Sets a serialized field, as a scene file does.</summary>
        public static void Set(object script, string field, object value) =>
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

        /// <summary>A prefab with a blank sprite of the given size in pixels, 100 to a unit.</summary>
        public static GameObject Prefab(string name, int width, int height)
        {
            GameObject prefab = Engine.CreatePrefab(name);
            // The pivot (0.5, 0.5) centres the sprite on the object's position; 200 by 50 pixels
            // gives bounds of 2 by 0.5 units.
            prefab.AddComponent<SpriteRenderer>().sprite =
                Sprite.Create(new Texture2D(width, height), new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
            return prefab;
        }

        // Objects wait inactive until the whole scene is built, as they do while a scene file loads.
        private GameObject Add(string name, GameObject parent = null)
        {
            var gameObject = new GameObject(name);
            // Deactivated before any component is added, so AddComponent does not wake scripts
            // early.
            gameObject.SetActive(false);
            // A null parent leaves the object at the root.
            gameObject.transform.parent = parent?.transform;
            _objects.Add(gameObject);
            return gameObject;
        }
    }
}
