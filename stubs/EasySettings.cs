// Stand-in for the EasySettings plug-in (Nessie.ATLYSS.EasySettings): its events and settings tabs.
// A tab records each element added to it and the ConfigEntry it is bound to, so the host can list and set them.
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.Events;

namespace Nessie.ATLYSS.EasySettings;

public static class Settings
{
	public static readonly UnityEvent OnInitialized = new(), OnApplySettings = new();

	public static readonly List<SettingsTab> Tabs = new() { new SettingsTab("Mods") };

	public static SettingsTab ModTab => Tabs[0];

	public static SettingsTab AddCustomTab(string label)
	{
		Tabs.Add(new SettingsTab(label));
		return Tabs[Tabs.Count - 1];
	}
}

public class SettingsTab
{
	public readonly string Label;

	public readonly List<(string Kind, string Label, ConfigEntryBase Entry)> Elements = new();

	public SettingsTab(string label) => Label = label;

	public void AddHeader(string label) => Elements.Add(("Header", label, null));

	public void AddToggle(string label, ConfigEntry<bool> config) => Elements.Add(("Toggle", label, config));

	public void AddAdvancedSlider(string label, ConfigEntry<float> config, bool wholeNumbers) => Elements.Add(("Slider", label, config));

	public void AddSpace() => Elements.Add(("Space", "", null));

	public void AddKeyButton(string label, ConfigEntry<KeyCode> config) => Elements.Add(("KeyButton", label, config));
}
