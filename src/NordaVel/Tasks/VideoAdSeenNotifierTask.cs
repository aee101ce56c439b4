/*
 * Sends a "get" IQ to a given server JID that carries a reason and a platform, and reports whether
 * the server accepted it. The caller first calls ClaimVideoAds in the task's initial state to
 * build and store the stanza. ProcessStart then sends it. HandleStanza picks out the reply whose
 * id matches, queues it and calls ParseResponse, which raises the error event or the success
 * event. ProcessResponse then completes the task. A 30 second timeout raises the error event, and
 * Destructor detaches every subscriber.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;

namespace NordaVel.Tasks
{
    // A task for notifying server about user has seen video ad.
    public class VideoAdSeenNotifierTask : XmppTask
    {
        /// <summary>
        /// Namespace that qualifies the query element, its reason and platform children, and the
        /// error element read from replies.
        /// </summary>
        protected static readonly string NS_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS =
            "cryl:iq:claimvideoad";

        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_QUERY = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS, "query");

        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_ACHIEVEMENT_REASON = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS, "reason");

		protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_PLATFORM = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS, "platform");

        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_ERROR =
            new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS, "error");

        public event EventHandler<TalkEventArgs.GenericEventArgs1<string>> OnClaimVideoAdsSuccess;
        public event EventHandler<TalkEventArgs.GenericEventArgs1<string>> OnClaimVideoAdsError;

        public VideoAdSeenNotifierTask(Task parent)
        : base(parent, HandlerLevel.HL_SINGLE)
        {
            // Without a reply within 30 seconds, OnTimeout fires the error event with a retry
            // hint.
            set_timeout_seconds(30);
        }

        public override void Destructor()
        {
            // Both events are cleared after the base teardown, so the task keeps no references to
            // subscribers and any later Fire call does nothing.
            base.Destructor();

            OnClaimVideoAdsSuccess = null;
            OnClaimVideoAdsError = null;
        }

        protected override Task.TaskState OnTimeout()
        {
            FireClaimVideoAdsError("VideoAdSeenNotifierTask Task timeout, try after some time.");
			return base.OnTimeout();
		}
			
        // Create an iq for server
        public XmppReturnStatus ClaimVideoAds(Jid server, string reason, string platform)
        {
            // Only a fresh task can build a request; otherwise BADSTATE is returned and no stanza
            // is stored.
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;

            // Stored so that HandleStanza accepts only the reply to this IQ.
            id_ = NextId();
            XmlElement stanza = MakeIq("get", server, id_);

            XmlElement query = new XmlElement(QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_QUERY, true);

            // The reason text goes into a "reason" child; the success path later reads the same
            // element back from the reply's query.
            XmlElement referenceId = new XmlElement(QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_ACHIEVEMENT_REASON);
            referenceId.AddText(reason);
            XmlElement platformTypeElement = new XmlElement(QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_PLATFORM);
            platformTypeElement.AddText(platform);
            // Children are appended in the order reason, platform.
            query.AddElement(referenceId);
            query.AddElement(platformTypeElement);
            stanza.AddElement(query);

            // Only stored here; it is sent later, when the task runs ProcessStart.
            stanza_ = stanza;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        // To get the next IQ id, this is because multiple IQ can be send to server on
        // a fixed interval, each IQ should have a unique id
        public string NextId()
        {
            // The prefix plus a static counter shared by all instances gives "ClaimVideoAds0",
            // then "ClaimVideoAds1", and so on.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("ClaimVideoAds");
            sb.Append(next_id++);
            return sb.ToString();
        }

        // Start the process by sending current stanza
        protected override Task.TaskState ProcessStart()
        {
            // A failed send ends the task in the error state; no error event is raised for it.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;
            return TaskState.STATE_RESPONSE;
        }

        // Process the response of the server for the video ad claim
        protected override Task.TaskState ProcessResponse()
        {
            // Blocks until HandleStanza has queued the reply; parsing has already happened by
            // then, so this only ends the task.
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;

            return TaskState.STATE_DONE;
        }


        // Handle the server response for the video ad claim
        public override bool HandleStanza(XmlElement stanza)
        {
            Jid expected = XmppConstants.JID_EMPTY;
            // Stanzas that do not match this request's id are left unhandled by returning false.
            if (!MatchResponseIqFromArbitrary(stanza, expected, id_))
            {
                return false;
            }

            // Queued first so ProcessResponse can pick it up.
            QueueStanza(stanza);
            ParseResponse(stanza);

            return true;
        }

        // Process the response received, extract the reason
        // and signal to upper layer whether the claim succeeded
        protected void ParseResponse(XmlElement stanza)
        {
            // Any type other than result counts as a failure; when the reply has no error element,
            // a fixed message is used instead.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string error;
                XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_ERROR);
                if(errorElement != null)
                    error = errorElement.BodyText();
                else
                    error = "Error occured while creating private table";

                FireClaimVideoAdsError(error);
            }
            else
            {
                XmlElement query = stanza.FirstNamed (QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_QUERY);
                UnityEngine.Debug.LogError("ClaimVideoAds Success Hit >>>");
                string id = string.Empty;
                long updatedGems = 0;

                // If the reply has no query element or no reason element, the success event still
                // fires, with an empty id.
                XmlElement idElement = query != null ? query.FirstNamed (QN_MELVIZO_CLAIM_CARDROYALE_VIDEO_ADS_ACHIEVEMENT_REASON) : null;
                if (idElement != null) {
                    id = idElement.BodyText ();
                }

                UnityEngine.Debug.LogError("ClaimVideoAds id : >>>" + id +
                " Updated gems : " + updatedGems);
                FireClaimVideoAdsSuccess(id, updatedGems);
            }
        }

        protected virtual void FireClaimVideoAdsSuccess(string id, long gems)
        {
            // The handler is copied to a local so an unsubscribe after the null check cannot make
            // the call fail.
            EventHandler<TalkEventArgs.GenericEventArgs1<string>> handler = OnClaimVideoAdsSuccess; 
            if (handler != null)
                handler(this, new TalkEventArgs.GenericEventArgs1<string>(id));
        }

        protected virtual void FireClaimVideoAdsError(string error)
        {
            EventHandler<TalkEventArgs.GenericEventArgs1<string>> handler = OnClaimVideoAdsError; 
            if (handler != null)
                handler(this, new TalkEventArgs.GenericEventArgs1<string>(error));
        }

        // Var to hold next id for IQ
        protected static int next_id = 0;

        // Vars to hold the XMPP stanza
        private string id_;
        private XmlElement stanza_;
    }
}
