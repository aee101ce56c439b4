/*
 * Fetches the list of arenas from a server with an iq get and hands the parsed
 * GetArenaDetailStruct list to OnArenaDetailSuccess subscribers. GetArenaDetail builds and stores
 * the request before the task starts, and ProcessStart sends it. HandleStanza then accepts the
 * reply whose id matches, queues it so ProcessResponse can finish, and parses it straight away.
 * Error replies and the 30 second timeout go to OnArenaDetailError.
 */
using System;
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
	public class GetArenaDetailTask : XmppTask
	{
		#region Constants
		protected static readonly string NS_MELVIZO_ARENA_DETAIL = "cryl:iq:arena";
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_QUERY = new QName(true, NS_MELVIZO_ARENA_DETAIL, "query");
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL = new QName(true, NS_MELVIZO_ARENA_DETAIL, "arena");

		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_ID = new QName (true, NS_MELVIZO_ARENA_DETAIL, "id");
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_NAME = new QName (true, NS_MELVIZO_ARENA_DETAIL, "name");
		/// <summary>
		/// ParseResponse only checks whether this element is present, not its text.
		/// </summary>
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_DESCRIPTION = new QName (true, NS_MELVIZO_ARENA_DETAIL, "csoon");
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_IMAGE_URL = new QName (true, NS_MELVIZO_ARENA_DETAIL, "imageurl");
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_UNLOCK_COIN = new QName (true, NS_MELVIZO_ARENA_DETAIL, "un_coin");
		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_CHARACTERS= new QName (true, NS_MELVIZO_ARENA_DETAIL, "char");

		protected static readonly QName QN_MELVIZO_ARENA_DETAIL_ERROR = new QName (true, NS_MELVIZO_ARENA_DETAIL, "error");
		#endregion
		#region Fields
		/// <summary>
		/// Shared by all instances of this class and independent of the other tasks' counters,
		/// since each class declares its own static field.
		/// </summary>
		protected static int next_id = 0;
		private string id_ = null;
		private XmlElement stanza_ = null;
		#endregion
		#region Events
		public event System.EventHandler<GenericEventArgs1<List<GetArenaDetailStruct>>> OnArenaDetailSuccess = null;
		public event System.EventHandler<GenericEventArgs1<string>> OnArenaDetailError = null;
		#endregion
		#region Methods
		public GetArenaDetailTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			//timeout after 30 seconds
			set_timeout_seconds(30);
		}
		
		public override void Destructor ()
		{
			base.Destructor ();

			OnArenaDetailSuccess = null;
			OnArenaDetailError = null;
		}

		/// <summary>
		/// Returns XMPP_RETURN_BADSTATE unless the task is still in STATE_INIT; otherwise it stores
		/// the iq for ProcessStart to send.
		/// </summary>
		public XmppReturnStatus GetArenaDetail(Jid server)
		{
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			
			id_ = NextId();

			XmlElement iq = MakeIq(XmppConstants.STR_GET, server, id_);

			XmlElement get_arena_detail = new XmlElement(QN_MELVIZO_ARENA_DETAIL_QUERY, true);

			iq.AddElement(get_arena_detail);
			
			stanza_ = iq;
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Virtual, so a subclass can change the scheme; by default the ids run
		/// GetArenaDetailTask0, GetArenaDetailTask1 and so on.
		/// </summary>
		protected virtual string NextId()
		{
			StringBuilder id = new StringBuilder("GetArenaDetailTask");
			id.Append(next_id++);
			return id.ToString();
		}

		protected override TaskState OnTimeout()
		{
			// A timeout reaches listeners with an empty message, whereas a server error carries
			// the error body text or a fixed fallback.
			FireGetArenaDetailError(string.Empty);
			return base.OnTimeout();
		}
		
		protected override TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			
			return TaskState.STATE_RESPONSE;
		}
		
		/// <summary>
		/// Stays blocked until HandleStanza queues the matching reply; the results themselves are
		/// delivered through events, not through this state.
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
			
			// Any sender is accepted; only the id has to match the request.
			if (!MatchResponseIqFromArbitrary(stanza, expected_from, id_))
			{
				return false;
			}
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		
		protected void ParseResponse(XmlElement stanza){
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string msg = null;
				XmlElement error = stanza.FirstNamed(QN_MELVIZO_ARENA_DETAIL_ERROR);
				if (error != null)
				{
					msg = error.BodyText();
				}else{
					msg = "Can't retrive from server.";
				}
				FireGetArenaDetailError(msg);
			}else {

				XmlElement query_arena_detail = stanza.FirstNamed(QN_MELVIZO_ARENA_DETAIL_QUERY);
				// A result with no query element raises neither the success nor the error event.
				if(query_arena_detail != null){
					List<GetArenaDetailStruct> dataList = new List<GetArenaDetailStruct>();
					XmlElement arena_detail = query_arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL);
					// Each arena element becomes one struct, in order, and fields whose child
					// element is absent keep their defaults. For example, an arena without un_coin
					// leaves unlockCoin unset.
					while(arena_detail != null){
						GetArenaDetailStruct detailObj = new GetArenaDetailStruct();
						XmlElement id = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_ID);
						if(id != null){
							// Convert.ToInt32 throws on non-numeric text such as "12a", and
							// nothing here catches it, so the exception leaves HandleStanza.
							detailObj.id = Convert.ToInt32(id.BodyText());
						}
						XmlElement name = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_NAME);
						if(name != null){
							detailObj.name = name.BodyText();
						}
						XmlElement comngSoon = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_DESCRIPTION);
						if(comngSoon != null){
							// Only presence counts: the field gets the literal csoon, whatever
							// text the element holds.
							detailObj.comngSoon = "csoon";
						}
						XmlElement imgUrl = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_IMAGE_URL);
						if(imgUrl != null){
							detailObj.imgUrl = imgUrl.BodyText();
						}
						XmlElement unlockCoin = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_UNLOCK_COIN);
						if(unlockCoin != null){
							detailObj.unlockCoin = unlockCoin.BodyText();
						}
						XmlElement charLst = arena_detail.FirstNamed(QN_MELVIZO_ARENA_DETAIL_CHARACTERS);
						if(charLst != null){
							string str = charLst.BodyText();
							// The character list is handed to the struct only when its text is
							// non-empty; SetCharIdList does the parsing.
							if(!string.IsNullOrEmpty(str)){
								detailObj.SetCharIdList(str);
							}
						}
						dataList.Add (detailObj);
						arena_detail = arena_detail.NextNamed(QN_MELVIZO_ARENA_DETAIL);
					}
					FireGetArenaDetailSuccess(dataList);
				}
			}
		}
		#endregion
		#region Event Dispatch
		protected virtual void FireGetArenaDetailSuccess(List<GetArenaDetailStruct> data) {
			System.EventHandler<GenericEventArgs1<List<GetArenaDetailStruct>>> TempEvent = OnArenaDetailSuccess; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<List<GetArenaDetailStruct>>(data)); 
		}
		
		protected virtual void FireGetArenaDetailError(string str)  { 
			System.EventHandler<GenericEventArgs1<string>> TempEvent = OnArenaDetailError; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<string>(str)); 
		}
		#endregion
	}
}
