/// <summary>
/// Holds five achievement identifier strings as constants, so code can refer to an achievement by
/// name rather than by a literal id.
/// </summary>
public static class GPGSIds
{
	public const string achievement_achievement2 = "YOUR_ACHIEVEMENT_ID_2";
	public const string achievement_achievement3 = "YOUR_ACHIEVEMENT_ID_3";
	public const string achievement_achievement4 = "YOUR_ACHIEVEMENT_ID_4";
	public const string achievement_achievement5 = "YOUR_ACHIEVEMENT_ID_5";
	public const string achievement_achievement1 = "YOUR_ACHIEVEMENT_ID_1";
}
