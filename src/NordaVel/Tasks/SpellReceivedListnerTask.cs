/*
 * Listens for incoming IQ stanzas whose query is in the spell-available namespace and turns each
 * one into a SpellReceivedInfoStruct raised through OnPlayerSpellReceived. HandleStanza filters
 * and parses the stanza, fires the event synchronously and queues it. ProcessStart then takes
 * queued stanzas one at a time, acknowledges each "set" with an IQ result, and returns to
 * STATE_START, so the task keeps serving further stanzas.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;


namespace NordaVel.Tasks
{
	public class SpellReceivedListnerTask : XmppTask
	{
		#region private variables

			protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:spell:available";
			protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
			protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");

			protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_ID = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "playerid");
			protected static readonly XMLLite.QName QN_MELVIZO_CARD_ID = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "cardid");
			protected static readonly XMLLite.QName QN_MELVIZO_ELEMENT_ID = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "elementid");
			protected static readonly XMLLite.QName QN_MELVIZO_CARD_TYPE = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "type");
			protected static readonly XMLLite.QName QN_MELVIZO_POWER = new XMLLite.QName(true, NS_MELVIZO_PLAYER_SPAWN, "power");
			protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_RECEIVED_TIME = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "dt");

		#endregion
		#region public functions

		#region implicit variables

		public event System.EventHandler<GenericEventArgs1<SpellReceivedInfoStruct>> OnPlayerSpellReceived;

		#endregion

		public SpellReceivedListnerTask(Task parent ): base(parent, HandlerLevel.HL_TYPE)
		{
		}
		/// <summary>
		/// Builds the result and copies the incoming id onto it, so the server can pair the
		/// acknowledgement with its request.
		/// </summary>
		public void SendResponseToServer( XmlElement stanza )
		{
			XmlElement result = MakeIqResult( stanza );
			result.SetAttr( XmppConstants.QN_ID, stanza.Attr( XmppConstants.QN_ID ) );

			this.SendStanza (result);
		}
		#endregion

		#region protected functions
		/// <summary>
		/// Claims only iq stanzas that contain the namespaced query. Anything else returns false
		/// and is left for other handlers. The acknowledgement is not sent here but later from the
		/// queue in ProcessStart.
		/// </summary>
		public override bool HandleStanza (XmlElement stanza)
		{       

			try {
				if (stanza != null) {
						XmlElement dealerinfo = stanza.FirstNamed (QN_MELVIZO_PLAYER_SPAWN_QUERY);

						
						if (!stanza.Name ().Equals (XmppConstants.QN_IQ) || dealerinfo == null) {
							return false;
						}

						QueueStanza (stanza);

						Jid dealerId = new Jid (stanza.Attr (XmppConstants.QN_FROM));
						string dealerJidStr = dealerId.BareJid.Str ();
					

					if (dealerinfo != null) {


						SpellReceivedInfoStruct gds = new SpellReceivedInfoStruct ();


						// Missing child elements come back as empty strings, so string fields may
						// be empty and the numeric parses below fail.
						string cardid = getValueFromPacket (QN_MELVIZO_CARD_ID, dealerinfo);
						gds.spell_Id = cardid;
						gds.playerId = getValueFromPacket (QN_MELVIZO_PLAYER_ID, dealerinfo);
						string elementid = getValueFromPacket (QN_MELVIZO_ELEMENT_ID, dealerinfo);
						// A failed parse leaves 0, because TryParse writes 0 on failure. The same
						// number is cast to SpellType, so an elementid of "3" yields the SpellType
						// whose value is 3.
						Int32.TryParse (elementid, out gds.elementId);
						gds.spellType = (SpellType)gds.elementId;
						string receivedtime = getValueFromPacket (QN_MELVIZO_PLAYER_RECEIVED_TIME, dealerinfo);
						// dt is divided by 1000, so "2500" becomes 2.5. A missing or bad value
						// stays 0.
						float.TryParse (receivedtime, out gds.receivedTime);
						gds.receivedTime = gds.receivedTime / 1000;
						string power_string = getValueFromPacket (QN_MELVIZO_POWER, dealerinfo);

						// A non-numeric or missing power value leaves 0.
						float.TryParse (power_string, out gds.power);

						FireDealerMessageReceived (gds);
					}

						return true;
				}
			} catch (Exception e) {
				// Any exception is logged and the method falls through to return false.
				UnityEngine.Debug.LogError (" exceptio cuaght in spawn listner " + e);
			}
			return false;

		}

		private string getValueFromPacket( XMLLite.QName tagName, XmlElement parent )
		{
			XmlElement pElem = parent.FirstNamed( tagName );
			if( pElem != null ) {
				return pElem.BodyText();
			}
			else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Handles one queued stanza per pass and acknowledges only "set" requests. It blocks while
		/// the queue is empty.
		/// </summary>
		protected override TaskState ProcessStart ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
			{
				SendResponseToServer (stanza);

			}
			return TaskState.STATE_START;
		}
			
		protected virtual void FireDealerMessageReceived(SpellReceivedInfoStruct gds)
		{
			if( OnPlayerSpellReceived != null ) {
				OnPlayerSpellReceived (this, new GenericEventArgs1<SpellReceivedInfoStruct> (gds));
			}
		}

		#endregion
	}
}
