/*
 * Tests audio conversion, shared texture loading, frame posting and the two preference caches,
 * each against a fresh engine. Every instance points UNITY_DATA_PATH at its own temporary folder
 * before it resets the engine. Dispose, which xUnit calls after each test, resets the engine
 * again, restores the variable and deletes the folder, so files written by one test never reach
 * another.
 */
using System;
using System.IO;
using DraveRix;
using SPVoiceAI;
using UnityEngine;
using Xunit;

// AudioFormat, AssetTextureManager, CameraEffectPoster, RestrictedCache and InfoCache.
public class FoundationTests : IDisposable
{
    /// <summary>
    /// A new folder name for each test instance; only tests that write files create it.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "foundation-" + Guid.NewGuid().ToString("N"));
    readonly string savedDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");

    public FoundationTests()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", savedDataPath);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    [Fact]
    public void AudioFormatTurnsClipsIntoPcmAndWavAndBytesBackIntoClips()
    {
        var format = new AudioFormat();
        AudioClip clip = AudioClip.Create("voice", 3, 1, 16000, false, false);
        clip.SetData(new float[] { 0.5f, -0.5f, 0f }, 0);

        byte[] pcm = format.ClipFormatToByte(clip);
        // Samples become little-endian 16-bit values: 0.5 is expected as 16383 and -0.5 as -16383,
        // so three samples fill six bytes.
        Assert.Equal(new short[] { 16383, -16383, 0 }, new[] { BitConverter.ToInt16(pcm, 0), BitConverter.ToInt16(pcm, 2), BitConverter.ToInt16(pcm, 4) });

        // The WAV is the standard 44-byte header followed by exactly the PCM bytes; the RIFF size
        // is 36 plus the data length, and channels, sample rate and bits per sample sit at offsets
        // 22, 24 and 34.
        byte[] wav = format.ClipFormatToWav(clip);
        Assert.Equal(44 + pcm.Length, wav.Length);
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
        Assert.Equal(36 + pcm.Length, BitConverter.ToInt32(wav, 4));
        Assert.Equal("WAVEfmt ", System.Text.Encoding.ASCII.GetString(wav, 8, 8));
        Assert.Equal(1, BitConverter.ToInt16(wav, 22));           // mono
        Assert.Equal(16000, BitConverter.ToInt32(wav, 24));
        Assert.Equal(16, BitConverter.ToInt16(wav, 34));
        Assert.Equal("data", System.Text.Encoding.ASCII.GetString(wav, 36, 4));
        Assert.Equal(pcm.Length, BitConverter.ToInt32(wav, 40));
        Assert.Equal(pcm, wav[44..]);

        // The four bytes are two 16-bit samples, read back as a mono 16000 Hz clip; an empty array
        // gives no clip.
        AudioClip back = format.ByteFormatToClip(new byte[] { 0x00, 0x40, 0x00, 0xC0 });
        Assert.Equal(2, back.samples);
        Assert.Equal(1, back.channels);
        Assert.Equal(16000, back.frequency);
        var samples = new float[2];
        back.GetData(samples, 0);
        Assert.Equal(new[] { 0.5f, -0.5f }, samples);
        Assert.Null(format.ByteFormatToClip(new byte[0]));
    }

