/*
 * Tests for data set bookkeeping, cloud visual search and camera focus, each in a scene of one
 * GameObject carrying MetaioCallbackManager and the component under test. The constructor resets
 * the engine, creates a temp folder with a cvs subfolder, points UNITY_DATA_PATH and
 * METAIO_CVS_DIR into it and clears ANDROID_CONTINUOUS_FOCUS. Set records each variable's first
 * value so that Dispose can restore it, and Dispose also puts back the console if CaptureOutput
 * replaced it. Patterns point at small generated PNGs, the camera is told which file it sees, and
 * Engine.Frame delivers the resulting tracking and search events. Focus calls appear as console
 * lines, which Count tallies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DraveRix;
using metaio;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// AR tracking: a scene of MetaioCallbackManager and the component under test, the
// metaio stand-in's camera pointed at image files.
public class TrackingTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "tracking-tests-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Value of each variable before its first Set, null when it was unset.
	/// </summary>
	readonly Dictionary<string, string> savedSettings = new Dictionary<string, string>();
	/// <summary>
	/// Stays null unless CaptureOutput ran, and only then does Dispose restore the console.
	/// </summary>
	TextWriter savedOut;

	public TrackingTests()
	{
		Engine.Reset();
		Directory.CreateDirectory(Path.Combine(dir, "cvs"));
		Set("UNITY_DATA_PATH", Path.Combine(dir, "data"));
		Set("METAIO_CVS_DIR", Path.Combine(dir, "cvs"));
		Set("ANDROID_CONTINUOUS_FOCUS", null);
	}

	public void Dispose()
	{
		if (savedOut != null)
			Console.SetOut(savedOut);
		Engine.Reset();
		foreach (var setting in savedSettings)
			Environment.SetEnvironmentVariable(setting.Key, setting.Value);
		Directory.Delete(dir, true);
	}

	void Set(string name, string value)
	{
		// Only the first Set of a name records it, so the focus test setting
		// ANDROID_CONTINUOUS_FOCUS a second time still restores the value from before the
		// constructor.
		if (!savedSettings.ContainsKey(name))
			savedSettings[name] = Environment.GetEnvironmentVariable(name);
		Environment.SetEnvironmentVariable(name, value);
	}

	StringWriter CaptureOutput()
	{
		savedOut = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		return output;
	}

	static int Count(StringWriter output, string text)
	{
		// Splitting yields one more piece than there are occurrences: "xAyA" split on "A" gives
		// "x", "y" and "", so 2.
		return output.ToString().Split(text).Length - 1;
	}

	/// <summary>
	/// Both components sit on the same GameObject named Main, MetaioCallbackManager added first.
	/// </summary>
	static T Scene<T>() where T : Component
	{
		var main = new GameObject("Main");
		main.AddComponent<MetaioCallbackManager>();
		return main.AddComponent<T>();
	}

	// An 8x6 PNG whose pixels depend on seed.
	string Image(string path, int seed)
	{
		path = Path.Combine(dir, path);
		// 3 bytes per pixel for 8x6 RGB, and each byte wraps modulo 256; seed 2 gives i*14+2, so
		// bytes 2, 16, 30 and on.
		var pixels = new byte[8 * 6 * 3];
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = (byte)(i * seed * 7 + seed);
		using (var stream = File.Create(path))
			new ImageWriter().WritePng(pixels, 8, 6, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
		return path;
	}

	static MetaioPattern Pattern(string id, string path = null)
	{
		// Without a path the pattern names a file that does not exist, so only patterns built on
		// Image files can load; 8x6 matches those images.
		return new MetaioPattern { Id = id, Path = path ?? "/nonexistent/" + id + ".png", Size = 100, Thresh = 0.6f, Width = 8, Height = 6 };
	}

	static MetaioPattern[] Patterns(params string[] ids)
	{
		return ids.Select(id => Pattern(id)).ToArray();
	}

	static string Ids(MetaioPattern[] patterns)
	{
		return string.Join(",", patterns.Select(p => p.Id));
	}

	[Fact]
	public void DataSetManager_KeepsConstOverLocalAndCloud_MovesReaddedToEnd_TrimsToCapButNotWithinABatch()
	{
		var manager = Scene<DataSetManager>();
		manager.MaxLocalPatternNumber = 2;

		// MaxLocalPatternNumber is 2, and a and c become const after they were already added to
		// local and cloud.
		manager.AddLocalDataSets(Patterns("a", "b"));
		manager.AddCloudDataSets(Patterns("c"));
		manager.AddConstDataSets(Patterns("a", "c"));
		manager.AddLocalDataSets(Patterns("c", "d"));
		manager.AddCloudDataSets(Patterns("d", "e"));
		manager.AddLocalDataSets(Patterns("b"));
		// Const first, then local, then cloud, each id once: a and c appear only as const, d only
		// in local though also sent to cloud, and b, added to local again, moves behind d.
		Assert.Equal("a,c,d,b,e", Ids(manager.GetAllDataSets()));

		// A batch of three stays whole though it exceeds the cap of 2, and it pushes out the
		// earlier d and b.
		manager.AddLocalDataSets(Patterns("f", "g", "h"));
		Assert.Equal("a,c,f,g,h,e", Ids(manager.GetAllDataSets()));
		// The next single add trims local back to the cap, keeping the newest two, h and i.
		manager.AddLocalDataSets(Patterns("i"));
		Assert.Equal("a,c,h,i,e", Ids(manager.GetAllDataSets()));

		// a stays because it is const; i leaves local and e leaves cloud.
		manager.RemoveDataSets(Patterns("a", "i", "e"));
		Assert.Equal("a,c,h", Ids(manager.GetAllDataSets()));
	}

	[Fact]
	public void DataSetManager_LoadAllDataSets_ReportsACosIdAPattern_AndTheCameraTracksThem()
	{
		var manager = Scene<DataSetManager>();
		DataSetManager.LoadDataSetCompleteEventArgs loaded = null;
		manager.LoadDataSetCompleteEvent += (sender, args) => loaded = (DataSetManager.LoadDataSetCompleteEventArgs)args;
		var tracking = new List<string>();
		MetaioCallbackManager.Instance.TrackingEvent += (sender, args) => {
			var e = (MetaioCallbackManager.TrackingEventArgs)args;
			tracking.Add((e.IsTracking ? "found " : "lost ") + e.CosId);
		};
		// Distinct seeds make the three images differ, so each pattern can be told apart by the
		// camera.
		var local = Pattern("local", Image("local.png", 2));
		var constant = Pattern("const", Image("const.png", 3));
		var cloud = Pattern("cloud", Image("cloud.png", 5));
		manager.AddCloudDataSets(new[] { cloud });
		manager.AddLocalDataSets(new[] { local });
		manager.AddConstDataSets(new[] { constant });

		// The handler sees loaded set before LoadAllDataSets returns, so no frame is needed before
		// the asserts.
		manager.LoadAllDataSets();

		// Cos ids count from 1 in the order const, local, cloud, though the sets were added in the
		// reverse order.
		Assert.True(loaded.IsSuccess);
		Assert.Equal(1, loaded.PatternCosIdDic[constant]);
		Assert.Equal(2, loaded.PatternCosIdDic[local]);
		Assert.Equal(3, loaded.PatternCosIdDic[cloud]);
		Assert.Equal(new[] { constant, local, cloud }, manager.GetLoadedDataSets());

		// Each frame, the image the camera shows decides what is tracked: a switch reports the old
		// id lost before the new one found, and a null image ends tracking.
		MetaioSDKUnity.SetCameraImage(local.Path);
		Engine.Frame();
		MetaioSDKUnity.SetCameraImage(cloud.Path);
		Engine.Frame();
		MetaioSDKUnity.SetCameraImage(null);
		Engine.Frame();
		Assert.Equal(new[] { "found 2", "lost 2", "found 3", "lost 3" }, tracking);
	}

	[Fact]
	public void DataSetManager_LoadAllDataSets_FailsWhenNoPatternImageExists()
	{
		var manager = Scene<DataSetManager>();
		var results = new List<DataSetManager.LoadDataSetCompleteEventArgs>();
		manager.LoadDataSetCompleteEvent += (sender, args) => results.Add((DataSetManager.LoadDataSetCompleteEventArgs)args);
		manager.AddConstDataSets(new[] { Pattern("shown", Image("shown.png", 2)) });
		manager.LoadAllDataSets();
		// Once the file is deleted, neither shown nor missing, whose default path does not exist,
		// has an image left.
		File.Delete(Path.Combine(dir, "shown.png"));
		manager.AddLocalDataSets(Patterns("missing"));

		manager.LoadAllDataSets();

		Assert.True(results[0].IsSuccess);
		Assert.False(results[1].IsSuccess);
		Assert.Null(results[1].PatternCosIdDic);
		// After a failed load nothing counts as loaded, not even the set from the earlier success.
		Assert.Empty(manager.GetLoadedDataSets());
	}

	/// <summary>
	/// Two images with JSON metadata go into the cvs folder named by METAIO_CVS_DIR, the camera
	/// shows poster before the manager exists, and one frame runs before the list of search results
	/// is returned.
	/// </summary>
	List<CloudTargetManager.FoundCloudTargetEventArgs> CloudScene(out CloudTargetManager manager)
	{
		var poster = Image("cvs/poster.png", 3);
		File.WriteAllText(Path.Combine(dir, "cvs/poster.json"), "{\"version\":\"0.0.1\",\"project\":{\"name\":\"Poster\"}}");
		Image("cvs/other.png", 4);
		File.WriteAllText(Path.Combine(dir, "cvs/other.json"), "{\"version\":\"0.0.1\",\"project\":{\"name\":\"Other\"}}");
		MetaioSDKUnity.SetCameraImage(poster);
		manager = Scene<CloudTargetManager>();
		var found = new List<CloudTargetManager.FoundCloudTargetEventArgs>();
		manager.VisualSearchResultEvent += (sender, args) => found.Add((CloudTargetManager.FoundCloudTargetEventArgs)args);
		Engine.Frame();
		return found;
	}

	/// <summary>
	/// At most 400 frames about 1 ms apart, with no assertion of its own, so a condition never
	/// reached shows up as a failure in the caller's asserts.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
	}

	[Fact]
	public void CloudTargetManager_SavesTheFoundImageOnce_ParsesItsMetadata_AndReusesTheFirstResult()
	{
		var found = CloudScene(out var manager);

		manager.RequestCloudSearch(true);
		RunUntil(() => found.Count > 0);

		var pattern = found[0].Pattern;
		Assert.Equal("poster", pattern.Id);
		// The found image is saved as poster.bmp under persistentDataPath, and its decoded pixels
		// must equal those of the source PNG.
		Assert.Equal(Path.Combine(Application.persistentDataPath, "poster.bmp"), pattern.Path);
		Assert.Equal(new[] { 8, 6 }, new[] { pattern.Width, pattern.Height });
		var png = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(dir, "cvs/poster.png")), StbImageSharp.ColorComponents.RedGreenBlue);
		var bmp = ImageResult.FromMemory(File.ReadAllBytes(pattern.Path), StbImageSharp.ColorComponents.RedGreenBlue);
		Assert.Equal(png.Data, bmp.Data);
		Assert.Equal("Poster", found[0].SppConfig.Project_Ver0_0_1.Name);
		// The write time is kept to show that the second result does not write the file again.
		var written = File.GetLastWriteTimeUtc(pattern.Path);

		RunUntil(() => found.Count > 1);

		// Later results for the same target reuse the first result's pattern and config objects.
		Assert.Same(pattern, found[1].Pattern);
		Assert.Same(found[0].SppConfig, found[1].SppConfig);
		Assert.Equal(written, File.GetLastWriteTimeUtc(pattern.Path));
	}

	[Fact]
	public void CloudTargetManager_StopCloudSearch_DropsLaterResults()
	{
		var found = CloudScene(out var manager);
		int answers = 0;
		// Counts found answers at MetaioCallbackManager, below CloudTargetManager.
		MetaioCallbackManager.Instance.VisualSearchResultEvent += (sender, args) => {
			if (((MetaioCallbackManager.VisualSearchResultEventArgs)args).IsFound)
				answers++;
		};

		manager.RequestCloudSearch(true);
		Engine.Frame();
		// One answer arrives from the frame before the stop, yet CloudTargetManager then raises no
		// event and saves no BMP.
		manager.StopCloudSearch();
		Engine.Run(4);

		Assert.Equal(1, answers);
		Assert.Empty(found);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "poster.bmp")));
	}

	[Fact]
	public void FocusController_StartsContinuousAutofocusOnSDKReady()
	{
		// With this set, continuous focus is accepted, so the controller asks for it once and
		// never triggers single focus.
		Set("ANDROID_CONTINUOUS_FOCUS", "1");
		var output = CaptureOutput();
		Scene<FocusController>();

		Engine.Run(4);

		// The "(" matches call lines only.
		Assert.Equal(1, Count(output, "UIPlugin.setFocusModeContinuousAuto("));
		Assert.Equal(0, Count(output, "UIPlugin.triggerAutoFocus("));
	}

	[Fact]
	public void FocusController_TriggersAFocusEvery3Seconds_WhereContinuousIsRefused_StopsOnPauseAndRestartsOnResume()
	{
		var output = CaptureOutput();
		Scene<FocusController>();

		// Three triggers in seven seconds at three-second steps means the first comes at the
		// start, then at 3 and 6 s.
		Engine.Run(7);
		Assert.Equal(3, Count(output, "UIPlugin.triggerAutoFocus("));

		// While paused the count stays at 3 over another seven seconds.
		Engine.Pause(true);
		Engine.Run(7);
		Assert.Equal(3, Count(output, "UIPlugin.triggerAutoFocus("));

		// Resuming triggers a focus on the very next frame instead of after a new three seconds.
		Engine.Pause(false);
		Engine.Frame();
		Assert.Equal(4, Count(output, "UIPlugin.triggerAutoFocus("));
	}
}
