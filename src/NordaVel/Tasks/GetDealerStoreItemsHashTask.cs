/*
 * Asks a server for a single dealer-store hash string over XMPP. getDealerStoreItemsHash builds an
 * IQ get with an empty query while the task is still in its initial state, and ProcessStart sends
 * it. HandleStanza accepts the reply with the matching id, queues it and parses it. The hash text
 * goes to OnDealerStoreHashSuccess, while an error reply or a timeout goes to
 * OnDealerStoreHashError.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;

namespace NordaVel.Tasks
{
	public class GetDealerStoreItemsHashTask : XmppTask
	{
		protected static readonly string NS_DEALER_ITEMS_HASH = "game:iq:dealershash";
		protected static readonly QName NS_DEALER_ITEMS_HASH_QUERY = new QName(true, NS_DEALER_ITEMS_HASH, "query");
		protected static readonly QName NS_DEALER_ITEMS_HASH_DEALERHASH = new QName(true, NS_DEALER_ITEMS_HASH, "hash");

		/// <summary>
		/// Static counter, so ids rise across every instance of this class.
		/// </summary>
		private static int nextId_;

		private string id_;
		private XmlElement stanza_;
		public GetDealerStoreItemsHashTask(Task parent) :  base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

        public event System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>> OnDealerStoreHashSuccess;
        public event System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>> OnDealerStoreHashError;

        public override void Destructor()
		{
			base.Destructor ();
            OnDealerStoreHashSuccess = null;
            OnDealerStoreHashError = null;
		}

		/// <summary>
		/// The server arrives as a string and is wrapped in a Jid. Outside STATE_INIT it returns
		/// XMPP_RETURN_BADSTATE without building anything.
		/// </summary>
		public XmppReturnStatus getDealerStoreItemsHash(string server){

            if (GetState() != Task.TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			id_ = NextId();
            
			XmlElement stanza = MakeIq(XmppConstants.STR_GET, new Jid (server), id_);
			XmlElement query = new XmlElement (NS_DEALER_ITEMS_HASH_QUERY,true);

			stanza.AddElement (query);
			stanza_ = stanza;

			return XmppReturnStatus.XMPP_RETURN_OK;

		}
		protected override TaskState OnTimeout()
		{
            FireGetDealerStoreItemsHashError("Task timeout!!");
            return base.OnTimeout();
		}

		protected string NextId()
		{
			// The first call returns "GetDealerStoreItemsHashTask0".
			return "GetDealerStoreItemsHashTask"+ (nextId_++);
		}

		protected override TaskState ProcessStart()
		{

			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return TaskState.STATE_ERROR;

			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;
			return TaskState.STATE_DONE;

		}
		public override bool HandleStanza (XmlElement stanza)
		{

			Jid expected = XmppConstants.JID_EMPTY;
			// Any sender is accepted, as long as the id equals id_.
			if (!MatchResponseIqFromArbitrary(stanza,expected,id_))
			{
				return false;
			}

			// Queued so ProcessResponse can move to STATE_DONE, then parsed right away so the
			// events fire during handling.
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}

		protected void  ParseResponse(XmlElement stanza)
		{
			// A non-result reply gets a fixed error message; the server's own error text is not
			// read.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                FireGetDealerStoreItemsHashError("Error in retrieving dealer store hash!!");
			}
			else 
			{
				string hash = string.Empty;
				XmlElement queryElem = stanza.FirstNamed (NS_DEALER_ITEMS_HASH_QUERY);
				XmlElement pTable = queryElem.FirstNamed (NS_DEALER_ITEMS_HASH_DEALERHASH);
				// A missing hash element still counts as success, with the empty string as the
				// hash.
				if (pTable != null) {
					hash = pTable.BodyText ();
				}
                FireGetDealerStoreItemsHashSuccess(hash);
			}

		}

        /// <summary>
        /// Virtual, so a subclass can change how the result is delivered; without subscribers
        /// nothing happens.
        /// </summary>
        protected virtual void FireGetDealerStoreItemsHashSuccess(string dealerHash)
        {
            if (OnDealerStoreHashSuccess != null)
            {
                OnDealerStoreHashSuccess(this, new libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>(dealerHash));
            }
        }

        protected virtual void FireGetDealerStoreItemsHashError(string error)
        {
            if (OnDealerStoreHashError != null)
            {
                OnDealerStoreHashError(this, new libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>(error));
            }
        }
    }

}
