/*
 * Listens for leader pushes for as long as the task runs: HandleStanza claims each IQ set carrying
 * the leader query and queues it, and the start step takes one queued push per run, acknowledges
 * it, raises the event and returns to start for the next one.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Long-lived listener for a table's "leading player" push. Each push is answered with an
	/// empty result and raised as (table bare jid, player).
	/// </summary>
	public class LeaderPlayerListenerTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_LEADER = "cryl:iq:broadcast:leader";
		protected static readonly QName QN_MELVIZO_LEADER_QUERY = new QName (true, NS_MELVIZO_LEADER, "query");
		protected static readonly QName QN_MELVIZO_LEADER_PLAYER = new QName (true, NS_MELVIZO_LEADER, "player");

		public event EventHandler<GenericEventArgs2<string, string>> OnLeaderPlayerReceived;

		public LeaderPlayerListenerTask (Task parent) : base (parent, HandlerLevel.HL_TYPE)
		{
		}

		protected override TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			// The push is acknowledged before it is parsed, so the sender gets its result even
			// when no listener is attached.
			SendStanza (MakeIqResult (stanza));
			string table = new Jid (stanza.Attr (XmppConstants.QN_FROM)).BareJid.Str ();
			string player = stanza.FirstNamed (QN_MELVIZO_LEADER_QUERY).FirstNamedBodyText (QN_MELVIZO_LEADER_PLAYER);
			var handler = OnLeaderPlayerReceived;
			if (handler != null) {
				handler (this, new GenericEventArgs2<string, string> (table, player));
			}
			// Returning to start keeps the task alive; it blocks again once the queue is empty.
			return TaskState.STATE_START;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			if (!MatchRequestIq (stanza, XmppConstants.STR_SET, QN_MELVIZO_LEADER_QUERY)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}
	}
}
