#if UNITY_WP_8_1
#endif
using System.Net.Sockets;


using libjingleCSharp.Source.XMLLite;

using libjingleCSharp.Interfaces.XMPP;
using libjingle.Interfaces.talk_base;
using libjingleCSharp.Source.talk_base;
using libjingle.Source.talk_base;

namespace libjingleCSharp.Source.XMPP
{
  public enum XmppStanzaError
  {
	  XSE_BAD_REQUEST,
	  XSE_CONFLICT,
	  XSE_FEATURE_NOT_IMPLEMENTED,
	  XSE_FORBIDDEN,
	  XSE_GONE,
	  XSE_INTERNAL_SERVER_ERROR,
	  XSE_ITEM_NOT_FOUND,
	  XSE_JID_MALFORMED,
	  XSE_NOT_ACCEPTABLE,
	  XSE_NOT_ALLOWED,
	  XSE_PAYMENT_REQUIRED,
	  XSE_RECIPIENT_UNAVAILABLE,
	  XSE_REDIRECT,
	  XSE_REGISTRATION_REQUIRED,
	  XSE_SERVER_NOT_FOUND,
	  XSE_SERVER_TIMEOUT,
	  XSE_RESOURCE_CONSTRAINT,
	  XSE_SERVICE_UNAVAILABLE,
	  XSE_SUBSCRIPTION_REQUIRED,
	  XSE_UNDEFINED_CONDITION,
	  XSE_UNEXPECTED_REQUEST
  }

	/// <summary>
	/// The patterns for handlers we keep around.  
	/// We are either interested in iqs/messages with a given
	/// id, type, or element name.
	/// </summary>
	public enum HandlerLevel
	{
		HL_NONE,
		HL_PEEK,
		HL_SINGLE,
		HL_SENDER,
		HL_TYPE,
		HL_ALL,
		HL_COUNT
	}
}
