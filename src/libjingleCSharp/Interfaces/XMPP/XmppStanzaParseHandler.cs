using libjingleCSharp.Interfaces.XMLLite;
namespace libjingleCSharp.Interfaces.XMPP
{
	/// <summary>
	/// Receives raw stanzas inline as they are parsed from the input stream.
	/// </summary>
	public interface XmppStanzaParseHandler
	{
		/// <summary>
		/// Stream start and end bracket every stanza callback.
		/// </summary>
		void StartStream(XmlElement pelStream);
		void Stanza(XmlElement pelStanza);
		void EndStream();
		void XmlError();
	}
}
