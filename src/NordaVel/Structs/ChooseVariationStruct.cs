/*
 * Groups a table id, a dealer id and a timeout value.
 */
namespace NordaVel.Structs
{
    public class ChooseVariationStruct
    {
        public string m_tableId;
        public string m_dealerId;
        public long m_timeout;
    }
}
