namespace NordaVel.Structs
{
	using System;

	/// <summary>
	/// Player information who initalized the table .
	/// </summary>
	public class PlayerTableInfo
	{
		/// <summary>
		/// The confirmation to join .
		/// </summary>
		public bool m_join;

		/// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;

		/// <summary>
		/// Type of the table .
		/// </summary>
		public string m_TableType;

		/// <summary>
		/// The boot value of the player.
		/// </summary>
		public string m_bootValue;

		/// <summary>
		/// The message .
		/// </summary>
		public string m_message;

		/// <summary>
		/// The player .
		/// </summary>
		public string m_player;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.PlayerTableInfo"/> class.
		/// </summary>
		public PlayerTableInfo()
		{
			// Join confirmation defaults to false until it is set explicitly.
			this.m_join = false;
		}
	}
}
