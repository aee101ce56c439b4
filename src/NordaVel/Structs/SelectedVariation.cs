/*
 * Records the variation and wildcard picked for a table.
 */
using System;

using NordaVel.Helpers;


namespace NordaVel.Structs
{
	public class SelectedVariation
	{
		public string m_tableId;
		public string m_variationName;
		public string m_wildCard;
		
		
		public SelectedVariation ()
		{
		}

		public SelectedVariation copy ()
		{
			// Copies field by field; strings are immutable, so later changes to either object do
			// not affect the other.
			return new SelectedVariation () {
				m_tableId = m_tableId,
				m_variationName = m_variationName,
				m_wildCard = m_wildCard
			};
		}

		public bool isVariationSelected ()
		{
			// Null, or "undefined" in any letter case, counts as not selected.
			if (this.m_variationName == null	|| this.m_variationName.ToLower ().Equals ("undefined")) {
				return false;
			} else {
				return true;
			}
		}
		
	}
}
