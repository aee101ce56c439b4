namespace NordaVel.Structs
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Boot information .
	/// </summary>
	public class BootInfo
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public String tableId_;

		/// <summary>
		/// The dealer index.
		/// </summary>
		public String dealerIndex_;

		/// <summary>
		/// The boot value.
		/// </summary>
		public String bootValue_;

		/// <summary>
		/// The player identifiers list .
		/// </summary>
		public List<String> playerIdsList_;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.BootInfo"/> class.
		/// </summary>
		public BootInfo()
		{
			// Starts empty rather than null so callers can add player ids without a null check.
			this.playerIdsList_ = new List<String>();
		}
	}
}
