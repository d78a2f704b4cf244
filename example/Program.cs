// The start: runs the built plug-in the way its users do, with the host's stand-ins playing
// BepInEx and the game, on the creatures named on the command line.
//   dotnet run --project example -- [NAME[:LEVEL] ...] [--biome NAME] [--damage N] [--dedicated] [--installed GUID]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LorvoRa;
using UnityEngine;

namespace LorvoRa.Start
{
    public static class Program
    {
        /// <summary>
        /// Parses the arguments, then runs the steps in order: chainloader, main scene, ObjectDB
        /// and ZNetScene. Each creature is then spawned, re-created, used for a hit and shown on
        /// the HUD. Last come the unload, the patch count and Shutdown; it always returns 0.
        /// </summary>
        public static int Main(string[] args)
        {
            var creatures = new List<(string name, int level)>();
            var installed = new List<string>();
            // Without a valid --biome the creatures stand in BlackForest, and without --damage
            // they hit for a slash of 20.
            Heightmap.Biome biome = Heightmap.Biome.BlackForest;
            float damage = 20f;
            bool dedicated = false;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // The next argument, or null at the end. Options that take a value always skip it
                // with i++, even when it is rejected.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (arg)
                {
                    case "--biome":
                        i++;
                        // Matching is case-insensitive; IsDefined rejects numeric text that names
                        // no member, and None is refused too.
                        if (!Enum.TryParse(value, true, out Heightmap.Biome parsed) || !Enum.IsDefined(typeof(Heightmap.Biome), parsed) || parsed == Heightmap.Biome.None)
                        {
                            Console.WriteLine($"Unknown biome: {value}. Known biomes: {string.Join(", ", Enum.GetNames(typeof(Heightmap.Biome)).Skip(1))}. Keeping {biome}.");
                            continue;
                        }

                        biome = parsed;
                        break;
                    case "--damage":
                        i++;
                        // A failed TryParse leaves damage at 0, so it is set back to 20, which
                        // also drops any earlier --damage.
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out damage))
                        {
                            Console.WriteLine($"Not a number for --damage: {value}. Using 20.");
                            damage = 20f;
                        }

                        break;
                    case "--dedicated":
                        dedicated = true;
                        break;
                    case "--installed":
                        i++;
                        // --installed with nothing after it adds nothing.
                        if (value != null) installed.Add(value);
                        break;
                    default:
                        // NAME[:LEVEL]: "Draugr:3" gives (Draugr, 3), and "Draugr:x" or "Draugr:0"
                        // falls back to level 1 because a failed TryParse leaves 0; text after a
                        // second colon is ignored.
                        string[] parts = arg.Split(':');
                        int level = 1;
                        if (parts.Length > 1 && (!int.TryParse(parts[1], out level) || level < 1))
                        {
                            Console.WriteLine($"Not a level: {arg}. Using level 1.");
                            level = 1;
                        }

                        creatures.Add((parts[0], level));
                        break;
                }
            }

            Console.WriteLine("== BepInEx: chainloader ==");
            // The working directory is the config root, so config files go to ./BepInEx/config
            // there.
            GameHost.BootPlugins(Directory.GetCurrentDirectory(), installed);
            Console.WriteLine($"loaded lists: {Launch.modResourceLoader.attackList.Count} attacks, {Launch.modResourceLoader.visualList.Count} visuals, " +
                              $"{Launch.modResourceLoader.otherList.Count} projectiles, {Launch.modResourceLoader.statusEffects.Count} status effects");

            var host = new GameHost();
            Console.WriteLine("== game: main scene, ObjectDB ==");
            host.LoadMainScene();
            host.WakeObjectDB(Console.WriteLine);
            Console.WriteLine($"== game: ZNetScene{(dedicated ? " (dedicated server)" : string.Empty)} ==");
            host.WakeZNetScene(dedicated);
            Console.WriteLine($"ZNetScene prefabs: {host.ZNetScene.m_prefabs.Count}");

            // Creatures stand on the diagonal at x = z = 10, 110, 210 and so on.
            float x = 10f;
            foreach ((string name, int level) in creatures)
            {
                Console.WriteLine();
                Console.WriteLine($"== {name} (level {level}) in {biome} ==");
                // Player is refused even though its prefab exists; host.Player is the target of
                // every hit.
                if (host.FindPrefab(name) == null || name == "Player")
                {
                    Console.WriteLine($"Unknown creature: {name}. It is not a creature prefab of the game; skipped.");
                    continue;
                }

                // Each creature is spawned on a new Heightmap of the chosen biome.
                Character creature = host.Spawn(name, new Vector3(x, 0f, x), level, biome);
                x += 100f;
                Console.WriteLine($"spawned {creature.gameObject.name}: {Describe(creature)}");
                // The re-created copy is a second live creature, kept until Shutdown.
                Character again = host.Recreate(creature);
                Console.WriteLine($"re-created from its ZDO: set {SetName(again)}");
                (float before, float after) = host.Hit(creature, host.Player, damage);
                Console.WriteLine($"hit on the player: {before:0.##} damage before the plug-in's layer, {after:0.##} after");
                List<string> stars = host.ShowHud(creature);
                Console.WriteLine($"stars shown: {(stars.Count > 0 ? string.Join(", ", stars) : "none")}");
            }

            Console.WriteLine();
            Console.WriteLine("== BepInEx: unload ==");
            GameHost.UnloadPlugins();
            // Counts the prefixes and postfixes still left on any method after the unload;
            // transpilers and finalizers are not counted.
            int patches = HarmonyLib.Harmony.GetAllPatchedMethods().Select(HarmonyLib.Harmony.GetPatchInfo).Sum(p => p.Prefixes.Count + p.Postfixes.Count);
            Console.WriteLine($"patches left: {patches}");
            host.Shutdown();
            return 0;
        }

        private static string SetName(Character character)
        {
            HumanoidRandomizer randomizer = character.GetComponent<HumanoidRandomizer>();
            if (randomizer != null) return string.IsNullOrEmpty(randomizer.m_itemSetName) ? "none (original gear)" : randomizer.m_itemSetName;
            int marker = character.gameObject.name.IndexOf("_Variant_", StringComparison.Ordinal);
            // 9 is the length of "_Variant_", so "X_Variant_Y(Clone)" gives "Y".
            return marker >= 0 ? character.gameObject.name.Substring(marker + 9).Replace("(Clone)", string.Empty) : "none (no randomizer)";
        }

        private static string Describe(Character character)
        {
            string text = $"name \"{character.m_name}\", set {SetName(character)}";
            if (character is Humanoid humanoid)
            {
                // Gear is the default items plus every item of every random set; a null
                // m_randomSets adds nothing, and null items are left out.
                IEnumerable<GameObject> gear = humanoid.m_defaultItems.Concat(humanoid.m_randomSets?.SelectMany(s => s.m_items) ?? Enumerable.Empty<GameObject>());
                text += $", gear [{string.Join(", ", gear.Where(g => g != null).Select(g => g.name))}]";
            }

            MonsterAI ai = character.GetComponent<MonsterAI>();
            if (ai != null) text += $", attack interval {ai.m_minAttackInterval:0.0}";
            Animator animator = character.GetComponentInChildren<Animator>();
            // weaponStance is shown rounded to a whole number.
            if (animator != null) text += $", stance {animator.GetFloat("weaponStance"):0}";
            return text;
        }
    }
}
