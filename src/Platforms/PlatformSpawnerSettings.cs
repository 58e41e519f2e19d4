/*
 * Holds the tuning values for platform spawning in a ScriptableObject asset made from the Unity
 * asset menu; the class stores data only and has no logic of its own.
 */
using UnityEngine;

namespace Alvitec.Platforms
{
    /// <summary>
    /// ScriptableObject for configuring platform spawning system.
    /// </summary>
    [CreateAssetMenu(fileName = "PlatformSpawnerSettings", menuName = "Alvitec/Platform Spawner Settings")]
    public class PlatformSpawnerSettings : ScriptableObject
    {
        [Header("Platform Prefabs")]
        [Tooltip("Platform prefabs to spawn (randomly selected)")]
        public GameObject[] PlatformPrefabs;

        [Header("Spawn Area")]
        [Tooltip("Minimum X position for platform spawning")]
        public float MinX = -5f;
        
        [Tooltip("Maximum X position for platform spawning")]
        public float MaxX = 5f;
        
        /// <summary>
        /// Each Range attribute clamps only its own field in the inspector, and the two ranges
        /// overlap from 1 to 5, so whether the minimum gap stays below the maximum rests on the
        /// values entered.
        /// </summary>
        [Header("Vertical Spacing (Edge to Edge)")]
        [Tooltip("Minimum gap between top of one platform and bottom of the next")]
        [Range(0.5f, 5f)]
        public float MinVerticalGap = 1.5f;
        
        [Tooltip("Maximum gap between top of one platform and bottom of the next")]
        [Range(1f, 8f)]
        public float MaxVerticalGap = 3f;
        
        [Header("Generation")]
        [Tooltip("How far above camera top to spawn platforms")]
        public float SpawnAheadDistance = 15f;
        
        [Tooltip("How far below camera bottom to despawn platforms")]
        public float DespawnBelowDistance = 10f;

        /// <summary>
        /// Plain int with no Range attribute, so the inspector accepts zero or negative values.
        /// </summary>
        [Header("Object Pool")]
        [Tooltip("Initial number of platforms in the pool")]
        public int InitialPoolSize = 20;
    }
}
