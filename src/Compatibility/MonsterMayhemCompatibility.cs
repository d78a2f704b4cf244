/*
 * Reports whether a plugin with the given GUID was loaded, by looking it up in the BepInEx
 * chainloader's plugin table.
 */
using BepInEx.Bootstrap;

namespace LorvoRa.Compatibility
{
	internal static class MonsterMayhemCompatibility
	{
		internal const string MonsterMayhemGuid = "brivovel.beldevio.BrivovelMonsterMayhem";

		internal static bool IsMonsterMayhemPresent => Chainloader.PluginInfos.ContainsKey(MonsterMayhemGuid);
	}
}
