/*
 * Builds one outgoing XMPP message stanza and sends it once when the task runs. While the task is
 * still in its initial state, a caller picks one of three builders: a plain chat message, a
 * groupchat message tagged with a QN_JISP child, or a groupchat message tagged with a QN_BOT
 * child. Each builder stores its stanza in a shared field, and ProcessStart later hands that field
 * to SendStanza, so a builder has to run before the task starts.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Source.engine
{
    public class MessageOutTask : XmppTask
    {
        /// <summary>
        /// Holds the stanza from whichever builder ran last; a second builder call before start
        /// replaces the first stanza.
        /// </summary>
        private XmlElement stanza_;

        public MessageOutTask(Task parent) : base(parent)
        {

        }

        public XmppReturnStatus Send(Jid jid, string str)
        {
            // Once the task has left STATE_INIT the stanza can no longer be changed, so the call
            // is refused with XMPP_RETURN_BADSTATE.
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;

            XmlElement message = new XmlElement(XmppConstants.QN_MESSAGE);
            message.AddAttr(XmppConstants.QN_TO, jid.Str());
            message.AddAttr(XmppConstants.QN_TYPE, "chat");

            XmlElement body = new XmlElement(XmppConstants.QN_BODY);
            body.AddText(str);
            message.AddElement(body);

            stanza_ = message;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }


        public XmppReturnStatus SendGroup(Jid jid, string str)
        {
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;

            XmlElement message = new XmlElement(XmppConstants.QN_MESSAGE);
            message.AddAttr(XmppConstants.QN_TO, jid.Str());
            message.AddAttr(XmppConstants.QN_TYPE, "groupchat");

            XmlElement body = new XmlElement(XmppConstants.QN_BODY);
            body.AddText(str);
            message.AddElement(body);

            XmlElement jisp = new XmlElement(XmppConstants.QN_JISP, true);
            message.AddElement(jisp);

            stanza_ = message;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        public XmppReturnStatus SendBot(Jid jid, string str)
        {
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;

            XmlElement message = new XmlElement(XmppConstants.QN_MESSAGE);
            message.AddAttr(XmppConstants.QN_TO, jid.Str());
            message.AddAttr(XmppConstants.QN_TYPE, "groupchat");

            XmlElement body = new XmlElement(XmppConstants.QN_BODY);
            body.AddText(str);
            message.AddElement(body);

            XmlElement bot = new XmlElement(XmppConstants.QN_BOT);
            message.AddElement(bot);

            stanza_ = message;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        protected override TaskState ProcessStart()
        {
            // A failed send ends the task in STATE_ERROR; otherwise it moves on to STATE_RESPONSE.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;

            return TaskState.STATE_RESPONSE;
        }

    }
}
