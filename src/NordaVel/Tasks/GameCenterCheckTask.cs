/*
 * Sends a signed identity check to a server as one IQ get and reports the outcome through two
 * events. A caller first calls gameCenterCheck while the task is still in its initial state, which
 * builds the request and stores it in stanza_. Starting the task then makes ProcessStart send it
 * and wait. HandleStanza claims the reply whose id equals id_, queues it to wake ProcessResponse,
 * and parses it at once, so OnGameCenterSuccess or OnGameCenterError fires before the task reaches
 * its done state. If no reply comes within 30 seconds, OnTimeout raises the error event with a
 * null message.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Text;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Tasks
{
	public class GameCenterCheckTask : XmppTask
	{
		/// <summary>
		/// Raised from ParseResponse only when the reply has type result and contains a query
		/// element.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameCenterResponseData>> OnGameCenterSuccess;
		/// <summary>
		/// Carries the error_msg text when the reply type is not result, or null when the task
		/// times out.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnGameCenterError;

		/// <summary>
		/// Shared namespace for every element below; reply children must carry it for FirstNamed to
		/// find them.
		/// </summary>
		protected static readonly String NS_MELVIZO_GAMECENTER_CHECK = "game:iq:gamecenter";

		protected static readonly QName QN_MELVIZO_GAMECENTER_QUERY = new QName(true, NS_MELVIZO_GAMECENTER_CHECK, "query");
		protected static readonly QName QN_MELVIZO_GAMECENTER_PLAYERID = new QName(true, NS_MELVIZO_GAMECENTER_CHECK, "playerid");	
		protected static readonly QName QN_MELVIZO_GAMECENTER_PUBLICURL = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "publicurl");
		protected static readonly QName QN_MELVIZO_GAMECENTER_TIMESTAMP = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "timestamp");
		protected static readonly QName QN_MELVIZO_GAMECENTER_SIGNATURE = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "signature");
		protected static readonly QName QN_MELVIZO_GAMECENTER_SALT = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "salt");
		protected static readonly QName QN_MELVIZO_GAMECENTER_BUNDLEID = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "bundleid");

		protected static readonly QName QN_MELVIZO_GAMECENTER_STATUS = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "status");
		protected static readonly QName QN_MELVIZO_GAMECENTER_ERRORMSG = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "error_msg");
		protected static readonly QName QN_MELVIZO_GAMECENTER_USERID = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "user_id");
		protected static readonly QName QN_MELVIZO_GAMECENTER_USERNAME = new QName (true, NS_MELVIZO_GAMECENTER_CHECK, "user_name");

		/// <summary>
		/// Static, so the counter is shared by every instance of this class and each new request
		/// gets a different id.
		/// </summary>
		protected static int nextId_ = 0;
		/// <summary>
		/// Id put on the outgoing IQ; HandleStanza uses it to recognise the reply to this request.
		/// </summary>
		private string id_;
		private XmlElement stanza_;
		private ServerRequestdata serverReqData;

		public GameCenterCheckTask(Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// If the task has not finished within 30 seconds, OnTimeout runs and fires the error
			// event.
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			// Subscribers are dropped after base cleanup, so a destroyed task holds no listeners
			// and notifies nobody.
			this.OnGameCenterSuccess = null;
			this.OnGameCenterError = null;
		}

		public XmppReturnStatus gameCenterCheck (Jid server, string publicUrl, string timeStamp, string signature,
			string salt, string playerId, string platform, string Version, string bundleId)
		{
			// Building is allowed only before the task starts; a null server also returns BADSTATE
			// and leaves stanza_ unset.
			if (GetState () != TaskState.STATE_INIT || server == null)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			// The first call in the process yields "GameCenterCheckTask0", the next
			// "GameCenterCheckTask1", and so on.
			id_ = NextId (); //this will be the value in the request
	
			XmlElement iq = MakeIq (XmppConstants.STR_GET, server, id_);
       		 
			// The query opens the namespace, and its children go out in this order: publicurl,
			// timestamp, signature, salt, bundleid, playerid.
			XmlElement QueryTag  = new XmlElement (QN_MELVIZO_GAMECENTER_QUERY, true);
	
			XmlElement publicUrlElement  = new XmlElement (QN_MELVIZO_GAMECENTER_PUBLICURL);
			publicUrlElement.AddText(publicUrl);
			QueryTag.AddElement(publicUrlElement);

			XmlElement timeStampElement  = new XmlElement (QN_MELVIZO_GAMECENTER_TIMESTAMP);
			timeStampElement.AddText(timeStamp);
			QueryTag.AddElement(timeStampElement);

			XmlElement signatureElelent  = new XmlElement (QN_MELVIZO_GAMECENTER_SIGNATURE);
			signatureElelent.AddText(signature);
			QueryTag.AddElement(signatureElelent);

			XmlElement saltElement  = new XmlElement (QN_MELVIZO_GAMECENTER_SALT);
			saltElement.AddText(salt);
			QueryTag.AddElement(saltElement);

			XmlElement bundleidElement  = new XmlElement (QN_MELVIZO_GAMECENTER_BUNDLEID);
			bundleidElement.AddText(bundleId);
			QueryTag.AddElement(bundleidElement);

			XmlElement playerIdElement  = new XmlElement (QN_MELVIZO_GAMECENTER_PLAYERID);
			playerIdElement.AddText(playerId);
			QueryTag.AddElement(playerIdElement);
			
			iq.AddElement (QueryTag);

			// Kept for ProcessStart to send; nothing goes on the wire here.
			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
	
		}

	
		protected override TaskState OnTimeout ()
		{
			fireGameCenterCheckErrorEvent ();
			return base.OnTimeout ();
		}

		/// <summary>
		/// Returns BLOCKED until HandleStanza has queued the reply, then finishes; parsing already
		/// happened in HandleStanza, so the dequeued stanza is not examined.
		/// </summary>
		protected override TaskState ProcessResponse ()
		{
			XmlElement response = NextStanza ();
			if (response == null)
				{
				return TaskState.STATE_BLOCKED;
				}
			return TaskState.STATE_DONE;
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send ends the task in error without firing either event.
			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				{
				return TaskState.STATE_ERROR;
				}
			return TaskState.STATE_RESPONSE;
		}

		protected string NextId ()
		{
			StringBuilder id = new StringBuilder ("GameCenterCheckTask");
			id.Append (nextId_++);
			return id.ToString ();
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// With an empty expected sender, the match is made on the id alone, whatever JID the
			// reply comes from.
			Jid expectedSender = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary (stanza, expectedSender, id_))
				return false;
			// Queueing wakes ProcessResponse; returning true marks the stanza as consumed by this
			// task.
			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			if (stanza == null) {
				return;
			} 

			string type = stanza.Attr (XmppConstants.QN_TYPE);

			// Any type other than result, including a missing type attribute, counts as an error;
			// error_msg is looked up directly under the IQ, not inside query, and is empty if
			// absent.
			if (String.IsNullOrEmpty(type) || !type.Equals(XmppConstants.STR_RESULT))
			{
				string errText = string.Empty;
				XmlElement errEl = stanza.FirstNamed (QN_MELVIZO_GAMECENTER_ERRORMSG);
				if (errEl != null)
					errText = errEl.BodyText ();
				fireGameCenterCheckErrorEvent (errText);
			} else if (type != null) 
			{
				//we have a result
				XmlElement queryResult = stanza.FirstNamed (QN_MELVIZO_GAMECENTER_QUERY);
				// A result without a query fires no event, though the task still completes through
				// ProcessResponse.
				if (queryResult == null) {
					return;
				}

				// Each field stays empty when its element is missing, so a result with an empty
				// query still fires success with three empty strings.
				string playerId = string.Empty;
				string playerStatus = string.Empty;
				string playerName = string.Empty;

				XmlElement playerIdEl = queryResult.FirstNamed (QN_MELVIZO_GAMECENTER_USERID);
				if (playerIdEl != null) {
					playerId = playerIdEl.BodyText ();
					Debug.LogError("<<<<userID>>>>" + playerId);
				}
				XmlElement playerNameEl = queryResult.FirstNamed (QN_MELVIZO_GAMECENTER_USERNAME);
				if (playerNameEl != null) {
					playerName = playerNameEl.BodyText ();
					Debug.LogError("<<<<userName>>>>" + playerName);
				}

				XmlElement playerStatusEl = queryResult.FirstNamed (QN_MELVIZO_GAMECENTER_STATUS);
				if (playerStatusEl != null) {
					playerStatus = playerStatusEl.BodyText ();
					Debug.LogError("<<<<status>>>>" + playerStatus);
				}

				GameCenterResponseData gameCenterReponse = new GameCenterResponseData(playerStatus, null, playerId, playerName, serverReqData);
				fireGameCenterCheckSuccessEvent(gameCenterReponse);
			}	
		}
			
		protected virtual void fireGameCenterCheckSuccessEvent(GameCenterResponseData Info)
		{
			// Copying the delegate before the null check keeps the invoke valid even if the last
			// listener unsubscribes in between.
			EventHandler<GenericEventArgs1<GameCenterResponseData>> handler = this.OnGameCenterSuccess;
			if (handler != null)
				handler (this, new GenericEventArgs1<GameCenterResponseData> (Info));
		}

		private void fireGameCenterCheckErrorEvent (string error = null)
		{
			EventHandler<GenericEventArgs1<string>> handler = this.OnGameCenterError;
			if (handler != null)
				handler (this, new GenericEventArgs1<string> (error));
		}
	}
}
