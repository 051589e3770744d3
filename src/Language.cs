/// <summary>
/// Extension that looks up any string through the core singleton's GetString.
/// </summary>
public static class Language
{
	public static string GetString(this string str)
	{
		return welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(str);
	}
}
