using System;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.engine
{
	public enum MessageReceivedType
	{
		CHAT_MESSAGE,
		CHAT_ERROR,
		BOT_MESSAGE,
		BOT_ERROR,
		GROUPCHAT_MESSAGE,
		SUBJECT_MESSAGE,
		SUBJECT_BODY_MESSAGE,
		PUBLIC_MESSAGE
	}

	/// <summary>
	/// Another game advertised to the player.
	/// </summary>
	public class PromotionalGame
	{
		public PromotionalGame(string name, string imageUrl, string appLink)
		{
			Name = name;
			ImageUrl = imageUrl;
		}

		public string Name { get; private set; }

		public string ImageUrl { get; private set; }
	}

	/// <summary>
	/// A chat message (or stats request) handed to the messaging thread.
	/// </summary>
	public class MessageSend
	{
		public Jid jid;
		public string nick;
		public string str;
	}

	public class MessageSyncronize
	{
		public Jid jid;
		public bool sync;
	}

	/// <summary>
	/// Licence details; Jabber only wraps it, nothing is sent.
	/// </summary>
	public class MessageLicenceInfo
	{
	}

	/// <summary>
	/// A profile card: whose (m_id, m_mine), the nick and the local image path.
	/// </summary>
	public struct VCardInfoStrt
	{
		public bool m_mine;
		public string m_id;
		public string m_nick;
		public string m_imagePath;
	}

	/// <summary>
	/// Named by a roster handler that nothing raises.
	/// </summary>
	public enum RosterOutType
	{
	}

	/// <summary>
	/// A friend's profile card: whose (FBId), its hash, the file to store the picture in, and the
	/// picture as bytes or a URL.
	/// </summary>
	public class FriendVCardEventArgs : EventArgs
	{
		public string FBId;
		public string Hash;
		public string FileName;
		public string Url;
		public byte[] image;
	}
}
