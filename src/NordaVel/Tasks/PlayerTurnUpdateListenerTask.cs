/*
 * Turns each turn-update IQ set into a NordaVelPlayerTurnStruct and raises it to subscribers.
 * HandleStanza queues only matching stanzas. ProcessStart takes one per run, answers it, copies
 * the player fields as text and picks a single button state from optional flag elements. Nothing
 * is kept between pushes but the queue.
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
	/// Long-lived listener for a change to the running turn (the turn push is PlayerTurnListenerTask):
	/// the player, its seat index, the previous player and which of the show / side-show / bet-show
	/// buttons now applies (the last present wins, as in the turn push). Each push is answered with
	/// an empty result.
	/// </summary>
	public class PlayerTurnUpdateListenerTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_TURNUPDATE = "cryl:iq:broadcast:turnupdate";
		protected static readonly QName QN_MELVIZO_TURNUPDATE_QUERY = new QName (true, NS_MELVIZO_TURNUPDATE, "query");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_PLAYER = new QName (true, NS_MELVIZO_TURNUPDATE, "player");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_INDEX = new QName (true, NS_MELVIZO_TURNUPDATE, "playerindex");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_PREVIOUS_PLAYER = new QName (true, NS_MELVIZO_TURNUPDATE, "previousplayer");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_SHOW = new QName (true, NS_MELVIZO_TURNUPDATE, "show");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_SIDE_SHOW = new QName (true, NS_MELVIZO_TURNUPDATE, "sideshow");
		protected static readonly QName QN_MELVIZO_TURNUPDATE_BET_SHOW = new QName (true, NS_MELVIZO_TURNUPDATE, "betshow");

		public event EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>> OnPlayerTurnUpdateReceived;

		public PlayerTurnUpdateListenerTask (Task parent) : base (parent, HandlerLevel.HL_TYPE)
		{
		}

		protected override TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza ();
			// STATE_BLOCKED parks the task until HandleStanza queues the next push.
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			// The push is answered before parsing, so the reply is sent whatever happens to the
			// rest.
			SendStanza (MakeIqResult (stanza));
			XmlElement query = stanza.FirstNamed (QN_MELVIZO_TURNUPDATE_QUERY);
			NordaVelPlayerTurnStruct turn = new NordaVelPlayerTurnStruct ();
			// The resource is dropped, so a sender room@server/x yields the table id room@server.
			turn.m_tableId = new Jid (stanza.Attr (XmppConstants.QN_FROM)).BareJid.Str ();
			turn.m_player = query.FirstNamedBodyText (QN_MELVIZO_TURNUPDATE_PLAYER);
			// The seat index stays as the element's text; no number is parsed here.
			turn.m_index = query.FirstNamedBodyText (QN_MELVIZO_TURNUPDATE_INDEX);
			turn.m_previousPlayer = query.FirstNamedBodyText (QN_MELVIZO_TURNUPDATE_PREVIOUS_PLAYER);
			// The state is defaulted first so a push with no flag element reports no button.
			turn.m_showSideShowState = ShowSideShowState.NO_BUTTON;
			if (query.FirstNamed (QN_MELVIZO_TURNUPDATE_SHOW) != null) turn.m_showSideShowState = ShowSideShowState.SHOW_BUTTON;
			if (query.FirstNamed (QN_MELVIZO_TURNUPDATE_SIDE_SHOW) != null) turn.m_showSideShowState = ShowSideShowState.SIDESHOW_BUTTON;
			// This check runs after show and sideshow, so a push carrying both show and betshow
			// gives BET_SHOW_BUTTON. Only the element's presence counts, not its content.
			if (query.FirstNamed (QN_MELVIZO_TURNUPDATE_BET_SHOW) != null) turn.m_showSideShowState = ShowSideShowState.BET_SHOW_BUTTON;
			var handler = OnPlayerTurnUpdateReceived;
			if (handler != null) {
				handler (this, new GenericEventArgs1<NordaVelPlayerTurnStruct> (turn));
			}
			// Returning STATE_START loops back for the next queued push.
			return TaskState.STATE_START;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// A stanza that is not an IQ set with this query returns false and stays with other
			// handlers.
			if (!MatchRequestIq (stanza, XmppConstants.STR_SET, QN_MELVIZO_TURNUPDATE_QUERY)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}
	}
}
