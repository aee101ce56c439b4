/*
 * Claims an achievement by sending an XMPP "get" request that carries the achievement id, then
 * reports back the claimed id and the updated gem count, or an error message. ClaimAchievement,
 * called while the task is in its initial state, builds the request and stores it in stanza_ under
 * a new id. ProcessStart sends it and moves the task to waiting for the reply. HandleStanza takes
 * only the reply with the matching id, queues it so ProcessResponse can finish the task, and
 * parses it straight away. Error replies and timeouts both go to OnClaimAchievementsError, while a
 * result goes to OnClaimAchievementsSuccess with the id and gems read from the reply.
 */
using System;
using System.Text;
using NordaVel.Structs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class ClaimAchievementNotifierTask : XmppTask
    {
        #region Statics and Members

        /// <summary>
        /// Request and reply element names all share this namespace, so the reply's id, gems and
        /// error children must use it to be found.
        /// </summary>
        protected static readonly string NS_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS = "cryl:iq:claimachieve";

        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_QUERY = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS, "query");
        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_ID = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS, "id");
        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_UPDATED_GEMS = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS, "gems");
        protected static readonly QName QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_ERROR = new QName(true, NS_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS, "error");

        /// <summary>
        /// Shared by all instances; the static constructor sets it to 0 and NextId advances it.
        /// </summary>
        protected static int next_id;

        private string id_;
        private XmlElement stanza_;

        static ClaimAchievementNotifierTask()
        {
            next_id = 0;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Task Constructor
        /// </summary>
        /// <param name="parent">Parent Task</param>
        public ClaimAchievementNotifierTask(Task parent) :
            base(parent, HandlerLevel.HL_SINGLE)
        {
            // After 30 seconds without a reply, OnTimeout raises the error event.
            this.set_timeout_seconds(30);
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// On success, subscribers receive the achievement id and the gem count exactly as the
        /// reply reported them.
        /// </summary>
        public event EventHandler<GenericEventArgs2<string, long>> OnClaimAchievementsSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnClaimAchievementsError;

        #endregion

        #region IDisposable Implementation
        public override void Destructor()
        {
            base.Destructor();
            // Clearing the events after base cleanup stops any later invocation of subscribers.
            OnClaimAchievementsSuccess = null;
            OnClaimAchievementsError = null;
        }
        #endregion

        #region Overriden Protected Methods
        protected override TaskState OnTimeout()
        {
            // Subscribers get a fixed message on timeout, before the base handling decides the
            // resulting state.
            this.FireClaimAchievementError("ClaimAchievement Task timeout, try after some time.");
            return base.OnTimeout();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Send Get adhock hit for Claim Achievements
        /// </summary>
        /// <param name="server">Distine bot  bot++ humanMatcher  </param>
        /// <param name="id">Achievement id</param>

        public XmppReturnStatus ClaimAchievement(Jid server, string id)
        {
            // Each task sends only one request: any state other than STATE_INIT yields BADSTATE
            // and builds nothing.
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            this.id_ = NextId();

            var iq = MakeIq("get", server, this.id_);
            var query = new XmlElement(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_QUERY, true);
            var achievementid = new XmlElement(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_ID);
            // The given id goes as plain text inside an id child of the query.
            achievementid.AddText(id);
            query.AddElement(achievementid);
            iq.AddElement(query);
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// returns the id sends with IQ Stanza also uses to parse the response
        /// </summary>
        public string NextId()
        {
            // With the counter at 0, the first id is "ClaimAchievement0" and the next is
            // "ClaimAchievement1".
            var builder = new StringBuilder("ClaimAchievement");
            builder.Append(next_id++);
            return builder.ToString();
        }

        protected override TaskState ProcessStart()
        {
            // If sending fails, the task ends in STATE_ERROR without raising either event.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // The task blocks until HandleStanza queues the matching reply, then finishes.
            var stanza = this.NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            var itemJid = XmppConstants.JID_EMPTY;
            // A reply with a different id returns false and is left for other handlers.
            if (!MatchResponseIqFromArbitrary(stanza, itemJid, this.id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        #endregion

        #region Protected Methods

        protected void ParseResponse(XmlElement stanza)
        {
            var jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));//Server jid
            // Any type other than "result" counts as failure. The error child's text is reported,
            // or a fixed message if there is no error child.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string error;
                var errorElement = stanza.FirstNamed(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_ERROR);
                if (errorElement != null)
                {
                    error = errorElement.BodyText();
                }
                else
                {
                    error = "Error occured while creating private table";
                }
                this.FireClaimAchievementError(error);
            }
            else
            {
                // On a result, the id and gems children are read from inside the query element. A
                // missing child leaves id empty or gems at 0.
                var queryElement = stanza.FirstNamed(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_QUERY);
                Debug.LogError("ClaimAchievement Success Hit >>>");
                var claimAcheivenementInfo = new AcheivementDetailInfoStruct();
                var id = string.Empty;
                long gems = 0;
                var idElement = queryElement.FirstNamed(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_ID);
                if (idElement != null)
                {
                    id = idElement.BodyText();
                }

                var gemElement = queryElement.FirstNamed(QN_MELVIZO_CLAIM_CARDROYALE_ACHIEVEMENTS_UPDATED_GEMS);
                if (gemElement != null)
                {
                    // The gem text is parsed as a 64-bit integer, so "120" gives 120.
                    gems = Convert.ToInt64(gemElement.BodyText());
                }

                Debug.LogError("ClaimAchievement id : >>>" + id+" Updated gems : "+gems );
                // Subscribers receive the same id and gems that were logged just above.
                this.FireClaimAchievementSuccess(id, gems);
            }
        }

        //Claim Achievement data will be fired here
        protected virtual void FireClaimAchievementSuccess(string id, long gems)
        {
            // Copying the handler to a local before the null check means the check and the call
            // use the same delegate.
            var handler = this.OnClaimAchievementsSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs2<string, long>(id, gems));
            }
        }

        protected virtual void FireClaimAchievementError(string error)
        {
            var handler = this.OnClaimAchievementsError;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(error));
            }
        }
        #endregion

    }
}
