using System.Net.Sockets;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
namespace libjingleCSharp.Interfaces.XMPP
{
	/// <summary>
	/// The engine supports the IqTracking "interface". After sending an IQ stanza 
	/// with a specific cookie via XmppEngine.SendIq, the code will automatically 
	/// intercept the response to that IQ and will notify the handler via a call 
	/// to IqResponse. Note that the engine only implements the "tracking" half of 
	/// IqTracking and never sends any IQs of its own.
	/// </summary>
	public interface XmppIqHandler
	{
		///<summary>
		///This method will be called when an IQ is received with a type attribute 
		///is either "result" or "error" and an 'id' attribute which matches the 
		///cookie value passed to XmppEngine.SendIq.
		/// <param name='cookie'>The identifier of the IQ response. This is also the same value 
		/// that was specified when the corresponding SendIq method was invoked.
		/// </param>
		/// <param name='pelStanza'>The IQ response itself. After this notificattion is completed, 
		/// the IQ response will be destroyed, so users should not store any references to the response. 
		/// Responses are owned by the XML parser, which is itself owned by the engine.</param>
		/// </summary> 

		void IqResponse(object cookie, XmlElement pelStanza);
	}
}
