/*
 * Fetches chest information from a server over XMPP and reports it through two events.
 * GetChestInfo must be called while the task is still in its initial state; it builds an IQ get
 * holding an empty query in the chest-info namespace. ProcessStart sends that stored stanza.
 * HandleStanza accepts the reply with the matching id, queues it and parses it at once. The reply
 * becomes a ChestInfoTaskData, which goes to OnChestInfoSuccess, while a failed reply or a timeout
 * goes to OnChestInfoError as text.
 */
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using libjingleCSharp.Interfaces.XMLLite;

namespace NordaVel.Tasks
{
	public class GetChestInfoTask  : XmppTask
	{
		/// <summary>
		/// Namespace shared by every QName below; the request query and every response child are
		/// looked up in it.
		/// </summary>
		protected static readonly string NS_MELVIZO_CHESTINFO;
		protected static readonly QName QN_MELVIZO_CHESTINFO_QUERY;
		protected static readonly QName QN_MELVIZO_CHESTINFO_FREE;
		protected static readonly QName QN_MELVIZO_CHESTINFO_TIME_REMAINING;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CROWN;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CURRENT;
		protected static readonly QName QN_MELVIZO_CHESTINFO_MAX;

		protected static readonly QName QN_MELVIZO_CHESTINFO_CHEST_IMAGE_MAP;
		protected static readonly QName QN_MELVIZO_CHESTINFO_IMAGE_MAPS;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CHEST_IMAGE_NAME;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CHEST_IMAGE_ID;

		protected static readonly QName QN_MELVIZO_CHESTINFO_WINNER;
		protected static readonly QName QN_MELVIZO_CHESTINFO_SLOT;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CHEST_ID;
		protected static readonly QName QN_MELVIZO_CHESTINFO_UNLOCK_GEMS;
		protected static readonly QName QN_MELVIZO_CHESTINFO_CARDCOUNT;
		protected static readonly QName QN_MELVIZO_CHESTINFO_GOLD;
		protected static readonly QName QN_MELVIZO_CHESTINFO_ARENA;
		protected static readonly QName QN_MELVIZO_CHESTINFO_UNLOCK_DURATION;
		/// <summary>
		/// Built with the same local name as QN_MELVIZO_CHESTINFO_TIME_REMAINING, so both match the
		/// same "time_remaining" element.
		/// </summary>
		protected static readonly QName QN_MELVIZO_CHESTINFO_TIME_REMAINING_SLOT;
		protected static readonly QName QN_MELVIZO_CHESTINFO_LOCK_STATE;
		protected static readonly QName QN_MELVIZO_CHESTINFO_ERROR;
		/// <summary>
		/// Static, so ids keep rising across every instance of this class, not per task.
		/// </summary>
		protected static int next_id;
		static GetChestInfoTask ()
		{
			NS_MELVIZO_CHESTINFO = "cryl:iq:chest:info";
			QN_MELVIZO_CHESTINFO_QUERY = new QName (true, NS_MELVIZO_CHESTINFO, "query");

			QN_MELVIZO_CHESTINFO_FREE = new QName (true, NS_MELVIZO_CHESTINFO, "free_chest");
			QN_MELVIZO_CHESTINFO_TIME_REMAINING = new QName (true, NS_MELVIZO_CHESTINFO, "time_remaining");

			QN_MELVIZO_CHESTINFO_CROWN = new QName (true, NS_MELVIZO_CHESTINFO, "crown_chest");
			QN_MELVIZO_CHESTINFO_CURRENT = new QName (true, NS_MELVIZO_CHESTINFO, "crowns_won");
			QN_MELVIZO_CHESTINFO_MAX = new QName (true, NS_MELVIZO_CHESTINFO, "total_crowns");

			QN_MELVIZO_CHESTINFO_CHEST_IMAGE_MAP = new QName (true, NS_MELVIZO_CHESTINFO, "chestimgmaps");
			QN_MELVIZO_CHESTINFO_IMAGE_MAPS = new QName (true, NS_MELVIZO_CHESTINFO, "imgmap");
			QN_MELVIZO_CHESTINFO_CHEST_IMAGE_NAME = new QName (true, NS_MELVIZO_CHESTINFO, "name");
			QN_MELVIZO_CHESTINFO_CHEST_IMAGE_ID = new QName (true, NS_MELVIZO_CHESTINFO, "imgid");

			QN_MELVIZO_CHESTINFO_WINNER = new QName (true, NS_MELVIZO_CHESTINFO, "winner_chest");
			QN_MELVIZO_CHESTINFO_SLOT = new QName (true, NS_MELVIZO_CHESTINFO, "slot");
			QN_MELVIZO_CHESTINFO_CHEST_ID = new QName (true, NS_MELVIZO_CHESTINFO, "chestid");
			QN_MELVIZO_CHESTINFO_UNLOCK_GEMS = new QName (true, NS_MELVIZO_CHESTINFO, "unlock_gems");
			QN_MELVIZO_CHESTINFO_CARDCOUNT = new QName (true, NS_MELVIZO_CHESTINFO, "cardscount");
			QN_MELVIZO_CHESTINFO_GOLD = new QName (true, NS_MELVIZO_CHESTINFO, "money");
			QN_MELVIZO_CHESTINFO_ARENA = new QName (true, NS_MELVIZO_CHESTINFO, "arena");
			QN_MELVIZO_CHESTINFO_UNLOCK_DURATION = new QName (true, NS_MELVIZO_CHESTINFO, "duration");
			QN_MELVIZO_CHESTINFO_TIME_REMAINING_SLOT = new QName (true, NS_MELVIZO_CHESTINFO, "time_remaining");
			QN_MELVIZO_CHESTINFO_LOCK_STATE = new QName (true, NS_MELVIZO_CHESTINFO, "lock_state");

			QN_MELVIZO_CHESTINFO_ERROR = new QName (true, NS_MELVIZO_CHESTINFO, "error");

			next_id = 0;
			next_id = 0;
		}
		/// <summary>
		/// Set by GetChestInfo; HandleStanza accepts only a response carrying this id.
		/// </summary>
		private string id_;
		/// <summary>
		/// Built by GetChestInfo and sent unchanged by ProcessStart, so GetChestInfo has to run
		/// before the task starts.
		/// </summary>
		private XmlElement stanza_;
		public GetChestInfoTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// After 30 seconds without completion, OnTimeout reports an error to listeners.
			set_timeout_seconds(30);
		}
		public event System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<ChestInfoTaskData>> OnChestInfoSuccess;
		public event System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>> OnChestInfoError;

