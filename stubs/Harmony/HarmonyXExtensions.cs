// Stand-in for HarmonyX's Harmony.UnpatchSelf (not HarmonyX): BepInEx ships HarmonyX, and the real Lib.Harmony lacks this method, so it is handed on to UnpatchAll(Id).
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
