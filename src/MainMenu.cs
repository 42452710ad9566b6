/*
 * Runs the main menu: loads every saved creature as a clickable figure, then routes clicks to
 * start a new game, open a save in the editor, or zoom in on a creature for deletion. Windows form
 * a stack in activity. While a window is open, block stops clicks, and Return or Escape goes back.
 * Options are stored as one character per setting in a PlayerPrefs string, and the pro flag
 * removes the shop icon and the ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MainMenu : MonoBehaviour
{
    [Header("Window")]
    public GameObject windowDelete;
    public GameObject windowGame;
    public GameObject windowMain;
    public GameObject windowLoading;
    [Header("State")]
    public List<GameObject> activity;
    Vector3 cameraPosition;
    Quaternion cameraRotation;
    bool block;
    Transform choosen;
    GameObject windowOld;
    SceneName sceneName;
    bool removing;
    bool creatureZoomed;
    bool zooming;
    bool proActivated;
    [Header("Requirement")]
    public Transform cameraTransform;
    public Transform canvas;
    public Animation controllerAnimation;
    public Animation eggAnimation;
    public GameObject creatureCollider;
    /// <summary>
    /// Maps each creature's clickable collider to its save id.
    /// </summary>
    Dictionary<GameObject, int> creatureId = new Dictionary<GameObject, int>();
    public GameObject developerAd;
    public GameObject emptyCreature;
    public GameObject plug;
    public Scrollbar scrollbar;
    public Transform creditText;
    public Image shopIcon;
    [Header("Color")]
    public Color colorSelect;
    /// <summary>
    /// Position of the control setting in the options string.
    /// </summary>
    const int control = 0;
    void Start()
    {
        Application.targetFrameRate = Engine.fixedFrameRate;
        windowOld = windowMain;
        Info.emptyTransform = new GameObject("Empty").transform;
        cameraPosition = cameraTransform.position;
        cameraRotation = cameraTransform.rotation;
        Info.path = Application.persistentDataPath + "/";
        if (!PlayerPrefs.HasKey("Options"))
        {
            PlayerPrefs.SetString("Options", "0");
        }
        // With pro at start the ad prefab is never instantiated; otherwise developerAd is replaced
        // by the instance, so EnablePro(false) can destroy it.
        if (PlayerPrefs.HasKey("adsremoved"))
        {
            EnablePro(true);
        }
        else
        {
            developerAd = Instantiate(developerAd, windowMain.transform);
        }
        ControlUpdate(OptionGet(control), -1);
        LoadCreatures();
        if (!Library.plug)
        {
            Instantiate(plug);
        }
        SetCanvasResolution();
        Library.music.Play(SceneName.Menu);
        // Progress.id is 0 here only when no save was loaded, so a first run goes straight to a
        // new game.
        if (Progress.id == 0)
        {
            StartNewGame();
        }
    }
    public void EnablePro(bool start)
    {
        // proActivated makes repeat calls do nothing, so the icon objects are destroyed only once.
        if (!proActivated)
        {
            Info.pro = true;
            shopIcon.enabled = false;
            Destroy(shopIcon.transform.GetChild(0).gameObject);
            Destroy(shopIcon.gameObject, 0.1f);
            proActivated = true;
            if (!start)
            {
                Destroy(developerAd);
            }
        }
    }
    void Update()
    {
        if (!block)
        {
            // Clicks are ignored while zoomed. The object named Jajo starts a new game, a creature
            // clicked in removal mode is zoomed in, and any other creature has its save opened.
            if (!creatureZoomed && Input.GetMouseButtonUp(0) && Catch())
            {
                if (choosen.name == "Jajo")
                {
                    StartNewGame();
                }
                else if (removing)
                {
                    ZoomInCreature();
                }
                else
                {
                    LoadGame();
                }
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (activity.Count == 0)
                {
                    Quit();
                }
                else
                {
                    Return();
                }
            }
        }
    }
    void LoadCreature()
    {
        Progress.Load();
        Vector2 position;
        do
        {
            // Retries random points in the rectangle x -10..8, y -3..8 until one overlaps no 2D
            // collider.
            position = new Vector2(Random.Range(-10f, 8f), Random.Range(-3f, 8f));
        } while (Physics2D.OverlapPoint(position));
        Creature creature = Instantiate(emptyCreature).GetComponent<Creature>();
        CreatureLoader.Fill(creature, false);
        Enemy enemy = creature as Enemy;
        Texture2D creatureTexture = new Texture2D(512, Info.textureHeight);
        creatureTexture.LoadImage(System.IO.File.ReadAllBytes(Progress.TexturePath()));
        creatureTexture.Apply();
        Renderer[] renderers = creature.GetComponentsInChildren<Renderer>();
        // One material copy carrying the saved texture is shared by every renderer whose material
        // name matches.
        Material mat = new Material(renderers[0].material);
        mat.mainTexture = creatureTexture;
        foreach (Renderer renderer in renderers)
        {
            if (renderer.material.name == "Cialo (Instance)")
            {
                renderer.material = mat;
            }
        }
        // Catch hits this collider child, so it is the key for the save id.
        GameObject col = Instantiate(creatureCollider, creature.model);
        creatureId.Add(col, Progress.id);
        creature.root.localScale *= 0.75f;
        creature.speed = 2;

        enemy.Begin(position);
    }
    void LoadCreatures()
    {
        // Starting at -1 means the final increment yields 0 when there are no saves.
        Progress.id = -1;
        while (Progress.HasNextSave())
        {
            Progress.GetNextCreature();
            LoadCreature();
        }
        Progress.id++;
    }
    void StartNewGame()
    {
        // block stays set through the two-second animation until Play loads the editor scene.
        block = true;
        Progress.Load();
        Progress.points = 5;
        Progress.SaveColors(new Color32[] { Color.white, Color.black });
        controllerAnimation.Play();
        eggAnimation.Play("birth");
        sceneName = SceneName.BodyShapeEditor;
        Invoke(nameof(Play), 2f);
    }
    void LoadGame()
    {
        // The dictionary indexer throws if the clicked object is not a registered creature
        // collider.
        Progress.id = creatureId[choosen.gameObject];
        Progress.Load();
        sceneName = SceneName.CreatureEditor;
        WindowLoading();
        Play();
    }
    void Play()
    {
        Scene.Load(sceneName);
    }
    // Option
    public void Control(int id)
    {
        // The old value is read before OptionChange overwrites it.
        ControlUpdate(id, OptionGet(control));
        OptionChange(control, id);
        Return();
    }
    void ControlUpdate(int value, int old)
    {
        Info.controlType = value;
    }
    public int OptionChange(byte id)
    {
        string options = PlayerPrefs.GetString("Options");
        // Toggles: '0' becomes '1' and any other character becomes '0'; the return is the new
        // digit.
        char c = options[id] != '0' ? '0' : '1';
        return OptionChange(id, c);
    }
    public int OptionChange(byte id, char @char)
    {
        string options = PlayerPrefs.GetString("Options");
        options = options.ReplaceAt(id, @char);
        PlayerPrefs.SetString("Options", options);
        return @char - '0';
    }
    public int OptionChange(byte id, int valueNew)
    {
        // Only 0 to 9 map to a single digit; 3 becomes '3'.
        char c = (char)(valueNew + '0');
        return OptionChange(id, c);
    }
    public int OptionGet(byte id)
    {
        // Reading past the string's end throws; the default string has only index 0.
        return PlayerPrefs.GetString("Options")[id] - '0';
    }
    // Delete
    void BeginRemoving(Image image)
    {
        image.color = new Color(0.8f, 0.2f, 0.2f);
    }
    void EndRemoving(Image image)
    {
        image.color = Color.white;
    }
    public void RemoveCreature()
    {
        int id = creatureId[choosen.gameObject];
        Progress.RemoveCreature(id);
        CancelZoom();
        creatureId.Remove(choosen.gameObject);
        // Ids above the removed one move down by one, so removing 2 from 0..4 leaves 0, 1, 2, 3.
        // The keys are collected first, and the dictionary is changed only after enumerating it.
        var afterward = new List<GameObject>();
        foreach (GameObject gameObject in creatureId.Keys)
        {
            if (creatureId[gameObject] > id)
            {
                afterward.Add(gameObject);
            }
        }
        foreach (GameObject gameObject in afterward)
        {
            creatureId[gameObject]--;
        }
        // Destroys the whole hierarchy that holds the clicked collider, the creature included.
        Destroy(choosen.root.gameObject);
    }
    public void ToggleRemoving(Image image)
    {
        if (removing)
        {
            EndRemoving(image);
        }
        else
        {
            BeginRemoving(image);
        }
        removing = !removing;
    }
    // Window
    public void WindowLoading()
    {
        WindowShow(windowLoading);
    }
    public void WindowShow(GameObject window)
    {
        window.SetActive(true);
        // The previous window is pushed unless the new one is already on the stack, so Return can
        // reopen a stacked window without pushing the current one.
        if (windowOld)
        {
            windowOld.SetActive(false);
            if (!activity.Contains(window))
            {
                activity.Add(windowOld);
            }
        }
        windowOld = window;
        block = true;
    }
    void WindowShow(int id)
    {
        WindowShow(canvas.GetChild(id).gameObject);
    }
    void WindowShow(string name)
    {
        WindowShow(canvas.Find(name).gameObject);
    }
    public void WindowThanks()
    {
        Return();
        WindowShow("Thanks");
    }
    public void Return()
    {
        // Pops the top window and clears block; with an empty stack nothing happens.
        int count = activity.Count;
        if (count > 0)
        {
            GameObject window = activity[count - 1];
            WindowShow(window);
            activity.Remove(window);
            block = false;
        }
    }
    // Zoom
    public void CancelZoom()
    {
        if (zooming)
        {
            // Stops a running zoom so two coroutines never move the camera at once; this also
            // stops any pending communique.
            StopAllCoroutines();
        }
        ZoomOutCreature();
    }
    void EnableZoom(bool enable)
    {
        // Reads the previous state before storing the new one: zooming in hides the main window,
        // zooming out shows it again, and timeScale follows the previous state.
        windowMain.SetActive(creatureZoomed);
        Time.timeScale = creatureZoomed.ToInt();
        creatureZoomed = enable;
    }
    void ZoomInCreature()
    {
        EnableZoom(true);
        windowDelete.SetActive(true);
        Vector3 position = choosen.position - new Vector3(2.5f, 2.5f, 2f);
        Quaternion rotation = Quaternion.LookRotation(choosen.position - position);
        StartCoroutine(Zooming(cameraPosition, position, cameraRotation, rotation, false));
    }
    IEnumerator Zooming(Vector3 pos1, Vector3 pos2, Quaternion rot1, Quaternion rot2, bool disableZoom)
    {
        zooming = true;
        float time = 0;
        while (time < 1)
        {
            yield return new WaitForEndOfFrame();
            // Unscaled time keeps the roughly one-second move running while the game's timeScale
            // is changed by zooming.
            time += Time.unscaledDeltaTime;
            cameraTransform.position = Vector3.Lerp(pos1, pos2, time);
            cameraTransform.rotation = Quaternion.Lerp(rot1, rot2, time);
        }
        // Only the zoom-out passes true, so the zoom state is restored after the camera is back.
        if (disableZoom)
        {
            EnableZoom(false);
        }
        zooming = false;
    }
    void ZoomOutCreature()
    {
        windowDelete.SetActive(false);
        StartCoroutine(Zooming(cameraTransform.position, cameraPosition, cameraTransform.rotation, cameraRotation, true));
    }
    bool Catch()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            // Other handlers read choosen, so it is cleared on a miss.
            choosen = hit.transform;
            return true;
        }
        choosen = null;
        return false;
    }
    // Communique
    public void Communique(string text)
    {
        StartCoroutine(BeginCommunique(text));
    }
    IEnumerator BeginCommunique(string text)
    {
        yield return new WaitForEndOfFrame();
        GameObject window = canvas.Find("Communique").gameObject;
        window.GetComponentInChildren<Text>(true).text = text;
        WindowShow(window);
        // The message closes itself through Return after 2.5 seconds.
        yield return new WaitForSeconds(2.5f);
        Return();
    }
    // End
    public void Help()
    {
        Application.OpenURL("https://help.example/video");
    }
    public void Quit()
    {
        Application.Quit();
    }
    public void MoveText()
    {
        // Scrollbar 0..1 moves the credits from y 450 to 1650.
        creditText.localPosition = new Vector2(0, scrollbar.value * 1200 + 450);
    }
    void SetCanvasResolution()
    {
        float widthMargin = (16 / 9f - Camera.main.aspect) * 338.9621f;
        // Below 1 when the aspect exceeds about 1.775, that is 16:9 or wider, so the canvas then
        // scales by height.
        if (widthMargin < 1)
        {
            canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
    }
}
