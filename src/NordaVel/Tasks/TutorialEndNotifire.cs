/*
 * Asks the server once, with an IQ get carrying an empty end-tutorial query, and reports the reply
 * as a string through a success or an error event. GetTutorialEnd must be called in the initial
 * state to build the request, and ProcessStart sends it. HandleStanza accepts only the reply whose
 * id matches, queues it so ProcessResponse can finish the task, and parses it immediately. A
 * 30-second timeout raises the error event with an empty message.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using System.Text;
using NordaVel.Structs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class TutorialEndNotifire : XmppTask
	{
		protected static readonly string NS_MELVIZO_END_TUTORIAL = "cryl:iq:endtutorial";
		protected static readonly QName QN_MELVIZO_END_TUTORIAL_QUERY = new QName(true, NS_MELVIZO_END_TUTORIAL, "query");
		protected static readonly QName QN_MELVIZO_END_TUTORIAL_ERROR = new QName(true, NS_MELVIZO_END_TUTORIAL, "error");
		
		public event EventHandler<GenericEventArgs1<string>> OnToutorialEndSuccess;
		public event EventHandler<GenericEventArgs1<string>> OnToutorialEndError;

		private string id_;
		private XmlElement stanza_;
		/// <summary>
		/// Shared across instances, giving ids "ToutorialEndNotifire0", "ToutorialEndNotifire1" and
		/// so on.
		/// </summary>
		protected static int next_id = 0;

		public TutorialEndNotifire (Task parent)
			: base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			OnToutorialEndSuccess = null;
			OnToutorialEndError = null;
		}

		public XmppReturnStatus GetTutorialEnd(Jid server)
		{
			// The built stanza is stored for ProcessStart, so a call made after the task has
			// started is refused instead of replacing a request already in flight.
			if(GetState() != Task.TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			id_ = NextId();				
			XmlElement iq = MakeIq(XmppConstants.STR_GET, server, id_);
			XmlElement queryElement = new XmlElement(QN_MELVIZO_END_TUTORIAL_QUERY, true);
			iq.AddElement(queryElement);
			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected virtual string NextId()
		{
			StringBuilder sb = new StringBuilder("ToutorialEndNotifire");
			sb.Append(next_id++);
			return sb.ToString();
		}

		protected override Task.TaskState OnTimeout ()
		{			
			FireToutorialEndError(String.Empty);
			return base.OnTimeout ();
		}

		protected override Task.TaskState ProcessStart ()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return Task.TaskState.STATE_ERROR;
			return Task.TaskState.STATE_RESPONSE;
		}

		protected override Task.TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return Task.TaskState.STATE_BLOCKED;
			// The reply was already parsed in HandleStanza; this step only consumes it and
			// completes the task.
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
			if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string error;
				// The error text comes from the error child in this namespace when there is one,
				// and otherwise from a fixed fallback message.
				XmlElement xmlElementError = stanza.FirstNamed(QN_MELVIZO_END_TUTORIAL_ERROR);
				if (xmlElementError != null)
				{
					error = xmlElementError.BodyText();
				}
				else{
					error = "Can't retrive from server.";
				}
				FireToutorialEndError(error);
			}
			else
			{
				XmlElement mItemElement = stanza.FirstNamed(QN_MELVIZO_END_TUTORIAL_QUERY);
				// A result without the query child raises no event; when the child is present, the
				// success event carries the literal "success".
				if(mItemElement != null)
				{
					FireToutorialEndSuccess("success");
				}
			}
		}

		protected virtual void FireToutorialEndSuccess(string data)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnToutorialEndSuccess;
			if(handler != null)
			{
				handler(this, new GenericEventArgs1<string>(data));
			}
		}

		protected virtual void FireToutorialEndError(string str)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnToutorialEndError;
			if (handler != null)
			{
				handler(this, new GenericEventArgs1<string>(str));
			}
		}
	}
}
