/*
 * Pins how the damage layer changes hits dealt by creatures. A per-creature flat bonus in its own
 * damage type and a per-variant bonus are added first. The creature's multiplier then scales every
 * damage type, and three quarters of it scales the push. Bow variants get the bonus without the
 * multiplier, while players, unlisted creatures and disabled creatures hit unchanged. The base
 * creature name, with variant, clone and copy suffixes removed, selects the rule, so the last
 * tests also check that name mapping against hand-worked values from a 20-point slash strike.
 */
using LorvoRa.Start;
using UnityEngine;
using Xunit;

namespace LorvoRa.Tests
{
    /// <summary>The damage layer on hits from creatures (Character.RPC_Damage prefix) and its name mapping.</summary>
    public class RuleDamageTests
    {
        [Theory]
        [InlineData("Skeleton_Variant_Warrior", "chop", 5f, 1f)]
        [InlineData("Skeleton_Meadows_Variant_Warrior", "chop", 10f, 0.85f)]
        [InlineData("Skeleton_Mountains_noarcher_Variant_Warrior", "chop", 25f, 2.15f)]
        [InlineData("Skeleton_Poison_Variant_Warrior", "poison", 15f, 1.2f)]
        [InlineData("Draugr_Elite_Variant_Warrior", "spirit", 15f, 2.25f)]
        [InlineData("Draugr_Variant_Warrior", null, 0f, 2.1f)]
        [InlineData("Goblin_Variant_Warrior", null, 0f, 4.1f)]
        public void CreatureBonusIsAddedThenTheCreaturesMultiplierApplied(string variant, string type, float bonus, float multiplier)
        {
            HitData hit = RuleWorld.Strike(RuleWorld.Spawn(variant), 20f);

            // For Skeleton_Meadows: (20 + 10 chop) x 0.85 = 25.5 in total, the slash alone is 20 x
            // 0.85 = 17 and the chop is 10 x 0.85 = 8.5. Rows with a null type have no creature
            // bonus, so only the total and the slash are checked.
            Assert.Equal((20f + bonus) * multiplier, hit.GetTotalDamage(), 3);
            Assert.Equal(20f * multiplier, hit.m_damage.m_slash, 3);
            if (type != null) Assert.Equal(bonus * multiplier, RuleWorld.Damage(hit, type), 3);
        }

        [Theory]
        [InlineData("Assassin", "poison", 5f)]
        [InlineData("Reaver", "poison", 10f)]
        [InlineData("Soulshreder", "spirit", 5f)]
        [InlineData("Reaper", "spirit", 10f)]
        [InlineData("Frozenhammer", "frost", 10f)]
        [InlineData("Savage", "frost", 5f)]
        [InlineData("Scout", "fire", 5f)]
        [InlineData("Sailor", "lightning", 10f)]
        public void VariantBonusIsAddedInItsDamageTypeBeforeTheMultiplier(string set, string type, float bonus)
        {
            HitData hit = RuleWorld.Strike(RuleWorld.Spawn("Draugr_Variant_" + set), 20f);

            // Every row uses the plain Draugr, which has no creature bonus and a 2.1 multiplier;
            // for Reaver that gives 10 x 2.1 = 21 poison and (20 + 10) x 2.1 = 63 in total.
            Assert.Equal(bonus * 2.1f, RuleWorld.Damage(hit, type), 3);
            Assert.Equal((20f + bonus) * 2.1f, hit.GetTotalDamage(), 3);
        }