		public override void Destructor()
		{
			// Both events are cleared after base cleanup, so the task stops holding references to
			// its subscribers.
			base.Destructor();
			OnChestInfoSuccess=null;
			OnChestInfoError=null;
		}

		/// <summary>
		/// Only prepares the request and sends nothing. Outside STATE_INIT it returns
		/// XMPP_RETURN_BADSTATE and leaves id_ and stanza_ untouched.
		/// </summary>
		public XmppReturnStatus GetChestInfo(Jid server)
		{
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			id_ = NextId();
			XmlElement stanza = MakeIq(XmppConstants.STR_GET, server, id_);
			XmlElement query = new XmlElement(QN_MELVIZO_CHESTINFO_QUERY,true);
			
			stanza.AddElement (query);

			this.stanza_ = stanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// With the counter at 0 this returns "GetChestInfoTask0" and leaves the counter at 1.
		/// </summary>
		protected string NextId()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("GetChestInfoTask");
			sb.Append((next_id++));
			return sb.ToString();
		}
		protected override TaskState OnTimeout()
		{
			// Listeners get a fixed timeout message before the base class handles the timeout.
			SignalGetChestInfoError ("Task timeout, try after some time.");
			return base.OnTimeout();
		}


		protected override TaskState ProcessStart()
		{
			// A failed send ends the task in STATE_ERROR without raising OnChestInfoError.
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Parsing already happened in HandleStanza; this stays blocked until that method has
		/// queued the reply, then finishes the task.
		/// </summary>
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			// An empty expected Jid lets the reply come from any sender as long as its id matches
			// id_.
			Jid expected = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary(stanza,expected,id_))
			{
				return false;
			}

			// Queued before parsing so ProcessResponse can complete; the events fire here, while
			// the stanza is being handled.
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		public void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid (stanza.Attr (XmppConstants.QN_FROM));

			// Any type other than "result" is an error: the text comes from the error child, or a
			// generic message when that child is missing.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string strError;
				XmlElement p = stanza.FirstNamed (QN_MELVIZO_CHESTINFO_ERROR);
				if (p != null) 
				{
					strError = p.BodyText();
				}
				else
				{
					strError = "Error occured  ";
				}

