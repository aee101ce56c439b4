/*
 * Asks the server to open one chest over XMPP and turns the reply into either an OpenChestTaskData
 * or an error. A caller first calls GetOpenChest while the task is still in its initial state.
 * That call builds a get IQ holding the chest id and keeps the slot id and identifier for later.
 * When the task runs, ProcessStart sends that stored IQ and ProcessResponse waits for the reply.
 * HandleStanza matches the reply by id, queues it and parses it at once, so the success or error
 * event fires from HandleStanza rather than from the state machine. A timeout also raises the
 * error event.
 */
namespace NordaVel.Tasks {
	using UnityEngine;
	using System;
	using System.Text;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMLLite;
	using libjingleCSharp.Interfaces.XMLLite;
	using libjingleCSharp.Source.talk_base.TalkEventArgs;
	using NordaVel.Structs;

	/// <summary>
	/// Each instance handles one reply and is built with a 30-second timeout, after which OnTimeout
	/// reports an error.
	/// </summary>
	public class OpenChestTask : XmppTask
	{
		// ------------------------------------------------- EVENTS -------------------------------------------------
		public event EventHandler<GenericEventArgs1<OpenChestTaskData>> OnOpenChestSuccess;
		/// <summary>
		/// Carries the error text and a flag that is true only when the failed reply's query holds
		/// a buygems element; the timeout path always passes false.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string,bool>> OnOpenChestError;
		/// <summary>
		/// All names below share this one namespace, set in the static constructor. ParseResponse
		/// looks most of them up under the reply's query, cardid, count and new_char under each
		/// character element, and error directly under the IQ.
		/// </summary>
		protected static readonly string NS_MELVIZO_OPENCHEST;
		protected static readonly QName QN_MELVIZO_OPENCHEST_QUERY; 
		protected static readonly QName QN_MELVIZO_OPENCHEST_USER_GEMS; 
		protected static readonly QName QN_MELVIZO_OPENCHEST_USER_DURATION;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CHEST_ID;
		protected static readonly QName QN_MELVIZO_OPENCHEST_COINGAINED;
		protected static readonly QName QN_MELVIZO_CHESTINFO_GEMSGAINED;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CHARACTOR;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CARD_ID;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CARD_COUNT;
		protected static readonly QName QN_MELVIZO_OPENCHEST_XPCOUNT;
		protected static readonly QName QN_BUY_CHARACTER_BUY_GEMS;
		protected static readonly QName QN_NEW_CHARACTER;
		protected static readonly QName QN_MELVIZO_OPENCHEST_ERROR;
		// ---------------------------------- FIELDS --------------------------------
		protected static int next_id;
		private string id_;
		/// <summary>
		/// Kept from GetOpenChest so that ParseResponse can fill slotType and slotId, which the
		/// reply itself does not carry.
		/// </summary>
		private string chestIdentifire;
		/// <summary>
		/// The chest id as sent; ParseResponse turns it back into an int with int.Parse, so it must
		/// be numeric text for a success to be reported.
		/// </summary>
		private String m_slotID;
		/// <summary>
		/// The request built by GetOpenChest and sent by ProcessStart; it is null until
		/// GetOpenChest succeeds.
		/// </summary>
		private XmlElement stanza_;

