/*
 * Holds one private integer id that no member exposes.
 */
namespace NordaVel.Structs
{
    public class AdEventType
    {
        private int id;
    }
}
