/*
 * Fetches the virtual gift store catalogue over XMPP and delivers it as a VirtualGiftsStore,
 * together with the hash the caller passed in. getGiftsStoreItems must be called while the task is
 * in STATE_INIT; it stores the hash and builds an iq "get" with an empty query. ProcessStart sends
 * that request. HandleStanza matches the reply by id and parses it right away, which raises the
 * events, while ProcessResponse only consumes the queued reply to finish. Error replies and
 * timeouts raise OnGetGiftsItemsError with no details.
 */
using System;
using System.Text;
using UnityEngine;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class GetGiftStoreItemsTask : XmppTask
	{
		public event EventHandler<GenericEventArgs2<VirtualGiftsStore, string>> OnGetGiftsItemsSuccess;
		public event EventHandler OnGetGiftsItemsError;

		protected static readonly string NS_GIFTS_ITEMS = "game:iq:giftitems";
		protected static readonly QName QN_GIFTS_ITEMS_QUERY = new QName (true, NS_GIFTS_ITEMS, "query");
		protected static readonly QName QN_GIFTS_ITEMS_ITEMSCOUNT = new QName (true, NS_GIFTS_ITEMS, "count");
		protected static readonly QName QN_GIFTS_ITEMS_IMAGEURL = new QName (true, NS_GIFTS_ITEMS, "url");
		protected static readonly QName QN_GIFTS_ITEMS_IMAGE3DURL = new QName (true, NS_GIFTS_ITEMS, "live_url");
		protected static readonly QName QN_GIFTS_ITEMS_CATEGORY = new QName (true, NS_GIFTS_ITEMS, "category");
		protected static readonly QName QN_GIFTS_ITEMS_CATEGORY_TYPE = new QName (true, string.Empty, "ctype");
		protected static readonly QName QN_GIFTS_ITEMS_CATEGORY_ITEM = new QName (true, NS_GIFTS_ITEMS, "giftitem");
		protected static readonly QName QN_GIFTS_ITEMS_ITEM_NAME = new QName (true, NS_GIFTS_ITEMS, "name");
		protected static readonly QName QN_GIFTS_ITEMS_ITEM_COST = new QName (true, NS_GIFTS_ITEMS, "cost");
		protected static readonly QName QN_GIFTS_ITEMS_ITEM_INDEX = new QName (true, NS_GIFTS_ITEMS, "index");

		public GetGiftStoreItemsTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			OnGetGiftsItemsSuccess = null;
			OnGetGiftsItemsError = null;
		}

		/// <summary>
		/// Shared by all instances of this class, so successive tasks get ids such as
		/// "GetGiftStoreItemsTask0", then "GetGiftStoreItemsTask1".
		/// </summary>
		protected static int nextId_ = 0;
		private string id_;
		private XmlElement stanza_;
		/// <summary>
		/// Not sent to the server. It is returned unchanged with the success event so listeners can
		/// tie the parsed store to the hash they asked for.
		/// </summary>
		private string giftsHash_;

		/// <summary>
		/// Returns XMPP_RETURN_BADSTATE without changing anything once the task has started;
		/// otherwise it only prepares the request, and sending happens in ProcessStart.
		/// </summary>
		public XmppReturnStatus getGiftsStoreItems (Jid server, string giftsHash)
		{
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			id_ = NextId ();
			giftsHash_ = giftsHash;
			XmlElement giftsItemsRequestStanza = MakeIq (XmppConstants.STR_GET, server, id_);
			XmlElement queryStanza = new XmlElement (QN_GIFTS_ITEMS_QUERY, true);
			giftsItemsRequestStanza.AddElement (queryStanza);
			stanza_ = giftsItemsRequestStanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			Jid from = XmppConstants.JID_EMPTY;
			// A reply from any sender is accepted if it is an iq response with id_. Parsing
			// happens here, before ProcessResponse dequeues the same stanza.
			if (!MatchResponseIqFromArbitrary (stanza, from, id_))
				return false;

			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected override TaskState OnTimeout ()
		{
			// Timeout raises the same argument-free error event as a failed reply, so listeners
			// cannot tell the two apart.
			fireGetGiftsHashErrorEvent ();
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send ends in STATE_ERROR without raising the error event.
			if (XmppReturnStatus.XMPP_RETURN_OK != SendStanza (stanza_))
				return TaskState.STATE_ERROR;
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();

			if (stanza == null)
				return TaskState.STATE_BLOCKED;

			return TaskState.STATE_DONE;
		}

		protected string NextId ()
		{
			StringBuilder id = new StringBuilder ();
			id.Append ("GetGiftStoreItemsTask");
			id.Append (nextId_++);
			return id.ToString ();
		}

		protected void ParseResponse (XmlElement stanza)
		{
			if (stanza == null)
				return;

			string requestType = stanza.Attr (XmppConstants.QN_TYPE);
			// A missing, empty or non-"result" type raises the error event.
			if (string.IsNullOrEmpty (requestType) || !requestType.Equals (XmppConstants.STR_RESULT)) {
				fireGetGiftsHashErrorEvent ();
				return;
			}

			XmlElement queryElem = stanza.FirstNamed (QN_GIFTS_ITEMS_QUERY);
			// A result with no query element raises no event at all.
			if (queryElem == null)
				return;

			// The store image URL comes from the "live_url" element and stays null when it is
			// absent.
			XmlElement image3DURLElem = queryElem.FirstNamed (QN_GIFTS_ITEMS_IMAGE3DURL);
			string imageURL = null;
			if (image3DURLElem != null) {
				imageURL = image3DURLElem.BodyText ();
			}

			XmlElement itemsCountElem = queryElem.FirstNamed (QN_GIFTS_ITEMS_ITEMSCOUNT);
			int itemsPerRow = 0;
			if (itemsCountElem != null) {
				// The count element becomes the icons per row, or 0 when absent. Convert.ToInt32
				// throws on non-numeric or out-of-range text, and nothing here catches it, so it
				// propagates out of HandleStanza after the stanza has been queued.
				itemsPerRow = Convert.ToInt32 (itemsCountElem.BodyText ());
			}

			XmlElement categoryElem = queryElem.FirstNamed (QN_GIFTS_ITEMS_CATEGORY);
			VirtualGiftsStore itemsStore = new VirtualGiftsStore ();
			// Categories and their items are added in document order. A category without the
			// unqualified "ctype" attribute gets a null type, and one with no giftitem children is
			// still added, empty.
			while (categoryElem != null) {
				string categoryType = null;
				if (categoryElem.HasAttr (QN_GIFTS_ITEMS_CATEGORY_TYPE))
					categoryType = categoryElem.Attr (QN_GIFTS_ITEMS_CATEGORY_TYPE);
				VirtualGiftCategory category = new VirtualGiftCategory (categoryType);
				XmlElement itemElem = categoryElem.FirstNamed (QN_GIFTS_ITEMS_CATEGORY_ITEM);
				while (itemElem != null) {
					XmlElement nameElement = null;
					XmlElement costElement = null;
					XmlElement indexElement = null;
					nameElement = itemElem.FirstNamed (QN_GIFTS_ITEMS_ITEM_NAME);
					costElement = itemElem.FirstNamed (QN_GIFTS_ITEMS_ITEM_COST);
					indexElement = itemElem.FirstNamed (QN_GIFTS_ITEMS_ITEM_INDEX);

					string name = null;
					string cost = null;
					// Missing fields stay defaulted: name and cost null, index -1. For example, an
					// item with name and cost but no index element becomes a VirtualGift with
					// index -1.
					int index = -1;
					if (nameElement != null) {
						name = nameElement.BodyText ();
					}
					if (costElement != null) {
						cost = costElement.BodyText ();
					}
					if (indexElement != null) {
						index = Convert.ToInt32 (indexElement.BodyText ());
					}

					VirtualGift item = new VirtualGift (name, cost, index);
					category.addVirtualItem (item);
					itemElem = itemElem.NextNamed (QN_GIFTS_ITEMS_CATEGORY_ITEM);
				}
				itemsStore.addVirtualItemCategory (category);
				categoryElem = categoryElem.NextNamed (QN_GIFTS_ITEMS_CATEGORY);
			}

			// Success is raised even when no category was found, giving listeners an empty store.
			itemsStore.setIconsPerRow (itemsPerRow);
			itemsStore.setImageUrl (imageURL);
			fireGetGiftsItemsSuccessEvent (itemsStore, giftsHash_);
		}

		protected virtual void fireGetGiftsItemsSuccessEvent (VirtualGiftsStore itemsStore, string giftsHash)
		{
			EventHandler<GenericEventArgs2<VirtualGiftsStore, string>> onGiftsItemsSuccess = OnGetGiftsItemsSuccess;
			if (onGiftsItemsSuccess != null) {
				onGiftsItemsSuccess (this, new GenericEventArgs2<VirtualGiftsStore, string> (itemsStore, giftsHash));
			}
		}

		protected virtual void fireGetGiftsHashErrorEvent ()
		{
			EventHandler onItemsError = OnGetGiftsItemsError;
			if (onItemsError != null) {
				onItemsError (this, EventArgs.Empty);
			}
		}
	}
}
