/*
 * Blocks or unblocks a player at a table with one IQ set addressed to the table's JID, and reports
 * the outcome as GameChatActionStruct values through two events. PerformAction must be called
 * while the task is still initial; it stores the request in stanza_, which ProcessStart sends once
 * the task runs. HandleStanza claims the reply carrying id_, queues it so ProcessResponse can
 * complete, and parses it at once to fire OnChatActionSuccess or OnChatActionError. The success
 * data is rebuilt from the reply, not from the request.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using System.Text;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	public class GameChatActionsTask : XmppTask
	{
		public event EventHandler<GenericEventArgs1<GameChatActionStruct>> OnChatActionSuccess;
		public event EventHandler<GenericEventArgs1<GameChatActionStruct>> OnChatActionError;

		protected static readonly String NS_MELVIZO_CHAT_ACTION = "game:iq:chatactions";

		protected static readonly QName QN_MELVIZO_CHAT_ACTION_QUERY = new QName (true, NS_MELVIZO_CHAT_ACTION, "query");
		protected static readonly QName QN_MELVIZO_CHAT_ACTION_ERROR = new QName (true, NS_MELVIZO_CHAT_ACTION, "error");
		protected static readonly QName QN_MELVIZO_CHAT_ACTION_TABLEID = new QName (true, NS_MELVIZO_CHAT_ACTION, "tableid");
		protected static readonly QName QN_MELVIZO_CHAT_ACTION_PLAYERID = new QName (true, NS_MELVIZO_CHAT_ACTION, "playerid");
		protected static readonly QName QN_MELVIZO_CHAT_ACTION_BLOCK = new QName (true, NS_MELVIZO_CHAT_ACTION, "block");
		protected static readonly QName QN_MELVIZO_CHAT_ACTION_UNBLOCK = new QName (true, NS_MELVIZO_CHAT_ACTION, "unblock");

		/// <summary>
		/// Compared exactly and case-sensitively in PerformAction, and reported back as m_action on
		/// success.
		/// </summary>
		protected static readonly string BLOCK = "block";
		protected static readonly string UNBLOCK = "unblock";

		/// <summary>
		/// Static, so ids keep counting up across every instance of this class.
		/// </summary>
		private static int nextId_ = 0;
		private string id_;
		private XmlElement stanza_;

		public GameChatActionsTask(Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			this.OnChatActionSuccess = null;
			this.OnChatActionError = null;
		}

		public XmppReturnStatus PerformAction (string tableId, string playerId, string action)
		{
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			id_ = NextId (); //this will be the value in the message id
			// A set IQ, addressed to whatever table JID the caller passes.
			XmlElement iq = MakeIq ("set", new Jid (tableId), id_);

			XmlElement QueryTag  = new XmlElement (QN_MELVIZO_CHAT_ACTION_QUERY, true);

			XmlElement playerIdElement  = new XmlElement (QN_MELVIZO_CHAT_ACTION_PLAYERID);
			playerIdElement.SetBodyText(playerId);
			QueryTag.AddElement (playerIdElement);

			// Only the exact strings "block" or "unblock" add a marker element. Any other value,
			// such as "Block", sends a query holding only playerid.
			if (action.Equals (BLOCK)) 
			{
				XmlElement BlockTag  = new XmlElement (QN_MELVIZO_CHAT_ACTION_BLOCK);
				QueryTag.AddElement (BlockTag);
			}
			else if (action.Equals (UNBLOCK)){
				XmlElement UnblockTag  = new XmlElement (QN_MELVIZO_CHAT_ACTION_UNBLOCK);
				QueryTag.AddElement (UnblockTag);
			}
			iq.AddElement (QueryTag);

			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;

		}

		protected string NextId ()
		{
			// Ids run "GameChatActionsTask0", "GameChatActionsTask1", and so on across all
			// instances.
			StringBuilder id = new StringBuilder ("GameChatActionsTask");
			id.Append (nextId_++);
			return id.ToString ();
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
			// The table id is the bare form of the reply's from JID, without a resource.
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			string tableId = from.BareJid.Str ();

			// Any non-result type fires the error event with m_error always empty, and m_playerId
			// and m_action left at their defaults; the reply is not inspected further.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				string error = string.Empty;
				GameChatActionStruct gcas = new GameChatActionStruct();
				gcas.m_tableId = tableId;
				gcas.m_error = error;
				FireChatActionError (gcas);
			}
			else 
			{
				//we have an result
				XmlElement queryResult = stanza.FirstNamed (QN_MELVIZO_CHAT_ACTION_QUERY);
				// A result with no query fires no event.
				if (queryResult != null) {

					GameChatActionStruct gcas = new GameChatActionStruct();
					gcas.m_tableId = tableId;

					XmlElement playerIdEl = queryResult.FirstNamed (QN_MELVIZO_CHAT_ACTION_PLAYERID);
					if (playerIdEl != null)
						gcas.m_playerId = playerIdEl.BodyText ();

					// If a reply carries both block and unblock, the later check wins and m_action
					// is "unblock"; with neither, m_action keeps its default.
					XmlElement Block = queryResult.FirstNamed (QN_MELVIZO_CHAT_ACTION_BLOCK);
					if (Block != null)
						gcas.m_action = BLOCK;
					
					XmlElement Unblock = queryResult.FirstNamed (QN_MELVIZO_CHAT_ACTION_UNBLOCK);
					if (Unblock != null)
						gcas.m_action = UNBLOCK;

					FireChatActionSuccess(gcas);
				}
			}	
		}

		protected virtual void FireChatActionError(GameChatActionStruct gcas)
		{
			EventHandler<GenericEventArgs1<GameChatActionStruct>> handler = this.OnChatActionError;
			if (handler != null)
				handler (this, new GenericEventArgs1<GameChatActionStruct> (gcas));
		}

		protected virtual void FireChatActionSuccess(GameChatActionStruct gcas)
		{
			// The local copy keeps the invoke valid if a listener unsubscribes between the check
			// and the call.
			EventHandler<GenericEventArgs1<GameChatActionStruct>> handler = this.OnChatActionSuccess;
			if (handler != null)
				handler (this, new GenericEventArgs1<GameChatActionStruct> (gcas));
		}
	}
}
