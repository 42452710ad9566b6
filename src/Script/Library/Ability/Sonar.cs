/*
 * The constructor puts the sonar controller first under the canvas, hands this ability to it, and
 * keeps the object. Begin shows it and End hides it. Cancel returning false keeps it from being
 * turned off early.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class Sonar : Ability
    {

        private GameObject gameObject;

        /// <summary>
        /// Controller prefab
        /// </summary>
        public static GameObject sonarController;

        public readonly int duration;

        public readonly bool plantEater;

        public Sonar(Creature creature, int level) : base(creature, level)
        {
            // Cost is 45, or 35 from level 2. Duration is 4 + 2 per threshold passed, so level 5
            // gives 10.
            startCost = 45 - GetAmount(1) * 10;
            duration = 4 + GetAmount(0, 2, 4) * 2;
            // Enabled from level 4.
            plantEater = GetAmount(3) > 0;
            Transform transform = Main.CanvasChildNew(Info.canvas, sonarController);
            transform.SetSiblingIndex(0);
            transform.GetComponent<SonarController>().Begin(this);
            gameObject = transform.gameObject;
        }

        public override void Begin()
        {
            base.Begin();
            gameObject.SetActive(true);
        }

        public override bool Cancel()
        {
            return false;
        }

        public override void End()
        {
            base.End();
            gameObject.SetActive(false);
        }
    }
}
