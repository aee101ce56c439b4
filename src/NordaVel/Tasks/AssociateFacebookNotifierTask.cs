/*
 * Builds one IQ set request that either associates an account using an auth value, version and
 * platform, or asks the server to deassociate it, and reports the reply through two events.
 * AssociateFB must run while the task is still in STATE_INIT; it stores the request in stanza_ and
 * its id in id_. ProcessStart sends stanza_, and HandleStanza claims the reply whose id matches
 * id_ and hands it to ParseResponse, which raises the success or error event. ProcessResponse then
 * only waits for the queued reply to finish the task, and a timeout raises the error event with an
 * empty message.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using System;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class AssociateFacebookNotifierTask : XmppTask
    {
        protected static readonly string NS_MELVIZO_ASSO_FB_LOGIN = "game:iq:fbassociation";
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_QUERY = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "query");
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_AUTH_TOKEN = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "auth");
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_LOG_OUT = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "logout");
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_PLATFORM = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "platform");
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_VERSION = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "version");
        protected static readonly QName QN_MELVIZO_ASSO_FB_LOGIN_ERROR_MESSAGE_PORT_ACCOUNT = new QName(true, AssociateFacebookNotifierTask.NS_MELVIZO_ASSO_FB_LOGIN, "porterror");

        /// <summary>
        /// Shared by all instances of this class and advanced by NextId, so requests built by
        /// different tasks in the same process get different ids.
        /// </summary>
        protected static int next_id_ = 0;
        private string id_;
        private XmlElement stanza_;

        /// <summary>
        /// The 30-second timeout ends the task through OnTimeout if no matching reply arrives.
        /// </summary>
        public AssociateFacebookNotifierTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            this.set_timeout_seconds(30);
        }

        public event EventHandler<GenericEventArgs1<string>> onAssociateFacebookNotifierTaskSuccess;

        public event EventHandler<GenericEventArgs1<string>> onAssociateFacebookNotifierTaskError;

        /// <summary>
        /// Runs the base teardown first, then drops every subscriber so no handler stays referenced
        /// or is called by this task afterwards.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            this.onAssociateFacebookNotifierTaskSuccess = null;
            this.onAssociateFacebookNotifierTaskError = null;
        }

        /// <summary>
        /// The empty message sent on timeout is the same one an error reply without a query element
        /// produces, so subscribers cannot tell those two cases apart by the text.
        /// </summary>
        protected override Task.TaskState OnTimeout()
        {
            this.FireAssociateFacebookNotifierAccountError(string.Empty);
            return base.OnTimeout();
        }

        public XmppReturnStatus AssociateFB(bool isLogOut, string authVal, Jid server, string platform, string version)
        {
            // Only a task that has not started may build its request; calling again while still in
            // STATE_INIT replaces id_ and stanza_, so only the last request is sent and matched.
            if (Task.TaskState.STATE_INIT != this.GetState())
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            this.id_ = this.NextId();

            XmlElement xmlElement = MakeIq("set", server, this.id_);

            XmlElement xmlElement2 = new XmlElement(
                                            AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_QUERY, true);
            // The logout branch carries only a logout child with the text deassociate, and
            // ParseResponse checks the reply for that same text to choose its Deassociate
            // messages.
            if (true == isLogOut)
            {
                XmlElement xmlElement2LogOut = new XmlElement(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_LOG_OUT, true);
                xmlElement2LogOut.AddText("deassociate");
                xmlElement2.AddElement(xmlElement2LogOut);
            }
            else
            {
                // An association request carries auth, version and platform children in that
                // order, each holding the argument text as given.
                XmlElement xmlElement2Auth = new XmlElement(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_AUTH_TOKEN, true);
                xmlElement2Auth.AddText(authVal);

                XmlElement xmlElement2FBVersion = new XmlElement(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_VERSION, true);
                xmlElement2FBVersion.AddText(version);

                XmlElement xmlElement2Platform = new XmlElement(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_PLATFORM);
                xmlElement2Platform.SetBodyText(platform);

                xmlElement2.AddElement(xmlElement2Auth);
                xmlElement2.AddElement(xmlElement2FBVersion);
                xmlElement2.AddElement(xmlElement2Platform);
            }

            xmlElement.AddElement(xmlElement2);

            // Nothing is sent here; ProcessStart sends stanza_ once the task runs.
            this.stanza_ = xmlElement;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        protected string NextId()
        {
            // Appends the counter to a fixed prefix; with the counter at 0 this returns
            // AssociateFacebookNotifierAccountTask0 and leaves the counter at 1.
            var s = new System.Text.StringBuilder("AssociateFacebookNotifierAccountTask");
            s.Append((AssociateFacebookNotifierTask.next_id_++));
            return s.ToString();
        }

        protected override Task.TaskState ProcessStart()
        {
            // A failed send moves the task to STATE_ERROR without raising either event.
            if (XmppReturnStatus.XMPP_RETURN_OK != this.SendStanza(this.stanza_))
            {
                return Task.TaskState.STATE_ERROR;
            }

            return Task.TaskState.STATE_RESPONSE;
        }

        protected override Task.TaskState ProcessResponse()
        {
            // Stays blocked until HandleStanza queues the reply, then finishes; the events were
            // already raised when the reply was handled.
            XmlElement xmlElement = this.NextStanza();
            if (null == xmlElement)
            {
                return Task.TaskState.STATE_BLOCKED;
            }

            return Task.TaskState.STATE_DONE;
        }

        public override bool HandleStanza(libjingleCSharp.Interfaces.XMLLite.XmlElement stanza)
        {
            Jid from = XmppConstants.JID_EMPTY;

            // A stanza that does not match id_ returns false and is not claimed by this task.
            if (!this.MatchResponseIqFromArbitrary(stanza, from, this.id_))
            {
                return false;
            }

            // Queuing unblocks ProcessResponse, and parsing right away means the success or error
            // event fires from inside this call.
            this.QueueStanza(stanza);
            this.ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            Jid jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            // Any type other than result takes the error path.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                //Error Occured
                string error = string.Empty;
                // Message precedence: porterror text if present, otherwise Auth Expired, but a
                // logout child reading deassociate overrides both with Deassociate Unsuccessful;
                // with no query element the message stays empty.
                XmlElement queryPacket = stanza.FirstNamed(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_QUERY);
                if (queryPacket != null)
                {
                    XmlElement errorPacket = queryPacket.FirstNamed(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_ERROR_MESSAGE_PORT_ACCOUNT);
                    if (errorPacket != null)
                    {
                        error = errorPacket.BodyText();
                    }
                    else
                    {
                        error = "Auth Expired";
                    }

                    XmlElement logOutPacket = queryPacket.FirstNamed(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_LOG_OUT);
                    if (logOutPacket != null)
                    {
                        string message = logOutPacket.BodyText();
                        if (message.Equals("deassociate"))
                        {
                            error = "Deassociate Unsuccessful";
                        }
                    }
                }

                this.FireAssociateFacebookNotifierAccountError(error);
            }
            else
            {
                //Success Packet
                XmlElement queryPacket = stanza.FirstNamed(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_QUERY);
                if (queryPacket != null)
                {
                    //Success
                    string success = "Auth Success";

                    // A result whose query holds a logout child reading deassociate reports
                    // Deassociate Successful; any other result with a query reports Auth Success.
                    XmlElement logOutPacket = queryPacket.FirstNamed(AssociateFacebookNotifierTask.QN_MELVIZO_ASSO_FB_LOGIN_LOG_OUT);
                    if (logOutPacket != null)
                    {
                        string message = logOutPacket.BodyText();
                        if (message.Equals("deassociate"))
                        {
                            success = "Deassociate Successful";
                        }
                    }
                    this.FireAssociateFacebookNotifierAccountSuccess(success);
                }
            }
        }

        protected virtual void FireAssociateFacebookNotifierAccountError(string str)
        {
            // Copying the delegate to a local before the null check means a handler removed in
            // between cannot lead to a call on null.
            EventHandler<GenericEventArgs1<string>> onAssociateFacebookNotifierTaskError = this.onAssociateFacebookNotifierTaskError;
            if (null != onAssociateFacebookNotifierTaskError)
            {
                onAssociateFacebookNotifierTaskError(this, new GenericEventArgs1<string>(str));
            }
        }

        protected virtual void FireAssociateFacebookNotifierAccountSuccess(string str)
        {
            // Writes a line to the Unity error log on every success before raising the event.
            UnityEngine.Debug.LogError(" From TAsk : FireAssociateFacebookNotifierAccountSuccess >>> ");
            EventHandler<GenericEventArgs1<string>> onAssociateFacebookNotifierTaskSuccess = this.onAssociateFacebookNotifierTaskSuccess;
            if (null != onAssociateFacebookNotifierTaskSuccess)
            {
                onAssociateFacebookNotifierTaskSuccess(this, new GenericEventArgs1<string>(str));
            }
        }
    }
}