        [Fact]
        public void MultiplierScalesTheWholeHitAndThePushAtThreeQuarters()
        {
            // Swamps skeleton Reaver: +15 chop, +10 poison, then x1.35; push x1.35 x 0.75.
            HitData hit = RuleWorld.Strike(RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver"), 20f, 10f);

            // 45 x 1.35 = 60.75, and the push is 10 x 1.35 x 0.75 = 10.125.
            Assert.Equal(60.75f, hit.GetTotalDamage(), 3);
            Assert.Equal(15f * 1.35f, hit.m_damage.m_chop, 3);
            Assert.Equal(10f * 1.35f, hit.m_damage.m_poison, 3);
            Assert.Equal(10.125f, hit.m_pushForce, 3);
        }

        [Fact]
        public void BowVariantsGetTheCreatureBonusButNoMultiplier()
        {
            HitData archer = RuleWorld.Strike(RuleWorld.Spawn("Skeleton_Swamps_Variant_Archer"), 20f, 10f);
            // The archer keeps 20 + 15 chop = 35 with its push left at 10. The Soulpiercer is a
            // Draugr bow variant and Draugr has no creature bonus, so its hit stays at 20.
            Assert.Equal(35f, archer.GetTotalDamage(), 3);
            Assert.Equal(10f, archer.m_pushForce, 3);

            HitData soulpiercer = RuleWorld.Strike(RuleWorld.Spawn("Draugr_Variant_Soulpiercer"), 20f, 10f);
            Assert.Equal(20f, soulpiercer.GetTotalDamage(), 3);
            Assert.Equal(10f, soulpiercer.m_pushForce, 3);
        }

        [Fact]
        public void ZeroDamageHitGetsNoBonusButItsPushIsStillScaled()
        {
            HitData hit = RuleWorld.Strike(RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver"), 0f, 10f);

            // A zero hit stays zero, so the bonus is never added on its own, yet the push is still
            // 10 x 1.35 x 0.75.
            Assert.Equal(0f, hit.GetTotalDamage());
            Assert.Equal(10.125f, hit.m_pushForce, 3);
        }

        [Fact]
        public void SpawnedBaseCreatureIsScaledByItsPickedSetOnly()
        {
            var settings = new RuleSettings();
            try
            {
                // With Reaver as the only weighted set, the spawned base creature takes Reaver's
                // scale: (20 + 15 + 10) x 1.35 = 60.75.
                settings.OnlyWeights(("Reaver", 1));
                HitData picked = RuleWorld.Strike(RuleWorld.Spawn("Skeleton_Swamps"), 20f);
                Assert.Equal(60.75f, picked.GetTotalDamage(), 3);

                // Nothing picked (no weight left): the creature bonus alone, unscaled.
                settings.OnlyWeights();
                Character plain = RuleWorld.Spawn("Skeleton_Swamps");
                // The empty item set name confirms that no set was picked before the unscaled hit
                // is checked.
                Assert.Equal("", RuleWorld.Randomizer(plain).m_itemSetName);
                HitData unscaled = RuleWorld.Strike(plain, 20f, 10f);
                Assert.Equal(35f, unscaled.GetTotalDamage(), 3);
                Assert.Equal(10f, unscaled.m_pushForce, 3);
            }
            finally
            {
                settings.Restore();
            }
        }

        [Fact]
        public void PlayersOtherCreaturesAndDisabledCreaturesHitUnchanged()
        {
            _ = World.Host;
            var settings = new RuleSettings();
            // A player whose object bears a variant's name: only being a player keeps it out.
            var player = new GameObject("Skeleton_Swamps_Variant_Reaver").AddComponent<Player>();
            var greydwarf = new GameObject("Greydwarf(Clone)").AddComponent<Humanoid>();
            try
            {
                // Neither the player nor the greydwarf gets a rule, so both hits keep the raw 20.
                Assert.Equal(20f, RuleWorld.Strike(player, 20f).GetTotalDamage());
                Assert.Equal(20f, RuleWorld.Strike(greydwarf, 20f).GetTotalDamage());

                Character reaver = RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver");
                // Disabling reaches a creature that is already spawned: afterwards neither the
                // bonus nor the push scale is applied.
                settings.Enabled("Skeleton_Swamps", false);
                HitData hit = RuleWorld.Strike(reaver, 20f, 10f);
                Assert.Equal(20f, hit.GetTotalDamage());
                Assert.Equal(10f, hit.m_pushForce);
            }
            finally
            {
                settings.Restore();
                Object.DestroyImmediate(player.gameObject);
                Object.DestroyImmediate(greydwarf.gameObject);
            }
        }

        [Fact]
        public void BaseCreatureNameDropsTheVariantCloneAndCopySuffixes()
        {
            _ = World.Host;
            GameObject root = RuleWorld.InactiveRoot("RuleNames");
            try
            {
                // Each name is tested on its own GameObject under root, so destroying root in
                // finally removes them all at once.
                string Base(string name)
                {
                    var go = new GameObject(name);
                    go.transform.SetParent(root.transform, false);
                    return Launch.GetBaseCreatureName(go);
                }

                Assert.Equal("Skeleton", Base("Skeleton_Variant_Bonebreaker(Clone)"));
                // The lowercase variant marker is dropped too, while the biome and noarcher parts
                // stay in the base name.
                Assert.Equal("Skeleton_Meadows_noarcher", Base("Skeleton_Meadows_noarcher_variant_Thug"));
                Assert.Equal("Draugr", Base("Draugr (1)"));
                Assert.Equal("Goblin", Base("Goblin(Clone) (1)"));
                Assert.Equal("Draugr_Elite", Base("Draugr_Elite_Variant_Warrior(Clone) (2)"));
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void SuffixedNamesReachTheBaseCreatureInTheDamageLayerAndMonsterAI()
        {
            GameHost host = World.Host;
            var settings = new RuleSettings();
            try
            {
                Character reaver = RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver");
                Assert.Equal(2.5f, reaver.GetComponent<MonsterAI>().m_minAttackInterval);

                // A copy suffix on a variant's name still maps to the Swamps skeleton and to the
                // Reaver's scale.
                reaver.gameObject.name = "Skeleton_Swamps_Variant_Reaver (1)";
                Assert.Equal(60.75f, RuleWorld.Strike(reaver, 20f).GetTotalDamage(), 3);
                // No variant in the name and no randomizer: the creature bonus only.
                reaver.gameObject.name = "Skeleton_Swamps(Clone) (1)";
                Assert.Equal(35f, RuleWorld.Strike(reaver, 20f).GetTotalDamage(), 3);

                // The attack interval follows the base creature's switch.
                settings.Enabled("Skeleton_Swamps", false);
                // The stock interval is read from the prefab, and it must differ from 2.5, or the
                // equal check after disabling would prove nothing.
                float stock = host.FindPrefab("Skeleton_Swamps_Variant_Reaver").GetComponent<MonsterAI>().m_minAttackInterval;
                Character disabled = RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver");
                Assert.Equal(stock, disabled.GetComponent<MonsterAI>().m_minAttackInterval);
                Assert.NotEqual(2.5f, stock);
            }
            finally
            {
                settings.Restore();
            }
        }
    }
}
