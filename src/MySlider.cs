using UnityEngine;

/// <summary>
/// A slider that tells its controller when it is pressed, moved and released.
/// </summary>
public class MySlider : MonoBehaviour
{
    public interface ISliderController
    {
        void BeginSlide();
        void EndSlide();
        void UpdateSlide();
    }

    public static MySlider current;
    public static ISliderController sliderController;

    public float value = 1f;
    public float minValue = 0.5f;
    public float maxValue = 1.5f;
    private float defaultValue;

    void Awake()
    {
        defaultValue = value;
    }

    /// <summary>
    /// Press, move to value and release in one go.
    /// </summary>
    public void Slide(float value)
    {
        current = this;
        sliderController.BeginSlide();
        this.value = Mathf.Clamp(value, minValue, maxValue);
        sliderController.UpdateSlide();
        sliderController.EndSlide();
        current = null;
    }

    public void RestoreValue()
    {
        Slide(defaultValue);
    }
}
