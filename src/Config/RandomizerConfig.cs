/*
 * Binds this mod's BepInEx config entries: a server lock switch, an enable switch and damage
 * multiplier for each creature prefab, and a selection weight for each variant. Each entry is
 * registered with the server sync bridge. Defaults come from
 * HumanoidRandomizerDamageModificator.CreateDefaultMultipliers and VariantTypeCheck.setupChances.
 * Before Initialize runs, the lookup methods return fallbacks: enabled, the weights already in
 * VariantTypeCheck.weights, or the caller's value. Changing a weight or multiplier triggers a
 * refresh that copies weights into VariantTypeCheck.weights or re-runs the damage modifier's
 * setup.
 */
using System;
using System.Collections.Generic;
using LorvoRa.Monsters;
using BepInEx.Configuration;

namespace LorvoRa.Config
{
	internal static class RandomizerConfig
	{
		/// <summary>
		/// Keyed by creature prefab name from VariantCreatureNames, with ordinal comparison, so
		/// "draugr" would not match "Draugr".
		/// </summary>
		private static readonly Dictionary<string, ConfigEntry<bool>> CreatureEnabled =
			new Dictionary<string, ConfigEntry<bool>>(StringComparer.Ordinal);
		private static readonly Dictionary<string, ConfigEntry<float>> DamageMultipliers =
			new Dictionary<string, ConfigEntry<float>>(StringComparer.Ordinal);
		/// <summary>
		/// Keyed by the variant names that setupChances returns, which is 50 entries after
		/// Initialize.
		/// </summary>
		private static readonly Dictionary<string, ConfigEntry<int>> VariantWeights =
			new Dictionary<string, ConfigEntry<int>>(StringComparer.Ordinal);

		/// <summary>
		/// Used only to build config description text. A variant that is missing here gets its bare
		/// name as the description.
		/// </summary>
		private static readonly Dictionary<string, string> VariantEquipmentDescriptions =
			new Dictionary<string, string>(StringComparer.Ordinal)
			{
				["Guardian"] = "mace + bronze buckler",
				["Protector"] = "sword + bone tower shield",
				["Vanguard"] = "axe + banded shield",
				["Defender"] = "mace + iron tower shield",
				["Sentry"] = "axe + iron buckler",
				["Warden"] = "sword + wood shield",
				["Archer"] = "bow",
				["Firestarter"] = "fire bow",
				["Sharpshooter"] = "poison bow",
				["Coldblood"] = "frost bow",
				["Soulpiercer"] = "spirit bow",
				["Hunter"] = "spear + bronze buckler",
				["Assassin"] = "dual knives + enhanced poison",
				["Cutthroat"] = "dual knives",
				["Brute"] = "dual maces",
				["Duelist"] = "dual swords",
				["Berserker"] = "dual axes",
				["Bonebreaker"] = "2H mace / sledge",
				["Swordmaster"] = "2H sword",
				["Executioner"] = "2H axe",
				["Marauder"] = "knife + mace, no shield",
				["Mercenary"] = "axe + mace, no shield",
				["Fighter"] = "sword + mace, no shield",
				["Warrior"] = "1H sword",
				["Bruiser"] = "1H mace",
				["Solider"] = "1H axe",
				["Thug"] = "1H knife",
				["Scout"] = "1H axe + torch",
				["Savage"] = "fist weapons + frost / poison",
				["Pugilist"] = "fist weapons + frost",
				["Corsair"] = "dual sabers",
				["Sailor"] = "2H anchor",
				["Stabber"] = "knife + sword, Goblin assassin style",
				["Thief"] = "knife + bronze buckler",
				["Lightbringer"] = "dual torches",
				["Reaper"] = "2H spirit axe",
				["Frozenhammer"] = "2H frost mace / sledge",
				["Icecrusher"] = "dual frost maces",
				["Soulshreder"] = "dual cursed axes",
				["Blackblade"] = "2H poison sword",
				["Soulcalibur"] = "2H spirit sword",
				["Splasher"] = "2H poison mace / sledge",
				["Pyromancer"] = "spellcaster - fire",
				["Cryomancer"] = "spellcaster - frost",
				["Thundercaller"] = "spellcaster - lightning",
				["Venomancer"] = "spellcaster - poison",
				["Cultist"] = "spellcaster - spirit",
				["Mage"] = "spellcaster - all elements",
				["Cleric"] = "healer + spirit / lightning bolts",
				["Reaver"] = "2H axe"
			};

		/// <summary>
		/// Only these prefabs get a config section. For any other prefab, IsCreatureEnabled returns
		/// true and GetDamageMultiplier returns the caller's fallback.
		/// </summary>
		internal static readonly string[] VariantCreatureNames =
		{
			"Skeleton", "Skeleton_NoArcher", "Skeleton_Poison", "Skeleton_Meadows", "Skeleton_Meadows_noarcher",
			"Skeleton_Swamps", "Skeleton_Swamps_noarcher", "Skeleton_Mountains", "Skeleton_Mountains_noarcher",
			"Skeleton_DeepNorth", "Skeleton_aspect", "Skeleton_Friendly", "Draugr", "Draugr_Elite", "Draugr_Ranged",
			"Goblin", "GoblinArcher", "GoblinShaman"
		};

		internal static ConfigEntry<bool> LockConfiguration { get; private set; }

