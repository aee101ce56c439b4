/*
 * Asks a game server to create a private table over XMPP and reports the outcome through two
 * events. A caller first calls CreatePrivateNordaVelTable, which builds an IQ set with a fresh id
 * and stores it. When the task runs, ProcessStart sends that stanza and ProcessResponse then
 * waits. HandleStanza claims only the IQ reply carrying the stored id, and ParseResponse turns it
 * into either a TableData for the success event or an error text with two flags for the error
 * event. If no reply arrives within 30 seconds, OnTimeout raises the error event with an empty
 * message.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using System.Text;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    /// <summary>
    /// Sends one create-table IQ and waits for its single reply. Callers must call
    /// CreatePrivateNordaVelTable before the task starts, since ProcessStart sends whatever stanza_
    /// holds.
    /// </summary>
    public class CreatePrivateNordaVelTableTask : XmppTask
    {
        #region Constructors

        /// <summary>
        /// The 30-second timeout bounds the wait for the reply; when it expires, OnTimeout raises
        /// the error event.
        /// </summary>
        public CreatePrivateNordaVelTableTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Every QName below uses this namespace, so the request's query and each element read from
        /// the reply must carry it, or FirstNamed finds nothing.
        /// </summary>
        protected static readonly string NS_MELVIZO_CREATE_TEENPATTI_TABLE = "cryl:iq:createtable";

        /* xmlns = cryl:iq:createtable */
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_QUERY = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "query");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_TABLEID = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "tableid");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_CHALLENGE_PLAYER = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "challengeplayer");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_INDEX = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "index");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_BOOT_VALUE = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "bootvalue");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_MAX_BLINDS = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "max_blinds");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_MAX_CHAAL = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "max_chaal");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_POT_LIMIT = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "pot_limit");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_PLAYERMONEY = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "money");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_MAXPLAYERS = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "maxplayers");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_FAST = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "fast");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_NOLIMIT = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "nolimit");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_ERROR = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "error");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_INFO = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "dealer_info");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_NAME = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "name");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_IMAGE_URL = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "image_url");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_BUY_VAL = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "buy_val");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_TIPS = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "tips");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_MINTIP = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "mintip");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_DEALER_DEALING_SINCE = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "dealing_since");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_PLATFORM = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "platform");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_VARIATION = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "variation");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_VERSION = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "version");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_RECONNECT_TIMEOUT = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "reconnecttimeout");
        protected static readonly QName QN_MELVIZO_CREATE_TEENPATTI_TABLE_ERROR_MESSAGE_BUY_CHIPS = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "buy_chips");
        protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_CONVERT_GEMS = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "convertgems");
        protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_SHOW_VIDEO = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "showvideo");
        protected static readonly QName QN_MELVIZO_JOIN_PUBLIC_TABLE_DECK_ELEMENT = new QName(true, NS_MELVIZO_CREATE_TEENPATTI_TABLE, "deck_ele");

        /// <summary>
        /// Shared by every instance of this task, so each request built in the process gets a
        /// distinct id even when several tasks are alive at once.
        /// </summary>
        protected static int next_id_ = 0;

        /// <summary>
        /// Set by CreatePrivateNordaVelTable and compared with the reply's id in HandleStanza; it
        /// stays null until that call succeeds.
        /// </summary>
        private string id_;
        /// <summary>
        /// Built ahead of time by CreatePrivateNordaVelTable; ProcessStart sends it unchanged.
        /// </summary>
        private XmlElement stanza_;

        #endregion

        #region Events

        /// <summary>
        /// Raised from ParseResponse only when a result reply contains a query element; handlers
        /// receive the parsed TableData.
        /// </summary>
        public event EventHandler<GenericEventArgs1<TableData>> onCreatePriveteTableSuccess;
        /// <summary>
        /// Arguments are the message text, whether the reply's query held a convertgems element,
        /// and whether it held a showvideo element.
        /// </summary>
        public event EventHandler<GenericEventArgs3<string, bool, bool>> onCreatePriveteTableError;

        #endregion

        #region Protected functions

        protected override TaskState OnTimeout()
        {
           // Reports the timeout through the same event as a server error, with an empty message
           // and both flags false, before the base class handles the timeout.
           FireCreatePrivateNordaVelTableError(string.Empty, false, false);

            return base.OnTimeout();
        }

        /// <summary>
        /// Produces ids like "CreatePrivateNordaVelTableTask0", then "...1". The reply is matched
        /// against this id.
        /// </summary>
        protected string NextId()
        {
            StringBuilder sb = new StringBuilder("CreatePrivateNordaVelTableTask");
            sb.Append(next_id_++);
            return sb.ToString();
        }

        protected override TaskState ProcessStart()
        {
            // A failed send puts the task in the error state, and the code here raises no event
            // for it.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            // STATE_RESPONSE makes ProcessResponse the next step, which waits for the reply that
            // HandleStanza queues.
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // The reply was already parsed in HandleStanza, so the queue here only shows whether
            // it has arrived. With nothing queued the task blocks; once a stanza is present it
            // finishes without reading it.
            XmlElement next = NextStanza();
            if (next == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            // An empty JID lets the reply come from any sender, so only the id has to equal id_. A
            // stanza with another id is left unclaimed for other handlers.
            Jid from = XmppConstants.JID_EMPTY;
            if (!MatchResponseIqFromArbitrary(stanza, from, id_))
            {
                return false;
            }
            // Queueing lets ProcessResponse finish the task, while parsing right away means both
            // events fire during stanza dispatch, before the task reaches STATE_DONE.
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            // Any type other than result, for example error, is treated as a failure.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errorMessage;
                // The server's own text comes from an error element in the create-table namespace
                // directly under the stanza. Without one, a fixed fallback message is used.
                XmlElement error = stanza.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_ERROR);
                if (error != null)
                {
                    errorMessage = error.BodyText();
                }
                else
                {
                    errorMessage = "Error occured while creating private table. Please try again.";
                }
				bool showChipsDialog = false;
                bool showVideoAds = false;
                // Only the presence of the marker elements inside the query counts. A query
                // holding convertgems but not showvideo gives showChipsDialog true and
                // showVideoAds false. Without a query, both flags stay false.
                XmlElement errorMessageStanza = stanza.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_QUERY);
				if (errorMessageStanza != null) {
                    showChipsDialog = errorMessageStanza.FirstNamed (QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_CONVERT_GEMS) != null;
                    showVideoAds = errorMessageStanza.FirstNamed(QN_MELVIZO_JOIN_PUBLIC_TABLE_ERROR_MESSAGE_SHOW_VIDEO) != null;
				}
				FireCreatePrivateNordaVelTableError(errorMessage, showChipsDialog, showVideoAds);
            }
            else
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_QUERY);
                // A result with no query element raises neither event, although the task still
                // finishes through ProcessResponse.
                if (query != null)
                {
                    TableData data = new TableData();
                    // The sender's bare JID is only a default. A tableid element, when present,
                    // overrides it, so a reply from bare JID A that carries tableid B yields B.
                    data.tableId_ = from.BareJid.Str();

                    XmlElement bootValue = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_BOOT_VALUE);
                    if (bootValue != null)
                    {
                        data.bootValue_ = bootValue.BodyText();
                    }

                    XmlElement tableid = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_TABLEID);
                    if (tableid != null)
                    {
                        data.tableId_ = tableid.BodyText();
                    }
                    XmlElement playerMoney = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_PLAYERMONEY);
                    if (playerMoney != null)
                    {
                        data.playerMoney_ = playerMoney.BodyText();
                    }


                    XmlElement maxPlayers = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_MAXPLAYERS);
                    if (maxPlayers != null)
                    {
                        data.maxPlayers_ = maxPlayers.BodyText();
                    }

                    XmlElement index = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_INDEX);
                    if (index != null)
                    {
                        // Convert.ToInt32 throws on text that is not a whole number, such as
                        // "2.5", and nothing here catches that exception.
                        data.index_ = Convert.ToInt32(index.BodyText());
                    }

                    // nolimit and fast act as flags: their presence alone sets the field, and
                    // their text is never read.
                    if (query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_NOLIMIT) != null)
                    {
                        data.noLimitTable_ = true;
                    }

                    if (query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_FAST) != null)
                    {
                        data.fast_ = true;
                    }

                    XmlElement playerId = query.FirstNamed(QN_MELVIZO_CREATE_TEENPATTI_TABLE_CHALLENGE_PLAYER);
                    if (playerId != null)
                    {
                        data.playerId = playerId.BodyText();
                    }

                    FireCreatePrivateNordaVelTableSuccess(data);
                }
            }
        }

        #endregion

        #region Public functions

        public override void Destructor()
        {
            // The handlers are dropped after the base teardown, so the task no longer keeps
            // references to its subscribers.
            base.Destructor();
            onCreatePriveteTableSuccess = null;
            onCreatePriveteTableError = null;
        }

        /// <summary>
        /// Builds and stores the request without sending it. The call is accepted only while the
        /// task is still in STATE_INIT; otherwise it returns XMPP_RETURN_BADSTATE and changes
        /// nothing. Of tableData, only playerId and defaultCharStr are written into the request.
        /// </summary>
        public XmppReturnStatus CreatePrivateNordaVelTable(TableData tableData, Jid server,string platform, string version)
        {
            UnityEngine.Debug.LogError("1 CreatePrivateNordaVelTable " +   GetState());
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            UnityEngine.Debug.LogError("2 CreatePrivateNordaVelTable : tableData.playerId : " + tableData.playerId);
            id_ = NextId();
            XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);
            XmlElement query = new XmlElement(QN_MELVIZO_CREATE_TEENPATTI_TABLE_QUERY, true);

            // challengeplayer is left out when playerId is null or empty.
            if (!string.IsNullOrEmpty(tableData.playerId))
            {
                XmlElement challengePlayerEl = new XmlElement(QN_MELVIZO_CREATE_TEENPATTI_TABLE_CHALLENGE_PLAYER);
                challengePlayerEl.SetBodyText(tableData.playerId);
                query.AddElement(challengePlayerEl);
            }

            // The deck element is always created, but it is attached only when defaultCharStr has
            // text.
            XmlElement deckEl = new XmlElement(QN_MELVIZO_JOIN_PUBLIC_TABLE_DECK_ELEMENT);
            if (!string.IsNullOrEmpty(tableData.defaultCharStr))
            {
                deckEl.SetBodyText(tableData.defaultCharStr);
                query.AddElement(deckEl);
            }

            stanza.AddElement(query);

            UnityEngine.Debug.LogError("4 CreatePrivateNordaVelTable ");
            // Unlike the optional elements, platform is added to the query whatever its value.
            XmlElement platformEl = new XmlElement(QN_MELVIZO_CREATE_TEENPATTI_TABLE_PLATFORM);
            platformEl.SetBodyText(platform);
            query.AddElement(platformEl);

            UnityEngine.Debug.LogError("5 CreatePrivateNordaVelTable ");

            stanza_ = stanza;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        #endregion

        #region Virtual Functions

        /// <summary>
        /// Virtual so that a subclass can change how errors are reported. With no subscribers, the
        /// event is skipped.
        /// </summary>
        protected virtual void FireCreatePrivateNordaVelTableError(string str, bool showChipsDialog, bool showVideoAds)
        {
			if (onCreatePriveteTableError != null) {
				onCreatePriveteTableError (this, new GenericEventArgs3<string, bool, bool>(str, showChipsDialog, showVideoAds));
			}
        }

        /// <summary>
        /// Virtual like the error path. With no subscribers, the parsed data is simply dropped.
        /// </summary>
        protected virtual void FireCreatePrivateNordaVelTableSuccess(TableData data)
        {
            if (onCreatePriveteTableSuccess != null)
            {
                onCreatePriveteTableSuccess(this, new GenericEventArgs1<TableData>(data));
            }
        }

		#endregion
    }
}
