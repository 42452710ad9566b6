/*
 * Fires one spine from every spike hand in CreatureLoader.spikes, so the object must be built
 * after CreatureLoader has filled that list. Begin launches every spine with the same data, along
 * the creature's facing and with the model's rotation, plays the hands' attack and queues stand,
 * then ends at once. As an enemy it fires every 8 seconds at reduced speed.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{

    public class Shooting : Ability
    {

        private readonly Data data;

        private readonly Animation[] hands;

        private readonly Transform[] claws;

        /// <summary>
        /// Prefab of the spine
        /// </summary>
        public static GameObject spine;

        public Shooting(Creature creature, int level) : base(creature, level)
        {
            startCost = 30;
            requiredSurplus = 0;
            int length = CreatureLoader.spikes.Count;
            // odd is 1 for an odd spike count, adding damage per spike, e.g. 3 spikes gives a
            // factor of 4/3.
            float odd = length % 2;
            // With no spikes data stays null: there is nothing to shoot.
            if (length == 0)
                return;
            // With an even count, level 0 deals 35 per spine, levels 2–4 deal 40, and level 5
            // deals 45.
            float damage = (35 + GetAmount(1, 4) * 5) * (1 + odd / length);
            if (creature.IsEnemy())
                damage *= (creature.GetSize() + 2) * 0.25f;
            data = new Data
            {
                damage = damage,
                poison = GetAmount(3) > 0,
                speed = 28 + GetAmount(0, 2) * 14
            };
            hands = new Animation[length];
            claws = new Transform[length];
            for (int i = 0; i < length; i++)
            {
                Hand hand = CreatureLoader.spikes[i];
                hands[i] = hand.GetComponent<Animation>();
                // Spines start at the spike part that ApplyHand attached to this hand.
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
            Vector3 vector = creature.GetNormalizedDirection() * data.speed;
            Quaternion rotation = creature.model.rotation;
            foreach (Transform transform in claws)
                Object.Instantiate(spine, transform.position, rotation).GetComponent<Round>()
                    .Begin(creature, data, vector);
            hands.Play("rangeAttack");
            hands.PlayQueued("stand");
            End();
        }

        public override bool Check()
        {
            // data is null without spikes, so Check fails before any stamina is taken.
            return data != null && base.Check();
        }

        public override void End()
        {
            base.End();
        }

        public override IEnumerator UseAsEnemy()
        {
            // Changes the shared data in place. 28 becomes 21 and 56 becomes 29.
            data.speed = (int)(Mathf.Sqrt(data.speed) * 4);
            while (true)
            {
                yield return new WaitForSeconds(8);
                creature.ActiveAbility(this);
            }
        }

        public class Data
        {
            public float damage;
            public bool poison;
            public int speed;
        }

    }
}
