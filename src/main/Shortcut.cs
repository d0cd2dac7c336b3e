using System.Collections.Generic;
using kairo.unity.surface;
using kairo.unity.ui;
using surface;

namespace main
{
	/// <summary>
	/// The shortcut buttons of the game screen (cancel and OK in build mode, OK in platform mode):
	/// each is drawn with its frame of sprite set 2 of the game resources and, once the screen is
	/// drawn, becomes a button area (id 5) that clicks its key.
	/// </summary>
	public class Shortcut
	{
		/// <summary>The kind of button, which is also its sprite frame; PAD only keeps a gap.</summary>
		public enum Type
		{
			Cancel = 0,
			PAD = 1,
			Ok = 2,
		}

		private const int SEB_SHORTCUT = 2;

		private static List<Shortcut> shortcuts_ = new List<Shortcut>();
		private static List<Shortcut> registered_ = new List<Shortcut>();
		private static Graphics graphics_;
		private static int pressedKey_ = -1;

		private int x_;
		private int y_;
		private int w_;
		private int h_;
		private int key_;

		/// <summary>
		/// Draws the button of type at x, y and keeps it for RegisterTouches; a tap on it clicks
		/// key. Its area is half the sprite's size, as the game lays the buttons out. A pressed
		/// button is drawn one pixel lower.
		/// </summary>
		public static void AddShortcut(Graphics g, Type type, int x, int y, int key)
		{
			ResourceManager res = AppData.GetInstance().resGame_;
			int[] sprite = res.seb[SEB_SHORTCUT].GetSprite((int)type, 0);
			res.DrawSeb(g, x, y + (pressedKey_ == key ? 1 : 0), SEB_SHORTCUT, (int)type);
			Shortcut s = new Shortcut();
			s.x_ = x + g.GetOriginX();
			s.y_ = y + g.GetOriginY();
			s.w_ = sprite[(int)ImageData.Width] / 2;
			s.h_ = sprite[(int)ImageData.Height] / 2;
			s.key_ = key;
			shortcuts_.Add(s);
			graphics_ = g;
		}

		/// <summary>
		/// Adds the touch areas of the buttons drawn since the last call, over everything drawn
		/// before; they are the buttons that touches reach until the next call.
		/// </summary>
		public static void RegisterTouches()
		{
			foreach (Shortcut s in shortcuts_) {
				GameView.AddTouch(graphics_, 5, s.x_ - graphics_.GetOriginX(), s.y_ - graphics_.GetOriginY(), s.w_, s.h_, GameView.V_BUTTON | s.key_);
			}
			List<Shortcut> registered = registered_;
			registered_ = shortcuts_;
			shortcuts_ = registered;
			shortcuts_.Clear();
		}

		/// <summary>
		/// Drops the buttons registered so far. Buttons drawn since (into the map's offscreen
		/// image, which is drawn after the screen) are kept for the next RegisterTouches.
		/// </summary>
		public static void removeAllShortcuts()
		{
			registered_.Clear();
		}

		/// <summary>Follows a touch on a button area, to draw the button pressed while it is held.</summary>
		public static void OnTouchEvent(TouchEvent e)
		{
			if ((e.component.value & 0xFFFF0000) != GameView.V_BUTTON) {
				return;
			}
			int key = e.component.value & 0xFFFF;
			if (e.type == TouchEvent.PRESSED) {
				foreach (Shortcut s in registered_) {
					if (s.key_ == key) {
						pressedKey_ = key;
					}
				}
			} else if (e.type == TouchEvent.RELEASED) {
				pressedKey_ = -1;
			}
		}
	}
}