		// -------------------------------- CONSTRUCTORS -----------------------------------
		static OpenChestTask()
		{
			NS_MELVIZO_OPENCHEST = "cryl:iq:openchest";
			QN_MELVIZO_OPENCHEST_QUERY = new QName(true, NS_MELVIZO_OPENCHEST, "query");
			QN_MELVIZO_OPENCHEST_USER_GEMS = new QName(true, NS_MELVIZO_OPENCHEST, "gems");
			QN_MELVIZO_OPENCHEST_USER_DURATION = new QName(true, NS_MELVIZO_OPENCHEST, "duration");
			QN_MELVIZO_OPENCHEST_CHEST_ID = new QName(true, NS_MELVIZO_OPENCHEST, "chestid");
			QN_MELVIZO_OPENCHEST_COINGAINED = new QName(true, NS_MELVIZO_OPENCHEST, "money");
			QN_MELVIZO_CHESTINFO_GEMSGAINED = new QName(true, NS_MELVIZO_OPENCHEST, "gemsgained");
			QN_MELVIZO_OPENCHEST_CHARACTOR = new QName(true, NS_MELVIZO_OPENCHEST, "character");
			QN_MELVIZO_OPENCHEST_CARD_ID = new QName(true, NS_MELVIZO_OPENCHEST, "cardid");
			QN_MELVIZO_OPENCHEST_CARD_COUNT = new QName(true, NS_MELVIZO_OPENCHEST, "count");
			QN_MELVIZO_OPENCHEST_XPCOUNT = new QName(true, NS_MELVIZO_OPENCHEST, "xpcount");
			QN_BUY_CHARACTER_BUY_GEMS = new QName(true, NS_MELVIZO_OPENCHEST, "buygems");
			QN_NEW_CHARACTER = new QName(true, NS_MELVIZO_OPENCHEST, "new_char");
			QN_MELVIZO_OPENCHEST_ERROR = new QName(true, NS_MELVIZO_OPENCHEST, "error");
			next_id = 0;
		}

		public OpenChestTask(Task parent) : base(parent,HandlerLevel.HL_SINGLE) { set_timeout_seconds(30); }

		// --------------------------------- EXTERNAL FUNCTIONS -----------------------------------
		public override void Destructor()
		{
			base.Destructor();
			OnOpenChestSuccess = null;
			OnOpenChestError = null;
		}

