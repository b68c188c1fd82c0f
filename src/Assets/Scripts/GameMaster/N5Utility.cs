// Small helpers of the game.
public static class N5Utility
{
	// e.g. ScreenShot_20240131_235959_123.png
	public static string UniqueFileName(string inPrefix, string inExtension)
	{
		// Local time to the millisecond; two calls in one millisecond give the same name.
		return inPrefix + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "." + inExtension;
	}
}