		internal static void Initialize(Launch plugin)
		{
			// Emptying the maps lets a repeat call rebuild them from the entries it binds, without
			// keeping entries from an earlier call.
			CreatureEnabled.Clear();
			DamageMultipliers.Clear();
			VariantWeights.Clear();

			LockConfiguration = plugin.Config.Bind(
				"00 - Server",
				"Lock Configuration",
				true,
				"When enabled, all gameplay settings in this mod are controlled by the server while connected.");
			// Registered through AddLockingConfigEntry rather than AddConfigEntry, because this
			// entry controls locking rather than being one of the synced settings.
			Networking.ServerSyncBridge.AddLockingConfigEntry(LockConfiguration);

			Dictionary<string, float> defaultMultipliers = HumanoidRandomizerDamageModificator.CreateDefaultMultipliers();
			foreach (string creatureName in VariantCreatureNames)
			{
				// For example, "Draugr_Elite" gets the section "10 - Creature - Draugr_Elite".
				string section = "10 - Creature - " + creatureName;
				ConfigEntry<bool> enabled = plugin.Config.Bind(
					section,
					"Enabled",
					true,
					"Master switch for this creature in Humanoid Randomizer. Disables variant generation/selection and the randomizer damage layer for this prefab. Server-synchronized. Changes to this setting require a world reload so prefab templates can be rebuilt safely.");
				CreatureEnabled[creatureName] = enabled;
				Networking.ServerSyncBridge.AddConfigEntry(enabled);

				float fallback;
				// A creature with no default multiplier starts at 1, which leaves its damage
				// unchanged.
				if (!defaultMultipliers.TryGetValue(creatureName, out fallback))
				{
					fallback = 1f;
				}

				ConfigEntry<float> multiplier = plugin.Config.Bind(
					section,
					"Damage Multiplier",
					fallback,
					new ConfigDescription(
						"Damage multiplier applied by the randomizer damage layer for this creature's non-ranged variants. Server-synchronized. " +
						"Existing variant-specific bonus damage rules remain unchanged.",
						new AcceptableValueRange<float>(0f, 100f)));
				DamageMultipliers[creatureName] = multiplier;
				Networking.ServerSyncBridge.AddConfigEntry(multiplier);
				// Any change re-runs the damage modifier's setup so it picks up the new
				// multiplier.
				multiplier.SettingChanged += (_, __) => RefreshDamageMultipliers();
			}

			Dictionary<string, int> defaultWeights = VariantTypeCheck.setupChances();
			// Weight entries are created only for variants in the default table, so a name must be
			// added there to get a config entry.
			foreach (KeyValuePair<string, int> defaultWeight in defaultWeights)
			{
				string variantName = defaultWeight.Key;
				string equipment;
				// For example, "Warden" becomes "Warden (sword + wood shield)".
				string description = VariantEquipmentDescriptions.TryGetValue(variantName, out equipment)
					? variantName + " (" + equipment + ")"
					: variantName;
				ConfigEntry<int> weight = plugin.Config.Bind(
					"20 - Variant Weights",
					variantName + " Weight",
					defaultWeight.Value,
					new ConfigDescription(
						description + ". Relative selection weight for this variant. 0 removes this variant from random selection wherever that prefab type already allows it. " +
						"If no enabled biome-eligible variant remains, the original creature equipment is restored. Server-synchronized. " +
						"Prefab-specific variant pools and biome restrictions are not changed by this setting.",
						new AcceptableValueRange<int>(0, 100000)));
				VariantWeights[variantName] = weight;
				Networking.ServerSyncBridge.AddConfigEntry(weight);
				weight.SettingChanged += (_, __) => RefreshVariantWeights();
			}

			// Pushes the bound values, which may have been loaded from the config file, into the
			// weight table and the damage layer once at startup.
			RefreshVariantWeights();
			RefreshDamageMultipliers();
		}

		internal static bool IsCreatureEnabled(string prefabName)
		{
			ConfigEntry<bool> entry;
			// An unknown prefab counts as enabled.
			return CreatureEnabled.TryGetValue(prefabName, out entry) ? entry.Value : true;
		}

		/// <summary>
		/// Looks first in the config entry, then in VariantTypeCheck.weights, and returns 0 for an
		/// unknown name. Negative values are clamped to 0.
		/// </summary>
		internal static int GetVariantWeight(string variantName)
		{
			ConfigEntry<int> entry;
			if (VariantWeights.TryGetValue(variantName, out entry))
			{
				return Math.Max(0, entry.Value);
			}

			int defaultWeight;
			return VariantTypeCheck.weights.TryGetValue(variantName, out defaultWeight)
				? Math.Max(0, defaultWeight)
				: 0;
		}

		internal static float GetDamageMultiplier(string prefabName, float fallback)
		{
			ConfigEntry<float> entry;
			// A configured value below 0 becomes 0. An unconfigured prefab returns the fallback
			// unchanged, without clamping.
			return DamageMultipliers.TryGetValue(prefabName, out entry) ? Math.Max(0f, entry.Value) : fallback;
		}

		internal static void RefreshVariantWeights()
		{
			// Builds a new dictionary and assigns it in one step, so anyone holding the old table
			// never sees a half-filled one.
			Dictionary<string, int> weights = new Dictionary<string, int>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, ConfigEntry<int>> entry in VariantWeights)
			{
				weights[entry.Key] = Math.Max(0, entry.Value.Value);
			}

			// With no weight entries bound, for example before Initialize, the existing table is
			// kept instead of being replaced by an empty one.
			if (weights.Count > 0)
			{
				VariantTypeCheck.weights = weights;
			}
		}

		internal static void RefreshDamageMultipliers()
		{
			// Nothing to refresh until the damage modifier exists.
			if (Launch.HumanoidRandomizerDamageModificator != null)
			{
				Launch.HumanoidRandomizerDamageModificator.setup();
			}
		}
	}
}
