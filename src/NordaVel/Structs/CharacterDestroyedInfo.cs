namespace NordaVel.Structs
{
	using System;

	/// <summary>
	/// To store player destroyed this info
	/// </summary>
	public class CharacterDestroyedInfo
	{
		/// <summary>
		/// The player identifier.
		/// </summary>
		public String playerId;

		/// <summary>
		/// The table identifier.
		/// </summary>
		public String tableId;

		/// <summary>
		/// The result text to show.
		/// </summary>
		public String fileText;

		/// <summary>
		/// whether to process or not
		/// </summary>
		public bool bToProcess;
	}
}
