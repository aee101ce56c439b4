/*
 * Listens for IQ stanzas whose query is in "cryl:iq:broadcast:boot", acknowledges each with an IQ
 * result, and raises OnBootReceived. The event carries the sending table, the dealer and bootvalue
 * texts and the list of playerid texts. HandleStanza claims and queues the stanza, then fires the
 * event straight away. ProcessStart drains the queue on later runs and sends one acknowledgement
 * per pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;

namespace NordaVel.Tasks
{
    public class TeenPattiBootListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_BOOT = "cryl:iq:broadcast:boot";
        protected static readonly QName QN_MELVIZO_BOOT_QUERY = new QName(true, TeenPattiBootListenerTask.NS_MELVIZO_BOOT, "query");
        protected static readonly QName QN_MELVIZO_BOOT_DEALER = new QName(true, TeenPattiBootListenerTask.NS_MELVIZO_BOOT, "dealer");
        protected static readonly QName QN_MELVIZO_BOOT_BOOTVALUE = new QName(true, TeenPattiBootListenerTask.NS_MELVIZO_BOOT, "bootvalue");
        protected static readonly QName QN_MELVIZO_BOOT_PLAYER_ID = new QName(true, TeenPattiBootListenerTask.NS_MELVIZO_BOOT, "playerid");

        public TeenPattiBootListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        /// <summary>
        /// Args in order are table id, dealer text, bootvalue text and the player ids in document
        /// order. The texts are null when their element is missing; the list is empty, not null,
        /// when there are no playerid elements.
        /// </summary>
        public event EventHandler<GenericEventArgs4<String, String, String, List<String>>> OnBootReceived;

        protected override Task.TaskState ProcessStart()
        {
            // One stanza per run. An empty queue blocks the task; otherwise it replies and
            // STATE_START brings it back for the next one.
            XmlElement next = NextStanza();
            if (next == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(next);
            return Task.TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_BOOT_QUERY);
                // Only an iq with the boot query is claimed; false lets other handlers see
                // everything else.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) { return false; }
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // The table id is the sender's bare JID, with any resource part removed.
                String tableId = from.BareJid.Str();
                String dealerIndex = null, bootValue = null;
                if (query != null)
                {
                    XmlElement dealer = query.FirstNamed(QN_MELVIZO_BOOT_DEALER);
                    XmlElement bootvalue = query.FirstNamed(QN_MELVIZO_BOOT_BOOTVALUE);
                    XmlElement player = query.FirstNamed(QN_MELVIZO_BOOT_PLAYER_ID);
                    List<String> players = new List<String>();
                    // Walks sibling playerid elements with NextNamed, so two elements with bodies
                    // "a" and "b" yield ["a", "b"]. The loop ends when no further sibling of that
                    // name exists.
                    while(player != null)
                    {
                        players.Add(player.BodyText());
                        player = player.NextNamed(QN_MELVIZO_BOOT_PLAYER_ID);
                    }
                    if (dealer != null)
                    {
                        dealerIndex = dealer.BodyText();
                    }
                    if (bootvalue != null)
                    {
                        bootValue = bootvalue.BodyText();
                    }
                    FireBootReceived(tableId, dealerIndex, bootValue, players);
                }
                return true;
            }
            return false;
        }

        protected virtual void FireBootReceived(String tableId, String dealerIndex, String bootValue, List<String> playerIdsList)
        {
            // The local copy keeps the null check and the call on one delegate instance. It is
            // virtual so subclasses can override how the boot event is raised.
            EventHandler<GenericEventArgs4<String, String, String, List<String>>> h = this.OnBootReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs4<String, String, String, List<String>>(tableId, dealerIndex, bootValue, playerIdsList));
            }
        }
    }
}
