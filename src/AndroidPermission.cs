/// <summary>
/// Holds two Android permission names as string constants.
/// </summary>
public static class AndroidPermission
{
	public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
	public const string ACCESS_COARSE_LOCATION = "android.permission.ACCESS_COARSE_LOCATION";
}
