/*
 * One tournament rule (id, image URL, header, description), built by
 * TournamentStruct.parseRoolList.
 */
namespace NordaVel.Structs
{
	public class RuleStruct
	{
		public string id;
		public string imgUrl;
		public string header;
		public string description;

		public RuleStruct(string id_,string url_,string header_,string desc)
		{
			this.id = id_;
			this.imgUrl = url_;
			this.header = header_;
			this.description = desc;
		}
	}
}
