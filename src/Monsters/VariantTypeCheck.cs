/*
 * Holds shared static tables for variant selection: default weights, biome numbers, the variant
 * names each creature kind may use, and item-set lists. setupChances returns a fresh
 * default-weight table. RandomizerConfig uses that table as config defaults and later replaces
 * weights with the configured values. biome stays empty until setBiomeRestriction is called. All
 * members are public, static and mutable, so every caller shares the same instances.
 */
using System.Collections.Generic;
using LorvoRa;
using LorvoRa.Config;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Rendering;

namespace LorvoRa.Monsters
{
	public class VariantTypeCheck
	{
		/// <summary>
		/// Builds a new dictionary on each call, so callers may change it without touching later
		/// results. Add would throw on a repeated name, and each of the 50 names appears once. As
		/// relative weights, Warden 100 against Mage 15 gives a 100:15 ratio between those two.
		/// </summary>
		public static Dictionary<string, int> setupChances()
		{
			Dictionary<string, int> weights = new Dictionary<string, int>();
			weights.Add("Guardian", 76);
			weights.Add("Protector", 89);
			weights.Add("Vanguard", 58);
			weights.Add("Defender", 47);
			weights.Add("Sentry", 45);
			weights.Add("Warden", 100);
			weights.Add("Archer", 80);
			weights.Add("Firestarter", 34);
			weights.Add("Sharpshooter", 31);
			weights.Add("Coldblood", 32);
			weights.Add("Soulpiercer", 30);
			weights.Add("Hunter", 49);
			weights.Add("Assassin", 51);
			weights.Add("Cutthroat", 60);
			weights.Add("Brute", 72);
			weights.Add("Duelist", 73);
			weights.Add("Berserker", 74);
			weights.Add("Bonebreaker", 69);
			weights.Add("Swordmaster", 88);
			weights.Add("Executioner", 67);
			weights.Add("Marauder", 60);
			weights.Add("Mercenary", 59);
			weights.Add("Fighter", 58);
			weights.Add("Warrior", 95);
			weights.Add("Bruiser", 49);
			weights.Add("Solider", 78);
			weights.Add("Thug", 77);
			weights.Add("Scout", 65);
			weights.Add("Savage", 41);
			weights.Add("Pugilist", 58);
			weights.Add("Corsair", 44);
			weights.Add("Sailor", 33);
			weights.Add("Stabber", 50);
			weights.Add("Thief", 55);
			weights.Add("Lightbringer", 45);
			weights.Add("Reaper", 20);
			weights.Add("Frozenhammer", 43);
			weights.Add("Icecrusher", 45);
			weights.Add("Soulshreder", 35);
			weights.Add("Blackblade", 40);
			weights.Add("Soulcalibur", 30);
			weights.Add("Splasher", 30);
			weights.Add("Pyromancer", 24);
			weights.Add("Cryomancer", 25);
			weights.Add("Thundercaller", 20);
			weights.Add("Venomancer", 23);
			weights.Add("Cultist", 32);
			weights.Add("Mage", 15);
			weights.Add("Cleric", 38);
			weights.Add("Reaver", 36);
			return weights;
		}

		/// <summary>
		/// Replaces biome with a new table whose values are 1, 2 or 3. The keys are the same 50
		/// names as in setupChances.
		/// </summary>
		public static void setBiomeRestriction()
		{
			Dictionary<string, int> biomeR = new Dictionary<string, int>();
			biomeR.Add("Guardian", 1);
			biomeR.Add("Protector", 3);
			biomeR.Add("Vanguard", 2);
			biomeR.Add("Defender", 2);
			biomeR.Add("Sentry", 3);
			biomeR.Add("Warden", 1);
			biomeR.Add("Archer", 1);
			biomeR.Add("Firestarter", 2);
			biomeR.Add("Sharpshooter", 3);
			biomeR.Add("Coldblood", 3);
			biomeR.Add("Soulpiercer", 3);
			biomeR.Add("Hunter", 1);
			biomeR.Add("Assassin", 3);
			biomeR.Add("Cutthroat", 2);
			biomeR.Add("Brute", 2);
			biomeR.Add("Duelist", 2);
			biomeR.Add("Berserker", 2);
			biomeR.Add("Bonebreaker", 3);
			biomeR.Add("Swordmaster", 2);
			biomeR.Add("Executioner", 2);
			biomeR.Add("Marauder", 1);
			biomeR.Add("Mercenary", 1);
			biomeR.Add("Fighter", 1);
			biomeR.Add("Warrior", 1);
			biomeR.Add("Bruiser", 1);
			biomeR.Add("Solider", 1);
			biomeR.Add("Thug", 1);
			biomeR.Add("Scout", 1);
			biomeR.Add("Savage", 3);
			biomeR.Add("Pugilist", 3);
			biomeR.Add("Corsair", 3);
			biomeR.Add("Sailor", 3);
			biomeR.Add("Stabber", 1);
			biomeR.Add("Thief", 1);
			biomeR.Add("Lightbringer", 2);
			biomeR.Add("Reaper", 3);
			biomeR.Add("Frozenhammer", 3);
			biomeR.Add("Icecrusher", 3);
			biomeR.Add("Soulshreder", 3);
			biomeR.Add("Blackblade", 3);
			biomeR.Add("Soulcalibur", 3);
			biomeR.Add("Splasher", 3);
			biomeR.Add("Pyromancer", 3);
			biomeR.Add("Cryomancer", 3);
			biomeR.Add("Thundercaller", 3);
			biomeR.Add("Venomancer", 2);
			biomeR.Add("Cultist", 2);
			biomeR.Add("Mage", 3);
			biomeR.Add("Cleric", 3);
			biomeR.Add("Reaver", 3);
			biome = biomeR;
		}

