using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Running : MovementAbility
    {

        /// <summary>
        /// Multiplier of the creature speed while running
        /// </summary>
        private readonly float speed;

        /// <summary>
        /// Degrees a second the running creature may turn
        /// </summary>
        private readonly float turnSpeed;

        private bool running;

        private int use;

        public Running(Creature creature, int level) : base(creature, level)
        {
            startCost = 5;
            // Speed is 1.5, 1.75 or 2 times as level passes 0 and 4.
            speed = 1.5f + GetAmount(0, 4) * 0.25f;
            // 18, 13 or 8 stamina per second as level passes 1 and 3.
            SetMovementCost(18 - GetAmount(1, 3) * 5);
            // 270 degrees a second, 720 past level 2.
            turnSpeed = 270 + GetAmount(2) * 450;
        }

        public override void Begin()
        {
            base.Begin();
            running = true;
            creature.speedMultiplier *= speed;
            creature.StartCoroutine(Steer(++use));
        }

        public override bool Cancel()
        {
            // A second press stops running.
            return true;
        }

        public override void End()
        {
            PrepareToEnd();
            base.End();
        }

        public override bool IsControllingLegs()
        {
            // Legs keep their usual walk.
            return false;
        }

        public override void PrepareToEnd()
        {
            if (!running)
                return;
            running = false;
            creature.speedMultiplier /= speed;
        }

        /// <summary>
        /// After each walking step, turns the heading toward the walked direction by at most
        /// turnSpeed a second, so a running creature takes wide turns
        /// </summary>
        private IEnumerator Steer(int id)
        {
            Vector2 heading = creature.GetNormalizedDirection();
            while (running && id == use)
            {
                yield return null;
                Vector2 velocity = creature.rigidbody.velocity;
                float magnitude = velocity.magnitude;
                if (magnitude <= 0)
                    continue;
                float limit = turnSpeed * Time.deltaTime;
                float angle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg
                    + Mathf.Clamp(Vector2.SignedAngle(heading, velocity), -limit, limit);
                heading = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
                creature.rigidbody.velocity = heading * magnitude;
                // The same rotation convention as Creature.Move.
                creature.SetRotation(angle + 90);
            }
        }

    }
}
