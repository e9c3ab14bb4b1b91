/*
 * Tests a voice layer driven through the order and sender interfaces that InterfaceManager gives
 * once SPVoiceAIMainManager is on a GameObject: recording with volume vectors and WAV bytes,
 * recognition during recording, question answering, speech synthesis and service login. The
 * microphone reads the WAV whose path is in MICROPHONE_WAV, which UseMicrophone writes and sets.
 * Engine.Run advances time frame by frame, and RunUntil waits for results that finish on worker
 * threads. The AIPlayer tests need no StartVoice and feed the player silent clips made by Clip.
 * The constructor and Dispose reset the engine, and Dispose also restores the variable and deletes
 * the WAV.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using SPVoiceAI;
using SPVoiceAI.Player;
using SPVoiceAIInterface;
using UnityEngine;
using Xunit;

// Voice AI: SPVoiceAIMainManager on a GameObject as the scene holds it, commands through
// InterfaceManager.GetOrder(), results from GetSender()'s events, the iFly service being libMSCPlugin.
public class VoiceTests : IDisposable
{
	readonly string wavPath = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N") + ".wav");
	/// <summary>
	/// Read when the instance is built, so Dispose can restore it after tests overwrite or clear
	/// it.
	/// </summary>
	readonly string oldWav = Environment.GetEnvironmentVariable("MICROPHONE_WAV");
	/// <summary>
	/// Set only by StartVoice, so tests that use just AIPlayer leave these null.
	/// </summary>
	GameObject voice;
	ISPVoiceAIOrderInterface order;
	ISPVoiceAIResultPushInterface sender;

	public VoiceTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("MICROPHONE_WAV", oldWav);
		File.Delete(wavPath);
	}

	void StartVoice()
	{
		voice = new GameObject("VoiceAI");
		voice.AddComponent<SPVoiceAIMainManager>();
		order = InterfaceManager.GetOrder();
		sender = InterfaceManager.GetSender();
	}

	// A 16 kHz 16-bit mono WAV of a tone at half scale, for the microphone stand-in.
	void UseMicrophone(float seconds)
	{
		// n samples at 16 kHz; for 3 s, n = 48000 and the data chunk is 96000 bytes.
		int n = (int)(16000 * seconds);
		using (var w = new BinaryWriter(File.Create(wavPath)))
		{
			// Standard 44-byte PCM WAV header: RIFF size 36 plus data bytes, a 16-byte fmt chunk
			// with format 1, one channel, 16000 Hz, 32000 bytes a second, 2-byte blocks and 16
			// bits, then the data chunk size.
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
			for (int i = 0; i < n; i++)
				w.Write((short)(16384 * Math.Sin(2 * Math.PI * 440 * i / 16000)));
		}
		// Set only after the using block has closed and flushed the file.
		Environment.SetEnvironmentVariable("MICROPHONE_WAV", wavPath);
	}

	// Frames until done, for work that finishes on a worker thread (MSPSearch).
	static void RunUntil(Func<bool> done)
	{
		var watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < 10)
			Engine.Frame();
	}

	static AudioClip Clip(float seconds)
	{
		// A silent 16 kHz mono clip, its samples set to zero; Clip(0.3f) holds 4800 samples.
		var clip = AudioClip.Create("q", (int)(16000 * seconds), 1, 16000, false, false);
		clip.SetData(new float[clip.samples], 0);
		return clip;
	}

	[Fact]
	public void RecordingGivesVolumeVectorsThenTheClipAndItsWav()
	{
		UseMicrophone(3);
		StartVoice();
		var vectors = new List<int[]>();
		AudioClip clip = null;
		byte[] wav = null;
		int ends = 0;
		sender.RecordingAction += v => vectors.Add(v);
		sender.RecordEndAction += (c, w) => { clip = c; wav = w; ends++; };

		// The first argument asks for WAV bytes at the end, as the test with false and a null WAV
		// shows.
		order.RecordSoundStart(true, false);
		Engine.Run(1f);
		order.RecordEnd();
		Engine.Run(1f);

		// About a second of recording gives 3 to 6 volume vectors of 10 values each.
		Assert.InRange(vectors.Count, 3, 6);
		Assert.All(vectors, v => Assert.Equal(10, v.Length));
		// Half-scale sine: the mean |sample| is about 0.32, times 800.
		Assert.InRange(vectors[1][5], 200, 310);
		// One end event, with a WAV of a 44-byte header plus 2 bytes per sample; 16000 samples
		// would give 32044 bytes.
		Assert.Equal(1, ends);
		Assert.InRange(clip.length, 0.9f, 1.5f);
		Assert.Equal(44 + clip.samples * 2, wav.Length);
		Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));

		// Past the microphone clip's 10 s loop: no chunk goes silent at the wrap, the clip keeps the last 10 s.
		UseMicrophone(13);
		Engine.FrameTime = 0.07f;           // slow frames: the chunks' ends miss the loop's end
		vectors.Clear();
		order.RecordSoundStart(true, false);
		// Eleven seconds pass the 10 s loop once, and the 13 s WAV outlasts the recording.
		Engine.Run(11f);
		order.RecordEnd();
		Engine.Run(1f);
		Assert.All(vectors.GetRange(0, vectors.Count - 1), v => Assert.InRange(v[5], 200, 310));
		Assert.InRange(clip.length, 9.9f, 10f);
	}

	[Fact]
	public void RecordingWithoutWavRequestOrWithoutMicrophone()
	{
		// No microphone: recording with both options on raises neither volume nor end events.
		Environment.SetEnvironmentVariable("MICROPHONE_WAV", null);
		StartVoice();
		int events = 0;
		sender.RecordingAction += v => events++;
		sender.RecordEndAction += (c, w) => events++;
		order.RecordSoundStart(true, true);
		Engine.Run(0.5f);
		order.RecordEnd();
		Engine.Run(1f);
		Assert.Equal(0, events);

		// With a microphone but no WAV request the end event still brings a clip, and wav starts
		// non-null so that the null proves the event set it.
		UseMicrophone(1);
		byte[] wav = new byte[1];
		AudioClip clip = null;
		sender.RecordEndAction += (c, w) => { clip = c; wav = w; };
		order.RecordSoundStart(false, false);
		Engine.Run(0.5f);
		order.RecordEnd();
		Engine.Run(1f);
		Assert.NotNull(clip);
		Assert.Null(wav);
	}

	[Fact]
	public void RecognitionWhileRecordingGivesTheTextOfTheAudioWritten()
	{
		UseMicrophone(3);
		StartVoice();
		AudioClip clip = null;
		var texts = new List<string>();
		sender.RecordEndAction += (c, w) => clip = c;
		sender.QISREndAction += t => texts.Add(t);
		// Recognition is prepared for zh_cn before recording starts with its second argument on.
		order.QISRPerpare("zh_cn", false);

		order.RecordSoundStart(false, true);
		Engine.Run(1.2f);
		order.RecordEnd();
		Engine.Run(2f);

		// The service stand-in answers with the length in seconds of all the chunks written.
		Assert.Single(texts);
		Assert.InRange(float.Parse(texts[0], CultureInfo.InvariantCulture), clip.length - 0.15f, clip.length + 0.15f);

		// A second run opens a new session and hears only its own audio.
		order.RecordSoundStart(false, true);
		Engine.Run(0.5f);
		order.RecordEnd();
		Engine.Run(2f);
		Assert.Equal(2, texts.Count);
		// The handler replaced clip with the second recording, and the text matches that shorter
		// length, not the sum of both runs.
		Assert.InRange(float.Parse(texts[1], CultureInfo.InvariantCulture), clip.length - 0.15f, clip.length + 0.15f);
	}

	[Fact]
	public void QuestionAnsweringGivesTheAnswerAndResultsByService()
	{
		StartVoice();
		string answer = null;
		Dictionary<string, string> results = null;
		sender.SemanticsEndAction += (t, d) => { answer = t; results = d; };

		// (3+4)*6 is 42; the results map the service name to its answer, with one entry.
		order.SemanticStart("calc", "(3+4)*6=");
		RunUntil(() => answer != null);

		Assert.Equal("42", answer);
		Assert.Equal("42", results["calc"]);
		Assert.Single(results);
	}

	[Fact]
	public void QuestionAnsweringWithEmptyOrUnansweredTextGivesEmptyResults()
	{
		StartVoice();
		var answers = new List<string>();
		var results = new List<Dictionary<string, string>>();
		sender.SemanticsEndAction += (t, d) => { answers.Add(t); results.Add(d); };

		order.SemanticStart("calc", "");
		order.SemanticStart("calc", "what is the weather");
		RunUntil(() => answers.Count == 2);

		Assert.Equal(new[] { "", "" }, answers);
		// Both an empty question and one the service cannot answer give an empty answer and a null
		// results dictionary, not an empty one.
		Assert.Equal(new Dictionary<string, string>[] { null, null }, results);
	}

	[Fact]
	public void SynthesisGivesFirstClipAndAllSegments()
	{
		StartVoice();
		var events = new List<string>();
		var clips = new List<AudioClip>();
		int count = -1;
		byte[] firstWav = null;
		sender.QTTSFirstEndAction += (c, w, n) => { events.Add("first"); clips.Add(c); firstWav = w; count = n; };
		sender.QTTSClipEndAction += (c, w) => { events.Add("clip"); clips.Add(c); };
		sender.QTTSAllDoneAciton += (c, w) => { events.Add("all"); clips.Add(c); };

		// Speed 100 makes the stand-in's tone a tenth of a second a character.
		order.QTTSPerpare("xiaoyan", "50", "80", "100");
		// The text splits at its two punctuation marks into three two-character parts, so the
		// count is 3 and each clip lasts 0.2 s at a tenth of a second a character.
		order.QTTSStart(true, "你好，世界!再见");
		Engine.Run(2f);

		Assert.Equal(new[] { "first", "clip", "all" }, events);
		Assert.Equal(3, count);
		Assert.All(clips, c => Assert.InRange(c.length, 0.19f, 0.21f));
		// Same WAV layout as recording: 44 header bytes plus 2 bytes per sample.
		Assert.Equal(44 + clips[0].samples * 2, firstWav.Length);
		Assert.Equal("RIFF", Encoding.ASCII.GetString(firstWav, 0, 4));
	}

	[Fact]
	public void SynthesisOfEmptyTextGivesCountZero()
	{
		StartVoice();
		var counts = new List<int>();
		// clip starts as a real clip, so the null asserted later shows the first event passed
		// null.
		AudioClip clip = Clip(1);
		sender.QTTSFirstEndAction += (c, w, n) => { counts.Add(n); clip = c; };
		order.QTTSStart(false, "");
		Engine.Run(0.5f);
		Assert.Equal(new[] { 0 }, counts);
		Assert.Null(clip);
	}

	[Fact]
	public void LoginOnEnableAndLogoutOnDisableReachTheService()
	{
		StartVoice();
		string answer = null;
		sender.SemanticsEndAction += (t, d) => answer = t;
		var login = voice.GetComponent<MSPLoginBehaviour>();

		// With login disabled the service answers empty, and re-enabling logs in again so 1+1
		// gives 2.
		login.enabled = false;
		order.SemanticStart("calc", "1+1");
		RunUntil(() => answer != null);
		Assert.Equal("", answer);

		answer = null;
		login.enabled = true;
		order.SemanticStart("calc", "1+1");
		RunUntil(() => answer != null);
		Assert.Equal("2", answer);
	}

	[Fact]
	public void AIPlayerPlaysQueuedClipsInTurnAndClampsPitchAndVolume()
	{
		var player = new GameObject("Player").AddComponent<AIPlayer>();
		AudioClip a = Clip(0.3f), b = Clip(0.3f);
		player.AddAudioIntoList(a, null);
		player.AddAudioIntoList(b, null);
		// A null entry is accepted in the queue, and the player still stops after a and b.
		player.AddAudioIntoList(null, null);
		player.StartPlay();
		var source = player.GetComponent<AudioSource>();
		Engine.Frame();
		Assert.Same(a, source.clip);
		Assert.True(source.isPlaying);

		// With 0.3 s clips, after a second b plays and a is destroyed; after another second
		// playing has ended and b is destroyed too.
		Engine.Run(1f);
		Assert.Same(b, source.clip);
		Assert.True(a == null);
		Engine.Run(1f);
		Assert.False(player.IsPlaying);
		Assert.True(b == null);

		// Pitch is clamped to -3..3 and volume to at most 1, so 5 becomes 3 and 2 becomes 1, while
		// 0.5 stays.
		player.SetPitch(5);
		Assert.Equal(3f, source.pitch);
		player.SetPitch(-5);
		Assert.Equal(-3f, source.pitch);
		player.SetVolume(2);
		Assert.Equal(1f, source.volume);
		player.SetVolume(0.5f);
		Assert.Equal(0.5f, source.volume);
	}

	[Fact]
	public void AIPlayerQueueReplacedThenStopped()
	{
		var player = new GameObject("Player").AddComponent<AIPlayer>();
		AudioClip a = Clip(1), b = Clip(1), c = Clip(1);
		player.AddAudioIntoList(a, null);
		player.AddAudioIntoList(b, null);
		player.StartPlay();
		var source = player.GetComponent<AudioSource>();
		Engine.Frame();

		// Adding c with 0 as the third argument destroys a and b at once, and c is playing within
		// 0.7 s.
		player.AddAudioIntoList(c, null, 0);
		Assert.True(a == null && b == null);
		Engine.Run(0.7f);
		Assert.Same(c, source.clip);
		Assert.True(source.isPlaying);

		// StopPlay stops at once and nothing restarts over 1.5 s; c is kept, unlike clips that
		// play to their end.
		player.StopPlay();
		Assert.False(player.IsPlaying);
		Assert.False(source.isPlaying);
		Engine.Run(1.5f);
		Assert.False(source.isPlaying);
		Assert.False(c == null);
	}
}
