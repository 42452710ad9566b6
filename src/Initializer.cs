/*
 * Sets up a game level in Awake: registers shared references, starts the player, the UI and the
 * map, then derives enemy strength and the spawner's templates from Progress.mission. The
 * templates are sliding windows into the prefab arrays. Their startSize is written onto the
 * prefabs before any spawning happens. Canvas children are shifted to suit the screen's aspect.
 */
using UnityEngine;
using UnityEngine.UI;
public class Initializer : MonoBehaviour
{
    public Controller controller;
    public MapCreator mapCreator;
    public Player player;
    public UI ui;
    public GameObject[] meatEnemies;
    public GameObject[] plantEnemies;
    public TextAsset[] textMaps;
    public Animation stageInfoAnimation;
    public Text stageInfoText;
    public Transform canvas;
    void Awake()
    {
        Library.controller = controller;
        Library.player = player;
        Library.ui = ui;
        Info.canvas = canvas;
        Info.emptyTransform = new GameObject("Empty").transform;
        Library.music.Play(SceneName.Game);
        player.Begin();
        ui.Begin();
        MapCreator.landId = new int[] { 2, 4, 0, 3, 1, 2, 4, 0, 3, 1 } [Progress.mission / Engine.mapPerLand];
        mapCreator.Beginning(textMaps[Progress.mission].text);
        Info.enemyBoost = 0f;
        if (Progress.mission > 40)
        {
            // Zero through mission 40, then linear: mission 60 gives 0.25 * 20 / 40 = 0.125.
            Info.enemyBoost = 0.25f * ((Progress.mission - 40) / 40f);
        }
        Info.enemyAbilityLevel = Progress.mission / 8;
        if (Info.enemyAbilityLevel > 5)
        {
            Info.enemyAbilityLevel = 5;
        }
        // Four meat templates starting at mission / 2, given sizes -1 to 2; mission 6 takes
        // entries 3 to 6.
        player.creatureController.meatEnemies = meatEnemies.SubArray(Progress.mission / 2, 4);
        for (int i = 0; i < 4; ++i)
        {
            player.creatureController.meatEnemies[i].GetComponent<Creature>().startSize = i - 1;
        }
        player.creatureController.plantEnemies = plantEnemies.SubArray(Progress.mission / 4, 2);
        // amount is 0 when mission % 4 is 0 or 1 and 1 otherwise, giving a 0.75 or 0.25
        // probability and sizes -amount and 2 - amount.
        int amount = (Progress.mission % 4) / 2;
        CreatureController.probabilityOfWeakPlantEater = 0.75f - (amount * 0.5f);
        for (int i = 0; i < 2; ++i)
        {
            player.creatureController.plantEnemies[i].GetComponent<Creature>().startSize = i * 2 - amount;
        }
        SetCanvasResolution();
        stageInfoText.text = "关卡 " + (Progress.mission + 1);
        stageInfoAnimation.Play();
        Destroy(stageInfoAnimation.gameObject, stageInfoAnimation.clip.length);
    }
    static void SetCanvasResolution()
    {
        Transform transform = Info.canvas.transform;
        float target = (16 / 9f - Camera.main.aspect) * 338.9621f;
        if (target != 1f)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform children = transform.GetChild(i);
                Vector3 localPosition = children.localPosition;
                float times = localPosition.y / 540;
                localPosition.y += target * times;
                children.localPosition = localPosition;
            }
        }
    }
}
