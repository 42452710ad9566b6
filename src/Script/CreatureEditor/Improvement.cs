/*
 * Drags a part and its mirrored copy while the mouse is held, and commits or discards them on
 * release. On the right half of the screen, parts with parents snap onto a free Hand of an allowed
 * parent. Eyes follow a depth ray, and other parts slide onto the body surface found by a sideways
 * ray, with optional auto or leg rotation. The copy is always mirrored across the body centre. The
 * left half marks the pair for destruction. On release, SetImprovement decides whether the pair is
 * reparented into the container or destroyed, and destroyed existing parts are refunded.
 */
using System.Linq;
using UnityEngine;

namespace Script.CreatureEditor
{
    public class Improvement : EditorAction
    {
        private Transform choosenBodyPart;
        private Transform choosenBodyPart2;
        private Renderer choosenRenderer;
        private Renderer choosenRenderer2;
        private GameObject choosenGameObject;
        private GameObject choosenGameObject2;
        /// <summary>
        /// Copied from the info's eye flag. It selects the eye placement path and limits overlap
        /// checks to other eyes.
        /// </summary>
        private bool oko;
        private float skala;
        /// <summary>
        /// A symmetric (-h, h) range around the part's y. Auto rotation samples the surface at
        /// these two heights.
        /// </summary>
        private Vector2 graniceBox;
        /// <summary>
        /// Create while over the right half, Destroy after moving to the left. Only Create, with a
        /// visible part and a hit target, commits.
        /// </summary>
        private Result result = Result.Create;
        private float posX;
        private Hand hand1;
        private Hand hand2;
        /// <summary>
        /// Becomes true once the part has reached a valid spot. Parts being moved start with it
        /// true.
        /// </summary>
        private bool hitTarget;
        /// <summary>
        /// True when the pair already sat in the container (the Idle path). Such parts are not
        /// charged again and are refunded if discarded.
        /// </summary>
        private bool created;
        private bool eyeTag;

        public Improvement(EditorController editorController, Transform choosenBodyPart, Transform choosenBodyPart2, bool created) : base(editorController)
        {
            this.choosenBodyPart = choosenBodyPart;
            this.choosenBodyPart2 = choosenBodyPart2;
            this.created = hitTarget = created;
            choosenRenderer = choosenBodyPart.GetComponentInChildren<Renderer>();
            choosenRenderer2 = choosenBodyPart2.GetComponentInChildren<Renderer>();
            choosenGameObject = choosenBodyPart.gameObject;
            choosenGameObject2 = choosenBodyPart2.gameObject;
            parents = editor.improvementInfo.parents;

            // For existing parts hung on hands, each holding hand sits two siblings before its
            // part, matching ApplyHand.
            if (parents != null && created != false)
            {
                hand1 = editor.improvementContainer.GetChild(choosenBodyPart.GetSiblingIndex() - 2).GetComponentInChildren<Hand>();
                hand2 = editor.improvementContainer.GetChild(choosenBodyPart2.GetSiblingIndex() - 2).GetComponentInChildren<Hand>();
            }
            else if(parents == null)
            {
                // For other parts, a Hand inside the part means it carries a child part that must
                // follow it.
                hand1 = choosenBodyPart.GetComponentInChildren<Hand>();
                if (hand1)
                {
                    hand2 = choosenBodyPart2.GetComponentInChildren<Hand>();
                }
            }

            oko = editor.improvementInfo.eye;
            skala = editor.body.localScale.x;
            posX = editor.body.position.x;
            eyeTag = choosenBodyPart.tag == "Eye";

            BoxCollider2D box = choosenBodyPart.GetComponent<BoxCollider2D>();
            // For example, size.y 2, offset.y 0.5 and scale 1.5 give (1 + 0.5) * 1.5 = 2.25, so
            // the range is (-2.25, 2.25).
            float pytanie = (box.size.y / 2 + box.offset.y) * skala;
            graniceBox = new Vector2(-pytanie, pytanie);
            // The collider is off during the drag, so the part's own overlap tests do not find it.
            // It is re-enabled on commit.
            box.enabled = false;
        }

