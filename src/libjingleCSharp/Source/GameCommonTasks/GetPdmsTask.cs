/*
 * Requests a list of PDM entries from a server with an IQ get and turns the reply into
 * GetPdmDataStruct items, which are delivered through events. GetPdms must run while the task is
 * in its initial state to build the request, and ProcessStart then sends it. HandleStanza matches
 * the reply by id from any sender, queues it and parses it at once; ProcessResponse then finishes
 * the task. The parse and fire methods are virtual, so a subclass can change how replies are read
 * or reported. A 30-second timeout fires the error event.
 */
namespace libjingleCSharp.Source.GameCommonTasks
{
	using System;
	using System.Collections.Generic;

	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.XMLLite;
	using libjingleCSharp.Interfaces.XMLLite;
	using NordaVel.Structs;
	using TalkEventArgs = libjingleCSharp.Source.talk_base.TalkEventArgs;

	public class GetPdmsTask : XmppTask
	{
		protected static readonly string NS_NORDAVEL_PDMS = "game:iq:pdm";
		protected static readonly QName QN_NORDAVEL_PDMS_QUERY = new QName(true, NS_NORDAVEL_PDMS, "query");
		protected static readonly QName QN_NORDAVEL_PDMS_PDM = new QName(true, NS_NORDAVEL_PDMS, "pdm");
		protected static readonly QName QN_NORDAVEL_PDMS_MESSAGE = new QName(true, NS_NORDAVEL_PDMS, "msg");
		protected static readonly QName QN_NORDAVEL_PDMS_ID = new QName(true, NS_NORDAVEL_PDMS, "id");
		private string id_;
		/// <summary>
		/// Static counter shared by all instances, giving ids "GetPdmsTask0", "GetPdmsTask1" and so
		/// on.
		/// </summary>
		private static int next_id = 0;
		private XmlElement stanza_ = null;

		public event EventHandler<TalkEventArgs.GenericEventArgs1<String>> OnGetPdmsError;
		public event EventHandler<TalkEventArgs.GenericEventArgs1<List<GetPdmDataStruct>>> OnGetPdmsSuccess;

		public GetPdmsTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Only the task state is checked. The request is an IQ get holding an empty query element.
		/// </summary>
		public XmppReturnStatus GetPdms(Jid server)
		{
			if (GetState() != Task.TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			id_ = NextId();
			XmlElement stanza_iq = MakeIq(XmppConstants.STR_GET, server, id_);
			XmlElement element_query = new XmlElement(QN_NORDAVEL_PDMS_QUERY, true);
			stanza_iq.AddElement(element_query);
			stanza_ = stanza_iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		private string NextId()
		{
			return "GetPdmsTask" + next_id++;
		}

		protected override Task.TaskState OnTimeout()
		{
			string error = "GetPdmsTask Task timeout.";
			FireGetPdmsErrorEvent(error);
			return base.OnTimeout();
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

			return Task.TaskState.STATE_DONE;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			Jid toJid = XmppConstants.JID_EMPTY;
			// JID_EMPTY lets the reply come from any sender; only the IQ response type and id_
			// must match.
			if (!MatchResponseIqFromArbitrary(stanza, toJid, id_))
			{
				return false;
			}

			// Queuing unblocks ProcessResponse, which completes the task without looking at the
			// reply again.
			this.QueueStanza(stanza);
			ParseResponse(stanza);

			return true;
		}

		protected virtual void ParseResponse(XmlElement stanza)
		{
			// A reply whose type is not result fires the error event with a fixed message.
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				FireGetPdmsErrorEvent("Error in retrieving Pdms..!!");
				return;
			}
			else
			{
				List<GetPdmDataStruct> gpds = new List<GetPdmDataStruct>();

				XmlElement element_query = stanza.FirstNamed(QN_NORDAVEL_PDMS_QUERY);
				// A result without a query element fires neither event, though the task still
				// completes.
				if(element_query != null)
				{
					XmlElement element_pdm = element_query.FirstNamed(QN_NORDAVEL_PDMS_PDM);
					// Position of the current pdm element, counted from 1, used to fill in a
					// missing msg or id. For example, a second pdm lacking both gets msg "pdmMsg2"
					// and Id "2".
					int tempId = 1;

					while (element_pdm != null)
					{
						GetPdmDataStruct data = new GetPdmDataStruct();
						XmlElement element_message = element_pdm.FirstNamed(QN_NORDAVEL_PDMS_MESSAGE);
						if (element_message != null)
						{
							data.msg = element_message.BodyText();
						}
						else
						{
							data.msg = "pdmMsg" + tempId;
						}

						XmlElement element_id = element_pdm.FirstNamed(QN_NORDAVEL_PDMS_ID);
						if (element_id != null)
						{
							data.Id = element_id.BodyText();
						}
						else
						{
							data.Id = tempId.ToString();
						}

						element_pdm = element_pdm.NextNamed(QN_NORDAVEL_PDMS_PDM);
						gpds.Add(data);
						tempId++;
					}
					FireGetPdmsSuccessEvent(gpds);
				}
			}
		}

		protected virtual void FireGetPdmsSuccessEvent(List<GetPdmDataStruct> gps)
		{
			if (OnGetPdmsSuccess != null)
			{
				OnGetPdmsSuccess(this, new TalkEventArgs.GenericEventArgs1<List<GetPdmDataStruct>>(gps));
			}
		}

		protected virtual void FireGetPdmsErrorEvent(String error)
		{
			if (OnGetPdmsError != null)
			{
				OnGetPdmsError(this, new TalkEventArgs.GenericEventArgs1<string>(error));
			}
		}
	}
}
