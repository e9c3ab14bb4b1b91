/*
 * Holds the order and result-push interfaces in static fields for global access. Init stores them
 * only when its third argument is an SPVoiceAIMainManager, and the getters log when a field is
 * still null.
 */
using SPVoiceAI;

namespace SPVoiceAIInterface
{
	public class InterfaceManager
	{
		private static ISPVoiceAIOrderInterface Order;
		private static ISPVoiceAIResultPushInterface Sender;

		public InterfaceManager ()
		{
			
		}

		public static void Init (ISPVoiceAIOrderInterface order,ISPVoiceAIResultPushInterface sender , object obj) 
		{
			if (!(obj is SPVoiceAIMainManager))
				return;
			Order = order;
			Sender = sender;
		}

		public static ISPVoiceAIOrderInterface GetOrder() 
		{
			if (null == Order)
				UnityEngine.Debug.Log ("[Unity] order is null");
			return Order;
		}

		public static ISPVoiceAIResultPushInterface GetSender()
		{
			if (null == Sender)
				UnityEngine.Debug.Log ("[Unity] sender is null");
			return Sender;
		}
	}
}
