/*
 * Listens for server broadcasts that announce the chosen game variation for a table, and raises an
 * event with the table, the variation name and, for the joker variation, the wild card.
 * HandleStanza claims iq stanzas that carry the selection query, queues them and builds the event
 * straight away. ProcessStart works through the queue and acknowledges only stanzas of type set.
 * It then returns to the start state to keep listening.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using NordaVel.Structs;
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;


namespace NordaVel.Tasks
{
	public class VariationModeSelectionListenerTask : XmppTask
	{
		private static readonly string NS_MELVIZO_VARIATION_MODE_SELECTION = "cryl:iq:broadcast:selectedvariation";

		private static readonly QName QN_MELVIZO_VARIATION_MODE_SELECTION_QUERY = new QName(true, NS_MELVIZO_VARIATION_MODE_SELECTION, "query");

		private static readonly QName QN_MELVIZO_VARIATION_MODE_SELECTED_VARIATION_NAME = new QName(true, NS_MELVIZO_VARIATION_MODE_SELECTION, "selectedvariation");

		private static readonly QName QN_MELVIZO_VARIATION_MODE_SELECTION_W_CARD = new QName(true, NS_MELVIZO_VARIATION_MODE_SELECTION, "joker");
        
		public event EventHandler<GenericEventArgs1<SelectedVariation>> OnVariationModeSelectionReceived;

		public VariationModeSelectionListenerTask (Task parent)
			: base(parent, HandlerLevel.HL_TYPE)
		{
		}			

		protected override Task.TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return Task.TaskState.STATE_BLOCKED;
			// Stanzas of any other type are consumed without a reply.
			if(stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET)){
				SendResponseToServer(stanza);
			}			
			return Task.TaskState.STATE_START;
		}

		protected void SendResponseToServer(XmlElement stanza)
		{
			XmlElement iq = MakeIqResult(stanza);			
			// Copies the id of the incoming stanza onto the result explicitly; an IQ result must
			// echo this id to be paired with its request.
			iq.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
			this.SendStanza(iq);
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			if (stanza == null) {
				return false;
			}

			XmlElement query = stanza.FirstNamed(QN_MELVIZO_VARIATION_MODE_SELECTION_QUERY);
			if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
				return false;

			QueueStanza(stanza);
			Jid pn = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			// The table id is the sender's bare Jid, without any resource.
			string userId1 = pn.BareJid.Str();
			if (query != null) {
				query = stanza.FirstNamed(QN_MELVIZO_VARIATION_MODE_SELECTION_QUERY);
				SelectedVariation sv = new SelectedVariation ();
				sv.m_tableId = userId1;
				if(query.FirstNamed (QN_MELVIZO_VARIATION_MODE_SELECTED_VARIATION_NAME) != null){
					sv.m_variationName = query.FirstNamed (QN_MELVIZO_VARIATION_MODE_SELECTED_VARIATION_NAME).BodyText();
				}
				// The comparison goes through ToLower, so "Joker" or "JOKER" also read the joker
				// element; for any other name, or when the name element is missing, m_wildCard
				// stays unset.
				if(sv.m_variationName != null && sv.m_variationName.ToLower().Equals("joker")){
					if(query.FirstNamed (QN_MELVIZO_VARIATION_MODE_SELECTION_W_CARD) != null){
						sv.m_wildCard = query.FirstNamed (QN_MELVIZO_VARIATION_MODE_SELECTION_W_CARD).BodyText();
					}
				}
				FireVariationModeSelectionReceived (sv);
			}					

			return true;
		}

		protected virtual void FireVariationModeSelectionReceived (SelectedVariation sv)
		{
			EventHandler<GenericEventArgs1<SelectedVariation>> handler = OnVariationModeSelectionReceived;
			if (handler != null) {
				handler (this, new GenericEventArgs1<SelectedVariation> (sv));
			}
		}
	}
}
