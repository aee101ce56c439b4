/*
 * Sends one XMPP iq "get" carrying an empty leaderboard query to a given server and turns the
 * reply into a list of LeaderboardItemInfo, reported through the success or error event. The
 * caller builds the task and calls GetLeaderBoard while the task is still in its init state;
 * ProcessStart then sends the stanza that call built. When a reply with the matching id arrives,
 * HandleStanza queues it and parses it at once, so the events fire inside that call.
 * ProcessResponse then takes the queued reply and ends the task. A 30 second timeout fires the
 * error event instead, and ids come from a static counter shared by every instance.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using System.Text;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;
using System.Collections.Generic;
using UnityEngine;

namespace NordaVel.Tasks
{
	public class GetNordaVelLeaderBoardTask : XmppTask
	{
		// XMPP Namespaces
		protected static readonly string 				NS_MELVIZO_GET_TEENPATTI_LEADERBOARD						= "cryl:iq:leaderboard";

		/// <summary>
		/// The query element is both the payload of the request and the element looked up in the
		/// reply; the leader list sits under its friend child.
		/// </summary>
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_QUERY						= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "query" );
		protected static readonly QName 				QN_MELVIZO_GET_MELVIZO_LEADERBOARD_FRIEND							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "friend" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_LEADER							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "leader" );
		/// <summary>
		/// Rank is read as an attribute of each leader element, so it has no namespace, unlike the
		/// child elements beside it.
		/// </summary>
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_RANK								= new QName( true, string.Empty, "rank" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_USER								= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "user" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_NAME								= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "name" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_GENDER							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "gender" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_HASH								= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "hash" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_MONEY							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "money" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_GEMS								= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "gems" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_TROPHIES							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "trophies" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_ERROR							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "error" );
		protected static readonly QName 				QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_LEVEL							= new QName( true, NS_MELVIZO_GET_TEENPATTI_LEADERBOARD, "level" );

		/// <summary>
		/// The counter is shared by all instances, so each task built in the process gets a
		/// distinct iq id; NextId advances it.
		/// </summary>
		protected static int								next_id										= 0;

		/// <summary>
		/// Set by GetLeaderBoard and compared against the reply's id in HandleStanza.
		/// </summary>
		private string										id_;
		/// <summary>
		/// Built by GetLeaderBoard and sent by ProcessStart, so GetLeaderBoard has to run before
		/// the task is started.
		/// </summary>
		private XmlElement 									stanza_;

		/// <summary>
		/// Event handler for task success/failure notification.
		/// </summary>
		public event EventHandler<GenericEventArgs<List<LeaderboardItemInfo>>>	OnGetLeaderBoardSuccess;
		public event EventHandler<GenericEventArgs<string>>	OnGetLeaderBoardError;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='parent'>
		/// Parent Task Object.
		/// </param>
		public					GetNordaVelLeaderBoardTask( Task parent ) : base(parent, HandlerLevel.HL_SINGLE )
		{
			// When 30 seconds pass without completion, OnTimeout reports an error to subscribers.
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor();

			// The handlers are cleared after base teardown so no late callback reaches a
			// subscriber and their references are released.
			this.OnGetLeaderBoardSuccess = null;
			this.OnGetLeaderBoardError = null;
		}

		protected override TaskState OnTimeout()
		{
			// The error event fires first, and then the base class decides the state the task
			// moves to.
			FireGetLeaderBoardError ("Task timeout, try after some time.");

			return base.OnTimeout ();
		}

		/// <summary>
		/// Public function to initiate the leaderboard iq request.
		/// </summary>
		public XmppReturnStatus									GetLeaderBoard( Jid server )
		{
			// After the task has started, the call returns BADSTATE and leaves id_ and stanza_ as
			// they were.
			if( (TaskState.STATE_INIT != GetState()) ) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			// For example, the first request made in the process gets the id "GetLeaderBoard0".
			id_ = NextId();

			// construct the leaderboard stanza
			XmlElement stanza_ = MakeIq( "get", server, id_ );
			XmlElement xmlQuery = new XmlElement(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_QUERY, true);
			stanza_.AddElement(xmlQuery);

			// The local variable shadows the field, and this assignment is what hands the built iq
			// to ProcessStart.
			this.stanza_ = stanza_;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Returns next available task id.
		/// </summary>
		/// <returns>
		/// Next available task id -- eg. GetLeaderBoard123
		/// </returns>
		public string NextId()
		{
			StringBuilder idStr = new StringBuilder( "GetLeaderBoard" );
			// The post-increment appends the current value and then bumps it: with the counter at
			// 5, this gives "GetLeaderBoard5" and leaves 6.
			idStr.Append( next_id++ );
			return idStr.ToString();
		}

		/// <summary>
		/// Entry point for starting the task.
		/// </summary>
		protected override TaskState ProcessStart()
		{
			// If the send fails, the task goes to the error state without firing either event.
			if( XmppReturnStatus.XMPP_RETURN_OK != SendStanza(this.stanza_) ) {
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Loop through all the queued up response stanza.
		/// For Entire life time of this task handle only one response stanza.
		/// </summary>
		/// <returns>
		/// Task State after processing.
		/// </returns>
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();

			// We haven't received any iq response.  We may not ever receive
			// one if this happens, so gracefully fail if necessary.
			if( null == stanza ) {
				// Blocked waits until HandleStanza queues a reply; if none ever comes, the timeout
				// path ends the task.
				return TaskState.STATE_BLOCKED;
			}

			// Parsing and the events already ran in HandleStanza, so this step only takes the
			// reply off the queue to finish.
			return TaskState.STATE_DONE;
		}

		/// <summary>
		/// Handle stanza from connection which matches respective task object.
		/// </summary>
		/// <param name='stanza'>
		/// Stanza.
		/// </param>
		public override bool						HandleStanza(XmlElement stanza)
		{
			Jid empty = XmppConstants.JID_EMPTY;
			// This accepts only an iq reply whose id equals id_, from any sender; other stanzas
			// get false so other handlers can take them.
			if( !MatchResponseIqFromArbitrary(stanza, empty, this.id_) ) {
				return false;
			}

			// The stanza is queued before parsing so ProcessResponse can unblock; the subscribers
			// run synchronously inside ParseResponse.
			QueueStanza(stanza);
			ParseResponse(stanza);

			return true;
		
		}

		protected void ParseResponse(XmlElement stanza)
		{
			Jid to = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			// Any type other than result, such as "error", takes the error path.
			if( !stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT) ) {
				
				string error ;
				// The error text is the body of an error element in the leaderboard namespace,
				// looked up directly under the stanza, with a fixed message when it is absent.
				XmlElement xmlError = stanza.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_ERROR);
				if( null != xmlError ) {

					error = xmlError.BodyText();
				} else {
					error = "Error occured while creating private table" ;
				}
				
				FireGetLeaderBoardError( error );

			} else {
				
				
				// A result with no query child makes xmlQuery null, which is handled like a
				// missing friend element.
				XmlElement xmlQuery = stanza.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_QUERY);
				
				// A result without a friend element still reaches the success event, with an empty
				// list.
				List<LeaderboardItemInfo> leaderBoardList = new LeaderboardItemInfoList ();
				
				XmlElement xmlFriend = (null != xmlQuery) ? xmlQuery.FirstNamed (QN_MELVIZO_GET_MELVIZO_LEADERBOARD_FRIEND) : null;
				if (null != xmlFriend) {
					// The leaders are walked in document order, so the list keeps the server's
					// order.
					XmlElement xmlLeader = xmlFriend.FirstNamed (QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_LEADER);
					
					while (null != xmlLeader) {
						Debug.LogError("friend data Hit >>>");
						LeaderboardItemInfo itemInfo = new LeaderboardItemInfo();
						
						// A field whose element or attribute is missing keeps
						// LeaderboardItemInfo's default; every value is stored as raw text,
						// unconverted.
						if (xmlLeader.HasAttr(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_RANK)) {
							itemInfo.Rank = xmlLeader.Attr(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_RANK);
						}
						
						XmlElement xmlUser = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_USER);
						if (null != xmlUser) {
							itemInfo.JidStr = xmlUser.BodyText();
						} 
						
						XmlElement xmlName = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_NAME);
						if (null != xmlName) {
							itemInfo.Name = xmlName.BodyText();
						} 
						
						XmlElement xmlGender = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_GENDER);
						if (null != xmlGender) {
							itemInfo.Gender = xmlGender.BodyText();
						} 
						
						XmlElement xmlHash = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_HASH);
						if (null != xmlHash) {
							itemInfo.Hash = xmlHash.BodyText();
						} 
						
						XmlElement xmlMoney = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_MONEY);
						if (null != xmlMoney) {
							itemInfo.Money = xmlMoney.BodyText();
						} 
						
						XmlElement xmlGems = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_GEMS);
						if (null != xmlGems) {
							itemInfo.Gems = xmlGems.BodyText();
						} 
						
						XmlElement xmlTrophies = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_TROPHIES);
						if (null != xmlTrophies) {
							itemInfo.Trophies = xmlTrophies.BodyText();
						} 
						
						XmlElement xmlLevel = xmlLeader.FirstNamed(QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_LEVEL);
						if (null != xmlLevel) {
							itemInfo.Level = xmlLevel.BodyText();
						} 

						leaderBoardList.Add(itemInfo);
						
						// NextNamed moves to the next leader sibling and returns null after the
						// last one, which ends the loop.
						xmlLeader = xmlLeader.NextNamed (QN_MELVIZO_GET_TEENPATTI_LEADERBOARD_LEADER);


					}
				}
				
				Debug.LogError("leaderBoardList count : >>>" + leaderBoardList.Count);
				
				// Success fires even when the count is zero.
				FireGetLeaderBoardSuccess( leaderBoardList );
			}
		}

		protected virtual void FireGetLeaderBoardSuccess( List<LeaderboardItemInfo> leaderBoardList )
		{
			Debug.LogError ("FireGetLeaderBoardSuccess "+ leaderBoardList.Count );
			// Copying the delegate to a local first means a handler removed between the check and
			// the call can't cause a null invocation.
			EventHandler<GenericEventArgs<List<LeaderboardItemInfo>>> ev = OnGetLeaderBoardSuccess;
			if( null != ev ) {
				ev( this, new GenericEventArgs<List<LeaderboardItemInfo>>(leaderBoardList) );
			}
		}

		protected virtual void FireGetLeaderBoardError( string error )
		{
			EventHandler<GenericEventArgs<string>> ev = OnGetLeaderBoardError;
			if( null != ev ) {
				ev( this, new GenericEventArgs<string>(error) );
			}
		}
	}
}
