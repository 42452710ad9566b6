using Script.Library.Ability;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Storage for creature external progress (abilities, biggening and so on), saving, loading
/// </summary>
public static class Progress
{

    /// <summary>
    /// User current creatures id
    /// </summary>
    public static int id = 0;

    /// <summary>
    /// Size of every skieleton bone
    /// </summary>
    public static float[] bodyShape = new float[Engine.bonesInSkieleton];

    /// <summary>
    /// Ability storage
    /// </summary>
    public static Ability[] abilities = new Ability[0];

    /// <summary>
    /// Improvements size storage
    /// </summary>
    public static ImprovementInfo[] improvementInfos = new ImprovementInfo[0];

    /// <summary>
    /// Storage of type of mouth
    /// </summary>
    public static int foodType;

    /// <summary>
    /// Storage of passiveAbility
    /// </summary>
    public static Ability passiveAbility = new Ability(string.Empty, 0);

    /// <summary>
    /// Storage for user score
    /// </summary>
    public static int points;

    /// <summary>
    /// Storage for user current mission level
    /// </summary>
    public static int mission;

    /// <summary>
    /// Setting every skeleton bone size to the stored body shape
    /// </summary>
    public static void ApplyBodyShape(Transform[] skeleton)
    {
        // Walks the passed skeleton, not bodyShape, so a skeleton longer than bodyShape (9
        // entries) throws IndexOutOfRange.
        for (int i = 0; i < skeleton.Length; i++)
        {
            float value = bodyShape[i];
            // Only x and z take the stored value; y stays 1, and SetBodyShape reads back x alone.
            skeleton[i].localScale = new Vector3(value, 1f, value);
        }
    }

    /// <summary>
    /// Adding mouth to the head
    /// </summary>
    public static Transform ApplyFoodType(Transform head)
    {
        // foodType indexes the mouth prefab array directly, so a saved value outside that array
        // throws here.
        return Object.Instantiate(Info.Body.mouth[foodType], head.GetChild(0)).transform;
    }

