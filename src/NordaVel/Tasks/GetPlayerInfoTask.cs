/*
 * Runs one XMPP request to a table for one player's stats: GetPlayerInfo builds the IQ get with
 * the player inside the query, the start step sends it, HandleStanza queues the reply from that
 * table and ProcessResponse copies the stats and achievements into a GetPlayerInfoTaskData.
 * NewData seeds every event payload with the table and player, so a listener can tell which
 * request a result or failure belongs to. GetPlayerInfo must run before the task starts, as both
 * the sent stanza and NewData read what it stores.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Asks a table for one seated player's stats (money, wins, games, achievements). Both events
	/// carry a GetPlayerInfoTaskData with the table and the player; the error one has nothing else.
	/// </summary>
	public class GetPlayerInfoTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_PLAYERINFO = "cryl:iq:playerinfo";
		protected static readonly QName QN_MELVIZO_PLAYERINFO_QUERY = new QName (true, NS_MELVIZO_PLAYERINFO, "query");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_PLAYER = new QName (true, NS_MELVIZO_PLAYERINFO, "player");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_MONEY = new QName (true, NS_MELVIZO_PLAYERINFO, "money");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_WINS = new QName (true, NS_MELVIZO_PLAYERINFO, "wins");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_TOTALGAMES = new QName (true, NS_MELVIZO_PLAYERINFO, "totalgames");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_MONEYDIFF = new QName (true, NS_MELVIZO_PLAYERINFO, "moneydiff");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_CHATBLOCK = new QName (true, NS_MELVIZO_PLAYERINFO, "chatblock");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_ACHIEVEMENT = new QName (true, NS_MELVIZO_PLAYERINFO, "achievement");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_NAME = new QName (true, NS_MELVIZO_PLAYERINFO, "name");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_URL = new QName (true, NS_MELVIZO_PLAYERINFO, "url");
		protected static readonly QName QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_DESC = new QName (true, NS_MELVIZO_PLAYERINFO, "desc");
		/// <summary>
		/// Shared across instances, giving request ids GetPlayerInfoTask0, GetPlayerInfoTask1 and
		/// so on.
		/// </summary>
		protected static int next_id = 0;

		public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnPlayerInfoSuccess;
		public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnPlayerInfoError;

		Jid table_;
		string player_;
		string id_;
		XmlElement stanza_;

		public GetPlayerInfoTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// After 30 seconds without a reply, OnTimeout raises the error event.
			set_timeout_seconds (30);
		}

		public XmppReturnStatus GetPlayerInfo (Jid table, string player)
		{
			table_ = table;
			player_ = player;
			id_ = "GetPlayerInfoTask" + next_id++;
			stanza_ = MakeIq (XmppConstants.STR_GET, table, id_);
			XmlElement query = new XmlElement (QN_MELVIZO_PLAYERINFO_QUERY, true);
			XmlElement playerElem = new XmlElement (QN_MELVIZO_PLAYERINFO_PLAYER);
			playerElem.AddText (player);
			query.AddElement (playerElem);
			stanza_.AddElement (query);
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState OnTimeout ()
		{
			// The timeout payload has only the table, the player and an empty achievement list.
			Fire (OnPlayerInfoError, NewData ());
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send ends the task in the error state with no event.
			return SendStanza (stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				// Wait until HandleStanza queues the reply.
				return TaskState.STATE_BLOCKED;
			}
			GetPlayerInfoTaskData data = NewData ();
			XmlElement query = stanza.FirstNamed (QN_MELVIZO_PLAYERINFO_QUERY);
			// A non-result type and a result without a query both count as failure; no error text
			// is read, so the payload keeps only its seeded values.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT) || query == null) {
				Fire (OnPlayerInfoError, data);
				return TaskState.STATE_DONE;
			}
			// Stats are kept as the raw element texts, with no number parsing.
			data.money = query.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_MONEY);
			data.wins = query.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_WINS);
			data.totalGames = query.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_TOTALGAMES);
			data.moneydiff = query.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_MONEYDIFF);
			data.chatBlockStatus = query.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_CHATBLOCK);
			// Each achievement element becomes one entry in document order; with none, the list
			// stays empty rather than null.
			for (XmlElement a = query.FirstNamed (QN_MELVIZO_PLAYERINFO_ACHIEVEMENT); a != null; a = a.NextNamed (QN_MELVIZO_PLAYERINFO_ACHIEVEMENT)) {
				data.achievements.Add (new Achievement {
					aName = a.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_NAME),
					aUrl = a.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_URL),
					aDescription = a.FirstNamedBodyText (QN_MELVIZO_PLAYERINFO_ACHIEVEMENT_DESC)
				});
			}
			Fire (OnPlayerInfoSuccess, data);
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// Claims only the reply from the queried table that carries this request's id.
			if (!MatchResponseIqFromArbitrary (stanza, table_, id_)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}

		GetPlayerInfoTaskData NewData ()
		{
			// Reads table_, so GetPlayerInfo must have run first; the fresh list keeps
			// achievements non-null in every payload.
			return new GetPlayerInfoTaskData { tableId = table_.BareJid, player = player_, achievements = new List<Achievement> () };
		}

		void Fire (EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> handler, GetPlayerInfoTaskData data)
		{
			if (handler != null) {
				handler (this, new GenericEventArgs1<GetPlayerInfoTaskData> (data));
			}
		}
	}
}
