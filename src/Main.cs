using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers for text, UI prefabs, children and random values.
/// </summary>
public static class Main
{
    /// <summary>
    /// Puts a space before every capital that follows a lower-case letter, e.g. "RemoveAds" gives
    /// "Remove Ads".
    /// </summary>
    public static string AddSpacesToSentence(string text)
    {
        StringBuilder result = new StringBuilder(text.Length * 2);
        for (int i = 0; i < text.Length; i++)
        {
            if (i > 0 && char.IsUpper(text[i]) && char.IsLower(text[i - 1]))
            {
                result.Append(' ');
            }
            result.Append(text[i]);
        }
        return result.ToString();
    }

    public static Transform CanvasChildNew(Transform parent, GameObject prefab)
    {
        return Object.Instantiate(prefab, parent).transform;
    }

    public static Transform CanvasChildNew(Transform parent, GameObject prefab, Vector2 position)
    {
        Transform transform = CanvasChildNew(parent, prefab);
        transform.localPosition = position;
        return transform;
    }

    /// <summary>
    /// A unit vector in the XY plane pointing in a random direction.
    /// </summary>
    public static Vector3 RandomNormalizedVector3()
    {
        float angle = Random.Range(0f, 2f * Mathf.PI);
        return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
    }

    /// <summary>
    /// Components T of every descendant of parent, inactive ones too, whose tag is tag.
    /// </summary>
    public static T[] GetAllChildrenWithTag<T>(Transform parent, string tag)
    {
        List<T> result = new List<T>();
        foreach (Transform child in parent)
        {
            if (child.tag == tag)
            {
                T component = child.GetComponent<T>();
                if (component != null)
                {
                    result.Add(component);
                }
            }
            result.AddRange(GetAllChildrenWithTag<T>(child, tag));
        }
        return result.ToArray();
    }

    public static bool RandomBool()
    {
        return Random.value < 0.5f;
    }

    public static int RandomSign()
    {
        return RandomBool() ? 1 : -1;
    }
}
