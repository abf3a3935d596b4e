using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game launch on the example's scene, driven by the example's commands as a player would.
/// Each launch starts from a fresh scene; a PlayerPrefs file is kept between launches of one test.
/// </summary>
public sealed class TestGame : IDisposable
{
	private static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json");

	/// <summary>
	/// No config server (the default between tests) unless a test serves one before its launch: the
	/// download fails at once and the game keeps its defaults (or its cache).
	/// </summary>
	[ModuleInitializer]
	public static void NoConfigServer()
	{
		Environment.SetEnvironmentVariable("WWW_URL_REWRITE", "https://games.example/=" + Path.Combine(Path.GetTempPath(), "no-config-server"));
	}

	public TestGame(params string[] buildFlags)
	{
		File.Delete(PrefsFile);
		Launch(buildFlags);
	}

	/// <summary>
	/// Quits and starts the game again on the same PlayerPrefs.
	/// </summary>
	public void Relaunch(params string[] buildFlags)
	{
		Launch(buildFlags);
	}

	private static void Launch(string[] buildFlags)
	{
		UnityHost.Reset();
		// A fresh process would start without a store connection, a banner or a signed-in player.
		foreach (var name in new[] { "storeController", "storeExtensionProvider" })
			typeof(InAppManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		AppodealAds.Unity.Api.Appodeal.BannerVisible = false;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		PlayerPrefs.FilePath = PrefsFile;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.QuitRequested = false;
		UnityEngine.Random.InitState(1);
		Host.Launch(buildFlags);
	}

	/// <summary>
	/// Runs example commands and returns what they printed.
	/// </summary>
	public string Run(params string[] commands)
	{
		return RunPlayer.Do(commands);
	}

	public static T Get<T>() where T : MonoBehaviour
	{
		return Singleton<T>.Instance;
	}

	public void Dispose()
	{
		UnityHost.Reset();
		File.Delete(PrefsFile);
		NoConfigServer();
	}
}
