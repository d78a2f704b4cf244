/*
 * Checks which level stars the enemy HUD shows, and that having a level plug-in installed turns
 * them off. Bosses show a star only for levels 2 to 7, and other enemies only for 4 to 7. Outside
 * that range nothing is looked up, so no missing-star warning may appear. A missing star object is
 * warned about once and then stays quiet.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BepInEx.Bootstrap;
using LorvoRa.Monsters;
using LorvoRa.Start;
using UnityEngine;
using Xunit;

namespace LorvoRa.Tests
{
    /// <summary>The enemy HUD's level stars and the detection of the plug-ins that take things over.</summary>
    public class RuleHudTests
    {
        private const string CllcGuid = "org.bepinex.plugins.creaturelevelcontrol";
        private const string StarLevelSystemGuid = "MidnightsFX.StarLevelSystem";
        private const string MonsterMayhemGuid = "brivovel.beldevio.BrivovelMonsterMayhem";

        [Fact]
        public void BossesShowStarsForLevelsTwoToSeven()
        {
            Assert.Empty(Stars("Eikthyr", 1));
            Assert.Equal(new[] { "level_2_boss" }, Stars("Eikthyr", 2));
            Assert.Equal(new[] { "level_7_boss" }, Stars("Eikthyr", 7));
            Assert.Empty(Stars("Eikthyr", 8));
        }

        [Fact]
        public void OtherEnemiesShowStarsForLevelsFourToSeven()
        {
            Assert.Empty(Stars("Draugr", 3));
            Assert.Equal(new[] { "level_4" }, Stars("Draugr", 4));
            Assert.Equal(new[] { "level_7" }, Stars("Draugr", 7));
            Assert.Empty(Stars("Draugr", 8));
        }

        [Fact]
        public void MissingStarIsWarnedAboutOnce()
        {
            GameHost host = World.Host;
            Character boss = RuleWorld.Spawn("Eikthyr", 3);
            host.EnemyHud.ShowHud(boss);
            // Destroying the level 3 star from the boss's HUD makes the next update miss it, and
            // the second update must log nothing about it.
            Object.DestroyImmediate(host.EnemyHud.m_huds[boss].m_gui.transform.Find("level_3_boss").gameObject);

            string first = World.Capture(() => host.EnemyHud.UpdateHuds());
            string second = World.Capture(() => host.EnemyHud.UpdateHuds());

            Assert.Single(Regex.Matches(first, "Star UI object not found: level_3_boss"));
            Assert.DoesNotContain("level_3_boss", second);
        }

        [Theory]
        [InlineData(StarLevelSystemGuid)]
        public void LevelPluginInstalledTurnsTheStarsOff(string guid)
        {
            GameHost host = World.Host;
            bool modDetected = Launch.modDetected;
            bool cllc = Launch.CLLCdetected;
            bool starLevelSystem = Launch.StarLevelSystemDetected;
            try
            {
                GameHost.Install(guid);
                // modDetected is cleared after the plug-in is installed. The finally block removes
                // the plug-in and puts all three static flags back, so later tests see the earlier
                // state.
                Launch.modDetected = false;

                Assert.Empty(host.ShowHud(RuleWorld.Spawn("Draugr", 5)));
                // Only the flag that matches the installed GUID may be set.
                Assert.Equal(guid == CllcGuid, Launch.CLLCdetected);
                Assert.Equal(guid == StarLevelSystemGuid, Launch.StarLevelSystemDetected);
            }
            finally
            {
                Chainloader.PluginInfos.Remove(guid);
                Launch.modDetected = modDetected;
                Launch.CLLCdetected = cllc;
                Launch.StarLevelSystemDetected = starLevelSystem;
            }
        }


        /// <summary>The stars shown on a new creature's HUD; a level out of range must not even be looked up.</summary>
        private static List<string> Stars(string creature, int level)
        {
            List<string> shown = null;
            // The log is captured around both the spawn and the HUD show. The star name is built
            // the way the warning names it, with a _boss suffix for Eikthyr only.
            string log = World.Capture(() => shown = World.Host.ShowHud(RuleWorld.Spawn(creature, level)));
            string star = "level_" + level + (creature == "Eikthyr" ? "_boss" : "");
            Assert.DoesNotContain("Star UI object not found: " + star + ".", log);
            return shown;
        }
    }
}
