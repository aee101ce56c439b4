/*
 * Receives incoming message stanzas and turns each one into an event. HandleStanza accepts every
 * stanza named QN_MESSAGE and queues it. ProcessStart takes one queued stanza at a time,
 * classifies it by its type attribute and by which child elements it carries (body, subject, bot
 * marker, delay, error), and raises either Message or NormalMessage. After each stanza it returns
 * STATE_START so the next queued stanza is handled, and it returns STATE_BLOCKED when the queue is
 * empty.
 */
using System;
using System.Linq;
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace libjingleCSharp.Source.engine
{
    public class MessagePushTask : XmppTask
    {
        public MessagePushTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {

        }
        
        protected override TaskState ProcessStart()
        {
            XmlElement errorElem = null;
            // errorStr first holds the stanza's type attribute and is used that way in the
            // dispatch below; it is rewritten into an error description only for type "error" with
            // an error child that has a code.
            StringBuilder errorStr = new StringBuilder();
            XmlElement stanza = NextStanza();
            if (stanza == null)
            return TaskState.STATE_BLOCKED;

            // The from attribute is read unconditionally, and the resulting Jid is attached to
            // every event raised below.
            Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            
            if (stanza.HasAttr(XmppConstants.QN_TYPE))
            {
                errorStr.Append(stanza.Attr(XmppConstants.QN_TYPE));
                if (errorStr.ToString().CompareTo("error") == 0)
                {
                    errorElem = stanza.FirstNamed(XmppConstants.QN_ERROR);
                    if (errorElem != null)
                    {
                        if (errorElem.HasAttr(XmppConstants.QN_CODE))
                        {
                            // For an error child with code "404" and stanza text "not found",
                            // errorStr becomes "404:not found:". Without a stanza-text child, the
                            // error element's own body text follows the colon instead. If the code
                            // attribute is missing, errorStr stays "error".
                            errorStr = new StringBuilder(errorElem.Attr(XmppConstants.QN_CODE));
                            errorStr.Append(":");
                            XmlElement stanzaText = errorElem.FirstNamed(XmppConstants.QN_STANZA_TEXT);
                            if (stanzaText != null)
                            {
                                errorStr.Append(stanzaText.BodyText());
                                errorStr.Append(":");
                            }
                            else
                            {
                                errorStr.Append(errorElem.BodyText());
                            }
                        }
                    }
                }
            }
            
            // Each lookup takes only the first child of that name; a missing child is null, and
            // these nulls drive the branches below.
            XmlElement body = stanza.FirstNamed(XmppConstants.QN_BODY);
            XmlElement bot = stanza.FirstNamed(XmppConstants.QN_BOT);
            XmlElement subject = stanza.FirstNamed(XmppConstants.QN_SUBJECT);
            XmlElement delayElement = stanza.FirstNamed(XmppConstants.kQnDelayX);

            bool isFromBot = false;
            bool isFromOffline = false;

            if (subject != null)
                isFromOffline = true;

            if (bot != null)
                isFromBot = true;
            
            // A stanza with neither a body nor a subject raises an event only when it carries an
            // error element.
            if (body != null || subject != null)
            {
                if (errorElem != null)
                {
                    // The event text is "error:" plus errorStr plus any body, e.g. "error:404:not
                    // found:hello". A bot marker switches the kind from CHAT_ERROR to BOT_ERROR.
                    StringBuilder errorMessage = new StringBuilder("error:");
                    errorMessage.Append(errorStr);
                    if (body != null)
                        errorMessage.Append(body.BodyText());
                    if (isFromBot)
                    {
                        SignalMessage(new MessageEventArgs(fromJid, errorMessage.ToString(), MessageReceivedType.BOT_ERROR, delayElement != null));
                    }
                    else
                        SignalMessage(new MessageEventArgs(fromJid, errorMessage.ToString(), MessageReceivedType.CHAT_ERROR, delayElement != null));
                }
                else
                {
                    string messageString = string.Empty;
                    string subjectString = string.Empty;

                    // From here errorStr is just the type attribute, or empty when the stanza has
                    // none.
                    if (errorStr.ToString().CompareTo("normal") == 0)
                    {
                        if (body != null)
                            messageString = body.BodyText();
                        if (subject != null)
                            subjectString = subject.BodyText();

                        // Type "normal" goes to NormalMessage, with empty strings standing for a
                        // missing body or subject.
                        SignalNormalMessage(new NormalMessageEventArgs(fromJid, messageString, subjectString));

                        return TaskState.STATE_START;

                    }
                    else if (errorStr.ToString().CompareTo("groupchat") == 0)
                    {
                        // For groupchat, a stanza with both a body and a subject reports only the
                        // body text, as SUBJECT_BODY_MESSAGE. A subject alone is reported with the
                        // subject text.
                        if (body != null && subject != null)
                        {
                            SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.SUBJECT_BODY_MESSAGE, delayElement != null));
                        }
                        else if (body != null)
                        {
                            SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.GROUPCHAT_MESSAGE, delayElement != null));
                        }
                        else if (subject != null)
                        {
                            SignalMessage(new MessageEventArgs(fromJid, subject.BodyText(), MessageReceivedType.SUBJECT_MESSAGE, delayElement != null));
                        }

                    }
                    else if (errorStr.ToString().CompareTo("chat") == 0)
                    {
                        // A chat stanza without a body raises nothing.
                        if (body != null)
                        {
                            if (isFromBot)
                            {
                                SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.BOT_MESSAGE, delayElement != null));
                            }
                            else
                            {
                                // Only a delay element that carries a stamp attribute marks the
                                // message as delayed and passes the stamp on. A delay element
                                // without a stamp is reported as not delayed here, while the other
                                // branches test only for the delay element itself.
                                if (delayElement != null && delayElement.HasAttr(XmppConstants.kQnStamp))
                                    SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.CHAT_MESSAGE, true, delayElement.Attr(XmppConstants.kQnStamp)));
                                else
                                    SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.CHAT_MESSAGE, false));
                            }
                        }
                    }
                    else
                    {
                        // Any other type, or no type at all, is treated as a chat message when a
                        // body is present.
                        if (body != null)
                            SignalMessage(new MessageEventArgs(fromJid, body.BodyText(), MessageReceivedType.CHAT_MESSAGE, delayElement != null));
                    }
                }
            }
            else
            {
                if (errorElem != null)
                {
                    StringBuilder errorMessage = new StringBuilder("error:");
                    errorMessage.Append(errorStr);

                    if (isFromBot)
                    {
                        SignalMessage(new MessageEventArgs(fromJid, errorMessage.ToString(), MessageReceivedType.BOT_ERROR, delayElement != null));

                    }
                    else
                        SignalMessage(new MessageEventArgs(fromJid, errorMessage.ToString(), MessageReceivedType.CHAT_ERROR, delayElement != null));

                }
            }

            return TaskState.STATE_START;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            // Only the element name is checked; all classification by type and children happens in
            // ProcessStart.
            if (stanza.Name() != XmppConstants.QN_MESSAGE)
                return false;

            QueueStanza(stanza);
            return true;
        }

        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler<NormalMessageEventArgs> NormalMessage;

        /// <summary>
        /// Raises Message only when at least one handler is subscribed.
        /// </summary>
        protected virtual void SignalMessage(MessageEventArgs e)
        {
            if (Message != null)
                Message(this, e);
        }

        protected virtual void SignalNormalMessage(NormalMessageEventArgs e)
        {
            if (NormalMessage != null)
                NormalMessage(this, e);
        }


    }
}
