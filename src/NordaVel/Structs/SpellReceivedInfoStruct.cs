/*
 * Describes one spell received from a player: type, power, receive time and simulated time step;
 * elementId is left at its default 0.
 */
namespace NordaVel.Structs
{
	public class SpellReceivedInfoStruct
	{
		public SpellType spellType;

		public float receivedTime;
		public float power;
		public string spell_Id;
		public string playerId;
		public int serverSimulatedTimeDT;
		public int elementId;

		public SpellReceivedInfoStruct ()
		{
			this.spellType = SpellType.NONE;
			this.receivedTime = 0.0F;
			this.power = 0.0F;
			this.spell_Id = string.Empty;
			this.playerId = string.Empty;
			this.serverSimulatedTimeDT = 0;
		}
	}
}
