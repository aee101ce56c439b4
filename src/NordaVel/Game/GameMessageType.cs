namespace NordaVel.Game
{
	/// <summary>
	/// Kind of a stored chat line (DataBaseManager keeps it as this name).
	/// </summary>
	public enum GameMessageType
	{
		SENT_MSG,
		RECEIVED_MSG,
		TABLE_INFO_MSG
	}
}
