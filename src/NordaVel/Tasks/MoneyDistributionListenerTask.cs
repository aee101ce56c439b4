/*
 * Turns each pot-distribution IQ set into a MoneyDistributionStruct and raises it to subscribers.
 * HandleStanza, called by the dispatcher, queues matching stanzas. ProcessStart then takes one per
 * run, replies, reads every seat and fires the event. AddAll collects the body text of repeated
 * child elements for both the seat and its win info.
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
	/// Long-lived listener for a table's pot distribution push: one seat per winner with the
	/// amount won, the player's cards and the winning hand (its cards, kickers and name). Each
	/// push is answered with an empty result.
	/// </summary>
	public class MoneyDistributionListenerTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_MONEYDISTRIBUTION = "cryl:iq:broadcast:moneydistribution";
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_QUERY = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "query");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_SEAT = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "seat");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_WONAMOUNT = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "wonamount");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_CARD = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "card");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_WININFO = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "wininfo");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_HANDINFO = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "handinfo");
		protected static readonly QName QN_MELVIZO_MONEYDISTRIBUTION_KICKER = new QName (true, NS_MELVIZO_MONEYDISTRIBUTION, "kicker");

		public event EventHandler<GenericEventArgs1<MoneyDistributionStruct>> OnMoneyDistributionReceived;

		public MoneyDistributionListenerTask (Task parent) : base (parent, HandlerLevel.HL_TYPE)
		{
		}

		protected override TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			// The reply goes out before parsing, so the server is answered even if parsing or a
			// subscriber throws.
			SendStanza (MakeIqResult (stanza));
			MoneyDistributionStruct data = new MoneyDistributionStruct ();
			// Only the bare jid is kept: a sender room@server/x gives the table id room@server.
			data.m_tableId = new Jid (stanza.Attr (XmppConstants.QN_FROM)).BareJid.Str ();
			XmlElement query = stanza.FirstNamed (QN_MELVIZO_MONEYDISTRIBUTION_QUERY);
			// HandleStanza only queues stanzas whose query matched, so query is not null here.
			// Every seat becomes one entry, in document order, with or without wininfo.
			for (XmlElement seat = query.FirstNamed (QN_MELVIZO_MONEYDISTRIBUTION_SEAT); seat != null; seat = seat.NextNamed (QN_MELVIZO_MONEYDISTRIBUTION_SEAT)) {
				WinningPlayersStruct winner = new WinningPlayersStruct ();
				winner.m_wonamount = seat.FirstNamedBodyText (QN_MELVIZO_MONEYDISTRIBUTION_WONAMOUNT);
				// FirstNamed and NextNamed walk direct children only, so these are the seat's own
				// cards, not those inside wininfo.
				AddAll (seat, QN_MELVIZO_MONEYDISTRIBUTION_CARD, winner.m_cards);
				XmlElement winInfo = seat.FirstNamed (QN_MELVIZO_MONEYDISTRIBUTION_WININFO);
				if (winInfo != null) {
					winner.m_winningInfoStruct.m_handInfo = winInfo.FirstNamedBodyText (QN_MELVIZO_MONEYDISTRIBUTION_HANDINFO);
					AddAll (winInfo, QN_MELVIZO_MONEYDISTRIBUTION_CARD, winner.m_winningInfoStruct.m_cards);
					AddAll (winInfo, QN_MELVIZO_MONEYDISTRIBUTION_KICKER, winner.m_winningInfoStruct.m_kickers);
				}
				data.m_seats.Add (winner);
			}
			// The delegate is copied first so an unsubscribe after the null check cannot leave a
			// null delegate to call.
			var handler = OnMoneyDistributionReceived;
			if (handler != null) {
				handler (this, new GenericEventArgs1<MoneyDistributionStruct> (data));
			}
			// STATE_START runs ProcessStart again for the next queued push, so the task never
			// finishes by itself.
			return TaskState.STATE_START;
		}

		static void AddAll (XmlElement parent, QName name, List<string> list)
		{
			// A name with no matching child leaves the list unchanged.
			for (XmlElement e = parent.FirstNamed (name); e != null; e = e.NextNamed (name)) {
				list.Add (e.BodyText ());
			}
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// Only an IQ set carrying this query is taken; false leaves other stanzas to other
			// handlers.
			if (!MatchRequestIq (stanza, XmppConstants.STR_SET, QN_MELVIZO_MONEYDISTRIBUTION_QUERY)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}
	}
}
