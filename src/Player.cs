using System.IO;
using UnityEngine;

/// <summary>
/// The creature the user plays: loaded from the save, moved by the pointer, feeds the level's
/// DNA and the HUD.
/// </summary>
public class Player : Creature
{
    public CreatureController creatureController;

    /// <summary>
    /// Stamina regained each second.
    /// </summary>
    public float staminaRegeneration = 5f;

    private Vector3 pressPosition;

    /// <summary>
    /// Builds the saved creature: body shape, mouth, parts, abilities and its texture.
    /// </summary>
    public void Begin()
    {
        Progress.Load();
        CreatureLoader.Fill(this, true);
        Texture2D texture = new Texture2D(512, Info.textureHeight);
        texture.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
        texture.Apply();
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            if (renderer.material.name == "Cialo (Instance)")
            {
                renderer.material.mainTexture = texture;
            }
        }
        StartLegsAnimation();
    }

    protected override void Start()
    {
        base.Start();
        Library.ui.UpdateHealthBar();
    }

    /// <summary>
    /// Control type 0 walks toward the pressed point; 1 is a joystick from where the press began.
    /// </summary>
    void Update()
    {
        if (Info.pause || Info.gameOver)
        {
            return;
        }
        Vector2 direction = Vector2.zero;
        if (Input.GetMouseButtonDown(0))
        {
            pressPosition = Input.mousePosition;
        }
        if (Input.GetMouseButton(0))
        {
            if (Info.controlType == 0)
            {
                Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                direction = (Vector2)(point - transform.position);
            }
            else
            {
                direction = Input.mousePosition - pressPosition;
            }
        }
        Move(direction);
        SetStamina(staminaRegeneration * Time.deltaTime);
    }

    void LateUpdate()
    {
        Transform camera = Camera.main.transform;
        camera.position = new Vector3(transform.position.x, transform.position.y, camera.position.z);
    }

    /// <summary>
    /// Called by the ability buttons with their slot.
    /// </summary>
    public void UseAbility(int slot)
    {
        ActiveAbility(abilities[slot]);
    }

    public override void SetHealth(float value)
    {
        base.SetHealth(value);
        Library.ui.UpdateHealthBar();
    }

    public override void SetStamina(float value)
    {
        base.SetStamina(value);
        Library.ui.UpdateStaminaBar();
    }

    public override void Eat(Food food, float size)
    {
        base.Eat(food, size);
        Library.controller.SetDNA(food.health * size * Engine.dnaPerUnit);
    }

    protected override void Die()
    {
        Library.controller.Defeat();
    }
}
