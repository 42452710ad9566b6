/*
 * Runs an enemy creature: Begin places, turns and equips it, then Update moves it each frame along
 * the direction vector. A raycast on the current layer, reaching rayDistance scaled by the
 * creature's size, turns it aside when something is ahead. GoEat and RunAway, called from outside
 * (for example by Sensor), aim it at food or away from a threat. Eating or turning clears the
 * target. Health changes create, resize or remove a bar under root.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Creature
{
    [Header("Enemy - State")]
    public Vector2 direction;
    public IFood target;

    public string[] textAbilities;
    public string textPassiveAbility;

    public List<Hand> claws;
    public List<Hand> spikes;

    private Transform healthBar;
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Default probe length, restored by EndEat; GoEat shortens rayDistance to 2 while heading for
    /// food.
    /// </summary>
    private const int constRayDistance = 4;

    private int rayDistance = 4;
    /// <summary>
    /// Passed as the layer mask to the raycast; EnableSwimming switches it to Layer.ground.
    /// </summary>
    private int layer = Layer.terrain;

    /// <summary>
    /// Prefab shared by all enemies; it must be assigned before any enemy is damaged, because
    /// CreateHealthBar instantiates it.
    /// </summary>
    public static GameObject healthBarObject;

    public void Begin(Vector3 position)
    {
        SetPosition(position);

        float rotation;

        // In the game scene the enemy turns toward the player; for example, a player straight to
        // the right gives Atan2 0, so rotation 90.
        if (Scene.current == SceneName.Game)
        {
            Vector3 relativeOfPlayer = Library.player.GetPosition() - position;
            rotation = Mathf.Atan2(relativeOfPlayer.y, relativeOfPlayer.x) * Mathf.Rad2Deg + 90;
        }
        else rotation = Random.Range(0, 360);

        SetRotation(rotation);

        // The shared empty transform serves only to produce axes. The blend of its right and up
        // axes lies between angles rotation−135 and rotation−45, and it is not normalized: random
        // 0.5 gives a length of about 0.71.
        var transform = Info.emptyTransform;
        transform.rotation = Quaternion.Euler(0, 0, rotation - 135);

        float random = Random.value;
        direction = random * transform.right + (1 - random) * transform.up;

        // The passive ability is built at level 0, and every active one at Info.enemyAbilityLevel.
        int length = textAbilities.Length;
        var passive = new Progress.Ability(textPassiveAbility, 0);
        var abilities = new Progress.Ability[length];

        for (int i = 0; i < length; i++)
            abilities[i] = new Progress.Ability(textAbilities[i], Info.enemyAbilityLevel);

        // CreatureLoader reads these static fields, so they must be set before ApplyAbilities.
        CreatureLoader.claws = claws;
        CreatureLoader.spikes = spikes;
        CreatureLoader.creature = this;

        CreatureLoader.ApplyAbilities(abilities, passive);

        // Indexes base.abilities with the same count, so this relies on ApplyAbilities having
        // filled that many entries.
        for (int i = 0; i < length; i++)
            base.abilities[i].AssignEnemyAbility(this);

        // With enemyBoost 0 the enemy keeps 75% of its speed.
        speed *= 0.75f + Info.enemyBoost;

        StartLegsAnimation();
    }

    private void Update()
    {
        if (Info.pause)
            return;

        // Only meat eaters keep a target, so they re-aim every frame at food that moves.
        if (meatEater && target != null)
            SetFollowingDirection();

        // If none of the three candidate directions is clear, direction stays as it was.
        if (CastRay(direction))
            GetNewDirection();

        Move(direction);
    }

    public override void PlaySound()
    {
        if (meatEater)
            Library.controller.PlayEnemySound(GetPosition());
    }

    /// <summary>
    /// The reach grows with size: the default 4 at localScale.x 1.5 gives 6 units.
    /// </summary>
    private bool CastRay(Vector2 direction) =>
        Physics2D.Raycast(rigidbody.position, direction, rayDistance * transform.localScale.x, layer);

    private void GetNewDirection()
    {
        // Candidates are the enemy's right, left and up axes; its down axis is never tried.
        Vector2[] directions =
        {
            transform.right,
            -transform.right,
            transform.up
        };

        directions.Shuffle();

        for (int i = 0; i < 3; i++)
        {
            if (IsDirectionAvailable(directions[i]))
                return;
        }
    }

    private bool IsDirectionAvailable(Vector2 direction)
    {
        if (CastRay(direction)) return false;

        // Taking a clear direction also drops the target through EndEat, so a blocked chase is
        // abandoned.
        this.direction = direction;

        EndEat();

        return true;
    }

    /// <summary>
    /// The target is not cleared, so a meat eater that still holds one re-aims at it on the next
    /// Update and overrides this escape.
    /// </summary>
    public void RunAway(IFood target) =>
        direction = (rigidbody.position - target.GetPosition()).normalized;

    public override void Eat(Food food, float size)
    {
        base.Eat(food, size);
        EndEat();
    }

    public void EndEat()
    {
        target = null;
        rayDistance = constRayDistance;
    }

    /// <summary>
    /// Non-meat eaters store no target, so they head toward the food only once; both kinds get the
    /// shorter probe of 2.
    /// </summary>
    public void GoEat(IFood target)
    {
        if (meatEater) this.target = target;

        rayDistance = 2;

        SetFollowingDirection(target);
    }

    private void SetFollowingDirection() => SetFollowingDirection(target);

    /// <summary>
    /// A normalized vector from the enemy to the target; it is zero when both positions coincide.
    /// </summary>
    private void SetFollowingDirection(IFood target) =>
        direction = (target.GetPosition() - rigidbody.position).normalized;

    public override void SetHealth(float value)
    {
        base.SetHealth(value);

        // The bar exists only while health is below maximum. A destroyed Unity object tests false,
        // so a later hit creates a new bar.
        if (health < maxHealth)
        {
            if (!healthBar) CreateHealthBar();
            UpdateHealthBar();
        }
        else if (healthBar) Destroy(healthBarParent.gameObject);
    }

    private void CreateHealthBar()
    {
        healthBarParent = Instantiate(healthBarObject, root).transform;
        healthBar = healthBarParent.GetChild(0);
        spriteRenderer = healthBar.GetComponent<SpriteRenderer>();
    }

    private void UpdateHealthBar()
    {
        // Example: health 30 of 120 gives 0.25, so width 0.8, moved by −1.2. That keeps the left
        // edge at −1.6, where the full 3.2-wide bar starts.
        float percentage = health / maxHealth;

        spriteRenderer.size = new Vector2(3.2f * percentage, spriteRenderer.size.y);
        healthBar.localPosition = new Vector3(-3.2f * (1 - percentage) * 0.5f, 0);
    }

    /// <summary>
    /// Enemies ignore stamina.
    /// </summary>
    public override void SetStamina(float value) { }

    public override void EnableSwimming(int level)
    {
        base.EnableSwimming(level);
        // Swimmers probe the ground layer instead of terrain.
        layer = Layer.ground;
    }

    public override bool IsEnemy() => true;
}
