// Stand-in for the metaio AR SDK (namespace metaio), an engine and a camera device, not rebuilt: only
// the members the scripts call, plus SetCameraImage, by which the host says what the camera sees (an
// image file). A loaded pattern whose image shows the same pixels is tracked (found); the one tracked
// before is lost. Callbacks go to the registered IMetaioSDKCallback at the end of a frame: SDK ready on
// the first frame after it registers, tracking found/lost by COS id, visual search results on the frame
// after the request. A visual search looks in the folder named by the setting METAIO_CVS_DIR for an
// image (NAME.png, .jpg, .jpeg or .bmp) with the pixels the camera sees and answers with a cloud
// tracking configuration that carries those pixels and with the metadata in NAME.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using StbImageSharp;
using UnityEngine;

namespace metaio
{
	public struct Vector2di
	{
		public int x;
		public int y;

		public Vector2di(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return x + "x" + y;
		}
	}

	public class MetaioCamera
	{
		public Vector2di resolution;
		public uint downsample;
	}

	/// <summary>What the SDK calls back.</summary>
	public interface IMetaioSDKCallback
	{
		void onSDKReady();
		void onTrackingEvent(int cosID, bool isTracking);
		void onVisualSearchResult(bool isSuccessed, bool isFound, string trackingConfig, string metaData);
	}

	public static class MetaioSDKUnity
	{
		public static void registerCallback(IMetaioSDKCallback callback)
		{
			MetaioDevice device = MetaioDevice.Get();
			device.callback = callback;
			device.readyPending = true;
		}

		public static MetaioCamera[] getCameraList()
		{
			MetaioCamera current = MetaioDevice.Get().camera;
			return new MetaioCamera[] { new MetaioCamera { resolution = current.resolution, downsample = current.downsample } };
		}

		/// <summary>Starts the camera and returns the resolution it delivers.</summary>
		public static Vector2di startCamera(MetaioCamera camera)
		{
			MetaioDevice device = MetaioDevice.Get();
			device.camera.resolution = camera.resolution;
			device.camera.downsample = camera.downsample;
			Debug.Log("[metaio] camera started at " + camera.resolution);
			return camera.resolution;
		}

		/// <summary>Loads a tracking configuration (the XML itself, or a file path where readFromFile
		/// is not 0) and returns how many of its patterns have an image file.</summary>
		public static int setTrackingConfiguration(string trackingConfig, int readFromFile)
		{
			MetaioDevice device = MetaioDevice.Get();
			device.patterns.Clear();
			try
			{
				XDocument doc = XDocument.Parse(readFromFile != 0 ? File.ReadAllText(trackingConfig) : trackingConfig);
				foreach (XElement pattern in doc.Root.Elements("Pattern"))
				{
					string key = MetaioDevice.ImageKey((string)pattern.Attribute("path"));
					if (key != null)
					{
						device.patterns.Add(new KeyValuePair<int, string>((int)pattern.Attribute("cos"), key));
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("[metaio] invalid tracking configuration: " + e.Message);
			}
			return device.patterns.Count;
		}

		/// <summary>Asks the visual search service about the current camera image; the answer comes on a
		/// later frame.</summary>
		public static void requestVisualSearch(string databaseID, int returnFullTrackingConfig, string visualSearchServer)
		{
			MetaioDevice device = MetaioDevice.Get();
			device.searches.Add(new MetaioDevice.Search { Key = device.seenKey });
		}

		/// <summary>The host's part, not a metaio API: the camera now sees the image file at path (null:
		/// nothing).</summary>
		public static void SetCameraImage(string path)
		{
			MetaioDevice device = MetaioDevice.Get();
			device.seenKey = MetaioDevice.ImageKey(path);
		}
	}

	/// <summary>The device behind MetaioSDKUnity: one hidden object whose frame step delivers the
	/// callbacks. Engine.Reset destroys it; the next call makes a new one.</summary>
	internal class MetaioDevice : MonoBehaviour
	{
		internal class Search
		{
			public string Key;
			public bool Waited;
		}

		private static MetaioDevice s_Device;

		internal IMetaioSDKCallback callback;
		internal bool readyPending;
		internal MetaioCamera camera = new MetaioCamera { resolution = new Vector2di(640, 480), downsample = 1 };
		internal List<KeyValuePair<int, string>> patterns = new List<KeyValuePair<int, string>>();
		internal List<Search> searches = new List<Search>();
		internal string seenKey;
		private int trackedCosId;

		internal static MetaioDevice Get()
		{
			if (s_Device == null)
			{
				s_Device = new GameObject("metaio SDK").AddComponent<MetaioDevice>();
			}
			return s_Device;
		}

		private void Awake()
		{
			StartCoroutine(FrameLoop());
		}

		private IEnumerator FrameLoop()
		{
			while (true)
			{
				yield return new WaitForEndOfFrame();
				Step();
			}
		}

		private void Step()
		{
			if (callback == null)
			{
				return;
			}
			if (readyPending)
			{
				readyPending = false;
				callback.onSDKReady();
			}

			int seenCosId = 0;
			foreach (KeyValuePair<int, string> pattern in patterns)
			{
				if (seenKey != null && pattern.Value == seenKey)
				{
					seenCosId = pattern.Key;
					break;
				}
			}
			if (seenCosId != trackedCosId)
			{
				int lost = trackedCosId;
				trackedCosId = seenCosId;
				if (lost > 0)
				{
					callback.onTrackingEvent(lost, false);
				}
				if (seenCosId > 0)
				{
					callback.onTrackingEvent(seenCosId, true);
				}
			}

			foreach (Search search in searches.ToArray())
			{
				if (!search.Waited)
				{
					search.Waited = true;
					continue;
				}
				searches.Remove(search);
				Answer(search);
			}
		}

		private void Answer(Search search)
		{
			string dir = Environment.GetEnvironmentVariable("METAIO_CVS_DIR");
			if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
			{
				callback.onVisualSearchResult(false, false, null, null);
				return;
			}
			if (search.Key != null)
			{
				foreach (string file in Directory.GetFiles(dir))
				{
					string ext = Path.GetExtension(file).ToLowerInvariant();
					if ((ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp") && ImageKey(file) == search.Key)
					{
						ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlue);
						string trackingConfig = new XElement("CloudTrackingConfiguration",
							new XElement("Pattern", new XAttribute("id", Path.GetFileNameWithoutExtension(file)),
								new XAttribute("width", image.Width), new XAttribute("height", image.Height),
								Convert.ToBase64String(image.Data))).ToString();
						string metaFile = Path.ChangeExtension(file, ".json");
						string metaData = File.Exists(metaFile) ? File.ReadAllText(metaFile) : "";
						callback.onVisualSearchResult(true, true, trackingConfig, metaData);
						return;
					}
				}
			}
			callback.onVisualSearchResult(true, false, null, null);
		}

		/// <summary>Identifies an image by its size and RGB pixels, so one picture in another file
		/// format is the same image; null when there is no readable image.</summary>
		internal static string ImageKey(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return null;
			}
			try
			{
				ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlue);
				using (SHA256 sha = SHA256.Create())
				{
					byte[] hash = sha.ComputeHash(image.Data);
					return image.Width + "x" + image.Height + ":" + Convert.ToBase64String(hash);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
