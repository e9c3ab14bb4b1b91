// Stand-in for the Unity engine (UnityEngine): audio clips kept in memory, an AudioSource that plays for
// the clip's length in game time, and a Microphone device fed by the 16-bit mono WAV file that the
// setting MICROPHONE_WAV names (no such setting: no device).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] m_Data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }

        // Both wrap around the end of the clip.
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        double m_Start = -1;
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        /// <summary>
        /// Pitch is ignored and there is no looping: playback lasts exactly clip.length of game
        /// time, while in Unity pitch changes how fast a clip plays and a source can loop.
        /// </summary>
        public void Play() { m_Start = Time.s_Time; }
        public void Pause() { m_Start = -1; }
        public void Stop() { m_Start = -1; }
        public bool isPlaying { get { return m_Start >= 0 && clip != null && Time.s_Time - m_Start < clip.length; } }
    }

    public static class Microphone
    {
        internal static AudioClip s_Clip;
        static float[] s_Wav;
        static double s_Start;
        static int s_Written;
        static bool s_Loop;

        static string Wav { get { return Engine.Setting("MICROPHONE_WAV", null); } }
        public static string[] devices { get { return Wav != null && File.Exists(Wav) ? new[] { Path.GetFileName(Wav) } : new string[0]; } }

        /// <summary>
        /// deviceName is ignored, here and in the other Microphone calls: any name records from the
        /// one WAV file, while Unity records from the named device.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (devices.Length == 0) { Debug.LogError("Microphone: no device"); return null; }
            s_Wav = ReadWav(File.ReadAllBytes(Wav), frequency);
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Start = Time.s_Time;
            s_Written = 0;
            s_Loop = loop;
            return s_Clip;
        }

        // Writes the samples up to the current game time into the clip; silence after the file's end.
        internal static void Update()
        {
            if (s_Clip == null) return;
            int now = (int)((Time.s_Time - s_Start) * s_Clip.frequency);
            if (!s_Loop && now >= s_Clip.samples) now = s_Clip.samples;
            for (; s_Written < now; s_Written++)
                s_Clip.m_Data[s_Written % s_Clip.samples] = s_Written < s_Wav.Length ? s_Wav[s_Written] : 0;
            if (!s_Loop && now == s_Clip.samples) s_Clip = null;
        }

        public static int GetPosition(string deviceName) { return s_Clip == null ? 0 : s_Written % s_Clip.samples; }
        public static bool IsRecording(string deviceName) { return s_Clip != null; }
        public static void End(string deviceName) { Update(); s_Clip = null; }

        // 16-bit PCM samples of the "data" chunk, resampled to the given frequency.
        static float[] ReadWav(byte[] b, int frequency)
        {
            int rate = frequency, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt ") rate = BitConverter.ToInt32(b, pos + 12);
                if (id == "data")
                {
                    int n = Math.Min(size, b.Length - pos - 8) / 2;
                    var samples = new float[(long)n * frequency / rate];
                    for (int i = 0; i < samples.Length; i++)
                        samples[i] = BitConverter.ToInt16(b, pos + 8 + (int)((long)i * rate / frequency) * 2) / 32768f;
                    return samples;
                }
                pos += 8 + size + (size & 1);
            }
            return new float[0];
        }
    }
}
