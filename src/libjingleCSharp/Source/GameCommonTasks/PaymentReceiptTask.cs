/*
 * Reports an in-app purchase receipt to the server with an IQ set and tells subscribers whether
 * the server accepted it. SendPaymentReceipt builds the request and remembers the product id. That
 * id is not sent, but it is handed back in every success and error event so a caller can tell
 * which purchase a result belongs to. Unlike the two other game tasks, HandleStanza here only
 * queues the matching reply and ProcessResponse does all the parsing. As a result, events fire
 * while the task processes its response. A 30-second timeout also reports an error.
 */
namespace libjingleCSharp.Source.GameCommonTasks
{
	using System;
	using System.Text;
	using libjingleCSharp.Interfaces.XMLLite;
	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.XMLLite;
	using TalkEventArgs = libjingleCSharp.Source.talk_base.TalkEventArgs;

	public class PaymentReceiptTask : XmppTask
	{

		public event EventHandler<TalkEventArgs.GenericEventArgs1<String>> OnPaymentReceiptSuccess;
		public event EventHandler<TalkEventArgs.GenericEventArgs3<String, String, String>> OnPaymentReceiptError;
		protected static readonly string NS_PAYMENT = "melvizo:iq:payment";
		protected static readonly QName QN_PAYMENT_QUERY = new QName(true, NS_PAYMENT, "query");
		protected static readonly QName QN_PAYMENT_DEVICEID = new QName(true, NS_PAYMENT, "deviceid");
		protected static readonly QName QN_PAYMENT_PAYMENTTOKEN = new QName(true, NS_PAYMENT, "token");
		protected static readonly QName QN_PAYMENT_INAPPVERSION = new QName(true, NS_PAYMENT, "inappversion");
		protected static readonly QName QN_PAYMENT_SIGNATURE = new QName(true, NS_PAYMENT, "signature");
		/// <summary>
		/// The error code is read as an attribute with no namespace on the error element.
		/// </summary>
		protected static readonly QName QN_PAYMENT_ERROR_CODE = new QName(true, string.Empty, "code");
		protected static readonly QName QN_PAYMENT_PAYMENT_PLATFORM = new QName(true, NS_PAYMENT, "platform");

		private static int next_id = 0;
		private XmlElement stanza_;
		private string id_;
		/// <summary>
		/// Product id of the purchase being reported, kept only so it can be passed back in events.
		/// </summary>
		private string productId_;

		public PaymentReceiptTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Clearing both subscriber lists before the base teardown means this task can no longer
		/// invoke handlers afterwards.
		/// </summary>
		public override void Destructor()
		{

			OnPaymentReceiptSuccess = null;
			OnPaymentReceiptError = null;
			base.Destructor();
		}

		/// <summary>
		/// Returns BADSTATE and builds nothing unless the task is still in its initial state.
		/// productId is recorded but is not part of the request.
		/// </summary>
		public XmppReturnStatus SendPaymentReceipt(Jid server, string deviceId, string platform, string productId, string purchaseToken, string version, string signature)
		{
			if (GetState() != Task.TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();
			productId_ = productId;
			//construct stanza
			XmlElement stanza_iq = MakeIq(XmppConstants.STR_SET, server, id_);
			XmlElement element_query = new XmlElement(QN_PAYMENT_QUERY, true);

			XmlElement element_device_id = new XmlElement(QN_PAYMENT_DEVICEID);
			element_device_id.AddText(deviceId);

			XmlElement element_platform = new XmlElement(QN_PAYMENT_PAYMENT_PLATFORM);
			element_platform.AddText(platform);

			XmlElement element_payment_token = new XmlElement(QN_PAYMENT_PAYMENTTOKEN);
			element_payment_token.AddText(purchaseToken);

			// The query's children go out in the order deviceid, platform, token, inappversion,
			// signature.
			element_query.AddElement(element_device_id);
			element_query.AddElement(element_platform);
			element_query.AddElement(element_payment_token);


			XmlElement element_in_app_version = new XmlElement(QN_PAYMENT_INAPPVERSION);
			element_in_app_version.AddText(version);

			XmlElement element_signature = new XmlElement(QN_PAYMENT_SIGNATURE);
			element_signature.AddText(signature);

			element_query.AddElement(element_in_app_version);
			element_query.AddElement(element_signature);

			stanza_iq.AddElement(element_query);
			stanza_ = stanza_iq;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public string NextId()
		{
			StringBuilder sb = new StringBuilder("PaymentRecieptTask");
			sb.Append(next_id++);
			return sb.ToString();
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			Jid toJid = XmppConstants.JID_EMPTY;
			// The reply may come from any sender; it is matched only as an IQ response carrying
			// id_.
			if (!MatchResponseIqFromArbitrary(stanza, toJid, id_))
			{
				return false;
			}

			this.QueueStanza(stanza);
			return true;
		}

		protected override Task.TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return Task.TaskState.STATE_ERROR;
			}
			return Task.TaskState.STATE_RESPONSE;
		}

		protected override Task.TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				return Task.TaskState.STATE_BLOCKED;
			}

			string type = stanza.Attr(XmppConstants.QN_TYPE);

			// Anything but a result counts as a failure. The message defaults to "Payment receipt
			// error" and is replaced by the error element's body text when that text is non-empty.
			// The code stays null unless the error element has a code attribute. In every case the
			// task ends in DONE, not ERROR.
			if (!type.Equals(XmppConstants.STR_RESULT))
			{
				string error = "Payment receipt error";
				string error_code = null;

				XmlElement element_error = stanza.FirstNamed(XmppConstants.QN_ERROR);
				if (element_error != null)
				{
					if (element_error.HasAttr(QN_PAYMENT_ERROR_CODE))
					{
						error_code = element_error.Attr(QN_PAYMENT_ERROR_CODE);
					}
					error = string.IsNullOrEmpty(element_error.BodyText()) ? error : element_error.BodyText();
				}

				this.firePaymentErrorEvent(productId_, error, error_code);
				return Task.TaskState.STATE_DONE;
			}


			XmlElement element_query = stanza.FirstNamed(QN_PAYMENT_QUERY);

			// A result with no query element fires no event but still completes the task.
			if (element_query != null)
			{
				firePaymentSuccessEvent(productId_);
			}

			return Task.TaskState.STATE_DONE;
		}

		protected override Task.TaskState OnTimeout()
		{
			// A timeout passes an empty string as the code, whereas an error reply without a code
			// attribute passes null.
			firePaymentErrorEvent(productId_, "Task timeout!!", string.Empty);
			return base.OnTimeout();
		}

		private void firePaymentSuccessEvent(String productId)
		{
			if (OnPaymentReceiptSuccess != null)
			{
				OnPaymentReceiptSuccess(this, new TalkEventArgs.GenericEventArgs1<string>(productId));
			}
		}

		private void firePaymentErrorEvent(String productId, string error, string errorCode)
		{
			if (OnPaymentReceiptError != null)
			{
				OnPaymentReceiptError(this, new TalkEventArgs.GenericEventArgs3<string, string, string>(productId, error, errorCode));
			}
		}
	}
}
