using System.Collections;
using Script.Library.Ability;
using UnityEngine;

/// <summary>
/// Base of the player and the enemies: health, stamina, size, movement, eating and abilities.
/// </summary>
public class Creature : MonoBehaviour
{
    [Header("Creature - State")]
    public float health = 100;
    public float maxHealth = 100;
    public float stamina = Engine.maxStamina;
    public float speed = 6;
    public bool meatEater;
    public bool untouchable;
    public bool webWalker;
    public bool swimming;
    /// <summary>
    /// Multiplies poison damage: 1 by default, Antidote lowers it.
    /// </summary>
    public float poisonResistence = 1;
    public int startSize;
    /// <summary>
    /// Abilities scale movement through this.
    /// </summary>
    public float speedMultiplier = 1;

    [Header("Creature - Requirement")]
    public Rigidbody2D rigidbody;
    public Transform model;
    public Transform head;
    public Transform body;
    public Transform root;
    public Transform healthBarParent;
    public Animation mouthAnimation;
    public Animation[] legsAnimation = new Animation[0];

    public Ability[] abilities = new Ability[0];
    public Ability ability;
    public MovementAbility movementAbility;

    /// <summary>
    /// Size gained by eating, added to startSize.
    /// </summary>
    protected float grownSize;
    private float stunnedUntil;
    private IFood meat;
    private Collider2D mouth;
    /// <summary>
    /// What the mouth touched at the last fixed step.
    /// </summary>
    private Collider2D[] touching = new Collider2D[0];

    /// <summary>
    /// Poison takes this much health a second, times poisonResistence.
    /// </summary>
    private const float poisonPerSecond = 5f;

    protected virtual void Awake()
    {
        meat = GetComponentInChildren<Carrion>(true);
        mouth = body.GetChild(0).GetComponent<Collider2D>();
    }

    protected virtual void Start()
    {
        root.localScale *= GetScale(GetSize());
        maxHealth = health = GetMaxHealth();
    }

