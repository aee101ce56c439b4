/*
 * Holds a link and a hash for the card master data, both empty by default.
 */
namespace NordaVel.Structs
{
	public class GameStuffInfo
	{
		public string cardMasterDataLink = string.Empty;
		public string cardMasterDataHash = string.Empty;
	}
}
