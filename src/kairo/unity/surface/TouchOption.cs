namespace kairo.unity.surface
{
	/// <summary>
	/// How a touch area behaves: flags, arguments handed to the form with its events, margins
	/// around the area that still catch a touch, the keys a tap clicks, and dragging.
	/// </summary>
	public class TouchOption
	{
		/// <summary>Anchors that screens use when they place their own touch areas.</summary>
		public static class AnchorType
		{
			public const int FORM_CENTER = 16;
			public const int FULL_HEIGHT = 32;
		}

		/// <summary>
		/// The area is a bar with args { count, shown, select type }: where it is touched along
		/// its length chooses the first of the shown entries, as its value.
		/// </summary>
		public const int FLAG_BAR = 0x2;
		/// <summary>A list element (ScrollList.AddElementTouch flag 1): a tap chooses it and clicks the decide key.</summary>
		public const int FLAG_SELECT = 0x1;
		/// <summary>The area marks the selected entry (see GameView.CheckMarker).</summary>
		public const int FLAG_MARKER = 0x10;
		/// <summary>A tap also clicks the decide key after the value is set.</summary>
		public const int FLAG_DECIDE = 0x100;
		/// <summary>A bar that also keeps the selection (args[2]) among the shown entries.</summary>
		public const int FLAG_WITH_SELECT_MOVE = 0x200;

		public int flag;
		public int[] args;
		public int marginLeft;
		public int marginRight;
		public int marginTop;
		public int marginBottom;
		public int keys;
		public bool drag;

		/// <summary>A button of a form window, laid out by the window: no margin.</summary>
		public static TouchOption FORM {
			get { return Create(); }
		}

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flag)
		{
			TouchOption o = new TouchOption();
			o.flag = flag;
			return o;
		}

		public static TouchOption Create(params int[] args)
		{
			TouchOption o = new TouchOption();
			o.args = args;
			return o;
		}

		/// <summary>An area that follows a drag; x and y say which axes move (1) or not (0): every caller moves both.</summary>
		public static TouchOption Drag(int x, int y)
		{
			TouchOption o = new TouchOption();
			o.drag = true;
			return o;
		}

		public TouchOption Flag(int flag)
		{
			this.flag |= flag;
			return this;
		}

		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			marginLeft = left;
			marginRight = right;
			marginTop = top;
			marginBottom = bottom;
			return this;
		}

		/// <summary>The key mask that a tap on the area clicks instead of setting its value.</summary>
		public TouchOption Keys(int keys)
		{
			this.keys = keys;
			return this;
		}

		internal bool Check(int flag)
		{
			return (this.flag & flag) != 0;
		}

		internal bool IsBar()
		{
			return args != null && args.Length == 3 && Check(FLAG_BAR | FLAG_WITH_SELECT_MOVE);
		}
	}
}
