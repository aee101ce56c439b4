/*
 * Holds a request's table id, sender, name, time and point value as strings behind plain get and
 * set methods. Nothing is validated or converted, and every field reads null until its setter
 * runs.
 */
using System;

namespace NordaVel.Structs
{
    public class RequestInfoStruct
    {
		private String m_tableId;
		private String m_sender;
		private String m_name;
		private String m_time;
		private String m_pointValue;

		public RequestInfoStruct()
		{
		}

		public String getTableId()
		{
			return m_tableId;
		}
		public String getSender()
		{
			return m_sender;
		}
		public String getName()
		{
			return m_name;
		}
		public String getTime()
		{
			return m_time;
		}
		public String getPointValue()
		{
			return m_pointValue;
		}
		public void setTableId(String tableId)
		{
			m_tableId = tableId;
		}
		public void setSender(String sender)
		{
			m_sender = sender;
		}
		public void setName(String name)
		{
			m_name = name;
		}
		public void setTime(String time)
		{
			m_time = time;
		}
		public void setPointValue(String pointValue)
		{
			m_pointValue = pointValue;
		}
    }
}
