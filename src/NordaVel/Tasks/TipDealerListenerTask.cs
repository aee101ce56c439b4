/*
 * Listens for tip broadcasts at a table, acknowledges each one, and raises OnTipDealerReceived
 * with a GameDealerInfo holding the tip amount, player id and name. HandleStanza claims each iq
 * stanza with the tip query, queues it so ProcessStart can answer with an iq result, and parses it
 * at once.
 */
using System;
using UnityEngine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class TipDealerListenerTask : XmppTask
    {
        public TipDealerListenerTask(Task parent) : base(parent,HandlerLevel.HL_TYPE)
        { }

        protected static readonly string NS_MELVIZO_TIP_DEALER = "game:iq:broadcast:tip";
        protected static readonly QName NS_MELVIZO_TIP_DEALER_QUERY = new QName(true, NS_MELVIZO_TIP_DEALER, "query");
        protected static readonly QName QN_MELVIZO_TIP_DEALER_TIP = new QName(true, NS_MELVIZO_TIP_DEALER, "tip");
        protected static readonly QName QN_MELVIZO_TIP_DEALER_PLAYER_ID = new QName(true, NS_MELVIZO_TIP_DEALER, "playerid");
        protected static readonly QName QN_MELVIZO_TIP_DEALER_PLAYER_NAME = new QName(true, NS_MELVIZO_TIP_DEALER, "name");

        public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerReceived;

        /// <summary>
        /// Blocks while the queue is empty, answers one stanza per run, and returns STATE_START so
        /// the next run checks the queue again.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            XmlElement packet = NextStanza();
            if (packet == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            else
            {
                SendResponseToServer(packet);
            }
            return TaskState.STATE_START;
        }
        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }
        /// <summary>
        /// Accepts an iq of any type as long as it carries the tip query. Other stanzas and null
        /// return false, so other handlers can take them.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
       {
           if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(NS_MELVIZO_TIP_DEALER_QUERY);
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
                {
                    return false;
                }
                QueueStanza(stanza);

                // The table id is the bare sender JID, with any resource part dropped.
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                string tableId = from.BareJid.Str();

                if (query != null)
                {
                    // A field whose element is missing keeps its GameDealerInfo default, and
                    // values are kept as raw text.
                    GameDealerInfo gameDealerInfo = new GameDealerInfo();

                    gameDealerInfo.m_tableId = tableId;
                    XmlElement tip = query.FirstNamed(QN_MELVIZO_TIP_DEALER_TIP);
                    if (tip != null)
                    {
                        gameDealerInfo.m_tipValue = tip.BodyText();
                    }
                    XmlElement playerid = query.FirstNamed(QN_MELVIZO_TIP_DEALER_PLAYER_ID);
                    if (playerid != null)
                    {
                        gameDealerInfo.m_playerid = playerid.BodyText();
                    }

                    XmlElement name = query.FirstNamed(QN_MELVIZO_TIP_DEALER_PLAYER_NAME);
                    if (name != null)
                    {
                        gameDealerInfo.m_playerName = name.BodyText();
                    }
                    FireTipDealerReceived(gameDealerInfo);
                }
                return true;
            }
           return false;
       }

        /// <summary>
        /// The delegate is copied before the null check, so an unsubscribe in between cannot make
        /// the call fail.
        /// </summary>
        protected virtual void FireTipDealerReceived(GameDealerInfo gds)
        {
            EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerReceived;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<GameDealerInfo>(gds));
            }
        }
    }
}
