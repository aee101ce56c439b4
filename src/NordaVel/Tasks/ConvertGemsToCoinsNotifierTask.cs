/*
 * Asks the server to convert gems into coins with one IQ set carrying an id, then waits for the
 * reply with the matching IQ id. The outcome is reported through a success or an error event, and
 * both carry a PurchaseCoinFromGemsStruct. sendPruchaseCoin must be called while the task is still
 * in its initial state, because it builds the stanza that ProcessStart later sends. HandleStanza
 * then matches the reply, queues it for ProcessResponse and parses it at once. On success the
 * struct holds the echoed id and the gem and coin totals parsed as numbers; on error it holds the
 * message, the echoed id and a buygems flag.
 */
using System;
using System.Text;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    /// <summary>
    /// To Convert Gems to Coins
    /// </summary>
    public class ConvertGemsToCoinsNotifierTask : XmppTask
    {
        /// <summary>
        /// Raised only when a result reply contains the query element; a result reply without one
        /// raises neither event.
        /// </summary>
        public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnPurchaseCoinSuccess;
        /// <summary>
        /// The struct always carries error text, plus id and buygems when the reply includes a
        /// query.
        /// </summary>
        public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnPurchaseCoinError;

        protected static readonly string NS_BUY_CHARACTER = "cryl:iq:purchasecoin";
        protected static readonly QName QN_BUY_CHARACTER_QUERY
            = new QName(true, NS_BUY_CHARACTER, "query");
        protected static readonly QName QN_BUY_CHARACTER_ERROR
            = new QName(true, NS_BUY_CHARACTER, "error");
        protected static readonly QName QN_BUY_CHARACTER_BUY_GEMS
            = new QName(true, NS_BUY_CHARACTER, "buygems");
        protected static readonly QName QN_BUY_CHARACTER_ID
            = new QName(true, NS_BUY_CHARACTER, "id");
        protected static readonly QName QN_BUY_USER_FINAL_GEMS
            = new QName(true, NS_BUY_CHARACTER, "gems");
        protected static readonly QName QN_BUY_USER_FINAL_COINS
            = new QName(true, NS_BUY_CHARACTER, "money");

        /// <summary>
        /// Static and separate from the other tasks' counters, so successive requests get ids such
        /// as ConvertGemsToCoinsNotifierTask0, then ConvertGemsToCoinsNotifierTask1.
        /// </summary>
        protected static int next_id = 0;

        private string id_;
        XmlElement stanza_;

        public ConvertGemsToCoinsNotifierTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            // Replies are waited for a fixed 30 seconds, not the application-wide packet timeout.
            set_timeout_seconds(30);
        }

        public XmppReturnStatus sendPruchaseCoin(Jid server, PurchaseCoinFromGemsStruct info_)
        {
            try
            {
                UnityEngine.Debug.LogError("sendPruchaseCoin " + GetState() + " or " + (info_ == null));
                // Only a fresh task with a non-null struct builds a request; otherwise it returns
                // BADSTATE and nothing is stored.
                if (GetState() != TaskState.STATE_INIT|| info_ == null)
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
               
                id_ = NextId();

                XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);

                XmlElement queryCharacterSetDefault = new XmlElement(QN_BUY_CHARACTER_QUERY, true);

                // Only the struct's id_ goes into the request; the struct's other fields are
                // filled from the reply.
                XmlElement id = new XmlElement(QN_BUY_CHARACTER_ID);
                id.SetBodyText(info_.id_);
                queryCharacterSetDefault.AddElement(id);
                iq.AddElement(queryCharacterSetDefault);

                this.stanza_ = iq;
            }
            catch (Exception exce)
            {
                UnityEngine.Debug.LogError(" exception caught in player spawn task sendPlayerSpawn " + exce);
            }
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        public override void Destructor()
        {
            base.Destructor();
            OnPurchaseCoinSuccess = null;
            OnPurchaseCoinError = null;
        }


        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        protected string NextId()
        {
            StringBuilder sb = new StringBuilder("ConvertGemsToCoinsNotifierTask");
            sb.Append(next_id++);
            return sb.ToString();
        }

        protected override TaskState ProcessStart()
        {
            if (XmppReturnStatus.XMPP_RETURN_OK != SendStanza(this.stanza_))
                return TaskState.STATE_ERROR;
            return TaskState.STATE_RESPONSE;
        }


        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {

            Jid server = XmppConstants.JID_EMPTY;
            // Matching uses this task's id_ against an empty JID. Non-matching stanzas return
            // false so other handlers can take them.
            if (!MatchResponseIqFromArbitrary(stanza, server, id_))
                return false;

            // Queueing lets ProcessResponse finish the task, and the parse that follows raises the
            // event during this same call.
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            Jid jidInvitee = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string bareJid = jidInvitee.BareJid.Str();

            // Any type other than result takes the error path.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                //error
                string errorString;
                // The error element is looked up directly under the iq, not inside the query.
                // Without it, a fixed message is used.
                XmlElement errorElement = stanza.FirstNamed(QN_BUY_CHARACTER_ERROR);
                if (errorElement != null)
                    errorString = errorElement.BodyText();
                else
                    errorString = "Error occured while converting gems";

                PurchaseCoinFromGemsStruct info = new PurchaseCoinFromGemsStruct();
                info.error = errorString;

                XmlElement queryElement = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
                if (queryElement != null)
                {
                    info.id_ = getValueFromPacket(QN_BUY_CHARACTER_ID, queryElement);

                    XmlElement buyGemsElement = queryElement.FirstNamed(QN_BUY_CHARACTER_BUY_GEMS);
                    // Only the presence of a buygems child matters, and its content is never read.
                    // Without it the flag is not set here.
                    if (buyGemsElement != null)
                        info.buygems = true;
                }

                FirePlayerSpawnError(info);
            }
            else
            {
                UpgradeCardInfoStruct card = new UpgradeCardInfoStruct();

                XmlElement queryElement = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
                if (queryElement != null)
                {
                    PurchaseCoinFromGemsStruct info = new PurchaseCoinFromGemsStruct();
                    // The id, gems and money children are each read as text, with an empty string
                    // for any that is absent.
                    string id = getValueFromPacket(QN_BUY_CHARACTER_ID, queryElement);
                    string gemsStr = getValueFromPacket(QN_BUY_USER_FINAL_GEMS, queryElement);
                    string coinStr = getValueFromPacket(QN_BUY_USER_FINAL_COINS, queryElement);


                    info.id_ = id;

                    // TryParse writes 0 when text is empty or not a number, so a reply with gems
                    // 120 and no money gives gemsLong 120 and coinLong 0.
                    long.TryParse(gemsStr, out info.gemsLong);
                    long.TryParse(coinStr, out info.coinLong);

                    FirePurchaesCoinSuccess(info);
                }
            }
        }

        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement ele = parent.FirstNamed(tagName);
            if (ele != null)
                return ele.BodyText();
            return string.Empty;
        }


        protected virtual void FirePurchaesCoinSuccess(PurchaseCoinFromGemsStruct info_)
        {
            // The delegate is copied before the check so the null test and the call use the same
            // handler list.
            EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> copy = OnPurchaseCoinSuccess;
            if (copy != null)
                copy(this, new GenericEventArgs1< PurchaseCoinFromGemsStruct>(info_));
        }

        protected virtual void FirePlayerSpawnError(PurchaseCoinFromGemsStruct info_)
        {
            EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> copy = OnPurchaseCoinError;
            if (copy != null)
                copy(this, new GenericEventArgs1< PurchaseCoinFromGemsStruct>(info_));
        }


    }
}
