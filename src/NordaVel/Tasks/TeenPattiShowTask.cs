/*
 * Sends one show request to a table and reports the server's answer. Show builds an iq set with an
 * empty query in the cryl:iq:show namespace and remembers the bet. When the task runs,
 * ProcessStart sends the request and waits, HandleStanza picks out the reply by its id, and
 * ParseResponse raises OnShowSuccess or OnShowError. The task finishes after that single reply and
 * has a 30-second timeout.
 */
using System;
using NordaVel.Structs;
using NordaVel.Helpers;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;

namespace NordaVel.Tasks
{
    public class TeenPattiShowTask : XmppTask
    {
        public TeenPattiShowTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        public event EventHandler<GenericEventArgs2<string, string>> OnShowSuccess;
        public event EventHandler<GenericEventArgs3<string, string, string>> OnShowError;

        /// <summary>
        /// Clearing the events after base cleanup drops the references to subscribers, so a later
        /// fire call invokes no one.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnShowSuccess = null;
            OnShowError = null;
        }

        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        /// <summary>
        /// Must be called while the task is still in STATE_INIT, that is, before it starts;
        /// otherwise it returns XMPP_RETURN_BADSTATE and changes nothing. The bet is not written
        /// into the stanza; it is only kept so it can be echoed in the success or error event.
        /// </summary>
        public XmppReturnStatus Show(string tableId, string bet)
        {
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            bet_ = bet;
            id_ = NextId();

            XmlElement iq = MakeIq(XmppConstants.STR_SET, new Jid(tableId), id_);
            XmlElement queryElement = new XmlElement(QN_MELVIZO_SHOW_QUERY, true);
            iq.AddElement(queryElement);
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// Ids come from a static counter shared by all instances, giving TeenPattiShowTask0, then
        /// TeenPattiShowTask1 and so on across tasks.
        /// </summary>
        protected virtual string NextId()
        {
            return "TeenPattiShowTask" + next_id++;
        }

        protected override TaskState ProcessStart()
        {
            // A failed send ends the task in STATE_ERROR without raising either event.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // Finishes as soon as one matching response has been queued, because parsing already
            // happened in HandleStanza.
            XmlElement stanza = NextStanza();
            if (stanza == null) return TaskState.STATE_BLOCKED;
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid noFrom = XmppConstants.JID_EMPTY;
            // Claims only the iq response whose id equals id_, passing the empty JID as the
            // expected sender.
            if (!MatchResponseIqFromArbitrary(stanza, noFrom, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected virtual void ParseResponse(XmlElement stanza)
        {
            Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            String response = stanza.Attr(XmppConstants.QN_TYPE);
            // Any type other than result, such as error, takes the error path.
            if (!response.Equals(XmppConstants.STR_RESULT))
            {
                // Either path raises an event only if the response contains the show query, so a
                // response without it completes the task without raising anything. The error text
                // is null when no error child is present.
                XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_SHOW_QUERY);
                if (queryElement != null)
                {
                    String tableId = fromJid.BareJid.Str();
                    string errorMessage = null;
                    XmlElement errorElement = queryElement.FirstNamed(QN_MELVIZO_SHOW_ERROR);
                    if(errorElement != null)
                    {
                        errorMessage = errorElement.BodyText();
                    }
                    FireShowError(tableId, bet_, errorMessage);
                }
            } else {
                XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_SHOW_QUERY);
                if (queryElement != null)
                {
                    String tableId = fromJid.BareJid.Str();
                    FireShowSuccess(tableId, bet_);
                }
            }

        }

        protected virtual void FireShowError(string tableId, string bet, string error)
        {
            this.OnShowError?.Invoke(this, new GenericEventArgs3<string, string, string>(tableId, bet, error));
        }

        protected virtual void FireShowSuccess(string tableId, string bet)
        {
            this.OnShowSuccess?.Invoke(this, new GenericEventArgs2<string, string>(tableId, bet));
        }

        protected static readonly string NS_MELVIZO_SHOW_SET = "cryl:iq:show";
        protected static readonly QName QN_MELVIZO_SHOW_QUERY = new QName(true, NS_MELVIZO_SHOW_SET, "query");
        protected static readonly QName QN_MELVIZO_SHOW_ERROR = new QName(true, NS_MELVIZO_SHOW_SET, "error");
        protected static int next_id = 0;

        private String id_;
        private XmlElement stanza_;
        private string bet_;
    }
}
