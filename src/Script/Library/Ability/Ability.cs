using System.Collections;

namespace Script.Library.Ability
{
    public class Ability
    {

        public Creature creature;

        /// <summary>
        /// Set by Begin and cleared by End; IsInUse reports it.
        /// </summary>
        protected bool inUse;

        /// <summary>
        /// 1 for MovementAbility
        /// </summary>
        public byte priority;

        /// <summary>
        /// Mana, that creature use for this ability
        /// </summary>
        protected float startCost;

        public int level;

        protected int requiredSurplus = 10;

        public Ability(Creature creature, int level)
        {
            this.creature = creature;
            this.level = level;
        }

        public virtual void AssignEnemyAbility(Enemy enemy)
        { }

        /// <summary>
        /// Make yourself current ability
        /// </summary>
        public virtual void Begin()
        {
            inUse = true;
            // Only priority abilities take the creature's single active slot.
            if (priority > 0)
                creature.ability = this;
        }

        /// <summary>
        /// Turning ability off
        /// </summary>
        public virtual bool Cancel()
        {
            return true;
        }

        /// <summary>
        /// Checking if it is possible to partecipate
        /// </summary>
        public virtual bool Check()
        {
            // A new ability starts only if no ability is active or its priority is lower, and
            // stamina covers cost plus the surplus. Stamina is spent as part of the check.
            return (creature.ability == null || priority < creature.ability.priority) && CheckStamina(startCost, requiredSurplus);
        }

        /// <summary>
        /// Ending ability when the work has been done
        /// </summary>
        public virtual void End()
        {
            inUse = false;
            if (priority > 0)
                creature.ability = null;
        }

        /// <summary>
        /// Used in Creature to check if it is animated, so should not by end yet
        /// </summary>
        public virtual bool IsInUse()
        {
            return inUse;
        }

        public virtual IEnumerator UseAsEnemy()
        {
            yield break;
        }

        protected bool CheckStamina(float cost)
        {
            if (creature.stamina >= cost)
            {
                // Charges only the cost; the surplus is just a threshold.
                creature.SetStamina(-cost);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checking if creature has cost + surplus mana
        /// </summary>
        protected bool CheckStamina(float cost, int surplus)
        {
            if (creature.stamina >= cost + surplus)
            {
                creature.SetStamina(-cost);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the thresholds that level exceeds, e.g. level 3 with (0, 4) gives 1.
        /// </summary>
        protected int GetAmount(params int[] args)
        {
            int sum = 0;
            foreach (int i in args)
                sum += level <= i ? 0 : 1;
            return sum;
        }

    }
}
