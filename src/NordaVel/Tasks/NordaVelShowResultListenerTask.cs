/*
 * Receives server-pushed iq stanzas holding a query in the cryl:iq:broadcast:showresult namespace,
 * parses the players, their cards, the winner and the win reason into a NordaVelResultStruct and
 * raises OnShowResultReceived. HandleStanza claims, queues and parses a matching stanza at once,
 * so the event fires during dispatch. ProcessStart later answers each queued stanza with an empty
 * iq result. The task never ends on its own but loops between acknowledging and blocking.
 */
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using System;

namespace NordaVel.Tasks
{
    public class NordaVelShowResultListenerTask : XmppTask
    {
        public NordaVelShowResultListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        public event EventHandler<GenericEventArgs1<NordaVelResultStruct>> OnShowResultReceived;

        /// <summary>
        /// Acknowledges one queued stanza per run. With the queue empty it returns STATE_BLOCKED
        /// until QueueStanza wakes the task; otherwise it replies and returns STATE_START to look
        /// for the next one.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null) return TaskState.STATE_BLOCKED;
            SendResponseToServer(stanza);
            return TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        /// <summary>
        /// Claims a stanza only when it is an iq with a showresult query child; null or any other
        /// stanza returns false and is left for other handlers.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_SHOW_RESULT_QUERY);
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && queryElement != null)
                {
                    QueueStanza(stanza);
                    Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));

                    NordaVelResultStruct resultStruct = new NordaVelResultStruct();
                    // The table id is the sender's bare JID, so any resource part of the from
                    // address is dropped.
                    string tableId = fromJid.BareJid.Str();
                    resultStruct.m_tableId = tableId;

                    if (queryElement != null)
                    {
                        // Players and their cards are read in document order; for example, two
                        // player elements with three card elements each give two m_players entries
                        // of three cards apiece. Each player must carry a playerid child, because
                        // its body is read directly.
                        XmlElement playerElement = queryElement.FirstNamed(QN_MELVIZO_SHOW_RESULT_PLAYER);
                        while (playerElement != null)
                        {
                            NordaVelPlayerStruct playerStruct = new NordaVelPlayerStruct();
                            XmlElement playerIdElement = playerElement.FirstNamed(QN_MELVIZO_SHOW_RESULT_PLAYER_ID);
                            playerStruct.m_playerId = playerIdElement.BodyText();

                            XmlElement cardElement = playerElement.FirstNamed(QN_MELVIZO_SHOW_RESULT_CARD);
                            while (cardElement != null)
                            {
                                string cardValue = cardElement.BodyText();
                                playerStruct.m_cards.Add(cardValue);
                                cardElement = cardElement.NextNamed(QN_MELVIZO_SHOW_RESULT_CARD);
                            }
                            resultStruct.m_players.Add(playerStruct);
                            playerElement = playerElement.NextNamed(QN_MELVIZO_SHOW_RESULT_PLAYER);
                        }

                        // Winner and reason are optional; when an element is absent, that field
                        // keeps whatever the new struct was created with.
                        XmlElement winnerPlayerElement = queryElement.FirstNamed(QN_MELVIZO_SHOW_RESULT_WINNER_PLAYER_ID);
                        if (winnerPlayerElement != null)
                        {
                            resultStruct.m_winnerPlayerId = winnerPlayerElement.BodyText();
                        }
                        XmlElement winningReason = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_RESULT_WIN_REASON);
                        if (winningReason != null)
                        {
                            resultStruct.m_winReason = winningReason.BodyText();
                        }
                        // Fired before HandleStanza returns, so subscribers see the result before
                        // ProcessStart sends the acknowledgement.
                        FireShowResultReceived(resultStruct);
                    }
                    return true;
                }
            }
            return false;
        }

        protected virtual void FireShowResultReceived(NordaVelResultStruct result)
        {
            this.OnShowResultReceived?.Invoke(this, new GenericEventArgs1<NordaVelResultStruct>(result));
        }

        protected static readonly string NS_MELVIZO_SHOW_RESULT = "cryl:iq:broadcast:showresult";
        protected static readonly QName QN_MELVIZO_SHOW_RESULT_QUERY = new QName(true, NS_MELVIZO_SHOW_RESULT, "query");
        protected static readonly QName QN_MELVIZO_SHOW_RESULT_PLAYER = new QName(true, NS_MELVIZO_SHOW_RESULT, "player");
        protected static readonly QName QN_MELVIZO_SHOW_RESULT_PLAYER_ID = new QName(true, NS_MELVIZO_SHOW_RESULT, "playerid");
        protected static readonly QName QN_MELVIZO_SHOW_RESULT_CARD = new QName(true, NS_MELVIZO_SHOW_RESULT, "card");
        protected static readonly QName QN_MELVIZO_SHOW_RESULT_WINNER_PLAYER_ID = new QName(true, NS_MELVIZO_SHOW_RESULT, "winnerplayerid");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_RESULT_WIN_REASON = new QName(true, NS_MELVIZO_SHOW_RESULT, "winreason");
    }
}
