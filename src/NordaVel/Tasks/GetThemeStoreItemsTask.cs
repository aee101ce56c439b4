/*
 * Fetches the theme store catalog with one XMPP iq "get" and builds a VirtualThemeStore from the
 * reply: a row size, a store image URL, and categories that each hold their themes. The lifecycle
 * matches the other tasks. getThemeStoreItems builds the stanza while the task is in init,
 * ProcessStart sends it, HandleStanza matches the reply by id, then queues and parses it, and
 * ProcessResponse finishes the task. The theme hash the caller passes is not sent to the server;
 * it is kept and handed back with the store in the success event. A timeout fires the error event
 * instead.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	public class GetThemeStoreItemsTask : XmppTask
	{
		// XMPP Namespaces
		protected static readonly string 				NS_THEME_ITEMS						= "game:iq:themeitems";

		protected static readonly QName 				QN_THEME_ITEMS_QUERY				= new QName( true, NS_THEME_ITEMS, "query" );

		/// <summary>
		/// The "count" element's value is stored as the number of images per row.
		/// </summary>
		protected static readonly QName 				QN_THEME_ITEMS_ITEMSCOUNT				= new QName( true, NS_THEME_ITEMS, "count" );
		/// <summary>
		/// The "url" name is used at two levels: directly under the query for the store image, and
		/// inside each themeitem for its thumbnail.
		/// </summary>
		protected static readonly QName 				QN_THEME_ITEMS_IMAGEURL					= new QName( true, NS_THEME_ITEMS, "url" );

		protected static readonly QName 				QN_THEME_ITEMS_CATEGORY				= new QName( true, NS_THEME_ITEMS, "category" );
		/// <summary>
		/// The category type is an attribute of the category element, so it has no namespace.
		/// </summary>
		protected static readonly QName 				QN_THEME_ITEMS_CATEGORY_TYPE		= new QName( true, string.Empty, "ctype" );
		protected static readonly QName 				QN_THEME_ITEMS_CATEGORY_ITEM		= new QName( true, NS_THEME_ITEMS, "themeitem" );

		protected static readonly QName 				QN_THEME_ITEMS_ITEM_HASH		= new QName( true, NS_THEME_ITEMS, "hash" );
		protected static readonly QName 				QN_THEME_ITEMS_ITEM_NAME		= new QName( true, NS_THEME_ITEMS, "name" );
		protected static readonly QName 				QN_THEME_ITEMS_ITEM_COST		= new QName( true, NS_THEME_ITEMS, "cost" );
		protected static readonly QName 				QN_THEME_ITEMS_ITEM_INDEX		= new QName( true, NS_THEME_ITEMS, "index" );

		protected static readonly QName 				QN_THEME_ITEMS_ITEM_DETAILHASH		= new QName( true, NS_THEME_ITEMS, "sshash" );
		protected static readonly QName 				QN_THEME_ITEMS_IMAGEDETAILURL					= new QName( true, NS_THEME_ITEMS, "ssurl" );

		protected static int								next_id										= 0;

		private string										id_;
		private XmlElement 									stanza_;
		/// <summary>
		/// This value is only echoed back in the success event, so a subscriber can pair the
		/// catalog with the hash it asked with.
		/// </summary>
		private string										themeHash_;

		/// <summary>
		/// Event handler for task success/failure notification.
		/// </summary>
		public event EventHandler<GenericEventArgs<string, VirtualThemeStore >>	OnThemeStoreItemsSuccess;
		public event EventHandler<GenericEventArgs<string>>	OnThemeStoreItemsError;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name='parent'>
		/// Parent Task Object.
		/// </param>
		public GetThemeStoreItemsTask( Task parent ) : base(parent, HandlerLevel.HL_SINGLE )
		{
			// When 30 seconds pass without completion, OnTimeout fires the error event.
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		public override void Destructor()
		{
			base.Destructor();

			// The handlers are cleared after base teardown so no late callback reaches a
			// subscriber.
			this.OnThemeStoreItemsSuccess = null;
			this.OnThemeStoreItemsError = null;
		}
		
		/// <summary>
		/// Public function to initiate the theme store items iq request.
		/// </summary>
		public XmppReturnStatus							getThemeStoreItems( Jid server, string themeHash )
		{
			// Once started, the task rejects the call with BADSTATE and leaves its fields
			// unchanged.
			if( (TaskState.STATE_INIT != GetState()) ) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			themeHash_ = themeHash;
			id_ = NextId();

			// construct the theme store items stanza
			XmlElement stanza_ = MakeIq( "get", server, id_ );
			XmlElement xmlQuery = new XmlElement(QN_THEME_ITEMS_QUERY, true);
			stanza_.AddElement(xmlQuery);

			this.stanza_ = stanza_;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		
		/// <summary>
		/// Returns next available task id.
		/// </summary>
		/// <returns>
		/// Next available task id -- eg. GetThemeStoreItemsTask123
		/// </returns>
		private string NextId()
		{
			// For example, with the counter at 0, this returns "GetThemeStoreItemsTask0" and
			// leaves 1.
			return "GetThemeStoreItemsTask" + next_id++;
		}

		protected override TaskState OnTimeout()
		{
			FireGetThemeStoreItemsError ("Task timeout! Try again later.");
			
			// The error is reported first, and the base class then sets the resulting state.
			return base.OnTimeout();
		}

		/// <summary>
		/// Entry point for starting the task.
		/// </summary>
		protected override TaskState ProcessStart()
		{
			// A failed send moves the task to error without firing either event.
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
				// This waits for HandleStanza to queue a reply; if none comes, the timeout ends
				// the task.
				return TaskState.STATE_BLOCKED;
			}

			// The parsing and events already happened in HandleStanza, so dequeuing the reply is
			// enough to finish.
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
			// Only an iq reply with this task's id, from any sender, is claimed; others return
			// false.
			if( !MatchResponseIqFromArbitrary(stanza, empty, this.id_) ) {
				return false;
			}

			// The stanza is queued before parsing so ProcessResponse can unblock; the events fire
			// synchronously in this call.
			QueueStanza(stanza);
			ParseResponse(stanza);

			return true;
		
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// A non-result reply gets a fixed message, and no detail is read from the stanza.
			if( !stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT) ) {
				
				FireGetThemeStoreItemsError ("Retrieving store items error.");
				
			} else {

				VirtualThemeStore vtStore = new VirtualThemeStore();

				XmlElement xmlQuery = stanza.FirstNamed(QN_THEME_ITEMS_QUERY);

				XmlElement xmlItemsCount = xmlQuery.FirstNamed(QN_THEME_ITEMS_ITEMSCOUNT);
				if (null != xmlItemsCount)
				{
					// Convert.ToInt32 parses decimal text, so "4" gives 4; text that is not a
					// number throws FormatException out of this method before any event fires.
					vtStore.m_imagesPerRow = Convert.ToInt32(xmlItemsCount.BodyText());
				}

				XmlElement xmlThemeImageUrl = xmlQuery.FirstNamed(QN_THEME_ITEMS_IMAGEURL);
				if (null != xmlThemeImageUrl)
				{
					vtStore.m_themeImageUrl = xmlThemeImageUrl.BodyText();
				}

				// The categories are walked in document order, and each one's themes are read in
				// the nested loop below.
				XmlElement xmlCategory = xmlQuery.FirstNamed(QN_THEME_ITEMS_CATEGORY);

				while (null != xmlCategory) 
				{
					VirtualThemeCategory themeCategory = new VirtualThemeCategory();

					// A category without the ctype attribute keeps VirtualThemeCategory's default
					// name.
					if (xmlCategory.HasAttr(QN_THEME_ITEMS_CATEGORY_TYPE)) {
						themeCategory.CategoryName = xmlCategory.Attr(QN_THEME_ITEMS_CATEGORY_TYPE);
					}

					XmlElement xmlItem = xmlCategory.FirstNamed(QN_THEME_ITEMS_CATEGORY_ITEM);
					while (null != xmlItem) {

						VirtualTheme virtualTheme = new VirtualTheme();

						XmlElement xmlItemHash = xmlItem.FirstNamed(QN_THEME_ITEMS_ITEM_HASH);
						if (null != xmlItemHash) {
							virtualTheme.ThemeHash = xmlItemHash.BodyText();
						}

						XmlElement xmlItemName = xmlItem.FirstNamed(QN_THEME_ITEMS_ITEM_NAME);
						if (null != xmlItemName) {
							virtualTheme.ThemeName = xmlItemName.BodyText();
						}

						XmlElement xmlItemCost = xmlItem.FirstNamed(QN_THEME_ITEMS_ITEM_COST);
						if (null != xmlItemCost) {
							virtualTheme.ThemeCost = xmlItemCost.BodyText();
						}

						XmlElement xmlItemIndex = xmlItem.FirstNamed(QN_THEME_ITEMS_ITEM_INDEX);
						if (null != xmlItemIndex) {
							// The index is parsed the same way as count, so non-numeric text
							// throws here too.
							virtualTheme.ThemeIndex = Convert.ToInt32(xmlItemIndex.BodyText());
						}

						// This reuses the store-level url name, here read from inside the
						// themeitem as its thumbnail URL.
						XmlElement xmlItemThumbnailUrl = xmlItem.FirstNamed(QN_THEME_ITEMS_IMAGEURL);
						if (null != xmlItemThumbnailUrl) {
							virtualTheme.ThemeUrl = xmlItemThumbnailUrl.BodyText();
						}

						XmlElement xmlItemDetailImageHash = xmlItem.FirstNamed(QN_THEME_ITEMS_ITEM_DETAILHASH);
						if (null != xmlItemDetailImageHash) {
							virtualTheme.ThemeDetailHash = xmlItemDetailImageHash.BodyText();
						}

						XmlElement xmlItemDetailImageUrl = xmlItem.FirstNamed(QN_THEME_ITEMS_IMAGEDETAILURL);
						if (null != xmlItemDetailImageUrl) {
							virtualTheme.ThemeDetailUrl = xmlItemDetailImageUrl.BodyText();
						}

						themeCategory.m_virtualThemes.Add(virtualTheme);

						xmlItem = xmlItem.NextNamed(QN_THEME_ITEMS_CATEGORY_ITEM);
					}

					// A category is added even when it holds no themeitem children.
					vtStore.m_themeCategories.Add (themeCategory);

					xmlCategory = xmlCategory.NextNamed(QN_THEME_ITEMS_CATEGORY);
				}
				
				// The hash passed to getThemeStoreItems is returned here unchanged, next to the
				// parsed store.
				FireGetThemeStoreItemsSuccess(themeHash_, vtStore);
			}
		}
		
		protected virtual void FireGetThemeStoreItemsSuccess( string themeHash, VirtualThemeStore vtStore )
		{
			// The local copy keeps the null check and the call on the same delegate instance.
			EventHandler<GenericEventArgs<string, VirtualThemeStore>> ev = OnThemeStoreItemsSuccess;
			if( null != ev ) {
				ev( this, new GenericEventArgs<string, VirtualThemeStore>(themeHash, vtStore) );
			}
		}
		
		protected virtual void FireGetThemeStoreItemsError( string error )
		{
			EventHandler<GenericEventArgs<string>> ev = OnThemeStoreItemsError;
			if( null != ev ) {
				ev( this, new GenericEventArgs<string>(error) );
			}
		}
	}
}
