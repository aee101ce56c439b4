/*
 * Holds an id, a message text and a frequency, starting as empty strings and zero.
 */
using System;
namespace NordaVel.Structs
{
    public class GetPdmDataStruct
    {
        public string Id;
        public string msg;
        public int freq;

        public GetPdmDataStruct()
        {
            this.Id = String.Empty;
            this.msg = String.Empty;
            this.freq = 0;
        }
    }
}
