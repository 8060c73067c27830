namespace bririlin.unity.io
{
	/// <summary>
	/// HTTP access. The app makes no requests, so there is never an error text to report.
	/// </summary>
	public static class Http
	{
		/// <summary>
		/// The message of the last failed request, or null.
		/// </summary>
		public static string GetErrorText()
		{
			return null;
		}
	}
}
