namespace NordaVel.Structs
{
	//-------------------------------------------------------------------
	//  Using declarations
	//-------------------------------------------------------------------
	using libjingleCSharp.Source.XMPP;

	/// <summary>
	/// Nordavel start .
	/// </summary>
	public class GameStartStruct
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.GameStartStruct"/> class.
		/// </summary>
		public GameStartStruct()
		{
		}
	}
}
