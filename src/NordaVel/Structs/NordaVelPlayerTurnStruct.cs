namespace NordaVel.Structs
{
	/// <summary>
	/// NordaVel Player Turn main game which mentions of turn details for a particular player .
	/// </summary>
	public class NordaVelPlayerTurnStruct : PlayerTurn
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;

		/// <summary>
		/// The player identifier.
		/// </summary>
		public string m_player;

		/// <summary>
		/// The footer message to show.
		/// </summary>
		public string footerMsg;

		/// <summary>
		/// True if the message is to be set as default else false .
		/// </summary>
		public bool isMsgDefault;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.NordaVelPlayerTurnStruct"/> class.
		/// </summary>
		public NordaVelPlayerTurnStruct()
		{

		}
	}
}
