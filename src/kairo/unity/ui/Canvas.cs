using device;
using surface;

namespace kairo.unity.ui
{
	/// <summary>
	/// The game's screen and keypad. Keys are numbered 0 to 31 (KEYID_) and tested as bit masks
	/// (KEY_ = 1 &lt;&lt; KEYID_). Each frame DecideKeyState fixes what the forms see: the state (held), the
	/// pulse (went down, or was clicked by a touch, since the last decision) and the repeat (the
	/// pulse, then every repeat interval while held).
	/// </summary>
	public class Canvas
	{
		// Key numbers, and the masks that CheckKeyState, CheckKeyPulse and KeyClick take.
		public const int KEYID_LEFT = 16;
		public const int KEYID_UP = 17;
		public const int KEYID_RIGHT = 18;
		public const int KEYID_DOWN = 19;
		public const int KEYID_ENTER = 20;
		public const int KEYID_SOFT_LEFT = 21;
		public const int KEYID_SOFT_RIGHT = 22;
		public const int KEYID_USER1 = 25;
		public const int KEYID_USER2 = 26;

		public const int KEY_LEFT = 1 << KEYID_LEFT;
		public const int KEY_UP = 1 << KEYID_UP;
		public const int KEY_RIGHT = 1 << KEYID_RIGHT;
		public const int KEY_DOWN = 1 << KEYID_DOWN;
		public const int KEY_ENTER = 1 << KEYID_ENTER;
		public const int KEY_SOFT_LEFT = 1 << KEYID_SOFT_LEFT;
		public const int KEY_SOFT_RIGHT = 1 << KEYID_SOFT_RIGHT;
		public const int KEY_USER1 = 1 << KEYID_USER1;
		public const int KEY_USER2 = 1 << KEYID_USER2;

		/// <summary>The key names, by key number (null where no key is).</summary>
		private static readonly string[] KEY_NAMES = {
			"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "ASTERISK", "POUND", null, null, null, null,
			"LEFT", "UP", "RIGHT", "DOWN", "ENTER", "SOFT_LEFT", "SOFT_RIGHT", null, null,
			"USER1", "USER2", "USER3", "USER4", "USER5", "USER6", "USER7",
		};

		private static Canvas instance_;

		private int held_;
		private int pressed_;
		private int click_;
		private int state_;
		private int pulse_;
		private int repeat_;
		private int[] heldFrames_ = new int[32];
		private int repeatInterval_ = 10;
		private SurfaceManager surfaceManager_;

		private Canvas()
		{
		}

		public static Canvas GetInstance()
		{
			if (instance_ == null) {
				instance_ = new Canvas();
			}
			return instance_;
		}

		/// <summary>The key number of a key name ("ENTER", "LEFT", "5", "SOFT_RIGHT"...), or -1.</summary>
		public static int GetKeyId(string name)
		{
			for (int i = 0; i < KEY_NAMES.Length; i++) {
				if (KEY_NAMES[i] != null && KEY_NAMES[i] == name) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>The keypad reports that key went down (any thread may report it).</summary>
		public void KeyPressed(int key)
		{
			lock (this) {
				held_ |= 1 << key;
				pressed_ |= 1 << key;
			}
		}

		/// <summary>The keypad reports that key came up.</summary>
		public void KeyReleased(int key)
		{
			lock (this) {
				held_ &= ~(1 << key);
			}
		}

		/// <summary>Clicks the keys of mask as a touch does: they pulse at the next decision.</summary>
		public void KeyClick(int mask)
		{
			click_ |= mask;
		}

		/// <summary>Fixes the key state the forms see until the next decision.</summary>
		public void DecideKeyState()
		{
			lock (this) {
				Decide();
			}
		}

		private void Decide()
		{
			pulse_ = pressed_ | click_;
			state_ = held_;
			repeat_ = pulse_;
			for (int key = 0; key < 32; key++) {
				int bit = 1 << key;
				if ((pulse_ & bit) != 0) {
					heldFrames_[key] = 0;
				} else if ((held_ & bit) != 0) {
					heldFrames_[key]++;
					if (repeatInterval_ > 0 && heldFrames_[key] % repeatInterval_ == 0) {
						repeat_ |= bit;
					}
				}
			}
			pressed_ = 0;
			click_ = 0;
		}

		public bool CheckKeyState(int mask)
		{
			return (state_ & mask) != 0;
		}

		public bool CheckKeyPulse(int mask)
		{
			return (pulse_ & mask) != 0;
		}

		public bool CheckKeyRepeat(int mask)
		{
			return (repeat_ & mask) != 0;
		}

		/// <summary>The keys held on the keypad right now, as a bit mask.</summary>
		public int GetKeypadState()
		{
			return held_;
		}

		/// <summary>Forgets this frame's decided keys and any pending presses and clicks.</summary>
		public void ClearKeyBuffer()
		{
			state_ = 0;
			pulse_ = 0;
			repeat_ = 0;
			pressed_ = 0;
			click_ = 0;
		}

		/// <summary>Frames between repeats of a held key.</summary>
		public void SetKeyRepeatInterval(int frames)
		{
			repeatInterval_ = frames;
		}

		/// <summary>Frames within which a second press would count as a double press; no form asks for one.</summary>
		public void SetKeyDoubleInterval(int frames)
		{
		}

		/// <summary>Ends painting on g: its origin and clip go back to the whole screen.</summary>
		public void EndPaint(Graphics g)
		{
			g.SetOrigin(0, 0);
			g.ClearClip();
		}

		public SurfaceManager GetSurfaceManager()
		{
			return surfaceManager_;
		}

		public void SetSurfaceManager(SurfaceManager manager)
		{
			surfaceManager_ = manager;
		}

		/// <summary>Opens url in the device's web browser.</summary>
		public static void OpenBrowser(string url)
		{
			Device.OpenBrowser(url);
		}
	}
}
