using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Camouflage : Ability
    {

        private const float duration = 6;

        /// <summary>
        /// Alpha of the renderers while camouflaged
        /// </summary>
        private const float alpha = 0.3f;

        /// <summary>
        /// Multiplier of the creature speed while camouflaged
        /// </summary>
        private readonly float speed;

        private int use;

        public Camouflage(Creature creature, int level) : base(creature, level)
        {
            // Cost is 40 and drops 6 for each of the thresholds 0, 2 and 4 that level passes.
            startCost = 40 - GetAmount(0, 2, 4) * 6;
            requiredSurplus = 0;
            // Speed is 0.4, 0.6 or 0.8 as level passes 1 and 3.
            speed = 0.4f + GetAmount(1, 3) * 0.2f;
        }

        public override void Begin()
        {
            base.Begin();
            creature.untouchable = true;
            creature.speedMultiplier *= speed;
            Hide(creature, alpha);
            creature.StartCoroutine(Finish(++use));
        }

        public override void End()
        {
            base.End();
            creature.untouchable = false;
            creature.speedMultiplier /= speed;
            SetAlpha(creature, 1);
        }

        /// <summary>
        /// Makes the creature see-through and lets the enemies chasing it lose it
        /// </summary>
        public static void Hide(Creature creature, float alpha)
        {
            SetAlpha(creature, alpha);
            creature.WipeAggressorsInformation();
        }

        public static void SetAlpha(Creature creature, float alpha)
        {
            foreach (Renderer renderer in creature.model.GetComponentsInChildren<Renderer>())
            {
                Color color = renderer.material.color;
                color.a = alpha;
                renderer.material.color = color;
            }
        }

        private IEnumerator Finish(int id)
        {
            yield return new WaitForSeconds(duration);
            if (inUse && id == use)
                creature.EndAbility(this);
        }

    }
}
