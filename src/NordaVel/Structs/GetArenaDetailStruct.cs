/*
 * Describes an arena and parses its list of character ids from a delimited string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordaVel.Structs
{
    public class GetArenaDetailStruct
    {
        public int id;
        public string name;
        public string comngSoon;
        public string imgUrl;
        public string unlockCoin;
       public List<int> characterId; 

        public GetArenaDetailStruct()
        {
          characterId = new List<int>();
          id = 0;
        }

        public void SetCharIdList(string CharIdString)
        {
            try
            {
                // Only the part before the first ';' is used, split on ',': "3,5,7;9" gives [3, 5,
                // 7]. Null, empty or non-numeric input throws inside the try and is logged, and
                // the previous list stays in place.
                string[] charList = CharIdString.Split(';');
                if (charList != null && charList.Length > 0)
                {
                    characterId = charList[0].Split(',').Select(int.Parse).ToList();
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("exception caught " + ex);
            }
           
        }
    }
}
