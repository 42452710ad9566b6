using UnityEngine;

public static class Engine
{
    /// <summary>
    /// Tuning constants shared by gameplay; changing them alters balance across every level.
    /// </summary>
    public const int

        /// <summary>
        /// Lenght of a field side
        /// </summary>
        fieldSize = 2,

        /// <summary>
        /// As soon as I didn't test your phone for frame rate caps at many levels
        /// I set the minimum and often it is even than 60
        /// </summary>
        fixedFrameRate = 30,

        /// <summary>
        /// An ammount of bones in Models.creature
        /// </summary>
        bonesInSkieleton = 9,

        /// <summary>
        /// An ammount of abilities for every creature
        /// </summary>
        amountOfAbilities = 4,

        amountOfAbilityLevels = 5,

        /// <summary>
        /// Creatures hand speed, also used for creatures tail and head on some level (*10)
        /// </summary>
        liftSpeed = 4;

    /// <summary>
    /// Position of a background when there is no building below
    /// </summary>
    public const float beginningHeight = -0.8f;

    public const int
        maxStamina = 100,

        /// <summary>
        /// Many points user may get once, divided by 5
        /// </summary>
        scoreMultiplier = 5,

        /// <summary>
        /// Amount of level this version has
        /// </summary>
        amountOfLevels = 80,

        /// <summary>
        /// The first version had 40 levels, this is used to distibute levels by the game version
        /// </summary>
        amountOfLevelsInFirstVersion = 40,

        /// <summary>
        /// Amount of maps for every land
        /// </summary>
        mapPerLand = 8;

    /// <summary>
    /// Used for situations creature not moving but its velocity is not zero
    /// </summary>
    public const float enemySlowdown = 0.75f;

    /// <summary>
    /// Health combines a per-size term and a per-unit term.
    /// </summary>
    public const int
        /// <summary>
        /// Creature health = health * healthPerSize + healthPerUnit * health;
        /// </summary>
        healthPerSize = 50,

        /// <summary>
        /// Creature health = health * healthPerSize + healthPerUnit * health;
        /// </summary>
		healthPerUnit = 5;

    public const float
        /// <summary>
        /// Size for every unit in health
        /// </summary>
		sizePerUnit = 0.01f,

        /// <summary>
        /// Creature dna = health * dnaPerUnit
        /// </summary>
		dnaPerUnit = 0.025f;

    /// <summary>
    /// Time of poison, after when health = 0
    /// </summary>
    public const int durationOfFoodPoisoning = 6, durationOfSpikePoisoning = 4;

    /// <summary>
    /// Used instead of Update for reduce usage when swimming
    /// </summary>
    public static readonly WaitForSeconds swimmingTester = new WaitForSeconds(0.1f);

    /// <summary>
    /// Time aren eggid and egg became a creature
    /// </summary>
    public static readonly WaitForSeconds growingTime = new WaitForSeconds(15);

}
