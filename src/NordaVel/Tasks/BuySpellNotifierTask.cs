/*
 * Sends one IQ set request in the buyspell namespace carrying a diamond count and reports the
 * reply as a parsed integer or an error message. The call order is sendBuySpell while in
 * STATE_INIT to build stanza_, then ProcessStart to send it. HandleStanza then matches the reply
 * against id_, queues it and parses it on the spot, so OnBuySpellSuccess or OnBuySpellError fires
 * from HandleStanza, and ProcessResponse only finishes the task. A timeout goes straight to the
 * base class with no event.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using System;
using System.Text;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class BuySpellNotifierTask : XmppTask
    {
        protected static readonly string NS_BUY_SPELL_SPAWN = "cryl:iq:buyspell";
        protected static readonly QName QN_BUY_SPELL_SPAWN_QUERY = new QName(true, NS_BUY_SPELL_SPAWN, "query");
        protected static readonly QName QN_BUY_SPELL_SPAWN_ERROR = new QName(true, NS_BUY_SPELL_SPAWN, "error");
        protected static readonly QName QN_BUY_SPELL_DIAMOND = new QName(true, NS_BUY_SPELL_SPAWN, "diamond");

        /// <summary>
        /// Per-class counter shared by every instance; NextId turns value 3 into PlayerSpawnTask3
        /// and moves it to 4.
        /// </summary>
        protected static int next_id = 0;
        private string id_;
        private XmlElement stanza_;

        public BuySpellNotifierTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        public event EventHandler<GenericEventArgs1<int>> OnBuySpellSuccess;

        public event EventHandler<GenericEventArgs1<string>> OnBuySpellError;

        public XmppReturnStatus sendBuySpell(Jid server, int diamond)
        {
            //Check if in Start State              
            try
            {
                // Building is refused with XMPP_RETURN_BADSTATE unless the task is still in
                // STATE_INIT and a server was given.
                if ((Task.TaskState.STATE_INIT == this.GetState()) && (null != server))
                {
                }
                else
                {
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
                }

                //Generate Iq Id
                id_ = this.NextId();

                //Create Iq
                XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);

                // The query holds a single diamond child whose text is the decimal count, e.g. 100
                // is sent as 100.
                XmlElement query = new XmlElement(QN_BUY_SPELL_SPAWN_QUERY, true);

                XmlElement db = new XmlElement(QN_BUY_SPELL_DIAMOND);
                db.SetBodyText(diamond.ToString());
                query.AddElement(db);

                stanza.AddElement(query);
                stanza_ = stanza;
            }
            catch (Exception ex)
            {
                // Any exception while building is logged, after which the method returns
                // XMPP_RETURN_OK as on success.
                Debug.LogError(" exception caught in player spawn task sendPlayerSpawn " + ex);
            }

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// Clears both events after base teardown so this task no longer holds or calls any
        /// subscriber.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnBuySpellSuccess = null;
            OnBuySpellError = null;
        }

        /// <summary>
        /// Defers to the base timeout; OnBuySpellError is not raised when no reply arrives.
        /// </summary>
        protected override Task.TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        protected string NextId()
        {
            StringBuilder sb = new StringBuilder("PlayerSpawnTask");
            sb.Append((BuySpellNotifierTask.next_id++));
            return sb.ToString();
        }

        protected override Task.TaskState ProcessStart()
        {
            // If sending fails the task goes to STATE_ERROR and neither event is raised.
            if (XmppReturnStatus.XMPP_RETURN_OK != SendStanza(this.stanza_))
            {
                return Task.TaskState.STATE_ERROR;
            }

            return Task.TaskState.STATE_RESPONSE;
        }

        protected override Task.TaskState ProcessResponse()
        {
            // Returns STATE_BLOCKED until the queued reply is available, then STATE_DONE; the
            // result was already reported in HandleStanza.
            XmlElement xmlElement = this.NextStanza();
            if (null == xmlElement)
            {
                return Task.TaskState.STATE_BLOCKED;
            }

            return Task.TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid from = XmppConstants.JID_EMPTY;

            // Only the reply matched against id_ is claimed; anything else returns false.
            if (false == this.MatchResponseIqFromArbitrary(stanza, from, id_))
            {
                return false;
            }

            this.QueueStanza(stanza);
            this.ParseResponse(stanza);

            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            Jid jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string fromNode = jid.BareJid.Str();

            // Any type other than result is an error; the error child is read from the stanza
            // itself, and its absence gives Error occured while buying spells.
            if ((false == stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)))
            {
                string error;
                //Error Packet
                XmlElement errorPacket = stanza.FirstNamed(BuySpellNotifierTask.QN_BUY_SPELL_SPAWN_ERROR);
                if (errorPacket != null)
                    error = errorPacket.BodyText();
                else
                    error = "Error occured while buying spells";

                this.FirePlayerSpawnError(error);
            }
            else
            {
                XmlElement tebleDetailsElement = stanza.FirstNamed(BuySpellNotifierTask.QN_BUY_SPELL_SPAWN_QUERY);
                if (tebleDetailsElement != null)
                {
                    int diamond = 0;
                    // A missing tag, empty text or non-integer text all leave diamond at 0, so
                    // subscribers receive 0 in those cases; a result without a query raises no
                    // event.
                    string diamd = this.getValueFromPacket(BuySpellNotifierTask.QN_BUY_SPELL_DIAMOND, tebleDetailsElement);
                    if (!string.IsNullOrEmpty(diamd)) int.TryParse(diamd, out diamond);
                    FirePlayerSpawnSuccess(diamond);
                }
            }
        }

        /// <summary>
        /// Yields the first matching child's body text, or an empty string if the parent has no
        /// child of that name.
        /// </summary>
        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement tagkPacket = parent.FirstNamed(tagName);
            if (tagkPacket != null)
                return tagkPacket.BodyText();

            return string.Empty;
        }

        protected virtual void FirePlayerSpawnSuccess(int diamond)
        {
            // Reading the event into a local first keeps the null check and the call on the same
            // delegate.
            EventHandler<GenericEventArgs1<int>> onBuySpell = this.OnBuySpellSuccess;
            if (null != onBuySpell)
            {
                onBuySpell(this, new GenericEventArgs1<int>(diamond));
            }
        }

        /// <summary>
        /// Raises OnBuySpellError; the parameter named tableId holds the error message.
        /// </summary>
        protected virtual void FirePlayerSpawnError(string tableId)
        {
            EventHandler<GenericEventArgs1<string>> onBuySpellError = this.OnBuySpellError;
            if (null != onBuySpellError)
            {
                onBuySpellError(this, new GenericEventArgs1<string>(tableId));
            }
        }
    }
}
