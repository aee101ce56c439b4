/*
 * Builds an XMPP "set" IQ that is sent to a table's JID and carries a chosen variation name,
 * platform and version, then waits for the reply that carries the same id. The caller first
 * invokes requestSelectedVariation while the task is still in its initial state, which stores the
 * stanza. The task runner then calls ProcessStart to send it. HandleStanza accepts only the
 * matching reply, queues it and calls Signal, which raises the success event with the replying
 * table's bare JID or the error event with the server's error text. ProcessResponse then finishes
 * the task, and a 30 second timeout raises the error event instead.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;

namespace NordaVel.Tasks
{
	// A task to send the selected game variation of a table to server.
	internal class VariationModeSelectionTask : XmppTask
	{
		/// <summary>
		/// Namespace shared by the query element and all of its children, so every element in the
		/// request and the error reply is qualified by it.
		/// </summary>
		private static readonly string NS_MELVIZO_SELECTED_VARIATION =
			"cryl:iq:selectedvariation";
		
		private static readonly QName QN_MELVIZO_SELECTED_VARIATION_QUERY =
			new QName(true, NS_MELVIZO_SELECTED_VARIATION, "query");

		private static readonly QName QN_MELVIZO_SELECTED_VARIATION_ERROR =
			new QName(true, NS_MELVIZO_SELECTED_VARIATION, "error");

		private static readonly QName QN_MELVIZO_SELECTED_VARIATION_NAME =
			new QName(true, NS_MELVIZO_SELECTED_VARIATION, "selectedvariation");

		private static readonly QName QN_MELVIZO_SELECTED_VARIATION_PLATFORM =
			new QName(true, NS_MELVIZO_SELECTED_VARIATION, "platform");

		private static readonly QName QN_MELVIZO_SELECTED_VARIATION_VERSION =
			new QName(true, NS_MELVIZO_SELECTED_VARIATION, "version");

		public event EventHandler<TalkEventArgs.GenericEventArgs1<string>> OnVariationModeSelectionSuccess;
		public event EventHandler<TalkEventArgs.GenericEventArgs1<string>> OnVariationModeSelectionError;

		public VariationModeSelectionTask(Task parent)
			:base(parent, HandlerLevel.HL_SINGLE)
		{
			// If no matching reply arrives within 30 seconds, OnTimeout runs and subscribers get
			// an error rather than waiting forever.
			set_timeout_seconds(30);
		}

		protected override Task.TaskState OnTimeout()
		{
			FireVariationModeSelectionError("VariationModeSelection task timeout");
			return base.OnTimeout();
		}

		// Create an iq to send
		public XmppReturnStatus requestSelectedVariation(string tableId, string variationName, string platform, string version)
		{
			// A task sends only one request, so after it has started this returns BADSTATE and
			// builds nothing.
			if (GetState() != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			// Kept so HandleStanza can match the reply to this request.
			id_ = NextId();
			// The IQ is addressed to the table itself, which is why the reply's sender yields the
			// table id in Signal.
			XmlElement stanza = MakeIq("set", new Jid(tableId),
												id_);

			XmlElement query = new XmlElement(QN_MELVIZO_SELECTED_VARIATION_QUERY, true);
			XmlElement variation = new XmlElement(QN_MELVIZO_SELECTED_VARIATION_NAME);
			variation.SetBodyText(variationName);
			query.AddElement(variation);

			XmlElement versionXml = new XmlElement(QN_MELVIZO_SELECTED_VARIATION_VERSION);
			versionXml.SetBodyText(version);

			XmlElement platformXml = new XmlElement(QN_MELVIZO_SELECTED_VARIATION_PLATFORM);
			platformXml.SetBodyText(platform);

			// Children end up in the order selectedvariation, platform, version: version is built
			// first but appended last.
			query.AddElement(platformXml);
			query.AddElement(versionXml);

			stanza.AddElement(query);

			// Only stored here; it is sent later, when the task runs ProcessStart.
			this.stanza_ = stanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		// To get the next IQ id
		private string NextId()
		{
			// The static counter is shared by every instance, so successive requests get ids such
			// as "VariationModeSelectionTask0", then "VariationModeSelectionTask1".
			return "VariationModeSelectionTask" + next_id++;
		}
	   
		// Start the process by sending current stanza
		protected override Task.TaskState ProcessStart()
		{
			// A send failure ends the task in the error state without raising the error event.
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return TaskState.STATE_ERROR;
			return TaskState.STATE_RESPONSE;
		}

		// Process the response of the server for the selected variation
		protected override Task.TaskState ProcessResponse()
		{
			// Stays blocked until HandleStanza queues the reply; the events have already been
			// raised by then, so this step only completes the task.
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;

			return TaskState.STATE_DONE;
		}

		// Handle the server response for the selected variation
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid expected = XmppConstants.JID_EMPTY;
			// Stanzas that do not match this request's id are reported as not handled.
			if (!MatchResponseIqFromArbitrary(stanza, expected, id_)) {
				return false;
			}

			// Queued before signalling so ProcessResponse finds it when the task wakes.
			QueueStanza(stanza);
			Signal(stanza);

			return true;
		}

		// Var to hold next id for IQ
		static int next_id = 0;

		// Vars to hold the XMPP stanza
		private XmlElement stanza_;
		private string id_;

		// Process the response received, extract the table id
		// and signal to upper layer whether the selection succeeded
		void Signal(XmlElement stanza)
		{
			Jid responseFrom	= new Jid(stanza.Attr(XmppConstants.QN_FROM));
			// The bare JID drops any resource, so a sender of "table@host/res" gives "table@host".
			string tableId = responseFrom.BareJid.Str();

			// Any type other than result raises the error event, with an empty message when the
			// reply has no error child.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				string error = string.Empty;
				if (stanza.FirstNamed(QN_MELVIZO_SELECTED_VARIATION_ERROR) != null)
					error = stanza.FirstNamed(QN_MELVIZO_SELECTED_VARIATION_ERROR).BodyText();

				FireVariationModeSelectionError(error);
			} else if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				FireVariationSelectionSuccess(tableId);
			}
		}

		protected virtual void FireVariationSelectionSuccess(string tableId)
		{
			// The handler is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot cause a null call.
			EventHandler<TalkEventArgs.GenericEventArgs1<string>> handler = OnVariationModeSelectionSuccess; 
			if (handler != null)
				handler(this, new TalkEventArgs.GenericEventArgs1<string>(tableId));
		}

		protected virtual void FireVariationModeSelectionError(string error)
		{
			EventHandler<TalkEventArgs.GenericEventArgs1<string>> handler = OnVariationModeSelectionError; 
			if (handler != null)
				handler(this, new TalkEventArgs.GenericEventArgs1<string>(error));
		}
	}
}
