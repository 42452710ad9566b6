/*
 * Begin spawns a web, gives its Spiderweb the creature and level-derived data, plays the model's
 * Cobweb-tagged animations, and ends at once, so the ability never stays in use. As an enemy, a
 * coroutine on the Enemy fires it every 10 seconds.
 */
using System.Collections;
using UnityEngine;

namespace Script.Library.Ability
{
    public class Cobweb : Ability
    {

        private readonly Data data;

        private readonly Animation[] animations;

        /// <summary>
        /// Cobweb prefab
        /// </summary>
        public static GameObject cobweb;



        public Cobweb(Creature creature, int level) : base(creature, level)
        {
            // Cost is 40, then 32 from level 1, then 24 at level 5. Duration is 6 from level 3,
            // scale is 1.5 from level 2, and lifetime is 40 at level 5.
            startCost = 40 - GetAmount(0, 4) * 8;
            requiredSurplus = 0;
            data = new Data
            {
                duration = 4 + GetAmount(2) * 2,
                scale = Vector3.one * (1 + GetAmount(1) * 0.5f),
                timeOfLife = 30 + GetAmount(3) * 10
            };
            // Gathered once here, so the model must already hold its parts.
            animations = Main.GetAllChildrenWithTag<Animation>(creature.model, "Cobweb");
        }

        public override void AssignEnemyAbility(Enemy enemy)
        {
            enemy.StartCoroutine(UseAsEnemy());
        }

        public override void Begin()
        {
            base.Begin();
            Object.Instantiate(cobweb).GetComponent<Spiderweb>()
                .Begin(creature, data);
            animations.Play();
            End();
        }

        public override void End()
        {
            base.End();
        }

        public override IEnumerator UseAsEnemy()
        {
            while (true)
            {
                // Loops until the enemy's coroutines stop.
                yield return new WaitForSeconds(10);
                creature.ActiveAbility(this);
            }
        }

        public class Data
        {
            public float duration;
            public Vector3 scale;
            public float timeOfLife;
        }

    }
}
