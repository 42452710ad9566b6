using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state of the running game: scene references, flags and the body-part prefabs.
/// </summary>
public static class Info
{
    public static Transform canvas;
    public static Transform emptyTransform;
    public static string path;
    public static bool pro;
    public static bool pause;
    public static bool gameOver;
    public static int controlType;
    public static float enemyBoost;
    public static int enemyAbilityLevel;

    /// <summary>
    /// The creature texture is 512 x textureHeight pixels.
    /// </summary>
    public const int textureHeight = 256;

    /// <summary>
    /// The creature whose meat collider this is, or null for any other collider.
    /// </summary>
    public static Creature GetCreatureFromMeat(Collider2D collider)
    {
        Carrion carrion = collider.GetComponent<Carrion>();
        return carrion ? carrion.creature : null;
    }

    public static class Body
    {
        /// <summary>
        /// Body-part prefabs by their catalogue name (EditorImprovement).
        /// </summary>
        public static Dictionary<string, GameObject> allParts = new Dictionary<string, GameObject>();

        /// <summary>
        /// Mouth prefabs by food type: 0 meat, 1 plant.
        /// </summary>
        public static GameObject[] mouth;
    }
}
