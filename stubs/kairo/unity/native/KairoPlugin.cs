// Stand-in for the framework's native plugin, which asks the device's OS about other
// applications. No other application is installed here.
namespace kairo.unity.native
{
	public static class KairoPlugin
	{
		/// <summary>
		/// Whether an application with this package name is installed: never.
		/// </summary>
		public static bool IsInstalledApplication(string packageName)
		{
			return false;
		}
	}
}
