/*
 * Sends an IQ "set" holding an auth token, client version and platform, then reports the server's
 * answer as a string through a success or error event. SyncWithGoogle must build the request while
 * the task is in STATE_INIT. ProcessStart sends it, and HandleStanza claims the reply with the
 * matching id, queues it to let ProcessResponse finish, and parses it immediately. A 30-second
 * timeout also fires the error event.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Text;

namespace NordaVel.Tasks
{
	public class SyncGoogleTask : XmppTask
	{
		#region private variables

		protected static readonly string NS_MELVIZO_SYNC_GOOGLE_LOGIN = "game:iq:gamecentercheck";
		protected readonly static XMLLite.QName QN_MELVIZO_SYNC_GOOGLE_LOGIN_QUERY = new XMLLite.QName (true, NS_MELVIZO_SYNC_GOOGLE_LOGIN, "query");
		protected readonly static XMLLite.QName QN_MELVIZO_SYNC_GOOGLE_LOGIN_AUTH_TOKEN = new XMLLite.QName (true, NS_MELVIZO_SYNC_GOOGLE_LOGIN, "auth2");
		protected readonly static XMLLite.QName QN_MELVIZO_SYNC_GOOGLE_LOGIN_PLATFORM = new XMLLite.QName (true, NS_MELVIZO_SYNC_GOOGLE_LOGIN, "platform");
		protected readonly static XMLLite.QName QN_MELVIZO_SYNC_GOOGLE_LOGIN_VERSION = new XMLLite.QName (true, NS_MELVIZO_SYNC_GOOGLE_LOGIN, "version");
		protected readonly static XMLLite.QName QN_MELVIZO_SYNC_GOOGLE_LOGIN_ERROR_MESSAGE_PORT_ACCOUNT = new XMLLite.QName (true, NS_MELVIZO_SYNC_GOOGLE_LOGIN, "porterror");
		/// <summary>
		/// Shared by all instances, so ids run "SyncGoogleAccountTask0", "SyncGoogleAccountTask1",
		/// and so on.
		/// </summary>
		protected static int next_id_ = 0;
		string id_;
		XmlElement stanza_;

		#endregion

		#region public functions

		#region implicit variables

		public event System.EventHandler<GenericEventArgs1<string>> onSyncGoogleTaskSuccess;
		public event System.EventHandler<GenericEventArgs1<string>> onSyncGoogleTaskError;

		#endregion

		public SyncGoogleTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			onSyncGoogleTaskSuccess = null; 
			onSyncGoogleTaskError = null;
		}
		#endregion

		#region proctected functions

		protected override TaskState OnTimeout ()
		{
			// On timeout, subscribers get the error event with an empty string before the base
			// timeout handling runs.
			this.FireSyncGoogleAccountError(string.Empty);

			return base.OnTimeout ();
		}
			
		/// <summary>
		/// Returns BADSTATE once the task has left STATE_INIT. The arguments are not checked for
		/// null, and the built stanza is only sent when the task starts.
		/// </summary>
		public XmppReturnStatus SyncWithGoogle(
			string authVal, Jid server,
			string platform, string version)
		{
			if (state_ != TaskState.STATE_INIT) {
				
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId ();
			XmlElement stanza = MakeIq (XmppConstants.STR_SET, server, id_);        
			XmlElement syncgoogleLogin_query = new XmlElement (QN_MELVIZO_SYNC_GOOGLE_LOGIN_QUERY, true);
			XmlElement syncgoogleLogin_authVal = new XmlElement (QN_MELVIZO_SYNC_GOOGLE_LOGIN_AUTH_TOKEN, true); 
			// The token and version are added with AddText, while the platform below is set with
			// SetBodyText.
			syncgoogleLogin_authVal.AddText (authVal);

			XmlElement syncgoogleLogin_version = new XmlElement (QN_MELVIZO_SYNC_GOOGLE_LOGIN_VERSION, true); 
			syncgoogleLogin_version.AddText (version);

			XmlElement syncgoogleLogin_platform = new XmlElement (QN_MELVIZO_SYNC_GOOGLE_LOGIN_PLATFORM); 
			syncgoogleLogin_platform.SetBodyText (platform);
			syncgoogleLogin_query.AddElement (syncgoogleLogin_authVal);
			syncgoogleLogin_query.AddElement (syncgoogleLogin_version);
			syncgoogleLogin_query.AddElement (syncgoogleLogin_platform);
			stanza.AddElement (syncgoogleLogin_query);
			// Kept for ProcessStart. The id_ above is what HandleStanza matches against.
			stanza_ = stanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected string NextId ()
		{
			StringBuilder sb = new StringBuilder ("SyncGoogleAccountTask");
			   sb.Append (next_id_++);
			   return sb.ToString ();
		}

		/// <summary>
		/// A failed send ends the task in STATE_ERROR. Otherwise it waits in STATE_RESPONSE.
		/// </summary>
		protected override TaskState ProcessStart ()
		{

			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
				return TaskState.STATE_ERROR;
			}

			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Completes once a matched reply has been queued. Events were already fired in
		/// HandleStanza.
		/// </summary>
		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza( XmlElement stanza )
		{
			Jid jid = XmppConstants.JID_EMPTY;
			// Passes the empty JID with id_, so only replies carrying this request's id are
			// claimed.
			if( !MatchResponseIqFromArbitrary( stanza, jid, id_ ) ) {
				return false;
			}
			QueueStanza( stanza );
			this.ParseResponse ( stanza );
			return true;
		}

		/// <summary>
		/// A non-"result" reply fires the error event with the porterror text or "Auth Expired". A
		/// result fires success with the fixed text "Auth Success" only if the query element is
		/// present, and no other reply data is passed on.
		/// </summary>
		protected void ParseResponse(XmlElement stanza)
		{
			Jid botId = new Jid(stanza.Attr(XmppConstants.QN_FROM));
						
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				string errString;
				XmlElement eElem = stanza.FirstNamed (QN_MELVIZO_SYNC_GOOGLE_LOGIN_ERROR_MESSAGE_PORT_ACCOUNT);
				if (eElem != null) {
					errString = eElem.BodyText ();
				} else {
					errString = "Auth Expired";
				}
				bool isAuthExpired = false;
				UnityEngine.Debug.LogError ("Inside Error case Of Google Sync : Error String>>> " + errString);
				
				this.FireSyncGoogleAccountError(errString);

			} else {
				XmlElement eElem = stanza.FirstNamed (QN_MELVIZO_SYNC_GOOGLE_LOGIN_QUERY);

				if (eElem != null) {


					string str = "Auth Success";

					this.FireSyncGoogleAccountSuccess(str);
				}
			}
		}

		/// <summary>
		/// Raised only when a handler is subscribed. It is virtual so subclasses can change the
		/// reporting.
		/// </summary>
		protected virtual void FireSyncGoogleAccountError(string str)
		{
			if( onSyncGoogleTaskError != null ) {
				onSyncGoogleTaskError( this, new GenericEventArgs1<string>( str ) );
			}
		}

		protected virtual void FireSyncGoogleAccountSuccess(string str)
		{
			if( onSyncGoogleTaskSuccess != null ) {
				onSyncGoogleTaskSuccess( this, new GenericEventArgs1<string>( str ) );
			}

		}
		#endregion
	}
}
