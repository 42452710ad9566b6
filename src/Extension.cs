using UnityEngine;

/// <summary>
/// Small helpers used across the scripts, mostly as extension methods.
/// </summary>
public static class Extension
{
    public static int ToInt(this bool value)
    {
        return value ? 1 : 0;
    }

    public static bool ToBool(this int value)
    {
        return value != 0;
    }

    /// <summary>
    /// Copies count elements starting at start into a new array.
    /// </summary>
    public static T[] SubArray<T>(this T[] array, int start, int count)
    {
        T[] result = new T[count];
        System.Array.Copy(array, start, result, 0, count);
        return result;
    }

    /// <summary>
    /// Shuffles the array in place with the engine's random numbers.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }
    }

    public static Transform[] GetChildren(this Transform transform)
    {
        return transform.GetChildren(transform.childCount);
    }

    /// <summary>
    /// The first amount children, in sibling order.
    /// </summary>
    public static Transform[] GetChildren(this Transform transform, int amount)
    {
        Transform[] children = new Transform[amount];
        for (int i = 0; i < amount; i++)
        {
            children[i] = transform.GetChild(i);
        }
        return children;
    }

    public static string ReplaceAt(this string text, int index, char @char)
    {
        char[] chars = text.ToCharArray();
        chars[index] = @char;
        return new string(chars);
    }

    public static void Play(this Animation[] animations)
    {
        foreach (Animation animation in animations)
        {
            animation.Play();
        }
    }

    public static void Play(this Animation[] animations, string name)
    {
        foreach (Animation animation in animations)
        {
            animation.Play(name);
        }
    }

    public static void PlayQueued(this Animation[] animations, string name)
    {
        foreach (Animation animation in animations)
        {
            animation.PlayQueued(name);
        }
    }
}
