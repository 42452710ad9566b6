using UnityEngine;

/// <summary>
/// A part that holds another: child is the attached part, parent the point it hangs from.
/// </summary>
public class Hand : MonoBehaviour
{
    public Transform child;
    public Transform parent;
}
