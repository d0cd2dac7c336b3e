namespace game
{
	/// <summary>
	/// Which way a train runs past its platform, by the side its passengers step off to: UP
	/// toward the cells before the track (Map.DIRECT[0]), DOWN toward the cells after it
	/// (Map.DIRECT[2]).
	/// </summary>
	public static class DIR {
		public const int UP = 0;
		public const int DOWN = 2;
	}
}
