// Stands in for the game's server, tutorial side: the guided first battle's steps (data.xml's
// gamestuff section, "tutorial") go with the game stuff until the player reports the tutorial's end
// (cryl:iq:endtutorial), which the server records.
using System.Xml.Linq;

namespace GameServer
{
	public partial class Player
	{
		public bool TutorialDone;
	}

	public partial class Server
	{
		[Handles ("cryl:iq:gamestuff")]
		IEnumerable<XElement> GameStuff (Session s, XElement q, XElement d) => d.Elements ().Where (e => !s.Player.TutorialDone || e.Name != "tutorial");

		[Handles ("cryl:iq:endtutorial")]
		IEnumerable<XElement> EndTutorial (Session s, XElement q, XElement d)
		{
			s.Player.TutorialDone = true;
			return new XElement[0];
		}
	}
}
