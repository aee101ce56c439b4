/*
 * Holds one event id together with the set of event frameworks it should be sent to, both fixed
 * when it is built.
 */
using UnityEngine;

using NordaVel.Utils;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using Analytics;


namespace NordaVel.ThirdPartyHandler
{
	public class EventData
	{
        public EEventFrameworks m_iToUpdateFramworks;

        public EEvent m_eEventID;

        public EventData(EEvent eventID,EEventFrameworks updatedFrameworks)
        {
            m_iToUpdateFramworks = updatedFrameworks;
            m_eEventID = eventID;
        }
	}
}
