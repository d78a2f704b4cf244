/*
 * Wraps config values for server synchronization. SyncedConfigEntry forwards to a BepInEx entry,
 * and CustomSyncedValue holds a boxed value. Each type's AssignLocalValue decides whether a local
 * change is applied at once or only stored in LocalBaseValue.
 */
using BepInEx.Configuration;
using JetBrains.Annotations;

namespace ServerSync;

[PublicAPI]
internal abstract class OwnConfigEntryBase
{
	public object? LocalBaseValue;
	public bool SynchronizedConfig = true;

	public abstract ConfigEntryBase BaseConfig { get; }
}

[PublicAPI]
internal class SyncedConfigEntry<T> : OwnConfigEntryBase
{
	public readonly ConfigEntry<T> SourceConfig;

	public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

	public override ConfigEntryBase BaseConfig => SourceConfig;

	public T Value
	{
		get => SourceConfig.Value;
		set => SourceConfig.Value = value;
	}

	public void AssignLocalValue(T value)
	{
		// While LocalBaseValue is null the entry itself is written. Otherwise only LocalBaseValue
		// is replaced, and the entry's current value stays as it is.
		if (LocalBaseValue == null)
		{
			Value = value;
		}
		else
		{
			LocalBaseValue = value;
		}
	}
}

[PublicAPI]
internal sealed class CustomSyncedValue<T> : CustomSyncedValueBase
{
	/// <summary>
	/// Stored boxed in the base class and cast back to T on each read.
	/// </summary>
	public T Value { get => (T)BoxedValue; set => BoxedValue = value; }

	public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default!, int priority = 0) :
		base(configSync, identifier, typeof(T), priority) => Value = value;

	public void AssignLocalValue(T value)
	{
		// When the local side is not the owner, the active value stays as it is and only the local
		// base value is replaced.
		if (localIsOwner)
		{
			Value = value;
		}
		else
		{
			LocalBaseValue = value;
		}
	}
}

internal class ConfigurationManagerAttributes
{
	[UsedImplicitly] public bool? ReadOnly = false;
}
