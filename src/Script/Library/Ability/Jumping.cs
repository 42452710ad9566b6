using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Jumping : MovementAbility
    {

        /// <summary>
        /// Seconds a leap lasts, whatever its length
        /// </summary>
        private const float time = 0.35f;

        private readonly float range;

        /// <summary>
        /// Half-angle in degrees of the cone in front of the creature searched for food; 0 means no
        /// aiming
        /// </summary>
        private readonly float aimAngle;

        private Vector2 velocity;

        private int use;

        public Jumping(Creature creature, int level) : base(creature, level)
        {
            // Cost is 30, or 20 past level 2.
            startCost = 30 - GetAmount(2) * 10;
            requiredSurplus = 0;
            // Range is 6, 9 or 12 as level passes 0 and 3.
            range = 6 + GetAmount(0, 3) * 3;
            // Past level 1 the leap aims at food within 45 degrees of the heading, past level 4 within
            // 90.
            aimAngle = GetAmount(1, 4) * 45;
        }

        public override void Begin()
        {
            base.Begin();
            Vector2 direction = creature.GetNormalizedDirection();
            float distance = range;
            IFood food = aimAngle > 0 ? FindFood(direction) : null;
            if (food != null)
            {
                Vector2 relative = food.GetPosition() - (Vector2)creature.GetPosition();
                // Faces the food, with the rotation convention of Enemy.Begin.
                creature.SetRotation(Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg + 90);
                direction = relative.normalized;
                // Lands on the food rather than past it.
                distance = Mathf.Min(range, relative.magnitude);
            }
            velocity = direction * (distance / time);
            creature.rigidbody.velocity = velocity;
            creature.StartCoroutine(Leap(++use));
        }

        public override bool Cancel()
        {
            return false;
        }

        public override bool IsMovementAvailable()
        {
            // Steering is off in the air.
            return false;
        }

        public override void Movement()
        {
            creature.rigidbody.velocity = velocity;
        }

        /// <summary>
        /// The nearest edible food in the cone in front of the creature, within range
        /// </summary>
        private IFood FindFood(Vector2 direction)
        {
            Vector2 position = creature.GetPosition();
            IFood nearest = null;
            float best = float.MaxValue;
            foreach (Collider2D collider in Physics2D.OverlapCircleAll(position, range, Layer.plant | Layer.meat))
            {
                IFood food = collider.GetComponent<IFood>();
                if (food == null || Info.GetCreatureFromMeat(collider) == creature || !food.IsEatable(creature))
                    continue;
                Vector2 relative = food.GetPosition() - position;
                float distance = relative.magnitude;
                if (distance < best && Vector2.Angle(direction, relative) <= aimAngle)
                {
                    best = distance;
                    nearest = food;
                }
            }
            return nearest;
        }

        private IEnumerator Leap(int id)
        {
            // Velocity is held every frame, in case something else sets it during the leap.
            for (float t = 0; t < time && inUse && id == use; t += Time.deltaTime)
            {
                creature.rigidbody.velocity = velocity;
                yield return null;
            }
            if (inUse && id == use)
            {
                creature.rigidbody.velocity = Vector2.zero;
                creature.EndAbility(this);
            }
        }

    }
}
