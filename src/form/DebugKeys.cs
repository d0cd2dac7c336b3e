using kairo.unity.ui;

namespace form {
	/// <summary>
	/// The key masks that the debug menu reads and gives its touch areas (Canvas key masks; UP
	/// and RIGHT are also the value types of its row and drag-bar touches).
	/// </summary>
	public static class KEY {
		public const int LEFT = Canvas.KEY_LEFT;
		public const int UP = Canvas.KEY_UP;
		public const int RIGHT = Canvas.KEY_RIGHT;
		public const int DOWN = Canvas.KEY_DOWN;
		public const int ENTER = Canvas.KEY_ENTER;
		public const int SOFT_LEFT = Canvas.KEY_SOFT_LEFT;
		public const int SOFT_RIGHT = Canvas.KEY_SOFT_RIGHT;
	}

	/// <summary>
	/// The kinds of touch area the debug menu adds (GameView.AddTouch ids, as the screens use
	/// them: 3 a row that is selected, 13 a drag bar; its buttons, whose values are the key masks
	/// above, are GameView.KEY_AREA: a tap clicks their key).
	/// </summary>
	public static class TOUCH {
		public const int SELECT_MOVE = 3;
		public const int SELECT = surface.GameView.KEY_AREA;
		public const int LEFT = surface.GameView.KEY_AREA;
		public const int RIGHT = surface.GameView.KEY_AREA;
		public const int LIST_DRAG = 13;
	}

	/// <summary>
	/// Sprites of the common resource (apdat_.resCom_) that the debug menu draws: HARI, the
	/// pointing hand of its soft buttons.
	/// </summary>
	public static class SEB {
		public const int HARI = 139;
	}
}
