// Stand-in for BepInEx's logging: log sources that write their lines to the console.
using System;

namespace BepInEx.Logging;

public class ManualLogSource
{
	private readonly string sourceName;

	public ManualLogSource(string sourceName) => this.sourceName = sourceName;

	public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");

	public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
}

public static class Logger
{
	public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
}
