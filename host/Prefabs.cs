// The prefabs the scenes hand to the scripts: the creature (the layout CreatureLoader, Creature and Enemy read), the body parts of
// the editor's catalogue, mouths, enemies and the small objects that abilities and menus instantiate.
// Every prefab is marked as an asset (outside the scene, copied by Instantiate).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class Prefabs
    {
        /// <summary>Catalogue keys (EditorImprovement) that are body parts, by kind.</summary>
        public static readonly string[] Legs = { "Normal", "Digging", "Jumping", "Running", "Spider", "Swimming" };
        public static readonly string[] Holders = { "Hand", "Tail" };
        public static readonly string[] Eyes = { "Eye", "Fly Eye", "Snake Eye", "Spider Eye", "Small Eye" };

        /// <summary>
        /// A creature as CreatureLoader, Creature and Enemy read it. The front is local down (Creature):
        /// bone 0 at the back (y 2), bone 8 = head at the front (y -2), the mouth collider beyond it.
        ///   Name [T, Rigidbody2D]
        ///     Root (root)
        ///       Body (body, MeshRenderer "Cialo", the first renderer, MainMenu.LoadCreature): Mouth (CircleCollider2D trigger)
        ///       Model (model): Base, then the parts CreatureLoader adds
        ///       Skeleton: Bone0..Bone8 (Bone8 = head, its child 0 = MouthAnchor)
        ///       Meat (layer 10, CircleCollider2D trigger, Carrion)
        /// </summary>
        public static T Creature<T>(string name, Material cialo, float meatHealth = 4) where T : Creature
        {
            var go = Obj(name);
            var creature = go.AddComponent<T>();
            creature.rigidbody = Body2D(go);
            var root = Obj("Root", go);
            var body = Obj("Body", root);
            Renderer(body, cialo);
            Circle(Obj("Mouth", body, new Vector3(0, -2.8f)), 0.6f);
            var model = Obj("Model", root);
            Obj("Base", model);
            var skeleton = Obj("Skeleton", root);
            GameObject bone = null;
            for (int i = 0; i < Engine.bonesInSkieleton; i++)
                bone = Obj("Bone" + i, skeleton, new Vector3(0, 2 - 0.5f * i));
            Obj("MouthAnchor", bone, new Vector3(0, -0.5f));
            var meat = Obj("Meat", root, default, 10);
            Circle(meat, 1.5f);
            var carrion = meat.AddComponent<Carrion>();
            carrion.creature = creature;
            carrion.food = new Food { health = meatHealth };
            creature.model = model.transform;
            creature.head = bone.transform;
            creature.body = body.transform;
            creature.root = root.transform;
            return creature;
        }

        /// <summary>
        /// The prefabs, made once and kept (prefabs outlive scene loads, as assets do); made again after
        /// StandInEngine.Reset, which destroys them. Called from a set-up (whose Awake calls wait), since
        /// a creature's Awake reads the fields wired after AddComponent.
        /// </summary>
        public sealed class Set
        {
            public Material cialo;
            public GameObject[] parts, mouths, mushrooms, meatEnemies, plantEnemies;
            public GameObject bomb, cobweb, spine, sonarController, healthBar;
            public GameObject emptyCreature, creatureCollider, developerAd, plug, banner, enemySound;
        }

        static Set made;

        public static Set Get()
        {
            if (made != null && made.bomb) return made;
            var set = new Set { cialo = Material("Cialo") };
            var parts = new List<GameObject>();
            foreach (var name in Legs) parts.Add(Leg(name));
            foreach (var name in Holders) parts.Add(Holder(name, name == "Hand" ? new Vector3(-1.1f, 0) : new Vector3(0, -0.7f)));
            foreach (var name in Eyes) parts.Add(Part(name, "Eye", 0.4f));
            parts.Add(Part("Claw", "Claw", 0.6f));
            parts.Add(Part("Shooting", "Spike", 0.5f));
            parts.Add(Part("Wing", "Untagged", 0.6f));
            parts.Add(Part("Sonar", "Untagged", 0.3f));
            set.parts = parts.ToArray();
            set.mouths = new[] { Mouth("MeatMouth"), Mouth("PlantMouth") };
            set.mushrooms = new[] { Mushroom("Mushroom", 4, false), Mushroom("PoisonMushroom", 2, true) };

            set.bomb = Obj("Bomb");
            SpriteRenderer(set.bomb);
            Asset(set.bomb);

            var cobweb = Obj("Cobweb", (Transform)null, default, 2);
            cobweb.AddComponent<Spiderweb>();
            Circle(cobweb, 2f);
            Body2D(cobweb, true);
            set.cobweb = Asset(cobweb);

            var spine = Obj("Spine", (Transform)null, default, 2);
            spine.AddComponent<Round>();
            Body2D(spine, false, 0);
            Circle(spine, 0.2f);
            set.spine = Asset(spine);

            var sonar = Obj("SonarController");
            sonar.AddComponent<SonarController>().marker = Asset(Image("Marker", null, 0, 0).gameObject);
            set.sonarController = Asset(sonar);

            var bar = Obj("HealthBar", (Transform)null, new Vector3(0, 3));
            var barSprite = SpriteRenderer(Obj("Bar", bar));
            barSprite.size = new Vector2(3.2f, 0.3f);
            set.healthBar = Asset(bar);

            set.emptyCreature = EmptyCreature(set.cialo);
            set.creatureCollider = CreatureCollider();
            set.developerAd = DeveloperAd();
            set.banner = Banner();
            set.plug = Obj("Plug");
            set.plug.AddComponent<Plug>().banner = set.banner;
            Asset(set.plug);
            set.enemySound = EnemySound();
            Enemies(set.cialo, out set.meatEnemies, out set.plantEnemies);
            return made = set;
        }

        /// <summary>The scene's Models: the prefabs that it hands to the static slots (Info.Body, abilities, health bar, mushrooms).</summary>
        public static Models Models()
        {
            var set = Get();
            var models = Obj("Models").AddComponent<Models>();
            models.parts = set.parts;
            models.mouths = set.mouths;
            models.mushrooms = set.mushrooms;
            models.bomb = set.bomb;
            models.cobweb = set.cobweb;
            models.spine = set.spine;
            models.sonarController = set.sonarController;
            models.healthBar = set.healthBar;
            return models;
        }

        /// <summary>A leg: the root is tagged "Leg" and walks by its Animation (Progress.SetImprovements reads the tag of the part under the editor's wrapper).</summary>
        static GameObject Leg(string name)
        {
            var leg = Obj(name);
            leg.tag = "Leg";
            Animation(leg, ("walk", 1), ("stand", 1));
            SpriteRenderer(Obj("Mesh", leg, new Vector3(-0.5f, 0)), 0.8f);
            return Asset(leg);
        }

        /// <summary>Hand and Tail: a Hand whose parent is the anchor where a claw or spikes hang.</summary>
        static GameObject Holder(string name, Vector3 anchor)
        {
            var holder = Obj(name);
            Animation(holder, ("stand", 1), ("attack", 0.5f), ("rangeAttack", 0.5f));
            SpriteRenderer(Obj("Mesh", holder, anchor * 0.5f), 0.7f);
            var hand = holder.AddComponent<Hand>();
            hand.parent = Obj("Anchor", holder, anchor).transform;
            return Asset(holder);
        }

        static GameObject Part(string name, string tag, float size)
        {
            var part = Obj(name);
            part.tag = tag;
            SpriteRenderer(Obj("Mesh", part), size);
            return Asset(part);
        }

        static GameObject Mouth(string name)
        {
            var mouth = Obj(name);
            Animation(mouth, ("eat", 0.5f));
            SpriteRenderer(Obj("Mesh", mouth), 0.5f);
            return Asset(mouth);
        }

        static GameObject Mushroom(string name, float health, bool poison)
        {
            var mushroom = Obj(name, (Transform)null, default, 8);
            Circle(mushroom, 0.5f);
            mushroom.AddComponent<Fruit>().food = new Food { health = health, poison = poison };
            SpriteRenderer(mushroom, 0.6f);
            return Asset(mushroom);
        }

        /// <summary>The menu's creature: an Enemy that CreatureLoader fills from the save.</summary>
        public static GameObject EmptyCreature(Material cialo)
        {
            var enemy = Creature<Enemy>("Creature", cialo);
            enemy.textAbilities = new string[0];
            enemy.textPassiveAbility = string.Empty;
            enemy.claws = new List<Hand>();
            enemy.spikes = new List<Hand>();
            return Asset(enemy.gameObject);
        }

        /// <summary>The 3D box that MainMenu puts on each loaded creature, so a click can pick it.</summary>
        public static GameObject CreatureCollider()
        {
            var go = Obj("CreatureCollider");
            Box3D(go, new Vector3(3, 5, 3));
            return Asset(go);
        }

        /// <summary>A part of the enemy's model that holds a tagged child at its anchor, as CreatureLoader joins a hand.</summary>
        static Hand EnemyHand(Enemy enemy, string name, Vector3 position, string attack, float anchor, string child, string tag)
        {
            var holder = Obj(name, enemy.model.gameObject, position);
            Animation(holder, ("stand", 1), (attack, 0.5f));
            var hand = holder.AddComponent<Hand>();
            hand.parent = Obj("Anchor", holder, new Vector3(0, anchor)).transform;
            var held = Obj(child, hand.parent.gameObject);
            held.tag = tag;
            hand.child = held.transform;
            return hand;
        }

        /// <summary>
        /// An enemy of the Game scene, with its own mouth, legs and sensor (no CreatureLoader.Fill runs
        /// for enemies). Shooting gets a Hand holding a spike, listed in spikes; Claw two Hands holding claws, listed in claws.
        /// </summary>
        public static GameObject Enemy(string name, bool meatEater, float speed, string[] abilities, string passive, Material cialo)
        {
            var enemy = Creature<Enemy>(name, cialo);
            enemy.meatEater = meatEater;
            enemy.speed = speed;
            enemy.textAbilities = abilities;
            enemy.textPassiveAbility = passive;
            enemy.claws = new List<Hand>();
            enemy.spikes = new List<Hand>();
            enemy.body.GetChild(0).gameObject.layer = meatEater ? 11 : 9;
            var mouth = Obj(meatEater ? "MeatMouth" : "PlantMouth", enemy.head.GetChild(0).gameObject);
            enemy.mouthAnimation = Animation(mouth, ("eat", 0.5f));
            var legs = new List<Animation>();
            foreach (float side in new[] { -1f, 1f })
            {
                var leg = Obj("Normal", enemy.model.gameObject, new Vector3(side, 0.5f));
                leg.tag = "Leg";
                legs.Add(Animation(leg, ("walk", 1)));
                SpriteRenderer(Obj("Mesh", leg), 0.8f);
            }
            enemy.legsAnimation = legs.ToArray();
            if (System.Array.IndexOf(abilities, "Shooting") >= 0)
                enemy.spikes.Add(EnemyHand(enemy, "Tail", new Vector3(0, 2.5f), "rangeAttack", 0.7f, "Shooting", "Spike"));
            if (System.Array.IndexOf(abilities, "Claw") >= 0)
                foreach (float side in new[] { -1f, 1f })
                    enemy.claws.Add(EnemyHand(enemy, "Hand", new Vector3(side, -1.5f), "attack", -0.7f, "Claw", "Claw"));
            var sensor = Obj("Sensor", enemy.gameObject, default, 13);
            Circle(sensor, 6f);
            sensor.AddComponent<Sensor>().enemy = enemy;
            return Asset(enemy.gameObject);
        }

        /// <summary>
        /// Initializer takes meatEnemies.SubArray(mission / 2, 4) and plantEnemies.SubArray(mission / 4, 2)
        /// for missions 0..79, so 43 and 21 prefabs. Some have abilities or a passive.
        /// </summary>
        public static void Enemies(Material cialo, out GameObject[] meat, out GameObject[] plant)
        {
            string[][] actives = { new string[0], new[] { "Cobweb" }, new[] { "Shooting" }, new[] { "Claw" }, new[] { "Cobweb", "Shooting" } };
            meat = new GameObject[43];
            for (int i = 0; i < meat.Length; i++)
                meat[i] = Enemy("Meat" + i.ToString("00"), true, 4 + i % 4 * 0.5f, actives[i % actives.Length], i % 6 == 5 ? "Spider" : string.Empty, cialo);
            string[] passives = { string.Empty, "Antidote", "Swimming" };
            plant = new GameObject[21];
            for (int i = 0; i < plant.Length; i++)
                plant[i] = Enemy("Plant" + i.ToString("00"), false, 3 + i % 3 * 0.5f, i % 7 == 6 ? new[] { "Cobweb" } : new string[0], passives[i % 3], cialo);
        }

        /// <summary>What Plug shows offline instead of an interstitial.</summary>
        public static GameObject Banner()
        {
            var banner = Obj("Banner");
            Text("Text", banner, 0, 0, "Ad");
            return Asset(banner);
        }

        public static GameObject DeveloperAd()
        {
            var ad = Obj("DeveloperAd");
            var developerAd = ad.AddComponent<DeveloperAd>();
            developerAd.image = ad.AddComponent<Image>();
            developerAd.icons = new[] { Sprite("Cells"), Sprite("Dev.App"), Sprite("Studio.Puzzle") };
            return Asset(ad);
        }

        public static GameObject EnemySound()
        {
            var sound = Obj("EnemySound");
            sound.AddComponent<AudioSource>().clip = Audio("Roar", 0.384f);
            return Asset(sound);
        }
    }
}
