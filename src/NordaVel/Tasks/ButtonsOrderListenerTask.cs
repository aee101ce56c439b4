/*
 * Receives server-pushed button ordering lists in the buttonorder namespace and republishes them
 * as NordaVelButtonsOrderStruct lists. HandleStanza accepts any iq that contains the namespaced
 * query, queues it, parses every button child and raises OnGetButtonsIndexReceived synchronously.
 * ProcessStart later drains the queue and acknowledges only the stanzas whose type is set. The
 * published list keeps the order of the button elements in the stanza; buttonIndex is parsed but
 * not used for sorting.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class ButtonsOrderListenerTask : XmppTask
    {
        private static String NS_MELVIZO_NORDAVEL_BUTONS_ORDER = "poker:iq:buttonorder";
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_QUERY = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "query");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "button");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_ZIPNAME = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "zipname");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_PMOTIONNAME = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "promotionname");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_PMOTION_SUBNAME = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "promotionsubname");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_INDEX = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "index");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_TYPE = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "type");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_CLAIMURL = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "claimurl");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_IMAGEURLXMLNS = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "btnimageurl");
        private static QName QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_IMAGEHASHXMLNS = new QName(true, NS_MELVIZO_NORDAVEL_BUTONS_ORDER, "btnimagehash");
    
        #region Observable
        
        /// <summary>
        /// Raised once per accepted stanza, from inside HandleStanza, with every button parsed from
        /// it; the list can be empty.
        /// </summary>
        public event EventHandler<GenericEventArgs1<List<NordaVelButtonsOrderStruct>>> OnGetButtonsIndexReceived;

        #endregion
        #region Constructors
        public ButtonsOrderListenerTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        /// <summary>
        /// Stanzas of other types, such as get or result, are dequeued without a reply; STATE_START
        /// keeps the task looping over the queue.
        /// </summary>
        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();

            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                SendResponseToServer(stanza);
            }
            return TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            // Sets the request's id on the result so the server can pair the acknowledgement with
            // its iq, as XMPP requires.
            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);
        }

        #endregion
      
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement queryTag = stanza.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_QUERY);
                // Non-iq stanzas, and iq stanzas without the query, are declined so other tasks
                // can handle them.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || null == queryTag)
                {
                    return false;
                }
                // The stanza is queued before parsing, so it stays queued for acknowledgement even
                // if the parsing below throws.
                QueueStanza(stanza);
                if (queryTag != null)
                {
                    XmlElement buttonTag = queryTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON);

                    List<NordaVelButtonsOrderStruct> buttonsOrderList = new List<NordaVelButtonsOrderStruct>();
                
                    while (buttonTag != null)
                    {
                        NordaVelButtonsOrderStruct newInfo = new NordaVelButtonsOrderStruct();

                        // Type and index are read for every button; the other children matter only
                        // for promotion and public buttons.
                        XmlElement typeTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_TYPE);
                        XmlElement indexTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_INDEX);

                        // A button with no type child keeps the struct's default type and gets no
                        // promotion fields, but its index is still read.
                        if (typeTag != null)
                        {
							newInfo.buttonType = newInfo.getButtonType(typeTag.BodyText());

							// Claim url, image url and hash, zip name and promotion names are read
							// only for PROMOTION and PUBLIC buttons; for any other type those
							// children are ignored even when present.
							if(newInfo.buttonType.Equals(NordaVelButtonsOrderStruct.ButtonType.PROMOTION) || 
							   newInfo.buttonType.Equals(NordaVelButtonsOrderStruct.ButtonType.PUBLIC))
 							{
                                XmlElement claimUrlTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_CLAIMURL);
                                XmlElement btnImageUrlTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_IMAGEURLXMLNS);
                                XmlElement btnImgHashTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_IMAGEHASHXMLNS);
                                XmlElement btnZipNameTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_ZIPNAME);
                                XmlElement btnPmotionNameTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_PMOTIONNAME);
                                XmlElement btnPmotionSubNameTag = buttonTag.FirstNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON_PMOTION_SUBNAME);

                                // Each child is optional; an absent one leaves its field as the
                                // new struct set it.
                                if (claimUrlTag != null)
                                {
                                   newInfo.claimUrl = claimUrlTag.BodyText();
                                }
                                if (btnImageUrlTag != null)
                                {
                                   newInfo.imgUrl = btnImageUrlTag.BodyText();
                                }
                                if (btnImgHashTag != null)
                                {
                                   newInfo.imgHash = btnImgHashTag.BodyText();
                                }
                                if (btnZipNameTag != null)
                                {
                                   newInfo.zipName = btnZipNameTag.BodyText();
                                }
                                if (btnPmotionNameTag != null)
                                {
                                   newInfo.promotionName = btnPmotionNameTag.BodyText();
                                }
                                if (btnPmotionSubNameTag != null)
                                {
                                   newInfo.promotionSubName = btnPmotionSubNameTag.BodyText();
                                }
                            }
                        }

						// Text "7" yields 7, but non-numeric text such as "2a" throws
						// FormatException and values beyond Int32 range throw OverflowException,
						// which aborts the whole parse, so no event is raised for that stanza.
						if(indexTag != null)
						{
						newInfo.buttonIndex = Convert.ToInt32(indexTag.BodyText());
						}
						
						buttonsOrderList.Add(newInfo);

                        // Moves to the next sibling button element; the loop ends when none
                        // remain.
                        buttonTag = buttonTag.NextNamed(QN_NS_MELVIZO_NORDAVEL_BUTONS_ORDER_BUTTON);

                    }

                    this.SignalButtonsOrderReceived(buttonsOrderList);

                }
                return true;
            }

            return false;
        }

        private void SignalButtonsOrderReceived(List<NordaVelButtonsOrderStruct> buttonsOrderList)
        {
            // The local copy guards against the handler being removed between the null check and
            // the call.
            EventHandler<GenericEventArgs1<List<NordaVelButtonsOrderStruct>>> handler = OnGetButtonsIndexReceived;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<List<NordaVelButtonsOrderStruct>>(buttonsOrderList));
            }
        }
    }
}
