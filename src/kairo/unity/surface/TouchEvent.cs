namespace kairo.unity.surface
{
	/// <summary>
	/// One touch happening on a touch area: what happened (type), on which area (component), where
	/// in game coordinates, how far it moved since the last event, and the pinch change.
	/// </summary>
	public class TouchEvent
	{
		/// <summary>The finger went down on the area.</summary>
		public const int PRESSED = 0;
		/// <summary>The finger that went down on the area left the screen.</summary>
		public const int RELEASED = 1;
		/// <summary>A finger went down on the area or, pressed, moved onto it.</summary>
		public const int FOCUSED = 2;
		/// <summary>The finger went down and up on the same area: a tap.</summary>
		public const int CLICKED = 5;
		/// <summary>The pressed finger moved.</summary>
		public const int DRAGGED = 8;
		/// <summary>Two fingers moved apart or together; pinch holds the change.</summary>
		public const int PINCHED = 12;

		public int type;
		public TouchComponent component;
		public int x;
		public int y;
		public int dx;
		public int dy;
		public int pinch;

		public TouchEvent(int type, TouchComponent component, int x, int y)
		{
			this.type = type;
			this.component = component;
			this.x = x;
			this.y = y;
		}
	}
}
