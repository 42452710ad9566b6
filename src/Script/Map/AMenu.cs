using UnityEngine;
using System;

public enum AnimationAction
{
    None,
    Begin,
    End
}
public interface IAnimationTrigger
{
    Transform GetAnimatedTransform();
    int GetAnimationLength();
}

public static class Layer
{
    public const int
        @default = 1 << 0,
        terrain = ground | water,

        ground = @default | 1 << 15,
        water = 1 << 4,
        plant = 1 << 8,
        meat = 1 << 10;

    public static class GameObject
    {
    /// <summary>
    /// Values: water 4, plant 8, plantMouth 9, meat 10, meatMouth 11, duck 14.
    /// </summary>
    public const int
        water = 1 << 2,
        plant = 1 << 3,
        plantMouth = plant + 1,
        meat = 1 << 3 | 1 << 1,
        meatMouth = meat + 1,
        duck = 1 << 3 | 1 << 2 | 1 << 1;
    }
}
public interface IFruitController
{
    void EatFruit();
}

public enum SceneName
{
    Menu, BodyShapeEditor, CreatureEditor, Game
}
public enum GridType : byte
{
    Soil = 1, Terrain
}

namespace Script.Map
{
    static class TerrainType
    {
        public const int
            grass = 0, 
            water = 1, 
            dirt = 2;
    }
}

public static class Library
{
    public static Controller controller;
    public static Music music;
    public static Player player;
    public static Plug plug;
    public static UI ui;
    public static CreatureController creatureController;
}

public enum MusicType
{
    None, Menu, Game
}

public class AMenu : MonoBehaviour
{
	private long old_time;
    public static AMenu mInstance;
	public static float sttime;
    public static int ads_ctr = 1048044;
    public static string javaClass = "com.CALTAVIK.SOLLATEC.SpiderUtil";
	
    /// <summary>
    /// Creates one AMenu that survives scene loads. Later calls do nothing while it exists.
    /// </summary>
    public static void CreateInstance()
    {
        if (mInstance == null)
        {
            GameObject mobj = new GameObject("AMenu");
            mInstance = mobj.AddComponent<AMenu>();
            DontDestroyOnLoad(mobj);
			sttime = Time.realtimeSinceStartup;
            Debug.LogError("AMenu - CreateInstance - adsctr = " + ads_ctr);
        }
    }

	private bool delay_time_method(long delay_time)
	{
		long ntime = DateTime.Now.Ticks/10000;
		if ( ntime-old_time > delay_time)
		{
			old_time = ntime;
			return true;
		}
		return false;
	}
	
	private bool isDebug = false;
	private void showLog(string msg)
	{
		isDebug = true;
		if(isDebug)
		{
			Debug.LogError(msg);
		}
	}

	/// <summary>
	/// Runs every frame so objects rebuilt after a scene load are hidden again. Find only returns
	/// active objects, so paths that are already hidden come back null and are skipped.
	/// </summary>
	public void Update()
	{
		Debug.logger.logEnabled = true;
		set_obj_disable("Canvas/Main/DeveloperAd(Clone)");//控制游戏中的广告的控制
		set_obj_disable("Canvas/Main/Top/Quit");
		set_obj_disable("Canvas/Main/Top/Help");
		set_obj_disable("Canvas/Main/Top/Credits");
		set_obj_disable("Canvas/Main/Top/Shop");
	}
	private string [] control_game_obj_names =
		 {
		   "Shop_001"
		   };
	
	private void set_obj_disable(string obj_path)
	{
		GameObject obj = GameObject.Find(obj_path);
		if(obj!=null)
		{
			obj.SetActive(false); 
		}
	}
	

}
