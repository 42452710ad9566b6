using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Claw : Ability
    {

        private readonly float damage;

        /// <summary>
        /// Seconds a hit creature is held still; 0 below level 3
        /// </summary>
        private readonly float stun;

        private readonly Animation[] hands;

        private readonly Transform[] claws;

        public Claw(Creature creature, int level) : base(creature, level)
        {
            // Cost is 25, or 18 past level 3.
            startCost = 25 - GetAmount(3) * 7;
            requiredSurplus = 0;
            // Damage is 20 and adds 8 for each of the thresholds 0, 1 and 4 that level passes.
            damage = 20 + GetAmount(0, 1, 4) * 8;
            if (creature.IsEnemy())
                damage *= (creature.GetSize() + 2) * 0.25f;
            stun = GetAmount(2) * 0.75f;
            int length = CreatureLoader.claws.Count;
            hands = new Animation[length];
            claws = new Transform[length];
            for (int i = 0; i < length; i++)
            {
                Hand hand = CreatureLoader.claws[i];
                hands[i] = hand.GetComponent<Animation>();
                claws[i] = hand.child;
            }
        }

        public override void AssignEnemyAbility(Enemy enemy)
        {
            enemy.StartCoroutine(UseAsEnemy());
        }

        public override void Begin()
        {
            base.Begin();
            foreach (Creature other in FindTargets())
            {
                other.SetHealth(-damage);
                if (stun > 0)
                    other.Stun(stun);
            }
            hands.Play("attack");
            hands.PlayQueued("stand");
            End();
        }

        public override IEnumerator UseAsEnemy()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                Player player = global::Library.player;
                if (!player || player.untouchable)
                    continue;
                // Attacks when the player is a little beyond reach, as the enemy closes in, then rests.
                if (Vector2.Distance(player.GetPosition(), creature.GetPosition()) < GetReach() * 1.5f
                    && creature.ActiveAbility(this))
                    yield return new WaitForSeconds(2);
            }
        }

        private float GetReach()
        {
            return 2 * creature.root.localScale.x;
        }

        /// <summary>
        /// Touchable creatures, other than this one, within reach of a claw (or the head without
        /// claws) and in front of the body
        /// </summary>
        private List<Creature> FindTargets()
        {
            List<Creature> targets = new List<Creature>();
            Vector2 position = creature.GetPosition();
            Vector2 direction = creature.GetNormalizedDirection();
            float reach = GetReach();
            Transform[] points = claws.Length > 0 ? claws : new[] {creature.head};
            foreach (Transform point in points)
            {
                foreach (Collider2D collider in Physics2D.OverlapCircleAll(point.position, reach, Layer.meat))
                {
                    Creature other = Info.GetCreatureFromMeat(collider);
                    if (!other || other == creature || other.untouchable || targets.Contains(other))
                        continue;
                    if (Vector2.Dot((Vector2)other.GetPosition() - position, direction) > 0)
                        targets.Add(other);
                }
            }
            return targets;
        }

    }
}
