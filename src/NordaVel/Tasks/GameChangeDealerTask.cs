/*
 * Asks a table to change its dealer with one IQ get sent to the table's JID, and reports the cost
 * or an error through two events. ChangeDealer must run while the task is still initial: it
 * records the table id and buy value and stores the built request in stanza_, which ProcessStart
 * sends once the task starts. HandleStanza claims the reply carrying id_, queues it so
 * ProcessResponse can finish, and parses it immediately to fire OnChangeDealerSuccess or
 * OnChangeDealerError. A 30-second timeout fires the error event with the stored table id and buy
 * value.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

namespace NordaVel.Tasks
{
	public class GameChangeDealerTask : XmppTask
	{
		public event EventHandler<GenericEventArgs2<string, string>> OnChangeDealerSuccess;
		public event EventHandler<GenericEventArgs3<string, string, string>> OnChangeDealerError;

		protected static readonly String NS_MELVIZO_CHANGE_DEALER = "game:iq:changedealer";

		protected static readonly QName QN_MELVIZO_CHANGE_DEALER_QUERY = new QName (true, NS_MELVIZO_CHANGE_DEALER, "query");
		protected static readonly QName QN_MELVIZO_CHANGE_DEALER_ERROR = new QName (true, NS_MELVIZO_CHANGE_DEALER, "error");
		protected static readonly QName QN_MELVIZO_CHANGE_DEALER_COST = new QName (true, NS_MELVIZO_CHANGE_DEALER, "cost");
		protected static readonly QName QN_MELVIZO_CHANGE_DEALER_INDEX = new QName (true, NS_MELVIZO_CHANGE_DEALER, "index");

		protected static int nextId_ = 0;
		private string id_;
		private XmlElement stanza_;
		/// <summary>
		/// Not sent in the request; it is only echoed back in error events, including the timeout
		/// one.
		/// </summary>
		private string buyValue_;
		/// <summary>
		/// Used only by OnTimeout; replies take the table id from their from attribute instead.
		/// </summary>
		private string tableId_;

		public GameChangeDealerTask(Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			this.OnChangeDealerSuccess = null;
			this.OnChangeDealerError = null;
		}

		public XmppReturnStatus ChangeDealer (string tableId, string buyValue, int index)
		{
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			buyValue_ = buyValue;
			tableId_ = tableId;

			id_ = NextId (); //this will be the value in the message id
			XmlElement iq = MakeIq (XmppConstants.STR_GET, new Jid (tableId), id_);
			XmlElement queryTag = new XmlElement(QN_MELVIZO_CHANGE_DEALER_QUERY, true);

			// Only a positive index is sent, while 0 or a negative value omits the element. For
			// example, index 2 adds an index element with text "2" inside query.
			if (index > 0)
			{
				XmlElement indexElement = new XmlElement (QN_MELVIZO_CHANGE_DEALER_INDEX,true);
				indexElement.AddText (index.ToString ());
				queryTag.AddElement (indexElement);
			}

			iq.AddElement(queryTag);

			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState OnTimeout ()
		{
			FireChangeDealerError (tableId_, buyValue_, "Task timeout!!");
			return base.OnTimeout ();
		}

		protected string NextId ()
		{
			// The first call gives "GameChangeDealerTask0"; the static counter is shared by all
			// instances.
			return "GameChangeDealerTask" + nextId_++;
		}

		protected override TaskState ProcessStart ()
		{
			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return TaskState.STATE_ERROR;
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse ()
		{
			XmlElement response = NextStanza ();
			if (response == null)
				return TaskState.STATE_BLOCKED;
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			Jid expectedSender = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary (stanza, expectedSender, id_))
				return false;
			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// The bare JID drops any resource part after the slash, so both events report the
			// table without a resource.
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			string tableId = from.BareJid.Str ();

			// Any type other than result is an error; its text comes from an error element
			// directly under the IQ, or is empty if there is none.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				string error = string.Empty;
				XmlElement errEl = stanza.FirstNamed (QN_MELVIZO_CHANGE_DEALER_ERROR);
				if (errEl != null)
					error = errEl.BodyText ();
				FireChangeDealerError (tableId, buyValue_, error);
			}
			else 
			{
				//we have an result
				XmlElement queryResult = stanza.FirstNamed (QN_MELVIZO_CHANGE_DEALER_QUERY);
				// A result without a query fires no event. A missing cost element is reported as
				// "0".
				if (queryResult != null) {
					string buyIn = "0";
					XmlElement buyInEl = queryResult.FirstNamed (QN_MELVIZO_CHANGE_DEALER_COST);
					if (buyInEl != null)
						buyIn = buyInEl.BodyText ();
				
					FireChangeDealerSuccess(tableId, buyIn); 
				}
			}	
		}

		protected virtual void FireChangeDealerSuccess(string tableid, string cost)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = this.OnChangeDealerSuccess;
			if (handler != null)
				handler (this, new GenericEventArgs2<string, string> (tableid, cost));
		}

		protected virtual void FireChangeDealerError(string tableid, string buyValue_, string error)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = this.OnChangeDealerError;
			if (handler != null)
				handler (this, new GenericEventArgs3<string, string, string> (tableid, buyValue_, error));
		}

	}
}