				SignalGetChestInfoError(strError);
			}
			else 
			{
				ChestInfoTaskData chestData = new ChestInfoTaskData ();

				XmlElement pElement = stanza.FirstNamed (QN_MELVIZO_CHESTINFO_QUERY);

				// Success is signalled only when the reply holds a query element; without one,
				// neither event fires.
				if (pElement != null) 
				{
					
					// The sender's bare JID is stored as tableId.
					chestData.tableId = (from.BareJid);

					XmlElement pmap = pElement.FirstNamed (QN_MELVIZO_CHESTINFO_CHEST_IMAGE_MAP);

					if (pmap != null) {
						XmlElement pImageMap = pmap.FirstNamed (QN_MELVIZO_CHESTINFO_IMAGE_MAPS);
						// Each imgmap sibling is visited through NextNamed until none remain.
						while (pImageMap != null) {
							string chestImageName = string.Empty;
							string chestImageID = string.Empty;

							
							XmlElement pName = pImageMap.FirstNamed (QN_MELVIZO_CHESTINFO_CHEST_IMAGE_NAME);
							if (pName != null) {
								chestImageName = pName.BodyText ();
							}

							XmlElement pId = pImageMap.FirstNamed (QN_MELVIZO_CHESTINFO_CHEST_IMAGE_ID);
							if (pId != null) {
								chestImageID = pId.BodyText ();
							}

							// An entry is kept only when both texts are non-empty and the imgid is
							// new, so the first imgmap wins; two imgmaps with imgid "7" keep only
							// the first name.
							if (!string.IsNullOrEmpty (chestImageName) && !string.IsNullOrEmpty (chestImageID) && (!chestData.chestMapData.ContainsKey (chestImageID))) {
								chestData.chestMapData.Add (chestImageID, chestImageName);
							}
							pImageMap = pImageMap.NextNamed (QN_MELVIZO_CHESTINFO_IMAGE_MAPS);
						}
					}

					XmlElement pFreeChestElement = pElement.FirstNamed (QN_MELVIZO_CHESTINFO_FREE);

					// Children missing from free_chest or crown_chest leave those fields at
					// whatever ChestInfoTaskData gives them.
					if (pFreeChestElement != null) 
					{
						XmlElement p = pFreeChestElement.FirstNamed(QN_MELVIZO_CHESTINFO_SLOT);
						if (p != null) 
						{
							chestData.m_freeChestData.slot=p.BodyText();
						}

						p = pFreeChestElement.FirstNamed(QN_MELVIZO_CHESTINFO_CHEST_ID);
						if (p != null) 
						{
							chestData.m_freeChestData.chestID=p.BodyText();
						}

						p = pFreeChestElement.FirstNamed(QN_MELVIZO_CHESTINFO_TIME_REMAINING);
						if (p != null) 
						{
							chestData.m_freeChestData.timeRemaining=p.BodyText();
						}
					}

					XmlElement pCrownChestElememt = pElement.FirstNamed (QN_MELVIZO_CHESTINFO_CROWN);
					if (pCrownChestElememt != null) 
					{
						XmlElement p = pCrownChestElememt.FirstNamed(QN_MELVIZO_CHESTINFO_SLOT);
						if (p != null) 
						{
							chestData.m_crownChestData.slot=p.BodyText();
						}

						p = pCrownChestElememt.FirstNamed(QN_MELVIZO_CHESTINFO_CHEST_ID);
						if (p != null) 
						{
							chestData.m_crownChestData.chestID=p.BodyText();
						}

						p = pCrownChestElememt.FirstNamed(QN_MELVIZO_CHESTINFO_CURRENT);
						if (p != null) 
						{
							chestData.m_crownChestData.current=p.BodyText();
						}

						p = pCrownChestElememt.FirstNamed(QN_MELVIZO_CHESTINFO_MAX);
						if (p != null) 
						{
							chestData.m_crownChestData.max=p.BodyText();
						}

						p = pCrownChestElememt.FirstNamed(QN_MELVIZO_CHESTINFO_TIME_REMAINING);
						if (p != null) 
						{
							chestData.m_crownChestData.timeRemaining=p.BodyText();
						}

					}


					XmlElement pTable = pElement.FirstNamed (QN_MELVIZO_CHESTINFO_WINNER);

					// Each winner_chest element becomes its own ChestSlot; missing children leave
					// that slot's fields at their defaults.
					while( pTable != null)
					{

						ChestSlot tempChestSlot = new ChestSlot ();

						XmlElement p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_SLOT);
						if (p != null) 
						{
							tempChestSlot.slot=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_CHEST_ID);
						if (p != null) 
						{
							tempChestSlot.chestID=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_UNLOCK_GEMS);
						if (p != null) 
						{
							tempChestSlot.unlock_gems=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_CARDCOUNT);
						if (p != null) 
						{
							tempChestSlot.cardcount=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_GOLD);
						if (p != null) 
						{
							tempChestSlot.money=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_ARENA);
						if (p != null) 
						{
							tempChestSlot.arena=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_UNLOCK_DURATION);
						if (p != null) 
						{
							tempChestSlot.unlockduration=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_TIME_REMAINING_SLOT);
						if (p != null) 
						{
							tempChestSlot.timeRemaining=p.BodyText();
						}

						p = pTable.FirstNamed(QN_MELVIZO_CHESTINFO_LOCK_STATE);
						if (p != null) 
						{
							tempChestSlot.lockstate=p.BodyText();
						}

						// Keyed by the slot text converted to an integer, so a slot of "2" is
						// stored under key 2.
						chestData.m_gameWinChestData.Add (System.Convert.ToInt32 (tempChestSlot.slot), tempChestSlot);

						pTable=pTable.NextNamed(QN_MELVIZO_CHESTINFO_WINNER);
					}
					// Fires once after every section is read, even when some sections were absent.
					SignalGetChestInfoSuccess(chestData);
				}
			}
		}

		public void SignalGetChestInfoSuccess(ChestInfoTaskData chestInfo)
		{
			if (this.OnChestInfoSuccess != null) 
			{
				this.OnChestInfoSuccess(this, new libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<ChestInfoTaskData>(chestInfo));
			}
		}

		/// <summary>
		/// Shared by ParseResponse, for error replies, and OnTimeout.
		/// </summary>
		public void SignalGetChestInfoError(string error)
		{			
			if (this.OnChestInfoError != null) 
			{
				this.OnChestInfoError(this, new libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>(error));
			}
		}
	}
	
}
