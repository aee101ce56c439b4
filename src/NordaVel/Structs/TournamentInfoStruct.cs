/*
 * Carries a tournament table's limits and message with delay and timeout, all left unset by the
 * constructor.
 */
namespace NordaVel.Structs
{
	public class TournamentInfoStruct
	{
		public string m_tableId;
		public string m_bootValue;
		public string m_max_blinds;
		public string m_max_chaal;
		public string m_pot_limit;
		public string m_message;
		public long m_delay;
		public long m_timeout;

		public TournamentInfoStruct ()
		{
		}
	}
}
