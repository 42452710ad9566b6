/*
 * Saves a creature into slot 0 through Progress, resets the engine, clears the in-memory fields
 * and reads the slot back with GetNextCreature.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests : EngineTest
    {
        [Fact]
        public void SavedCreatureIsReadBackByANewEngine()
        {
            Progress.id = 0;
            Progress.abilities = new[] { new Progress.Ability("Sonar", 2) };
            Progress.passiveAbility = new Progress.Ability("Swimming", 0);
            Progress.SaveAbilities();
            Progress.SetFoodType(1);
            // Points are set to 0 first, but 7 is read back, so SavePoints stores the current
            // field.
            Progress.SetPoints(0);
            Progress.points = 7;
            Progress.SavePoints();
            Progress.SaveColors(new Color32[] { new Color32(255, 128, 0, 255), Color.black });

            StandInEngine.Reset();
            Progress.abilities = new Progress.Ability[0];
            // Id -1 makes slot 0 the next save found.
            Progress.id = -1;

            Assert.True(Progress.HasNextSave());
            Progress.GetNextCreature();
            Assert.Equal("Sonar", Progress.abilities[0].name);
            Assert.Equal(2, Progress.abilities[0].level);
            Assert.Equal("Swimming", Progress.passiveAbility.name);
            Assert.Equal(1, Progress.foodType);
            Assert.Equal(7, Progress.points);
            Assert.Equal(new Color32(255, 128, 0, 255), Progress.LoadColors()[0]);
            // Only one save exists, so no further save follows it.
            Assert.False(Progress.HasNextSave());
        }
    }
}
