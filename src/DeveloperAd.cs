using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a random icon from icons in image and changes it every interval seconds. Every icon is
/// shown once before any repeats.
/// </summary>
public class DeveloperAd : MonoBehaviour
{
    [Header("Requirement")]
    public Sprite[] icons;
    public Image image;

    [Header("Data")]
    [Tooltip("Time between icons changes")]
    public int interval = 10; //Time between ad changes

    private int amount; //Amount of icons
    private float lastChange; //Time since last ad change
    private bool[] logs; //Change logs
    private int displayedIcons; //Amount of icons displayed since last log wipe
    private int iconId; //Current icon

    // Start is called before the first frame update
    private void Start()
    {
        amount = icons.Length; //Set required value
        WipeLogs(); //Force log wiping, icons array is either empty or not up to date
        iconId = PlayerPrefs.GetInt("developerAd"); //Get current id
        ChangeIcon(); //Change icon and log it
    }

    // Update is called once per frame
    private void Update()
    {
        // Interval is in seconds since the scene loaded. With lastChange 5 and interval 10, the
        // icon changes once the clock passes 15.
        if(lastChange + interval < Time.timeSinceLevelLoad) //Check interval
        {
            ChangeIcon(); //Change and log icon
        }
    }

    //Change selected icon and log it
    private void ChangeIcon()
    {
        iconId = GetNewIconId(); //Get new id
        PlayerPrefs.SetInt("developerAd", iconId); //Save id
        image.sprite = icons[iconId]; //Set icon
        logs[iconId] = true; //Log icon
        // After amount changes every icon has been logged, so the logs are cleared. The next round
        // then only avoids repeating the last icon.
        if(++displayedIcons == amount) //Check if all icons were displayed
        {
            WipeLogs(); //Wipe logs
        }
        lastChange = Time.timeSinceLevelLoad; //Update change time
    }

    //Find new icon id to display
    private int GetNewIconId()
    {
        int tempId;
        do //Repeat
        {
            tempId = Random.Range(0, amount); //Randomize new id
        }
        while ((tempId == iconId && amount > 1) || logs[tempId]); //Until new id is  not the same (unless it is the only one) or non logged
        return tempId; //Return new id
    }

    //Open app page on Google Play
    public void Open()
    {
        string appDev = "BelsaRa"; //Default Developer
        // A sprite named "Dev.App" opens com.Dev.App. A name without a dot opens
        // com.BelsaRa.<name>. Only the first two dot-separated parts are used.
        string appName = image.sprite.name; //Get sprite name
        if (appName.Contains(".")) //Check if ad uses diffrent dev header
        {
            string[] appData = appName.Split('.'); //Splin app data
            appDev = appData[0]; //Save new dev
            appName = appData[1]; //Save new app name
        }
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + "com." + appDev + "." + appName); //Open url
    }

    //Wipe log array
    private void WipeLogs()
    {
        logs = new bool[amount]; //Set new array
        displayedIcons = 0; //Reset display count
    }
}
