/*
 * Drives the body-shape editor scene. On start it creates one slider per skeleton bone and
 * rewrites the texture file at Progress.TexturePath from beginningTexture. It registers itself as
 * MySlider's controller, so slider drags pick a bone by the slider's sibling index and rescale it.
 * ApplyChanges saves the bones and food choice, then opens the creature editor.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class BodyShapeController : MonoBehaviour,
                                   MySlider.ISliderController {
    [Header("Requirement")]
    public Texture2D beginningTexture;
    public Transform selectionOfFoodType;
    public Transform[] skeleton;
    public Transform slidersParent;
    public GameObject sliderPrefab;

    private Transform currentBone;
    private string nameOfFoodType;

    private void Start() {
        Camera.main.aspect = 16.0f / 9.0f;

        CreateSliders();

        if (File.Exists(Progress.TexturePath())) {
            File.Delete(Progress.TexturePath());
        }

        Color32[] pixels = beginningTexture.GetPixels32();

        // The pixel count of beginningTexture has to match this 512 by Info.textureHeight size for
        // SetPixels32 to fill it.
        var rotatedTexture = new Texture2D(512, Info.textureHeight);

        rotatedTexture.SetPixels32(pixels);
        rotatedTexture.Apply();

        byte[] bytes = rotatedTexture.EncodeToPNG();
        File.WriteAllBytes(Progress.TexturePath(), bytes);
    }

    #region actions: ApplyChanges / RestoreDefault
    public void ApplyChanges() {
        Progress.SetBodyShape(skeleton);
        Progress.SetFoodType((nameOfFoodType == "Plant").ToInt());
        Scene.Load(SceneName.CreatureEditor);
    }

    public void RestoreDefault() {
        var sliders = slidersParent.GetComponentsInChildren<MySlider>();

        foreach (MySlider slider in sliders) {
            slider.RestoreValue();
        }
    }
    #endregion

    #region method: ChangeFoodType
    public void ChangeFoodType(Transform transform) {
        selectionOfFoodType.position = transform.position;
        nameOfFoodType = transform.name;
    }
    #endregion

    #region interface: ISliderController
    /// <summary>
    /// The slider's sibling index picks the bone, so sliders must keep the order in which
    /// CreateSliders made them, which is the skeleton order.
    /// </summary>
    public void BeginSlide() => currentBone = skeleton[MySlider.current.transform.GetSiblingIndex()];
    public void EndSlide() {  }
    public void UpdateSlide() {
        var change = MySlider.current.value;
        // Values below 1 move halfway toward 1, so 0.4 becomes 0.7; values of 1 or more pass
        // unchanged. Only x and z are scaled.
        if (change < 1.0f) change += (1.0f - change) / 2.0f;
        currentBone.localScale = new Vector3(change, 1.0f, change);
    }
    #endregion

    #region method: CreateSliders()
    private void CreateSliders() {
        MySlider.sliderController = this;

        foreach (Transform bone in skeleton) {
            Main.CanvasChildNew(slidersParent, sliderPrefab, new Vector2(0, bone.position.y * 1.2f));
        }
    }
    #endregion
}
