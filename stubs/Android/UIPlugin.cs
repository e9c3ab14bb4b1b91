// Stand-in for the native Android app's UI plugin (Java class cn.easyar.veldetor.plugin.UIPlugin), the
// host of the Unity player. Each call is printed as "[android] UIPlugin.method(args)". The getters answer
// from the settings ANDROID_PHONE_MODEL, ANDROID_CPU_MAX_FREQ, ANDROID_CPU_CORES, ANDROID_VERSION_NAME,
// ANDROID_VERSION_CODE, ANDROID_CHANNEL and ANDROID_CONTINUOUS_FOCUS; an unset one gives the Java
// default (null, 0 or false).
using System;

namespace cn.easyar.veldetor.plugin
{
	public class UIPlugin
	{
		static void Print(string method, params object[] args)
		{
			Console.WriteLine("[android] UIPlugin." + method + "(" + string.Join(", ", args) + ")");
		}

		static string Setting(string name)
		{
			return Environment.GetEnvironmentVariable(name);
		}

		static int IntSetting(string name)
		{
			string value = Setting(name);
			return value == null ? 0 : int.Parse(value);
		}

		public static void unityPlayerLoaded() { Print("unityPlayerLoaded"); }
		public static void arTargetFound() { Print("arTargetFound"); }
		public static void arTargetLost() { Print("arTargetLost"); }
		public static void arTargetLostEnableUntrackingMode() { Print("arTargetLostEnableUntrackingMode"); }
		public static void takePhotoDone(string pathName) { Print("takePhotoDone", pathName); }
		public static void sharePhotoDone() { Print("sharePhotoDone"); }
		public static void backKeyPressed() { Print("backKeyPressed"); }
		public static void backspaceKeyPressed() { Print("backspaceKeyPressed"); }
		public static void numberKeyPressed(string n) { Print("numberKeyPressed", n); }
		public static void showMessage(string code) { Print("showMessage", code); }
		public static void openInAppBrowser(string url) { Print("openInAppBrowser", url); }
		public static void openOtherApp(string url, string download) { Print("openOtherApp", url, download); }
		public static void hideNativeUI() { Print("hideNativeUI"); }
		public static void showNativeUI() { Print("showNativeUI"); }

		public static int getCPUCores() { Print("getCPUCores"); return IntSetting("ANDROID_CPU_CORES"); }
		public static int getCPUMaxFreq() { Print("getCPUMaxFreq"); return IntSetting("ANDROID_CPU_MAX_FREQ"); }
		public static string getPhoneModel() { Print("getPhoneModel"); return Setting("ANDROID_PHONE_MODEL"); }
		public static string getVersionName() { Print("getVersionName"); return Setting("ANDROID_VERSION_NAME"); }
		public static string getVersionCode() { Print("getVersionCode"); return Setting("ANDROID_VERSION_CODE"); }
		public static string getChannelName() { Print("getChannelName"); return Setting("ANDROID_CHANNEL"); }

		// The camera of the device: continuous autofocus is accepted where ANDROID_CONTINUOUS_FOCUS is true or 1.
		public static bool setFocusModeContinuousAuto()
		{
			Print("setFocusModeContinuousAuto");
			string value = Setting("ANDROID_CONTINUOUS_FOCUS");
			return value == "1" || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
		}

		public static void setFocusModeNormal() { Print("setFocusModeNormal"); }
		public static void setFocusModeInfinity() { Print("setFocusModeInfinity"); }
		public static void triggerAutoFocus() { Print("triggerAutoFocus"); }
	}
}
