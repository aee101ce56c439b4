namespace NordaVel.Structs
{
	/// <summary>
	/// Send action struct.
	/// </summary>
	public class SendActionStruct
	{
		/// <summary>
		/// The action string.
		/// </summary>
		public string actionStr;
		/// <summary>
		/// Value that goes with actionStr; defaults to empty.
		/// </summary>
		public string valueStr;
	
		public SendActionStruct ()
		{
			this.actionStr = string.Empty;
			this.valueStr = string.Empty;
		}

	}
}
