/*
 * Sends one purchase-character request to the server as an XMPP iq set and reports the reply
 * through a success or an error event. sendPruchaseCharacter must be called while the task is
 * still in its initial state. It builds the stanza and keeps it in stanza_, which ProcessStart
 * sends later. HandleStanza picks out the reply by the iq id, queues it and parses it at once, so
 * the events fire from there. ProcessResponse only dequeues the reply and ends the task.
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
	public class PurchaseCharacterNotifierTask : XmppTask
	{
		#region members

		/// <summary>
		/// Namespace for every element this task writes or reads; all the QNames below are built in
		/// it, so elements in another namespace match none of them.
		/// </summary>
		protected static readonly string NS_BUY_CHARACTER;
		protected static readonly QName QN_BUY_CHARACTER_QUERY;
		protected static readonly QName QN_BUY_CHARACTER_ERROR;
		protected static readonly QName QN_BUY_CHARACTER_BUY_GEMS;
		protected static readonly QName QN_BUY_CHARACTER_REFRESH_SHOP;
		protected static readonly QName QN_BUY_CHARACTER_ID;
		protected static readonly QName QN_BUY_CHARACTER_ALL;
		protected static readonly QName QN_CHARACTER_GEMS;
		protected static readonly QName QN_CHARACTER_FINAL_XP;

		/// <summary>
		/// Request id counter shared by all instances of this class; NextId reads and increments
		/// it.
		/// </summary>
		protected static int next_id;
		/// <summary>
		/// Id written into the request by sendPruchaseCharacter; HandleStanza accepts only replies
		/// that carry it.
		/// </summary>
		private	string id_;
		/// <summary>
		/// Request built ahead of time and sent by ProcessStart.
		/// </summary>
		private XmlElement stanza_;
		#endregion

		#region Constructor_Destructor
		static PurchaseCharacterNotifierTask()
		{
			NS_BUY_CHARACTER = "cryl:iq:purchasecharacter";
			QN_BUY_CHARACTER_QUERY = new QName(true, NS_BUY_CHARACTER, "query");
			QN_BUY_CHARACTER_ERROR = new QName(true, NS_BUY_CHARACTER, "error");
			QN_BUY_CHARACTER_BUY_GEMS = new QName(true, NS_BUY_CHARACTER, "buygems");
			QN_BUY_CHARACTER_REFRESH_SHOP = new QName(true, NS_BUY_CHARACTER, "refresh_shop");
			QN_BUY_CHARACTER_ID = new QName(true, NS_BUY_CHARACTER, "id");
			QN_BUY_CHARACTER_ALL = new QName(true, NS_BUY_CHARACTER, "all_char");
			QN_CHARACTER_GEMS = new QName(true, NS_BUY_CHARACTER, "gems");
			QN_CHARACTER_FINAL_XP = new QName(true, NS_BUY_CHARACTER, "xp");
			next_id = 0;
		}
		/// <summary>
		/// Handles a single request, with a 30 second timeout while it waits for the reply.
		/// </summary>
		public PurchaseCharacterNotifierTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}
		#endregion

		#region events

		/// <summary>
		/// Raised for a result reply that contains a query element, carrying the parsed gems, xp,
		/// id and all-cards flag.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> OnPurchaseCharacterSuccess;
		/// <summary>
		/// Raised for any reply whose type is not result, carrying the message and the buy-gems and
		/// refresh-shop flags.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> OnPurchaseCharacterError;
		#endregion
		#region Public_Methods

		public XmppReturnStatus sendPruchaseCharacter(Jid server, ConsumeCharacterProductStruct info_)
		{
			try
			{
				// A task that has already started, or a null request, gets BADSTATE and nothing is
				// built.
				if (GetState() != TaskState.STATE_INIT 
					|| info_ == null
					)
				{
					return XmppReturnStatus.XMPP_RETURN_BADSTATE;
				}
				// Each request takes a fresh id so its reply can be told apart from other traffic.
				id_ = NextId ();
				XmlElement iqStanza = MakeIq (XmppConstants.STR_SET, server, id_);
				XmlElement query = new XmlElement (QN_BUY_CHARACTER_QUERY, true);
				XmlElement characterId = new XmlElement (QN_BUY_CHARACTER_ID);
				characterId.SetBodyText (info_.id_);
				// The all_char element has no body; only its presence marks the all-cards case,
				// and ParseResponse reads the reply back the same way.
				if (info_.isAllCards)
				{
					XmlElement allcard = new XmlElement (QN_BUY_CHARACTER_ALL);
					query.AddElement (allcard);
				}
				query.AddElement (characterId);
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
		/// Clears both events after the base cleanup, so no subscriber is called or held once the
		/// task is torn down.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor ();
			OnPurchaseCharacterSuccess = null;
			OnPurchaseCharacterError = null;
		}
		#endregion

		#region Protected_Methods

		protected override TaskState OnTimeout ()
		{
			return base.OnTimeout ();
		}
		/// <summary>
		/// Builds ids from the class name and the counter; for example, the first call gives
		/// PurchaseCharacterNotifierTask0 and the next gives PurchaseCharacterNotifierTask1.
		/// </summary>
		protected string NextId()
		{
			StringBuilder sb = new StringBuilder("PurchaseCharacterNotifierTask");
			sb.Append (next_id++);
			return sb.ToString();
		}
		protected override TaskState ProcessStart ()
		{
			// If the send fails, the task goes to STATE_ERROR and no event fires; otherwise it
			// waits for the reply.
			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse ()
		{
			// HandleStanza queues the reply; the task blocks until it arrives and is done once it
			// is taken.
			XmlElement stanza = NextStanza ();
			if (stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// The reply is matched on id_ with an empty jid rather than a fixed sender jid.
			Jid robotJid = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary (stanza, robotJid, id_))
			{
				return false;
			}
			// Queuing lets ProcessResponse finish the task, and parsing here fires the events
			// within this same call.
			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// check for errors	
			Jid robotJid = new Jid (stanza.Attr (XmppConstants.QN_FROM));
			string robotBareJid = robotJid.BareJid.Str();

			// Any type other than result takes the error branch.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT))
			{
				string errorString;

				bool isBuyGems = false;
				bool isRefreshShop_ = false;

                // The server's error text is used when present; otherwise a fixed fallback message
                // is used.
                XmlElement error = stanza.FirstNamed(QN_BUY_CHARACTER_ERROR);
                if (error != null)
                {
                    errorString = error.BodyText();

                } else {
                    errorString =  "Error occured while purchasing player";
                }
				XmlElement query = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
				// Both flags come only from child elements of the query, so a reply without a
				// query reports both as false.
				if (query != null) {
					XmlElement buygems = query.FirstNamed(QN_BUY_CHARACTER_BUY_GEMS);
					if (buygems != null) {
						isBuyGems = true;
					}
					XmlElement refreshShop_ = query.FirstNamed(QN_BUY_CHARACTER_REFRESH_SHOP);
					if (refreshShop_ != null) {
						isRefreshShop_ = true;
					}
				}
				FirePlayerSpawnError (errorString, isBuyGems, isRefreshShop_);
			}
			else
			{
				UpgradeCardInfoStruct card_ = new UpgradeCardInfoStruct ();
				XmlElement query = stanza.FirstNamed(QN_BUY_CHARACTER_QUERY);
				// A result reply without a query element fires no event.
				if (query != null) {
					ConsumeCharacterProductStruct postpurchase_ = new ConsumeCharacterProductStruct ();

					// getValueFromPacket returns an empty string for a missing tag.
					string gemsLong = getValueFromPacket (QN_CHARACTER_GEMS, query);
					string finalXP = getValueFromPacket (QN_CHARACTER_FINAL_XP, query);

					postpurchase_.id_ = getValueFromPacket (QN_BUY_CHARACTER_ID, query);
					XmlElement allcard_ = query.FirstNamed (QN_BUY_CHARACTER_ALL);
					if (allcard_ != null) {
						postpurchase_.isAllCards = true;
					}

					// TryParse leaves zero on empty or non-numeric text, so a reply without a gems
					// tag reports 0 gems and one without xp reports 0 xp.
					Int64.TryParse (gemsLong, out postpurchase_.gemsLong);
					int.TryParse (finalXP, out postpurchase_.current_Xp);
					FirePurchaesCharacterSuccess (postpurchase_);
				}
			}
		}
		/// <summary>
		/// Returns the body text of the first child with the given name, or an empty string when
		/// there is none.
		/// </summary>
		private string getValueFromPacket(QName tagName, XmlElement parent)
		{
			XmlElement node = parent.FirstNamed (tagName);
			if (node != null) {
				return node.BodyText ();
			}
			return string.Empty;
		}

		#endregion
		#region Event_Firing_Methods

		protected virtual void FirePurchaesCharacterSuccess (ConsumeCharacterProductStruct info_)
		{
			// Copying the handler first means a subscriber removed between the null check and the
			// call cannot cause a null reference.
			var eh = OnPurchaseCharacterSuccess;
			if (eh != null)
			{
				eh (this,new GenericEventArgs1<ConsumeCharacterProductStruct >(info_));
			}
		}
		protected virtual void FirePlayerSpawnError(string error_, bool buygems,bool refreshShop_)
		{
			// Packs the message and both flags into one struct for the single error event.
			PurchaseCharacterErrorStruct obj = new PurchaseCharacterErrorStruct ();
			obj.errorMsg = error_;
			obj.isBuyGems = buygems;
			obj.isRefereshShop = refreshShop_;
			Debug.LogError ("FirePlayerSpawnError " + refreshShop_);
			var eh = OnPurchaseCharacterError;
			if (eh != null)
			{
				eh (this,new GenericEventArgs1<PurchaseCharacterErrorStruct>(obj));
			}
		}
		#endregion

	}
}
