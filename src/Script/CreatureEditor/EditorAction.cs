/*
 * Base class for the editor's input modes. The controller holds one EditorAction and calls its
 * Update every frame. Subclasses use the protected helpers to turn the mouse into a world point,
 * pick the 2D collider under the cursor, cast 3D rays against the body and turn a part toward a
 * point.
 */
using UnityEngine;
namespace Script.CreatureEditor
{
    public class EditorAction
    {
        protected EditorController editor;
        protected string[] parents;

        public EditorAction(EditorController editorController)
        {
            editor = editorController;
        }
        public virtual void End() { }

        public virtual void Update() { }

        /// <summary>
        /// True when the cursor is on the right half of the screen. The placing actions treat the
        /// left half as cancel or discard.
        /// </summary>
        protected bool HalfOfTheScreen()
        {
            return Input.mousePosition.x > Screen.width / 2;
        }

        protected Transform WskazanyObiekt()//używane w idle
        {
            Vector2 punkt = WskazanyPunkt();
            RaycastHit2D hit;

            // Casts a ray 1 unit long downward from the cursor point. It returns whatever 2D
            // collider sits at or just below the cursor, or a null transform when nothing is hit.
            hit = Physics2D.Raycast(punkt, -Vector2.up, 1);
            return (hit.transform);
        }

        protected Vector3 WskazanyPunkt()
        {
            Vector3 mousePos = Input.mousePosition;
            // This z is passed to ScreenToWorldPoint as the distance from the camera. The result
            // is then flattened to z 0 for 2D use.
            mousePos.z = -10;
            Vector3 target = Camera.main.ScreenToWorldPoint(mousePos);//Camera.... to ta która ogląda dany obiekt. main jest domyślna.

            return new Vector3(target.x, target.y, 0);
        }

        protected RaycastHit WskazaneMiejsce(Vector2 punkt)
        {
            // The ray always starts at x 0 at the given height and travels right for up to 100
            // units. hit.distance is therefore measured from the centre line.
            punkt.x = 0;//x będzie leciało 
            RaycastHit hit;
            Physics.Raycast(punkt, Vector2.right, out hit,100);
            return hit;
        }

        protected void Obrot(Transform obiekt, Vector3 punkt)
        {
            // A zero vector is skipped, because it gives no direction. For example, a target
            // offset of (1,1) gives 45 degrees about z.
            Vector3 z = punkt - obiekt.position;
            if (z != Vector3.zero)
            {
                float kat = Mathf.Atan2(z.y, z.x) * Mathf.Rad2Deg;
                obiekt.rotation = Quaternion.AngleAxis(kat, Vector3.forward);
            }
        }
    }
}
