/*
 * Builds a TalkSocket from type and address family, or an AsyncSocket from type alone.
 */
using System.Net.Sockets;

using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Interfaces.talk_base
{
	public interface SocketFactory
	{
		libjingle.Source.talk_base.TalkSocket CreateSocket(SocketType type, AddressFamily family);
		AsyncSocket CreateAsyncSocket(SocketType type);
	}
}
