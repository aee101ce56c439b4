/*
 * Declares the XMPP engine contract along with its result, error and state enums. Raw bytes from
 * the network enter through HandleInput, and outgoing bytes leave through the XmppOutputHandler
 * given to SetOutputHandler. Most calls report an XmppReturnStatus instead of a value, and
 * GetError pairs an XmppError with a system socket code written back through its ref argument.
 */
using System;

using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Interfaces.XMPP;
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// ERROR_NONE is zero, and the enum also carries registration outcomes, not only failures.
	/// </summary>
	public enum XmppError
	{
		ERROR_NONE = 0,
		ERROR_XML,
		ERROR_STREAM,
		ERROR_VERSION,
		ERROR_UNAUTHORIZED,
		ERROR_TLS,
		ERROR_AUTH,
		ERROR_BIND,
		ERROR_CONNECTION_CLOSED,
		ERROR_DOCUMENT_CLOSED,
		ERROR_SOCKET,
		ERROR_NETWORK_TIMEOUT,
		ERROR_MISSING_USERNAME,
		ERROR_REGISTERATION_CONFLICT,
		REGISTRATION_SUCCESSFUL,
		REGISTRATION_UNSUCCESSFUL
	}

	public enum XmppReturnStatus
	{
		XMPP_RETURN_OK = 0,
		XMPP_RETURN_BADARGUMENT,
		XMPP_RETURN_BADSTATE,
		XMPP_RETURN_PENDING,
		XMPP_RETURN_UNEXPECTED,
		XMPP_RETURN_NOTYETIMPLEMENTED
	}

	/// <summary>
	/// Values rise in declaration order from STATE_NONE at zero to STATE_CLOSED.
	/// </summary>
	public enum XmppState
	{
		STATE_NONE = 0,
		STATE_START,
		STATE_OPENING,
		STATE_OPEN,
		STATE_CLOSED
	}

	public interface XmppEngine
	{
		XmppReturnStatus SetOutputHandler(XmppOutputHandler pxoh);
		XmppReturnStatus HandleInput(byte[] bytes, int len);
		XmppReturnStatus ConnectionClosed(System.Net.Sockets.SocketError subcode);

		XmppReturnStatus SetUser(Jid jid);
		Jid GetUser();
		XmppReturnStatus SetSaslHandler(SaslHandler h);
		XmppReturnStatus SetUseTls(bool useTls);
		XmppReturnStatus SetTlsServer(string proxy_hostname, string proxy_domain);
		bool GetUseTls();
		XmppReturnStatus SetRequestedResource(string resource);
		string GetRequestedResource();
		void SetLanguage(string lang);
		XmppReturnStatus SetSessionHandler(XmppSessionHandler handler);

		XmppReturnStatus Connect();
		XmppState GetState();
		bool IsEncrypted();
		XmppError GetError(ref System.Net.Sockets.SocketError subcode);
		XmlElement GetStreamError();
		XmppReturnStatus Disconnect();

		/// <summary>
		/// Handlers are added at a HandlerLevel, but RemoveStanzaHandler takes only the handler,
		/// not its level.
		/// </summary>
		XmppReturnStatus AddStanzaHandler(XmppStanzaHandler handler, HandlerLevel level);
		XmppReturnStatus RemoveStanzaHandler(XmppStanzaHandler handler);
		XmppReturnStatus SendStanza(XmlElement pelStanza);
		XmppReturnStatus SendRaw(string text);
		/// <summary>
		/// The cookie given here comes back in the handler's IqResponse and is the key
		/// RemoveIqHandler takes.
		/// </summary>
		XmppReturnStatus SendIq(XmlElement pelStanza, XmppIqHandler iq_handler, object cookie);
		XmppReturnStatus RemoveIqHandler(object cookie, ref XmppIqHandler iq_handler);
		XmppReturnStatus SendStanzaError(XmlElement pelOriginal, XmppStanzaError code, string text);

		Jid FullJid();
		string NextId();
		void poll();
		void Destructor();

		/// <summary>
		/// Registration results arrive as events; the failure event carries a string, and fuller
		/// details come from GetRegisterErrorStrings.
		/// </summary>
		event EventHandler RegistrationSuccessful;
		event EventHandler<TalkEventArgs.TypedEventArgs<string>> RegistrationUnsuccessful;
		event EventHandler<TalkEventArgs.CaptchaRegisterListEventArgs> CaptchaRegisterListResult;

		/// <summary>
		/// Hands back the register error details: code, type, name and text.
		/// </summary>
		void GetRegisterErrorStrings(out string code, out string type, out string name, out string text);
	}
}
