namespace NordaVel.Structs
{
	using System.Collections.Generic;

	/// <summary>
	/// characteristics of the character.
	/// </summary>
	public class InAppCharacterInfo : InAppProductInfo
	{
		/// <summary>
		/// The xp increased.
		/// </summary>
		private int xpIncreased;

		/// <summary>
		/// The xpd available to buy count.
		/// </summary>
		private int xpdAvailableToBuyCount;

		/// <summary>
		/// The xp cost in progression .
		/// </summary>
		private List<int> xpCostInProgression;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.InAppCharacterInfo"/> class.
		/// </summary>
		public InAppCharacterInfo()
		{
			// The progression list starts empty; costs are appended in order with
			// addXpAvailableProgression.
			this.xpCostInProgression = new List<int> ();
		}

		/// <summary>
		/// Adds the xp available progression.
		/// </summary>
		/// <param name="cost_">New cost_.</param>
		public void addXpAvailableProgression(int cost_)
		{
			this.xpCostInProgression.Add (cost_);
		}

		/// <summary>
		/// Gets all available xp for the character.
		/// </summary>
		/// <returns>all xp available list.</returns>
		public List<int> getXpAvailableProgression()
		{
			// Returns the live list, not a copy, so changes made by the caller affect this object.
			return this.xpCostInProgression;
		}

		/// <summary>
		/// Sets the card available to buy count.
		/// </summary>
		/// <param name="value_">New value_.</param>
		public void setCardAvailableToBuyCount(int value_)
		{
			this.xpdAvailableToBuyCount = value_;
		}

		/// <summary>
		/// Gets Xp buy count.
		/// </summary>
		/// <returns>The xp available to buy_ count.</returns>
		public int getCardAvailableToBuyCount()
		{
			return this.xpdAvailableToBuyCount;
		}

		/// <summary>
		/// Sets the xp increase of the character.
		/// </summary>
		/// <param name="value_">New value_.</param>
		public void setXpIncrease(int value_)
		{
			this.xpIncreased = value_;
		}

		/// <summary>
		/// Gets the xp increased.
		/// </summary>
		/// <returns>The xp increase.</returns>
		public int getXpIncrease()
		{
			return this.xpIncreased;
		}

		/// <param name="isAll_">If set to <c>true</c> is all_.</param>
		public void consumeXp (bool isAll_)
		{
			// true clears every cost. false removes only the first, which throws
			// ArgumentOutOfRangeException when the list is empty.
			if (isAll_) {
				xpCostInProgression.Clear ();
			} else {
				xpCostInProgression.RemoveAt (0);
			}
		}
	}

}
