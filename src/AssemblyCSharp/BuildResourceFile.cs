/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
using UnityEngine;
using System.Runtime;

namespace AssemblyCSharp
{
	public class BuildResourceFile
	{
		public BuildResourceFile ()
		{
		}
	}
}
