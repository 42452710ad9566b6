/*
 * Default editor action. On a click it picks the part under the cursor and swaps an odd-indexed
 * mirrored copy for its even partner. It then selects that part's info and hands both parts to an
 * Improvement action marked as already created.
 */
using UnityEngine;

namespace Script.CreatureEditor
{
    public class Idle : EditorAction
    {
        public Idle(EditorController editorController) : base(editorController)
        {
        }
        public override void Update()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }
            Transform choosenBodyPart = WskazanyObiekt();
            if (!choosenBodyPart)
            {
                return;
            }
            if (choosenBodyPart.GetSiblingIndex() % 2 != 0)
            {
                choosenBodyPart = editor.GetCopy(choosenBodyPart);
            }

            editor.improvementInfo = editor.improvementsInfo[choosenBodyPart.name];
            editor.BeginAction(new Improvement(editor, choosenBodyPart, editor.GetCopy(choosenBodyPart), true));
        }
    }
}
