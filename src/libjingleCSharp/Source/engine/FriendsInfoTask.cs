/*
 * For as long as it runs, listens for friend-list pushes from the server and turns each one into a
 * list of FriendInfo. HandleStanza takes any set iq that holds the friends-info query and queues
 * it. ProcessStart handles one queued push per run: it reads every friend element, acknowledges
 * the push with an empty result, and then raises FriendsList. With nothing queued, it blocks until
 * QueueStanza wakes it.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.engine
{
	/// <summary>
	/// Long-lived listener for the friend list the server pushes:
	/// &lt;iq type="set"&gt;&lt;query xmlns="game:iq:friendsinfo"&gt;&lt;fresh/&gt;? &lt;friend&gt;name,
	/// fbid, jid, hash, status, gender, money&lt;/friend&gt;*&lt;/query&gt;&lt;/iq&gt;. Each push raises
	/// FriendsList (the friends, whether fresh was present) and is acknowledged.
	/// </summary>
	public class FriendsInfoTask : XmppTask
	{
		private static readonly string NS_FRIENDS_INFO = "game:iq:friendsinfo";
		private static readonly QName QN_FRIENDS_INFO_QUERY = new QName(true, NS_FRIENDS_INFO, "query");
		private static readonly QName QN_FRIENDS_INFO_FRESH = new QName(true, NS_FRIENDS_INFO, "fresh");
		private static readonly QName QN_FRIENDS_INFO_FRIEND = new QName(true, NS_FRIENDS_INFO, "friend");
		private static readonly QName QN_FRIENDS_INFO_NAME = new QName(true, NS_FRIENDS_INFO, "name");
		private static readonly QName QN_FRIENDS_INFO_FBID = new QName(true, NS_FRIENDS_INFO, "fbid");
		private static readonly QName QN_FRIENDS_INFO_JID = new QName(true, NS_FRIENDS_INFO, "jid");
		private static readonly QName QN_FRIENDS_INFO_HASH = new QName(true, NS_FRIENDS_INFO, "hash");
		private static readonly QName QN_FRIENDS_INFO_STATUS = new QName(true, NS_FRIENDS_INFO, "status");
		private static readonly QName QN_FRIENDS_INFO_GENDER = new QName(true, NS_FRIENDS_INFO, "gender");
		private static readonly QName QN_FRIENDS_INFO_MONEY = new QName(true, NS_FRIENDS_INFO, "money");

		public event EventHandler<GenericEventArgs2<List<FriendInfo>, bool>> FriendsList;

		public FriendsInfoTask(XmppClient client) : base(client, HandlerLevel.HL_TYPE)
		{
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			if (!MatchRequestIq(stanza, XmppConstants.STR_SET, QN_FRIENDS_INFO_QUERY))
				return false;
			QueueStanza(stanza);
			return true;
		}

		protected override TaskState ProcessStart()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;

			// This cannot be null, because HandleStanza queues only stanzas whose query child was
			// found.
			XmlElement query = stanza.FirstNamed(QN_FRIENDS_INFO_QUERY);
			List<FriendInfo> friends = new List<FriendInfo>();
			// NextNamed walks the friend's later siblings, so other elements placed between
			// friends are skipped.
			for (XmlElement f = query.FirstNamed(QN_FRIENDS_INFO_FRIEND); f != null; f = f.NextNamed(QN_FRIENDS_INFO_FRIEND))
			{
				// A missing child yields "" for that field, because FirstNamedBodyText returns ""
				// when no element is found.
				FriendInfo info = new FriendInfo(f.FirstNamedBodyText(QN_FRIENDS_INFO_NAME), f.FirstNamedBodyText(QN_FRIENDS_INFO_FBID),
					f.FirstNamedBodyText(QN_FRIENDS_INFO_JID), f.FirstNamedBodyText(QN_FRIENDS_INFO_HASH),
					f.FirstNamedBodyText(QN_FRIENDS_INFO_STATUS), f.FirstNamedBodyText(QN_FRIENDS_INFO_GENDER));
				info.SetMoney(f.FirstNamedBodyText(QN_FRIENDS_INFO_MONEY));
				friends.Add(info);
			}
			// The acknowledgement is sent before the event is raised, so it goes out even if a
			// handler throws.
			SendStanza(MakeIqResult(stanza));
			if (FriendsList != null)
				FriendsList(this, new GenericEventArgs2<List<FriendInfo>, bool>(friends, query.FirstNamed(QN_FRIENDS_INFO_FRESH) != null));
			// Goes back to the start step instead of ending, so each later push is handled the
			// same way.
			return TaskState.STATE_START;
		}
	}
}
