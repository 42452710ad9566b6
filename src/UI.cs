using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's HUD: health and stamina bars and the ability buttons. The health bar pulses when
/// it drops.
/// </summary>
public class UI : MonoBehaviour, IAnimationTrigger
{
    public Image healthBar;
    public Image staminaBar;
    public GameObject[] abilityButtons;
    public AnimationController animationController;

    /// <summary>
    /// Shows one button for each of the player's abilities.
    /// </summary>
    public void Begin()
    {
        for (int i = 0; i < abilityButtons.Length; i++)
        {
            abilityButtons[i].SetActive(i < Library.player.abilities.Length);
        }
        UpdateHealthBar();
        UpdateStaminaBar();
        animationController.StartAnimation(this);
    }

    public void UpdateHealthBar()
    {
        float value = Library.player.health / Library.player.maxHealth;
        if (value < healthBar.fillAmount)
        {
            animationController.OverwriteAnimation(this);
        }
        healthBar.fillAmount = value;
    }

    public void UpdateStaminaBar()
    {
        staminaBar.fillAmount = Library.player.stamina / Engine.maxStamina;
    }

    public Transform GetAnimatedTransform()
    {
        return healthBar.transform;
    }

    public int GetAnimationLength()
    {
        return 10;
    }
}
