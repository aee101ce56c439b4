/*
 * Listens for tournament information that the server pushes as IQ stanzas carrying a query in a
 * broadcast namespace, and turns each one into a TournamentInfoStruct event. HandleStanza claims
 * matching IQs, queues them and parses them straight away, so the event fires when the stanza
 * arrives. ProcessStart then takes each queued stanza and sends an IQ result back. It returns to
 * the start state, so the task keeps handling later broadcasts. The namespace and all element
 * names are instance fields set in the constructor.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using NordaVel.Structs;
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Helpers;

namespace NordaVel.Tasks
{
	public class TournamentInfoListenerTask : XmppTask
	{
		protected string NS_NORDAVEL_STATE;

		// get tournament game state
		protected  QName NS_NORDAVEL_STATE_QUERY;
		public event EventHandler<GenericEventArgs1<TournamentInfoStruct>> OnTournamentUpdateInfoReceived;
		protected QName QN_NORDAVEL_STATE_MESSAGE;//gets the message type
		protected QName QN_NORDAVEL_STATE_BOOT_VALUE;//gets the boot value tag
		protected QName QN_NORDAVEL_STATE_MAX_BLINDS;//gets the maximum blind bet allowed tag
		protected QName QN_NORDAVEL_STATE_MAX_CHAAL;//gets the maximum bet allowed tag
		protected QName QN_NORDAVEL_STATE_POT_LIMIT;//gets the maximum pot limit amount
		protected QName QN_NORDAVEL_STATE_DELAY;//gets the timeout tag from server

		public TournamentInfoListenerTask (Task parent)
			: base(parent, HandlerLevel.HL_TYPE)
		{
			NS_NORDAVEL_STATE = "cryl:iq:broadcast:tournamentinfo";
			NS_NORDAVEL_STATE_QUERY = new QName(true, NS_NORDAVEL_STATE, "query");
			QN_NORDAVEL_STATE_MESSAGE = new QName (true, NS_NORDAVEL_STATE, "message");
			QN_NORDAVEL_STATE_BOOT_VALUE = new QName (true, NS_NORDAVEL_STATE, "bootvalue");
			QN_NORDAVEL_STATE_MAX_BLINDS = new QName (true, NS_NORDAVEL_STATE, "max_blinds");
			QN_NORDAVEL_STATE_MAX_CHAAL = new QName (true, NS_NORDAVEL_STATE, "max_chaal");
			QN_NORDAVEL_STATE_POT_LIMIT = new QName (true, NS_NORDAVEL_STATE, "pot_limit");
			QN_NORDAVEL_STATE_DELAY = new QName (true, NS_NORDAVEL_STATE, "timeout");
		}

		protected override Task.TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return Task.TaskState.STATE_BLOCKED;        
			SendResponseToServer(stanza);
			// Returning STATE_START instead of a done state brings the task back here, so queued
			// stanzas are acknowledged one at a time and the listener stays active instead of
			// completing after one stanza.
			return Task.TaskState.STATE_START;
		}

		protected void SendResponseToServer(XmlElement stanza)
		{
			XmlElement iq = MakeIqResult(stanza);           
			this.SendStanza(iq);
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			if(stanza != null)
			{
				XmlElement query = stanza.FirstNamed(NS_NORDAVEL_STATE_QUERY);
				// Only iq stanzas with the tournament query child are claimed; anything else
				// returns false and is left unhandled by this task.
				if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
					return false;

				QueueStanza(stanza);
				ParseResponse(stanza);
				return true;
			}
			return false;
		}

		protected virtual void ParseResponse(XmlElement stanza)
		{
			// The raw from attribute becomes the table id, any resource included, unlike the other
			// listeners here, which take the bare Jid.
			string userId1 = stanza.Attr(XmppConstants.QN_FROM);
			XmlElement queryResponse = stanza.FirstNamed(NS_NORDAVEL_STATE_QUERY);
			if (queryResponse != null){
				TournamentInfoStruct strt = new TournamentInfoStruct ();
				strt.m_tableId = userId1;
				XmlElement message = queryResponse.FirstNamed (QN_NORDAVEL_STATE_MESSAGE);
				if (message != null) {
					strt.m_message = message.BodyText ();
				}
                // timeout stays 0 when the element is absent, so m_timeout then equals the current
                // time and m_delay keeps its default.
                long timeout = 0;
				XmlElement timeoutElement = queryResponse.FirstNamed (QN_NORDAVEL_STATE_DELAY);
				if (timeoutElement != null) {
					// Convert.ToInt64 throws FormatException on non-numeric text, which stops
					// parsing before the event fires.
					strt.m_delay = Convert.ToInt64(timeoutElement.BodyText ());
                    timeout = Convert.ToInt64(timeoutElement.BodyText());
                }
                // m_timeout is an absolute deadline: a timeout of 15 with a current time of 1000
                // gives 1015, in whatever unit TimeParser.getCurrentTime returns.
                strt.m_timeout = TimeParser.getCurrentTime() + timeout;
                XmlElement bootValueElement = queryResponse.FirstNamed (QN_NORDAVEL_STATE_BOOT_VALUE);
				if (bootValueElement != null) {
					// The boot value and the limits below are kept as raw element text without
					// conversion, and each stays unset when its element is missing.
					strt.m_bootValue = bootValueElement.BodyText ();
				}	
				XmlElement maxBlindElement = queryResponse.FirstNamed (QN_NORDAVEL_STATE_MAX_BLINDS);
				if (maxBlindElement != null) {
					strt.m_max_blinds = maxBlindElement.BodyText ();
				}
				XmlElement maxChaalElement = queryResponse.FirstNamed (QN_NORDAVEL_STATE_MAX_CHAAL);
				if (maxChaalElement != null) {
					strt.m_max_chaal = maxChaalElement.BodyText ();
				}
				XmlElement maxPotLimitElement = queryResponse.FirstNamed (QN_NORDAVEL_STATE_POT_LIMIT);
				if (maxPotLimitElement != null) {
					strt.m_pot_limit = maxPotLimitElement.BodyText ();
				}
				FireTeenPattiTournamentInfoReceived (strt);
			}		
		}

		protected virtual void FireTeenPattiTournamentInfoReceived (TournamentInfoStruct strt)
		{
			EventHandler<GenericEventArgs1<TournamentInfoStruct>> handler = OnTournamentUpdateInfoReceived;
			if (handler != null) {
				handler (this, new GenericEventArgs1<TournamentInfoStruct> (strt));
			}
		}
	}
}
