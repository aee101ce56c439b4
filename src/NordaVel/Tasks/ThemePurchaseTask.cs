/*
 * Sends one theme purchase request to a table and reports the server's answer through
 * OnBuyThemeSuccess or OnBuyThemeError. PurchaseTheme must be called while the task is still in
 * its initial state; it builds and stores the iq set, and ProcessStart sends that stored stanza
 * once the task runs. HandleStanza recognises the reply by its id and parses it at once, while
 * ProcessResponse only waits for that reply to be queued. When no reply comes within 30 seconds,
 * an error event is raised instead.
 */
using System;
using System.Text;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;

namespace NordaVel.Tasks
{
    public class ThemePurchaseTask : XmppTask
    {

        /// <summary>
        /// HL_SINGLE with a 30-second timeout means the task waits for one reply, and OnTimeout
        /// reports a failure if that reply does not arrive.
        /// </summary>
        public ThemePurchaseTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        /// <summary>
        /// Clearing both events drops the references to subscribers, so a destroyed task no longer
        /// holds or calls its listeners.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnBuyThemeSuccess = null;
            OnBuyThemeError = null;
        }

        /// <summary>
        /// Returns BADSTATE once the task has started, for a null table id, or for an index below
        /// 1, so themeIndex 0 is refused. On success nothing is sent yet.
        /// </summary>
        public XmppReturnStatus PurchaseTheme(string tableId, int themeIndex)
        {
            if (GetState() != TaskState.STATE_INIT || tableId == null || themeIndex < 1)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            // Stored so that HandleStanza can pick out the reply carrying this id.
            id_ = nextId();

            // Send purchase request.
            XmlElement stanza = MakeIq(XmppConstants.STR_SET, new Jid(tableId), id_);
            XmlElement query = new XmlElement(QN_MELVIZO_BUY_THEME_QUERY, true);
            stanza.AddElement(query);
            XmlElement index = new XmlElement(QN_MELVIZO_BUY_THEME_INDEX);
            index.SetBodyText(themeIndex.ToString());
            query.AddElement(index);

            stanza_ = stanza;

            return XmppReturnStatus.XMPP_RETURN_OK;

        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid jid = XmppConstants.JID_EMPTY;

            if (!MatchResponseIqFromArbitrary(stanza, jid, id_))
                return false;

            QueueStanza(stanza);

            ParseResponse(stanza);

            return true;
        }

        /// <summary>
        /// Listeners hear about the timeout before the base class ends the task.
        /// </summary>
        protected override TaskState OnTimeout()
        {
            fireBuyThemeErrorEvent("Task timeout. Try after some time.");

            return base.OnTimeout();
        }

        /// <summary>
        /// A failed send ends the task in the error state without raising any event.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;

            return TaskState.STATE_RESPONSE;
        }

        /// <summary>
        /// Parsing has already happened in HandleStanza, so this step only waits until the reply is
        /// queued and then finishes.
        /// </summary>
        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            return TaskState.STATE_DONE;
        }

        /// <summary>
        /// The counter is static and post-incremented, so ids run ThemePurchaseTask0,
        /// ThemePurchaseTask1 and so on across all instances.
        /// </summary>
        protected virtual string nextId()
        {
            StringBuilder sb = new StringBuilder("ThemePurchaseTask");
            sb.Append(nextId_++);
            return sb.ToString();

        }

        /// <summary>
        /// Any type other than result counts as a failure, and the server's error text replaces the
        /// generic message when an error element is present. On success, missing children leave the
        /// url, cost and hash null and the index 0.
        /// </summary>
        protected virtual void ParseResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            var queryE = stanza.FirstNamed(QN_MELVIZO_BUY_THEME_QUERY);
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string error = "Error in purchasing Theme.";
                var errorE = stanza.FirstNamed(QN_MELVIZO_BUY_THEME_ERROR);
                if (errorE != null)
                {
                    error = errorE.BodyText();
                }
                fireBuyThemeErrorEvent(error);
            }
            else
            {
                string themeUrl = null;
                string themeCost = null;
                string themeHash = null;
                int themeIndex = 0;

                if (queryE != null)
                {
                    var themeIndexE = queryE.FirstNamed(QN_MELVIZO_BUY_THEME_INDEX);
                    var themeUrlE = queryE.FirstNamed(QN_MELVIZO_BUY_THEME_URL);
                    var themeCostE = queryE.FirstNamed(QN_MELVIZO_BUY_THEME_COST);
                    var themeHashE = queryE.FirstNamed(QN_MELVIZO_BUY_THEME_HASH);

                    if (themeIndexE != null)
                    {
                        themeIndex = Convert.ToInt32(themeIndexE.BodyText());
                    }
                    if (themeUrlE != null)
                    {
                        themeUrl = themeUrlE.BodyText();
                    }
                    if (themeCostE != null)
                    {
                        themeCost = themeCostE.BodyText();
                    }
                    if (themeHashE != null)
                    {
                        themeHash = themeHashE.BodyText();
                    }
                }
                fireBuyThemeSuccessEvent(themeIndex, themeUrl, themeCost, themeHash);
            }

        }

        protected void fireBuyThemeSuccessEvent(int themeIndex, string themeUrl, string themeCost, string themeHash)
        {
            EventHandler<GenericEventArgs4<int, string, string, string>> handler = OnBuyThemeSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs4<int, string, string, string>(themeIndex, themeUrl, themeCost, themeHash));
            }
        }

        public event EventHandler<GenericEventArgs4<int, string, string, string>> OnBuyThemeSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnBuyThemeError;

        protected void fireBuyThemeErrorEvent(string error)
        {
            EventHandler<GenericEventArgs1<string>> handler = OnBuyThemeError;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(error));
            }
        }

        protected static readonly string NS_MELVIZO_BUY_THEME = "game:iq:purchasetheme";

        protected static readonly QName QN_MELVIZO_BUY_THEME_QUERY = new QName(true, NS_MELVIZO_BUY_THEME, "query");
        protected static readonly QName QN_MELVIZO_BUY_THEME_INDEX = new QName(true, NS_MELVIZO_BUY_THEME, "index");
        protected static readonly QName QN_MELVIZO_BUY_THEME_URL = new QName(true, NS_MELVIZO_BUY_THEME, "url");
        protected static readonly QName QN_MELVIZO_BUY_THEME_COST = new QName(true, NS_MELVIZO_BUY_THEME, "cost");
        protected static readonly QName QN_MELVIZO_BUY_THEME_HASH = new QName(true, NS_MELVIZO_BUY_THEME, "hash");
        protected static readonly QName QN_MELVIZO_BUY_THEME_ERROR = new QName(true, NS_MELVIZO_BUY_THEME, "error");

        protected static int nextId_ = 0;

        private string id_;
        private XmlElement stanza_;
    }
}
