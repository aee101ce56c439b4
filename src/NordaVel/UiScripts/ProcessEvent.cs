/*
 * Holds an Event_Type and an untyped payload, both set once in the constructor and read-only
 * afterwards.
 */
namespace NordaVel.UiScripts
{
	internal class ProcessEvent
	{
		internal ProcessEvent(Event_Type type, object value)
		{
			this.Type = type;
			this.Value = value;
		}

		internal Event_Type Type
		{
			get; private set;
		}

		internal object Value
		{
			get; private set;
		}
	}
}
