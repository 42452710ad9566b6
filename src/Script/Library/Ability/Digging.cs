using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Digging : MovementAbility
    {

        /// <summary>
        /// Seconds spent underground before the creature comes up
        /// </summary>
        private readonly float duration;

        /// <summary>
        /// Multiplier of the creature speed while underground
        /// </summary>
        private readonly float speed;

        private Renderer[] renderers;

        private bool underground;

        /// <summary>
        /// Counts uses, so a timer of an earlier use can't end a later one
        /// </summary>
        private int use;

        public Digging(Creature creature, int level) : base(creature, level)
        {
            // Starting cost is 30, or 20 past level 0.
            startCost = 30 - GetAmount(0) * 10;
            // Underground the creature moves at 0.5, 0.75 or 1 of its speed as level passes 1 and 4.
            speed = 0.5f + GetAmount(1, 4) * 0.25f;
            // 5 seconds underground, 3.5 past level 2.
            duration = 5 - GetAmount(2) * 1.5f;
            // 10 stamina per second, 6 past level 3.
            SetMovementCost(10 - GetAmount(3) * 4);
        }

        public override void Begin()
        {
            base.Begin();
            GoUnderground();
            creature.StartCoroutine(ComeUp(++use));
        }

        public override bool Cancel()
        {
            // Once underground the creature stays there for the whole duration.
            return false;
        }

        public override void End()
        {
            PrepareToEnd();
            base.End();
        }

        /// <summary>
        /// Brings the creature back to the surface; safe to call more than once
        /// </summary>
        public override void PrepareToEnd()
        {
            if (!underground)
                return;
            underground = false;
            creature.untouchable = false;
            creature.speedMultiplier /= speed;
            SetVisible(true);
        }

        private void GoUnderground()
        {
            underground = true;
            creature.untouchable = true;
            creature.speedMultiplier *= speed;
            // Renderers are looked up on each use, since parts may be added after the constructor.
            renderers = creature.model.GetComponentsInChildren<Renderer>();
            SetVisible(false);
            // Enemies chasing it lose it.
            creature.WipeAggressorsInformation();
        }

        private void SetVisible(bool visible)
        {
            // Only the renderers are hidden; colliders stay, so the creature is still in the world.
            foreach (Renderer renderer in renderers)
                if (renderer)
                    renderer.enabled = visible;
        }

        private IEnumerator ComeUp(int id)
        {
            yield return new WaitForSeconds(duration);
            if (inUse && id == use)
                creature.EndAbility(this);
        }

    }
}
