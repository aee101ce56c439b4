/*
 * Listens for incoming IQ stanzas that carry a query in the start-info namespace and raises
 * OnGameStartReceived for each one. HandleStanza filters and queues the stanza and fires the event
 * synchronously. ProcessStart later takes queued stanzas one at a time, answers every "set" with
 * an IQ result echoing its id, and returns to STATE_START so the listener keeps running.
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
	public class StartGameListnerTask : XmppTask
	{
		#region private variables

		protected static readonly string NS_NORDAVEL_START = "cryl:iq:startinfo";
		protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new XMLLite.QName (true, NS_NORDAVEL_START, "query");
		protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new XMLLite.QName (true, NS_NORDAVEL_START, "error");

		protected static readonly XMLLite.QName QN_MELVIZO_PLAYER_ID = new XMLLite.QName (true, NS_NORDAVEL_START, "playerid");

		#endregion
		#region public functions

		#region implicit variables

		public event System.EventHandler<GenericEventArgs1<GameStartStruct>> OnGameStartReceived;

		#endregion

		public StartGameListnerTask(Task parent ): base(parent, HandlerLevel.HL_TYPE)
		{
		}
		public void SendResponseToServer( XmlElement stanza )
		{
			// The incoming id is copied onto the result so the server can pair the acknowledgement
			// with its request.
			XmlElement result = MakeIqResult( stanza );
			result.SetAttr( XmppConstants.QN_ID, stanza.Attr( XmppConstants.QN_ID ) );

			this.SendStanza(result);
		}
		#endregion

		#region protected functions
		/// <summary>
		/// Only iq stanzas with the namespaced query are claimed. The event carries a freshly
		/// constructed GameStartStruct, because no field is read from the stanza.
		/// </summary>
		public override bool HandleStanza (XmlElement stanza)
		{
		
			if (stanza != null) {
					XmlElement dealerinfo = stanza.FirstNamed (QN_MELVIZO_PLAYER_SPAWN_QUERY);
					
					if (!stanza.Name ().Equals (XmppConstants.QN_IQ) || dealerinfo == null) {
						return false;
					}

					QueueStanza (stanza);

					Jid dealerId = new Jid (stanza.Attr (XmppConstants.QN_FROM));
					string dealerJidStr = dealerId.BareJid.Str ();

					if (dealerinfo != null) {
						GameStartStruct gds = new GameStartStruct ();
						
					FireDealerMessageReceived (gds);
					}

					return true;
			} 
			return false;
		}
			
		/// <summary>
		/// Returns the first matching child's body text, or an empty string if none exists.
		/// </summary>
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
		/// Blocks on an empty queue. After acknowledging a "set", returning STATE_START lets the
		/// task handle the next queued stanza.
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
			
		protected virtual void FireDealerMessageReceived(GameStartStruct gds)
		{
			if( OnGameStartReceived != null ) {
				OnGameStartReceived (this, new GenericEventArgs1<GameStartStruct> (gds));
			}
		}

		#endregion
	}
}
