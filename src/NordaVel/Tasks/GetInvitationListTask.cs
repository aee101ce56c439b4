/*
 * Runs one XMPP request for the invitation list: GetInvitationList builds the IQ get, the start
 * step sends it, HandleStanza queues the matching reply and ProcessResponse parses it into
 * GameInvitationData objects. A reply raises either the success event with the parsed, sorted list
 * or the error event with a message, and a timeout raises the error event. GetInvitationList must
 * run before the task starts, since the start step sends the stanza it stores.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	/// <summary>
	/// Asks the game server for the table invitations waiting for the player. The result's query
	/// holds one invitation per waiting challenge; a result without a query is an empty list.
	/// </summary>
	public class GetInvitationListTask : XmppTask
	{
		protected static readonly string NS_MELVIZO_INVITATIONLIST = "cryl:iq:invitationlist";
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_QUERY = new QName (true, NS_MELVIZO_INVITATIONLIST, "query");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_INVITATION = new QName (true, NS_MELVIZO_INVITATIONLIST, "invitation");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_TABLEID = new QName (true, NS_MELVIZO_INVITATIONLIST, "tableid");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_SENDER = new QName (true, NS_MELVIZO_INVITATIONLIST, "sender");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_NAME = new QName (true, NS_MELVIZO_INVITATIONLIST, "name");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_TABLETYPE = new QName (true, NS_MELVIZO_INVITATIONLIST, "tabletype");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_TIME = new QName (true, NS_MELVIZO_INVITATIONLIST, "time");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_BOOTVALUE = new QName (true, NS_MELVIZO_INVITATIONLIST, "bootvalue");
		protected static readonly QName QN_MELVIZO_INVITATIONLIST_ERROR = new QName (true, NS_MELVIZO_INVITATIONLIST, "error");
		/// <summary>
		/// Shared by all instances; each request takes the next value, so ids run
		/// GetInvitationListTask0, GetInvitationListTask1 and so on, and the reply is matched on
		/// this id.
		/// </summary>
		protected static int next_id = 0;

		public event EventHandler<GenericEventArgs1<List<GameInvitationData>>> OnGetInvitationListSuccess;
		public event EventHandler<GenericEventArgs1<string>> OnGetInvitationListError;

		Jid server_;
		string id_;
		XmlElement stanza_;

		public GetInvitationListTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// After 30 seconds without a reply, OnTimeout raises the error event.
			set_timeout_seconds (30);
		}

		public XmppReturnStatus GetInvitationList (Jid server)
		{
			server_ = server;
			id_ = "GetInvitationListTask" + next_id++;
			stanza_ = MakeIq (XmppConstants.STR_GET, server, id_);
			stanza_.AddElement (new XmlElement (QN_MELVIZO_INVITATIONLIST_QUERY, true));
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState OnTimeout ()
		{
			FireError ("GetInvitationList task timeout");
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send ends the task in the error state without raising either event.
			return SendStanza (stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				// No reply queued yet: block until HandleStanza queues one.
				return TaskState.STATE_BLOCKED;
			}
			// Any type other than result is a failure; the message comes from the error element
			// when the reply has one, else a fixed text.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				XmlElement error = stanza.FirstNamed (QN_MELVIZO_INVITATIONLIST_ERROR);
				FireError (error != null ? error.BodyText () : "Error occured");
				return TaskState.STATE_DONE;
			}
			List<GameInvitationData> list = new List<GameInvitationData> ();
			XmlElement query = stanza.FirstNamed (QN_MELVIZO_INVITATIONLIST_QUERY);
			// A result without a query leaves item null, so the loop is skipped and an empty list
			// is reported as success.
			XmlElement item = query != null ? query.FirstNamed (QN_MELVIZO_INVITATIONLIST_INVITATION) : null;
			for (; item != null; item = item.NextNamed (QN_MELVIZO_INVITATIONLIST_INVITATION)) {
				GameInvitationData data = new GameInvitationData (new Jid (item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_TABLEID)));
				data.Sender = new Jid (item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_SENDER));
				data.SenderName = item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_NAME);
				data.TableType = item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_TABLETYPE);
				long value;
				// TryParse sets value to 0 when the text is missing or not a number, so a bad time
				// reads 0; the next TryParse overwrites value, so the time never carries into
				// BootValue.
				long.TryParse (item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_TIME), out value);
				data.Time = value;
				long.TryParse (item.FirstNamedBodyText (QN_MELVIZO_INVITATIONLIST_BOOTVALUE), out value);
				data.BootValue = value;
				list.Add (data);
			}
			// Orders by GameInvitationData's own comparison.
			list.Sort ();
			var handler = OnGetInvitationListSuccess;
			if (handler != null) {
				handler (this, new GenericEventArgs1<List<GameInvitationData>> (list));
			}
			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// Claims only the reply whose sender and id match this request; other stanzas are left
			// for other handlers.
			if (!MatchResponseIqFromArbitrary (stanza, server_, id_)) {
				return false;
			}
			QueueStanza (stanza);
			return true;
		}

		void FireError (string error)
		{
			var handler = OnGetInvitationListError;
			if (handler != null) {
				handler (this, new GenericEventArgs1<string> (error));
			}
		}
	}
}
