namespace NordaVel.Structs
{
	/// <summary>
	/// A game variation the server offers (GetVariationModesTask).
	/// </summary>
	public class Variation
	{
		public string m_variationName;
		public string m_variationDescription;
	}
}
