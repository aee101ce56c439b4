namespace NordaVel.Structs
{
	/// <summary>
	/// Player turn info.
	/// </summary>
	public class PlayerTurn
    {
		/// <summary>
		/// The timeout start time.
		/// </summary>
		public long m_timeoutStartTime;

		/// <summary>
		/// The timeout end time .
		/// </summary>
		public long m_timeoutEndTime;

		/// <summary>
		/// The index of the player.
		/// </summary>
		public string m_index;

		/// <summary>
		/// The minimum chaal.
		/// </summary>
		public int m_minChaal;

		/// <summary>
		/// The max chaal.
		/// </summary>
		public int m_maxChaal;

		/// <summary>
		/// The increase in chaal.
		/// </summary>
		public int m_incChaal;

		/// <summary>
		/// The amount the dealer will return .
		/// </summary>
		public int m_dealerMoney;

		/// <summary>
		/// Check for show and sideshow .
		/// </summary>
		public ShowSideShowState m_showSideShowState;

		/// <summary>
		/// The previous player .
		/// </summary>
		public string m_previousPlayer;

		/// <summary>
		/// The chips information .
		/// </summary>
		public string m_chipsInfo;

		/// <summary>
		/// The state of the chips .
		/// </summary>
		public ChipsState m_chipsState;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.PlayerTurn"/> class.
		/// </summary>
		public PlayerTurn()
		{

		}
	}
}
