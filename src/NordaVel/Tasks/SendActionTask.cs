/*
 * Sends one action name and value to the server as an iq set and reports the reply through
 * OnSendActionSuccess or OnSendActionError. sendActionToServer builds and stores the stanza while
 * the task is in its initial state. ProcessStart sends it and switches to waiting for a response.
 * HandleStanza claims only the iq response whose id matches, queues it and parses it immediately.
 * The events therefore fire before ProcessResponse dequeues the reply and ends the task.
 */
using System;
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;
namespace NordaVel.Tasks
{
    public class SendActionTask : XmppTask
    {
        protected static readonly String NS_SEND_ACTION = "cryl:iq:action";


        protected static readonly QName QN_SEND_ACTION_QUERY = new QName(true, NS_SEND_ACTION, "query");
        protected static readonly QName QN_SEND_ACTION_ERROR = new QName(true, NS_SEND_ACTION, "error");
        protected static readonly QName QN_SEND_ACTION_TYPE = new QName(true, NS_SEND_ACTION, "action");
        protected static readonly QName QN_SEND_ACTION_VALUE = new QName(true, NS_SEND_ACTION, "value");

        public event EventHandler<GenericEventArgs1<SendActionStruct>> OnSendActionSuccess;

        public event EventHandler<GenericEventArgs1<string>> OnSendActionError;


        /// <summary>
        /// Static and belonging to this class alone, so its ids count up across all SendActionTask
        /// instances.
        /// </summary>
        protected static int next_id = 0;
	    private string id_;
	    private XmlElement stanza_;

	    public SendActionTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
	    {
		    // After 30 seconds without a reply, OnTimeout runs, and it only calls the base
		    // behaviour.
		    this.set_timeout_seconds(30);
	    }

        public XmppReturnStatus sendActionToServer(Jid server,SendActionStruct data_)
        {
            if (data_ != null)
                Debug.LogError(" sendVedioAdd   "+ data_.actionStr + "    value   " + data_.valueStr);
            try
            {
                // Only a fresh task with a payload builds a request; calling again after the task
                // has started returns BADSTATE.
                if (GetState() != TaskState.STATE_INIT || data_ == null)
                {
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
                }
                id_ = this.NextId();
                XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);
                XmlElement iqForConteo = MakeIq("get", server, id_);


                // The query holds exactly two children, action then value, whose text is taken
                // from the payload strings.
                XmlElement playerSpawnQuery = new XmlElement(QN_SEND_ACTION_QUERY, true);

                XmlElement actionType = new XmlElement(QN_SEND_ACTION_TYPE);
                actionType.SetBodyText(data_.actionStr);
                playerSpawnQuery.AddElement(actionType);

                XmlElement actionValue = new XmlElement(QN_SEND_ACTION_VALUE);
                actionValue.SetBodyText(data_.valueStr);
                playerSpawnQuery.AddElement(actionValue);

                iqForConteo.AddElement(playerSpawnQuery);

                iq.AddElement(playerSpawnQuery);
                stanza_ = iq;
            }
            catch (Exception ex)
            {
                Debug.LogError(" exception caught in SendActionTask " + ex);
            }
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        
        public override void Destructor()
        {
            base.Destructor();
            // Clearing both events releases subscribers and stops late callbacks after teardown.
            OnSendActionSuccess = null;
            OnSendActionError = null;
        }

        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }


	    protected string NextId() {
		    StringBuilder id = new StringBuilder("ConvertGemsToCoinsNotifierTask");
		    // Post-increment gives ConvertGemsToCoinsNotifierTask0 first, then
		    // ConvertGemsToCoinsNotifierTask1, and so on.
		    id.Append(next_id++);
            return id.ToString();
	    }

	    protected override TaskState ProcessStart() {
		    // A failed send ends the task in error without raising either event.
		    if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
			    return TaskState.STATE_ERROR;
		    }
		    return TaskState.STATE_RESPONSE;
	    }

	    protected override TaskState ProcessResponse() {
		    XmlElement stanza = this.NextStanza();
		    if (stanza == null) {
			    return TaskState.STATE_BLOCKED;
		    }
            // Both events were already raised in HandleStanza, so only the dequeue remains.
            return TaskState.STATE_DONE;
	    }

	    public override bool HandleStanza(XmlElement stanza) {
		    Jid bareServerJid = XmppConstants.JID_EMPTY;
		    // Anything other than an iq response carrying id_ is left for other handlers.
		    if (!this.MatchResponseIqFromArbitrary(stanza, bareServerJid, id_)) {
			    return false;
		    }

		    this.QueueStanza(stanza);
		    ParseResponse(stanza);
		    return true;
	    }

	    protected void ParseResponse(XmlElement stanza) {

            Jid jid_ = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            string fromJid = jid_.BareJid.Str();
		    // Every reply type except result goes to the error event as a single message string.
		    if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
                string errorMsg;

                XmlElement statusElem = stanza.FirstNamed( QN_SEND_ACTION_ERROR);
                if (statusElem != null)
                {
                    errorMsg = statusElem.BodyText();
                }
                else
                {
                    // Default message for when the reply lacks an error child in this namespace.
                    errorMsg = "Error occured while some action";
                }
                FirePlayerSpawnError(errorMsg);
		    } else {
                UpgradeCardInfoStruct cardInfo = new UpgradeCardInfoStruct();
                XmlElement elem = stanza.FirstNamed(QN_SEND_ACTION_QUERY);
                // A result with no query raises no event.
                if (elem != null)
                {


                    // Action and value are read back from the reply, not from the request, and
                    // absent children become empty strings.
                    string actionType = getValueFromPacket(QN_SEND_ACTION_TYPE, elem);
                    string actionValue = getValueFromPacket(QN_SEND_ACTION_VALUE, elem);

                    SendActionStruct actionData_ = new SendActionStruct();
                    actionData_.actionStr = actionType;
                    actionData_.valueStr = actionValue;
                   
                    FireSendActionSuccess(actionData_);

                }
		    }
	    }

        /// <summary>
        /// This method gives the data from the packet
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private String getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement child = parent.FirstNamed(tagName);
            if (child != null)
                return child.BodyText();
            else
                return String.Empty;
        }



        protected virtual void FireSendActionSuccess(SendActionStruct actionData_ )
        {
            // The local copy keeps the null check and the invocation on the same delegate if
            // subscribers change meanwhile.
            var handler = this.OnSendActionSuccess;
            if (handler != null) handler(this, new GenericEventArgs1<SendActionStruct>(actionData_));
        }

        protected virtual void FirePlayerSpawnError(string error_)
        {
            var handler = this.OnSendActionError;
            if (handler != null) handler(this, new GenericEventArgs1<string>(error_));
        }

    }
}
