/*
 * Plays the Game scene through host commands and checks its rules: mission set-up from the saved
 * mission number, walking and eating, winning and losing, enemy spawning and hunting, mushroom
 * growth and the HUD. Each test builds a creature with PlayNewCreature, then moves objects with
 * Put, adds enemies with Spawn and runs frames; P, Shown and Text look objects up by path on every
 * call, so they follow a restarted scene. Progress and CreatureController statics are read
 * directly to check saved and counted values.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class GameTests : EngineTest
    {
        static Player P => Find("Player").GetComponent<Player>();
        /// <summary>
        /// A path that no longer exists counts as not shown, as does an object under an inactive
        /// parent.
        /// </summary>
        static bool Shown(string path) => Find(path) != null && Find(path).activeInHierarchy;
        static string Text(string path) => Find(path).GetComponent<Text>().text;
        static Vector3 Mouth(Creature c) => c.body.GetChild(0).position;
        static Enemy[] Enemies => Object.FindObjectsOfType<Enemy>();

        static void Put(Component c, Vector3 p)
        {
            c.transform.position = p;
            // Moves the Rigidbody2D too, when there is one, so transform and body agree before the
            // next frame.
            if (c.GetComponent<Rigidbody2D>()) c.GetComponent<Rigidbody2D>().position = p;
        }

        // Made and counted as CreatureController.CreateEnemy does.
        static Enemy Spawn(GameObject prefab)
        {
            var enemy = Object.Instantiate(prefab).GetComponent<Enemy>();
            var cc = P.creatureController;
            // Placed 20 units above the player, then one frame runs before the test moves it.
            enemy.Begin(P.GetPosition() + new Vector3(0, 20));
            cc.GetCreatureList(enemy).Add(enemy);
            cc.amountOfEnemies++;
            Do("frames 1");
            return enemy;
        }

        [Fact]
        public void LevelStartBuildsTheMissionsLandAndEnemies()
        {
            PlayNewCreature(false);
            Assert.Equal("关卡 1", Text("Canvas/StageInfo/Text"));
            Assert.StartsWith("Swamp", Find("Map/Food").transform.GetChild(0).name);
            Assert.True(Map.IsEmpty(P.GetPosition(), GridType.Terrain));

            Progress.mission = 50;
            Progress.SaveMission();
            Do("call Controller Restart", "frames 2");
            var cc = P.creatureController;
            // The stage text shows the mission number plus one: saved mission 50 reads as 51,
            // mission 0 as 1.
            Assert.Equal("关卡 51", Text("Canvas/StageInfo/Text"));
            Assert.StartsWith("Jungle", Find("Map/Food").transform.GetChild(0).name);
            Assert.Equal((0.0625f, 5, 0.25f), (Info.enemyBoost, Info.enemyAbilityLevel, CreatureController.probabilityOfWeakPlantEater));
            Assert.Equal("Meat25 Meat26 Meat27 Meat28", string.Join(" ", cc.meatEnemies.Select(e => e.name)));
            // Start sizes run -1 to 2 for the four meat prefabs, then -1 and 1 for the two plant
            // prefabs.
            Assert.Equal(new[] { -1, 0, 1, 2, -1, 1 }, cc.meatEnemies.Concat(cc.plantEnemies).Select(e => e.GetComponent<Creature>().startSize));
            AssertNoErrors();
        }

        [Fact]
        public void PlayerWalksFacingAheadAndEatsPlantsOnly()
        {
            PlayNewCreature(true);
            var player = P;
            // Five free cells to the right: nothing blocks it.
            var start = Enumerable.Range(0, Map.width * Map.height).Select(i => Map.GetPosition(i % Map.width, i / Map.width))
                .First(p => Enumerable.Range(0, 6).All(d => Map.IsEmpty(p + new Vector3(2 * d, 0), GridType.Terrain)));
            Put(player, start);
            Do("hold 1400 540 20");
            Assert.InRange(player.GetPosition().x - start.x, 2, 5);
            Assert.Equal(1, player.GetNormalizedDirection().x, 3);

            var fruit = Object.FindObjectOfType<Fruit>();
            // Read before eating, as the fruit is destroyed when eaten.
            float units = fruit.food.health;
            var meat = Spawn(player.creatureController.meatEnemies[0]);
            Put(fruit, Mouth(player));
            Put(meat, Mouth(player));
            Do("frames 1");
            // The plant eater eats only the fruit: the meat enemy survives and the player's health
            // stays full.
            Assert.True(!fruit && meat && player.health == player.maxHealth);
            Assert.Equal((units * Engine.dnaPerUnit, units * Engine.sizePerUnit), (Library.controller.DNA, player.GetSize()));
            AssertNoErrors();
        }

        [Fact]
        public void WinningSavesTheMissionAndTheLastOneLeadsToTheMenu()
        {
            PlayNewCreature(false);
            int points = Progress.points;
            // Two calls of 0.6 and 0.4 reach the same win as SetDNA 1; Progress.Load then reads
            // the save back, so mission 1 and one extra point prove both were written.
            Do("call Controller SetDNA 0.6", "call Controller SetDNA 0.4");
            Progress.Load();
            Assert.Equal(("关卡完成", false, 1, points + 1), (Text("Canvas/GameOver/Text"), Shown("Canvas/GameOver/Revive"), Progress.mission, Progress.points));
            Do("call Controller Restart", "frames 2");
            Assert.Equal("关卡 2", Text("Canvas/StageInfo/Text"));

            Progress.mission = 79;
            Progress.SaveMission();
            Do("call Controller Restart", "frames 2", "call Controller SetDNA 1");
            // At mission 79 a win shows a different text and doesn't advance the mission; the next
            // restart goes to the Menu.
            Assert.Equal(("达到最后一关", 79), (Text("Canvas/GameOver/Text"), Progress.mission));
            Do("call Controller Restart", "frames 2");
            Assert.Equal(SceneName.Menu, Scene.current);
            AssertNoErrors();
        }

        [Fact]
        public void EnemiesSpawnOnTheRingHuntBiteOnceAndLeave()
        {
            PlayNewCreature(false);
            var player = P;
            var cc = player.creatureController;
            // The enemy present at start is 28 to 31 units from the player.
            Assert.InRange(Vector3.Distance(Enemies[0].GetPosition(), player.GetPosition()), 28, 31);

            var small = Spawn(cc.meatEnemies[0]);
            Put(small, Mouth(player));
            Do("frames 1");
            Assert.True(!small && Library.controller.DNA == 2 * 4 * Engine.dnaPerUnit);

            // A bigger meat eater senses the player, chases it and bites once.
            var big = Spawn(cc.meatEnemies[2]);
            // Prefab 2 put 5 units away senses the player within a frame; 30 frames later one bite
            // has taken 40.
            Put(big, player.GetPosition() + new Vector3(5, 0));
            Do("frames 1");
            Assert.NotNull(big.target);
            Do("frames 30");
            Assert.Equal(player.maxHealth - 40, player.health, 3);
            big.SetHealth(-big.maxHealth / 2);
            // Half health shrinks the health bar sprite to 1.6 wide.
            Assert.Equal(1.6f, big.healthBarParent.GetComponentInChildren<SpriteRenderer>().size.x, 3);

            int most = 0;
            // The Max runs after each frame, so most holds the highest count seen over 180 frames:
            // here 11.
            for (int i = 0; i < 180; i++, most = Math.Max(most, cc.amountOfEnemies))
                Do("frames 1");
            Assert.Equal(11, most);
            var gone = CreatureController.plantEaters.Concat(CreatureController.meatEaters).First();
            // Moved 999 units out on each axis, the creature is destroyed within a frame and
            // dropped from its list, leaving the counter equal to the live enemies.
            Put(gone, Vector3.one * 999);
            Do("frames 1");
            Assert.True(!gone && !cc.GetCreatureList(gone).Contains(gone));
            Assert.Equal(Enemies.Length, cc.amountOfEnemies);
            AssertNoErrors();
        }

        [Fact]
        public void MushroomsGrowOnSoilAndPlantEatersFreeTheirSlots()
        {
            PlayNewCreature(false);
            var mushrooms = Find("Mushrooms").GetComponent<MushroomController>();
            Do("frames 30");
            Assert.Equal(2, mushrooms.amountOfMushrooms);
            var fruits = Object.FindObjectsOfType<Fruit>();
            Assert.All(fruits, f => Assert.True(Map.IsEmpty(f.transform.position, GridType.Soil)));

            var plantEater = Spawn(P.creatureController.plantEnemies[0]);
            // The fruit placed in a plant eater's mouth is eaten: one mushroom fewer and the eater
            // grows above size 0.
            Put(fruits[0], Mouth(plantEater));
            Do("frames 1");
            Assert.True(!fruits[0] && mushrooms.amountOfMushrooms == 1 && plantEater.GetSize() > 0);

            // With the counter forced to 50, 30 frames add none.
            mushrooms.amountOfMushrooms = 50;
            Do("frames 30");
            Assert.Equal(50, mushrooms.amountOfMushrooms);
            AssertNoErrors();
        }

        [Fact]
        public void DeathOffersOneReviveOnlineAndTheButtonsClearPause()
        {
            PlayNewCreature(false);
            Do("call Player SetHealth -1000", "frames 1", "key Escape");
            // Escape during game over leaves pause off while time stays stopped at timeScale 0,
            // and Revive is offered.
            Assert.Equal(("游戏结束", true, false, 0f), (Text("Canvas/GameOver/Text"), Shown("Canvas/GameOver/Revive"), Info.pause, Time.timeScale));
            // Stamina is lowered first so the revive is seen to refill it to 100 along with full
            // health.
            Do("call Player SetStamina -50", "call Controller RewardVideo", "frames 1");
            Assert.False(Info.gameOver || Shown("Canvas/GameOver"));
            Assert.Equal((P.maxHealth, 100f), (P.health, P.stamina));
            Do("call Player SetHealth -1000", "frames 1");
            Assert.False(Shown("Canvas/GameOver/Revive"));
            Do("call Controller Restart", "frames 2", "key Escape");
            Assert.True(Info.pause && Shown("Canvas/Menu"));
            // After the Escapes, LoadEditorScene opens the editor with pause off and timeScale
            // back to 1.
            Do("key Escape", "key Escape", "call Controller LoadEditorScene", "frames 2");
            Assert.Equal((SceneName.CreatureEditor, false, 1f), (Scene.current, Info.pause, Time.timeScale));

            Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
            // A separate save folder and an engine reset start the offline run fresh.
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveFolder + "/offline");
            StandInEngine.Reset();
            PlayNewCreature(false);
            Do("call Player SetHealth -1000", "frames 1");
            Assert.True(Shown("Canvas/GameOver") && !Shown("Canvas/GameOver/Revive"));
            Do("call Controller Quit", "frames 2");
            Assert.Equal((SceneName.Menu, false), (Scene.current, Info.gameOver));
            AssertNoErrors();
        }

        [Fact]
        public void HudBarsFollowThePlayer()
        {
            PlayNewCreature(false, "drag 380 700 1522 702"); // Jumping legs
            var ui = Find("Canvas/UI").GetComponent<UI>();
            Put(Spawn(P.creatureController.meatEnemies[2]), P.GetPosition() + new Vector3(5, 0));
            Do("frames 31", "call Player UseAbility 0"); // a bite, then a leap
            // Fill amounts are fractions: 0.6 of health after the bite, 0.7 of stamina after the
            // leap.
            Assert.Equal((0.6f, 0.7f), (ui.healthBar.fillAmount, ui.staminaBar.fillAmount));
            AssertNoErrors();
        }
    }
}
