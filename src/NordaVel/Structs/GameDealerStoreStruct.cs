/*
 * Describes a dealer store: its list of DealerStruct entries, created empty in the constructor,
 * plus icon layout, image source and a default image size of 50 by 50.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
    public class GameDealerStoreStruct
    {
        public List<DealerStruct> dealersList;
        public int m_iconsPerRow;
        public string m_imageUrl;
        public string m_imageName;
        public string m_hash;
        public int m_dealerImageWidth = 50;
        public int m_dealerImageHeight = 50;
        
        public GameDealerStoreStruct()
        {
            dealersList = new List<DealerStruct>();
        }
    }
}
