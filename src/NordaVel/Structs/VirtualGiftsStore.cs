/*
 * Holds the gift store as a tree built by add calls: the store holds categories and each category
 * holds gifts, each list kept in insertion order.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
	/// <summary>
	/// The gift store as GetGiftStoreItemsTask reads it: categories of gifts.
	/// </summary>
	public class VirtualGiftsStore
	{
		List<VirtualGiftCategory> m_categories = new List<VirtualGiftCategory> ();
		int m_iconsPerRow;
		string m_imageUrl;

		public void addVirtualItemCategory (VirtualGiftCategory category) { m_categories.Add (category); }
		public void setIconsPerRow (int iconsPerRow) { m_iconsPerRow = iconsPerRow; }
		public void setImageUrl (string imageUrl) { m_imageUrl = imageUrl; }
		/// <summary>
		/// Returns the internal list itself, so changes the caller makes show up in the store.
		/// </summary>
		public List<VirtualGiftCategory> getVirtualItemsStore () { return m_categories; }
	}

	public class VirtualGiftCategory
	{
		string m_name;
		List<VirtualGift> m_gifts = new List<VirtualGift> ();

		/// <summary>
		/// The name is fixed here; gifts are added afterwards in call order.
		/// </summary>
		public VirtualGiftCategory (string name) { m_name = name; }
		public void addVirtualItem (VirtualGift gift) { m_gifts.Add (gift); }
	}

	public class VirtualGift
	{
		string m_name;
		string m_cost;
		int m_index;

		public VirtualGift (string name, string cost, int index)
		{
			m_name = name;
			m_cost = cost;
			m_index = index;
		}
	}
}
