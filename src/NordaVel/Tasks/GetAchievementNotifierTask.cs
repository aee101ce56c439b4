/*
 * Requests achievement details from a server and turns the reply into a list of
 * AcheivementDetailInfoStruct values. The caller builds the request with GetAchievementDetail
 * while the task is still in its initial state. ProcessStart then sends that stored stanza, and
 * ProcessResponse blocks until HandleStanza accepts a reply carrying the same id. HandleStanza
 * queues the reply and also parses it at once, so the success or error event is raised from inside
 * HandleStanza. A 30 second timeout raises the error event instead.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using libjingleCSharp.Source;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;


namespace NordaVel.Tasks
{
	public class GetAchievementNotifierTask : XmppTask
	{
		#region Constants
		protected static readonly string NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS = "cryl:iq:achievementdetail";
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_QUERY = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "query");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "achievement");
		//Child of achievement
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_DESCRIPTION = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "desc");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_ID = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "id");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_NAME = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "name");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_GOOGLE_HASHID = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "googlehash");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_GEMS = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "gems");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_STARS = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "stars");
		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_STATUS = new QName(true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "status");

		protected static readonly QName QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ERROR = new QName (true, NS_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS, "error");
		#endregion
		#region Fields
		/// <summary>
		/// Static, so every instance of this class shares one counter, separate from the counters
		/// of the other task classes.
		/// </summary>
		protected static int next_id = 0;
		/// <summary>
		/// The id stamped on the outgoing iq and compared against incoming stanzas in HandleStanza;
		/// it is null until GetAchievementDetail runs.
		/// </summary>
		private string id_ = null;
		/// <summary>
		/// GetAchievementDetail builds this request and ProcessStart sends it, so the build has to
		/// happen before the task starts.
		/// </summary>
		private XmlElement stanza_ = null;
		#endregion
		#region Events
		public event System.EventHandler<GenericEventArgs1<List<AcheivementDetailInfoStruct>>> OnGetAchievementsDataSuccess = null;
		public event System.EventHandler<GenericEventArgs1<string>> OnGetAchievementsDataError = null;
		#endregion
		#region Methods
		public GetAchievementNotifierTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			//timeout after 30 seconds
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Runs the base teardown, then drops every subscriber so no listener is called or
		/// referenced afterwards.
		/// </summary>
		public override void Destructor ()
		{
			base.Destructor ();

			OnGetAchievementsDataSuccess = null;
			OnGetAchievementsDataError = null;
		}

		/// <summary>
		/// Listeners hear about the timeout before the base class decides the resulting state.
		/// </summary>
		protected override TaskState OnTimeout()
		{
			FireGetAchievementDetailError("Task timeout, try after some time.");
			return base.OnTimeout();
		}

		/// <summary>
		/// Only allowed before the task has started: any other state returns XMPP_RETURN_BADSTATE
		/// and leaves id_ and stanza_ untouched. On success the iq is only stored here, not sent.
		/// </summary>
		public XmppReturnStatus GetAchievementDetail(Jid server)
		{
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			id_ = NextId();

			XmlElement iq = MakeIq(XmppConstants.STR_GET, server, id_);

			XmlElement get_achievement_detail = new XmlElement(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_QUERY, true);

			iq.AddElement(get_achievement_detail);
			
			stanza_ = iq;
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Appends the current counter and then increments it, so successive calls give
		/// GetAchievementDetail0, GetAchievementDetail1 and so on across all instances.
		/// </summary>
		public string NextId()
		{
			StringBuilder id = new StringBuilder("GetAchievementDetail");
			id.Append(next_id++);
			return id.ToString();
		}

		protected override TaskState ProcessStart()
		{
			// A failed send ends the task in STATE_ERROR without raising either event.
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			
			return TaskState.STATE_RESPONSE;
		}
		
		/// <summary>
		/// Parsing already happened in HandleStanza, so a queued reply only moves the task to
		/// STATE_DONE.
		/// </summary>
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				//unblocked when a result arrives
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			Jid expected_from = XmppConstants.JID_EMPTY;
			
			// JID_EMPTY lets a reply from any sender match as long as its id equals id_; false
			// tells the caller this task did not take the stanza.
			if (!MatchResponseIqFromArbitrary(stanza, expected_from, id_))
			{
				return false;
			}
			// Queueing is what lets ProcessResponse leave STATE_BLOCKED; the parse after it raises
			// the events synchronously.
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza){
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));

			// Any type other than result goes to the error path, where the message is the
			// namespaced error child's text when present and a fixed text otherwise.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string msg = null;
				XmlElement error = stanza.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ERROR);
				if (error != null)
				{
					msg = error.BodyText();
				}else{
					msg = "Error occured while creating private table";
				}
				FireGetAchievementDetailError(msg);
			}else {
				// On a result a missing query element is reported as an error. The arena
				// and rematch tasks do check it at this point.
				XmlElement get_achievement_detail = stanza.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_QUERY);
				if (get_achievement_detail == null)
				{
					FireGetAchievementDetailError("Invalid response from server.");
					return;
				}

				List<AcheivementDetailInfoStruct> leaderBoardList = new List<AcheivementDetailInfoStruct>();

				XmlElement achievements = get_achievement_detail.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT);

				// Walks sibling achievement elements in order, and each child element is optional.
				// For example, two entries where the second lacks gems give a list of two, and the
				// second entry's gems stay unset. All values are kept as body text strings.
				while(achievements != null){
					AcheivementDetailInfoStruct achievementStruct = new AcheivementDetailInfoStruct();
					XmlElement el = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_DESCRIPTION);
					if(el != null){
						achievementStruct.desc =el.BodyText();
					}
					XmlElement elId = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_ID);
					if(elId != null){
						achievementStruct.id =elId.BodyText();
					}
					XmlElement elName = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_NAME);
					if(elName != null){
						achievementStruct.Name =elName.BodyText();
					}
					XmlElement elGHash = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_GOOGLE_HASHID);
					if(elGHash != null){
						achievementStruct.googleHash =elGHash.BodyText();
					}
					XmlElement elGems = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_GEMS);
					if(elGems != null){
						achievementStruct.gems =elGems.BodyText();
					}
					XmlElement elStar = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_STARS);
					if(elStar != null){
						achievementStruct.stars =elStar.BodyText();
					}
					XmlElement elStatus = achievements.FirstNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT_STATUS);
					if(elStatus != null){
						achievementStruct.status =elStatus.BodyText();
					}
					leaderBoardList.Add(achievementStruct);
					achievements = achievements.NextNamed(QN_MELVIZO_GET_CARDROYALE_ACHIEVEMENTS_ACHIEVEMENT);
				}
				// Logs through Unity's error channel; an empty query still reaches the success
				// event with a count of 0.
				Debug.LogError("Achievement List count : >>>" + leaderBoardList.Count);
				FireGetAchievementDetailSuccess(leaderBoardList);
			}
		}
		#endregion
		#region Event Dispatch
		protected virtual void FireGetAchievementDetailSuccess(List<AcheivementDetailInfoStruct> leaderBoardList) {
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			System.EventHandler<GenericEventArgs1<List<AcheivementDetailInfoStruct>>> TempEvent = OnGetAchievementsDataSuccess; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<List<AcheivementDetailInfoStruct>>(leaderBoardList)); 
		}
		
		protected virtual void FireGetAchievementDetailError(string error)  { 
			System.EventHandler<GenericEventArgs1<string>> TempEvent = OnGetAchievementsDataError; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<string>(error)); 
		}
		#endregion
	}
}
