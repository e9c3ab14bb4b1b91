using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DraveRix;
using UnityEngine;
using Xunit;

// VideoPlayer and ScreenRecorder through the native Android side's stand-ins.
public class AndroidSideTests : IDisposable
{
	/// <summary>
	/// A new GUID-named folder per instance keeps tests from seeing one another's videos or
	/// recordings; Dispose deletes it with everything inside.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "android-side-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// These field initializers run before the constructor body changes the variables, so Dispose
	/// can restore the old values, including SCREEN_WIDTH, which only one test sets.
	/// </summary>
	readonly string oldDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
	readonly string oldWidth = Environment.GetEnvironmentVariable("SCREEN_WIDTH");
	readonly TextWriter oldOut = Console.Out;
	readonly StringWriter output = new StringWriter();

	public AndroidSideTests()
	{
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
		Engine.Reset();
		Console.SetOut(output);
	}

	public void Dispose()
	{
		Console.SetOut(oldOut);
		Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", oldDataPath);
		Environment.SetEnvironmentVariable("SCREEN_WIDTH", oldWidth);
		Directory.Delete(dir, true);
	}

	// A tiny MP4 with only the boxes the player reads: moov { mvhd (time scale 600), trak { tkhd } }.
	string WriteMp4(int width, int height, int milliseconds)
	{
		// Offsets follow a version 0 mvhd body: four bytes of version and flags and two four-byte
		// times come first, so the time scale sits at 12 and the duration at 16.
		byte[] mvhd = new byte[100];
		Put(mvhd, 12, 600);
		// The duration is in time-scale units with integer division: 1000 ms gives 1000 * 600 /
		// 1000 = 600.
		Put(mvhd, 16, milliseconds * 600 / 1000);
		byte[] tkhd = new byte[84];
		// tkhd stores width and height as 16.16 fixed point at offsets 76 and 80, so 640 is
		// written as 640 << 16 = 0x02800000.
		Put(tkhd, 76, width << 16);
		Put(tkhd, 80, height << 16);
		// Every call writes the same file name, so a later call replaces the earlier video.
		string path = Path.Combine(dir, "video.mp4");
		File.WriteAllBytes(path, Box("moov", Box("mvhd", mvhd), Box("trak", Box("tkhd", tkhd))));
		return path;
	}

	static void Put(byte[] data, int at, int value)
	{
		// Writes value big-endian, highest byte first: 600 becomes 00 00 02 58 in data[at] to
		// data[at + 3].
		for (int i = 0; i < 4; i++)
			data[at + i] = (byte)(value >> (24 - 8 * i));
	}

	static byte[] Box(string type, params byte[][] bodies)
	{
		// Four zero bytes hold the place of the size, which is known only after the type and
		// bodies are added.
		List<byte> box = new List<byte>(new byte[4]);
		box.AddRange(Encoding.ASCII.GetBytes(type));
		foreach (byte[] body in bodies)
			box.AddRange(body);
		byte[] bytes = box.ToArray();
		// The size counts the 8-byte header too: an mvhd box with its 100-byte body is 108 bytes.
		// Child boxes are passed in as finished bodies, so nesting is built from the inside out.
		Put(bytes, 0, bytes.Length);
		return bytes;
	}

	static VideoPlayer NewPlayer()
	{
		// The player's native id is later read from this fresh object's name.
		return new GameObject("Video").AddComponent<VideoPlayer>();
	}

	static void AssertNear(int expected, int actual)
	{
		// Positions advance in frame-sized steps, so a measured position may differ from the
		// elapsed time by up to 70 ms either way.
		Assert.InRange(actual, expected - 70, expected + 70);
	}

	[Fact]
	public void VideoAutoplaysToTheEndThenStopsOrLoopsWithTheReachEndEvent()
	{
		VideoPlayer player = NewPlayer();
		int ready = 0, reachedEnd = 0;
		player.VideoReadyEvent += (sender, args) => ready++;
		player.VideoReachEndEvent += (sender, args) => reachedEnd++;
		player.IsAutoPlay = true;
		player.Volume = 0.5f;

		Assert.True(player.Load(WriteMp4(640, 480, 1000)));
		// One frame is enough for the load to finish, the ready event to fire and autoplay to
		// start.
		Engine.Frame();

		Assert.Equal(1, ready);
		Assert.Equal(VideoPlayer.LoadState.LoadSuccess, player.CurLoadState);
		Assert.Equal(VideoPlayer.PlayState.Playing, player.CurPlayState);
		Assert.Equal(1000, player.GetRawVideoLength());
		Assert.Equal(640, player.GetRawVideoWidth());
		Assert.Equal(480, player.GetRawVideoHeight());
		Assert.Equal(0.5f, player.GetVolume());

		// 1.3 s runs past the 1000 ms end; without looping, the player stops there, rewinds to 0
		// and raises the end event once.
		Engine.Run(1.3f);
		Assert.Equal(1, reachedEnd);
		Assert.Equal(VideoPlayer.PlayState.StopAtEnd, player.CurPlayState);
		Assert.Equal(0, player.GetCurPosition());

		player.IsLoop = true;
		player.Play();
		// With looping, reaching 1000 ms raises the event again and playback wraps, so 1300 ms of
		// play leaves the position near 1300 - 1000 = 300.
		Engine.Run(1.3f);
		Assert.Equal(2, reachedEnd);
		Assert.Equal(VideoPlayer.PlayState.Playing, player.CurPlayState);
		AssertNear(300, player.GetCurPosition());
	}

