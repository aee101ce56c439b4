/*
 * Sends one tip request for a game table and reports the outcome through a success or an error
 * event. TipDealer must be called while the task is still in its initial state: it records the
 * table and amount and builds an IQ set stanza, which ProcessStart then sends. When a reply with
 * the matching id arrives, HandleStanza queues it for ProcessResponse, which completes the task,
 * and parses it at once to raise an event. If no reply comes within 30 seconds, OnTimeout raises
 * the error event instead.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using NordaVel.Structs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class TipDealerTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_TIP_DEALER = "game:iq:tipdealer";
		protected static readonly QName QN_MELVIZO_TIP_DEALER_QUERY = new QName(true, NS_MELVIZO_TIP_DEALER, "query");
		protected static readonly QName QN_MELVIZO_TIP_DEALER_ERROR = new QName(true, NS_MELVIZO_TIP_DEALER, "error");
		protected static readonly QName QN_MELVIZO_TIP_DEALER_TIP = new QName(true, NS_MELVIZO_TIP_DEALER, "tip");
		/// <summary>
		/// Static, so every instance shares the counter and consecutive requests get ids such as
		/// "TipDealerTask0" and then "TipDealerTask1".
		/// </summary>
		protected static int next_id = 0;
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerSuccess;
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerError;
		private string id_;
		private XmlElement stanza_;
		private string tipAmount_;
		private string tableID_;
		public TipDealerTask (Task parent)
			: base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			OnTipDealerSuccess = null;
			OnTipDealerError = null;
		}

		protected override Task.TaskState OnTimeout ()
		{
			string str = "Task timeout!!";
			GameDealerInfo gds = new GameDealerInfo();
			gds.m_tableId = tableID_;
			gds.m_error = str;
			gds.m_tipValue = tipAmount_;
			// Reports the timeout using the table and amount saved by TipDealer, then lets the
			// base class handle the timeout state.
			FireTipDealerError(gds);
			return base.OnTimeout ();
		}

		public XmppReturnStatus TipDealer(string tableId, string tipAmount)
		{
			// Once the task has started it cannot build a second request, so each tip needs a new
			// task.
			if(GetState() != Task.TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			tipAmount_ = tipAmount;
			tableID_ = tableId;

			id_ = NextId();				
			// The table id is used directly as the recipient Jid, giving an iq of type set that
			// holds a query with one tip child whose text is the amount.
			XmlElement iq = MakeIq(XmppConstants.STR_SET, new Jid(tableId), id_);
			XmlElement sendTipElement = new XmlElement(QN_MELVIZO_TIP_DEALER_QUERY, true);
			XmlElement tipValueElement = new XmlElement(QN_MELVIZO_TIP_DEALER_TIP, true);
			tipValueElement.SetBodyText(tipAmount);
			sendTipElement.AddElement(tipValueElement);
			iq.AddElement(sendTipElement);

			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected virtual string NextId()
		{
			return "TipDealerTask" + next_id++;
		}

		protected override Task.TaskState ProcessStart ()
		{
			// A failed send ends the task in the error state without raising either event.
			if (this.SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return Task.TaskState.STATE_ERROR;

			return Task.TaskState.STATE_RESPONSE;
		}

		protected override Task.TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return Task.TaskState.STATE_BLOCKED;

			// Parsing already happened in HandleStanza, so this step only waits for the queued
			// reply and then completes the task.
			return Task.TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			Jid j = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary(stanza, j,id_))
				return false;

			this.QueueStanza(stanza);

			ParseResponse(stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			Jid pn = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			// The bare Jid drops any resource, so a reply from "table@host/r" is reported as
			// "table@host".
			string userId = pn.BareJid.Str();
			if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string temp = String.Empty;
				GameDealerInfo gds = new GameDealerInfo();
				// Any type other than result, such as error, raises the error event with an empty
				// m_error.
				gds.m_tableId = userId;
				gds.m_error = temp;
				gds.m_tipValue = tipAmount_;
				FireTipDealerError(gds);
			}
			else
			{
				XmlElement mItemElement = stanza.FirstNamed(QN_MELVIZO_TIP_DEALER_QUERY);
				if(mItemElement != null)
				{
					// The reported tip value is the amount that was sent, not anything read from
					// the reply; a result with no query child raises no event.
					string tipValue = tipAmount_;
					GameDealerInfo gds = new GameDealerInfo();
					gds.m_tableId = userId;
					gds.m_tipValue = tipValue;
					FireTipDealerSuccess(gds);
				}
			}
		}

		protected virtual void FireTipDealerError(GameDealerInfo gds)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerError;
			if(handler != null)
			{
				handler(this, new GenericEventArgs1<GameDealerInfo>(gds));
			}
		}

		protected virtual void FireTipDealerSuccess(GameDealerInfo gds)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerSuccess;
			if (handler != null)
			{
				handler(this, new GenericEventArgs1<GameDealerInfo>(gds));
			}
		}
	}
}