		// ------------------------------------ METHODS ---------------------------------
		public XmppReturnStatus GetOpenChest(Jid server,string chestId_,string identifire)
		{
			chestIdentifire = identifire;
			Debug.Log("<color=green>  Task : GetOpenChest </color>"+ chestId_+ " identifire "+identifire);
			// Once the task has left its initial state, the request is not rebuilt, id_ and
			// stanza_ keep their values, and XMPP_RETURN_BADSTATE is returned.
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			// Stored because HandleStanza accepts only a reply that carries this same id.
			id_ = NextId();
			XmlElement iq = MakeIq("get", server, id_);

			XmlElement query = new XmlElement(QN_MELVIZO_OPENCHEST_QUERY, true);
				XmlElement user = null;
				user = new XmlElement(QN_MELVIZO_OPENCHEST_CHEST_ID);
				m_slotID = chestId_;
				user.AddText(chestId_);
				query.AddElement(user);

			iq.AddElement(query);
			// Stored rather than sent: ProcessStart sends it when the task runs.
			stanza_ = iq;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected string NextId()
		{
			StringBuilder str = new StringBuilder("OpenChestTask");
			str.Append(next_id++);
			return str.ToString();
		}

		//!< Task timeout.
		protected override TaskState OnTimeout()
		{
			// Reports the timeout through the error event, with buyGems false, before the base
			// class handles the timeout state.
			SignalGetPlayerInfoError("Task timeout, try after some time.",false);
			return base.OnTimeout();
		}

		protected override TaskState ProcessStart()
		{
			XmppReturnStatus status = SendStanza(stanza_);
			// A failed send ends the task in the error state without raising OnOpenChestError.
			if (status != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse()
		{
			// The reply has already been parsed in HandleStanza; this step only takes the queued
			// copy and finishes, blocking until one arrives.
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override Boolean HandleStanza(XmlElement stanza)
		{
			Debug.Log ("<color=green>  Task : HandleStanza </color>");
			Jid jid = XmppConstants.JID_EMPTY;

			// Stanzas whose id does not match this request are refused, which leaves them for
			// other handlers; JID_EMPTY is passed as the expected sender.
			if (!(MatchResponseIqFromArbitrary(stanza,jid,id_)))
				{
					return false;
				}
			QueueStanza(stanza);

			ParseResponse(stanza);

			return true;
		}

		public void ParseResponse(XmlElement stanza)
			{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));

			// Any type other than result, such as error, takes the error path.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				Debug.LogError (" Task : FreeChest  error " );
				String errorMessage;
				bool buyGems=false;

				// The error text comes from an error element directly under the IQ, with a fixed
				// fallback message when there is none.
				XmlElement error =  stanza.FirstNamed(QN_MELVIZO_OPENCHEST_ERROR);
				if(error!=null){
					errorMessage=error.BodyText();
				}
				else{
					errorMessage="Error occured  ";
				}

				XmlElement query =  stanza.FirstNamed(QN_MELVIZO_OPENCHEST_QUERY);
				if(query!=null){
					XmlElement buyData=query.FirstNamed(QN_BUY_CHARACTER_BUY_GEMS);
					if(buyData!=null){
						buyGems=true;
					}
				}

				SignalGetPlayerInfoError(errorMessage,buyGems);
			} else {
				OpenChestTaskData openchest = new OpenChestTaskData ();

				XmlElement query = stanza.FirstNamed(QN_MELVIZO_OPENCHEST_QUERY);
				// If a result carries no query element, neither event fires.
				if(query!=null) {
					openchest.tableId = from.BareJid;

					XmlElement userGems = query.FirstNamed(QN_MELVIZO_OPENCHEST_USER_GEMS);
					if(userGems!=null){
						String strg = userGems.BodyText();
						if(!string.IsNullOrEmpty(strg)){
							// long.Parse throws on non-numeric text, so such a value stops parsing
							// before the success event fires; empty or missing text leaves the
							// field at its default.
							openchest.usergems = long.Parse(strg);
						}
					}

					XmlElement duration = query.FirstNamed(QN_MELVIZO_OPENCHEST_USER_DURATION);
					if(duration!=null){
						String strg = duration.BodyText();
						if(!string.IsNullOrEmpty(strg)){
							openchest.newDurationTime = long.Parse(strg);
						}
					}

					XmlElement coinGain = query.FirstNamed(QN_MELVIZO_OPENCHEST_COINGAINED);
					if (coinGain!=null)
					{
							// Coins and gems gained are kept as raw text and are not parsed.
							openchest.coingained = coinGain.BodyText();
					}
						
					XmlElement gemsGain = query.FirstNamed(QN_MELVIZO_CHESTINFO_GEMSGAINED);

					if (gemsGain!=null)
					{
						openchest.gemsGained = gemsGain.BodyText ();
					}

					XmlElement character = query.FirstNamed(QN_MELVIZO_OPENCHEST_CHARACTOR);
					// Walks every sibling character element in order and adds one CardCharacter
					// for each; for example, two character elements give two entries in charactor.
					while (character!=null)
					{
						CardCharacter characterObj=new CardCharacter();
						XmlElement characterId = character.FirstNamed(QN_MELVIZO_OPENCHEST_CARD_ID);
						if(characterId!=null)
						{
							characterObj.cardId=characterId.BodyText();
						}
						XmlElement newChar = character.FirstNamed(QN_NEW_CHARACTER);
						if(newChar!=null)
						{
							// Marks this card as the new character. If several cards carry
							// new_char, the last one wins, and a missing cardid gives 0 through
							// Convert.ToInt32 of null.
							openchest.newCharId=Convert.ToInt32(characterObj.cardId);
						}
						XmlElement characterCount = character.FirstNamed(QN_MELVIZO_OPENCHEST_CARD_COUNT);
						if(characterCount!=null)
						{
							characterObj.cardCount=characterCount.BodyText();
						}
						openchest.charactor.Add(characterObj);
						character=character.NextNamed(QN_MELVIZO_OPENCHEST_CHARACTOR);
					}
					// The identifier from GetOpenChest must name an ESlotType member or its
					// number; otherwise Enum.Parse throws and no success event fires.
					openchest.slotType=(ESlotType)Enum.Parse(typeof(ESlotType),chestIdentifire);
					openchest.slotId=int.Parse(m_slotID);
					SignalGetPlayerInfoSuccess (openchest);
				}
			}
		}

		/// <summary>
		/// Raised only for a result reply that has a query; the args carry the filled data.
		/// </summary>
		public void SignalGetPlayerInfoSuccess(OpenChestTaskData openchest)
		{		
			if (OnOpenChestSuccess != null)
				OnOpenChestSuccess(this, new GenericEventArgs1<OpenChestTaskData>(openchest));
		}

		public void SignalGetPlayerInfoError(String error,bool buygems)
		{
			if (OnOpenChestError != null)
				OnOpenChestError(this, new GenericEventArgs2<String,bool>(error,buygems));

		}
	}
}
