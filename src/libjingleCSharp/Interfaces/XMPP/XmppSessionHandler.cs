/*
 * Single callback through which a session learns of XmppState changes.
 */
using libjingleCSharp.Source.XMPP;
namespace libjingleCSharp.Interfaces.XMPP
{
	public interface XmppSessionHandler
	{
		void OnStateChange(XmppState state);
	}
}
