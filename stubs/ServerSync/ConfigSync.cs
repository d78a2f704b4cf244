// Stand-in for the rest of the ServerSync library (not ServerSync): ConfigSync keeps the entries registered with it and the locking entry; moving values between game server and client is the game server's part and is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx.Configuration;

namespace ServerSync;

internal class ConfigSync
{
	internal static readonly HashSet<ConfigSync> configSyncs = new();

	public readonly string Name;
	public string? DisplayName;
	public string? CurrentVersion;
	public string? MinimumRequiredVersion;
	public bool ModRequired;

	private readonly HashSet<OwnConfigEntryBase> allConfigs = new();
	private OwnConfigEntryBase? lockedConfig;

	public ConfigSync(string name)
	{
		Name = name;
		configSyncs.Add(this);
	}

	/// <summary>True while the locking entry's value converts to true; false without a locking entry.</summary>
	public bool IsLocked => lockedConfig != null && Convert.ToBoolean(lockedConfig.BaseConfig.BoxedValue, CultureInfo.InvariantCulture);

	public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
	{
		if (allConfigs.FirstOrDefault(c => c.BaseConfig == configEntry) is SyncedConfigEntry<T> existing)
		{
			return existing;
		}

		var syncedEntry = new SyncedConfigEntry<T>(configEntry);
		allConfigs.Add(syncedEntry);
		return syncedEntry;
	}

	public OwnConfigEntryBase AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) where T : IConvertible
	{
		lockedConfig = AddConfigEntry(lockingConfig);
		return lockedConfig;
	}
}

internal abstract class CustomSyncedValueBase
{
	public object? LocalBaseValue;
	public readonly string Identifier;
	public readonly Type Type;
	public readonly int Priority;
	/// <summary>A local peer owns its values until a server takes over.</summary>
	public bool localIsOwner = true;

	protected CustomSyncedValueBase(ConfigSync configSync, string identifier, Type type, int priority)
	{
		Identifier = identifier;
		Type = type;
		Priority = priority;
	}

	public object? BoxedValue { get; set; }
}
