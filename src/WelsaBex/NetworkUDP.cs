/*
 * Keeps the settings of a UDP link (address, port, a receiving Transform, and a handling method
 * name and parameter) and hands the network work to an IUDP implementation supplied through Init.
 * Each setter stores the value locally and forwards it only once an implementation is attached.
 * Init then pushes every stored value across, so settings made before Init are kept. SaveFields
 * and ReadFields persist the settings through the base class's key/value store. The listen,
 * connect, send and disconnect calls do nothing, and ReceivedString returns null, until Init has
 * run.
 */
using VeldeTorInterface;
using UnityEngine;

namespace WelsaBex
{
        public class NetworkUDP : VeldeTorSerializeBaseV2
        {
                /// <summary>
                /// Null until Init, and every forwarding path checks it, so without an
                /// implementation the class works as a plain settings holder.
                /// </summary>
                private IUDP m_UDP;

                /// <summary>
                /// Storage keys for SaveFields and ReadFields; renaming one breaks reading data
                /// saved under the old key.
                /// </summary>
                private static readonly string IP_Save_Key = "IP";
                private static readonly string Port_Save_Key = "Port";
                private static readonly string Receiving_Handler_Save_Key = "ReceivingHandler";
                private static readonly string Handling_Method_Name_Save_Key = "HandlingMethodName";
                private static readonly string Handling_Method_Param_Save_Key = "HandlingMethodParam";

                private string m_IP;
                private int m_Port;
                private Transform m_ReceivingHandler;
                private string m_HandlingMethodName;
                private string m_HandlingMethodParam;

                #region Setter and Getter

                public string IP
                {
                        get {
                                return m_IP;
                        }
                        set {
                                m_IP = value;
                                // The local copy is kept even when no implementation is attached,
                                // so Init can apply it later; the other setters follow the same
                                // pattern.
                                if (m_UDP != null) {
                                        m_UDP.IP = value;
                                }
                        }
                }

                public int PortNumber
                {
                        get {
                                return m_Port;
                        }
                        set {
                                m_Port = value;
                                if (m_UDP != null) {
                                        m_UDP.PortNumber = value;
                                }
                        }
                }

                public Transform ReceivingHandler
                {
                        get {
                                return m_ReceivingHandler;
                        }
                        set {
                                m_ReceivingHandler = value;
                                if (m_UDP != null) {
                                        m_UDP.ReceivingHandler = value;
                                }
                        }
                }

                public string HandlingMethodName
                {
                        get {
                                return m_HandlingMethodName;
                        }
                        set {
                                m_HandlingMethodName = value;
                                if (m_UDP != null) {
                                        m_UDP.HandlingMethodName = value;
                                }
                        }
                }

                public string HandlingMethodParam
                {
                        get {
                                return m_HandlingMethodParam;
                        }
                        set {
                                m_HandlingMethodParam = value;
                                if (m_UDP != null) {
                                        m_UDP.HandlingMethodParam = value;
                                }
                        }
                }

                /// <summary>
                /// Read-only and not cached: each read asks the implementation, and the result is
                /// null before Init.
                /// </summary>
                public string ReceivedString
                {
                        get {
                                if (m_UDP == null) {
                                        return null;
                                }
                                return m_UDP.ReceivedString;
                        }
                }
		#endregion

		/// <summary>
		/// Calls the base first, then writes every setting; the port is stored as an int and the
		/// handler as a component reference rather than a plain value.
		/// </summary>
		public override void SaveFields ()
		{
			base.SaveFields ();
			AddSerializeVariable(IP_Save_Key, m_IP);
			AddSerializeVariable (Port_Save_Key, m_Port);
			AddSerializeComponent (Receiving_Handler_Save_Key, m_ReceivingHandler);
			AddSerializeVariable(Handling_Method_Name_Save_Key, m_HandlingMethodName);
			AddSerializeVariable(Handling_Method_Param_Save_Key, m_HandlingMethodParam);
		}

		public override void ReadFields ()
		{
                        // Assigns the backing fields, not the properties, so reloaded values reach
                        // the implementation only through a later Init.
                        base.ReadFields ();
			m_IP = GetSerializeVariable (IP_Save_Key);
			// int.Parse throws when the stored port is missing or not a whole number, for example
			// an empty value, and the two handling fields after it are then left unread.
			m_Port = int.Parse(GetSerializeVariable (Port_Save_Key));
			m_ReceivingHandler = GetSerializeComponent (Receiving_Handler_Save_Key) as Transform;
			m_HandlingMethodName = GetSerializeVariable (Handling_Method_Name_Save_Key);
			m_HandlingMethodParam = GetSerializeVariable (Handling_Method_Param_Save_Key);
		}

		/// <summary>
		/// Each of the four commands below returns silently when Init has not run, so an early call
		/// produces no error.
		/// </summary>
		public void StartListening() {
                        if (m_UDP == null) {
                                return;
                        }
                        m_UDP.StartListeningImpl ();
                }

                public void StartConnect() {
                        if (m_UDP == null) {
                                return;
                        }
                        m_UDP.ConnectImpl ();
                }
		
		public void SendMsg(string msg) {
                        if (m_UDP == null) {
                                return;
                        }
                        m_UDP.SendMsgImpl (msg);
                }

                public void Disconnect() {
                        if (m_UDP == null) {
                                return;
                        }

                        m_UDP.DisconnectImpl ();
                }
		
		/// <summary>
		/// udp must not be null because it is dereferenced straight away. All five settings are
		/// copied in one pass, so call this after ReadFields if saved values should apply.
		/// </summary>
		public void Init(IUDP udp) {
			m_UDP = udp;
			m_UDP.IP = m_IP;
			m_UDP.PortNumber = m_Port;
			m_UDP.ReceivingHandler = m_ReceivingHandler;
			m_UDP.HandlingMethodName = m_HandlingMethodName;
			m_UDP.HandlingMethodParam = m_HandlingMethodParam;
		}
        }
}
