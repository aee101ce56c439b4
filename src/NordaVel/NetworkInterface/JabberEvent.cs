/*
 * Stores the constructor's arguments unchanged, readable by subclasses and within the assembly.
 */
using UnityEngine;

namespace NordaVel.NetworkInterface
{
	class JabberEvent
	{
		protected internal object[] parameters{get; protected set;}

		public JabberEvent(params object[] obj)
		{
			this.parameters = obj;
		}
	}
}
