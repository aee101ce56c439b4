/*
 * Single hook that receives a parsed stanza and returns a bool.
 */
using libjingleCSharp.Interfaces.XMLLite;
namespace libjingleCSharp.Interfaces.XMPP
{
	public interface XmppStanzaHandler
	{
		bool HandleStanza(XmlElement stanza);
	}
}
