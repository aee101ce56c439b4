/*
 * Requests the in-app product catalogue from an XMPP server and turns the reply into one
 * InAppProductStruct for subscribers. The caller constructs the task, calls getProductList while
 * the task is still in its initial state, and then lets the task run. ProcessStart sends the
 * stored request, and HandleStanza catches the reply whose id matches, queues it and parses it
 * right away. ProcessResponse then only marks the task done. Every outcome goes through the single
 * OnGetInAppProductList event: a filled struct on success, or a null payload on an error reply or
 * a timeout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using UnityEngine;



namespace NordaVel.Tasks {
    #region GetInAppProductListTask

    /// <summary>
    /// Class GetInAppProductListTask used to get the in App Product List
    /// </summary>
    ///
	public class GetInAppProductListTask : XmppTask {
		

        //Namespace
        protected static readonly string NS_MELVIZO_INAPP_PRODUCTLIST = "cryl:iq:productlist";
        /// <summary>
        /// Every child element name below shares the one namespace above, so a reply element in
        /// another namespace is never found by FirstNamed.
        /// </summary>
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_QUERY= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "query");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_VIDEOGEMS= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "videogems");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_GEMSTIME= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "gemstime");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_GEMSTEXT= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "gemstext");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "product");

        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ID = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "productid");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ISBESTBUY = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "bestbuy");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ISPOPULAR= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "popular");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PLATFORM = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "platform");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_NAME = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "name");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_IMAGEURL= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "url");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ACTIONURL= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "actionurl");

        /// <summary>
        /// Value and cost are read as raw strings and stored unparsed through setCommonInfo.
        /// </summary>
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_VALUE = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "value");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_COST = new QName(true, NS_MELVIZO_INAPP_PRODUCTLIST, "cost");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PURCHASE_STATE= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "state");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_GROUP= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "group");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_REFRESH_TIME= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "refresh_time");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_NAME= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "offername");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_TEXT= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "offertext");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_TIME= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "offertime");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_XP_INCREASED= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "xp_increased");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_XP_CARD_COUNT= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "card_count");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_CHEST_MAX_COINS= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "maxgold");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_CHEST_MIN_COINS= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "mingold");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_CHARACTER_XP_PRICE_LIST= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "xp_price_list");
        /// <summary>
        /// The tapjoy and videoad elements are read only for their presence, never for their
        /// content.
        /// </summary>
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_TAPJOY= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "tapjoy");
        protected static readonly QName QN_MELVIZO_INAPP_PRODUCTLIST_VIDEOAD= new QName (true, NS_MELVIZO_INAPP_PRODUCTLIST, "videoad");


        
        // Data Members
        protected static int nextId_ = 0;
        /// <summary>
        /// Set by getProductList from NextId. HandleStanza accepts only the reply whose id matches
        /// this value.
        /// </summary>
        private string id_;
        /// <summary>
        /// Stays null until getProductList succeeds. ProcessStart sends whatever it holds when the
        /// task starts.
        /// </summary>
        private XmlElement stanza_;
        

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Tasks.GetInAppProductListTask"/> class.
        /// Sets timeout 30seconds.
        /// </summary>
		/// <param name='parent'>
		/// Parent.
		/// </param>
        public GetInAppProductListTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE) {			
			// When this expires, OnTimeout raises the event with a null payload before the base
			// timeout handling runs.
			set_timeout_seconds(30);
		}

        // Events

        /// <summary>
        /// Occurs when get in app product list.
        /// </summary>
        public event EventHandler<GenericEventArgs1<InAppProductStruct>> OnGetInAppProductList;

		/// <summary>
		/// Destructor this instance.
		/// </summary>
		public override void Destructor() {
			// Subscribers are dropped after base teardown, so the task can no longer call back
			// into them.
			base.Destructor();
			OnGetInAppProductList = null;
		}


        /// <summary>
        /// Gets the product list.
        /// </summary>
        /// <returns>The product list.</returns>
        /// <param name="server">Server.</param>
        /// <param name="platform">Platform.</param>
		public XmppReturnStatus getProductList(Jid server,string platform) {
			
			// The request can only be built before the task has started. A null server is rejected
			// and no id is used up, but a null platform is not checked.
			if (GetState() != Task.TaskState.STATE_INIT || server == null) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

            // The id comes from a static counter shared by all instances, so two tasks never get
            // the same id within one process run.
            id_ = NextId();

			XmlElement iq = MakeIq(XmppConstants.STR_GET, server, id_);

			XmlElement actmsgelem = new XmlElement (QN_MELVIZO_INAPP_PRODUCTLIST_QUERY, true);

            // The request has the shape iq type=get containing query containing platform, with the
            // caller's platform string as that element's text.
            XmlElement platform_tag = new XmlElement (QN_MELVIZO_INAPP_PRODUCTLIST_PLATFORM);
            platform_tag.AddText(platform);

            actmsgelem.AddElement(platform_tag);

			iq.AddElement(actmsgelem);

			// Building the request does not send it. The send happens later in ProcessStart, so
			// this call must come before the task is started.
			stanza_ = iq;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Subscribers see a timeout the same way as an error reply: one event call with a null
		/// payload.
		/// </summary>
		protected override TaskState OnTimeout () {
            fireGetInAppProductListErrorEvent();
            return base.OnTimeout();
		}

		/// <summary>
		/// Processes the response.
		/// </summary>
		/// <returns>The response.</returns>
		protected override TaskState ProcessResponse() {
			// Wait for stanza on our own.
			XmlElement stanza = NextStanza();
			// The task stays blocked until HandleStanza queues a matching reply. Parsing has
			// already happened by then, so the stanza is only consumed here.
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		/// <summary>
		/// Processs the start.
		/// </summary>
		/// <returns>The start.</returns>
		protected override TaskState ProcessStart() {
			// If the send fails, the task moves to the error state, and no OnGetInAppProductList
			// event is raised on this path.
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Nexts the identifier.
		/// </summary>
		/// <returns>The identifier.</returns>
		protected string NextId() {
			// For example, the first three requests in a process get the ids
			// GetInAppProductListTask0, GetInAppProductListTask1 and GetInAppProductListTask2.
			StringBuilder builder = new StringBuilder ("GetInAppProductListTask");
			builder.Append ((nextId_ ++));
			return builder.ToString ();
		}

		/// <summary>
		/// Handles the stanza.
		/// </summary>
		/// <returns><c>true</c>, if stanza was handled, <c>false</c> otherwise.</returns>
		/// <param name="stanza">Stanza.</param>
	    public override bool HandleStanza(XmlElement stanza)
	    {
	        // The reply is matched by id_, with the empty JID passed as the expected sender.
	        // Returning false leaves a non-matching stanza for other handlers.
	        if (!MatchResponseIqFromArbitrary(stanza, XmppConstants.JID_EMPTY, id_))
	        {
	            return false;
	        }

	        // The stanza is queued first so ProcessResponse can finish the task. ParseResponse
	        // then raises the event synchronously, inside this stanza dispatch.
	        QueueStanza(stanza);
	        ParseResponse(stanza);
	        return true;
	    }

		/// <summary>
		/// Parses the response.
		/// </summary>
		/// <param name="stanza">Stanza.</param>
		protected void ParseResponse(XmlElement stanza) {

            if (stanza == null)
            {
                return;
            }

			// This reads the stanza's type attribute, which tells a result reply apart from an
			// error reply.
			string reponceType = stanza.Attr(XmppConstants.QN_TYPE);

			// A missing type or any type other than result raises the event with a null payload,
			// so subscribers must check for null.
			if (string.IsNullOrEmpty(reponceType) || !reponceType.Equals(XmppConstants.STR_RESULT)) {
				fireGetInAppProductListErrorEvent();
			} else if (reponceType != null) {


				bool purchaseState=false;
				//Parse the query
				XmlElement inappProductQuery = stanza.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_QUERY);


				// A result with no query element ends parsing here without raising any event, so
				// subscribers get no callback at all.
				if (inappProductQuery == null) {
					return;
				}

				//Parse the elements
				InAppProductStruct inappProductStruct = new InAppProductStruct ();

				// Each optional top-level element copies its body text into the struct. An element
				// that is absent leaves that field as InAppProductStruct's own default.
				XmlElement videoGemsElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_VIDEOGEMS);

				if (videoGemsElem != null) {
					inappProductStruct.videoGems = videoGemsElem.BodyText ();
				}

				// Any videoad element, even an empty one, sets the flag to true.
				XmlElement videoAdsElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_VIDEOAD);

				if (videoAdsElem != null) {
					inappProductStruct.videioAd = true;
				}

				XmlElement tapJoyElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_TAPJOY);

				if (tapJoyElem != null) {
					inappProductStruct.tapJoy = true;
				}

                XmlElement offerNameElem = inappProductQuery.FirstNamed(QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_NAME);

                if (offerNameElem != null)
                {
                    inappProductStruct.offerName = offerNameElem.BodyText();
                }


                XmlElement offerTimeElem = inappProductQuery.FirstNamed(QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_TIME);

                if (offerTimeElem != null)
                {
                    inappProductStruct.offerTime = offerTimeElem.BodyText();
                }

                XmlElement offerTextElem = inappProductQuery.FirstNamed(QN_MELVIZO_INAPP_PRODUCTLIST_OFFER_TEXT); 

                if (offerTextElem != null)
                {
                    inappProductStruct.offerText = offerTextElem.BodyText();
                }


				XmlElement gemsTextElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_GEMSTEXT);

				if (gemsTextElem != null) {
					inappProductStruct.gemsText= gemsTextElem.BodyText();
				}


				XmlElement gemsTimeElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_GEMSTIME);

				if (gemsTimeElem != null) {
					inappProductStruct.gemsTime= gemsTimeElem.BodyText();
				}
				// Products are walked as sibling elements through FirstNamed and then NextNamed,
				// in document order.
				XmlElement productElem = inappProductQuery.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT);

                // These strings collect product ids per group across the loop and are stored on
                // the struct only after the loop ends.
                string gemsStr = string.Empty;
                string chestStr = string.Empty;
                string charStr = string.Empty;
                string promoStr = string.Empty;

                //Parse the product struct
				while (productElem != null) {

					//Parse the common elements
					XmlElement purchaseStateElement = productElem.FirstNamed (QN_MELVIZO_INAPP_PRODUCTLIST_PURCHASE_STATE);

					// A product counts as purchased whenever it has a state element, whatever that
					// element's text is. Only the promo branch uses this flag.
					if (purchaseStateElement != null) {
						purchaseState = true;
					} else {
						purchaseState = false;
					}


                    
					// Any field missing from a product comes back as string.Empty rather than
					// null, so the group.Equals calls below cannot throw on a product without a
					// group.
					string productId = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ID, productElem);
					string productName = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_NAME, productElem);
                    string productImgUrl = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_IMAGEURL, productElem);
					string actionUrl = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_ACTIONURL, productElem);
					string productValue = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_VALUE, productElem);
					string group = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_GROUP, productElem);
					string xpCardcount = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_XP_CARD_COUNT, productElem);
					string xpIncrease = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_XP_INCREASED, productElem);
					string minGold = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_CHEST_MIN_COINS, productElem);
					string maxGold = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_CHEST_MAX_COINS, productElem);
					string xpPriceList = getValueFromPacket (QN_MELVIZO_INAPP_PRODUCTLIST_CHARACTER_XP_PRICE_LIST, productElem);
                    string cost = getValueFromPacket(QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT_COST, productElem);

					InAppProductInfo inappGemsProductInfo = null;
					InAppCharacterInfo inAppCharacterInfo=null;
					InAppChestInfo inAppChestInfo=null;
					InAppPromoInfoStruct inAppPromoInfoStruct = null;

					// Group names are matched exactly and case-sensitively. A product with an
					// unknown or missing group is skipped, and the loop moves on. Coin products
					// are stored but not added to any id string.
					if (group.Equals ("coins")) {						
                        inappGemsProductInfo = new InAppProductInfo ();
                        setCommonInfo(productId, productName, productValue, productImgUrl,group, cost, inappGemsProductInfo);
                        inappProductStruct.inappCoinsProductInfo.Add (inappGemsProductInfo);

					} else if (group.Equals ("gems")) {											
						inappGemsProductInfo = new InAppProductInfo ();							
                        // The ids are joined with a trailing comma. For example, gem products g1
                        // and g2 give "g1,g2,".
                        gemsStr = gemsStr + productId + ",";
                        setCommonInfo(productId, productName, productValue, productImgUrl, group, cost, inappGemsProductInfo);
						inappProductStruct.inappGemsProductInfo.Add (inappGemsProductInfo);						
											
					} else if (group.Equals ("chest")) {												
						inAppChestInfo = new InAppChestInfo ();						
                        chestStr = chestStr + productId + ",";
                        // The chest info is accepted as an InAppProductInfo for the shared fields,
                        // and then gets its chest-only numbers.
                        setCommonInfo(productId, productName, productValue, productImgUrl, group, cost, inAppChestInfo);
						setChestProductInfo (xpCardcount, minGold, maxGold, inAppChestInfo);
						inappProductStruct.inAppChestInfo.Add (inAppChestInfo);
											
					} else if (group.Equals ("character")) {											
						inAppCharacterInfo = new InAppCharacterInfo ();							
                        charStr = charStr + productId + ",";
                        setCommonInfo(productId, productName, productValue, productImgUrl, group, cost, inAppCharacterInfo);
						// The character info gets the shared fields first, and then the XP list
						// parsed from xp_price_list.
						setCharacterProductInfo (xpPriceList, inAppCharacterInfo);
						inappProductStruct.inAppCharacterInfo.Add (inAppCharacterInfo);
                    } else if (group.Equals("promo"))
                    {
                        inAppPromoInfoStruct = new InAppPromoInfoStruct();
                        // Unlike the other groups, promoStr is overwritten, so it holds only the
                        // last promo product's id. Promo entries skip setCommonInfo, so their
                        // name, value and cost are not stored.
                        promoStr = productId;
                        inAppPromoInfoStruct.setImgUrl(productImgUrl);
                        inAppPromoInfoStruct.setActionUrl(actionUrl);
                        inAppPromoInfoStruct.setSkuId(productId);
                        inAppPromoInfoStruct.setPurchaseState(purchaseState);
                        inappProductStruct.promoInfo.Add(inAppPromoInfoStruct);
                        // This flag becomes true as soon as one promo product is seen and is never
                        // reset within a parse.
                        inappProductStruct.promo = true;

                    }

					// NextNamed returns null after the last product sibling, which ends the loop.
					productElem = productElem.NextNamed (QN_MELVIZO_INAPP_PRODUCTLIST_PRODUCT);

				}

                // A group with no products leaves its string empty, since each string starts as
                // string.Empty.
                inappProductStruct.gemsStr = gemsStr;
                inappProductStruct.chestStr = chestStr;
                inappProductStruct.charStr = charStr;
                inappProductStruct.promoStr = promoStr;

                if (inappProductStruct.inappGemsProductInfo.Count >= 0)
                {
                    fireGetInAppProductListSuccessEvent(inappProductStruct);
                }
                else
                {
                    fireGetInAppProductListErrorEvent();
				}
			}
		}

		/// <summary>
		/// Each comma-separated entry becomes one XP level, and an entry that does not parse
		/// becomes 0. For example, "100,abc,300" adds 100, 0 and 300 and sets the count to 3.
		/// "100," adds 100 and 0 and sets the count to 2. An empty or null string sets nothing.
		/// </summary>
		private void setCharacterProductInfo(string priceListStr , InAppCharacterInfo info_) {
			if (!string.IsNullOrEmpty (priceListStr)) {
				string[] spriteLevelArray = priceListStr.Split (new [] { ',' });

				foreach (string level in spriteLevelArray) {
					int xpLevel = 0;
					int.TryParse (level, out xpLevel);
					info_.addXpAvailableProgression (xpLevel);
				}
				info_.setCardAvailableToBuyCount(spriteLevelArray.Length);
			}				
		}

		private void setChestProductInfo(string cardCountStr_,string minGoldRangeStr_, 
			string maxGoldRangeStr_ , InAppChestInfo info_) {

			int cardCount=0;
			// TryParse writes 0 on failure, so an empty or non-numeric card count, min gold or max
			// gold is stored as 0. The min and max values are not compared with each other.
			int.TryParse (cardCountStr_, out cardCount);
			int minGoldRange =0;
			int.TryParse (minGoldRangeStr_, out minGoldRange);
			int maxGoldRange =0;
			int.TryParse (maxGoldRangeStr_, out maxGoldRange);
			info_.setCardCount (cardCount);
			info_.setmaxGoldRange (maxGoldRange);
			info_.setminGoldRange (minGoldRange);
		
		}


         /// <summary>
         /// Every shared field is stored as the raw string from the reply, including cost and
         /// value.
         /// </summary>
         private void setCommonInfo(string productId, string productName, string value_, string imageUrl,string groupStr, string costStr, InAppProductInfo infoScript_) {

             infoScript_.setProductCost(costStr);
             infoScript_.setProductId(productId);
			infoScript_.setProductImgUrl(imageUrl);
			infoScript_.setProductName(productName);
			infoScript_.setProductValue(value_);
			infoScript_.setProductGroup(groupStr);
		}


		/// <summary>
		/// Only the first child with this name is read. An absent element and an element with empty
		/// text both give string.Empty and cannot be told apart.
		/// </summary>
		private string getValueFromPacket( QName tagName, XmlElement parent){
			XmlElement element = parent.FirstNamed (tagName);
			if(element!=null)
				return element.BodyText ();
			return string.Empty;
		}


		/// <summary>
		/// Fires the get in app product list success event.
        /// </summary>
		protected virtual void fireGetInAppProductListSuccessEvent(InAppProductStruct productsInfo) {
            Debug.LogError("fireGetInAppProductListSuccessEvent");
			// The delegate is copied to a local first, so a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			EventHandler<GenericEventArgs1<InAppProductStruct>> handler = OnGetInAppProductList;

			if (handler != null) {
				handler (this, new GenericEventArgs1<InAppProductStruct> (productsInfo));
			}
		}

		/// <summary>
		/// Fires the get in app product list error event.
        /// </summary>
		private void fireGetInAppProductListErrorEvent() {
            Debug.LogError("fireGetInAppProductListErrorEvent");
			EventHandler<GenericEventArgs1<InAppProductStruct>> handler = OnGetInAppProductList;

			if (handler != null) {
				// A null payload is the only failure signal. It is sent for error replies, for
				// replies without a result type and on timeout.
				handler (this, new GenericEventArgs1<InAppProductStruct> (null));
			}
		}
	}
	#endregion
}
