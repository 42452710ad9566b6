using UnityEngine;

/// <summary>
/// One kind of land (its name is the folder of its maps under Assets/Resources/Maps). In a map
/// file the mountain is environment id 1, food[i] is id 2 + i and environment[i] is
/// id 2 + food.Length + i.
/// </summary>
[System.Serializable]
public class Land
{
    public string Name;

    /// <summary>
    /// Fruit-tree prefabs
    /// </summary>
    public GameObject[] food;

    /// <summary>
    /// Decoration prefabs
    /// </summary>
    public GameObject[] environment;
}