    [Fact]
    public void AssetTextureManagerSharesOneTextureByUrlUntilTheLastRelease()
    {
        var image = new Texture2D(3, 2);
        Directory.CreateDirectory(dataPath);
        string file = Path.Combine(dataPath, "pic.png");
        File.WriteAllBytes(file, image.EncodeToPNG());
        string url = "file://" + file;
        var manager = new GameObject("Main").AddComponent<AssetTextureManager>();
        Assert.Same(manager, AssetTextureManager.Instance);

        AssetTextureManager.TextureReadyCallbackArgs first = null, second = null, third = null;
        AssetsManagerBase.AssetReadyCallback a = args => first = (AssetTextureManager.TextureReadyCallbackArgs)args;
        AssetsManagerBase.AssetReadyCallback b = args => second = (AssetTextureManager.TextureReadyCallbackArgs)args;
        AssetsManagerBase.AssetReadyCallback c = args => third = (AssetTextureManager.TextureReadyCallbackArgs)args;
        // Two requests before any frame share one load, and both callbacks run on the next frame
        // with the same texture.
        manager.Request(url, a);
        manager.Request(url, b);            // while the first load runs: no second load
        Assert.Null(first);
        Engine.Frame();
        Assert.True(first.IsSuccessed);
        Assert.Equal(url, first.Path);
        Assert.Equal(3, first.Tex.width);
        Assert.Same(first.Tex, second.Tex);
        manager.Request(url, c);            // loaded: answered at once with the same texture
        Assert.Same(first.Tex, third.Tex);

        // Each callback holds one reference, so the texture lives until all three are released; it
        // is then destroyed and compares equal to null.
        manager.Release(url, a);
        manager.Release(url, b);
        Assert.True(first.Tex != null);
        manager.Release(url, c);
        Assert.True(first.Tex == null);     // destroyed on the last release

        AssetTextureManager.TextureReadyCallbackArgs missing = null;
        // A file that does not exist still gets a callback, with IsSuccessed false and no texture.
        manager.Request("file://" + Path.Combine(dataPath, "none.png"), args => missing = (AssetTextureManager.TextureReadyCallbackArgs)args);
        Engine.Frame();
        Assert.False(missing.IsSuccessed);
        Assert.Null(missing.Tex);
    }

    [Fact]
    public void CameraEffectPosterHandsEachRenderedFrameToPostEvent()
    {
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        var poster = camera.gameObject.AddComponent<CameraEffectPoster>();
        int frames = 0;
        RenderTexture posted = null;
        poster.PostEvent = frame => { frames++; posted = frame; return true; };
        // Each rendered frame hands a screen-sized render texture to PostEvent.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(2, frames);
        Assert.Equal(Screen.width, posted.width);
        Assert.Equal(Screen.height, posted.height);
    }

    [Fact]
    public void RestrictedCacheKeepsTheNewestInOrderUpToItsCapAcrossInstances()
    {
        var cache = new RestrictedCache("scenes", 3);
        // A trace with cap 3: a; a b; a b c; b c d (a dropped); c d b (the repeated b moves to the
        // newest end); the empty code is ignored.
        foreach (string code in new[] { "a", "b", "c", "d", "b", "" }) cache.SaveInCache(code);
        Assert.Equal(new[] { "c", "d", "b" }, cache.ReadFromCache());

        // The entries live in player prefs, so a reset engine and a new instance read the same
        // list.
        Engine.Reset();                     // a new start reads the prefs file again
        Assert.Equal(new[] { "c", "d", "b" }, new RestrictedCache("scenes", 3).ReadFromCache());
        var smaller = new RestrictedCache("scenes", 2);
        // A smaller cap reads only the newest two, and removing and clearing are also seen by
        // later instances.
        Assert.Equal(new[] { "d", "b" }, smaller.ReadFromCache());
        Assert.True(smaller.RemoveFromCache("d"));
        Assert.Equal(new[] { "b" }, new RestrictedCache("scenes", 3).ReadFromCache());
        smaller.ClearCache();
        Assert.Empty(new RestrictedCache("scenes", 3).ReadFromCache());

        smaller.SaveInCache("cloud-id-7");  // a hyphenated id reads back as one entry
        Assert.Equal(new[] { "cloud-id-7" }, new RestrictedCache("scenes", 3).ReadFromCache());
    }

    [Fact]
    public void InfoCacheSavesEncryptedOrPlainText()
    {
        // By default the raw preference differs from the text while ReadInfo gives the text back;
        // passing false stores and reads it as plain text.
        InfoCache.SaveInfo("secret", "code 42");
        Assert.NotEqual("code 42", PlayerPrefs.GetString("secret"));
        Assert.Equal("code 42", InfoCache.ReadInfo("secret"));

        InfoCache.SaveInfo("plain", "code 42", false);
        Assert.Equal("code 42", PlayerPrefs.GetString("plain"));
        Assert.Equal("code 42", InfoCache.ReadInfo("plain", false));

        // After DeleteInfo, ReadInfo returns an empty string.
        InfoCache.DeleteInfo("secret");
        Assert.Equal("", InfoCache.ReadInfo("secret"));
    }
}
