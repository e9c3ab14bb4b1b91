// The start: does the host's part of the app and no more. It builds what the app's Unity scene holds,
// runs its frames in real time, and reads lines from standard input as the native Android side would
// send them: "METHOD [ARG]" is UnitySendMessage to NativeMessageReceiver, "key NAME" a key press,
// "camera [PATH]" what the metaio camera sees (an image file; nothing without PATH), "pause", "resume"
// and "quit" (also at the end of the input).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using DraveRix;
using SPVoiceAI;

namespace Scene
{
	public class Program
	{
		/// <summary>
		/// Builds the objects of the app's Unity scene.
		/// </summary>
		public static void BuildScene()
		{
			GameObject main = new GameObject("Main");
			main.AddComponent<MainManager>();
			main.AddComponent<NativeUIPlugin>();
			main.AddComponent<ARSceneManager>();
			main.AddComponent<MetaioCallbackManager>();
			main.AddComponent<DataSetManager>();
			main.AddComponent<CloudTargetManager>();
			main.AddComponent<FocusController>();
			main.AddComponent<AssetModelManager>();
			main.AddComponent<AssetTextureManager>();
			main.AddComponent<ScreenshotManager>();

			new GameObject("NativeMessageReceiver").AddComponent<NativeMessageReceiver>();

			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();

			new GameObject("SPVoiceAI").AddComponent<SPVoiceAIMainManager>();
		}

		public static void Main(string[] args)
		{
			BuildScene();

			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			Stopwatch clock = Stopwatch.StartNew();
			for (long frame = 1; ; frame++)
			{
				string line;
				while (lines.TryTake(out line))
				{
					if (!Handle(line.Trim()))
					{
						Engine.Quit();
						return;
					}
				}

				Engine.Frame();

				int wait = (int)(frame * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0)
				{
					Thread.Sleep(wait);
				}
			}
		}

		// Handles one line of the native side; false to quit.
		private static bool Handle(string line)
		{
			string[] parts = line.Split(new char[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : null;
			try
			{
				switch (parts[0])
				{
					case "":
						break;
					case "quit":
						return false;
					case "pause":
						Engine.Pause(true);
						break;
					case "resume":
						Engine.Pause(false);
						break;
					case "key":
						Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
						break;
					case "camera":
						metaio.MetaioSDKUnity.SetCameraImage(arg);
						break;
					default:
						GameObject.Find("NativeMessageReceiver").SendMessage(parts[0], arg);
						break;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Can't handle \"" + line + "\" : " + e.Message);
			}
			return true;
		}
	}
}
