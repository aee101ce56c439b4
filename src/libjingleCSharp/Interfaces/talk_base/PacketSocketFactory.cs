/*
 * Creates UDP, server TCP and client TCP packet sockets; UDP and server take min and max ports,
 * and both TCP variants take an ssl flag.
 */
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Interfaces.talk_base
{
	public interface PacketSocketFactory
	{
		AsyncPacketSocket CreateUdpSocket(TalkSocketAddress address, ushort min_port, ushort max_port);
		AsyncPacketSocket CreateServerTcpSocket(TalkSocketAddress local_address, ushort min_port, ushort max_port, bool ssl);
		AsyncPacketSocket CreateClientTcpSocket(TalkSocketAddress local_address, TalkSocketAddress remote_address, ProxyInfo proxy_info, string user_agent, bool ssl);
	}
}
