/*
 * Groups a table id, player Jid, played bet, event type and dealer money.
 */
namespace NordaVel.Structs
{
    public class NordaVelBetInfoStruct
    {
        public string m_tableId;
        public string m_playerJid;
        public string m_playedBet;
        public EVENT_TYPE m_eventType;
        public int m_dealerMoney;
    }
}
