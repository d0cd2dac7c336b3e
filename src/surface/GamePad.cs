namespace surface
{
	/// <summary>The on-screen game pad. hide_ is true while it is not shown; the stand-in screen shows none.</summary>
	public class GamePad
	{
		private static GamePad instance_;
		public bool hide_ = true;

		public static GamePad GetInstance()
		{
			if (instance_ == null) {
				instance_ = new GamePad();
			}
			return instance_;
		}
	}
}
