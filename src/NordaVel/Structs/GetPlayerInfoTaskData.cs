/*
 * Carries a player's profile stats for a table as strings, plus a list of achievements, each with
 * a name, a description and an image URL. The achievements list stays null until assigned, as no
 * constructor creates it.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Structs
{
    public class GetPlayerInfoTaskData
    {
        public Jid tableId;
        public string player;
        public string money;
        public string wins;
        public string totalGames;
        public string moneydiff;
        public List<Achievement> achievements;
        public string chatBlockStatus;
    }

    public class Achievement
    {
        public String aName;                // Achievement Name
        public String aUrl;                // Achievemet image Url
        public String aDescription;        // Achievement description
    }
}
