/*
 * Follows first children down from this transform and returns the deepest one, or itself.
 */
using UnityEngine;

public class EditorInfo : MonoBehaviour
{
    public GameObject child;

    public Transform GetParentObject()
    {
        Transform parent = transform;

        while (parent.childCount > 0)
            parent = parent.GetChild(0);

        return parent;
    }
}
