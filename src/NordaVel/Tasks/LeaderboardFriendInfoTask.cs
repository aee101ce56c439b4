/*
 * Runs one XMPP request about a friend's table: getLeaderboardFriendInfo builds the IQ get naming
 * the friend, the start step sends it, HandleStanza queues the matching reply and ProcessResponse
 * turns its query into a PlayerTableInfo. A reply raises the success or the error event, and a
 * timeout raises the error event. getLeaderboardFriendInfo must be called before the task starts,
 * since the start step sends the stanza it builds.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Asks the game server at which table a leaderboard friend plays and whether it can be
	/// joined. The reply's player defaults to the friend asked about, so MainApp can match it.
	/// </summary>
	public class LeaderboardFriendInfoTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_FRIENDTABLEINFO = "cryl:iq:friendtableinfo";
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_QUERY = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "query");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_PLAYER = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "player");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_JOIN = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "join");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_TABLEID = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "tableid");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_TABLETYPE = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "tabletype");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_BOOTVALUE = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "bootvalue");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_MESSAGE = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "message");
		protected static readonly QName QN_MELVIZO_FRIENDTABLEINFO_ERROR = new QName (true, NS_MELVIZO_FRIENDTABLEINFO, "error");
		/// <summary>
		/// Shared across instances; request ids run LeaderboardFriendInfoTask0,
		/// LeaderboardFriendInfoTask1 and so on.
		/// </summary>
		protected static int next_id = 0;

		public event EventHandler<GenericEventArgs1<PlayerTableInfo>> OnGetLeaderboardFriendInfoSuccess;
		public event EventHandler<GenericEventArgs1<string>> OnGetLeaderboardFriendInfoError;

		Jid server_;
		string friend_;
		string id_;
		XmlElement stanza_;

		public LeaderboardFriendInfoTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// After 30 seconds without a reply, OnTimeout raises the error event with a fixed
			// message.
			set_timeout_seconds (30);
		}

		public XmppReturnStatus getLeaderboardFriendInfo (string friendJid, Jid server)
		{
			server_ = server;
			friend_ = friendJid;
			id_ = "LeaderboardFriendInfoTask" + next_id++;
			stanza_ = MakeIq (XmppConstants.STR_GET, server, id_);
			XmlElement query = new XmlElement (QN_MELVIZO_FRIENDTABLEINFO_QUERY, true);
			XmlElement player = new XmlElement (QN_MELVIZO_FRIENDTABLEINFO_PLAYER);
			player.AddText (friendJid);
			query.AddElement (player);
			stanza_.AddElement (query);
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState OnTimeout ()
		{
			FireError ("LeaderboardFriendInfo task timeout");
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send ends the task in the error state without either event.
			return SendStanza (stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				// Block until HandleStanza queues the reply.
				return TaskState.STATE_BLOCKED;
			}
			XmlElement query = stanza.FirstNamed (QN_MELVIZO_FRIENDTABLEINFO_QUERY);
			// A non-result type or a missing query is a failure; the text comes from an error
			// element directly under the reply, else a fixed message.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT) || query == null) {
				XmlElement error = stanza.FirstNamed (QN_MELVIZO_FRIENDTABLEINFO_ERROR);
				FireError (error != null ? error.BodyText () : "Error occured");
				return TaskState.STATE_DONE;
			}
			PlayerTableInfo info = new PlayerTableInfo ();
			string player = query.FirstNamedBodyText (QN_MELVIZO_FRIENDTABLEINFO_PLAYER);
			// An empty or missing player falls back to the friend asked about, so a reply that
			// omits the player still names the friend the request was for.
			info.m_player = string.IsNullOrEmpty (player) ? friend_ : player;
			// True whenever a join element is present, whatever its text; an absent element gives
			// false.
			info.m_join = query.FirstNamed (QN_MELVIZO_FRIENDTABLEINFO_JOIN) != null;
			// Table id, type, boot value and message stay raw strings, unparsed.
			info.m_tableId = query.FirstNamedBodyText (QN_MELVIZO_FRIENDTABLEINFO_TABLEID);
			info.m_TableType = query.FirstNamedBodyText (QN_MELVIZO_FRIENDTABLEINFO_TABLETYPE);
			info.m_bootValue = query.FirstNamedBodyText (QN_MELVIZO_FRIENDTABLEINFO_BOOTVALUE);
			info.m_message = query.FirstNamedBodyText (QN_MELVIZO_FRIENDTABLEINFO_MESSAGE);
			var handler = OnGetLeaderboardFriendInfoSuccess;
			if (handler != null) {
				handler (this, new GenericEventArgs1<PlayerTableInfo> (info));
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// Claims only the reply from the queried server that carries this request's id.
			if (!MatchResponseIqFromArbitrary (stanza, server_, id_)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}

		void FireError (string error)
		{
			var handler = OnGetLeaderboardFriendInfoError;
			if (handler != null) {
				handler (this, new GenericEventArgs1<string> (error));
			}
		}
	}
}
