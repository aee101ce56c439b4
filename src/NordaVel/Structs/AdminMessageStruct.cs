/*
 * Plain holder for an admin message's text, header, type and url, with all four set to empty
 * strings instead of null.
 */
using System;
using UnityEngine;

namespace NordaVel.Structs
{
    public class AdminMessageStruct
    {
        public String msgType;
        public String url;

        public AdminMessageStruct()
        {
            Message = String.Empty;
            Header = String.Empty;
            this.msgType = String.Empty;
            this.url = String.Empty;
        }
        public String Message { get; set; }
        public String Header { get; set; }
    }
}
