/*
 * Contract for authentication done before the XMPP stream starts; it extends SaslHandler, so one
 * object runs this step, raises AuthDone and also supplies SASL mechanisms.
 */
using System;

using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Interfaces.XMPP
{
	/// <summary>
	/// Performs authentication outside of xmpp, for example: NoPing.
	/// </summary>
	public interface PreXmppAuth : SaslHandler
	{
		void StartPreXmppAuth(Jid jid, TalkSocketAddress server, string pass, gameCenterAuth gcAuthdet, string auth_cookie);

		event EventHandler AuthDone;

		bool IsAuthDone();
		bool IsAuthorized();
		bool HadError();
		System.Net.Sockets.SocketError GetError();
		CaptchaChallenge GetCaptchaChallenge();
		string GetAuthCookie();
	}
}
