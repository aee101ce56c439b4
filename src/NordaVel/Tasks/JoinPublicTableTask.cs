/*
 * Sends an XMPP iq set asking a server to join a public table and turns the reply into success or
 * error events. JoinPublicTable must run while the task is in its init state. It builds a query
 * from TableData (optional table id, tournament marker and deck text), adds the platform and an
 * empty variation element, and stores the result for ProcessStart to send. HandleStanza claims the
 * reply with the matching id, queues it so ProcessResponse can end the task, and parses it
 * immediately. On success the reported table id is the sender's bare JID; on failure the error
 * text and two flags, one for the chips dialog and one for the video ad, go to listeners.
 */
using System;
using System.Text;
using libjingleCSharp.Source;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using UnityEngine;
namespace NordaVel.Tasks
{
	class JoinPublicTableTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_JOIN_PUBLIC_TABLE = "cryl:iq:jointable";
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_QUERY = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "query");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_TABLEID = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "tableid");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "error");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_PLATFORM = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "platform");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_VARIATION = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "variation");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_CONVERT_GEMS = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "convertgems");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_SHOW_VIDEO = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "showvideo");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_TOURNAMENT = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "tournament");
		protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_DECK_ELEMENT = new QName(true, NS_MELVIZO_JOIN_PUBLIC_TABLE, "deck_ele");
		/// <summary>
		/// Shared across all instances; NextId post-increments it, so ids run JoinPublicTableTask0,
		/// JoinPublicTableTask1 and so on.
		/// </summary>
		protected static int nextId_ = 0;

		private string id_;
		/// <summary>
		/// The first flag is set by a convertgems child of the error reply's query element, the
		/// second by a showvideo child.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string /* error */, bool /*showchipsdialog box*/, bool /*show video ad  */>> OnJoinError;
		public event EventHandler<GenericEventArgs1<string /* table id */>> OnJoinSuccess;
		private XmlElement stanza_;
		public JoinPublicTableTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}
		/// <summary>
		/// Both events are cleared after base teardown, so listeners are no longer reached through
		/// this task.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor();
			OnJoinSuccess = null;
			OnJoinError = null;
		}
		public XmppReturnStatus JoinPublicTable(Jid server, string platform,TableData tableData_)
		{
			// A null server, or a task that has already left its init state, is rejected before
			// anything is built.
			if (server == null || GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();
			XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);
			XmlElement query = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_QUERY, true);
			// Without a table id, the query carries no tableid child.
			if (!string.IsNullOrEmpty(tableData_.tableId_))
			{
				XmlElement tableId = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_TABLEID, true);
				tableId.SetBodyText(tableData_.tableId_);
				query.AddElement(tableId);
			}
			// The tournament marker is an empty element; its presence alone is the signal.
			if (tableData_.isTournament)
            {
				XmlElement tournament = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_TOURNAMENT);
				query.AddElement(tournament);
			}
			iq.AddElement(query);
				// The deck element is created every time but is attached only when defaultCharStr
				// has text.
				XmlElement deck = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_DECK_ELEMENT);
				if (!string.IsNullOrEmpty(tableData_.defaultCharStr)) {
					deck.SetBodyText(tableData_.defaultCharStr);
					query.AddElement(deck);
				}
            XmlElement platformEle = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_PLATFORM);
			platformEle.SetBodyText(platform);
			query.AddElement(platformEle);
            // The variation element is always sent empty.
            query.AddElement(new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_VARIATION));
            // The stanza is stored for ProcessStart; nothing is sent here.
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }
		public string NextId()
		{
			StringBuilder sb = new StringBuilder("JoinPublicTableTask");
			sb.Append(JoinPublicTableTask.nextId_++);
			return (sb.ToString());
		}



		protected override TaskState OnTimeout()
		{
			// Listeners get an empty message with both flags false, and then the base class
			// decides the resulting state.
			FireJoinPublicTableError(string.Empty, false, false);
			return base.OnTimeout();
		}
		protected override TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				// The task waits until HandleStanza queues the reply; a single reply finishes it.
				return TaskState.STATE_BLOCKED;
			}

			return TaskState.STATE_DONE;
		}
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid JID_EMPTY = XmppConstants.JID_EMPTY;
			// Replies with a different id are left for other handlers.
			if (!MatchResponseIqFromArbitrary(stanza, JID_EMPTY, id_))
			{
				return false;
			}
			QueueStanza(stanza);
			// Events fire during stanza handling, before ProcessResponse dequeues the stanza.
			ParseResponse(stanza);          
			return true;
		}
		protected void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			// Any type other than result takes the failure path.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string error = string.Empty;
				bool showChipsDialog = false;
				// isTournament is read only for the log line and is not passed to listeners.
				bool isTournament = false;
				bool showVideoAds = false;
				XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR);
				if (null != errorElement)
				{
					error = errorElement.BodyText();
				}
				XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_QUERY);
				if (queryElement != null)
                {
					// The flags depend only on whether these marker elements exist under the
					// query; their text is ignored.
					showChipsDialog = (queryElement.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_CONVERT_GEMS) != null) ? true : false;
					showVideoAds = (queryElement.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_SHOW_VIDEO) != null) ? true : false;
					isTournament = (queryElement.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_TOURNAMENT) != null) ? true : false;
				}
				Debug.LogError("Inside JoinTable Error Case : showBuyChipsAlert : "+ showChipsDialog + " showVideoAds : " + showVideoAds + " isTournament " + isTournament);
				FireJoinPublicTableError(error, showChipsDialog, showVideoAds);
				return;
			}
			// A result with no query element raises neither event, although the task still
			// finishes through ProcessResponse.
			XmlElement resultElement = stanza.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_QUERY);
			if (resultElement != null)
			{
				// For example, a reply from room@server/resource gives room@server as the table
				// id.
				string tableId = from.BareJid.Str();
				FireJoinPublicTableSuccess(tableId);

			}
		}
		/// <summary>
		/// Subclasses may override this; the log call runs even when no listener is attached.
		/// </summary>
		protected virtual void FireJoinPublicTableSuccess(string tableId)
		{
			Debug.LogError("FireJoinPublicTableSuccess " + tableId);
			if (OnJoinSuccess != null)
			{
				OnJoinSuccess(this, new GenericEventArgs1<string>(tableId));
			}
		}
		protected virtual void FireJoinPublicTableError(string error, bool showChipsDialog, bool showVideoAds)
		{
			if (OnJoinError != null)
			{
				OnJoinError(this, new GenericEventArgs3<string, bool, bool>(error,showChipsDialog,showVideoAds));
			}		
		}
	}
}
