using System.IO;

namespace kairo.unity.io
{
	/// <summary>
	/// The folders that the game reads its resources from and writes its save data to, and the
	/// reading of a named resource file.
	/// </summary>
	public static class Storage
	{
		/// <summary>
		/// The place of the application's own resource files.
		/// </summary>
		public const int RESOURCE = 3;

		/// <summary>
		/// The resource folder (res/): the named files, rs1/ with the records of record store 1,
		/// and tables/ with the data tables. By default the first res folder found from the
		/// program's folder upwards.
		/// </summary>
		public static string ResDir = FindResDir ();

		/// <summary>
		/// The folder that the save data (record store 0) is written to; by default "save" beside
		/// the program.
		/// </summary>
		public static string SaveDir = Path.Combine (System.AppContext.BaseDirectory, "save");

		/// <summary>
		/// The bytes of the file name at place (RESOURCE: the resource folder), read as stored;
		/// the one caller passes false for the flag, which asks for nothing more.
		/// </summary>
		public static byte[] Read (int place, bool flag, string name)
		{
			if (place != RESOURCE) {
				throw new System.ArgumentException ("unknown storage place " + place);
			}
			return File.ReadAllBytes (Path.Combine (ResDir, name));
		}

		private static string FindResDir ()
		{
			for (DirectoryInfo dir = new DirectoryInfo (System.AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
				string res = Path.Combine (dir.FullName, "res");
				if (Directory.Exists (res)) {
					return res;
				}
			}
			return Path.Combine (System.AppContext.BaseDirectory, "res");
		}
	}
}