	[Fact]
	public void PauseSeekAndStopMoveThePosition()
	{
		VideoPlayer player = NewPlayer();
		int reachedEnd = 0;
		player.VideoReachEndEvent += (sender, args) => reachedEnd++;
		player.Load(WriteMp4(640, 480, 1000));
		// Without autoplay, a loaded video stays stopped at 0 however many frames run.
		Engine.Run(0.5f);
		Assert.Equal(VideoPlayer.PlayState.Stop, player.CurPlayState);
		Assert.Equal(0, player.GetCurPosition());

		player.Play();
		Engine.Run(0.4f);
		Assert.True(player.Pause());
		int paused = player.GetCurPosition();
		AssertNear(400, paused);
		Engine.Run(0.4f);
		Assert.Equal(paused, player.GetCurPosition());

		// Seeking sets the position at once, without waiting for a frame.
		player.Seek(800);
		Assert.Equal(800, player.GetCurPosition());
		player.Play();
		Engine.Run(0.1f);
		AssertNear(900, player.GetCurPosition());

		Assert.True(player.Stop());
		Assert.Equal(VideoPlayer.PlayState.Stop, player.CurPlayState);
		Assert.Equal(0, player.GetCurPosition());
		// A stopped player no longer advances, so running past the video's end raises no end
		// event.
		Engine.Run(1.3f);
		Assert.Equal(0, reachedEnd);
	}

	// A 640x480 (4:3) video on a 1920x1080 (16:9) target; the size is asked for before the video is ready.
	[Theory]
	[InlineData(VideoPlayer.ScaleMode.DontScale, 0.1f, 0.075f, -1f, 1f)]
	[InlineData(VideoPlayer.ScaleMode.ScaleFit, 0.075f, 0.05625f, -1f, 1f)]
	[InlineData(VideoPlayer.ScaleMode.ScaleFill, 0.1f, 0.05625f, -0.75f, 0.875f)]
	[InlineData(VideoPlayer.ScaleMode.WidthFit, 0.1f, 0.075f, -1f, 1f)]
	[InlineData(VideoPlayer.ScaleMode.HeightFit, 0.075f, 0.05625f, -1f, 1f)]
	public void AutoScaleGivesThePlaneScaleOfEachMode(VideoPlayer.ScaleMode mode, float x, float z, float textureScaleY, float textureOffsetY)
	{
		// Expected numbers: DontScale and WidthFit keep the 4:3 shape at width 0.1 (0.1 by 0.075),
		// and ScaleFit and HeightFit shrink it to 0.075 by 0.05625. ScaleFill takes the target's
		// 16:9 shape (0.1 by 0.05625) and crops the texture instead, showing 0.75 of its height
		// centred, so offset 1 - 0.125 = 0.875 pairs with the negative y scale.
		VideoPlayer player = NewPlayer();
		player.VideoScaleMode = mode;
		player.AutoScale(1920, 1080);
		// The scale request is held until the video is ready and cleared once it has been applied.
		Assert.True(player.IsAutoScale);

		player.Load(WriteMp4(640, 480, 1000));
		Engine.Frame();

		Assert.False(player.IsAutoScale);
		Vector3 scale = player.transform.localScale;
		Assert.Equal(x, scale.x, 1e-5f);
		Assert.Equal(0f, scale.y, 1e-5f);
		Assert.Equal(z, scale.z, 1e-5f);
		Material material = player.GetComponent<MeshRenderer>().material;
		// Texture scale x is -1 in every mode; a negative scale flips the texture on that axis.
		Assert.Equal(-1f, material.mainTextureScale.x, 1e-5f);
		Assert.Equal(textureScaleY, material.mainTextureScale.y, 1e-5f);
		Assert.Equal(textureOffsetY, material.mainTextureOffset.y, 1e-5f);
	}

