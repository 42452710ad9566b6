using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Wing : Ability
    {

        private const float duration = 4;

        /// <summary>
        /// Alpha of the renderers while flying invisible
        /// </summary>
        private const float alpha = 0.5f;

        private readonly bool invisible;

        /// <summary>
        /// Multiplier of the creature speed while flying
        /// </summary>
        private readonly float speed;

        private int use;

        public Wing(Creature creature, int level) : base(creature, level)
        {
            // Cost is 40 and drops 6 for each of the thresholds 0, 1 and 3 that level passes.
            startCost = 40 - GetAmount(0, 1, 3) * 6;
            requiredSurplus = 0;
            invisible = GetAmount(2) > 0;
            speed = 1 + GetAmount(4) * 0.5f;
        }

        public override void Begin()
        {
            base.Begin();
            // Nothing can bite a flying creature, and nothing starts to chase it.
            creature.untouchable = true;
            creature.speedMultiplier *= speed;
            // Invisible, it is also lost by the enemies already chasing it.
            if (invisible)
                Camouflage.Hide(creature, alpha);
            creature.StartCoroutine(Land(++use));
        }

        public override void End()
        {
            base.End();
            creature.untouchable = false;
            creature.speedMultiplier /= speed;
            if (invisible)
                Camouflage.SetAlpha(creature, 1);
        }

        private IEnumerator Land(int id)
        {
            yield return new WaitForSeconds(duration);
            if (inUse && id == use)
                creature.EndAbility(this);
        }

    }
}
