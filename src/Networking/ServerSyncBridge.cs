/*
 * Holds one ServerSync ConfigSync created by Initialize and registers config entries with it.
 * Every registration throws until Initialize has run, and throws again after Reset.
 */
using System;
using BepInEx.Configuration;
using ServerSync;

namespace LorvoRa.Networking
{
    internal static class ServerSyncBridge
    {
        private static ConfigSync _configSync;

        internal static void Initialize(string pluginGuid, string displayName, string version)
        {
            // The minimum required version is set to the current version, so no older version
            // meets it, and ModRequired is set to true.
            ConfigSync sync = new ConfigSync(pluginGuid)
            {
                DisplayName = displayName,
                CurrentVersion = version,
                MinimumRequiredVersion = version,
                ModRequired = true
            };
            _configSync = sync;
        }

        internal static void AddLockingConfigEntry(ConfigEntry<bool> entry)
        {
            GetSync().AddLockingConfigEntry(entry);
        }

        internal static void AddConfigEntry<T>(ConfigEntry<T> entry)
        {
            // Setting SynchronizedConfig makes the entry take the value synced from the server.
            SyncedConfigEntry<T> synced = GetSync().AddConfigEntry(entry);
            synced.SynchronizedConfig = true;
        }

        internal static void Reset()
        {
            _configSync = null;
        }

        private static ConfigSync GetSync()
        {
            ConfigSync sync = _configSync;
            if (sync == null)
            {
                throw new InvalidOperationException("ServerSyncBridge used before initialization.");
            }

            return sync;
        }
    }
}
