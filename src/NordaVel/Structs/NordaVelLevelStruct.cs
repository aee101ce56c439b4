namespace NordaVel.Structs
{
	using libjingleCSharp.Source.XMPP;

	/// <summary>
	/// NordaVel Level which have few parameters which defines Level choosen
	/// </summary>
	public class NordaVelLevelStruct
	{
		/// <summary>
		/// The initial boot value (BV) .
		/// </summary>
		public string m_bootVal;

		/// <summary>
		/// number of times the blind will be auto played by the dealer.
		/// </summary>
		public string m_numBlinds;

		/// <summary>
		/// The maximum boot value (BV) .
		/// </summary>
		public string m_maxBet;

		/// <summary>
		/// The maximum Boot Value which will be blind (BV) .
		/// </summary>
		public string m_potlimit;

		/// <summary>
		/// The usercanjoin .
		/// </summary>
		public string usercanjoin;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.NordaVelLevelStruct"/> class.
		/// </summary>
		public NordaVelLevelStruct()
		{
		}
	}
}
