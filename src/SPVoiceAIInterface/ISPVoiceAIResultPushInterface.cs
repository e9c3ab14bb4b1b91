using System;
using System.Collections.Generic;
using UnityEngine;

namespace SPVoiceAIInterface
{
	/// <summary>
	/// The voice AI module's results to the app (implemented by SPVoiceAI.SPAIResultPushSender):
	/// the app subscribes to the events, the module calls the methods.
	/// </summary>
	public interface ISPVoiceAIResultPushInterface
	{
		event Action<int[]> RecordingAction;
		event Action<AudioClip, byte[]> RecordEndAction;
		event Action<string> QISREndAction;
		event Action<string, Dictionary<string, string>> SemanticsEndAction;
		event Action<AudioClip, byte[], int> QTTSFirstEndAction;
		event Action<AudioClip, byte[]> QTTSClipEndAction;
		event Action<AudioClip, byte[]> QTTSAllDoneAciton;

		void RecordSoundEnd(AudioClip clip, byte[] wavByte);
		void Recording(int[] vector);
		void QISREnd(string text);
		void SemanticsEnd(string text, Dictionary<string, string> dic);
		void QTTSFirstEnd(AudioClip clip, byte[] wavByte, int segmentCount);
		void QTTSClipEnd(AudioClip clip, byte[] wavByte);
		void QTTSAllEnd(AudioClip clip, byte[] wavByte);
	}
}
