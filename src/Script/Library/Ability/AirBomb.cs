/*
 * The ability works in two presses. The first Begin drops a bomb at the end of the creature's
 * body, and Check charges stamina for it. The second Begin detonates it, pushing away everything
 * on the meat layer within range. Check lets the second press through without stamina while a bomb
 * exists.
 */
using UnityEngine;

namespace Script.Library.Ability
{
    public class AirBomb : Ability
    {

        private Bomb bomb;

        private readonly int range;

        private readonly float stun;


        /// <summary>
        /// Bomb prefab
        /// </summary>
        public static GameObject gameObject;

        public AirBomb(Creature creature, int level) : base(creature, level)
        {
            // GetAmount counts the thresholds below level. Level 0 costs 55, level 1 costs 46, and
            // level 4 or 5 costs 37.
            startCost = 55 - GetAmount(0, 3) * 9;
            requiredSurplus = 0;
            // Range is 8, or 12 from level 3 up. Stun is 0 at level 0–1, 0.6 at level 2–4, and 1.2
            // at level 5.
            range = 8 + GetAmount(2) * 4;
            stun = GetAmount(1, 4) * 0.6f;
        }

        public override void Begin()
        {
            if (bomb == null)
                bomb = new Bomb(gameObject, creature);
            else
            {
                foreach (Collider2D i in Physics2D.OverlapCircleAll(bomb.position, range, Layer.meat))
                {
                    Creature creature = Info.GetCreatureFromMeat(i);
                    Rigidbody2D rigidbody;
                    if (creature)
                    {
                        rigidbody = creature.rigidbody;
                        // Stun skips the bomb's owner, but the owner is still pushed.
                        if (stun > 0 && creature != this.creature)
                            creature.Stun(stun);
                    }
                    else
                        rigidbody = i.GetComponent<Rigidbody2D>();
                    Vector2 position = rigidbody.position;
                    // This is the range left beyond the target. At range 8 and distance 4, the
                    // force is 2500·√4 = 5000. Bodies at or past the edge are left alone.
                    float distance = range - Vector2.Distance(position, bomb.position);
                    if (distance <= 0)
                        continue;
                    rigidbody.AddForce((position - bomb.position).normalized * 2500 * Mathf.Sqrt(distance));
                }
                global::Library.music.PlaySoundEffect(Music.Effect.Babel);
                Object.Destroy(bomb.gameObject);
                bomb = null;
            }
        }

        public override bool Check()
        {
            return bomb != null || base.Check();
        }

        public class Bomb
        {
            public GameObject gameObject;
            public Vector2 position;

            public Bomb(GameObject prefab, Creature creator)
            {
                gameObject = Object.Instantiate(prefab);
                gameObject.transform.position = position = creator.GetPositionOfTheEndOfTheBody();
            }
        }

    }
}