    /// <summary>
    /// Adding improvement to the creature, also scalling his sketeton for perfect bending
    /// </summary>
    public static void ApplyImprovement(Transform transform, Transform parent, ImprovementInfo info, float divider = 1.6f)
    {
        // The editor scene lays parts flat with only a Z rotation; other scenes turn them into the
        // 3D model's frame and halve their depth.
        bool workshop = Scene.current == SceneName.CreatureEditor;
        Vector3 scale = transform.localScale;
        float depth = 1f;
        transform.SetParent(parent);
        transform.name = info.name;
        if (workshop)
        {
            transform.localRotation = Quaternion.Euler(0, 0, info.rotZ);
        }
        else
        {
            transform.localRotation = Quaternion.Euler(270f + info.rotZ, 90f, -90f);
            // Negating z flips the part so it faces the right way after the extra rotation.
            scale.z = -scale.z;
            transform.localScale = scale;
            depth = 0.5f;
        }
        // X is negated here and the mirror copy uses +posX, so the pair sits symmetric about the
        // body; with divider 1.6, posX 1.6 puts this part at x = -1 and the copy at x = 1.
        transform.localPosition = new Vector3(-info.posX, info.posY, info.posZ * depth) / divider;
        // The editor always makes the mirror copy, so children come in pairs; SetImprovements
        // relies on that pairing.
        if (info.copy || workshop)
        {
            Transform copy = Object.Instantiate(transform.gameObject).transform;
            copy.SetParent(parent);
            copy.name = info.name;
            // The editor copy mirrors by negating the Z angle of the original.
            if (workshop)
                copy.localRotation = Quaternion.Euler(transform.localEulerAngles.x, 0, -transform.localEulerAngles.z);
            else
            {
                copy.localRotation = Quaternion.Euler(270 - info.rotZ, 90f, -90f);
            }
            copy.localPosition = new Vector3(info.posX, info.posY, info.posZ * depth) / divider;
            // Negative x scale mirrors the mesh to match the mirrored position.
            copy.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
            // In the editor an unmirrored part keeps a hidden copy, so the pair stays in place for
            // toggling and saving.
            if (!info.copy)
                copy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Laoding creature save to the id
    /// </summary>
    public static void Load()
    {
        // Every loader reads keys prefixed with the current id, so set id before calling.
        LoadAbilities();
        LoadBodyShape();
        LoadFoodType();
        LoadImprovements();
        LoadPoints();
        LoadMission();
    }

    /// <summary>
    /// Loading abilities from save
    /// </summary>
    private static void LoadAbilities()
    {
        // A missing count key reads 0, which gives an empty ability list for a slot that was never
        // saved.
        int length = PlayerPrefs.GetInt(id + "a");
        abilities = new Ability[length];
        for (int i = 0; i < length; i++)
        {
            abilities[i] = new Ability(PlayerPrefs.GetString(id + "an" + i), PlayerPrefs.GetInt(id + "al" + i));
        }
        // The passive ability uses the same "an"/"al" keys with no index suffix.
        passiveAbility = new Ability(PlayerPrefs.GetString(id + "an"), PlayerPrefs.GetInt(id + "al"));
    }

    /// <summary>
    /// Loading size of the skeleton bones from save
    /// </summary>
    private static void LoadBodyShape()
    {
        for (int i = 0; i < bodyShape.Length; i++)
        {
            // Missing keys read 0, which would scale bones to zero.
            bodyShape[i] = PlayerPrefs.GetFloat(id + "bs" + i);
        }
    }

    /// <summary>
    /// Loading user colors from save as Color32[]
    /// </summary>
    public static Color32[] LoadColors()
    {
        Color32[] colors = new Color32[2];
        colors[0] = IntToColor32(PlayerPrefs.GetInt(id + "c0"));
        colors[1] = IntToColor32(PlayerPrefs.GetInt(id + "c1"));
        return colors;
    }

    /// <summary>
    /// Loading food type from save
    /// </summary>
	private static void LoadFoodType()
    {
        foodType = PlayerPrefs.GetInt(id + "ft");
    }

    /// <summary>
    /// Loading other editor changes from save (creatures texture id)
    /// </summary>
    public static int LoadOtherEditorChanges()
    {
        return PlayerPrefs.GetInt(id + "t");
    }

    /// <summary>
    /// Loading imporvemnets from save
    /// </summary>
    public static void LoadImprovements()
    {
        int length = PlayerPrefs.GetInt(id + "i");
        improvementInfos = new ImprovementInfo[length];
        for (int i = 0; i < length; i++)
        {
            // size is never read back here, so loaded improvements keep size 0.
            improvementInfos[i] = new ImprovementInfo().Load(i);
        }
    }

    /// <summary>
    /// Loading user points from save
    /// </summary>
    public static void LoadPoints()
    {
        points = PlayerPrefs.GetInt(id + "pt");
    }

    /// <summary>
    /// Loading user mission id from save
    /// </summary>
    public static void LoadMission()
    {
        mission = PlayerPrefs.GetInt(id + "ms");
    }

    /// <summary>
    /// Saving current creature
    /// </summary>
    private static void Save(Color32[] colors, int textureId)
    {
        // Colors and texture id aren't kept in static fields, so callers must pass them in.
        SaveAbilities();
        SaveBodyShape();
        SaveColors(colors);
        SaveFoodType();
        SaveImprovements();
        SaveOtherEditorChanges(textureId);
        SavePoints();
        SaveMission();
    }

    /// <summary>
    /// Saving current abilities
    /// </summary>
    public static void SaveAbilities()
    {
        // The count is written under key "a", which is also the key HasNextSave tests for slot
        // existence.
        PlayerPrefs.SetInt(id + "a", abilities.Length);
        for (int i = 0; i < abilities.Length; i++)
        {
            abilities[i].Save(i.ToString());
        }
        // An empty suffix stores the passive ability under plain "an"/"al".
        passiveAbility.Save(string.Empty);
    }

    /// <summary>
    /// Saving edited skeleton
    /// </summary>
    private static void SaveBodyShape()
    {
        for (int i = 0; i < bodyShape.Length; i++)
        {
            PlayerPrefs.SetFloat(id + "bs" + i, bodyShape[i]);
        }
    }

    /// <summary>
    /// Saving colors from editor as Color32[]
    /// </summary>
    public static void SaveColors(Color32[] colors)
    {
        // Alpha is dropped; IntToColor32 always restores it as 255.
        PlayerPrefs.SetInt(id + "c0", Color32ToInt(colors[0]));
        PlayerPrefs.SetInt(id + "c1", Color32ToInt(colors[1]));
    }

    /// <summary>
    /// Saving current food type
    /// </summary>
	private static void SaveFoodType()
    {
        PlayerPrefs.SetInt(id + "ft", foodType);
    }

    /// <summary>
    /// Saving current improvements
    /// </summary>
    private static void SaveImprovements()
    {
        PlayerPrefs.SetInt(id + "i", improvementInfos.Length);
        for (int i = 0; i < improvementInfos.Length; i++)
        {
            improvementInfos[i].Save(i);
        }
    }

    /// <summary>
    /// Saving other changes in the editor, now only creatures texture id
    /// </summary>
    public static void SaveOtherEditorChanges(int textureId)
    {
        PlayerPrefs.SetInt(id + "t", textureId);
    }

    /// <summary>
    /// Saving user size points
    /// </summary>
    public static void SavePoints()
    {
        PlayerPrefs.SetInt(id + "pt", points);
    }

    /// <summary>
    /// Saving user mission level id
    /// </summary>
    public static void SaveMission()
    {
        PlayerPrefs.SetInt(id + "ms", mission);
    }

    /// <summary>
    /// Preparing skeleton size for saving
    /// </summary>
    public static void SetBodyShape(Transform[] skeleton)
    {
        for (int i = 0; i < skeleton.Length; i++)
        {
            bodyShape[i] = skeleton[i].localScale.x;
        }
        SaveBodyShape();
    }

    /// <summary>
    /// Setting up and saving creatures food type
    /// </summary>
	public static void SetFoodType(int foodType)
    {
        Progress.foodType = foodType;
        SaveFoodType();
    }

    /// <summary>
    /// Saving creatures improvement from editor to the ImprovementInfo as Progress storage
    /// </summary>
    private static void SetImprovement(Transform improvement, Transform improvement2, int i, List<Transform> hands)
    {
        // Hidden originals are skipped, so their index in improvementInfos stays null.
        if (!improvement.gameObject.activeSelf)
            return;
        Vector3 position = improvement.localPosition;
        bool copy = improvement2.gameObject.activeSelf;
        bool hand = hands.Contains(improvement);
        // Index i/2 turns the child pair index into a part index. X is negated to undo the
        // negation in ApplyImprovement. Size is scale x times 10, e.g. scale 1.3 stores 13.
        improvementInfos[i / 2] = new ImprovementInfo(improvement.name, -position.x, position.y, position.z, improvement.localEulerAngles.z, copy, (int)(improvement.localScale.x * 10), hand);
    }

    /// <summary>
    /// Saving all creatures imporvements to the ImprovementInfo
    /// </summary>
    public static bool SetImprovements(Transform improvements)
    {
        List<Transform> hands = new List<Transform>();
        List<Transform> legs = new List<Transform>();
        List<Transform> claws = new List<Transform>();
        int i, max, count;
        // Children are walked in pairs (original, mirror), so childCount is assumed even.
        for (i = 0; i < improvements.childCount; i += 2)
        {
            Transform improvement = improvements.GetChild(i);
            if (improvement.GetChild(0).tag == "Leg")
            {
                legs.Add(improvement);
                legs.Add(improvements.GetChild(i + 1));
            }
            else
            {
                claws.Add(improvement);
                claws.Add(improvements.GetChild(i + 1));
                // Only claws whose Hand already holds a child are flagged as hands.
                Hand hand = improvement.GetChild(0).GetComponent<Hand>();
                if (!hand || !hand.child)
                    continue;
                hands.Add(improvement);
            }
        }
        int legCount = legs.Count;
        // A creature with no legs isn't saved and the caller gets false.
        if (legs.Count == 0)
            return false;
        max = improvements.childCount;
        improvementInfos = new ImprovementInfo[max / 2];
        int j = 0;
        // Legs are sorted by world height before saving. Each pair is sorted by its original's
        // height, so partners stay together.
        legs = legs.Select((o, k) => (o, y: legs[k - k % 2].position.y)).OrderBy(p => p.y).Select(p => p.o).ToList();
        for (; j < legCount; j += 2)
            SetImprovement(legs[j], legs[j + 1], j, hands);
        // Claw entries fill the indices after the legs. j ends at legCount, so parts are saved
        // legs first.
        for (count = 0; j + count < max; count += 2)
            SetImprovement(claws[count], claws[count + 1], count + j, hands);
        SaveImprovements();
        return true;
    }

    /// <summary>
    /// Adding points for the current user playthrough and saving it too
    /// </summary>
	public static void SetPoints(int diffrence)
    {
        points += diffrence;
        SavePoints();
    }

    /// <summary>
    /// Getting actual texture path
    /// </summary>
    public static string TexturePath()
    {
        return Info.path + id + ".png";
    }


    /// <summary>
    /// Converting Color32 to some ineger
    /// </summary>
    private static int Color32ToInt(Color32 color)
    {
        // Packs 8 bits per channel into 24 bits, e.g. (255,128,0) gives 0xFF8000 = 16744448.
        return color.r << 16 | color.g << 8 | color.b;
    }

    /// <summary>
    /// Converting back some saved integer to Color32
    /// </summary>
    private static Color32 IntToColor32(int value)
    {
        // The byte casts keep only the low 8 bits of each shift, which undoes Color32ToInt.
        byte r = (byte)(value >> 16);
        byte g = (byte)(value >> 8);
        byte b = (byte)value;
        byte a = 255;
        return new Color32(r, g, b, a);
    }


    /// <summary>
    /// Getting next creature in save slots
    /// </summary>
    public static void GetNextCreature()
    {
        id++;
        Load();
    }

    /// <summary>
    /// For MainMenu, check is there next save
    /// </summary>
    public static bool HasNextSave()
    {
        int id = Progress.id + 1;
        return PlayerPrefs.HasKey(id + "a");
    }

    /// <summary>
    /// Adding new point, next level, saving, calling interstital ad
    /// </summary>
    public static void NextMission(int diffrence)
    {
        // The diffrence argument is ignored; one point is always added.
        SetPoints(1);
        mission++;
        SaveMission();
        if (Library.plug)
            Library.plug.Interstital();
    }

    /// <summary>
    /// Removing a creature save, moving every next save one slot back, used by MainMenu
    /// </summary>
    public static void RemoveCreature(int id)
    {
        // The deleted slot's texture is removed first, then each later slot is copied one id
        // lower.
        Progress.id = id;
        File.Delete(TexturePath());
        while (HasNextSave())
        {
            // Loads slot id+1 into the statics before they are written back under id.
            GetNextCreature();
            var colors = LoadColors();
            var textureId = LoadOtherEditorChanges();
            var texturePath = TexturePath();
            Progress.id--;
            // Moves the texture before saving so the file follows its slot down.
            File.Move(texturePath, TexturePath());
            Save(colors, textureId);
            Progress.id++;
        }
        // After the loop, id is the last slot, now a duplicate, so its keys are deleted. Its data
        // is loaded first so the array lengths cover every indexed key.
        Load();
        // This assigns the parameter, so the removed keys belong to the last slot.
        id = Progress.id;
        PlayerPrefs.DeleteKey(id + "a");
        for (int i = 0; i < abilities.Length; i++)
        {
            PlayerPrefs.DeleteKey(id + "an" + i);
            PlayerPrefs.DeleteKey(id + "al" + i);
        }
        PlayerPrefs.DeleteKey(id + "an");
        PlayerPrefs.DeleteKey(id + "al");
        for (int i = 0; i < bodyShape.Length; i++)
        {
            PlayerPrefs.DeleteKey(id + "bs" + i);
        }
        PlayerPrefs.DeleteKey(id + "c0");
        PlayerPrefs.DeleteKey(id + "c1");
        PlayerPrefs.DeleteKey(id + "ft");
        PlayerPrefs.DeleteKey(id + "i");
        for (int i = 0; i < improvementInfos.Length; i++)
        {
            PlayerPrefs.DeleteKey(id + "in" + i);
            PlayerPrefs.DeleteKey(id + "ix" + i);
            PlayerPrefs.DeleteKey(id + "iy" + i);
            PlayerPrefs.DeleteKey(id + "iz" + i);
            PlayerPrefs.DeleteKey(id + "ir" + i);
            PlayerPrefs.DeleteKey(id + "ic" + i);
            PlayerPrefs.DeleteKey(id + "ih" + i);
        }
        PlayerPrefs.DeleteKey(id + "t");
        PlayerPrefs.DeleteKey(id + "pt");
        PlayerPrefs.DeleteKey(id + "ms");
    }

    /// <summary>
    /// Main class for data
    /// </summary>
    public class Ability
    {
        public string name;
        public int level;

        public Ability(string name, int level)
        {
            this.name = name;
            this.level = level;
        }

        public void Save(string key)
        {
            // The key is built from the static Progress.id, so the save goes to the current slot.
            PlayerPrefs.SetString(id + "an" + key, name);
            PlayerPrefs.SetInt(id + "al" + key, level);
        }

    }

    /// <summary>
    /// Main class for improvements
    /// </summary>
    public class ImprovementInfo
    {
        public string name;
        public float posX, posY, posZ;
        public float rotZ;
        public bool copy;
        public int size;
        public bool hand;

        public ImprovementInfo()
        {
        }

        public ImprovementInfo(string name, float posX, float posY, float posZ, float rotZ, bool copy, int size, bool hand)
        {
            this.name = name;
            this.posX = posX;
            this.posY = posY;
            this.posZ = posZ;
            this.rotZ = rotZ;
            this.copy = copy;
            this.size = size;
            this.hand = hand;
        }

        public ImprovementInfo Load(int i)
        {
            name = PlayerPrefs.GetString(id + "in" + i);
            posX = PlayerPrefs.GetFloat(id + "ix" + i);
            posY = PlayerPrefs.GetFloat(id + "iy" + i);
            posZ = PlayerPrefs.GetFloat(id + "iz" + i);
            rotZ = PlayerPrefs.GetFloat(id + "ir" + i);
            copy = PlayerPrefs.GetInt(id + "ic" + i).ToBool();
            hand = PlayerPrefs.GetInt(id + "ih" + i).ToBool();
            return this;
        }

        public void Save(int i)
        {
            // Size is not saved and ih/ic are stored as ints. A zero posZ or rotZ deletes its key,
            // and on load that reads back as 0 anyway.
            PlayerPrefs.SetString(id + "in" + i, name);
            PlayerPrefs.SetFloat(id + "ix" + i, posX);
            PlayerPrefs.SetFloat(id + "iy" + i, posY);
            // Skips storing zero values; a missing key reads back as 0.
            if (posZ != 0)
            {
                PlayerPrefs.SetFloat(id + "iz" + i, posZ);
            }
            else
            {
                PlayerPrefs.DeleteKey(id + "iz" + i);
            }
            if (rotZ != 0)
            {
                PlayerPrefs.SetFloat(id + "ir" + i, rotZ);
            }
            else
            {
                PlayerPrefs.DeleteKey(id + "ir" + i);
            }
            PlayerPrefs.SetInt(id + "ic" + i, copy.ToInt());
            PlayerPrefs.SetInt(id + "ih" + i, hand.ToInt());
        }
    }
}
