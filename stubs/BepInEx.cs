// Stand-in for BepInEx's plug-in base, its attributes and the chainloader's list of loaded plug-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx;

public abstract class BaseUnityPlugin : MonoBehaviour
{
	// As BepInEx does, each plug-in gets BepInEx/config/<GUID>.cfg.
	protected BaseUnityPlugin() => Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));

	public ConfigFile Config { get; }
}

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
	/// <summary>
	/// Name and Version are ignored here; BepInEx's attribute keeps both.
	/// </summary>
	public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;

	public string GUID { get; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency : Attribute
{
	public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

	public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
}

public class PluginInfo { }