    /// <summary>
    /// Each fixed step the mouth eats the first thing that has come into it since the last step
    /// and that this creature may eat, so that, as with a trigger's enter, a contact is one bite.
    /// A mouth on layer 11 (meat eater) reaches layer 10, one on layer 9 reaches layer 8.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        // Nothing is eaten underground, in flight or hidden.
        if (untouchable)
        {
            return;
        }
        Bounds bounds = mouth.bounds;
        Collider2D[] touched = touching;
        touching = Physics2D.OverlapBoxAll(bounds.center, bounds.size, 0, 1 << (mouth.gameObject.layer - 1));
        foreach (Collider2D collider in touching)
        {
            IFood food = collider.GetComponent<IFood>();
            if (food == null || System.Array.IndexOf(touched, collider) >= 0 || !food.IsEatable(this))
            {
                continue;
            }
            // The size is read first, because eating a creature may destroy it.
            float size = food.GetSize();
            Eat(food.Eat(), size);
            return;
        }
    }

    public virtual void SetHealth(float value)
    {
        if (health <= 0)
        {
            return;
        }
        health = Mathf.Clamp(health + value, 0, maxHealth);
        if (health <= 0)
        {
            Death();
        }
    }

    public virtual void SetStamina(float value)
    {
        stamina = Mathf.Clamp(stamina + value, 0, Engine.maxStamina);
    }

    public void Death()
    {
        health = 0;
        rigidbody.velocity = Vector2.zero;
        WipeAggressorsInformation();
        Die();
    }

    /// <summary>
    /// The enemies chasing this creature lose it (it died or hid).
    /// </summary>
    public void WipeAggressorsInformation()
    {
        CreatureController.WipeAggressorsInformation(meat);
    }

    /// <summary>
    /// An enemy leaves the level; in the menu the creature is simply removed.
    /// </summary>
    protected virtual void Die()
    {
        if (Library.creatureController)
        {
            Library.creatureController.DestroyCreature(this as Enemy);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public float GetSize()
    {
        return startSize + grownSize;
    }

    /// <summary>
    /// Health = healthPerSize for every size step above -2, e.g. size 0 gives 100.
    /// </summary>
    float GetMaxHealth()
    {
        return Engine.healthPerSize * (GetSize() + 2);
    }

    static float GetScale(float size)
    {
        return 1 + size * 0.25f;
    }

    public virtual void EnableSwimming(int level)
    {
        swimming = true;
        // Every level past the first swims faster.
        speed *= 1 + level * 0.2f;
    }

    /// <summary>
    /// A bite gives food.health units times the size of what was eaten: healthPerUnit health and
    /// sizePerUnit size for each.
    /// </summary>
    public virtual void Eat(Food food, float size)
    {
        float units = food.health * size;
        if (mouthAnimation)
        {
            mouthAnimation.Play();
        }
        PlaySound();
        Grow(units * Engine.sizePerUnit);
        SetHealth(units * Engine.healthPerUnit);
        if (food.poison)
        {
            Poison(Engine.durationOfFoodPoisoning);
        }
    }

    void Grow(float value)
    {
        float oldSize = GetSize();
        grownSize += value;
        root.localScale *= GetScale(GetSize()) / GetScale(oldSize);
        maxHealth = GetMaxHealth();
        CreatureController.SendInformationToAggressors(meat);
    }

    /// <summary>
    /// Takes health every second for the given time, scaled by poisonResistence.
    /// </summary>
    public void Poison(float seconds)
    {
        StartCoroutine(Poisoning(seconds));
    }

    IEnumerator Poisoning(float seconds)
    {
        for (int i = 0; i < seconds; i++)
        {
            yield return new WaitForSeconds(1);
            SetHealth(-poisonPerSecond * poisonResistence);
        }
    }

    public virtual void PlaySound()
    {
    }

    public virtual bool IsEnemy()
    {
        return false;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// The creature faces rotation - 90 degrees: its front is its local down.
    /// </summary>
    public void SetRotation(float rotation)
    {
        transform.rotation = Quaternion.Euler(0, 0, rotation);
    }

    public void StartLegsAnimation()
    {
        if (movementAbility == null || !movementAbility.IsControllingLegs())
        {
            legsAnimation.Play();
        }
    }

    /// <summary>
    /// Walks in direction at speed, turning to face it. Water stops a creature that can't swim,
    /// other terrain stops every creature; a stunned creature stands still.
    /// </summary>
    public void Move(Vector2 direction)
    {
        if (movementAbility != null)
        {
            movementAbility.Movement();
            // A leap steers itself.
            if (movementAbility != null && !movementAbility.IsMovementAvailable())
            {
                return;
            }
        }
        if (Time.time < stunnedUntil || direction == Vector2.zero)
        {
            rigidbody.velocity = Vector2.zero;
            return;
        }
        direction.Normalize();
        SetRotation(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90);
        float step = speed * speedMultiplier;
        Vector2 ahead = rigidbody.position + direction * (step * Time.fixedDeltaTime + 0.5f);
        if (Physics2D.OverlapPoint(ahead, swimming ? Layer.ground : Layer.terrain))
        {
            rigidbody.velocity = Vector2.zero;
            return;
        }
        rigidbody.velocity = direction * step;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public void Stun(float seconds)
    {
        stunnedUntil = Mathf.Max(stunnedUntil, Time.time + seconds);
        rigidbody.velocity = Vector2.zero;
    }

    /// <summary>
    /// A point just behind the body, opposite the heading.
    /// </summary>
    public Vector3 GetPositionOfTheEndOfTheBody()
    {
        return transform.position + transform.up * root.localScale.x * 1.5f;
    }

    public Vector2 GetNormalizedDirection()
    {
        return -transform.up;
    }

    /// <summary>
    /// Starts the ability when its check passes; a running one is cancelled when it allows it.
    /// </summary>
    public bool ActiveAbility(Ability ability)
    {
        if (ability.IsInUse())
        {
            if (ability.Cancel())
            {
                EndAbility(ability);
            }
            return false;
        }
        if (!ability.Check())
        {
            return false;
        }
        ability.Begin();
        return true;
    }

    public void EndAbility(Ability ability)
    {
        if (ability == movementAbility)
        {
            movementAbility.PrepareToEnd();
        }
        ability.End();
    }
}
