/*
 * Asks the server for the current gift store hash with an iq "get" carrying an empty query, and
 * reports it through OnGetGiftsHashSuccess. GetGiftsStoreHash must be called while the task is
 * still in STATE_INIT, and ProcessStart then sends the request. HandleStanza accepts the reply
 * whose id matches and parses it immediately, and ProcessResponse then consumes that reply and
 * ends the task. An error reply or a 30-second timeout raises OnGetGiftsHashError.
 */
using System;
using System.Text;
using UnityEngine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class GetGiftsStoreHashTask : XmppTask
	{
		public event EventHandler<GenericEventArgs1<string>> OnGetGiftsHashSuccess;
		public event EventHandler OnGetGiftsHashError;

		protected static readonly string NS_GIFTS_STORE_HASH = "game:iq:giftshash";
		protected static readonly QName QN_GIFTS_STORE_HASH_QUERY = new QName (true, NS_GIFTS_STORE_HASH, "query");
		protected static readonly QName QN_GIFTS_STORE_HASH_HASH = new QName (true, NS_GIFTS_STORE_HASH, "giftshash");

		public GetGiftsStoreHashTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			OnGetGiftsHashSuccess = null;
			OnGetGiftsHashError = null;
		}

		/// <summary>
		/// Static across instances, so ids run "GetGiftsStoreHashTask0", "GetGiftsStoreHashTask1",
		/// and so on.
		/// </summary>
		private static int nextId_ = 0;
		protected string id_;
		protected XmlElement stanza_;

		/// <summary>
		/// Returns XMPP_RETURN_BADSTATE if the task has already started; otherwise it only prepares
		/// stanza_.
		/// </summary>
		public XmppReturnStatus GetGiftsStoreHash (Jid server)
		{
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			id_ = NextId ();
			XmlElement giftsStoreHashRequestStanza = MakeIq (XmppConstants.STR_GET, server, id_);
			XmlElement queryStanza = new XmlElement (QN_GIFTS_STORE_HASH_QUERY, true);
			giftsStoreHashRequestStanza.AddElement (queryStanza);
			stanza_ = giftsStoreHashRequestStanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			Jid from = XmppConstants.JID_EMPTY;
			// Any sender is accepted as long as the stanza is an iq response with id_;
			// non-matching stanzas are left for other handlers.
			if (!MatchResponseIqFromArbitrary (stanza, from, id_))
				return false;

			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected override TaskState OnTimeout ()
		{
			fireGetGiftsHashErrorEvent ();
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send moves the task to STATE_ERROR without raising the error event.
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
			id.Append ("GetGiftsStoreHashTask");
			id.Append (nextId_++);
			return id.ToString ();
		}

		protected void ParseResponse (XmlElement stanza)
		{
			if (stanza == null)
				return;
			string type = stanza.Attr (XmppConstants.QN_TYPE);

			// A null or non-"result" type raises the error event.
			if (type == null || !type.Equals (XmppConstants.STR_RESULT)) {
				fireGetGiftsHashErrorEvent ();
				return;
			}

			XmlElement queryElem = stanza.FirstNamed (QN_GIFTS_STORE_HASH_QUERY);
			// A result without a query element raises no event.
			if (queryElem == null)
				return;

			XmlElement giftsHashElem = queryElem.FirstNamed (QN_GIFTS_STORE_HASH_HASH);
			string giftsHash = (giftsHashElem == null) ? string.Empty : giftsHashElem.BodyText ();
			// A missing hash element or an empty hash raises no event, neither success nor error,
			// so listeners only get the timeout if none follows.
			if (!string.IsNullOrEmpty (giftsHash)) {
				fireGetGiftsHashSuccessEvent (giftsHash);
			}
		}

		protected virtual void fireGetGiftsHashSuccessEvent (string giftsHash)
		{
			// Copying the delegate first guards against a listener unsubscribing between the null
			// check and the call.
			EventHandler<GenericEventArgs1<string>> onGiftsHashSuccess = OnGetGiftsHashSuccess;
			if (onGiftsHashSuccess != null) {
				onGiftsHashSuccess (this, new GenericEventArgs1<string> (giftsHash));
			}
		}

		protected virtual void fireGetGiftsHashErrorEvent ()
		{
			EventHandler onHashError = OnGetGiftsHashError;
			if (onHashError != null) {
				onHashError (this, EventArgs.Empty);
			}
		}
	}
}
