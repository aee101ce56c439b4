using System.Net.Sockets;

using libjingleCSharp.Interfaces.talk_base;

namespace libjingleCSharp.Interfaces.talk_base
{
  /// <summary>
  /// Adds a blocking wait and a wake-up call on top of socket creation.
  /// </summary>
  public interface TalkSocketServer : SocketFactory
  {
	  bool Wait(int cms, bool process_io);
	  /// <summary>
	  /// Meant to be called from another thread to interrupt Wait.
	  /// </summary>
	  void WakeUp();  // Can be called on a different thread.
  }
}
