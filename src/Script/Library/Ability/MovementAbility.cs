/*
 * Base for abilities with priority 1 that occupy the creature's movementAbility slot. Begin claims
 * the slot, End frees it, and Check refuses while any movement ability holds it. Each Movement
 * call pays movementCost and ends the ability through the creature once stamina runs short.
 */
namespace Script.Library.Ability
{
    public class MovementAbility : Ability
    {

        protected float movementCost;

        public MovementAbility(Creature creature, int level) : base(creature, level)
        {
            priority = 1;
        }

        /// <summary>
        /// Only 1 MovementAbility at a time
        /// </summary>
        public override void Begin()
        {
            base.Begin();
            creature.movementAbility = this;
        }

        public override bool Check()
        {
            return creature.movementAbility == null && base.Check();
        }

        public override void End()
        {
            base.End();
            creature.movementAbility = null;
        }

        /// <summary>
        /// Checking of mana also
        /// </summary>
        public virtual bool IsMovementAvailable()
        {
            return true;
        }

        public virtual void Movement()
        {
            // Deducts the cost only when stamina covers it.
            if (CheckStamina(movementCost))
            {
                return;
            }
            creature.EndAbility(this);
        }

        public virtual void PrepareToEnd()
        { }

        public virtual bool IsControllingLegs()
        {
            return true;
        }

        protected void SetMovementCost(float value)
        {
            // Turns a cost per second into a cost per call at 30 calls a second. For example, 60
            // becomes 2.
            movementCost = value / Engine.fixedFrameRate;
        }

    }
}
