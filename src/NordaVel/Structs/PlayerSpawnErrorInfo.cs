/*
 * Carries the character id and error text for a failed spawn, both empty by default.
 */
namespace NordaVel.Structs
{
	public class PlayerSpawnErrorInfo
	{
		public string characterId_;
		public string errorStr;
		public PlayerSpawnErrorInfo ()
		{
			this.characterId_ = string.Empty;
			this.errorStr = string.Empty;
		}

	}
}
