namespace kairo.unity.api
{
	/// <summary>
	/// The maker's club application.
	/// </summary>
	public static class KairoClub
	{
		/// <summary>
		/// Its package name, by which the device is asked whether it is installed.
		/// </summary>
		public const string PACKAGE_NAME = "kairo.club";
	}
}
