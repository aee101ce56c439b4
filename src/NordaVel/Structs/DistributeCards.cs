namespace NordaVel.Structs
{
	using System;

	/// <summary>
	/// To Distribute Cards from par information
	/// </summary>
	public class DistributeCards
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public String tableId;

		/// <summary>
		/// The cards count.
		/// </summary>
		public String cardsCount;
	}
}
