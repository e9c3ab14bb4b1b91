/*
 * Tests the scene configuration model in two forms: the versioned SPPConfig tree, read from a JSON
 * document holding a version and one project, and the SPPProject tree, which adds ids, timestamps
 * and project-wide switches. Small string builders assemble the JSON, so every node, resource
 * group and file entry shares the same fixed ids, timestamps and transforms, and the assertions
 * rely on those values. Each parse test reads the text, writes it back with ToJson, parses that
 * output again and requires the two outputs to match before it checks typed fields. Other tests
 * cover rejected versions and bundles, defaults for missing keys, and how a video picks its
 * resolution from the screen size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DraveRix;
using Xunit;

// The scene config model (SPPConfig with its _Ver0_0_1 classes, SPPProject and its parts).
public class ConfigModelTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so resetting the engine here gives each test a
	/// fresh engine state.
	/// </summary>
	public ConfigModelTests()
	{
		UnityEngine.Engine.Reset();
	}

	/// <summary>
	/// One file entry: size, md5 ("m" plus the id) and timestamp are given as strings, and there is
	/// no hash key, so the parsed Hash is expected to be empty and Size the number 2048.
	/// </summary>
	static string FileJson(string id, string url)
	{
		return "{\"type\":\"video\",\"id\":\"" + id + "\",\"fileName\":\"" + id + ".mp4\",\"size\":\"2048\",\"md5\":\"m" + id + "\",\"url\":\"" + url + "\",\"timestamp\":\"7\"}";
	}

	/// <summary>
	/// A resource group with the fixed id "12" and no name; resources is the inside of the JSON
	/// object, so several Res entries are joined with commas.
	/// </summary>
	static string Group(string type, string resources)
	{
		return "{\"type\":\"" + type + "\",\"id\":\"12\",\"timestamp\":\"5\",\"resources\":{" + resources + "}}";
	}

	/// <summary>
	/// One resource keyed by key, whose id is the key and whose name is "r" plus the key; extra is
	/// pasted after the timestamp, so it must be empty or start with a comma.
	/// </summary>
	static string Res(string key, string type, string extra)
	{
		return "\"" + key + "\":{\"type\":\"" + type + "\",\"id\":\"" + key + "\",\"name\":\"r" + key + "\",\"timestamp\":\"6\"" + extra + "}";
	}

	// An asset bundle's "android" resource carrying an SPPABConfig with one video asset.
	static readonly string BundleGroup = Group("assetBundle", Res("android", "assetBundle",
		",\"files\":[" + FileJson("ab", "http://h/ab") + "],\"config\":[{\"version\":\"1\",\"assets\":[{\"assetBundleSubResourceId\":\"9\",\"resourceType\":\"video\",\"resource\":{\"resourceGroup\":"
		+ Group("video", Res("high", "video", "")) + "}}]}]") + "," + Res("ios", "assetBundle", ""));

	/// <summary>
	/// An SPPConfig node with an identity quaternion, position 1,2,3 and scale 2,2,2; extra must be
	/// empty or start with a comma.
	/// </summary>
	static string Node(string type, string name, string extra)
	{
		return "{\"type\":\"" + type + "\",\"name\":\"" + name + "\",\"position\":[1,2,3],\"quaternion\":[0,0,0,1],\"scale\":[2,2,2]" + extra + "}";
	}

	/// <summary>
	/// Wraps nodes in a document with the given version and one project "P" holding one chapter
	/// "C1", whose marker width, height and scale are 4, 3 and 2, given as strings.
	/// </summary>
	static string Sppc(string version, string nodes)
	{
		return "{\"version\":\"" + version + "\",\"project\":{\"name\":\"P\",\"chapters\":[{\"name\":\"C1\",\"marker\":{\"width\":\"4\",\"height\":\"3\",\"scale\":\"2\"},\"nodes\":[" + nodes + "]}]}}";
	}

	[Fact]
	public void SppcWithEveryNodeTypeParsesAndRoundTrips()
	{
		string text = Node("text", "T", ",\"resourceGroup\":" + Group("text", Res("zh", "text", ",\"text\":42")));
		// This image node is used three times: under the video, as a top-level node and as the
		// button's background.
		string image = Node("image", "I", ",\"resourceGroup\":" + Group("image", Res("main", "image", ",\"files\":[" + FileJson("i", "http://h/i.png") + "]")));
		// The video is written by hand because it gives "rotation" as Euler angles instead of
		// "quaternion", with autoPlay "0" and loopCount "1".
		string nodes = string.Join(",",
			"{\"type\":\"video\",\"name\":\"V\",\"position\":[0,0,0],\"rotation\":[0,90,0],\"scale\":[1,1,1],\"autoPlay\":\"0\",\"loopCount\":\"1\",\"resourceGroup\":"
				+ Group("video", Res("high", "video", ",\"files\":[" + FileJson("v", "http://h/v.mp4") + "]")) + ",\"subNodes\":[" + image + "]}",
			Node("model", "M", ",\"resourceGroup\":" + Group("model3d", Res("spm", "model3d", ""))),
			Node("assetBundle", "B", ",\"resourceGroup\":" + BundleGroup),
			image,
			Node("audio", "A", ",\"autoPlay\":\"1\",\"loopCount\":\"0\",\"resourceGroup\":" + Group("audio", Res("mp3", "audio", ""))),
			text,
			Node("button", "Btn", ",\"subtype\":\"urlButton\",\"width\":\"2.5\",\"height\":\"1\",\"url\":\"http://u\",\"tel\":\"123\",\"background\":" + image + ",\"text\":" + text));

		// The input is not compared with the output, because its form differs (Euler rotation,
		// numeric text); only the first and second written forms must be equal.
		SPPConfig first = SPPConfig.Parse(Sppc("1.4.2", nodes));
		string json = first.ToJson();
		SPPConfig config = SPPConfig.Parse(json);
		Assert.Equal(json, config.ToJson());

		Assert.Equal("1.4.2", config.Version);
		SPPProject_Ver0_0_1 project = config.Project_Ver0_0_1;
		Assert.Equal("P", project.Name);
		SPPChapter_Ver0_0_1 chapter = Assert.Single(project.Chapters);
		Assert.Equal(new float[] { 4, 3, 2 }, new[] { chapter.MarkerWidth, chapter.MarkerHeight, chapter.MarkerScale });
		// Top-level order follows the join order; the image nested under the video does not appear
		// in this list.
		Assert.Equal(new[] { ResourceType.Video, ResourceType.Model3D, ResourceType.AssetBundle, ResourceType.Image, ResourceType.Audio, ResourceType.Text, ResourceType.Button },
			chapter.Nodes.ConvertAll(n => n.Type));

		var video = Assert.IsType<SPPVideo_Ver0_0_1>(chapter.Nodes[0]);
		Assert.False(video.IsAutoPlay);
		Assert.True(video.IsLoop);
		// "rotation" is read as Euler degrees and written back as a quaternion.
		Assert.Equal(0.7071f, video.Rotation.y, 3);
		// A 90° turn about y is the quaternion (0, sin 45°, 0, cos 45°), so y and w are both about
		// 0.7071, compared to three decimals.
		Assert.Equal(0.7071f, video.Rotation.w, 3);
		RemoteFileInfo file = Assert.Single(video.ResGroup.GetResourceInfo("high").Files);
		Assert.Equal(new object[] { "v.mp4", 2048, "mv", "", "http://h/v.mp4" }, new object[] { file.FileName, file.Size, file.Md5, file.Hash, file.Url });
		Assert.Equal(ResourceType.Image, Assert.IsType<SPPImage_Ver0_0_1>(Assert.Single(video.SubNodes)).Type);

		var model = Assert.IsType<SPPModel_Ver0_0_1>(chapter.Nodes[1]);
		Assert.Equal(new UnityEngine.Vector3(1, 2, 3), model.Position);
		Assert.Equal(new UnityEngine.Vector3(2, 2, 2), model.Scale);
		// Without "name" a group is named by its type and id.
		Assert.Equal("Model3D12", model.ResGroup.Name);

		var bundle = Assert.IsType<SPPAssetBundle_Ver0_0_1>(chapter.Nodes[2]);
		// Bundle assets are keyed by their assetBundleSubResourceId, "9" here, and each asset's
		// own resource group is parsed into Resources.
		SPPABConfig.ResourceInfo asset = bundle.ABConfig.ResourceInfoDict["9"];
		Assert.Equal(ResourceType.Video, asset.ResourcesType);
		Assert.Equal("rhigh", Assert.Single(asset.Resources).GetResourceInfo("high").Name);

		var audio = Assert.IsType<SPPAudio_Ver0_0_1>(chapter.Nodes[4]);
		Assert.True(audio.IsAutoPlay);
		Assert.False(audio.IsLoop);

		// A numeric text value is kept as its digits.
		Assert.Equal("42", Assert.IsType<SPPText_Ver0_0_1>(chapter.Nodes[5]).ResGroup.GetResourceInfo("zh").Text);

		var button = Assert.IsType<SPPButton_Ver0_0_1>(chapter.Nodes[6]);
		Assert.Equal(SPPButton_Ver0_0_1.BtnSubtype.UrlButton, button.SubType);
		Assert.Equal(2.5f, button.BtnWidth);
		Assert.Equal("http://u", button.URL);
		// A URL button keeps only its URL: the "tel" given in the JSON is expected to be dropped.
		Assert.Null(button.Tel);
		// Background and text are whole nodes, the image and text built above, read back under
		// their own names.
		Assert.Equal("I", button.Background.Name);
		Assert.Equal("T", button.Text.Name);
	}

	[Fact]
	public void SppcMajorVersionAboveOneThrows()
	{
		string node = Node("image", "I", ",\"resourceGroup\":" + Group("image", Res("main", "image", "")));
		// A version below 1 parses, and a major version above 1 is refused; Assert.Throws matches
		// the exact type, so the parser must throw a plain Exception and not a subclass.
		Assert.Single(SPPConfig.Parse(Sppc("0.0.1", node)).Project_Ver0_0_1.Chapters[0].Nodes);
		Assert.Throws<Exception>(() => SPPConfig.Parse(Sppc("2.0.0", node)));
	}

	[Fact]
	public void BundleWithoutPlatformResourceOrResourcesThrowsBundleInvalid()
	{
		// The bundle group needs its "android" resource: a group with only "ios", one whose
		// resources is null and one with no resources key are all rejected with
		// BundleInvalidException.
		string iosOnly = Node("assetBundle", "B", ",\"resourceGroup\":" + Group("assetBundle", Res("ios", "assetBundle", "")));
		Assert.Throws<BundleInvalidException>(() => SPPConfig.Parse(Sppc("1.0.0", iosOnly)));

		string nullResources = Node("assetBundle", "B", ",\"resourceGroup\":{\"type\":\"assetBundle\",\"id\":\"1\",\"timestamp\":\"5\",\"resources\":null}");
		Assert.Throws<BundleInvalidException>(() => SPPConfig.Parse(Sppc("1.0.0", nullResources)));

		string noResources = Node("assetBundle", "B", ",\"resourceGroup\":{\"type\":\"assetBundle\",\"id\":\"1\",\"timestamp\":\"5\"}");
		Assert.Throws<BundleInvalidException>(() => SPPConfig.Parse(Sppc("1.0.0", noResources)));
	}

	/// <summary>
	/// Keys that every SPPProject test needs, with all numbers given as strings; the switches come
	/// back as ints.
	/// </summary>
	const string ProjectHead = "\"id\":\"p1\",\"name\":\"Proj\",\"timestamp\":\"3\",\"targetLostDisplay\":\"1\",\"markerOrientation\":\"2\",\"extendedTracking\":\"1\",\"poseFilter\":\"0\",\"qrCodeGenEnable\":\"1\"";

	/// <summary>
	/// An SPPProject node: unlike Node, it carries an id ("n" plus the name) and a timestamp, and
	/// it gives rotation as Euler angles.
	/// </summary>
	static string ProjectNode(string type, string name, string extra)
	{
		return "{\"type\":\"" + type + "\",\"id\":\"n" + name + "\",\"name\":\"" + name + "\",\"timestamp\":\"4\",\"position\":[1,2,3],\"rotation\":[0,90,0],\"scale\":[1,1,1]" + extra + "}";
	}

	/// <summary>
	/// Every video setting gets a distinct value, so a field read from the wrong key would show;
	/// subNodes is pasted after the group and must be empty or start with a comma.
	/// </summary>
	static string ProjectVideo(string name, string resources, string subNodes)
	{
		return ProjectNode("video", name, ",\"autoPlay\":\"1\",\"autoScale\":\"2\",\"loopCount\":\"3\",\"fullScreenInfo\":{\"enable\":\"1\"},\"transparentInfo\":{\"type\":\"1\"},\"resourceGroup\":"
			+ Group("video", resources) + subNodes);
	}

	[Fact]
	public void SppProjectWithVideoAndBundleChapterParsesAndRoundTrips()
	{
		// Of the three video resources only "low" has a file, so its total size is that file's
		// 2048 bytes.
		string resources = Res("origin", "video", "") + "," + Res("low", "video", ",\"files\":[" + FileJson("l", "http://h/l.mp4") + "]") + "," + Res("high", "video", "");
		string json = "{" + ProjectHead + ",\"customUiEnable\":\"1\",\"assetBundleCenterOnScreenEnable\":\"1\",\"markerScreenProportionType\":\"2\",\"markerScreenProportionValue\":\"0.5\""
			+ ",\"interaction\":{\"draggable\":\"0\",\"scalable\":\"1\",\"rotatable\":\"0\"}"
			+ ",\"trackableInfo\":{\"type\":\"image\",\"width\":\"4.5\",\"height\":\"3\",\"length\":\"0\",\"topDiameter\":\"0\",\"sideLength\":\"0\",\"bottomDiameter\":\"0\"}"
			+ ",\"chapters\":[{\"id\":\"c1\",\"name\":\"C1\",\"timestamp\":\"4\",\"nodes\":["
			+ ProjectVideo("V", resources, ",\"subNodes\":[" + ProjectNode("assetBundle", "Sub", ",\"resourceGroup\":" + BundleGroup) + "]") + ","
			+ ProjectNode("assetBundle", "B", ",\"resourceGroup\":" + BundleGroup) + "]}]}";

		var first = new SPPProject();
		var project = new SPPProject();
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a device whose decimal separator is a comma
		try
		{
			// Both parsing and writing run under that culture, so "4.5" and "0.5" must be read and
			// written the same way on any device; the finally restores the culture even if a parse
			// throws.
			first.Parse(json);
			project.Parse(first.ToJson());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(first.ToJson(), project.ToJson());

		// The array mixes types: TimeStamp stays the string "3", the switches are ints and the
		// marker screen proportion value is the float 0.5.
		Assert.Equal(new object[] { "p1", "Proj", "3", 1, 2, 1, 0, 1, 1, 1, 2, 0.5f, 0, 1, 0 }, new object[] { project.Id, project.Name, project.TimeStamp,
			project.TargetLostDisplay, project.MarkerOrientation, project.ExtendedTracking, project.PoseFilter, project.QRCodeGenEnable, project.CustomUiEnable,
			project.AssetBundleCenterOnScreenEnable, project.MarkerScreenProportionType, project.MarkerScreenProportionValue,
			project.InteractionDraggable, project.InteractionScalable, project.InteractionRotatable });
		Assert.Equal(new object[] { "image", 4.5f, 3f }, new object[] { project.TrackableInfo.Type, project.TrackableInfo.Width, project.TrackableInfo.Height });

		SPPChapter chapter = Assert.Single(project.Chapters);
		Assert.Equal(new object[] { "c1", "C1", "4" }, new object[] { chapter.Id, chapter.Name, chapter.TimeStamp });
		var video = Assert.IsType<SPPVideo>(chapter.Nodes[0]);
		Assert.Equal(new object[] { "nV", "V", 1, 2, 3, 1, 1 }, new object[] { video.Id, video.Name, video.AutoPlay, video.AutoScale, video.LoopCount,
			video.FullScreenInfo.Enable, video.TransparentInfo.Type });
		// This model keeps rotation as the Euler angles it read, unlike SPPVideo_Ver0_0_1, which
		// turns them into a quaternion.
		Assert.Equal(new UnityEngine.Vector3(0, 90, 0), video.Rotation);
		Assert.Equal(2048f, video.ResGroup.GetResourceInfo("low").GetTotalSize());
		// Each sub-node is built from its own type.
		Assert.Equal("Sub", Assert.IsType<SPPAssetBundle>(Assert.Single(video.SubNodes)).Name);

		var bundle = Assert.IsType<SPPAssetBundle>(chapter.Nodes[1]);
		Assert.Equal(ResourceType.Video, bundle.ABConfig.ResourceInfoDict["9"].ResourcesType);
		// The "ios" resource, which has no files or config, is still kept in the group.
		Assert.Equal("rios", bundle.ResGroup.GetResourceInfo("ios").Name);
	}

	[Fact]
	public void SppProjectOptionalKeysTakeTheirDefaults()
	{
		var project = new SPPProject();
		// Only the head keys and one chapter with "nodes": null are given; every other project key
		// is left out.
		project.Parse("{" + ProjectHead + ",\"chapters\":[{\"id\":\"c1\",\"name\":\"C1\",\"timestamp\":\"4\",\"nodes\":null}]}");

		// Missing keys default to 0 for the two enable switches, 1 for the marker screen
		// proportion type and value, and 1 for each interaction switch.
		Assert.Equal(new object[] { 0, 0, 1, 1f, 1, 1, 1 }, new object[] { project.CustomUiEnable, project.AssetBundleCenterOnScreenEnable,
			project.MarkerScreenProportionType, project.MarkerScreenProportionValue, project.InteractionDraggable, project.InteractionScalable, project.InteractionRotatable });
		// A missing trackableInfo is skipped, the chapters still parse.
		Assert.Null(project.TrackableInfo.Type);
		Assert.Empty(Assert.Single(project.Chapters).Nodes);

		// A node without "subNodes" has none; a chapter without "marker" keeps -1 and writes none.
		var node = new SPPVideo();
		node.Parse(ProjectVideo("V", Res("low", "video", ""), ""));
		Assert.Empty(node.SubNodes);
		// SPPChapter_Ver0_0_1.Parse takes an already decoded dictionary, here holding only a name.
		SPPChapter_Ver0_0_1 chapter = SPPChapter_Ver0_0_1.Parse(new Dictionary<string, object> { { "name", "C" } });
		Assert.Equal(-1, chapter.MarkerWidth);
		Assert.False(chapter.ToDict().ContainsKey("marker"));
	}

	[Fact]
	public void VideoPicksTheKeyForTheScreenSizeThenAnyConvertedVideo()
	{
		// The screen size is read from these environment variables; the old values are saved and
		// set back in finally, and setting null removes a variable that was unset before.
		string oldWidth = Environment.GetEnvironmentVariable("SCREEN_WIDTH");
		string oldHeight = Environment.GetEnvironmentVariable("SCREEN_HEIGHT");
		try
		{
			var video = new SPPVideo();
			video.Parse(ProjectVideo("V", Res("origin", "video", "") + "," + Res("low", "video", "") + "," + Res("high", "video", ""), ""));
			Environment.SetEnvironmentVariable("SCREEN_WIDTH", "1280");
			Environment.SetEnvironmentVariable("SCREEN_HEIGHT", "720");
			// At 1280 × 720 the "high" resource is picked and at 480 × 320 the "low" one; one
			// parsed video can be asked again after the screen changes.
			Assert.Equal("high", video.GetOptimalVideoResInfo().Id);
			Environment.SetEnvironmentVariable("SCREEN_WIDTH", "480");
			Environment.SetEnvironmentVariable("SCREEN_HEIGHT", "320");
			Assert.Equal("low", video.GetOptimalVideoResInfo().Id);

			// Without the screen's key: the first converted video, never "origin" or another type.
			var other = new SPPVideo();
			other.Parse(ProjectVideo("V", Res("origin", "video", "") + "," + Res("cover", "image", "") + "," + Res("mid", "video", ""), ""));
			Assert.Equal("mid", other.GetOptimalVideoResInfo().Id);
			var none = new SPPVideo();
			none.Parse(ProjectVideo("V", Res("origin", "video", ""), ""));
			Assert.Null(none.GetOptimalVideoResInfo());
		}
		finally
		{
			Environment.SetEnvironmentVariable("SCREEN_WIDTH", oldWidth);
			Environment.SetEnvironmentVariable("SCREEN_HEIGHT", oldHeight);
		}
	}
}
