/*
 * Action for items with no part prefab. On mouse release, it asks the controller to buy the item
 * if the cursor is on the right half.
 */
using UnityEngine;
namespace Script.CreatureEditor
{
    public class ImprovementNull : EditorAction
    {
        public ImprovementNull(EditorController editorController) : base(editorController)
        {
        }
        public override void Update()
        {
            if (!Input.GetMouseButton(0))//reaguje na to cały czas
            {
                editor.SetImprovement(HalfOfTheScreen(), false);
            }
        }
    }
}
