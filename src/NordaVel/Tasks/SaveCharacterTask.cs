/*
 * Sends one save request for a character or spell element to the server as an iq set and reports
 * the outcome through one of two events. The caller builds the request with sendPlayerSpawn while
 * the task is still in its initial state, and ProcessStart then sends the stored stanza.
 * HandleStanza accepts only the iq response whose id matches the request, queues it and parses it
 * at once. A result raises OnPlayerSavedSuccess and any other type raises OnPlayerSavedError,
 * after which ProcessResponse takes the reply and finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;
namespace NordaVel.Tasks
{
    public class SaveCharacterTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:save:character";


        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_ELEMENT_ID = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "elementid");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ID = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "cardid");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_TIME = new QName(true,NS_MELVIZO_PLAYER_SPAWN, "time");
        protected static readonly QName QN_MELVIZO_SPELL = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "spell");
        protected static readonly QName QN_MELVIZO_SPELL_TYPE = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "type");
        protected static readonly QName QN_MELVIZO_PLAYER_CARD_SELECTED = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "card_selected");
        public event EventHandler<GenericEventArgs1<SaveCharacterStruct>> OnPlayerSavedSuccess;

        public event EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> OnPlayerSavedError;


        /// <summary>
        /// Shared by every SaveCharacterTask instance, so request ids keep rising across tasks
        /// instead of restarting at zero per task.
        /// </summary>
        protected static int next_id = 0;
	    private string id_;
	    private XmlElement stanza_;

        /// <summary>
        /// Kept from the request because the success reply is read only for cardid; the same list
        /// is handed back in the success event.
        /// </summary>
        private List<int> cardSelected_;

	    public SaveCharacterTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
	    {
		    // The timeout comes from an application setting; when it expires, OnTimeout only
		    // defers to the base behaviour.
		    this.set_timeout_seconds(MainApplication.mApp.timeOutDurationForPackets);
	    }

        public XmppReturnStatus sendPlayerSpawn(Jid server,SaveCharacterStruct playerInfo_)
        {
            try
            {
                // A task carries one request only: after it leaves STATE_INIT, or with a null
                // server or payload, nothing is built and BADSTATE is returned.
                if (GetState() != TaskState.STATE_INIT || server == null || playerInfo_ == null)
                {
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
                }
                id_ = this.NextId();
                XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);


                XmlElement playerSpawnQuery = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_QUERY, true);

                XmlElement playerId = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_ID);
                playerId.SetBodyText(playerInfo_.elementId.ToString());
                playerSpawnQuery.AddElement(playerId);

                // Example: elementId 7 of type SPELL with cardSelected [3, 5] yields a query
                // holding cardid 7, then a spell element with the spell type and elementid 7, then
                // card_selected 3 and card_selected 5.
                if (playerInfo_.elementType == ElementType.SPELL)
                {
                    XmlElement spelltag = new XmlElement(QN_MELVIZO_SPELL);

                    XmlElement iType = new XmlElement(QN_MELVIZO_SPELL_TYPE);
                    XmlElement elementId = new XmlElement(QN_MELVIZO_PLAYER_ELEMENT_ID);

                    iType.SetBodyText(playerInfo_.spellType.ToString());
                    spelltag.AddElement(iType);

                    elementId.SetBodyText(playerInfo_.elementId.ToString());
                    spelltag.AddElement(elementId);

                    playerSpawnQuery.AddElement(spelltag);
                }
                cardSelected_ = playerInfo_.cardSelected;
                // One card_selected child is added per entry, in list order; a null list throws
                // here and lands in the catch, which returns BADSTATE.
                foreach (int i in playerInfo_.cardSelected)
                {
                    XmlElement timeout = new XmlElement(QN_MELVIZO_PLAYER_CARD_SELECTED);
                    timeout.SetBodyText(i.ToString());
                    playerSpawnQuery.AddElement(timeout);
                }

               
                iq.AddElement(playerSpawnQuery);
                stanza_ = iq;
            }
            catch (Exception ex)
            {
                Debug.LogError(" exception caught in player spawn task sendPlayerSpawn " + ex);
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            // OK is returned only when the request was built completely.
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        
        public override void Destructor()
        {
            base.Destructor();
            // Clearing the events drops subscriber references, so no handler is called once the
            // task is torn down.
            OnPlayerSavedSuccess = null;
            OnPlayerSavedError = null;
        }

        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }


	    /// <summary>
	    /// Post-increment gives PlayerSpawnTask0 on the first call, then PlayerSpawnTask1, and so
	    /// on.
	    /// </summary>
	    protected string NextId() {
		    StringBuilder id = new StringBuilder("PlayerSpawnTask");
		    id.Append(next_id++);
            return id.ToString();
	    }

	    protected override TaskState ProcessStart() {
		    // A failed send ends the task in error without raising either event.
		    if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
			    return TaskState.STATE_ERROR;
		    }
		    return TaskState.STATE_RESPONSE;
	    }

	    protected override TaskState ProcessResponse() {
		    XmlElement stanza = this.NextStanza();
		    if (stanza == null) {
			    return TaskState.STATE_BLOCKED;
		    }
            // The events were already raised in HandleStanza, so dequeuing the reply is all that
            // is left before finishing.
            return TaskState.STATE_DONE;
	    }

	    public override bool HandleStanza(XmlElement stanza) {
		    Jid bareServerJid = XmppConstants.JID_EMPTY;
		    // Claims only an iq response carrying id_; any other stanza is left for other
		    // handlers.
		    if (!this.MatchResponseIqFromArbitrary(stanza, bareServerJid, id_)) {
			    return false;
		    }

		    this.QueueStanza(stanza);
		    ParseResponse(stanza);
		    return true;
	    }

	    protected void ParseResponse(XmlElement stanza) {

            Jid jid_ = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            string fromJid = jid_.BareJid.Str();
		    if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
                string errorMsg;

                XmlElement statusElem = stanza.FirstNamed( QN_MELVIZO_PLAYER_SPAWN_ERROR);
                if (statusElem != null)
                {
                    errorMsg = statusElem.BodyText();
                }
                else
                {
                    // Fallback text for when the reply has no error child in this namespace.
                    errorMsg = "Error occured while spawing player";
                }

                XmlElement player_spawn = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                // Stays empty when the reply lacks the query or its cardid, so the error event
                // always gets a non-null id.
                string cardId = string.Empty;
                if (player_spawn != null)
                {
                    cardId = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_ID, player_spawn);

                }
                FirePlayerSpawnError(errorMsg,cardId);
		    } else {

                SaveCharacterStruct playerInfo_ = new SaveCharacterStruct();

                XmlElement elem = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                // A result without a query element raises no event at all.
                if (elem != null)
                {


                    string cardId = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_ID, elem);

                    // Example: cardid "12" gives elementId 12, while a non-numeric value makes
                    // TryParse write 0.
                    if (!string.IsNullOrEmpty(cardId))
                        int.TryParse(cardId, out playerInfo_.elementId);

                    // Restores the list sent with the request, since the reply is not read for
                    // selected cards.
                    playerInfo_.cardSelected = cardSelected_;
                    FirePlayerSpawnSuccess(playerInfo_);

                }
		    }
	    }

        /// <summary>
        /// This method gives the data from the packet
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private String getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement child = parent.FirstNamed(tagName);
            if (child != null)
                return child.BodyText();
            else
                return String.Empty;
        }



        protected virtual void FirePlayerSpawnSuccess(SaveCharacterStruct playerInfo_ )
        {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // handler list, even if subscribers change in between.
            var handler = this.OnPlayerSavedSuccess;
            if (handler != null) handler(this, new GenericEventArgs1<SaveCharacterStruct>(playerInfo_));
        }

        protected virtual void FirePlayerSpawnError(string errorStr_,string cardId_)
        {
            PlayerSpawnErrorInfo playerSpawnErrorInfo_ = new PlayerSpawnErrorInfo();
            playerSpawnErrorInfo_.characterId_ = cardId_;
            playerSpawnErrorInfo_.errorStr = errorStr_;
            var handler = this.OnPlayerSavedError;
            if (handler != null) handler(this, new GenericEventArgs1<PlayerSpawnErrorInfo>(playerSpawnErrorInfo_));
        }

    }
}
