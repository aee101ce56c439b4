/*
 * Declares a public GameConstants class with no members.
 */
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.GameCommonTasks
{
	public class GameConstants
	{
		
	}
}
