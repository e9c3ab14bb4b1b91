using System;
using UnityEngine;

namespace DraveRix
{
	/// <summary>
	/// Picks the video quality key of a video resource group for this screen.
	/// </summary>
	public class OptimalVideoResPicker
	{
		// Screens whose shorter side has at least this many pixels get the "high" video.
		const int High_Res_Min_Side = 720;

		public static string LowOrHigh()
		{
			return Math.Min(Screen.width, Screen.height) >= High_Res_Min_Side ? "high" : "low";
		}
	}
}
