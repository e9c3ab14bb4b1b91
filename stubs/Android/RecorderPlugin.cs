// Stand-in for the native Android screen recorder (Java class cn.easyar.veldetor.plugin.RecorderPlugin).
// It cannot encode the rendered textures: it counts the frames handed to UpdateRecording and, on stop,
// writes under persistentDataPath an MP4 holding only its header boxes (the output size, and the frames
// at 30 per second as its length), then sends the file's path by SendMessage to the named receiver.
// Calls other than UpdateRecording are printed as "[android] RecorderPlugin.method(args)".
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace cn.easyar.veldetor.plugin
{
	public class RecorderPlugin
	{
		const int FramesPerSecond = 30;

		static int outputWidth, outputHeight;
		static bool recording;
		static int frames;

		static void Print(string method, params object[] args)
		{
			Console.WriteLine("[android] RecorderPlugin." + method + "(" + string.Join(", ", args) + ")");
		}

		// An encoder can only be prepared for a picture with a size.
		public static bool PrepareRecording(int textureWidth, int textureHeight, int outputWidth, int outputHeight)
		{
			Print("PrepareRecording", textureWidth, textureHeight, outputWidth, outputHeight);
			if (textureWidth <= 0 || textureHeight <= 0 || outputWidth <= 0 || outputHeight <= 0)
				return false;
			RecorderPlugin.outputWidth = outputWidth;
			RecorderPlugin.outputHeight = outputHeight;
			return true;
		}

		public static void StartRecording(string arName, string ieID, bool watermarkDisable, string meta)
		{
			Print("StartRecording", arName, ieID, watermarkDisable, meta);
			recording = true;
			frames = 0;
		}

		public static void UpdateRecording(int textureID)
		{
			if (recording)
				frames++;
		}

		public static void StopRecording(string readyReceiver, string readyReceiverMethod)
		{
			Print("StopRecording", readyReceiver, readyReceiverMethod);
			recording = false;

			Directory.CreateDirectory(Application.persistentDataPath);
			string output = Path.Combine(Application.persistentDataPath, "record_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".mp4");
			byte[] mvhd = new byte[100];
			Put(mvhd, 12, 1000);
			Put(mvhd, 16, frames * 1000 / FramesPerSecond);
			byte[] tkhd = new byte[84];
			Put(tkhd, 76, outputWidth << 16);
			Put(tkhd, 80, outputHeight << 16);
			File.WriteAllBytes(output, Box("moov", Box("mvhd", mvhd), Box("trak", Box("tkhd", tkhd))));
			Console.WriteLine("[android] RecorderPlugin: " + frames + " frames written to " + output);

			GameObject receiver = GameObject.Find(readyReceiver);
			if (receiver != null)
				receiver.SendMessage(readyReceiverMethod, output);
		}

		public static void OnErrorRecording(string errorMsg)
		{
			Print("OnErrorRecording", errorMsg);
		}

		static void Put(byte[] data, int at, int value)
		{
			for (int i = 0; i < 4; i++)
				data[at + i] = (byte)(value >> (24 - 8 * i));
		}

		static byte[] Box(string type, params byte[][] bodies)
		{
			MemoryStream box = new MemoryStream();
			box.Write(new byte[4], 0, 4);
			box.Write(Encoding.ASCII.GetBytes(type), 0, 4);
			foreach (byte[] body in bodies)
				box.Write(body, 0, body.Length);
			byte[] bytes = box.ToArray();
			Put(bytes, 0, bytes.Length);
			return bytes;
		}
	}
}
