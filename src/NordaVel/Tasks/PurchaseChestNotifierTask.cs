/*
 * Sends one purchase-chest request as an XMPP iq set and turns the reply into events. A failed
 * reply raises an error event; a successful one raises a purchase event followed by an open-chest
 * event built from the same reply. sendPruchaseChest must run while the task is in its initial
 * state, and it stores the built stanza for ProcessStart to send. HandleStanza accepts only the
 * reply with the stored id, queues it so ProcessResponse can end the task, and parses it right
 * away, so all events fire from HandleStanza. The open-chest data holds the sender's bare jid, gem
 * and duration values, gained amounts and one entry per character element.
 */
using System;
using System.Text;
using UnityEngine;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class PurchaseChestNotifierTask : XmppTask
	{
		#region members

		/// <summary>
		/// Namespace for every element this task writes and reads.
		/// </summary>
		protected static readonly string NS_BUY_CHARACTER;
		protected static readonly QName QN_BUY_CHARACTER_QUERY;
		protected static readonly QName QN_BUY_CHARACTER_ERROR;
		protected static readonly QName QN_BUY_CHARACTER_BUY_GEMS;
		protected static readonly QName QN_BUY_CHARACTER_ID;
		protected static readonly QName QN_BUY_SLOT_ID;
		protected static readonly QName QN_BUY_GEMS;
		/// <summary>
		/// Open-chest field names read by parseOpenChestData; card id, count and the new-character
		/// marker are looked up inside each character element, not in the query.
		/// </summary>
		protected static readonly QName QN_MELVIZO_OPENCHEST_USER_DURATION;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CHEST_ID;
		protected static readonly QName QN_MELVIZO_OPENCHEST_COINGAINED;
		protected static readonly QName QN_MELVIZO_CHESTINFO_GEMSGAINED;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CHARACTOR;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CARD_ID;
		protected static readonly QName QN_MELVIZO_OPENCHEST_CARD_COUNT;
        /// <summary>
        /// Marker inside a character entry; its presence makes that entry's card id the new
        /// character id.
        /// </summary>
        protected static readonly QName QN_NEW_CHARACTER;

		/// <summary>
		/// Request id counter shared by all instances of this class, separate from the counter in
		/// the character task.
		/// </summary>
		protected static int next_id;
		/// <summary>
		/// Id written into the request; HandleStanza ignores replies with any other id.
		/// </summary>
		private	string id_;
		private XmlElement stanza_;
		#endregion

		#region Constructor_Destructor
		static PurchaseChestNotifierTask()
		{
			NS_BUY_CHARACTER = "cryl:iq:purchasechest";
			QN_BUY_CHARACTER_QUERY = new QName(true, NS_BUY_CHARACTER, "query");
			QN_BUY_CHARACTER_ERROR = new QName(true, NS_BUY_CHARACTER, "error");
			QN_BUY_CHARACTER_BUY_GEMS = new QName(true, NS_BUY_CHARACTER, "buygems");
			QN_BUY_CHARACTER_ID = new QName(true, NS_BUY_CHARACTER, "id");
			QN_BUY_SLOT_ID = new QName(true, NS_BUY_CHARACTER, "slot");
			QN_BUY_GEMS = new QName(true, NS_BUY_CHARACTER, "gems");
			QN_MELVIZO_OPENCHEST_USER_DURATION = new QName(true, NS_BUY_CHARACTER, "duration");
			QN_MELVIZO_OPENCHEST_CHEST_ID = new QName(true, NS_BUY_CHARACTER, "chestid");
			QN_MELVIZO_OPENCHEST_COINGAINED = new QName(true, NS_BUY_CHARACTER, "money");
			QN_MELVIZO_CHESTINFO_GEMSGAINED = new QName(true, NS_BUY_CHARACTER, "gemsgained");
			QN_MELVIZO_OPENCHEST_CHARACTOR = new QName(true, NS_BUY_CHARACTER, "character");
			QN_MELVIZO_OPENCHEST_CARD_ID = new QName(true, NS_BUY_CHARACTER, "cardid");
			QN_MELVIZO_OPENCHEST_CARD_COUNT = new QName(true, NS_BUY_CHARACTER, "count");
			QN_NEW_CHARACTER = new QName(true, NS_BUY_CHARACTER, "new_char");
			next_id = 0;
		}
		/// <summary>
		/// Handles one request, with a 30 second timeout while it waits for the reply.
		/// </summary>
		public PurchaseChestNotifierTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}
		#endregion

		#region events

		/// <summary>
		/// Raised first on a result reply that has a query, carrying the chest id, slot id and
		/// gems.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> OnPurchaseChestSuccess;
        /// <summary>
        /// Carries the error message and whether the buygems element was present.
        /// </summary>
        public event EventHandler<GenericEventArgs2<string, bool>> OnPurchaseChestError;
        /// <summary>
        /// Raised right after the purchase success event, built from the same query.
        /// </summary>
        public event EventHandler<GenericEventArgs1<OpenChestTaskData>> OnOpenChestSuccess;
		#endregion
		#region Public_Methods

		public XmppReturnStatus sendPruchaseChest(Jid server, ConsumeChestProductStruct info_)
		{
			try
			{
				// A started task or a null request is refused with BADSTATE, and no stanza is
				// stored.
				if (GetState() != TaskState.STATE_INIT 
					|| info_ == null
					)
				{
					return XmppReturnStatus.XMPP_RETURN_BADSTATE;
				}
				id_ = NextId ();
				XmlElement iqStanza = MakeIq (XmppConstants.STR_SET, server, id_);
				XmlElement query = new XmlElement (QN_BUY_CHARACTER_QUERY, true);
				// Only the chest id is sent; the slot and gems fields appear only in the reply.
				XmlElement chestId = new XmlElement (QN_BUY_CHARACTER_ID);
				chestId.SetBodyText (info_.chestId);
				query.AddElement (chestId);
				iqStanza.AddElement (query);
				stanza_ = iqStanza;
			}
			catch (Exception ex)
			{
				Debug.LogError (" exception caught in player spawn task sendPlayerSpawn " + ex);
			}
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		#endregion
		#region Override_Methods

		/// <summary>
		/// Drops all three event subscriptions after the base cleanup.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor ();
			OnPurchaseChestSuccess = null;
			OnPurchaseChestError = null;
			OnOpenChestSuccess = null;
		}
		#endregion

		#region Protected_Methods

		protected override TaskState OnTimeout ()
		{
			return base.OnTimeout ();
		}
		/// <summary>
		/// Gives ids such as PurchaseChestNotifierTask0 and then PurchaseChestNotifierTask1, from
		/// the class-wide counter.
		/// </summary>
		protected string NextId()
		{
			StringBuilder sb = new StringBuilder("PurchaseChestNotifierTask");
			sb.Append (next_id++);
			return sb.ToString();
		}
		protected override TaskState ProcessStart ()
		{
			// A failed send ends the task in STATE_ERROR before any reply can be matched.
			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse ()
		{
			// Blocks until HandleStanza has queued the reply, then finishes; parsing has already
			// happened there.
			XmlElement stanza = NextStanza ();
			if (stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			Jid robotJid = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary (stanza, robotJid, id_))
			{
				return false;
			}
			// Queues first so the task can complete, then parses, which raises the events within
			// this call.
			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// check for errors	
			Jid robotJid = new Jid (stanza.Attr (XmppConstants.QN_FROM));
			string robotBareJid = robotJid.BareJid.Str();

			// Any reply other than a result goes to the error event.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT))
			{
				string errorString;

				bool isBuyGems = false;

                // Uses the error element's text when the reply has one, and a fixed chest message
                // otherwise.
                XmlElement error = stanza.FirstNamed(QN_BUY_CHARACTER_ERROR);
                if (error != null)
                {
                    errorString = error.BodyText();

                } else {
                    errorString =  "Error occured while purchasing chest";
                }
				XmlElement query = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
				// The buygems flag is read from inside the query; without a query it stays false.
				if (query != null) {
					XmlElement buygems = query.FirstNamed(QN_BUY_CHARACTER_BUY_GEMS);
					if (buygems != null) {
						isBuyGems = true;
					}
				}
				FirePlayerSpawnError (errorString, isBuyGems);
			}
			else
			{
				XmlElement query = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
				// A result reply without a query raises neither success event.
				if (query != null) {
					ConsumeChestProductStruct postpurchase_ = new ConsumeChestProductStruct ();

					postpurchase_.chestId = getValueFromPacket (QN_BUY_CHARACTER_ID, query);
					postpurchase_.slotId = getValueFromPacket(QN_BUY_SLOT_ID,query);
					string usergems  = getValueFromPacket (QN_BUY_GEMS, query);

					// TryParse leaves 0 when the gems tag is missing or not a number; for example,
					// an empty gems body reports 0 gems.
					Int64.TryParse (usergems, out postpurchase_.gemsLong);
					FirePurchaesCharacterSuccess (postpurchase_);

                    // Runs after the purchase event, so subscribers to both see the purchase
                    // first; the sender jid supplies the table id.
                    parseOpenChestData(query,robotJid);
				}
			}
		}
        /// <summary>
        /// Fills an OpenChestTaskData from the reply query and raises OnOpenChestSuccess; any field
        /// whose element is absent keeps its default value.
        /// </summary>
        private void parseOpenChestData(XmlElement query,Jid jid)
        {
            OpenChestTaskData openChestData = new OpenChestTaskData();
            openChestData.tableId = jid.BareJid;

            // The gems value is read again here, this time with Int64.Parse, and only when the
            // body is non-empty.
            XmlElement ucoins = query.FirstNamed(QN_BUY_GEMS);
            if (ucoins != null)
            {
                var usergems = ucoins.BodyText();
                if (!string.IsNullOrEmpty(usergems))
                {
                    openChestData.usergems = Int64.Parse(usergems);
                }
            }

            XmlElement duration = query.FirstNamed(QN_MELVIZO_OPENCHEST_USER_DURATION);
            if (duration != null)
            {
                var userduration = duration.BodyText();
                if (!string.IsNullOrEmpty(userduration))
                {
                    openChestData.newDurationTime = Int64.Parse(userduration);

                }
            }

            // The money and gems-gained values are passed on as raw text, not parsed.
            XmlElement coingained = query.FirstNamed(QN_MELVIZO_OPENCHEST_COINGAINED);
            if (coingained != null)
            {
                openChestData.coingained = coingained.BodyText();
            }
            XmlElement gemsGained = query.FirstNamed(QN_MELVIZO_CHESTINFO_GEMSGAINED);
            if (gemsGained != null)
            {
                openChestData.gemsGained = gemsGained.BodyText();
            }
            // Walks every character sibling in document order; for example, three character
            // elements add three card entries in that order.
            XmlElement character = query.FirstNamed(QN_MELVIZO_OPENCHEST_CHARACTOR);
            while (character != null)
            {
                CardCharacter cardCharactor = new CardCharacter();

                XmlElement cardId = character.FirstNamed(QN_MELVIZO_OPENCHEST_CARD_ID);
                if (cardId != null)
                {
                    cardCharactor.cardId = cardId.BodyText();
                }
                XmlElement cardCount = character.FirstNamed(QN_MELVIZO_OPENCHEST_CARD_COUNT);
                if (cardCount != null)
                {
                    cardCharactor.cardCount = cardCount.BodyText();
                }
                // When a character carries new_char, its card id is converted to an int and stored
                // as newCharId; if several carry it, the last one wins.
                XmlElement chest = character.FirstNamed(QN_NEW_CHARACTER);
                if (chest != null)
                {
                    openChestData.newCharId = Convert.ToInt32(cardCharactor.cardId);
                }

                openChestData.charactor.Add(cardCharactor);
                character = character.NextNamed(QN_MELVIZO_OPENCHEST_CHARACTOR);
            }
            // Every open chest produced by this task is marked with the in-app slot type.
            openChestData.slotType = ESlotType.eSlotTypeInapp;
            SignalGetPlayerInfoSuccess(openChestData);
        }
		/// <summary>
		/// Returns the body text of the first child with the given name, or an empty string when
		/// there is none.
		/// </summary>
		private string getValueFromPacket(QName tagName, XmlElement parent)
		{
			XmlElement node = parent.FirstNamed (tagName);
			if (node != null) 
			{
				return node.BodyText ();
			}
			return string.Empty;
		}

		#endregion
		#region Event_Firing_Methods

		protected virtual void FirePurchaesCharacterSuccess (ConsumeChestProductStruct info_)
		{
			// The local copy keeps the handler from changing between the null check and the call.
			var eh = OnPurchaseChestSuccess;
			if (eh != null)
			{
				eh (this,new GenericEventArgs1<ConsumeChestProductStruct>(info_));
			}
		}
        protected virtual void FirePlayerSpawnError(string error_, bool buygems)
        {
            var eh = OnPurchaseChestError;
            if (eh != null)
            {
                eh(this, new GenericEventArgs2<string, bool>(error_, buygems));
            }
        }
        /// <summary>
        /// Public, so other code can raise the open-chest event with its own data.
        /// </summary>
        public void SignalGetPlayerInfoSuccess(OpenChestTaskData openchest)
        {
            var eh = OnOpenChestSuccess;
            if (eh != null)
            {
                eh(this, new GenericEventArgs1<OpenChestTaskData>(openchest));
            }
        }
		#endregion

	}
}