	[Fact]
	public void PreviewPausesAndResumesOnlyThePlayingPlayers()
	{
		// One 5000 ms video serves both players, long enough that neither reaches its end during
		// the test.
		string path = WriteMp4(640, 480, 5000);
		VideoPlayer playing = NewPlayer();
		playing.IsAutoPlay = true;
		playing.Load(path);
		VideoPlayer paused = NewPlayer();
		paused.Load(path);
		paused.Play();
		Engine.Run(0.2f);
		paused.Pause();
		int pausedAt = paused.GetCurPosition();

		// PausePreview freezes the playing player while its state still reads Playing.
		VideoPlayer.PausePreview();
		int previewPausedAt = playing.GetCurPosition();
		Engine.Run(0.5f);
		Assert.Equal(previewPausedAt, playing.GetCurPosition());
		Assert.Equal(VideoPlayer.PlayState.Playing, playing.CurPlayState);

		VideoPlayer.ResumePreview();
		Engine.Run(0.5f);
		AssertNear(previewPausedAt + 500, playing.GetCurPosition());
		// ResumePreview resumes only what PausePreview froze; the player paused by its own Pause
		// stays where it was.
		Assert.Equal(pausedAt, paused.GetCurPosition());
		Assert.Equal(VideoPlayer.PlayState.Pause, paused.CurPlayState);
	}

	[Fact]
	public void UnloadReleasesAndAnUnreadableFileIsALoadError()
	{
		VideoPlayer player = NewPlayer();
		player.Load(WriteMp4(640, 480, 1000));
		string playerId = player.gameObject.name;

		VideoPlayer broken = NewPlayer();
		// A path with no file behind it fails the load after one frame, and a player in LoadError
		// refuses to play.
		broken.Load(Path.Combine(dir, "missing.mp4"));
		Engine.Frame();
		Assert.Equal(VideoPlayer.LoadState.LoadError, broken.CurLoadState);
		Assert.False(broken.Play());

		Assert.True(player.Unload());
		Assert.Equal(VideoPlayer.LoadState.Unknown, player.CurLoadState);
		Assert.Equal(-1, player.GetCurPosition());
		Assert.Throws<KeyNotFoundException>(() => cn.easyar.videodecode.unity.NativePlayerPlugin.getPlayerState(playerId));

		// Unloaded while still loading (an inactive object hears no state change): the native player is released too.
		VideoPlayer hidden = NewPlayer();
		hidden.gameObject.SetActive(false);
		hidden.Load(Path.Combine(dir, "missing.mp4"));
		string hiddenId = hidden.gameObject.name;
		Assert.True(hidden.Unload());
		Assert.Throws<KeyNotFoundException>(() => cn.easyar.videodecode.unity.NativePlayerPlugin.getPlayerState(hiddenId));
	}

	[Fact]
	public void RecordingSendsFramesAndStoppingGivesTheOutputPath()
	{
		ScreenRecorder recorder = new GameObject("Recorder Camera").AddComponent<ScreenRecorder>();
		string completed = null;
		recorder.RecordingCompletedEvent += (sender, args) => completed = ((ScreenRecorder.RecordingCompletedEventArgs)args).Output;

		recorder.StartScreenRecording("scene", "42", false, "{}");
		// A second start while already recording is ignored: the log must hold exactly one
		// StartRecording call.
		recorder.StartScreenRecording("scene", "42", false, "{}");
		Assert.True(recorder.IsRecording);
		for (int i = 0; i < 5; i++)
			Engine.Frame();
		recorder.StopScreenRecording();
		// Completion is reported on the frame after the stop, with the output file path in the
		// event args.
		Engine.Frame();

		Assert.False(recorder.IsRecording);
		Assert.NotNull(completed);
		Assert.Equal(dir, Path.GetDirectoryName(completed));
		Assert.True(File.Exists(completed));
		string log = output.ToString();
		Assert.Contains("5 frames written to " + completed, log);
		Assert.Single(log.Split('\n'), line => line.Contains("RecorderPlugin.StartRecording("));
	}

	[Fact]
	public void AFailedPrepareIsReportedAndRecordsNothing()
	{
		Environment.SetEnvironmentVariable("SCREEN_WIDTH", "0");
		ScreenRecorder recorder = new GameObject("Recorder Camera").AddComponent<ScreenRecorder>();

		recorder.StartScreenRecording("scene", "42", false, "{}");

		Assert.False(recorder.IsRecording);
		// On a failed prepare, the recorder turns its own component off and never starts
		// recording.
		Assert.False(recorder.enabled);
		string log = output.ToString();
		Assert.Contains("[android] RecorderPlugin.OnErrorRecording(PrepareFailed)", log);
		Assert.DoesNotContain("RecorderPlugin.StartRecording(", log);
	}
}
