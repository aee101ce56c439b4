/*
 * FriendStore keeps friends in a list that AddFriend fills in name order, plus a second list that
 * FindFriendByName fills with matches for a name prefix. Lookups scan the main list in order by
 * id, Facebook id or Jabber id, and the first match wins. Friend raises PropertyChanged from its
 * setters. IsGameFriend is true when a Jid is set, and IsOnline is true when the status text is
 * "online". When no image is set, a friend falls back to a default avatar encoded once from a
 * Unity resource. FriendListSorter, used by SortFriendList, puts online friends first and then
 * orders by name.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Source.XMPP;
using Image = UnityEngine.UI.Image;
using System.ComponentModel;
using UnityEngine;
using Resources = UnityEngine.Resources;
using libjingleCSharp.Source.engine;
using NordaVel.Structs;

namespace NordaVel.Data
{
	/// <summary>
	/// FriendStore
	/// </summary>
	public class FriendStore
	{

		/// <summary>
		/// Kept in ascending FriendName order by AddFriend; SortFriendList reorders this same
		/// instance online-first.
		/// </summary>
		public List<Friend> m_friendList;

		/// <summary>
		/// Holds the result of the last FindFriendByName call; emptied by that method and by
		/// ClearStore.
		/// </summary>
		private List<Friend> m_findList;

		public FriendStore()
		{
			CreatedAt = DateTime.MinValue;
			m_friendList = new List<Friend>();
			m_findList = new List<Friend>();

		}

		internal DateTime CreatedAt
		{
			get;
			set;
		}

		/// <summary>
		/// Removes every character outside '0'..'9'. It walks from the end so that Remove never
		/// shifts an index still to be visited: "ab12c3" becomes "123".
		/// </summary>
		private void Normalize(ref string buddyName)
		{
			for (int i = buddyName.Length - 1; i >= 0; i--)
			{
				if (buddyName[i] > '9' || buddyName[i] < '0')
				{
					buddyName = buddyName.Remove(i, 1);
				}
			}
		}

		public void ClearStore()
		{
			m_friendList.Clear();
			m_findList.Clear();
			CreatedAt = DateTime.MinValue;
		}

		public Friend getFriendByNode(string inId)
		{
			// Convert.ToInt32(1) is just 1, so a null or empty id returns null.
			if (null == inId || Convert.ToInt32(1) > inId.Length)
				return null;

			foreach (Friend i in m_friendList)
			{
				Jid i_jid = i.FriendJid;
				// Case-sensitive match on the Jid node; friends without a Jid are skipped.
				if (null != i_jid && inId.Equals(i_jid.Node))
				{
					return i;
				}
			}

			return null;
		}

		public IList<Friend> RealBuddyList
		{
			get
			{
				// Returns the live list, not a copy, so changes made through it change the store.
				return m_friendList;
			}
		}

		/// <summary>
		/// Throws on null input. Otherwise returns a new list of the friends that have a Jid, in
		/// input order; an empty input gives an empty list.
		/// </summary>
		public static IList<Friend> GetGameFriends(IList<Friend> allFrnds)
		{
			List<Friend> gameFriend = new List<Friend>();
			if (null == allFrnds)
			{
				throw new ArgumentNullException();
			}

			if (allFrnds.Count < Convert.ToInt32(1))
			{
				return gameFriend;
			}

			foreach (Friend i in allFrnds)
			{
				if (i.IsGameFriend)
				{
					gameFriend.Add(i);
				}
			}


			return gameFriend;
		}
		/// <summary>
		/// The complement of GetGameFriends: friends with no Jid, with the same null and empty
		/// handling.
		/// </summary>
		public static IList<Friend> GetNonGameFriends(IList<Friend> allFrnds)
		{
			List<Friend> arbiGameFriends = new List<Friend>();
			if (null == allFrnds)
			{
				throw new ArgumentNullException();
			}

			if (allFrnds.Count < Convert.ToInt32(1))
			{
				return arbiGameFriends;
			}

			foreach (Friend i in allFrnds)
			{
				if (!(i.IsGameFriend))
				{
					arbiGameFriends.Add(i);
				}
			}
			return arbiGameFriends;
		}



		public IList<Friend> FindList
		{
			get
			{
				return m_findList;
			}
		}

		public void FindFriendByName(string text)
		{
			m_findList.Clear();

			foreach (Friend i in m_friendList)
			{
				// Matching ignores case through ToLower; empty text matches every friend, because
				// StartsWith("") is already true.
				if (i.FriendName.ToLower().StartsWith(text.ToLower()) ||
						string.IsNullOrEmpty(text))
					m_findList.Add(i);
			}
		}

		public Friend GetFriend(string inId)
		{
			if (string.IsNullOrEmpty(inId))
				return null;

			Friend friend = null;

			foreach (Friend friendInList in m_friendList)
			{
				// Invariant, case-insensitive comparison; the loop stops at the first hit.
				if (inId.Equals(friendInList.FriendId, StringComparison.InvariantCultureIgnoreCase))
				{
					friend = friendInList; break;
				}
			}
			return friend;
		}
		public Friend GetFriendByFbId(string inId)
		{
			if (string.IsNullOrEmpty(inId))
				return null;

			Friend friend = null;

			foreach (Friend friendInList in m_friendList)
			{
				if (inId.Equals(friendInList.FacebookId, StringComparison.InvariantCultureIgnoreCase))
				{
					friend = friendInList; break;
				}
			}

			return friend;
		}


		public Friend GetFriendByJabberId(string inId)
		{
			if (string.IsNullOrEmpty(inId))
				return null;

			// Wraps the text in a Jid and uses the Jid overload below.
			return GetFriendByJabberId(new Jid(inId));
		}

		public Friend GetFriendByJabberId(Jid inId)
		{
			if (null == inId)
				return null;

			Friend friend = null;
			foreach (Friend friendInList in m_friendList)
			{
				Jid friendJid = friendInList.FriendJid;
				// Matching uses BareEquals from the Jid type; friends without a Jid are skipped.
				if (null != friendJid && inId.BareEquals(friendJid))
				{
					friend = friendInList; break;
				}
			}

			return friend;
		}

		/// <summary>
		/// Returns true when a friend with the same FriendId (ignoring case) is already stored, and
		/// then leaves the list unchanged. Otherwise it inserts the new friend in name order and
		/// returns false.
		/// </summary>
		public bool AddFriend(Friend refe)
		{
			Friend friend = refe;

			bool exists = false;

			foreach (Friend friendInList in m_friendList)
			{
				if (friendInList.FriendId.Equals(friend.FriendId, StringComparison.InvariantCultureIgnoreCase))
				{
					refe = friendInList;
					exists = true;
					break;
				}
			}

			if (!exists)
			{
				AddFriendToSortedList(refe);
			}

			return exists;
		}

		/// <summary>
		/// Inserts before the first stored friend whose name compares greater, or appends if there
		/// is none. For example, adding Bob to [Ann, Cara] skips Ann and goes in at index 1. An
		/// equal name lands after existing ones.
		/// </summary>
		private void AddFriendToSortedList(Friend inFriend)
		{
			bool inserted = false;
			if (m_friendList.Count > Convert.ToInt32(0))
			{
				foreach (Friend buddiesInBuddyList in m_friendList)
				{
					if (inFriend.CompareTo(buddiesInBuddyList) < 0)
					{
						m_friendList.Insert(m_friendList.IndexOf(buddiesInBuddyList), inFriend);
						inserted = true;
						// The break is required: the list was just changed inside its own foreach,
						// so continuing would make the enumerator throw.
						break;
					}
				}
			}

			if (!inserted)
			{
				m_friendList.Add(inFriend);
			}
		}

		/// <summary>
		/// Sorts a copy, then refills the same list object, so anyone holding RealBuddyList sees
		/// the new order.
		/// </summary>
		internal void SortFriendList()
		{
			List<Friend> templist = new List<Friend>(m_friendList);
			templist.Sort(FRIEND_LIST_SORTER);
			{
				m_friendList.Clear();

				foreach (Friend friendInList in templist)
				{
					m_friendList.Add(friendInList);
				}
			}
		}

		protected static readonly FriendListSorter FRIEND_LIST_SORTER = new FriendListSorter();
	}

	public class Friend : INotifyPropertyChanged, IComparable<Friend>
	{

		internal static string DEFAULT_FILE_PATH_MALE = NordaVel.Utils.Const.defaultImagePath;

		internal static string DEFAULT_FILE_PATH_FEMALE = DEFAULT_FILE_PATH_MALE;

		/// <summary>
		/// Encoded to PNG once when the type initializes. The female default is the same array, and
		/// SetGender relies on reference equality with these instances.
		/// </summary>
		internal static readonly byte[] DEFAULT_IMAGE_MALE = UnityEngine.ImageConversion.EncodeToPNG( Resources.Load<Texture2D>(DEFAULT_FILE_PATH_MALE) );
		internal static readonly byte[] DEFAULT_IMAGE_FEMALE = DEFAULT_IMAGE_MALE;

		private Jid m_jid;
		private string m_id;
		private string m_name;
		private byte[] m_avatarImage;
		private string m_status;

		private string imageUrl;

		private bool isMidWaySprite = false;

		public Friend(Gender gender, string inName, string inId, string inJabberId)
		{
			FriendId = inId;
			FriendName = inName;
			SetJid(inJabberId);
			// SetGender runs last; it picks a default avatar only if no custom one is set.
			SetGender(gender);
		}
		public Friend()
		{
		}

	

		internal Gender Gender
		{
			get;
			set;
		}

		internal string Hash
		{
			get;
			set;
		}

		internal string Level
		{
			get;
			set;
		}

		internal string Rank
		{
			get;
			set;
		}

		internal string Money
		{
			get;
			set;
		}

		internal string Trophies
		{
			get;
			set;
		}

		internal string Gems
		{
			get;
			set;
		}

		internal PlayerTableInfo PlayerTableInfo
		{
			get;
			set;
		}

		public bool IsMidWaySprite{get{return isMidWaySprite;}set{isMidWaySprite = value;}}

		public string ImageUrl{get{return imageUrl;}set{imageUrl = value;}}


		#region Jid

		public void SetJid(string jid)
		{

			if (!string.IsNullOrEmpty(jid))
			{
				FriendJid = new Jid(jid);
			}
			else
			{
				FriendJid = null;
			}
			// IsGameFriend depends on the Jid, so it is announced here as well as the FriendJid
			// change raised by the setter.
			NotifyPropertyChanged("IsGameFriend");
		}

		#endregion Jid

		public void SetGender(Gender gender)
		{
			Gender = gender;

			// The AvatarImage getter never returns null here because it falls back to a default.
			// So this branch runs when no custom image is set or a default is in use, and a custom
			// image is kept.
			if (AvatarImage == null || AvatarImage == DEFAULT_IMAGE_FEMALE || AvatarImage == DEFAULT_IMAGE_MALE)
			{
				if (gender == Gender.Female)
				{
					AvatarImage = DEFAULT_IMAGE_FEMALE;
				}
				else
				{
					AvatarImage = DEFAULT_IMAGE_MALE;
				}
			}
		}

		#region Additional Fields for NordaVel

		public Sprite FriendImage{
			get{
				return FriendPic;
			}
			set{
				FriendPic = value;
			}
		}


		public bool IsOnline{
			// True only for the status "online", in any letter case.
			get{return !string.IsNullOrEmpty (m_status) && m_status.Equals ("online", StringComparison.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>
		/// Returns true and raises IsOnline only when the status changes. Null and empty count as
		/// the same, and the comparison is case-sensitive, so "online" to "Online" counts as a
		/// change.
		/// </summary>
		public bool setStatus(string status)
		{
			bool value = true;
			if (string.IsNullOrEmpty(status) && string.IsNullOrEmpty(m_status)
				||
				!string.IsNullOrEmpty(status) && !string.IsNullOrEmpty(m_status)
				&& m_status.Equals(status)
				)
				value = false;

			m_status = status;

			if(value)
				NotifyPropertyChanged ("IsOnline");

			return value;
		}

		public string getStatus()
		{
			return m_status;
		}

		Sprite FriendPic;

		public bool IsGameFriend
		{
			get
			{
				return null != m_jid;
			}
		}

		public virtual string FriendName
		{
			get
			{
				return m_name;
			}
			set
			{
				if (value != m_name)
				{
					m_name = value;
					NotifyPropertyChanged("FriendName");
				}
			}
		}

		string facebookId;

		public string FacebookId{get{return facebookId;}set{facebookId = value;}}

		public string FriendId
		{
			get
			{
				return m_id;
			}
			set
			{
				if (value != m_id)
				{
					m_id = value;
					NotifyPropertyChanged("FriendId");
				}
			}
		}

		public Jid FriendJid
		{
			get
			{
				return m_jid;
			}

			set
			{
				m_jid = value;
				NotifyPropertyChanged("FriendJid");
			}
		}

		public virtual byte[] AvatarImage
		{
			get
			{
				// Without a custom image, returns the default chosen by Gender; the setter
				// compares array references, not contents.
				return m_avatarImage ?? (Gender == Gender.Female ? DEFAULT_IMAGE_FEMALE : DEFAULT_IMAGE_MALE);
			}
			set
			{
				if (value != m_avatarImage)
				{
					m_avatarImage = value;
					NotifyPropertyChanged("AvatarImage");
				}
			}
		}

		#endregion Additional Fields for NordaVel


		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String propertyName)
		{
			// Copied to a local first, so an unsubscribe between the null check and the call
			// cannot null the handler.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region IComparable implementation

		public int CompareTo(Friend other)
		{
			// Culture-sensitive string comparison of names, as used by AddFriendToSortedList.
			return this.FriendName.CompareTo(other.FriendName);
		}

		#endregion
	}

	/// <summary>
	/// 
	/// Sorts the Friends such that the ONLINE ones go first and then the remaining
	/// go leter on - they are all sorted alphabetically among themselves.
	/// </summary>
	public class FriendListSorter : IComparer<Friend>
	{
		public int Compare(Friend x, Friend y)
		{
			// For example, x online and y offline gives -1, so x goes first. When both have the
			// same status, the result falls through to the name comparison.
			bool pX = x.IsOnline,
				pY = y.IsOnline;

			if (pX != pY)
			{
				return pX == true ? -1 : 1;
			}

			return x.FriendName.CompareTo(y.FriendName);
		}
	}

	public class GuestAvatarData
	{
		private string name_;
		private string fileName_;

		public GuestAvatarData(string name, string filePath)
		{
			name_ = name;
			fileName_ = filePath;
		}

		public string getName()
		{
			return name_;
		}
		public string getFileName()
		{
			return fileName_;
		}
	}
}
