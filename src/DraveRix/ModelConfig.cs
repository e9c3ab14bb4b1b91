using UnityEngine;
using System.Collections.Generic;
using DraveRix.MiniJSON;

namespace DraveRix{
	
	/// <summary>
	/// Camera settings by phone model, read from Resources/ModelConfig.json: the lowercase model
	/// name maps to ResWidth, ResHeight and DownSample.
	/// </summary>
	public class ModelConfig{
		public static Dictionary<string, object> GetModelConfig(){
			TextAsset configAsset = Resources.Load("ModelConfig") as TextAsset;
			return Json.Deserialize(configAsset.text) as Dictionary<string, object>;
		}
	}
}
