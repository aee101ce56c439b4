/*
 * Sends the device's push token in one set iq and ends when the matching reply arrives.
 * SendDeviceToken builds the stanza while the task is still in its initial state. Starting the
 * task sends it and moves to the response step. HandleStanza matches the reply, queues it and
 * raises the success or error event at once; ProcessResponse then takes the reply off the queue
 * and finishes the task.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.engine
{
	/// <summary>
	/// Registers the device's push token with the user's server:
	/// &lt;iq type="set"&gt;&lt;query xmlns="game:iq:devicetoken"&gt;&lt;token&gt;…&lt;/token&gt;&lt;/query&gt;&lt;/iq&gt;;
	/// a result raises DeviceTokenSuccess, anything else DeviceTokenError.
	/// </summary>
	public class DeviceTokenTask : XmppTask
	{
		private static readonly string NS_DEVICE_TOKEN = "game:iq:devicetoken";
		private static readonly QName QN_DEVICE_TOKEN_QUERY = new QName(true, NS_DEVICE_TOKEN, "query");
		private static readonly QName QN_DEVICE_TOKEN_TOKEN = new QName(true, NS_DEVICE_TOKEN, "token");
		/// <summary>
		/// Shared by every instance, so ids run DeviceTokenTask0, DeviceTokenTask1 and so on across
		/// tasks.
		/// </summary>
		private static int nextId_ = 0;
		private string id_;
		private XmlElement stanza_;

		public event EventHandler DeviceTokenSuccess;
		public event EventHandler DeviceTokenError;

		public DeviceTokenTask(XmppClient client) : base(client, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		public XmppReturnStatus SendDeviceToken(string token)
		{
			if (GetState() != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			id_ = "DeviceTokenTask" + nextId_++;
			stanza_ = MakeIq(XmppConstants.STR_SET, XmppConstants.JID_EMPTY, id_);
			XmlElement query = new XmlElement(QN_DEVICE_TOKEN_QUERY, true);
			XmlElement tokenElement = new XmlElement(QN_DEVICE_TOKEN_TOKEN);
			tokenElement.SetBodyText(token);
			query.AddElement(tokenElement);
			stanza_.AddElement(query);
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			// The reply is matched by id and reply type only; the sender is not checked.
			if (!MatchResponseIqFromArbitrary(stanza, XmppConstants.JID_EMPTY, id_))
				return false;
			QueueStanza(stanza);
			EventHandler handler = stanza.Attr(XmppConstants.QN_TYPE) == XmppConstants.STR_RESULT ? DeviceTokenSuccess : DeviceTokenError;
			if (handler != null)
				handler(this, EventArgs.Empty);
			return true;
		}

		protected override TaskState ProcessStart()
		{
			return SendStanza(stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		protected override TaskState ProcessResponse()
		{
			// The task stays blocked until QueueStanza wakes it. Any queued reply ends the task,
			// whether it is a result or an error.
			return NextStanza() == null ? TaskState.STATE_BLOCKED : TaskState.STATE_DONE;
		}

		public override void Destructor()
		{
			DeviceTokenSuccess = null;
			DeviceTokenError = null;
			base.Destructor();
		}
	}
}
