namespace main
{
	using data;
	using game;

	/// <summary>
	/// The application's data: the one instance, the saves, the game state and the helpers that
	/// all screens share.
	/// </summary>
	public partial class AppData
	{
		private static AppData instance_;

		public SaveData save_;
		public SystemData sysSave_;
		public Game game_;

		public AppData()
		{
			instance_ = this;
			sysSave_ = new SystemData();
			game_ = new Game();
		}

		public static AppData GetInstance()
		{
			return instance_;
		}

		public static int ClampMin(int value, int min)
		{
			return value < min ? min : value;
		}

		public static int ClampMax(int value, int max)
		{
			return value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			return ClampMax(ClampMin(value, min), max);
		}
	}
}
