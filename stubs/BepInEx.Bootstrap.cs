// Stand-in for BepInEx's chainloader: the loaded plug-ins by GUID, filled by the host.
using System.Collections.Generic;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
	public static readonly Dictionary<string, PluginInfo> PluginInfos = new();
}
