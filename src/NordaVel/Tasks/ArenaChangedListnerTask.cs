/*
 * Listens for server-pushed arena-change IQs, turns them into an ArenaChangedStruct and
 * acknowledges them. HandleStanza picks out IQ stanzas that carry a query in the arena-changed
 * namespace. It queues each one for the task loop, parses it and raises
 * OnPlayerArenaChangedReceived straight away. ProcessStart later takes queued stanzas one at a
 * time and sends an IQ result for those of type "set", so subscribers hear of the change before
 * the server gets its acknowledgement.
 */
using System;
using UnityEngine;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class ArenaChangedListnerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:arena:changed";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "playerid");
        protected static readonly QName QN_MELVIZO_ARENA_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "arenaid");
        protected static readonly QName QN_MELVIZO_MESSAGE = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "message");

        public ArenaChangedListnerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        public event EventHandler<GenericEventArgs1<ArenaChangedStruct>> OnPlayerArenaChangedReceived;
        

        /// <summary>
        /// Builds a result IQ from the incoming stanza and copies the request's id onto it
        /// explicitly, so the server can match the acknowledgement to its request.
        /// </summary>
        public void SendResponseToServer(XmlElement stanza)
        {
            XmlElement iq = MakeIqResult(stanza);
            iq.SetAttr(XmppConstants.QN_ID,stanza.Attr(XmppConstants.QN_ID));
            SendStanza(iq);
        }
       
        public override bool HandleStanza(XmlElement stanza) {
            try {
                if (stanza != null) {
                    XmlElement query = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                    // Both checks are needed: a non-IQ stanza or an IQ without this namespace's
                    // query is left for other handlers by returning false.
                    if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) {
                        return false;
                    }

                    // Queued before parsing so the acknowledgement is sent from ProcessStart even
                    // if the event handler throws below.
                    QueueStanza(stanza);

                    Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    String trigger_user_bareJid = from.BareJid.Str();
                    if (query != null) {
                        ArenaChangedStruct dstruct = new ArenaChangedStruct();
                        String idStr = getValueFromPacket(QN_MELVIZO_ARENA_ID, query);
                        // A missing or non-numeric arenaid leaves newArenaId at 0, since TryParse
                        // writes 0 on failure; "7" gives 7, "abc" or "" gives 0.
                        int.TryParse(idStr, out dstruct.newArenaId);
                        // Empty string rather than null when the message element is absent, via
                        // getValueFromPacket.
                        dstruct.messageToShow = getValueFromPacket(QN_MELVIZO_MESSAGE, query);
                        FireDealerMessageReceived(dstruct);
                    }
                    return true;
                }
            } catch (Exception e)
            {
                // Any exception in parsing or in a subscriber is logged here and the method falls
                // through to return false.
                Debug.LogError(" exceptio cuaght in spawn listner "+e);
            }
            return false;
        }

        private string getValueFromPacket(QName tagName,XmlElement parent)
        {
            XmlElement element = parent.FirstNamed(tagName);
            if  (element != null) {
                return element.BodyText();
            }
            return String.Empty;
        }

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null) {
                return TaskState.STATE_BLOCKED;
            }
            // Only "set" requests are answered; other queued IQs are consumed silently.
            if(stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET)) {
                SendResponseToServer(stanza);
            }
            // Staying in the start state makes the task loop pick up the next queued stanza
            // instead of finishing after one.
            return TaskState.STATE_START;
        }

        protected virtual void FireDealerMessageReceived(ArenaChangedStruct gds)
        {
            if (OnPlayerArenaChangedReceived != null) {
                OnPlayerArenaChangedReceived(this, new GenericEventArgs1 <ArenaChangedStruct>(gds));
            }
        }
    }
}
