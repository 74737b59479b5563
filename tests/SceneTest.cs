using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program as a fresh install: the scene built by the host, woken and run
/// one frame, with PlayerPrefs in a new folder. Frames run on simulated time.
/// </summary>
public abstract class SceneTest : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "hexgame-test-" + Guid.NewGuid().ToString("N"));

	protected SceneTest()
	{
		EngineLoop.Reset();
		// The store connection, the build settings and the drag are process-wide statics that
		// outlive a scene, as in the engine; each test starts as a new process would.
		foreach (string name in new[] { "storeController", "storeExtensionProvider" })
		{
			typeof(InAppController).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		typeof(BuildConfigurator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(RecomendationPopup).GetField("serverConfigDO", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		BoardHex.draggingHex = null;
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
		LocalNotifications.Scheduled.Clear();
		LocalNotifications.OpenedFromId = 0;
		CloudSave.Sent.Clear();
		BeforeStart(folder);
		SceneBuilder.Build();
		EngineLoop.Frame(Driver.FrameTime);
	}

	/// <summary>Files a test lays in the data folder before the program starts.</summary>
	protected virtual void BeforeStart(string folder)
	{
	}

	protected static void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Driver.Execute(command);
		}
	}

	protected static string Screen
	{
		get { return Driver.Describe(); }
	}

	protected static T Inst<T>() where T : MonoBehaviour
	{
		return Singleton<T>.inst;
	}

	/// <summary>Quits and starts the program again on the same data folder.</summary>
	protected static void Restart(Action configure = null)
	{
		Do("quit");
		Assert.Empty(EngineLoop.Exceptions);
		EngineLoop.Reset();
		SceneBuilder.Build(configure);
		EngineLoop.Frame(Driver.FrameTime);
	}

	/// <summary>The shown level button of that title (boss buttons show no number to press by).</summary>
	protected static LevelView Level(string title)
	{
		return Resources.FindObjectsOfTypeAll<LevelView>().First(l => l.gameObject.activeInHierarchy && l.GetLevelItemInfo().title == title);
	}

	/// <summary>Runs frames until the server config's subscribers are told (the fetch fails here).</summary>
	protected static void AwaitConfig()
	{
		bool told = false;
		Inst<ServerConfig>().SubscribeForLoadData(() => told = true);
		for (int i = 0; i < 600 && !told; i++) { Thread.Sleep(25); Do("wait 0.02"); }
		Assert.True(told);
	}

	/// <summary>Plays level 1-1 from the main menu to its finish.</summary>
	protected static void PlayFirstLevel()
	{
		Do("press MainMenu ShowPacks", "press PackView:pack1 ShowPack", "press LevelView:1 PlayLevel", "touch 10 10", "release", "wait 1", "drag 0 1", "wait 3");
	}

	public void Dispose()
	{
		Assert.Empty(EngineLoop.Exceptions);
		EngineLoop.Reset();
		Directory.Delete(folder, true);
	}
}
