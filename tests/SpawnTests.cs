using LorvoRa.Start;
using UnityEngine;
using Xunit;

namespace LorvoRa.Tests
{
    public class SpawnTests
    {
        [Fact]
        public void SpawnedSkeletonGetsAStoredSetThatARecreationReuses()
        {
            GameHost host = World.Host;
            Character skeleton = host.Spawn("Skeleton", new Vector3(5000f, 0f, 0f), 1, Heightmap.Biome.Swamp);
            var randomizer = skeleton.GetComponent<HumanoidRandomizer>();
            Assert.False(string.IsNullOrEmpty(randomizer.m_itemSetName));
            Assert.Equal(randomizer.m_itemSetName, host.Recreate(skeleton).GetComponent<HumanoidRandomizer>().m_itemSetName);
        }
    }
}
