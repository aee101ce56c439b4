/*
 * Runs a single get or set of a profile card as one iq exchange. SendGet or SetVcard must be
 * called while the task is still in its initial state; it records the request and builds the
 * stanza through Build and Add. Starting the task sends the stanza and waits. HandleStanza matches
 * the reply by id, raises the events at once and queues the reply so ProcessResponse can finish
 * the task. Whether get_ is set tells a get apart from a set.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.engine
{
	/// <summary>
	/// Gets a user's profile card from the game server or sets the player's own, in the namespace
	/// game:iq:vcard. Get: &lt;query&gt;&lt;user/&gt;&lt;hash/&gt;&lt;/query&gt;, answered with
	/// &lt;query&gt;&lt;hash/&gt;? &lt;photo&gt;base64&lt;/photo&gt;? &lt;url/&gt;?&lt;/query&gt; (VCardUpdated) or an
	/// error (VCardError, also on timeout). Set: &lt;query&gt;&lt;user/&gt;&lt;nick/&gt;&lt;/query&gt;; a result
	/// raises VCardSet.
	/// </summary>
	public class FriendsVcardTask : XmppTask
	{
		private static readonly string NS_VCARD = "game:iq:vcard";
		private static readonly QName QN_VCARD_QUERY = new QName(true, NS_VCARD, "query");
		private static readonly QName QN_VCARD_USER = new QName(true, NS_VCARD, "user");
		private static readonly QName QN_VCARD_HASH = new QName(true, NS_VCARD, "hash");
		private static readonly QName QN_VCARD_NICK = new QName(true, NS_VCARD, "nick");
		private static readonly QName QN_VCARD_PHOTO = new QName(true, NS_VCARD, "photo");
		private static readonly QName QN_VCARD_URL = new QName(true, NS_VCARD, "url");
		/// <summary>
		/// Shared by all instances, so each request gets a distinct id such as FriendsVcardTask0.
		/// </summary>
		private static int nextId_ = 0;
		private string id_;
		private XmlElement stanza_;
		/// <summary>
		/// Set only by SendGet. It carries the request's fields, is filled in from the reply, and
		/// is then handed to the events.
		/// </summary>
		private FriendVCardEventArgs get_;
		private VCardInfoStrt set_;

		public event EventHandler<FriendVCardEventArgs> VCardUpdated;
		public event EventHandler<FriendVCardEventArgs> VCardError;
		public event EventHandler<GenericEventArgs1<VCardInfoStrt>> VCardSet;

		public FriendsVcardTask(XmppClient client) : base(client, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		/// <summary>
		/// fbid is the user's jid; filepath is where the caller will store the picture.
		/// </summary>
		public XmppReturnStatus SendGet(Jid server, string fbid, string filepath, string hash, string domain)
		{
			if (GetState() != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			get_ = new FriendVCardEventArgs { FBId = fbid, Hash = hash, FileName = filepath };
			// Build also sets id_ and stanza_, so HandleStanza matches replies to this request.
			XmlElement query = Build(XmppConstants.STR_GET, server);
			Add(query, QN_VCARD_USER, fbid);
			Add(query, QN_VCARD_HASH, hash);
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public XmppReturnStatus SetVcard(Jid server, VCardInfoStrt info)
		{
			if (GetState() != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			set_ = info;
			XmlElement query = Build(XmppConstants.STR_SET, server);
			Add(query, QN_VCARD_USER, info.m_id);
			Add(query, QN_VCARD_NICK, info.m_nick);
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		private XmlElement Build(string type, Jid server)
		{
			// MakeIq leaves out the to attribute when server is null or prints as empty.
			id_ = "FriendsVcardTask" + nextId_++;
			stanza_ = MakeIq(type, server, id_);
			XmlElement query = new XmlElement(QN_VCARD_QUERY, true);
			stanza_.AddElement(query);
			return query;
		}

		private static void Add(XmlElement query, QName name, string text)
		{
			XmlElement e = new XmlElement(name);
			// A null or empty text leaves the element empty, because AddText skips it.
			e.SetBodyText(text);
			query.AddElement(e);
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			if (!MatchResponseIqFromArbitrary(stanza, XmppConstants.JID_EMPTY, id_))
				return false;
			QueueStanza(stanza);
			bool ok = stanza.Attr(XmppConstants.QN_TYPE) == XmppConstants.STR_RESULT;
			if (get_ == null)
			{
				// A set raises VCardSet only on a result; an error reply to a set raises no event.
				if (ok && VCardSet != null)
					VCardSet(this, new GenericEventArgs1<VCardInfoStrt>(set_));
				return true;
			}
			XmlElement query = stanza.FirstNamed(QN_VCARD_QUERY);
			// A result with no query still raises VCardUpdated, and get_ then still holds the hash
			// from the request.
			if (ok && query != null)
			{
				if (query.FirstNamed(QN_VCARD_HASH) != null)
					get_.Hash = query.FirstNamedBodyText(QN_VCARD_HASH);
				if (query.FirstNamed(QN_VCARD_PHOTO) != null)
					get_.image = Convert.FromBase64String(query.FirstNamedBodyText(QN_VCARD_PHOTO));
				if (query.FirstNamed(QN_VCARD_URL) != null)
					get_.Url = query.FirstNamedBodyText(QN_VCARD_URL);
			}
			EventHandler<FriendVCardEventArgs> handler = ok ? VCardUpdated : VCardError;
			if (handler != null)
				handler(this, get_);
			return true;
		}

		protected override TaskState ProcessStart()
		{
			return SendStanza(stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_RESPONSE : TaskState.STATE_ERROR;
		}

		protected override TaskState ProcessResponse()
		{
			return NextStanza() == null ? TaskState.STATE_BLOCKED : TaskState.STATE_DONE;
		}

		protected override TaskState OnTimeout()
		{
			// Only a pending get reports a timeout; no event is raised here for a set.
			if (get_ != null && VCardError != null)
				VCardError(this, get_);
			return base.OnTimeout();
		}

		public override void Destructor()
		{
			VCardUpdated = null;
			VCardError = null;
			VCardSet = null;
			base.Destructor();
		}
	}
}
