/*
 * Requests a list of variation modes from a server over XMPP and reports the outcome through two
 * events. getVariationList must be called while the task is still in its initial state. It builds
 * an iq "set" carrying the requested version and keeps it in stanza_ until ProcessStart sends it.
 * HandleStanza accepts only the reply whose id matches id_, parses it at once through Signal, and
 * queues it so ProcessResponse can finish the task. If no reply arrives within 30 seconds, the
 * error event fires and the task ends.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using System;
using System.Collections.Generic;

namespace NordaVel.Tasks
{
    public class GetVariationModesTask : XmppTask
	{
        /// <summary>
        /// Namespace shared by every element name below, so a reply must use it for its query,
        /// error, variation, name and document elements to be recognised.
        /// </summary>
        private static string NS_MELVIZO_GET_VARIATION_MODES = "cryl:iq:variationname";
        private static QName QN_MELVIZO_GET_VARIATION_MODES_QUERY = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, Constants.STR_QUERY);
        private static QName QN_MELVIZO_GET_VARIATION_MODES_ERROR = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, "error");
        private static QName QN_MELVIZO_GET_VARIATION_MODES_VERSION = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, "version");
        private static QName QN_MELVIZO_VARIATION_MODES_LIST = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, "variation");
        private static QName QN_MELVIZO_VARIATION_MODE_NAME = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, "name");
        private static QName QN_MELVIZO_VARIATION_MODE_DESCRIPTION = new QName(true, NS_MELVIZO_GET_VARIATION_MODES, "document");
        /// <summary>
        /// The request built by getVariationList and sent by ProcessStart; null until
        /// getVariationList succeeds.
        /// </summary>
        private XmlElement stanza_;
        /// <summary>
        /// Id of the outgoing iq; HandleStanza uses it to pick out the matching reply.
        /// </summary>
        private string id_;

        /// <summary>
        /// Static, so ids keep counting across every instance of this class in the process.
        /// </summary>
        private static int next_id = 0;
        public event EventHandler<GenericEventArgs1<List<Variation>>> OnGetVariationModeSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnGetVariationModeError;

        public GetVariationModesTask(Task parent)
                    : base(parent, HandlerLevel.HL_SINGLE)
        {
            // If the task has not finished thirty seconds after it starts, OnTimeout runs.
            this.set_timeout_seconds(30);
        }
        protected override Task.TaskState OnTimeout()
        {
            SignalGetVariationModesError("GetVariationModes task timeout");
            // Ends in STATE_DONE rather than an error state, so the failure is reported only
            // through the error event.
            return Task.TaskState.STATE_DONE;
        }


        public XmppReturnStatus getVariationList(Jid server, string version)
        {
            // Refuses once the task has left its initial state, so a running task's id and request
            // cannot be replaced.
            if (GetState() != Task.TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            id_ = NextId();
            XmlElement q_stz = XmppTask.MakeIq(Constants.STR_SET, server, id_);
            XmlElement sendData = new XmlElement(QN_MELVIZO_GET_VARIATION_MODES_QUERY, true);
            XmlElement versionData = new XmlElement(QN_MELVIZO_GET_VARIATION_MODES_VERSION, true);
            // The version string goes in as body text of a version element nested inside the query
            // element.
            versionData.SetBodyText(version);
            sendData.AddElement(versionData);

            q_stz.AddElement(sendData);
            stanza_ = q_stz;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        private string NextId()
        {
            // Post-increment: the first call yields "GetVariationModesTask0", the next
            // "GetVariationModesTask1".
            return "GetVariationModesTask" + next_id++;
        }
        protected override Task.TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return Task.TaskState.STATE_ERROR;
            }
            // Waits in STATE_RESPONSE until HandleStanza queues the matching reply.
            return Task.TaskState.STATE_RESPONSE;
        }

        protected override Task.TaskState ProcessResponse()
        {
           
            XmlElement stanza = this.NextStanza();
            if (stanza == null)
            {
                // No reply is queued yet, so the task blocks and resumes when HandleStanza queues
                // one.
                return Task.TaskState.STATE_BLOCKED;
            }
            return Task.TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {

            // The expected sender is empty, so the reply is matched on id_ and may come from any
            // address.
            Jid to = XmppConstants.JID_EMPTY;
            if (!MatchResponseIqFromArbitrary(stanza, to, id_))
            {
                return false;
            }

            // Queued for ProcessResponse, which only uses it to move to STATE_DONE; the actual
            // parsing happens in Signal on the next line.
            QueueStanza(stanza);
            Signal(stanza);
            return true;
        }


        private void Signal(XmlElement stanza)
        {

            // Any type other than "result", for example "error", counts as failure.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errStr = string.Empty;
                // The error element is looked up on the iq itself, not inside the query; if it is
                // absent, the event carries an empty string.
                if (stanza.FirstNamed(QN_MELVIZO_GET_VARIATION_MODES_ERROR) != null)
                {
                    errStr = stanza.FirstNamed(QN_MELVIZO_GET_VARIATION_MODES_ERROR).BodyText();
                }

                SignalGetVariationModesError(errStr);
            }

            else if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                XmlElement respData = stanza.FirstNamed(QN_MELVIZO_GET_VARIATION_MODES_QUERY);
                // A result without a query element raises neither event.
                if (respData != null)
                {
                    List<Variation> varList = new List<Variation>();
                    XmlElement variation = respData.FirstNamed(QN_MELVIZO_VARIATION_MODES_LIST);
                    // Walks each sibling variation element in document order; an empty query
                    // yields an empty list and still fires success.
                    while (variation != null)
                    {
                        Variation VariationStruct = new Variation();

                        // A missing name or document element leaves the matching Variation field
                        // at its default.
                        XmlElement name = variation.FirstNamed(QN_MELVIZO_VARIATION_MODE_NAME);
                        if (name != null)
                        {
                            VariationStruct.m_variationName = name.BodyText();
                        }
                        // The "document" element supplies the description text.
                        XmlElement description = variation.FirstNamed(QN_MELVIZO_VARIATION_MODE_DESCRIPTION);
                        if (description != null)
                        {
                            VariationStruct.m_variationDescription = description.BodyText();
                        }

                        varList.Add(VariationStruct);
                        variation = variation.NextNamed(QN_MELVIZO_VARIATION_MODES_LIST);
                    }

                    SignalGetVariationModesSuccess(varList);
                }
            }
        }       


        private void SignalGetVariationModesSuccess(List<Variation> vl)
        {
            if (OnGetVariationModeSuccess != null)
                OnGetVariationModeSuccess(this, new GenericEventArgs1<List<Variation>>(vl));
        }

        private void SignalGetVariationModesError(string error)
        {
            if (OnGetVariationModeError != null)
                OnGetVariationModeError(this, new GenericEventArgs1<string>(error));
        }
    }
}
