/*
 * Sends an XMPP iq set asking a server to join a tournament at a given level. It then raises
 * success with the sender's bare JID and the level echoed back, or error with a message.
 * JoinTournamentTable builds and stores the request only while the task is in its init state.
 * ProcessStart sends it, and HandleStanza claims the reply by id, queues it for ProcessResponse to
 * end the task and parses it at once. The element names are built in the constructor, and the
 * error text falls back to a fixed message when the reply carries none.
 */
using System;
using libjingleCSharp.Source;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;

namespace NordaVel.Tasks
{
	public class JoinTournamentTask : XmppTask
	{
		/// <summary>
		/// This field is static yet assigned in every constructor; the QName fields below are per
		/// instance and set from it, so they hold values only after construction.
		/// </summary>
		protected static string NS_MELVIZO_JOIN_TOURNAMENT_TABLE;
		protected QName QN_MELVIZO_JOIN_TOURNAMENT_TABLE_QUERY;
		protected QName QN_MELVIZO_JOIN_TOURNAMENT_TABLE_ERROR;
		protected QName QN_MELVIZO_JOIN_TOURNAMENT_ID;
		protected QName QN_MELVIZO_JOIN_TOURNAMENT_TABLE_VERSION;
		/// <summary>
		/// Shared by all instances, so ids run JoinTournamentTask0, JoinTournamentTask1 and so on.
		/// </summary>
		protected static int next_id = 0;

		private String id_;
		/// <summary>
		/// The level string is read back from the reply's id element, so it is empty if the server
		/// leaves that element out.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string /* table id */, string /* level */>> OnJoinTournamentSuccess;
		public event EventHandler<GenericEventArgs1<string /* error */>> OnJoinTournamentError;

		private XmlElement stanza_;
		public JoinTournamentTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			NS_MELVIZO_JOIN_TOURNAMENT_TABLE = "cryl:iq:jointournament";
			QN_MELVIZO_JOIN_TOURNAMENT_TABLE_QUERY = new QName(true, NS_MELVIZO_JOIN_TOURNAMENT_TABLE, "query");
			QN_MELVIZO_JOIN_TOURNAMENT_TABLE_ERROR = new QName(true, NS_MELVIZO_JOIN_TOURNAMENT_TABLE, "error");
			QN_MELVIZO_JOIN_TOURNAMENT_ID = new QName(true, NS_MELVIZO_JOIN_TOURNAMENT_TABLE, "id");
			QN_MELVIZO_JOIN_TOURNAMENT_TABLE_VERSION = new QName(true, NS_MELVIZO_JOIN_TOURNAMENT_TABLE, "version");
			set_timeout_seconds(30);
		}

		public XmppReturnStatus JoinTournamentTable(Jid server, string level, string version)
		{
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();
			XmlElement stanza = MakeIq("set", server, id_);
			XmlElement query = new XmlElement(QN_MELVIZO_JOIN_TOURNAMENT_TABLE_QUERY, true);
			// A null or empty version leaves the version element out of the query.
			if (!string.IsNullOrEmpty(version))
			{
				XmlElement versionEle = new XmlElement(QN_MELVIZO_JOIN_TOURNAMENT_TABLE_VERSION);
				versionEle.AddText(version);
				query.AddElement(versionEle);
			}
			XmlElement levelEle = new XmlElement(QN_MELVIZO_JOIN_TOURNAMENT_ID, true);
			// The level goes into the id element; level must not be null, because ToString is
			// called on it.
			levelEle.AddText(level.ToString());
			query.AddElement(levelEle);
			stanza.AddElement(query);
			// The stanza is stored for ProcessStart; this method must be called before the task
			// starts.
			stanza_ = stanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		public override void Destructor()
		{
			base.Destructor();
			OnJoinTournamentError = null;
			OnJoinTournamentSuccess = null;
		}
		protected virtual string NextId()
		{
			return "JoinTournamentTask" + JoinTournamentTask.next_id++;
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
				// The task stays blocked until HandleStanza queues the reply; one reply finishes
				// it.
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid JID_EMPTY = XmppConstants.JID_EMPTY;
			// Only the iq response carrying this task's id is claimed; others return false for
			// other handlers.
			if (!MatchResponseIqFromArbitrary(stanza, JID_EMPTY, id_))
			{
				return false;
			}
			QueueStanza(stanza);
			// Events fire here, before ProcessResponse dequeues the stanza.
			ParseResponse(stanza);


			return true;
		}
		protected void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				// This default is used when the error reply has no top-level error element in this
				// namespace.
				string error = "Tournament Error! Please try after some time.";
				XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_JOIN_TOURNAMENT_TABLE_ERROR);
				if (errorElement != null)
				{
					error = errorElement.BodyText();
				}
				FireJoinTournamentError(error);
			}
			else
			if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_JOIN_TOURNAMENT_TABLE_QUERY);
				// A result without a query element raises no event, though the task still
				// finishes.
				if (queryElement != null)
				{
					// For example, a reply from t1@host/x gives t1@host as the table id.
					string tableId = from.BareJid.Str();
					string level = string.Empty;
					XmlElement levelElement = queryElement.FirstNamed(QN_MELVIZO_JOIN_TOURNAMENT_ID);
					if (levelElement != null)
					{
						level = levelElement.BodyText();
					}
					FireJoinTournamentSuccess(tableId, level);
				}
			}		
		}
		protected virtual void FireJoinTournamentError(string error)
		{
			if (OnJoinTournamentError != null)
			{
				OnJoinTournamentError(this, new GenericEventArgs1<string>(error));
			}
		}
		protected virtual void FireJoinTournamentSuccess(string tableId, string level)
		{
			if (OnJoinTournamentSuccess != null)
			{
				OnJoinTournamentSuccess(this, new GenericEventArgs2<string, string>(tableId, level));
			}
		}
	}
}
