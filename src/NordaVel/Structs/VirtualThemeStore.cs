/*
 * Plain public-field containers for the theme store: a store holds categories and each category
 * holds themes. Both lists start empty, so a fresh store or category has no null list.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
	/// <summary>
	/// The theme store as GetThemeStoreItemsTask reads it: categories of themes.
	/// </summary>
	public class VirtualThemeStore
	{
		public int m_imagesPerRow;
		public string m_themeImageUrl;
		public List<VirtualThemeCategory> m_themeCategories = new List<VirtualThemeCategory> ();
	}

	public class VirtualThemeCategory
	{
		public string CategoryName;
		public List<VirtualTheme> m_virtualThemes = new List<VirtualTheme> ();
	}

	public class VirtualTheme
	{
		public string ThemeHash;
		public string ThemeName;
		public string ThemeCost;
		public int ThemeIndex;
		public string ThemeUrl;
		public string ThemeDetailHash;
		public string ThemeDetailUrl;
	}
}
