using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraveRix;
using UnityEngine;
using Xunit;

// The app on the scene that the start (examples/Scene) builds, driven as the native side
// drives it: messages to NativeMessageReceiver, key presses, what the camera sees. The native side's
// calls are read from what its stand-ins print.
public class AppCoreTests : IDisposable
{
	/// <summary>
	/// Found once, on first use of the class, and shared by every test.
	/// </summary>
	static readonly string Scenes = FindScenes();
	/// <summary>
	/// Used both as the invitation code the tests submit and as the scene id cached in PlayerPrefs.
	/// </summary>
	const string Invitation = "20160801";

	readonly string dataPath = Path.Combine(Path.GetTempPath(), "appcore-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Holds each variable's value from before the test. Set records only the first value it
	/// replaces, so a variable set several times still gets its original back in Dispose.
	/// </summary>
	readonly Dictionary<string, string> saved = new Dictionary<string, string>();
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Every build-finished event in arrival order, so built[1] is the second content built.
	/// </summary>
	readonly List<SPPProjectBuildFinishedEventArgs> built = new List<SPPProjectBuildFinishedEventArgs>();

	public AppCoreTests()
	{
		Engine.Reset();
		Set("UNITY_DATA_PATH", dataPath);
		// {0} is filled with a scene id, so each id maps to a JSON file in the scenes folder.
		Set("SCENE_CONFIG_URL", "file://" + Scenes + "/{0}.json");
		// Model and CPU frequency start unset; only the resolution test gives them values.
		Set("ANDROID_PHONE_MODEL", null);
		Set("ANDROID_CPU_MAX_FREQ", null);
		Console.SetOut(output);
		// Registered for the test's life and unregistered in Dispose, so events from a later test
		// never land in this instance's list.
		EventCentral.UI.Register(BuildListener);
	}

	public void Dispose()
	{
		EventCentral.UI.Unregister(BuildListener);
		Engine.Reset();
		Console.SetOut(console);
		foreach (var setting in saved)
			Environment.SetEnvironmentVariable(setting.Key, setting.Value);
		Directory.Delete(dataPath, true);
	}

	bool BuildListener(EventBusArgs args)
	{
		if (args is SPPProjectBuildFinishedEventArgs)
			built.Add((SPPProjectBuildFinishedEventArgs)args);
		return false;
	}

	void Set(string name, string value)
	{
		if (!saved.ContainsKey(name))
			saved[name] = Environment.GetEnvironmentVariable(name);
		Environment.SetEnvironmentVariable(name, value);
	}

	static string FindScenes()
	{
		// Walks up from the test binaries' folder until one holds stubs/scenes. If none does, the
		// walk reaches the root, GetDirectoryName returns null and Path.Combine throws.
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "stubs", "scenes")))
			dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "stubs", "scenes");
	}

	// The app starts as the start builds it; its scenes load over the next frames.
	static void StartApp()
	{
		// BuildScene only sets the scene up; half a second of frames lets the scene configs load
		// and their patterns register.
		Scene.Program.BuildScene();
		Engine.Run(0.5f);
	}

	static void Native(string method, string arg)
	{
		// Acts like the native side's message to Unity: the named receiver object gets the method
		// name and argument, then half a second of frames lets the app react.
		GameObject.Find("NativeMessageReceiver").SendMessage(method, arg);
		Engine.Run(0.5f);
	}

	// The metaio stand-in tells what the camera sees at the end of the next frame.
	static void See(string image)
	{
		// A null image means the camera sees nothing, which is how a tracked target gets lost.
		metaio.MetaioSDKUnity.SetCameraImage(image == null ? null : Path.Combine(Scenes, image));
		Engine.Run(0.2f);
	}

	string Printed()
	{
		string text = output.ToString();
		// Clearing the buffer makes the next call return only newer output.
		output.GetStringBuilder().Clear();
		return text;
	}

	static string[] LoadedPatterns()
	{
		// Pattern ids come back in load order, and the tests compare them as ordered arrays.
		return DataSetManager.Instance.GetLoadedDataSets().Select(pattern => pattern.Id).ToArray();
	}

	static Transform VideoNode(SPPProjectBuildFinishedEventArgs content)
	{
		// The first node of the first chapter, which in the test scenes carries the video.
		return content.ProjectBehaviour.Chapters[0].NodeObjects.Values.First().transform;
	}

	static VideoPlayer Player(SPPProjectBuildFinishedEventArgs content)
	{
		// The VideoPlayer sits on the node's first child.
		return VideoNode(content).GetChild(0).GetComponent<VideoPlayer>();
	}

	static bool Shown(SPPProjectBuildFinishedEventArgs content)
	{
		// activeInHierarchy makes the chapter count as hidden when it or any parent is inactive.
		return content.ProjectBehaviour.Chapters[0].gameObject.activeInHierarchy;
	}

	[Fact]
	public void StartUpLoadsTheBuiltInSceneAsConstAndTheCachedOneAsLocal()
	{
		// The cache string is a dash followed by a scene id; this one holds the invitation scene.
		PlayerPrefs.SetString("ARSceneCache", "-" + Invitation);

		StartApp();

		// const patterns come before local ones
		Assert.Equal(new[] { "pattern-poster", "pattern-invitation" }, LoadedPatterns());
		// Starting copies the built-in scene's poster image into the data folder.
		Assert.True(File.Exists(Path.Combine(dataPath, "poster.png")));
		string printed = Printed();
		Assert.Contains("[umeng] Analytics.StartWithAppKeyAndChannelId(", printed);
		Assert.Contains("[android] UIPlugin.unityPlayerLoaded()", printed);
		// No error message reaches the native side when both scenes load.
		Assert.DoesNotContain("showMessage", printed);
	}

	[Fact]
	public void SdkReadyPicksTheResolutionByModelElseByCpuTierElseLeavesIt()
	{
		// The model table wins when it knows the phone (1280x720, downsample 2). Otherwise the CPU
		// frequency picks a tier, with 1400000 the boundary between 640x480 and the 480x360 that
		// 1399999 gets. With neither value, the camera is not started.
		var cases = new[]
		{
			new { Model = "MI 4LTE", Freq = "1000000", Started = "1280x720", DownSample = 2u },
			new { Model = "unknown phone", Freq = "2100000", Started = "720x540", DownSample = 1u },
			new { Model = (string)null, Freq = "1400000", Started = "640x480", DownSample = 1u },
			new { Model = (string)null, Freq = "1399999", Started = "480x360", DownSample = 1u },
			new { Model = (string)null, Freq = (string)null, Started = (string)null, DownSample = 1u },
		};
		foreach (var c in cases)
		{
			// Each case restarts from a reset engine; Printed discards the previous case's output
			// first.
			Engine.Reset();
			Set("ANDROID_PHONE_MODEL", c.Model);
			Set("ANDROID_CPU_MAX_FREQ", c.Freq);
			Printed();

			StartApp();

			string printed = Printed();
			if (c.Started == null)
			{
				Assert.DoesNotContain("camera started", printed);
			}
			else
			{
				Assert.Contains("[metaio] camera started at " + c.Started, printed);
				Assert.Equal(c.Started, metaio.MetaioSDKUnity.getCameraList()[0].resolution.ToString());
			}
			// Downsample stays 1 unless the phone model sets it.
			Assert.Equal(c.DownSample, metaio.MetaioSDKUnity.getCameraList()[0].downsample);
		}
	}

	[Fact]
	public void KeysReachTheNativeSide()
	{
		StartApp();
		Printed();

		foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.Backspace, KeyCode.Alpha7 })
		{
			// Each key is pressed and then given a frame, so the app's per-frame key check sees
			// it.
			Engine.KeyDown(key);
			Engine.Frame();
		}

		string printed = Printed();
		Assert.Contains("[android] UIPlugin.backKeyPressed()", printed);
		Assert.Contains("[android] UIPlugin.backspaceKeyPressed()", printed);
		Assert.Contains("[android] UIPlugin.numberKeyPressed(7)", printed);
	}

	[Fact]
	public void UIEventsBecomeNativeCalls()
	{
		StartApp();
		Printed();

		EventCentral.UI.Send(new UIAREventArgs { Event = UIAREvent.ShowNativeUI });
		EventCentral.UI.Send(new UIAREventArgs { Event = UIAREvent.HideNativeUI });
		EventCentral.UI.Send(new UIAREventArgs { Event = UIAREvent.OpenUrl, Args = "http://example.com/a" });
		EventCentral.UI.Send(new UIAREventArgs { Event = UIAREvent.JumpOtherApp, Args = new List<string> { "app://open", "http://example.com/app.apk" } });
		EventCentral.UI.Send(new UIMessageEventArgs { Msg = UIMessage.SceneConfigInvalid });

		// Only lines starting with [android] are kept, in send order, so the check also proves
		// each event becomes exactly one native call. SceneConfigInvalid maps to message 2, the
		// same code a config that is no scene gives in a later test.
		Assert.Equal(new[]
		{
			"[android] UIPlugin.showNativeUI()",
			"[android] UIPlugin.hideNativeUI()",
			"[android] UIPlugin.openInAppBrowser(http://example.com/a)",
			"[android] UIPlugin.openOtherApp(app://open, http://example.com/app.apk)",
			"[android] UIPlugin.showMessage(2)",
		}, Printed().Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("[android]")).ToArray());
	}

	[Fact]
	public void SubmittedInvitationCodeLoadsAsLocalAndIsLoadedAgainOnTheNextStart()
	{
		StartApp();

		// A submitted code is loaded as a local scene after the built-in one.
		Native("SubmitInvitationCode", Invitation);

		Assert.Equal(new[] { "pattern-poster", "pattern-invitation" }, LoadedPatterns());
		See("invitation.png");
		Assert.Contains("[android] UIPlugin.arTargetFound()", Printed());

		// The code outlives Engine.Reset in the cache, so the restarted app loads it again.
		Engine.Reset();
		StartApp();
		Assert.Equal(new[] { "pattern-poster", "pattern-invitation" }, LoadedPatterns());
	}

	[Fact]
	public void NullCodeIsIgnoredAndAFailedSceneSendsItsMessageUnlessItCameFromTheCache()
	{
		// a scene folder with a config that is no scene, and a cached scene that is gone
		string scenes = Path.Combine(dataPath, "scenes");
		Directory.CreateDirectory(scenes);
		File.WriteAllText(Path.Combine(scenes, "broken.json"), "{\"id\":\"broken\"}");
		Set("SCENE_CONFIG_URL", "file://" + scenes + "/{0}.json");
		PlayerPrefs.SetString("ARSceneCache", "-gone");
		StartApp();
		// Exactly one message arrives: the cached scene that is gone fails without sending one,
		// and neither scene loads any pattern.
		Assert.Single(Printed().Split('\n'), line => line.Contains("showMessage"));	// the built-in scene's only
		Assert.Empty(LoadedPatterns());

		// A null code is dropped without any message.
		Native("SubmitInvitationCode", null);
		Assert.DoesNotContain("showMessage", Printed());
		Native("SubmitInvitationCode", "unknown");
		// A code with no config file gives message 1, while a config that is no scene gives
		// message 2.
		Assert.Contains("[android] UIPlugin.showMessage(1)", Printed());
		Native("SubmitInvitationCode", "broken");
		Assert.Contains("[android] UIPlugin.showMessage(2)", Printed());
		// Failed submissions leave the cache as it was.
		Assert.Equal("-gone", PlayerPrefs.GetString("ARSceneCache"));
	}

	[Fact]
	public void ShowARImmediatelyShowsTheContentAtOnce()
	{
		StartApp();
		Printed();

		// No camera sighting is needed: the content is built and shown, its video plays, and the
		// native side hears of a found target.
		Native("ShowARImmediately", Invitation);

		Assert.True(Shown(built.Single()));
		Assert.Equal(VideoPlayer.PlayState.Playing, Player(built.Single()).CurPlayState);
		Assert.Contains("[android] UIPlugin.arTargetFound()", Printed());
	}

	[Fact]
	public void TrackingShowsTheContentAndLosingItHidesItOrKeepsItInUntrackingMode()
	{
		StartApp();
		Native("SubmitInvitationCode", Invitation);
		Printed();

		See("invitation.png");
		var content = built.Single();
		Assert.Equal("Invitation", content.Project.Name);
		Assert.True(Shown(content));
		Assert.Equal(new Vector3(2, 2, 2), VideoNode(content).localScale);
		Assert.Equal(VideoPlayer.PlayState.Playing, Player(content).CurPlayState);
		string printed = Printed();
		Assert.Contains("[android] UIPlugin.arTargetFound()", printed);
		Assert.Contains("[umeng] Analytics.Event(ImageTargetFound)", printed);

		// Losing the invitation target hides its content and reports the loss to the native side
		// and to analytics.
		See(null);
		Assert.False(Shown(content));
		printed = Printed();
		Assert.Contains("[android] UIPlugin.arTargetLost()", printed);
		Assert.Contains("[umeng] Analytics.Event(ImageTargetLost)", printed);

		// the built-in scene's project keeps its content shown when its target is lost
		See("poster.png");
		See(null);
		Assert.True(Shown(built[1]));
		printed = Printed();
		Assert.Contains("[android] UIPlugin.arTargetLostEnableUntrackingMode()", printed);
		Assert.DoesNotContain("arTargetLost()", printed);

		// seen again, the content is not built twice
		See("invitation.png");
		Assert.Equal(2, built.Count);
		Assert.False(Shown(built[1]));
	}

	[Fact]
	public void ResetContentRestoresMovedNodesAndDismissARHidesTheContent()
	{
		StartApp();
		See("poster.png");
		var content = built.Single();
		Transform node = VideoNode(content);
		// The node is moved, scaled and turned away from its starting pose so ResetContent has
		// something to undo.
		node.localPosition = new Vector3(5, 5, 5);
		node.localScale = new Vector3(3, 3, 3);
		node.localRotation = Quaternion.identity;

		Native("ResetContent", "");
		Assert.Equal(Vector3.zero, node.localPosition);
		Assert.Equal(new Vector3(1, 1, 1), node.localScale);
		// The reset rotation is a 90 degree turn about x; only the x component is compared, to
		// four decimal places.
		Assert.Equal(Quaternion.Euler(90, 0, 0).x, node.localRotation.x, 4);

		Native("DismissAR", "");
		// DismissAR hides the content even though the poster was last seen, not lost.
		Assert.False(Shown(content));
	}

	[Fact]
	public void PausePreviewPausesThePlayingVideoAndResumePreviewGoesOn()
	{
		StartApp();
		See("poster.png");
		VideoPlayer player = Player(built.Single());
		// The video plays once its target is seen, so half a second moves it past 0.
		Engine.Run(0.5f);
		int playing = player.GetCurPosition();
		Assert.True(playing > 0);

		// The native PausePreview message freezes the playing video in place.
		Native("PausePreview", "");
		int paused = player.GetCurPosition();
		Engine.Run(0.5f);
		Assert.Equal(paused, player.GetCurPosition());

		Native("ResumePreview", "");
		// The half second of frames inside Native is enough for ResumePreview to move the position
		// on.
		Assert.True(player.GetCurPosition() > paused);
	}

	[Fact]
	public void TakePhotoWritesAScreenSizedJpgAndTellsTheNativeSideItsPath()
	{
		StartApp();
		Printed();

		Native("TakePhoto", "");

		string path = Path.Combine(dataPath, "Screenshot.jpg");
		Assert.Contains("[android] UIPlugin.takePhotoDone(" + path + ")", Printed());
		// The 2x2 size only gives LoadImage a texture to fill; loading replaces it with the
		// decoded image's size.
		Texture2D photo = new Texture2D(2, 2);
		Assert.True(photo.LoadImage(File.ReadAllBytes(path)));
		// The photo must match the current screen size exactly.
		Assert.Equal(new[] { Screen.width, Screen.height }, new[] { photo.width, photo.height });
	}
}
