// Stand-in for BepInEx's configuration: entries bound to a .cfg file, read back by Bind and
// written by Save (as BepInEx does, Bind saves a new file; a changed Value waits for Save).
// The ini reading and writing is ini-parser's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IniParser;
using IniParser.Model;

namespace BepInEx.Configuration;

public class ConfigFile
{
	private readonly FileIniDataParser parser = new();

	private readonly IniData data;

	private readonly List<ConfigEntryBase> entries = new();

	public ConfigFile(string configPath)
	{
		ConfigFilePath = configPath;
		data = File.Exists(configPath) ? parser.ReadFile(configPath) : new IniData();
	}

	public string ConfigFilePath { get; }

	/// <summary>
	/// Binding the same section and key again makes a second entry here, whereas BepInEx returns
	/// the entry already bound.
	/// </summary>
	public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
	{
		ConfigEntry<T> entry = new(section, key, defaultValue, configDescription);
		string saved = data[section][key];
		if (saved != null) entry.SetSerializedValue(saved);
		entries.Add(entry);
		Save();
		return entry;
	}

	public void Save()
	{
		foreach (ConfigEntryBase entry in entries)
		{
			data[entry.section][entry.key] = Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture);
			data[entry.section].GetKeyData(entry.key).Comments = new List<string> { " " + entry.description.Description };
		}
		Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
		parser.WriteFile(ConfigFilePath, data);
	}
}

public abstract class ConfigEntryBase
{
	internal string section, key;

	internal ConfigDescription description;

	public abstract object BoxedValue { get; set; }

	/// <summary>
	/// A value that cannot be converted throws here, whereas BepInEx logs a warning and keeps the
	/// old value.
	/// </summary>
	public void SetSerializedValue(string value)
	{
		Type type = BoxedValue.GetType();
		BoxedValue = type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
	private T value;

	internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
	{
		this.section = section;
		this.key = key;
		this.description = description;
		value = defaultValue;
	}

	public event EventHandler SettingChanged;

	public T Value
	{
		get => value;
		set
		{
			if (description.AcceptableValues != null) value = (T)description.AcceptableValues.Clamp(value);
			if (Equals(this.value, value)) return;
			this.value = value;
			SettingChanged?.Invoke(this, new SettingChangedEventArgs());
		}
	}

	public override object BoxedValue { get => Value; set => Value = (T)value; }
}

public sealed class SettingChangedEventArgs : EventArgs { }

public class ConfigDescription
{
	public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
	{
		Description = description;
		AcceptableValues = acceptableValues;
	}

	public string Description { get; }

	public AcceptableValueBase AcceptableValues { get; }
}

public abstract class AcceptableValueBase
{
	public abstract object Clamp(object value);
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
	private readonly T minValue, maxValue;

	public AcceptableValueRange(T minValue, T maxValue)
	{
		this.minValue = minValue;
		this.maxValue = maxValue;
	}

	public override object Clamp(object value) => minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
}
