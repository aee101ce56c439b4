using libjingleCSharp.Source.XMPP;
namespace libjingleCSharp.Interfaces.XMPP
{
	/// <summary>
	/// Receives state change notifications of the xmpp session.
	/// </summary>
	public interface XmppPumpNotify
	{
		// XmppSessionHandler
		void OnStateChange(XmppState state);
	}
}
