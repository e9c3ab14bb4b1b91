using UnityEngine;

namespace SPVoiceAIInterface
{
	/// <summary>
	/// The app's commands to the voice AI module (implemented by SPVoiceAI.SPAIOrder).
	/// </summary>
	public interface ISPVoiceAIOrderInterface
	{
		void RecordSoundStart(bool isGetWavResult, bool isOpenQISR);
		void RecordEnd();
		void QISRPerpare(string language, bool isStartSemantic);
		void QISRStart(AudioClip clip);
		void SelectSemanticType(string type);
		void SemanticStart(string Scene);
		void SemanticStart(string type, string text);
		void QTTSPerpare(string speaker, string pitch, string volume, string speed);
		void QTTSStart(bool isGetWavResult, string text);
	}
}
