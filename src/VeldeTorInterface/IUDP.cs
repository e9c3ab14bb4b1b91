using UnityEngine;

namespace VeldeTorInterface
{
	/// <summary>
	/// The UDP connection that the host hands to NetworkUDP.Init; NetworkUDP forwards its settings
	/// and actions to it.
	/// </summary>
	public interface IUDP
	{
		string IP { get; set; }
		int PortNumber { get; set; }
		Transform ReceivingHandler { get; set; }
		string HandlingMethodName { get; set; }
		string HandlingMethodParam { get; set; }
		string ReceivedString { get; }

		void StartListeningImpl ();
		void ConnectImpl ();
		void SendMsgImpl (string msg);
		void DisconnectImpl ();
	}
}
