/*
 * Thin wrappers around EasySettings, kept in one class so the mod reaches the settings plug-in
 * only through here; enabled tells whether BepInEx loaded it.
 */
using System.Collections.Generic;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Nessie.ATLYSS.EasySettings;
using UnityEngine;
using UnityEngine.Events;

namespace Atlyss.CameraFreedom.SoftDependencies;

// EasySettings is a soft dependency: nothing here touches it unless it is loaded.
internal static class EasySettingsCompatibility
{
	/// <summary>
	/// Tabs are cached by name, so asking twice for the same tab returns the first one instead of
	/// adding another.
	/// </summary>
	private static readonly Dictionary<string, SettingsTab> customTabs = new();

	public static bool enabled => Chainloader.PluginInfos.ContainsKey("EasySettings");

	public static UnityEvent OnInitialized => Settings.OnInitialized;

	public static UnityEvent OnApplySettings => Settings.OnApplySettings;

	public static SettingsTab GetOrAddCustomTab(string name)
	{
		if (!customTabs.TryGetValue(name, out SettingsTab tab))
			customTabs[name] = tab = Settings.AddCustomTab(name);
		return tab;
	}

	/// <summary>
	/// These add to EasySettings' shared mod tab, not to a tab from GetOrAddCustomTab.
	/// </summary>
	public static void AddHeader(string label) => Settings.ModTab.AddHeader(label);

	public static void AddToggle(string label, ConfigEntry<bool> config) => Settings.ModTab.AddToggle(label, config);

	public static void AddAdvancedSlider(string label, ConfigEntry<float> config, bool wholeNumbers) => Settings.ModTab.AddAdvancedSlider(label, config, wholeNumbers);

	public static void AddSpace() => Settings.ModTab.AddSpace();

	public static void AddKeyButton(string label, ConfigEntry<KeyCode> config) => Settings.ModTab.AddKeyButton(label, config);
}
