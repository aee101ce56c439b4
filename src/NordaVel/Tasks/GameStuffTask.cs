/*
 * Listens for game data the server pushes as IQ stanzas carrying a query in the cryl:iq:gamestuff
 * namespace. It hands the card master data hash and link to subscribers, and answers set requests
 * with an IQ result. HandleStanza claims matching stanzas, queues them and raises the event at
 * once. ProcessStart later takes queued stanzas one per pass, acknowledging each set, and loops
 * instead of finishing, so the task serves every such push for as long as it runs.
 */
using System;
using UnityEngine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// This Handles various game Operations
	/// </summary>
    public class GameStuffTask : XmppTask
    {

        protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:gamestuff";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_ID
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "playerid");
        protected static readonly QName QN_MELVIZO_CARD_MASTER_HASH_ID
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "card_master_hash");
        protected static readonly QName QN_MELVIZO_CARD_MASTER_LINK_ID
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "card_master_link");
        


        public GameStuffTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        public event EventHandler<GenericEventArgs1<NordaVel.Structs.GameStuffInfo>> OnGameStuffReceived;

		
		public void SendResponseToServer(XmlElement stanza)
        {
            // The result is built from the request and its id is copied across, so the server can
            // pair the acknowledgement with its push.
            XmlElement response = MakeIqResult(stanza);

            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            try
            {
                if (stanza != null)
                {
                    XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                    // Anything other than an iq with a gamestuff query is declined with false,
                    // leaving it for other handlers.
                    if (!stanza.Name().Equals(XmppConstants.QN_IQ) || queryElement == null)
                        return false;



                    // Queued before the event fires so ProcessStart can acknowledge it afterwards;
                    // subscribers see the data before the server gets its result.
                    QueueStanza(stanza);
                    Jid jidInvitee = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    string bareJid = jidInvitee.BareJid.Str();
                    if (queryElement != null)
                    {

                        GameStuffInfo gds = new GameStuffInfo();
                        // A missing hash or link child becomes an empty string rather than null.
                        gds.cardMasterDataHash = getValueFromPacket(QN_MELVIZO_CARD_MASTER_HASH_ID, queryElement);
                        gds.cardMasterDataLink = getValueFromPacket(QN_MELVIZO_CARD_MASTER_LINK_ID, queryElement);
                        FireDealerMessageReceived(gds);
                    }
                    return true;
                }
            }
            catch (Exception exc )
            {
                // A stanza that throws while being read is logged and declined with false.
                UnityEngine.Debug.LogError(" exceptio cuaght in spawn listner " + exc);
            }
            return false;
        }


        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement ele = parent.FirstNamed(tagName);
            if (ele != null)
                return ele.BodyText();
            return string.Empty;
        }

        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();

            // With nothing queued, the task blocks until HandleStanza queues the next stanza.
            if (stanza == null)
                return TaskState.STATE_BLOCKED;

            // Only set requests get a result; stanzas of any other type are consumed without a
            // reply.
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                SendResponseToServer(stanza);
            }
            
            // Returning the start state runs this method again for each queued stanza in turn, so
            // the listener never reaches done.
            return TaskState.STATE_START;
        }



        #region EVENTS

        protected virtual void FireDealerMessageReceived(NordaVel.Structs.GameStuffInfo gds)
        {
            EventHandler<GenericEventArgs1<NordaVel.Structs.GameStuffInfo>> copy = OnGameStuffReceived;
            if (copy != null)
                copy(this, new GenericEventArgs1<NordaVel.Structs.GameStuffInfo>(gds));
        }
        #endregion

        
    }
}
