using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using System.Collections.Generic;

namespace libjingleCSharp.Interfaces.XMPP
{
	/// <summary>
	/// Used by SaslHandler to select which SASL mechanism should be used.
	/// </summary>
	public interface SaslHandler 
	{
		/// <summary>
		/// The encrypted flag tells the handler whether the channel is already encrypted when it
		/// chooses a mechanism.
		/// </summary>
		string ChooseBestSaslMecjanism(List<string> mechanisms, bool encrypted);
		SaslMechanism CreateSaslMechanism(string mechanism);
	}
}
