/*
 * Listens for IQ stanzas carrying a leaderboard-update query. It raises
 * OnUpdateLeaderBoardReceived as soon as one arrives in HandleStanza, and the event always carries
 * true. The stanza is also queued, and ProcessStart answers each queued stanza with an IQ result
 * whatever its type. After replying it stays in the start state so it keeps handling later
 * broadcasts.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class RefreshLeaderBoardListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_PLAYERTURN = "cryl:iq:broadcast:updatelb";
        protected static readonly QName QN_MELVIZO_PLAYERTURN_QUERY = new QName(true, NS_MELVIZO_PLAYERTURN, "query");

        public RefreshLeaderBoardListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) {
        }
                       
        public event EventHandler<GenericEventArgs1<bool>> OnUpdateLeaderBoardReceived;   
   
        protected override Task.TaskState ProcessStart() {
            XmlElement stanza = NextStanza();
            // Blocking with an empty queue lets the task wait until HandleStanza queues the next
            // broadcast.
            if (stanza == null) {
                return TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(stanza);
            return TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {   
            XmlElement iq = MakeIqResult(stanza);
            SendStanza(iq);   
        }

        public override bool HandleStanza(XmlElement stanza) {
            if(stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_PLAYERTURN_QUERY);
                // Returning false for non-IQ stanzas or those without this query leaves them for
                // other handlers.
                if(!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
                {
                    return false;
                }

                // Queued before the event fires so the result reply is sent even if a subscriber
                // throws.
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                if (query != null)
                {
                    // The query has no payload to read; the notification itself is the signal to
                    // refresh.
                    FireUpdateLeaderBoardReceived(true);                    
                }
                return true;
            }
            return false;
        }

        protected virtual void FireUpdateLeaderBoardReceived(bool refLB)
        {   
            if(OnUpdateLeaderBoardReceived != null)
            {   
                OnUpdateLeaderBoardReceived(this, new GenericEventArgs1<bool>(refLB));
            }
        }
    }
}
