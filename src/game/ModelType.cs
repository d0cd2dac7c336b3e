namespace game
{
	/// <summary>
	/// The kinds of chip model (ChipModel.type_) that the map treats differently. The drawing code
	/// tests the same numbers directly (2 platform, 6 stair, 7 floor, 8 elevator).
	/// </summary>
	public static class ModelType {
		public const int PLATFORM = 2;
		public const int ENTER_WICKET = 3;
		public const int EXIT_WICKET = 4;
		public const int TICKET_MACHINE = 5;
		public const int STAIR = 6;
		public const int FLOOR = 7;
		public const int ELEVATOR = 8;
		/// <summary>Unexplored floor (AppData.hideChip_).</summary>
		public const int HIDE = 11;
	}

	/// <summary>
	/// Bits of ChipModel.flag_ that the game reads by name.
	/// </summary>
	public static class ModelFlag {
		/// <summary>The model has no turned view; its picture is always shown at frame 0.</summary>
		public const int UNSEEN = 2;
	}

	/// <summary>
	/// Character.generation_ values read by name.
	/// </summary>
	public static class Generation {
		/// <summary>Couples (two people walking as one customer).</summary>
		public const int COUPE = 3;
	}

	/// <summary>
	/// How a human was sent to its target (Human.SetTarget).
	/// </summary>
	public static class Route {
		/// <summary>No particular route: the human walks there and uses the facility.</summary>
		public const int NONE = 0;
		/// <summary>The human is on the way to board a train at its platform.</summary>
		public const int BOARD = 1;
	}
}
