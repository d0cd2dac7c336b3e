using kairo.unity.ui;

namespace kairo.unity.surface
{
	/// <summary>
	/// A short touch feedback shown over the screen for some frames: a ring growing round a
	/// tapped button or tab. arg_ carries what the game attaches to it (a person, a map chip).
	/// </summary>
	public class TouchEffect
	{
		public const int ID_BUTTON = 0;
		public const int ID_BUILDTAB = 1;
		public const int ID_HUMAN = 2;
		public const int ID_MAPCHIP = 3;

		/// <summary>Frames an effect lasts when its caller gives none (-1).</summary>
		internal const int DEFAULT_FRAMES = 10;

		public int id;
		public int x;
		public int y;
		public int frame;
		public int frames;
		public TouchComponent component;
		public object arg_;

		public TouchEffect(int id, int x, int y, int frames, TouchComponent component)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.frames = frames > 0 ? frames : DEFAULT_FRAMES;
			this.component = component;
		}

		/// <summary>Advances one frame; false once the effect has run out.</summary>
		internal bool Update()
		{
			frame++;
			return frame < frames;
		}

		/// <summary>
		/// Draws the ring round the tapped area, growing by one pixel a frame. Effects without an
		/// area (a person or a chip picked up) are drawn by the game from arg_.
		/// </summary>
		internal void Draw(Graphics g)
		{
			if (component == null) {
				return;
			}
			g.SetColor(255, 255, 255);
			g.DrawRect2(component.paintX - frame, component.paintY - frame, component.width + frame * 2, component.height + frame * 2);
		}
	}
}
