using Xunit;

namespace Game.Tests
{
    public class SceneTests : EngineTest
    {
        [Fact]
        public void EverySceneLoadsFromTheMenuAndRuns()
        {
            PlayNewCreature(false);
            Assert.Equal(SceneName.Game, Scene.current);
            Do("frames 30", "call Controller Quit", "frames 30");
            Assert.Equal(SceneName.Menu, Scene.current);
            Assert.Contains("Scene loaded: 1 BodyShapeEditor", printed);
            Assert.Contains("Scene loaded: 2 CreatureEditor", printed);
            Assert.Contains("Scene loaded: 3 Game", printed);
            Assert.NotNull(Find("Creature(Clone)"));
            AssertNoErrors();
        }
    }
}