        public override void End()
        {
        }

        public override void Update()
        {
            if (!Input.GetMouseButton(0))
            {
                // A part that never reached the body, or is hidden on its own side, is not
                // committed.
                bool createImprovement = result == Result.Create && choosenRenderer.enabled && hitTarget;

                if (editor.SetImprovement(createImprovement, created) && createImprovement)
                {
                    // Hand-mounted pairs are then moved to two slots after their hands, the order
                    // ApplyHand expects.
                    choosenBodyPart.SetParent(editor.improvementContainer);
                    choosenBodyPart2.SetParent(editor.improvementContainer);
                    if (parents != null&&hand1)
                    {
                        if (hand2.transform.parent.GetSiblingIndex() < hand1.transform.parent.GetSiblingIndex())
                        {
                            // The lower slot is set first, so the second move does not shift it.
                            choosenBodyPart2.SetSiblingIndex(hand2.transform.parent.GetSiblingIndex() + 2);
                        }
                        choosenBodyPart.SetSiblingIndex(hand1.transform.parent.GetSiblingIndex() + 2);
                        choosenBodyPart2.SetSiblingIndex(hand2.transform.parent.GetSiblingIndex() + 2);
                        // Hand-mounted parts copy their parent's active state.
                        choosenGameObject.SetActive(hand1.transform.parent.gameObject.activeSelf);
                        choosenGameObject2.SetActive(hand2.transform.parent.gameObject.activeSelf);
                    }
                    else
                    {
                        // A copy hidden by an overlap stays inactive after placement.
                        choosenGameObject2.SetActive(choosenRenderer2.enabled);
                    }

                    // A carried child follows its carrier copy's visibility.
                    if (parents == null && hand1 && hand1.child)
                    {
                        hand2.child.gameObject.SetActive(choosenRenderer2.enabled);
                    }
                    // Re-enables the collider switched off in the constructor, so Idle can pick
                    // the part again.
                    choosenBodyPart.GetComponent<BoxCollider2D>().enabled = true;
                }
                else
                {
                    // Both parts are destroyed. Parts that already existed are refunded, along
                    // with any carried child pair.
                    Object.Destroy(choosenGameObject);
                    Object.Destroy(choosenGameObject2);
                    if (created)
                    {
                        editor.SellImprovement(choosenBodyPart.name);
                    }
                    if (parents == null && hand1 && hand1.child)
                    {
                        Object.Destroy(hand1.child.gameObject);
                        Object.Destroy(hand2.child.gameObject);
                        if (created)
                        {
                            editor.SellImprovement(hand1.child.name);
                        }
                    }
                }
            }
            else
            {
                if (HalfOfTheScreen())
                {
                    result =  Result.Create;
                    Vector3 mouse = WskazanyPunkt();
                    // oneAxis mirrors a cursor right of the body centre onto the left. For
                    // example, centre 0 and mouse x 2 give r = -2, so x becomes -2.
                    if (editor.improvementInfo.oneAxis)
                    {
                        float r = posX - mouse.x;
                        if (r < 0)
                        {
                            mouse.x += r * 2;
                        }
                    }
                    if (parents != null)
                    {
                        // Snaps only to a childless Hand other than the current one whose collider
                        // name is in parents. Old hands are unlinked, and the copy goes onto the
                        // mirrored hand found by GetCopy.
                        Collider2D dotyk = Physics2D.OverlapPoint(mouse);
                        if (dotyk)
                        {
                            Hand hand = dotyk.GetComponentInChildren<Hand>();
                            if (hand && hand != hand1 && !hand.child && parents.Any(o => o == dotyk.name))//jeżeli trafił w rękę która nie ma dziecka i trafił w dobrego rodzica
                            {
                                if (hand1)//jak był już jakiś rodzic to trzeba odłączyć jego rękę
                                {
                                    hand1.child = null;
                                    hand2.child = null;
                                }
                                hand.child = choosenBodyPart;
                                choosenBodyPart.position = hand.parent.position;
                                hand1 = hand;

                                Transform copy2 = editor.GetCopy(dotyk.transform);

                                hand = copy2.GetComponentInChildren<Hand>();
                                hand.child = choosenBodyPart2;
                                choosenBodyPart2.position = hand.parent.position;
                                hand2 = hand;
                                hitTarget = true;
                            }
                        }
                    }
                    else
                    {
                        // child[0] blocks the first part and child[1] blocks the copy.
                        bool[] child = new bool[2];

                        // The overlap box is cut to half the collider size (0.4 for eyes), so
                        // touching edges do not count.
                        float przysiada = 0.5f;
                        if (oko)
                        {
                            przysiada = 0.4f;
                        }

                        BoxCollider2D limit = choosenBodyPart.GetComponent<BoxCollider2D>();
                        Vector2 punkt = choosenBodyPart.position + choosenBodyPart.right * limit.offset.x * skala;
                        Vector2 offset = limit.size * skala * przysiada;//przysiad

                        // Every overlapped name must be a key of improvementsInfo. Colliders of
                        // the other kind, eye or non-eye, are skipped. Any other collider except
                        // the copy blocks both parts. Touching only the copy hides the first part
                        // when a non-eye cursor is right of centre, and hides the copy otherwise.
                        foreach (var collider2D in Physics2D.OverlapBoxAll(punkt, offset, choosenBodyPart.eulerAngles.z))
                        {
                            if (oko != editor.improvementsInfo[collider2D.name].eye)
                            {
                                continue;
                            }
                            if (collider2D.transform != choosenBodyPart2)//jeżeli trafi w kolider tej części ciała
                            {
                                child = new[] { true, true };//zamień to aby nie można było go postawić
                                break;
                            }

                            if (mouse.x > posX && !oko)
                            {
                                child[0] = true;
                            }
                            else
                            {
                                child[1] = true;
                            }
                        }
                        
                        // Above the upper bound, both parts hide and the pair is marked for
                        // destruction.
                        if (mouse.y > editor.bodyBounds.y)
                        {
                            choosenRenderer.enabled = false;
                            choosenRenderer2.enabled = false;
                            result = Result.Destroy;
                            return;
                        }

                        choosenRenderer.enabled = !child[0];//jak dziecko istnieje to nie może być tu widoczny
                        choosenRenderer2.enabled = !child[1];
                    }
                    // Parts hidden by an earlier left-half pass are shown again once a target has
                    // been hit.
                    if (hitTarget)
                    {
                        choosenGameObject.SetActive(true);
                        choosenGameObject2.SetActive(true);
                    }

                    // Hand-mounted parts are placed by snapping alone.
                    if (parents != null)
                    {
                        return;
                    }

                    RaycastHit hit;
                    Vector3 holdPosition = default(Vector3);

                    if (!oko)
                    {
                        hit = WskazaneMiejsce(mouse);

                        // With no surface hit, the part waits on the centre line, at the lower
                        // bound for y below 0 and the upper bound otherwise.
                        if (!hit.transform)
                        {
                            if (mouse.y < 0)
                            {
                                holdPosition.y = editor.bodyBounds.x;
                            }
                            else
                            {
                                holdPosition.y = editor.bodyBounds.y;
                            }

                            holdPosition.x = posX;
                        }
                        else
                        {
                            holdPosition = hit.point;
                            hitTarget = true;
                        }

                        holdPosition.z = 0;
                        choosenBodyPart.position = holdPosition;
                    }
                    else
                    {
                        // Eyes keep their last position until the depth ray finds a surface.
                        hit = WskazaneMiejsceGora(mouse);
                        if (!hit.transform)
                        {
                            holdPosition = choosenBodyPart.position;
                        }
                        else
                        {
                            holdPosition = hit.point;
                            hitTarget = true;
                        }

                        // Eyes moved to a new point get z lowered by 0.2.
                        if (eyeTag && holdPosition != choosenBodyPart.position)
                        {
                            holdPosition.z = holdPosition.z - 0.2f;
                        }

                        choosenBodyPart.position = holdPosition;
                    }

                    // Mirror across the body centre, x' = x - 2(x - c). For example, c 1 and x 3
                    // give -1.
                    choosenBodyPart2.position = new Vector3(holdPosition.x + (holdPosition.x - editor.body.position.x) * -2, holdPosition.y, holdPosition.z);

                    if (parents == null &&hand1 && hand1.child)
                    {
                        // Carried children are kept at their hand's parent position.
                        hand1.child.position = hand1.parent.position;
                        hand2.child.position = hand2.parent.position;
                    }

                    if (editor.improvementInfo.rotationType == RotationType.Auto)
                    {
                        choosenBodyPart.rotation = Quaternion.identity;
                        // At or below the lower bound, the part points at skeleton child 8.
                        // Otherwise two sideways rays at the range's heights measure the surface
                        // slope, with holdPosition reused to hold the distances.
                        if (holdPosition.y <= editor.bodyBounds.x)
                        {
                            Obrot(choosenBodyPart, editor.body.GetChild(0).GetChild(8).position);
                        }
                        else
                        {
                            float y = choosenBodyPart.position.y;
                            Vector2 graniceBox2 = graniceBox + new Vector2(y, y);

                            hit = WskazaneMiejsce(new Vector2(mouse.x, graniceBox2.x));
                            // A missing lower hit counts as 1000.
                            holdPosition.x = hit.distance != 0 ? hit.distance : 1000;
                            hit = WskazaneMiejsce(new Vector2(mouse.x, graniceBox2.y));
                            holdPosition.y = hit.distance;

                            // For example, distances 2 and 3 across a height of 2 give atan(0.5),
                            // about 26.6 degrees, so the rotation is -26.6.
                            float kat = Mathf.Rad2Deg * Mathf.Atan((holdPosition.y - holdPosition.x) / (graniceBox2.y - graniceBox2.x));

                            choosenBodyPart.rotation = Quaternion.Euler(0, 0, -kat);
                        }
                        // The copy takes the negated angle.
                        choosenBodyPart2.rotation = Quaternion.Euler(0, 0, -choosenBodyPart.eulerAngles.z);
                    }
                    else if (editor.improvementInfo.rotationType == RotationType.Leg)
                    {
                        Vector2 limit = editor.bodyBounds;
                        float i = holdPosition.y - limit.x;
                        // The angle runs linearly from 50 degrees at the lower bound to -60 at the
                        // upper bound. Halfway gives -5.
                        float kat = Mathf.Lerp(-60, 50, 1 - (i / (limit.y - limit.x)));
                        choosenBodyPart.rotation = Quaternion.Euler(0, 0, kat);
                        choosenBodyPart2.rotation = Quaternion.Euler(0, 0, -kat);
                    }
                }
                else
                {
                    // Both parts are hidden once, when the cursor crosses to the left half.
                    if (result != Result.Destroy)
                    {
                        choosenGameObject.SetActive(false);
                        choosenGameObject2.SetActive(false);
                    }
                    result = Result.Destroy;
                }
            }
        }
        protected RaycastHit WskazaneMiejsceGora(Vector3 punkt)
        {
            // The ray starts at z -10 and points forward. Cursors within 0.1 of the centre snap
            // onto it, so a centred eye stays on the axis.
            punkt.z = -10;
            if (Mathf.Abs(punkt.x - posX) < 0.1f)
            {
                punkt.x = posX;
            }

            Physics.Raycast(punkt, Vector3.forward, out RaycastHit hit, 100);
            return hit;
        }

        private enum Result
        {
            Create,
            Destroy
        }
    }
}
