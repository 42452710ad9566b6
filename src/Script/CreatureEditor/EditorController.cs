/*
 * Runs the creature editor scene. Start rebuilds the saved creature from Progress: body shape,
 * bought parts, ability icons, colours and texture. Each frame, Update either handles dismissing
 * the upgrade popup or forwards input to the current EditorAction. Actions call back into
 * ChooseImprovement, CreateImprovement, SetImprovement and SellImprovement, which all share the
 * improvementInfo and choosenImprovement fields, so a selection must be made before a part is
 * created or set. SetPoints subtracts its argument, so costs spend points and negative values
 * refund them. Finish validates the parts, saves everything and loads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Script.CreatureEditor
{
    public class EditorController : MonoBehaviour
    {
        [Header("Requirement")]
        public Transform body;
        public Renderer renderer;

        [Header("Text")]
        public Text categoryText;
        public Text windowText;

        [Header("Abilities")]
        public Image[] abilityImages;
        public Image passiveAbilityImage;

        [Header("Appearance")]
        public Transform appearanceParent;
        public GameObject appearanceWindow;

        [Header("Appearance - Colors")]
        public Image[] colorContainers;
        /// <summary>
        /// The two colours that RecolorTexture blends. Index 0 is weighted by white texels and
        /// index 1 by black texels.
        /// </summary>
        public Color32[] colors = new Color32[2];

        [Header("Improvement")]
        public Transform improvementChoiceEffect;
        public Transform improvementContainer;
        public Sprite[] improvementIcons;
        public Transform improvementParent;
        public GameObject improvementWindow;

        public Text improvementName;
        public Text improvementCost;
        public GameObject uiImprovementInfo;

        [Header("Upgrade")]
        public GameObject upgradeObject;
        public Text upgradeCostText;
        public Text upgradeDescriptionText;

        [Header("Status")]
        public Text pointsAmountText;

        [Header("Communique")]
        public Text communique;
        public CanvasGroup communiqueGroup;
        /// <summary>
        /// Each communique increments this, so an older fade coroutine can tell it has been
        /// superseded and stop.
        /// </summary>
        public uint communiqueId;

        [Header("Texture")]
        public int textureId;
        public Texture2D[] textures;

        /// <summary>
        /// Improvement reads x as the lower height limit and y as the upper height limit of the
        /// body.
        /// </summary>
        [HideInInspector]
        public Vector2 bodyBounds;

        /// <summary>
        /// The improvement currently being chosen, placed or upgraded. ChooseImprovement, Idle,
        /// ShowUpgradeWindow and ApplyImprovements all overwrite it. Cost checks, collider setup
        /// and ability logic read it.
        /// </summary>
        [HideInInspector]
        public EditorImprovement.Info improvementInfo;

        /// <summary>
        /// The active input mode. Update forwards to it only while the upgrade popup is neither
        /// open nor being dismissed.
        /// </summary>
        EditorAction action;
        Progress.Ability abilityInfo;
        int appearanceCategoryId;
        [HideInInspector]
        public GameObject choosenImprovement;
        int improvementCategoryId;

        [HideInInspector]
        public Texture2D playerTexture;
        /// <summary>
        /// The body's x scale, captured in Start. Every wrapper built by PrepareBodyPart is
        /// multiplied by it.
        /// </summary>
        float scale;
        /// <summary>
        /// True while the improvement window is shown. ChangeWindow flips it, and it also decides
        /// which category list ChangeCategory cycles.
        /// </summary>
        private bool visibilityOfImprovementWindow;

        public Dictionary<string, EditorImprovement.Info> improvementsInfo;
        /// <summary>
        /// While set, all input is swallowed until the mouse button is released. This stops the
        /// click that opens or closes the popup from reaching the action.
        /// </summary>
        bool controlBlock;

        void Start()
        {
            Camera.main.aspect = 16.0f/9;
            improvementsInfo = EditorImprovement.Get();
            // Parts are rebuilt and abilities applied before the idle action and the windows are
            // set up. The texture is loaded last, so playerTexture exists before any recolour
            // writes into it.
            Transform[] bodyParts = body.GetChild(0).GetChildren(Engine.bonesInSkieleton);
            scale = body.localScale.x; //ustawmy parametry do przybliżenia ciała w edytorze
            global::Library.music.Play(SceneName.CreatureEditor);
            Progress.ApplyBodyShape(bodyParts);
            Progress.ApplyFoodType(body.GetChild(0).GetChild(9)).localScale = Vector3.one;
            ApplyImprovements();
            ApplyAbilities();

            improvementContainer.position = body.position;
            BeginIdle();
            // The flag starts false, so this first call opens the improvement window and shows its
            // current category.
            ChangeWindow();
            UpdateImprovementCategory(false);

            // Subtracting 0 leaves the points unchanged and only refreshes the label.
            SetPoints(0);
            colors = Progress.LoadColors();
            // colorContainers needs at least as many entries as the loaded colours.
            for (int i = 0; i < colors.Length; i++)
            {
                colorContainers[i].color = colors[i];
            }
            textureId = Progress.LoadOtherEditorChanges();
            LoadTexture();
        }

        void Update()
        {
            // There are three states. If the popup is open and not blocked, a press closes it and
            // blocks input. If blocked, the code waits for the release. Otherwise input goes to
            // the action, so the action gets no updates while the popup is open.
            if (!controlBlock && upgradeObject.activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    HideUpgradeWindow();
                    controlBlock = true;
                }
            }
            else if (controlBlock)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    controlBlock = false;
                }
            }
            else
            {
                action.Update();
            }
        }

        void ApplyAbilities()
        {
            // Icons fill the slots in order. abilityImages needs at least as many entries as
            // Progress.abilities, and every saved name must be a key of improvementsInfo or the
            // lookup throws.
            for (int i = 0; i < Progress.abilities.Length; i++)
            {
                abilityImages[i].sprite = GetImprovementIcon(improvementsInfo[Progress.abilities[i].name].spriteName);
            }

            // An empty name means no passive ability is set.
            if (Progress.passiveAbility.name != string.Empty)
            {
                passiveAbilityImage.sprite = GetImprovementIcon(improvementsInfo[Progress.passiveAbility.name].spriteName);
            }
        }

        public bool SetAbility()
        {
            // An ability that is already unlocked needs no slot, so placement goes ahead.
            if (improvementInfo.IsUnlocked())
            {
                return true;
            }

            // New abilities start at level 0. The upgrade popup uses the level as an index into
            // levelCost and descrition.
            Progress.Ability ability = new Progress.Ability(improvementInfo.name, 0);
            Image image;
            if (!improvementInfo.passive)
            {

                if (Progress.abilities.Length >= Engine.amountOfAbilities)
                {
                    Communique("主动能力达到上限");
                    return false;
                }

                // The next free slot is at the current count, read before the array grows. For
                // example, with two abilities, image index 2 shows the new one.
                image = abilityImages[Progress.abilities.Length];
                List<Progress.Ability> abilities = new List<Progress.Ability>(Progress.abilities);
                abilities.Add(ability);
                Progress.abilities = abilities.ToArray();
            }
            else
            {
                if (Progress.passiveAbility.name != string.Empty)
                {
                    Communique("被动能力达到上限");
                    return false;
                }

                image = passiveAbilityImage;
                Progress.passiveAbility = ability;
            }

            image.sprite = GetImprovementIcon(improvementInfo.spriteName);
            return true;
        }
        public void BeginAction(EditorAction action)
        {
            // The old action is replaced without calling its End.
            this.action = action;
        }

        public void BeginIdle()
        {
            BeginAction(new Idle(this));
        }

        public void EndAction()
        {
            BeginIdle();
        }

        public void ChangeCategory(bool change)
        {
            if (visibilityOfImprovementWindow)
            {
                UpdateImprovementCategory(change);
            }
            else
            {
                UpdateAppearanceCategory(change);
            }

            // Clears the highlight and info panel on every category or window change.
            UnselectImprovement();
        }

        void UpdateAppearanceCategory(bool change)
        {
            UpdateCategory(change, appearanceParent, ref appearanceCategoryId);
        }

        void UpdateCategory(bool change, Transform parent, ref int categoryId)
        {
            // Hides the current child and moves on, wrapping around. With 3 categories, index 2
            // goes back to 0. When change is false, the current category is only shown and its
            // name written.
            if (change)
            {
                parent.GetChild(categoryId).gameObject.SetActive(false);
                categoryId = (categoryId + 1) % parent.childCount;
            }

            Transform choosenCategory = parent.GetChild(categoryId);
            choosenCategory.gameObject.SetActive(true);
            categoryText.text = choosenCategory.name;
        }

        void UpdateImprovementCategory(bool change)
        {
            UpdateCategory(change, improvementParent, ref improvementCategoryId);
        }

        public void ChooseColor(int colorId, Color32 choosenColor)
        {
            colors[colorId] = choosenColor;
            colorContainers[colorId].color = choosenColor;
            RecolorTexture();
        }

        public void Communique(string message)
        {
            communique.text = message;
            StartCoroutine(CommuniqueCoroutine());
        }

        IEnumerator CommuniqueCoroutine()
        {
            // Each call claims a new id. When a newer message bumps communiqueId, this loop exits
            // without touching alpha, leaving the fade to the newer coroutine.
            uint id = ++communiqueId;
            Color color = communique.color;
            communiqueGroup.alpha = 1;

            // Alpha stays at full for 2 seconds, then falls from 1 toward 0 over roughly one
            // second of frame time.
            yield return new WaitForSeconds(2.0f);

            for (float i = 1.0f; i > 0; i -= Time.deltaTime)
            {
                yield return new WaitForEndOfFrame();
                if (id != communiqueId)
                {
                    yield break;
                }
                communiqueGroup.alpha = i;
            }
        }

        void ApplyImprovements()
        {
            // The indices assume each saved entry occupies two consecutive container children, so
            // entry i starts at child i*2.
            List<int> listOfHands = new List<int>();
            int quantity = Progress.improvementInfos.Length;
            for (int i = 0; i < quantity; i++)
            {
                Progress.ImprovementInfo improvementInfo = Progress.improvementInfos[i];
                // Both selection fields are set for each entry, because CreateBodyPart and
                // PrepareBodyPart read them.
                choosenImprovement = Info.Body.allParts[improvementInfo.name];
                this.improvementInfo = improvementsInfo[improvementInfo.name];
                Progress.ApplyImprovement(CreateBodyPart(), improvementContainer, improvementInfo, 1f);

                if (improvementInfo.hand)
                {
                    listOfHands.Add(i*2);
                }
            }

            // Hand pairs are linked from the last entry back to the first.
            listOfHands.Reverse();
            foreach (int i in listOfHands)
            {
                ApplyHand(i + 1);
                ApplyHand(i);
            }
        }

        /// <summary>
        /// Links the Hand on slot i's first child to the container child two slots later. For
        /// example, slot 4 gets child 6 and slot 5 gets child 7.
        /// </summary>
        void ApplyHand(int i)
        {
            Hand hand = improvementContainer.GetChild(i).GetChild(0).GetComponent<Hand>();
            Transform child = improvementContainer.GetChild(i + 2);
            hand.child = child;
        }

        public Transform GetCopy(Transform improvement)
        {
            int i = improvement.GetSiblingIndex();
            // Returns the other member of a sibling pair: an even i gives i+1 and an odd i gives
            // i-1. For example, 4 gives 5 and 5 gives 4.
            return improvement.parent.GetChild(i + 1 - (i % 2 * 2));
        }

        void ChangeToClone(Transform bodyPart)
        {
            // Negating the x scale mirrors the part horizontally.
            Vector3 point = bodyPart.localScale;
            bodyPart.localScale = new Vector3(-point.x, point.y, point.z);
        }

        public void ChooseImprovement(Transform transform)
        {
            string name = transform.name;

            improvementInfo = improvementsInfo[name];
            improvementChoiceEffect.position = transform.position;
            // Names with no prefab in allParts leave choosenImprovement null. CreateImprovement
            // then switches to an ImprovementNull action.
            choosenImprovement = !Info.Body.allParts.ContainsKey(name) ? null : Info.Body.allParts[name];

            //UI information about selectedImprovement(description & cost)
            uiImprovementInfo.SetActive(true);
            improvementName.text = Main.AddSpacesToSentence(name);
            // Only the displayed value is multiplied by scoreMultiplier. Progress.points stays in
            // unscaled units.
            improvementCost.text = GetImprovementCost() * Engine.scoreMultiplier + string.Empty;
        }

        public void CreateImprovement()
        {
            if (!choosenImprovement)
            {
                BeginAction(new ImprovementNull(this));//jeżeli chcemy rzucić nullem to podam mu action, czyt: funcja BeginAction z EditorController ustawi action czymś
                return;
            }

            // Clears the block so Update forwards input to the new action at once.
            controlBlock = false;

            // Two instances are built, with the mirrored one passed as the copy. created is false,
            // so the cost is charged when the pair is placed.
            Transform creature = CreateBodyPart();
            ChangeToClone(creature);
            BeginAction(new Improvement(this, CreateBodyPart(), creature, false));
        }

        Transform CreateBodyPart()
        {
            Transform newImprovement = Object.Instantiate(choosenImprovement).transform;
            // Instantiate adds a clone suffix. The plain name is restored because lookups into
            // improvementsInfo use object names.
            newImprovement.name = choosenImprovement.name;
            Animation improvementAnimation = newImprovement.GetComponent<Animation>();
            // Any autoplaying animation on the new instance is stopped and kept from starting.
            if (improvementAnimation)
            {
                improvementAnimation.Stop();
                improvementAnimation.playAutomatically = false;
            }

            return PrepareBodyPart(newImprovement);
        }

        int GetImprovementCost()
        {
            if (improvementInfo.oneTimePurchase)
            {
                // A one-time purchase that is already an active or passive ability costs 0.
                if (Progress.abilities.Any(o => o.name == improvementInfo.name) || Progress.passiveAbility.name == improvementInfo.name)
                {
                    return 0;
                }
            }
            return improvementInfo.cost;
        }

        Sprite GetImprovementIcon(string name)
        {
            // Linear search by sprite name. Returns null when no icon matches.
            foreach (Sprite item in improvementIcons)
            {
                if (item.name == name)
                {
                    return item;
                }
            }

            return null;
        }
        bool IsImprovementBuyable()
        {
            return GetImprovementCost() <= Progress.points;
        }

        /// <summary>
        /// Wraps the instance in a new parent GameObject with the same name. The parent carries the
        /// BoxCollider2D that Idle's raycast and Improvement's overlap tests hit.
        /// </summary>
        Transform PrepareBodyPart(Transform transform)
        {
            Renderer renderer = transform.GetComponentInChildren<Renderer>();
            string name = transform.name;//uzyskanie nazwy obiektu
            EditorImprovement.Info improvementInfo = this.improvementInfo;
            GameObject choosenBodyPart = new GameObject(name);

            BoxCollider2D box = choosenBodyPart.AddComponent<BoxCollider2D>();//dodaj jeden komponent

            // Uses the collider set in the info when diffrentCollider asks for it. Otherwise it
            // uses the renderer's bounds, read before reparenting and scaling.
            if (improvementInfo != null && improvementInfo.diffrentCollider)
            {
                box.offset = improvementInfo.offset;
                box.size = improvementInfo.size;
            }
            else
            {
                box.offset = renderer.bounds.center;
                box.size = renderer.bounds.size;
            }

            transform.SetParent(choosenBodyPart.transform);
            // Only the wrapper is scaled, so the instance keeps its own local scale.
            choosenBodyPart.transform.localScale *= scale;
            return choosenBodyPart.transform;
        }

        public void SellImprovement(string name)
        {
            EditorImprovement.Info improvementInfo = this.improvementsInfo[name];
            // One-time purchases and free parts give nothing back. Otherwise SetPoints is called
            // with the negated cost, which adds the cost back.
            if (improvementInfo.oneTimePurchase || improvementInfo.cost == 0)
            {
                return;
            }
            SetPoints(-improvementInfo.cost);
        }

        public bool SetImprovement(bool success, bool created)
        {
            // The selection is cleared and the mode returns to Idle first, so the calling action
            // stops getting updates whatever the outcome.
            UnselectImprovement();
            EndAction();

            if (!success)
            {
                return false;
            }

            // The cost check runs even for parts being moved.
            if (!IsImprovementBuyable())
            {
                Communique("没有足够的技能点");
                return false;
            }

            bool continueIt = true;
            int cost = GetImprovementCost();
            // For abilities, full slots make SetAbility return false, and the caller then removes
            // the part.
            if (improvementInfo.IsAbility())
            {
                continueIt = SetAbility();
            }

            // Points are charged only for new parts. A part being moved (created true) is not
            // charged again.
            if (continueIt && !created)
            {
                SetPoints(cost);
            }

            return continueIt;
        }

        public void UnselectImprovement()
        {
            // The highlight is moved off-screen instead of being disabled.
            improvementChoiceEffect.localPosition = new Vector3(-10, -10);
            uiImprovementInfo.SetActive(false);
        }

        void HideUpgradeWindow()
        {
            upgradeObject.SetActive(false);
        }

        void ShowUpgradeWindow()
        {
            controlBlock = true;
            // Input is blocked until the opening click is released. A level equal to
            // descrition.Length means maxed out. For example, with 3 descriptions, levels 0 to 2
            // can still be upgraded.
            if (abilityInfo.level >= improvementInfo.descrition.Length)
            {
                Communique("能力达到上限");
                return;
            }
            upgradeCostText.text = improvementInfo.levelCost[abilityInfo.level] * Engine.scoreMultiplier + string.Empty;
            upgradeDescriptionText.text = improvementInfo.descrition[abilityInfo.level];

            upgradeObject.SetActive(true);
        }

        public void ShowUpgradeWindow(int id)
        {
            // Id 4 selects the passive ability. Other ids index the active abilities.
            abilityInfo = id != 4 ? Progress.abilities[id] : Progress.passiveAbility;
            improvementInfo = improvementsInfo[abilityInfo.name];
            ShowUpgradeWindow();
        }

        public void UpgradeImprovement()
        {
            int cost = improvementInfo.levelCost[abilityInfo.level];
            if (cost > Progress.points)
            {
                Communique("没有足够的进化点");
                return;
            }
            SetPoints(cost);
            // The level is raised on abilityInfo. At the last level the popup closes; otherwise it
            // reopens with the next level's cost and text.
            if (++abilityInfo.level == improvementInfo.descrition.Length)
            {
                HideUpgradeWindow();
            }
            else
            {
                ShowUpgradeWindow();
            }
            Communique("升级");
        }

        public void ChangeTexture(int textureId)
        {
            this.textureId = textureId;
            RecolorTexture();
        }

        void LoadTexture()
        {
            // LoadImage replaces these dimensions with the PNG's own size. The texture goes on the
            // shared material, so every renderer using that material shows it.
            playerTexture = new Texture2D(512, Info.textureHeight);
            playerTexture.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
            playerTexture.Apply();
            renderer.sharedMaterial.mainTexture = playerTexture;
        }

        void RecolorTexture()
        {
            // Pixels are read fresh from textures[textureId] each time, so recolours do not build
            // on each other. Only the red channel is used, as a blend weight.
            Color32[] texturePixels = textures[textureId].GetPixels32();
            Color32 color1 = colors[0];
            Color32 color2 = colors[1];

            for (int i = 0; i < texturePixels.Length; i++)
            {
                //color intensity white to black place in texture
                float colorIntensity = texturePixels[i].r * 1.0f / 255;
                // Red 255 gives colour 0 alone, red 0 gives colour 1 alone, and red 128 gives
                // about half of each. Alpha is forced to 255.
                float colorIntensity2 = 1 - colorIntensity;
                texturePixels[i] =
                    new Color32
                    ((byte) (color1.r * colorIntensity + color2.r * colorIntensity2),
                    (byte) (color1.g * colorIntensity + color2.g * colorIntensity2),
                    (byte) (color1.b * colorIntensity + color2.b * colorIntensity2), 255);
            }

            // SetPixels32 needs playerTexture to hold as many pixels as the source texture.
            playerTexture.SetPixels32(texturePixels);
            playerTexture.Apply();
        }

        public void ChangeWindow()
        {
            // The appearance window takes the flag's old value before the flip, so the two windows
            // always show opposite states.
            appearanceWindow.SetActive(visibilityOfImprovementWindow);
            visibilityOfImprovementWindow = !visibilityOfImprovementWindow;
            improvementWindow.SetActive(visibilityOfImprovementWindow);
            windowText.text = visibilityOfImprovementWindow ? "提高" : "外貌";
            ChangeCategory(false);
        }

        public void Finish()
        {
            // When the container is rejected, only a message is shown and nothing is saved.
            if (!Progress.SetImprovements(improvementContainer))
            {
                Communique("至少需要一双腿");
                return;
            }

            Progress.SetPoints(0);
            Progress.SaveAbilities();
            Progress.SaveColors(colors);
            Progress.SaveOtherEditorChanges(textureId);
            // The PNG is written to the same path LoadTexture reads from.
            byte[] bytes = playerTexture.EncodeToPNG();
            File.WriteAllBytes(Progress.TexturePath(), bytes);
            Scene.Load(SceneName.Game);
        }

        void SetPoints(int value)
        {
            // For example, 10 points with SetPoints(3) leaves 7, and the label shows 7 times
            // scoreMultiplier.
            Progress.points -= value;
            pointsAmountText.text = (Progress.points * Engine.scoreMultiplier).ToString();
        }
    }
}
