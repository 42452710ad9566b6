/*
 * Checks each creature ability end to end through host commands. Play builds a creature in the
 * editor with the given commands, enters the Game scene and clears its enemies; Spawn then puts
 * chosen enemy prefabs at offsets from the player, and each test uses abilities, runs frames and
 * asserts positions, health, stamina and scene objects. Walked measures displacement over a batch
 * of commands, so the movement tests compare speeds as multiples of a plain walk.
 */
using System.Linq;
using Script.Library.Ability;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class AbilityTests : EngineTest
{
    /// <summary>
    /// Use needs the slot appended: Use + 0 becomes "call Player UseAbility 0". Show and Up open
    /// slot 0's upgrade window and buy one upgrade there.
    /// </summary>
    const string Next = "call Editor ChangeCategory true", Use = "call Player UseAbility ", Up = "call Editor UpgradeImprovement",
        Show = "call Editor ShowUpgradeWindow 0";

    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    // A creature made in the editor with 50 points, in a Game scene with no enemies spawned
    static Player Play(bool plantEater, params string[] editor)
    {
        PlayNewCreature(plantEater, editor.Prepend("call Progress.SetPoints 45").ToArray());
        var spawner = Object.FindObjectOfType<CreatureController>();
        // The controller is disabled before the existing enemies are destroyed through it, leaving
        // the enemies a test Spawns as the only ones.
        spawner.enabled = false;
        foreach (var enemy in All<Enemy>()) spawner.DestroyCreature(enemy);
        return Object.FindObjectOfType<Player>();
    }

    // Enemy prefab i beside the player, as the spawner makes one (mission 0: meat i has size i - 1)
    static Enemy Spawn(int i, float x, float y, bool plant = false)
    {
        var enemy = Object.Instantiate((plant ? Host.Prefabs.Get().plantEnemies : Host.Prefabs.Get().meatEnemies)[i]).GetComponent<Enemy>();
        // x and y are offsets from the player: Spawn(1, 0, -7) lands seven units below it.
        enemy.Begin(Library.player.GetPosition() + new Vector3(x, y));
        // Unlike GameTests.Spawn, this leaves amountOfEnemies unchanged and runs no frame.
        Library.creatureController.GetCreatureList(enemy).Add(enemy);
        return enemy;
    }

    // How far the player goes while the commands run
    static float Walked(params string[] commands)
    {
        Vector3 from = Library.player.GetPosition();
        Do(commands);
        // Straight-line distance between start and end, not path length, so a route that turns
        // back measures short.
        return Vector3.Distance(from, Library.player.GetPosition());
    }

    [Fact]
    public void AirBombIsPlacedBehindThenPushesAndStuns()
    {
        var player = Play(false, Next, Next, Next, "drag 800 700 1500 500", Show, Up, Up);
        var enemy = Spawn(1, 2, 3);
        Do("frames 1", Use + 0);
        Vector2 bomb = Find("Bomb(Clone)").transform.position;
        Assert.Equal((Vector2)player.GetPositionOfTheEndOfTheBody(), bomb);
        float distance = Vector2.Distance(enemy.GetPosition(), bomb);
        // A second use sets the bomb off: within two frames the enemy is pushed more than two
        // units farther from it, then stays still for ten frames while the bomb object is gone.
        Do(Use + 0, "frames 2");
        Assert.True(Vector2.Distance(enemy.GetPosition(), bomb) > distance + 2);
        Vector3 held = enemy.GetPosition();
        Do("frames 10");
        Assert.Equal(held, enemy.GetPosition());
        Assert.Null(Find("Bomb(Clone)"));
        Assert.Contains(All<AudioSource>(), source => source.clip.name == "Babel");
        AssertNoErrors();
    }

    [Fact]
    public void CobwebHoldsCreaturesThatAreNotWebWalkers()
    {
        var player = Play(false, Next, Next, Next, "drag 380 700 1500 600");
        Do(Use + 0, "frames 1");
        Assert.Equal(player.GetPositionOfTheEndOfTheBody(), All<Spiderweb>()[0].transform.position);
        // Prefab 5 is a web walker, as the passives test asserts, and prefab 1 is not; both start
        // on the web.
        Enemy spider = Spawn(5, 1, 1.5f), other = Spawn(1, -1, 1.5f); // on the web
        Do("frames 2");
        Vector3 walked = spider.GetPosition(), held = other.GetPosition();
        Do("frames 30");
        Assert.NotEqual(walked, spider.GetPosition());
        Assert.Equal(held, other.GetPosition());
        // With the scaled clock the second web must not exist after 26 frames and must exist after
        // 28.
        Time.timeScale = 10; // the held enemy casts its own web 10 s after it began
        Do("frames 26");
        Assert.Single(All<Spiderweb>());
        Do("frames 2");
        Assert.Equal(2, All<Spiderweb>().Length);
        AssertNoErrors();
    }

    [Fact]
    public void ShootingSpinesHurtAndPoisonTheFirstCreatureAhead()
    {
        var player = Play(true, Next, "drag 240 700 1500 540", "drag 520 700 1548 510", Show, Up, Up, Up, Up);
        Enemy first = Spawn(1, 0, -7), second = Spawn(1, 0, -11);
        Do("frames 1", Use + 0);
        var spines = All<Round>();
        Assert.Equal(2, spines.Length);
        Assert.All(spines, spine => Assert.Equal(player.GetNormalizedDirection() * 56, spine.GetComponent<Rigidbody2D>().velocity));
        Do("frames 8");
        // Both spines strike the nearer enemy, 7 units below: 100 - 2 × 40 = 20, while the one 11
        // units below stays at 100; poison then takes 2 × 5 more in 31 frames, leaving 10.
        Assert.Equal(100 - 2 * 40, first.health);
        Assert.Equal(100, second.health);
        Do("frames 31");
        Assert.Equal(20 - 2 * 5, first.health);
        Spawn(7, 0, 15); // it shoots 8 s after it began, and slower
        float start = Time.time;
        // Steps one frame at a time, for at most 300 frames, until the first Round exists; the
        // elapsed Time.time is then checked against 8 s within 0.05.
        for (int frame = 0; frame < 300 && All<Round>().Length == 0; frame++) Do("frames 1");
        Assert.Equal(8, Time.time - start, 0.05);
        Assert.Equal(21, All<Round>()[0].GetComponent<Rigidbody2D>().velocity.magnitude, 0.01);
        AssertNoErrors();
    }

    [Fact]
    public void SonarShowsTheCreaturesForItsDurationAndCantBeCancelled()
    {
        var player = Play(false, Next, Next, Next, "drag 100 700 1400 450");
        Spawn(1, 8, 8);
        Spawn(0, -8, 8, true);
        // The second use comes while Sonar still runs and must change nothing: one image per
        // spawned creature, stamina spent once.
        Do("frames 1", Use + 0, "frames 1", Use + 0, "frames 1");
        var sonar = Find("Canvas/SonarController(Clone)");
        Assert.Equal(2, sonar.GetComponentsInChildren<Image>().Length);
        Assert.Equal(100 - 45, player.stamina, 0.5); // once
        // After 125 frames the first display has switched itself off; a fresh Sonar(player, 4) is
        // then accepted by ActiveAbility, and a frame later Canvas child [0] holds an image for
        // each of the two creatures and each Fruit.
        Do("frames 125");
        Assert.False(sonar.activeSelf);
        Assert.True(player.ActiveAbility(new Sonar(player, 4)));
        Do("frames 1");
        Assert.Equal(2 + All<Fruit>().Length, Find("Canvas/[0]").GetComponentsInChildren<Image>().Length);
        AssertNoErrors();
    }

    [Fact]
    public void MovementAbilitiesLeapRunAndDigOneAtATime()
    {
        // Jumping, Running and Digging legs: abilities 0, 1 and 2
        var player = Play(false, "drag 380 700 1522 702", "drag 520 700 1522 540", "drag 240 700 1522 460");
        float walk = Walked("hold 960 300 15");
        Assert.InRange(Walked(Use + 0, "frames 12"), 5, 6); // a leap; its range at level 0 is 6
        Assert.InRange(player.stamina, 70, 73);
        // Running lifts the walk to 1.5 times; Use + 2 in the same batch is ignored, so the ratio
        // stays 1.5 rather than the digging ratio.
        Assert.Equal(1.5f * walk, Walked(Use + 1, Use + 2, "hold 960 300 15"), 3); // digging is refused while running
        Assert.Equal(walk, Walked(Use + 1, "hold 960 300 15"), 3); // a second press stops running
        // Digging starts one frame before the measured walk, so the half speed is measured
        // underground.
        Do(Use + 2, "frames 1");
        Assert.Equal(0.5f * walk, Walked(Use + 2, "hold 960 300 15"), 3); // underground; a second press can't end it
        Assert.True(player.untouchable);
        Assert.DoesNotContain(player.model.GetComponentsInChildren<Renderer>(), renderer => renderer.enabled);
        Do("frames 140");
        Assert.Equal(walk, Walked("hold 960 300 15"), 3);
        Assert.False(player.untouchable);
        AssertNoErrors();
    }

    [Fact]
    public void WingFliesOverFoodForFourSecondsThenLands()
    {
        var player = Play(true, Next, Next, Next, "drag 240 700 1500 500");
        var fruit = All<Fruit>()[0];
        Do(Use + 0);
        fruit.transform.position = player.body.GetChild(0).position; // in the mouth
        // The fruit survives 119 frames in the mouth and is gone two frames later, which bounds
        // the landing between those frames.
        Do("frames 119");
        // Assert.True(fruit) relies on Unity's object-to-bool conversion, which is false once the
        // object is destroyed.
        Assert.True(fruit);
        Do("frames 2");
        Assert.False(fruit);
        AssertNoErrors();
    }

    [Fact]
    public void CamouflageSlowsAndHidesFromEnemiesForSixSeconds()
    {
        var player = Play(false, Next, Next, Next, "drag 660 700 1500 500");
        // Prefab 2, seven units to the side, finds the player during the first walk; camouflage
        // must clear that target.
        var hunter = Spawn(2, 7, 0);
        float walk = Walked("hold 960 300 15");
        Assert.NotNull(hunter.target);
        Do(Use + 0);
        var late = Spawn(2, -7, 0);
        Assert.Equal(0.4f * walk, Walked("hold 960 300 15"), 3);
        Assert.True(hunter.target == null && late.target == null && player.health == player.maxHealth); // lost, not found, not bitten
        // After 170 more frames the walk is back to full, and an enemy spawned then finds the
        // player within one frame.
        Do("frames 170");
        Assert.Equal(walk, Walked("hold 960 300 15"), 3);
        var next = Spawn(2, 7, 0);
        Do("frames 1");
        Assert.NotNull(next.target);
        AssertNoErrors();
    }

    [Fact]
    public void AnEnemysClawHurtsThePlayerAfterItsBite()
    {
        var player = Play(false);
        Spawn(3, 0, -6); // Meat03: Claw on two hands; its mouth reaches at once
        Do("frames 1");
        // The bite lands on the first frame for 40; fifteen frames later the claw takes 20 more.
        Assert.Equal(player.maxHealth - 40, player.health);
        Do("frames 15");
        Assert.Equal(player.maxHealth - 40 - 20, player.health);
        AssertNoErrors();
    }

    [Fact]
    public void ASmallerEnemyFleesTheBiggerMeatEater()
    {
        var player = Play(false);
        var prey = Spawn(0, 0, -6); // Meat00: size -1, the player 0
        Do("frames 30");
        Assert.InRange(Vector3.Distance(prey.GetPosition(), player.GetPosition()), 8, 9); // straight away at 3 a second
        AssertNoErrors();
    }

    [Fact]
    public void PassivesSwimmingSpiderAntidote()
    {
        var player = Play(false, "drag 800 700 1522 540");
        // Takes the first water tile that has water again two units to its right, so the player
        // starts in water with more water ahead.
        Vector2 water = Find("Map/Water").GetComponentsInChildren<Collider2D>().Select(tile => (Vector2)tile.transform.position)
            .First(tile => Physics2D.OverlapPoint(tile + Vector2.right * 2, Layer.water));
        // Both the transform and the Rigidbody2D are moved so they agree when the next frame runs.
        player.SetPosition(player.rigidbody.position = water);
        Do("frames 1", "hold 1400 540 10");
        Assert.True(player.GetPosition().x > water.x + 1);
        Assert.True(Spawn(2, 9, 9, true).swimming);
        Assert.True(Spawn(5, 9, 9).webWalker);
        var antidote = Spawn(1, 9, 9, true);
        // One frame after spawning the enemy is poisoned with 2; 61 frames later it has lost 2 ×
        // 2.5 = 5 from full health.
        Do("frames 1");
        antidote.Poison(2);
        Do("frames 61");
        Assert.Equal(antidote.maxHealth - 2 * 2.5f, antidote.health);
        AssertNoErrors();
    }

    [Fact]
    public void ShortStaminaRefusesAnAbilityAndSpendsNothing()
    {
        var player = Play(false, Next, Next, Next, "drag 100 700 1400 450"); // Sonar: 45, with 10 to spare
        // 100 - 46 leaves 54 stamina, and the refused Sonar use takes nothing from it.
        Do("call Player SetStamina -46", Use + 0);
        Assert.Equal(54, player.stamina);
        AssertNoErrors();
    }
}
