/*
 * Reports requested event bits, receives those events, and exposes native handles.
 */
using System;

namespace libjingleCSharp.Interfaces.talk_base
{
	public interface Dispatcher
	{
		uint GetRequestedEvents();
		void OnPreEvent(uint ff);
		void OnEvent(uint ff, int err);
		IntPtr GetWSAEvent();
		UIntPtr GetSocket();
		bool CheckSignalClose();
	}
}
