/*
 * Listens for IQ stanzas whose query is in the "game:iq:broadcast:tablemoneyupdate" namespace,
 * acknowledges each one with an IQ result, and raises an event carrying the sending table, a
 * player and a money value. HandleStanza runs first. It claims a matching stanza, queues it for
 * the task's own run loop, then reads the fields and fires the event straight away. ProcessStart
 * later drains that queue and sends the reply, so subscribers see the event before the server gets
 * its acknowledgement.
 */
using System;
using System.Linq;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;

namespace NordaVel.Tasks
{
    public class TablePlayerMoneyUpdateListenerTask : XmppTask
    {
        /// <summary>
        /// Namespace shared by the query element and its player and money children; a query in any
        /// other namespace is not claimed by this task.
        /// </summary>
        protected static readonly String NS_MELVIZO_TABLE_PLAYER_MONEY = "game:iq:broadcast:tablemoneyupdate";
        protected static readonly QName NS_MELVIZO_TABLE_PLAYER_MONEY_QUERY = new QName(true, TablePlayerMoneyUpdateListenerTask.NS_MELVIZO_TABLE_PLAYER_MONEY, "query");
        protected static readonly QName QN_MELVIZO_TABLE_PLAYER_PLAYER = new QName(true, TablePlayerMoneyUpdateListenerTask.NS_MELVIZO_TABLE_PLAYER_MONEY, "player");
        protected static readonly QName QN_MELVIZO_TABLE_PLAYER_MONEY = new QName(true, TablePlayerMoneyUpdateListenerTask.NS_MELVIZO_TABLE_PLAYER_MONEY, "money");

        public TablePlayerMoneyUpdateListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        /// <summary>
        /// Args in order are the table id, the player text and the money text; either text is null
        /// when its element is absent.
        /// </summary>
        public event EventHandler<GenericEventArgs3<String, String, String>> OnTablePlayerMoneyUpdateReceived;

        protected override Task.TaskState ProcessStart()
        {
            // Handles one queued stanza per run. An empty queue blocks the task, and returning
            // STATE_START after a reply makes it run again to look for more.
            XmlElement next = NextStanza();
            if (next == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(next);
            return Task.TaskState.STATE_START;
        }

        public void SendResponseToServer(XmlElement stanza)
        {
            // Builds the IQ result for the queued stanza and sends it, acknowledging the broadcast
            // to the server.
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(TablePlayerMoneyUpdateListenerTask.NS_MELVIZO_TABLE_PLAYER_MONEY_QUERY);
                // Both conditions must hold, an iq element with the query child; otherwise false
                // leaves the stanza for other handlers.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) { return false; }
                // Queued before any parsing, so the acknowledgement is sent even when no one
                // subscribes to the event.
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // The bare JID drops the resource, so a sender "t1@host/r" yields the table id
                // "t1@host".
                String tableId = from.BareJid.Str();
                if (query != null)
                {
                    String money = null;
                    String player = null;

                    XmlElement moneyEl = query.FirstNamed(QN_MELVIZO_TABLE_PLAYER_MONEY);
                    if (moneyEl != null)
                    {
                        money = moneyEl.BodyText();
                    }

                    XmlElement playerEl = query.FirstNamed(QN_MELVIZO_TABLE_PLAYER_PLAYER);
                    if (playerEl != null)
                    {
                        player = playerEl.BodyText();
                    }
                    FireTablePlayerMoneyUpdateReceived(tableId, player, money);
                }
                return true;
            }
            return false;
        }

        private void FireTablePlayerMoneyUpdateReceived(String tableId, String playerId, String money)
        {
            // Copying the delegate into a local keeps the null check and the call on the same
            // handler list even if subscribers change between them.
            EventHandler<GenericEventArgs3<String, String, String>> h = this.OnTablePlayerMoneyUpdateReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs3<String, String, String>(tableId, playerId, money));
            }
        }

    }
}
