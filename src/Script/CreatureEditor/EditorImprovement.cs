/*
 * Builds a new table, keyed by part name, describing the parts offered by the creature editor.
 * Each entry can hold per-level upgrade costs and descriptions, a purchase cost, a sprite name, a
 * collider offset and size, and the names of parts it may attach to. It also carries flags for
 * passive parts, parts flagged eye, one-time purchases, rotation type and single-axis placement.
 * After all entries are added, Update copies each key into the entry's name and marks entries that
 * set a size. IsAbility and IsUnlocked then answer questions about an entry, the latter against
 * the player's Progress. Each call builds fresh Info objects, so edits to one result do not reach
 * another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.CreatureEditor
{
    public static class EditorImprovement
    {
        public static Dictionary<string, Info> Get()
        {
            Dictionary<string, Info> dictionary = new Dictionary<string, Info>();

            // levelCost and descrition are paired by index, giving five upgrade levels for most
            // abilities. cost is a separate one-off price.
            dictionary.Add("Digging", new Info()
            {
                levelCost = new[] {2, 3, 4, 3, 3},
                descrition = new[] {"开始耐力消耗", "挖掘速度更快", "缩短穴居时间", "耐力消耗", "挖掘速度更快"},
                spriteName = "OdnozeKopanie",
                offset = new Vector2(-0.42f, -0.058f),
                size = new Vector2(1.04f, 0.72f),
                oneTimePurchase = true,
                cost = 3
            });

            dictionary.Add("Jumping", new Info()
            {
                levelCost = new[] {2, 4, 3, 2, 4},
                descrition = new[] {"跳跃范围", "针对可食用的东西", "耐力消耗", "跳跃范围", "更好地针对可食用的东西"},
                spriteName = "OdnozeSkok",
                offset = new Vector2(-0.675f, 0.002f),
                size = new Vector2(1.63f, 0.33f),
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 3
            });

            // Normal sets no descrition, so IsAbility is false; it also has no size, so
            // diffrentCollider stays false.
            dictionary.Add("Normal", new Info() {rotationType = RotationType.Leg});

            dictionary.Add("Running", new Info()
            {
                levelCost = new[] {3, 3, 3, 3, 3},
                descrition = new[] {"速度", "耐力消耗", "转弯能力更强", "耐力消耗", "速度"},
                spriteName = "OdnozeBieganie",
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 4
            });

            // The empty descrition array is still non-null, so IsAbility returns true for Spider
            // even though it lists no level descriptions.
            dictionary.Add("Spider", new Info()
            {
                levelCost = new[] {0},
                descrition = new string[0],
                passive = true,
                spriteName = "OdnozeSiec",
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 5
            });

            // Passive entries are checked in IsUnlocked against the single Progress.passiveAbility
            // instead of the ability list.
            dictionary.Add("Swimming", new Info()
            {
                levelCost = new[] {3},
                descrition = new [] {"速度"},
                passive = true,
                spriteName = "OdnozePlywanie",
                offset = new Vector2(-0.667f, 0.007f),
                size = new Vector2(1.48f, 0.328f),
                oneTimePurchase = true,
                rotationType = RotationType.Leg,
                cost = 5
            });

            // This parent list is used by Shooting, while Claw lists only Hand.
            string[] parentsOfEyeOrOtherAbilities = new[] {"Hand", "Tail"};

            // Hand and Tail carry only collider data; they have no descrition, so they are not
            // abilities.
            dictionary.Add("Hand", new Info()
            {
                offset = new Vector2(-0.54f, -0.224f),
                size = new Vector2(1.193f, 0.69f)
            });

            dictionary.Add("Tail", new Info()
            {
                offset = new Vector2(0, -0.313f),
                size = new Vector2(0.273f, 0.662f)
            });

            dictionary.Add("Claw", new Info()
            {
                levelCost = new[] {2, 2, 5, 3, 2},
                descrition = new[] {"伤害", "伤害", "旋转块", "耐力消耗", "伤害"},
                parents = new[] {"Hand"},
                spriteName = "Szczypce",
                offset = new Vector2(-0.065f, 0.345f),
                size = new Vector2(0.54f, 0.94f),
                eye = true,
                cost = 4
            });

            dictionary.Add("Shooting", new Info
            {
                levelCost = new[] {2, 2, 2, 6, 2},
                descrition = new[] {"速度", "伤害", "速度", "中毒效果", "伤害"},
                parents = parentsOfEyeOrOtherAbilities,
                spriteName = "Kolce",
                offset = new Vector2(0, 0.334f),
                size = new Vector2(0.428f, 1.18f),
                eye = true,
                cost = 5
            });

            // Eye entries turn off oneAxis, which defaults to true. A zero offset is fine, because
            // diffrentCollider depends only on size.
            dictionary.Add("Eye", new Info()
            {
                eye = true,
                oneAxis = false,
                offset = new Vector2(0, 0),
                size = new Vector2(0.364f, 0.364f)
            });

            // No size is set, so after Update diffrentCollider is false for this entry.
            dictionary.Add("Fly Eye", new Info()
            {
                eye = true,
                oneAxis = false
            });

            dictionary.Add("Snake Eye", new Info()
            {
                eye = true,
                oneAxis = false,
                offset = new Vector2(0.02f, 0.08f),
                size = new Vector2(0.367f, 0.4f)
            });

            dictionary.Add("Spider Eye", new Info()
            {
                eye = true,
                oneAxis = false
            });

            dictionary.Add("Small Eye", new Info()
            {
                eye = true,
                oneAxis = false,
                offset = new Vector2(0, 0),
                size = new Vector2(0.364f, 0.364f)
            });

            dictionary.Add("Cobweb", new Info()
            {
                levelCost  = new[] {3, 4, 3, 2, 3},
                descrition = new[] {"耐力消耗", "大小", "持续", "一生", "耐力消耗"},
                spriteName = "Tkaczka",
                oneTimePurchase = true,
                cost = 5
            });

            dictionary.Add("Wing", new Info()
            {
                levelCost = new[] {3, 3, 3, 3, 2},
                descrition = new[] {"耐力消耗", "耐力消耗", "隐身", "耐力消耗", "速度"},
                spriteName = "Skrzydlo",
                offset = new Vector2(-0.117f, -0.206f),
                size = new Vector2(0.496f, 0.623f),
                eye = true,
                oneTimePurchase = true,
                cost = 7
            });

            dictionary.Add("Sonar", new Info()
            {
                levelCost = new[] {2, 2, 2, 5, 2},
                descrition = new[] {"持续", "耐力消耗", "持续", "食物检测", "持续"},
                spriteName = "Czulki",
                offset = new Vector2(-0.059f, 0.048f),
                size = new Vector2(0.318f, 0.286f),
                eye = true,
                oneTimePurchase = true,
                cost = 4
            });

            dictionary.Add("Antidote", new Info()
            {
                levelCost = new [] {5},
                descrition = new[] {"完全抵抗中毒"},
                passive = true,
                spriteName = "Odtrutka",
                oneTimePurchase = true,
                cost = 4
            });

            dictionary.Add("Camouflage", new Info()
            {
                levelCost = new[] {3, 2, 3, 2, 3},
                descrition = new[] {"耐力消耗", "速度", "耐力消耗", "速度", "耐力消耗"},
                spriteName = "Kamuflaz",
                oneTimePurchase = true,
                cost = 3
            });

            dictionary.Add("AirBomb", new Info()
            {
                levelCost = new[] {2, 4, 4, 2, 4},
                descrition = new[] {"耐力消耗", "斯图恩击中了生物", "范围", "耐力消耗", "眩晕的时间更长"},
                spriteName = "Grzybek",
                oneTimePurchase = true,
                cost = 4
            });

            // Only the Info objects are changed, not the dictionary itself, so enumerating Keys
            // while doing so is valid.
            foreach (string key in dictionary.Keys)
            {
                dictionary[key].Update(key);
            }

            return dictionary;
        }

        public class Info
        {
            /// <summary>
            /// One cost per upgrade level, matched by index with descrition.
            /// </summary>
            public int[] levelCost;
            public string[] descrition;
            public string[] parents;
            public bool passive;
            public string spriteName;
            /// <summary>
            /// Derived in Update from size; it is not set in the initializers.
            /// </summary>
            public bool diffrentCollider;
            /// <summary>
            /// Collider offset and size; an all-zero size means the entry keeps no collider of its
            /// own.
            /// </summary>
            public Vector2 offset;
            public Vector2 size;
            public string name;
            public int cost;
            public bool eye;
            public bool oneTimePurchase;
            public RotationType rotationType;
            /// <summary>
            /// Defaults to true; only the eye entries set it to false.
            /// </summary>
            public bool oneAxis = true;

            public void Update(string name)
            {
                // Example: Hand has size (1.193, 0.69), so true; Fly Eye leaves size zero, so
                // false.
                diffrentCollider = size != Vector2.zero;
                this.name = name;
            }

            public bool IsAbility()
            {
                // Any non-null descrition counts, even an empty one.
                return descrition != null;
            }

            public bool IsUnlocked()
            {
                // A passive part is unlocked only if it is the current passive ability. An active
                // part is unlocked if its name matches any entry in Progress.abilities.
                if (passive) return Progress.passiveAbility.name == name;

                foreach (var a in Progress.abilities)
                    if (a.name == name)
                        return true;

                return false;
            }
        }
    }
}
