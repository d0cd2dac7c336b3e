using System.Collections.Generic;
using System.Reflection;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace surface
{
	/// <summary>
	/// The game's view: the size of the game screen in game pixels and its touch areas. While the
	/// forms draw, they add touch areas (an id saying what kind of area, a value, an option); the
	/// next frame the touches made meanwhile are given to the top form through those areas.
	///
	/// A touch goes to the area under it that was added last (drawn on top); if none lies under
	/// it, to the nearest area whose margins reach it. Only areas of the top form count, and once
	/// that form has begun a window, only the areas added since. The form first gets the
	/// TouchEvent (OnTouchEvent, when the form has one); when that returns true, a tap applies the
	/// area: its option's keys are clicked, or on a KEY_AREA its value is clicked as a key mask,
	/// or a value of 0 clicks the decide key, or else the form's SetTouchValue gets the value and
	/// its low 16 bits as a signed short (a V_BUTTON value thus clicks key 1 &lt;&lt; low bits). An option with the decide flag clicks the decide key after the value,
	/// and so does a tap on an entry (a row, a list element or a tile, with no flag but the
	/// marker) that the form had already chosen when the finger went down: a first tap chooses,
	/// a second decides. A finger that goes down on an area, or moves onto it, focuses it.
	/// A bar (TouchOption.FLAG_BAR) sets its value from where it is pressed and dragged instead.
	/// </summary>
	public class GameView
	{
		/// <summary>The value type of an area that stands for a key: V_BUTTON | key number.</summary>
		public const int V_BUTTON = 0x00010000;
		/// <summary>The kind (id) of an area whose value is a key mask that a tap clicks.</summary>
		public const int KEY_AREA = 1;

		private const int INPUT_DOWN = 0;
		private const int INPUT_MOVE = 1;
		private const int INPUT_UP = 2;
		private const int INPUT_PINCH = 3;

		private int gameWidth_;
		private int gameHeight_;
		private List<TouchComponent> components_ = new List<TouchComponent>();
		private List<TouchComponent> shown_ = new List<TouchComponent>();
		private int windowStart_;
		private bool inWindow_;
		private List<int[]> input_ = new List<int[]>();
		private bool down_;
		private int firstTouchId_ = -1;
		private TouchComponent captured_;
		private TouchComponent focused_;
		private bool chosen_;
		public int lastTouchX;
		public int lastTouchY;

		public GameView(int width, int height)
		{
			gameWidth_ = width;
			gameHeight_ = height;
		}

		public static GameView GetInstance()
		{
			return SurfaceManager.view_;
		}

		public int GetGameWidth()
		{
			return gameWidth_;
		}

		public int GetGameHeight()
		{
			return gameHeight_;
		}

		internal void SetGameSize(int width, int height)
		{
			gameWidth_ = width;
			gameHeight_ = height;
		}

		/// <summary>View pixels per game pixel, in percent: the stand-in screen shows the game 1:1.</summary>
		public float GetScaleRatio()
		{
			return 100f;
		}

		// ---- touch areas

		/// <summary>An area over the whole screen: touching anywhere.</summary>
		public static void AddTouch(int id)
		{
			AddTouch(id, 0, null);
		}

		public static void AddTouch(int id, TouchOption option)
		{
			AddTouch(id, 0, option);
		}

		public static void AddTouch(int id, int value)
		{
			AddTouch(id, value, null);
		}

		private static void AddTouch(int id, int value, TouchOption option)
		{
			GameView view = GetInstance();
			view.Add(id, 0, 0, view.gameWidth_, view.gameHeight_, value, option);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h)
		{
			AddTouch(g, id, x, y, w, h, 0, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
		{
			AddTouch(g, id, x, y, w, h, value, null);
		}

		/// <summary>An area at x, y (from the origin of g) of w by h.</summary>
		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			GetInstance().Add(id, x + g.GetOriginX(), y + g.GetOriginY(), w, h, value, option);
		}

		/// <summary>An area over the sprite of frame of seb drawn at x, y.</summary>
		public static void AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			int[] sprite = seb.GetSprite(frame, 0);
			AddTouch(g, id, x + sprite[(int)ImageData.DstX_add], y + sprite[(int)ImageData.DstY_add],
				sprite[(int)ImageData.Width], sprite[(int)ImageData.Height], value, option);
		}

		/// <summary>A button (id 5) drawn with sprite sebId.</summary>
		public static void AddButton(Graphics g, int x, int y, int w, int h, int sebId, int value, TouchOption option)
		{
			AddTouch(g, 5, x, y, w, h, value, option);
		}

		private void Add(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			FormBase form = FormManager.GetInstance().GetDrawingForm();
			if (form == null) {
				form = FormManager.GetInstance().GetTopForm();
			}
			components_.Add(new TouchComponent(form, id, x, y, w, h, value, option));
		}

		/// <summary>
		/// True when the area id with value was on screen at the last drawing and is the one the
		/// form has chosen (its touch value equals the value's low 16 bits): the area that shows
		/// the marker.
		/// </summary>
		public static bool CheckMarker(int id, int value)
		{
			foreach (TouchComponent c in GetInstance().shown_) {
				if (c.id == id && c.value == value && c.form != null) {
					return c.form.GetTouchValue(value, 0) == Low(value);
				}
			}
			return false;
		}

		/// <summary>The low 16 bits of a touch value, as MyFormBase.Tv packs them (0xFFFF is -1).</summary>
		private static int Low(int value)
		{
			return (short)(value & 0xFFFF);
		}

		/// <summary>The area id with value added at the last drawing, or null.</summary>
		public TouchComponent GetComponent(int id, int value)
		{
			foreach (TouchComponent c in components_) {
				if (c.id == id && c.value == value) {
					return c;
				}
			}
			return null;
		}

		/// <summary>Drops every touch area added so far in this drawing.</summary>
		public void ClearTouchComponent()
		{
			components_.Clear();
			windowStart_ = 0;
		}

		/// <summary>A window opens: it covers the areas its form added before it.</summary>
		public void BeginWindow(Graphics g)
		{
			if (!inWindow_) {
				windowStart_ = components_.Count;
			}
			inWindow_ = true;
		}

		/// <summary>The window is closed; a window begun later covers what came before it.</summary>
		public void EndWindow()
		{
			inWindow_ = false;
		}

		/// <summary>A new drawing of all forms starts: the areas of the last one are put by.</summary>
		public void BeginPaint()
		{
			shown_ = components_;
			components_ = new List<TouchComponent>();
			windowStart_ = 0;
			inWindow_ = false;
		}

		/// <summary>The areas a touch can reach now, the one tried first (added last) first.</summary>
		public List<TouchComponent> GetTouchComponents()
		{
			List<TouchComponent> list = new List<TouchComponent>();
			FormBase top = FormManager.GetInstance().GetTopForm();
			for (int i = components_.Count - 1; i >= windowStart_; i--) {
				TouchComponent c = components_[i];
				if (c.form == top) {
					list.Add(c);
				}
			}
			return list;
		}

		private TouchComponent HitTest(int x, int y)
		{
			List<TouchComponent> list = GetTouchComponents();
			foreach (TouchComponent c in list) {
				if (c.Contains(x, y)) {
					return c;
				}
			}
			TouchComponent near = null;
			int best = int.MaxValue;
			foreach (TouchComponent c in list) {
				if (c.ContainsWithMargin(x, y)) {
					int d = c.Distance2(x, y);
					if (d < best) {
						best = d;
						near = c;
					}
				}
			}
			return near;
		}

		// ---- touches

		/// <summary>A finger goes down at x, y (game coordinates); any thread may report it.</summary>
		public void TouchDown(int x, int y)
		{
			lock (input_) {
				input_.Add(new int[] { INPUT_DOWN, x, y });
			}
		}

		/// <summary>The finger moves to x, y.</summary>
		public void TouchMove(int x, int y)
		{
			lock (input_) {
				input_.Add(new int[] { INPUT_MOVE, x, y });
			}
		}

		/// <summary>The finger leaves the screen at x, y.</summary>
		public void TouchUp(int x, int y)
		{
			lock (input_) {
				input_.Add(new int[] { INPUT_UP, x, y });
			}
		}

		/// <summary>A tap: down and up at x, y.</summary>
		public void Tap(int x, int y)
		{
			TouchDown(x, y);
			TouchUp(x, y);
		}

		/// <summary>Two fingers at x, y move apart (change &gt; 0) or together: the area there gets a pinch.</summary>
		public void Pinch(int x, int y, int change)
		{
			lock (input_) {
				input_.Add(new int[] { INPUT_PINCH, x, y, change });
			}
		}

		/// <summary>True while a finger is down that went down on an area of kind id.</summary>
		public bool CheckFirstTouch(int id)
		{
			return down_ && firstTouchId_ == id;
		}

		/// <summary>Gives the touches made since the last frame to the forms, in order.</summary>
		public void ProcessTouches()
		{
			int[][] input;
			lock (input_) {
				input = input_.ToArray();
				input_.Clear();
			}
			foreach (int[] t in input) {
				int x = t[1];
				int y = t[2];
				if (t[0] == INPUT_PINCH) {
					TouchComponent p = HitTest(x, y);
					if (p != null) {
						Send(TouchEvent.PINCHED, p, x, y, 0, 0, t[3]);
					}
					continue;
				}
				int dx = x - lastTouchX;
				int dy = y - lastTouchY;
				lastTouchX = x;
				lastTouchY = y;
				if (t[0] == INPUT_DOWN) {
					down_ = true;
					captured_ = HitTest(x, y);
					focused_ = captured_;
					firstTouchId_ = captured_ != null ? captured_.id : -1;
					chosen_ = captured_ != null && IsChosen(captured_);
					if (captured_ != null && Send(TouchEvent.PRESSED, captured_, x, y, 0, 0)) {
						Slide(captured_, x, y);
					}
					if (captured_ != null) {
						Send(TouchEvent.FOCUSED, captured_, x, y, 0, 0);
					}
				} else if (t[0] == INPUT_MOVE && down_) {
					if (captured_ != null && Send(TouchEvent.DRAGGED, captured_, x, y, dx, dy)) {
						Slide(captured_, x, y);
					}
					TouchComponent over = HitTest(x, y);
					if (over != null && over != focused_ && over != captured_) {
						Send(TouchEvent.FOCUSED, over, x, y, dx, dy);
					}
					focused_ = over;
				} else if (t[0] == INPUT_UP && down_) {
					down_ = false;
					firstTouchId_ = -1;
					TouchComponent c = captured_;
					captured_ = null;
					focused_ = null;
					if (c == null) {
						continue;
					}
					Send(TouchEvent.RELEASED, c, x, y, dx, dy);
					if (c.ContainsWithMargin(x, y) && Send(TouchEvent.CLICKED, c, x, y, 0, 0)) {
						Apply(c);
					}
				}
			}
		}

		private bool Send(int type, TouchComponent c, int x, int y, int dx, int dy, int pinch = 0)
		{
			if (c.form == null) {
				return true;
			}
			TouchEvent e = new TouchEvent(type, c, x, y);
			e.dx = dx;
			e.dy = dy;
			e.pinch = pinch;
			// Forms that take touch events declare OnTouchEvent(TouchEvent) themselves.
			MethodInfo m = c.form.GetType().GetMethod("OnTouchEvent", new System.Type[] { typeof(TouchEvent) });
			if (m == null || m.ReturnType != typeof(bool)) {
				return true;
			}
			return (bool)m.Invoke(c.form, new object[] { e });
		}

		/// <summary>
		/// On a bar, the place touched along it chooses the first shown entry: the bar's value
		/// gets it, and with FLAG_WITH_SELECT_MOVE the selection is kept among the shown entries.
		/// </summary>
		private void Slide(TouchComponent c, int x, int y)
		{
			if (!c.option.IsBar() || c.form == null) {
				return;
			}
			int[] a = c.option.args;
			int steps = a[0] - a[1] + 1;
			if (steps <= 0) {
				return;
			}
			bool vertical = c.height >= c.width;
			int along = vertical ? y - c.paintY : x - c.paintX;
			int length = vertical ? c.height : c.width;
			int pos = System.Math.Max(0, System.Math.Min(steps - 1, along * steps / length));
			c.form.SetTouchValue(c.value, pos);
			if (c.option.Check(TouchOption.FLAG_WITH_SELECT_MOVE)) {
				int select = c.form.GetTouchValue(a[2], 0);
				select = System.Math.Max(pos, System.Math.Min(pos + a[1] - 1, select));
				c.form.SetTouchValue(a[2], select);
			}
		}

		/// <summary>An entry of a selection (a row 3, a list element 11, a tile 24) that its form has chosen.</summary>
		private static bool IsChosen(TouchComponent c)
		{
			return (c.id == 3 || c.id == 11 || c.id == 24) && c.form != null && c.option.keys == 0
				&& (c.option.flag & ~TouchOption.FLAG_MARKER) == 0 && c.form.GetTouchValue(c.value, 0) == Low(c.value);
		}

		private void Apply(TouchComponent c)
		{
			if (c.option.drag || c.option.IsBar() || c.form == null) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			if (c.option.keys != 0) {
				canvas.KeyClick(c.option.keys);
			} else if (c.id == KEY_AREA) {
				canvas.KeyClick(c.value);
			} else if (c.value == 0) {
				canvas.KeyClick(Canvas.KEY_ENTER);
			} else {
				c.form.SetTouchValue(c.value, Low(c.value));
				if (chosen_ || c.option.Check(TouchOption.FLAG_DECIDE | TouchOption.FLAG_SELECT)) {
					canvas.KeyClick(Canvas.KEY_ENTER);
				}
			}
		}

		// ---- effects

		public TouchEffect AddEffect(int id, int x, int y)
		{
			return TouchEffectManager.GetInstance().Add(id, x, y, -1, null);
		}

		/// <summary>An effect of frames frames (-1: its usual length) over component c.</summary>
		public TouchEffect AddEffect(int id, int x, int y, int frames, TouchComponent c)
		{
			return TouchEffectManager.GetInstance().Add(id, x, y, frames, c);
		}
	}
}
