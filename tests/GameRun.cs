using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's own code, with fresh settings in a file of the tests' own,
/// and hands back what it prints.
/// </summary>
static class GameRun
{
	static StringWriter output;

	public static readonly string Repo = FindRepo();

	static GameRun()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-playerprefs-" + Environment.ProcessId + ".txt"));
		Resources.Root = Path.Combine(Repo, "Assets", "Resources");
	}

	static string FindRepo()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	/// <summary>
	/// From the first scene to the game scene; the given commands then run as the host runs them.
	/// </summary>
	public static string Start(params string[] commands)
	{
		PlayerPrefs.DeleteAll();
		Data.Root root = DataContainer<Data.Root>.Data;
		foreach (Data.Pack2 pack in root.packs.Concat(root.packs2))
		{
			pack.record.clearCount = 0;
		}
		Board.onHint = false;
		StorePopupHandler.iShow = false;
		PriveLio.Context.AdManager.closeEarly = false;
		Director.selectPackIdx = 0;
		PackageSceneHandler.onPlayPurchasePack = false;
		PriveLio.Alarm.AllUnregister();
		output = new StringWriter();
		Console.SetOut(output);
		GameHost.Start();
		return Run(commands);
	}

	/// <summary>
	/// Runs the commands and returns what the game printed meanwhile.
	/// </summary>
	public static string Run(params string[] commands)
	{
		return Printed(() =>
		{
			foreach (string command in commands)
			{
				GameHost.Command(command);
			}
		});
	}

	/// <summary>
	/// What the game printed while the action ran.
	/// </summary>
	public static string Printed(Action action)
	{
		int from = output.GetStringBuilder().Length;
		action();
		return output.ToString().Substring(from);
	}

	/// <summary>
	/// The last state line printed.
	/// </summary>
	public static string State(string printed)
	{
		return printed.Split('\n').Last(l => l.StartsWith("state:")).Trim();
	}
}