		/// <summary>
		/// All 50 variant names, in the same order as setupChances.
		/// </summary>
		public static string[] skeletonTypes =
		{
			"Guardian", "Protector", "Vanguard", "Defender", "Sentry", "Warden",
			"Archer", "Firestarter", "Sharpshooter", "Coldblood", "Soulpiercer",
			"Hunter", "Assassin", "Cutthroat", "Brute", "Duelist", "Berserker",
			"Bonebreaker", "Swordmaster", "Executioner", "Marauder", "Mercenary",
			"Fighter", "Warrior", "Bruiser", "Solider", "Thug", "Scout", "Savage",
			"Pugilist", "Corsair", "Sailor", "Stabber", "Thief", "Lightbringer",
			"Reaper", "Frozenhammer", "Icecrusher", "Soulshreder", "Blackblade",
			"Soulcalibur", "Splasher", "Pyromancer", "Cryomancer", "Thundercaller",
			"Venomancer", "Cultist", "Mage", "Cleric", "Reaver"
		};
		/// <summary>
		/// A 31-name subset that has no bow variants and a single spellcaster, Venomancer.
		/// </summary>
		public static string[] skeletonGreenTypes =
		{
			"Guardian", "Protector", "Vanguard", "Defender", "Sentry", "Warden",
			"Hunter", "Assassin", "Cutthroat", "Brute", "Duelist", "Berserker",
			"Bonebreaker", "Swordmaster", "Executioner", "Marauder", "Warrior",
			"Bruiser", "Solider", "Mercenary", "Fighter", "Thug", "Savage",
			"Pugilist", "Corsair", "Thief", "Stabber", "Venomancer", "Reaver",
			"Blackblade", "Splasher"
		};
		/// <summary>
		/// These item-set lists start empty, and nothing in this class fills them.
		/// </summary>
		public static List<Humanoid.ItemSet> itemSetsSkeleton = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsSkeletonNoArcher = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsSkeletonPoison = new List<Humanoid.ItemSet>();

		/// <summary>
		/// The same 50 names in the same order as skeletonTypes, kept as a separate array.
		/// </summary>
		public static string[] draugrTypes =
		{
			"Guardian", "Protector", "Vanguard", "Defender", "Sentry", "Warden", "Archer", "Firestarter",
			"Sharpshooter", "Coldblood", "Soulpiercer", "Hunter", "Assassin", "Cutthroat", "Brute", "Duelist", "Berserker",
			"Bonebreaker", "Swordmaster", "Executioner", "Marauder", "Mercenary", "Fighter", "Warrior", "Bruiser",
			"Solider", "Thug", "Scout", "Savage", "Pugilist", "Corsair", "Sailor", "Stabber", "Thief", "Lightbringer", "Reaper",
			"Frozenhammer", "Icecrusher", "Soulshreder", "Blackblade", "Soulcalibur", "Splasher", "Pyromancer", "Cryomancer",
			"Thundercaller", "Venomancer", "Cultist", "Mage", "Cleric", "Reaver"
		};
		/// <summary>
		/// A 16-name subset.
		/// </summary>
		public static string[] draugrEliteTypes =
		{
			"Bonebreaker", "Swordmaster", "Executioner", "Sailor", "Cultist",
			"Warrior", "Bruiser", "Solider", "Thug", "Mage", "Reaper",
			"Frozenhammer", "Blackblade", "Splasher", "Soulcalibur", "Reaver"
		};
		public static List<Humanoid.ItemSet> itemSetsDraugr = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsDraugrRanged = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsDraugrElite = new List<Humanoid.ItemSet>();

		/// <summary>
		/// 27 names, including Archer and three elemental bows, with no spellcasters. Cleric
		/// appears here rather than in goblinShaman.
		/// </summary>
		public static string[] goblinTypes =
		{
			"Guardian", "Protector", "Vanguard", "Defender", "Sentry", "Warden", "Archer", "Hunter",
			"Brute", "Duelist", "Berserker", "Marauder", "Warrior", "Bruiser", "Solider", "Mercenary",
			"Fighter", "Thug", "Scout", "Corsair", "Thief", "Lightbringer", "Cleric", "Stabber",
			"Firestarter", "Sharpshooter", "Coldblood"
		};
		/// <summary>
		/// The six spellcaster variants, kept apart from goblinTypes.
		/// </summary>
		public static string[] goblinShaman =
		{
			"Pyromancer", "Cryomancer", "Thundercaller", "Venomancer", "Cultist", "Mage"
		};
		public static List<Humanoid.ItemSet> itemSetsGoblin = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsGoblinArcher = new List<Humanoid.ItemSet>();
		public static List<Humanoid.ItemSet> itemSetsGoblinShaman = new List<Humanoid.ItemSet>();

		/// <summary>
		/// Empty until RandomizerConfig.RefreshVariantWeights assigns a new table. GetVariantWeight
		/// reads it only for names that have no config entry.
		/// </summary>
		public static Dictionary<string, int> weights = new Dictionary<string, int>();
		/// <summary>
		/// Empty until setBiomeRestriction runs.
		/// </summary>
		public static Dictionary<string, int> biome = new Dictionary<string, int>();
	}
}
