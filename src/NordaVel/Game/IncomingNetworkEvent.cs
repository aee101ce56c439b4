
/*
 * Pairs an IncomingNetworkEventForGame value with an untyped payload object carried alongside it.
 */
namespace NordaVel.Game
{
	public class IncomingNetworkEvent
	{
		public IncomingNetworkEvent ()
		{
		}

		public IncomingNetworkEventForGame m_event;
		public object item;
	}
}
