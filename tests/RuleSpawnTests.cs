/*
 * Checks how the randomizer picks an item set for a spawned base creature: the pick follows the
 * configured weights, never takes a zero weight and keeps to the sets the spawn biome allows. The
 * pick is stored on the creature's ZDO under the two keys below. It is reused when the creature is
 * recreated, unless the stored name matches none of its sets. A disabled creature, or one with no
 * eligible set, gets its own gear back and its stored pick cleared. Unity's random generator is
 * seeded before the rolls.
 */
using System.Linq;
using LorvoRa.Start;
using Xunit;

namespace LorvoRa.Tests
{
    /// <summary>The randomizer's pick on a spawned base creature, its stored reuse and both restore paths.</summary>
    public class RuleSpawnTests
    {
        private const string ActiveKey = "humanoidRandomizerActive";
        private const string SetKey = "humanoidRandomizerSetName";

        [Fact]
        public void PickFollowsTheWeightsAndNeverTakesAZeroWeight()
        {
            var settings = new RuleSettings();
            try
            {
                settings.OnlyWeights(("Warden", 1), ("Guardian", 3));
                UnityEngine.Random.InitState(1234);
                string[] picks = Enumerable.Range(0, 60)
                    .Select(_ => RuleWorld.Randomizer(RuleWorld.Spawn("Skeleton")).m_itemSetName).ToArray();

                // Every pick must be one of the two weighted sets, which shows that the
                // zero-weighted rest are never taken.
                Assert.All(picks, pick => Assert.Contains(pick, new[] { "Warden", "Guardian" }));
                // Weight 1 of 4: about 15 of 60; an even split or an off-by-one roll gives about 30.
                Assert.InRange(picks.Count(p => p == "Warden"), 6, 24);
            }
            finally
            {
                settings.Restore();
            }
        }

        /// <summary>
        /// The rows show the biome limit only on the plain Skeleton: Skeleton_Meadows spawned in
        /// Meadows still gets all three sets.
        /// </summary>
        [Theory]
        [InlineData("Skeleton", Heightmap.Biome.Meadows, "Guardian")]
        [InlineData("Skeleton", Heightmap.Biome.BlackForest, "Guardian,Vanguard")]
        [InlineData("Skeleton", Heightmap.Biome.Swamp, "Guardian,Protector,Vanguard")]
        [InlineData("Skeleton_Meadows", Heightmap.Biome.Meadows, "Guardian,Protector,Vanguard")]
        public void PickKeepsToTheSetsThatTheSpawnBiomeAllows(string creature, Heightmap.Biome biome, string expected)
        {
            var settings = new RuleSettings();
            try
            {
                // Biome ids: Guardian 1 (anywhere), Vanguard 2 (not Meadows), Protector 3 (not Meadows or BlackForest).
                settings.OnlyWeights(("Guardian", 1), ("Vanguard", 1), ("Protector", 1));
                UnityEngine.Random.InitState(99);
                // The distinct picks are sorted ordinally so they compare with the alphabetical
                // expected list. With 24 rolls over three equal weights, an allowed set is
                // unlikely to be missing.
                string[] picks = Enumerable.Range(0, 24)
                    .Select(_ => RuleWorld.Randomizer(RuleWorld.Spawn(creature, 1, biome)).m_itemSetName)
                    .Distinct().OrderBy(n => n, System.StringComparer.Ordinal).ToArray();

                Assert.Equal(expected.Split(','), picks);
            }
            finally
            {
                settings.Restore();
            }
        }

        [Fact]
        public void SplasherIsPickedByBiomeLimitedSkeletonsOutsideMeadowsAndBlackForest()
        {
            var settings = new RuleSettings();
            try
            {
                settings.OnlyWeights(("Splasher", 1));
                // Skeleton_Poison spawned in the Swamp is outside Meadows and BlackForest, so
                // Splasher, the only weighted set, is allowed.
                Assert.Equal("Splasher", RuleWorld.Randomizer(RuleWorld.Spawn("Skeleton_Poison", 1, Heightmap.Biome.Swamp)).m_itemSetName);
            }
            finally
            {
                settings.Restore();
            }
        }

        [Fact]
        public void StoredPickIsReusedUntilItNamesNoSetOfTheCreature()
        {
            GameHost host = World.Host;
            var settings = new RuleSettings();
            try
            {
                settings.OnlyWeights(("Warden", 1));
                Character skeleton = RuleWorld.Spawn("Skeleton");
                ZDO zdo = skeleton.GetComponent<ZNetView>().m_zdo;
                Assert.Equal("Warden", RuleWorld.Randomizer(skeleton).m_itemSetName);

                // The stored name wins over the weights now in force.
                settings.OnlyWeights(("Guardian", 1));
                // Recreate builds the creature again on the same ZDO, so the stored Warden is read
                // back.
                Assert.Equal("Warden", RuleWorld.Randomizer(host.Recreate(skeleton)).m_itemSetName);

                // A stored name that no set has is replaced by a new roll, and stored.
                zdo.Set(SetKey, "Arbalist");
                // Arbalist names no set of Skeleton, so a new roll under the Guardian-only weights
                // replaces it and is written back.
                Assert.Equal("Guardian", RuleWorld.Randomizer(host.Recreate(skeleton)).m_itemSetName);
                Assert.Equal("Guardian", zdo.GetString(SetKey, ""));
                Assert.True(zdo.GetBool(ActiveKey, false));
            }
            finally
            {
                settings.Restore();
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RestoredCreatureGetsItsOwnGearBackAndItsStoredPickCleared(bool disableCreature)
        {
            GameHost host = World.Host;
            var settings = new RuleSettings();
            try
            {
                Character skeleton = RuleWorld.Spawn("Skeleton");
                ZDO zdo = skeleton.GetComponent<ZNetView>().m_zdo;
                // A fresh spawn is marked active and starts with no default items.
                Assert.True(zdo.GetBool(ActiveKey, false));
                Assert.Empty(skeleton.GetComponent<Humanoid>().m_defaultItems);

                if (disableCreature)
                {
                    settings.Enabled("Skeleton", false);
                }
                else
                {
                    // No eligible set: the stored name resolves to nothing and every weight is 0.
                    zdo.Set(SetKey, "Arbalist");
                    settings.OnlyWeights();
                }

                // Either path restores the stock gear, removes the random sets and clears the
                // pick. The defaults, true and unset, differ from the expected values, so a
                // missing key also fails the checks.
                Character again = host.Recreate(skeleton);
                var humanoid = again.GetComponent<Humanoid>();
                Assert.Equal(RuleWorld.StockGear, RuleWorld.Names(humanoid.m_defaultItems));
                Assert.Empty(humanoid.m_randomSets);
                Assert.Equal("", RuleWorld.Randomizer(again).m_itemSetName);
                Assert.False(zdo.GetBool(ActiveKey, true));
                Assert.Equal("", zdo.GetString(SetKey, "unset"));
            }
            finally
            {
                settings.Restore();
            }
        }
    }
}
