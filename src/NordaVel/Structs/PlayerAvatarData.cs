/*
 * Pairs an id and a file name with raw image bytes.
 */
namespace NordaVel.Structs
{
    public class PlayerAvatarData
    {
        public string id;
        public byte[] image;
        public string fileName;
    }
}
