/*
 * Base class for the game's forms. Init caches the application singletons, and the class counts
 * update and draw frames. It also offers shared helpers for number and currency text, translation,
 * dialogs, window layout and touch registration. Dialogs go out through Push; Pop(int) stores a
 * result that GetResult returns. GetTouchValue and SetTouchValue dispatch on the high 16 bits of a
 * packed type built by Tv, reading or writing save slots with side effects such as volume,
 * orientation and redraw. DrawWindow and AddTouch return arrays reused on every call, and Init
 * must run before members that use the cached fields.
 */
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using main;
using ext.util;
using TouchEvent = kairo.unity.surface.TouchEvent;
using TouchOption = kairo.unity.surface.TouchOption;

namespace form
{
	public partial class MyFormBase : kairo.unity.form.FormBase
	{
		/// <summary>
		/// Cached by Init; the members below that use these references expect Init to have run
		/// first.
		/// </summary>
		internal IApplication app_;
		internal AppData apdat_;
		internal Canvas canvas_;
		internal FormManager formMan_;
		internal GameView view_;
		internal GamePad pad_;
		/// <summary>
		/// Frame counters advanced by Update and Draw; they wrap to 0 rather than overflow.
		/// </summary>
		internal int update_;
		internal int draw_;
		/// <summary>
		/// Last dialog built by the two- and three-argument Push overloads; the one-argument Push
		/// does not store its dialog here.
		/// </summary>
		internal SubForm dialog_;
		/// <summary>
		/// Value handed back by Pop(int); Init resets it to -1 before any dialog has returned.
		/// </summary>
		internal int result_;
		/// <summary>
		/// Advanced by DrawWindow only while this form is the top form.
		/// </summary>
		internal int arwFrame_;
		/// <summary>
		/// When set on this form or its parent_, AddTouch skips registering 0x24 commands.
		/// </summary>
		internal bool touchCommandCnacel_;
		internal MyFormBase parent_;
		internal bool shouldDraw_;
		internal static int TITLE_HEIGHT = 16;
		/// <summary>
		/// Bit flags for DrawWindow's flag argument; LEFT_ARW and RIGHT_ARW are forced on whenever
		/// pageMax is above 1.
		/// </summary>
		internal static int WNDFLAG_LEFT_ARW = 1;
		internal static int WNDFLAG_RIGHT_ARW = 2;
		internal static int WNDFLAG_BOX = 4;
		/// <summary>
		/// Indices into the array DrawWindow returns; WNDRET_BOX_END is its length.
		/// </summary>
		internal static int WNDRET_TOP = 0;
		internal static int WNDRET_RIGHT = 1;
		internal static int WNDRET_BOTTOM = 2;
		internal static int WNDRET_LEFT = 3;
		internal static int WNDRET_WIDTH = 4;
		internal static int WNDRET_HEIGHT = 5;
		internal static int WNDRET_BOX_TOP = 6;
		internal static int WNDRET_BOX_RIGHT = 7;
		internal static int WNDRET_BOX_BOTTOM = 8;
		internal static int WNDRET_BOX_LEFT = 9;
		internal static int WNDRET_BOX_WIDTH = 10;
		internal static int WNDRET_BOX_HEIGHT = 11;
		internal static int WNDRET_BOX_END = 12;
		/// <summary>
		/// Static, so every form shares these buffers, and each call to AddTouch or Camera
		/// overwrites what an earlier call returned.
		/// </summary>
		private static int[] touchArea_ = new int[4];
		private static int[] touchCommand = new int[3];
		/// <summary>
		/// Allocated on first DrawWindow call and reused afterwards, so its contents change on each
		/// call.
		/// </summary>
		private int[] drawWindow_tmp;
		internal MyFormBase(int id) : base(id)
		{
		}

		public override bool Init()
		{
			app_ = IApplication.GetCurrentApp();
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			view_ = SurfaceManager.view_;
			pad_ = SurfaceManager.gpad_;
			result_ = -1;
			canvas_.DecideKeyState();
			return true;
		}

		public override bool Update()
		{
			// The counter never exceeds int.MaxValue - 1, so adding 1 cannot overflow, and the
			// modulo turns int.MaxValue back into 0.
			update_ = (update_ + 1) % int.MaxValue;
			return true;
		}

		public override void Draw(Graphics g)
		{
			draw_ = (draw_ + 1) % int.MaxValue;
		}

		public override bool Resume()
		{
			return true;
		}

		public override void Suspend()
		{
			base.Suspend();
		}

		public override bool Finish()
		{
			return true;
		}

		/// <summary>
		/// Takes the sign from value, formats the absolute value, and when cs is true walks the
		/// digits from the right, adding a comma before each full group of three. For example,
		/// -1234567 becomes "-1,234,567".
		/// </summary>
		public static string Unit(long value, bool cs)
		{
			bool plus = value < 0;
			string uni = java.lang.JString.ValueOf (java.lang.JMath.Abs(value));
			
			if (cs) {
				string str = uni;
				uni = string.Empty;
				
				int i;
				int cidx = 0;
				for (i = java.lang.StringEx.Length(str)-1; i >= 0; i--) {
					// The guard cidx > 0 keeps a comma from being added after the last digit.
					if (cidx > 0 && cidx % 3 == 0) {
						uni = ',' + uni;
					}
					uni = java.lang.StringEx.CharAt(str, i) + uni;
					cidx++;
				}
			}
			if (plus) {
				uni = "-" + uni;
			}
			
			return uni;
		}

		internal static string Comma (long value) {
			return Unit(value, true);
		}

		internal string Format (string str, int len) {
			return StringUtil.FormatString (str, len);
		}

		internal string Format (string str, int len, char padding) {
			return StringUtil.FormatString (str, len, padding);
		}

		internal string Format (int v, int len) {
			return StringUtil.FormatString(java.lang.JString.ValueOf (v), len);
		}
		
		internal string Format (int v, int len, char padding) {
			return StringUtil.FormatString(java.lang.JString.ValueOf (v), len, padding);
		}

		internal string Format (long v, int len) {
			return StringUtil.FormatString(java.lang.JString.ValueOf (v), len);
		}
		
		internal string Format (long v, int len, char padding) {
			return StringUtil.FormatString(java.lang.JString.ValueOf (v), len, padding);
		}

		public static string Replace(string text, string arg)
		{
			return StringUtil.Replace(text, arg);
		}

		public string Replace(string text, string oldStr, string newStr)
		{
			return StringUtil.Replace(text, oldStr, newStr);
		}

		/// <summary>
		/// True only when this form is on top of the FormManager stack and the application has
		/// focus.
		/// </summary>
		internal bool Active() {
			FormManager fm = FormManager.GetInstance();
			return (this == fm.GetTopForm() && app_.Focus());
		}
		
		internal bool Push (string text) {
			// Single-command dialog with the default selection at index 0.
			return base.Push(SubForm.MakeDialog(text, "了解", 0, "信息"));
		}
		
		internal bool Push (string text, string cmds) {
			dialog_ = SubForm.MakeDialog(text, cmds, 0, "信息");
			return base.Push(dialog_);
		}
		
		internal bool Push (string text, string cmds, int defaultSelect) {
			dialog_ = SubForm.MakeDialog(text, cmds, defaultSelect, "信息");
			return base.Push(dialog_);
		}
		
		internal bool Pop(int result) {
			// Stored before popping so the form underneath can read it through GetResult.
			result_ = result;
			return Pop();
		}
		
		internal bool Check(int flag, int bit) {
			return ((flag & bit) != 0);
		}
		
		internal static bool Jp() {
			return Language.Japanese();
		}
		
		internal static bool En() {
			return Language.English();
		}
		
		public override int GetTouchValue (int type, int index)
		{
			// Only the high 16 bits pick the setting; the low 16 bits, where Tv packs a value, are
			// cleared here.
			type = (int)(type & 0xffff0000L);
			switch (type) {
				case 0x00010000:
				return 0;
				
				case 0x00060000:
				// Types 0x00060000 and 0x001f0000–0x00220000 read save_ slots. Types
				// 0x00070000–0x000B0000 read sysSave_ slots.
				return apdat_.save_.ints[3];
				
				case 0x001f0000:
				return apdat_.save_.ints[47];
				
				case 0x00200000:
				return apdat_.save_.ints[48];
				
				case 0x00210000:
				return apdat_.save_.ints[49];
				
				case 0x00220000:
				return apdat_.save_.ints[50];
				
				case 0x00070000:
				return apdat_.sysSave_.ints[23];
				
				case 0x00080000:
				return apdat_.sysSave_.ints[3];
				
				case 0x00090000:
				return apdat_.sysSave_.ints[4];
				
				case 0x000A0000:
				return apdat_.sysSave_.ints[10];
				
				case 0x000B0000:
				return apdat_.sysSave_.ints[9];
				
				default:
				// Unknown types throw only when Config.PRINT is set; otherwise the method returns
				// 0.
				if (Config.PRINT) {
					throw new System.ArgumentException ("getTouchValue() : not found value type (" + type + ")");
				}
				break;
			}
			return 0;
		}
		
		public override void SetTouchValue (int type, int value)
		{
			kairo.unity.ui.SoundPlayer smaster = kairo.unity.ui.SoundPlayer.GetInstance();
			type = (int)(type & 0xffff0000L);
			switch (type) {
				case 0x00010000:
				// The value picks a single key bit; 3, for example, clicks key mask 8.
				canvas_.KeyClick(1 << value);
				break;
				
				case 0x00060000:
				apdat_.save_.ints[3] = value;
				// The offscreen is rebuilt and every form redrawn so the new setting shows at
				// once.
				apdat_.frmGame_.ResetOffscreen ();
				formMan_.DrawAllForms();
				break;
				
				case 0x001f0000:
				apdat_.save_.ints[47] = value;
				break;
				
				case 0x00200000:
				apdat_.save_.ints[48] = value;
				break;
				
				case 0x00210000:
				apdat_.save_.ints[49] = value;
				break;
				
				case 0x00220000:
				apdat_.save_.ints[50] = value;
				break;
				
				case 0x00070000:
				apdat_.sysSave_.ints[23] = value;
				break;
				
				case 0x00080000:
				// Returns early on an unchanged value, so volume and mute are not reapplied.
				if (apdat_.sysSave_.ints[3] == value) {
					break;
				}
				apdat_.sysSave_.ints[3] = value;
				// Volume for channel 0 is value × 51, so 5 gives 255; a value of 0 also mutes the
				// channel.
				smaster.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
				smaster.SetMute(0, (apdat_.sysSave_.ints[3] == 0));
				smaster.ReflectVolumeAndMute();
				break;
				
				case 0x00090000:
				if (apdat_.sysSave_.ints[4] == value) {
					break;
				}
				apdat_.sysSave_.ints[4] = value;
				smaster.SetVolume (1, apdat_.sysSave_.ints[4] * 51);
				smaster.SetMute (1, (apdat_.sysSave_.ints[4] == 0));
				smaster.ReflectVolumeAndMute ();
				// After channel 1's volume changes, a sound plays on it.
				smaster.Play(apdat_.resSound_.sound[11]);
				break;
				
				case 0x000A0000:
				// This slot also drives YEN, where a value of 1 switches amounts to the "$" form.
				apdat_.sysSave_.ints[10] = value;
				formMan_.DrawAllForms ();
				break;
				
				case 0x000B0000:
				// When Config.ADMOB_ENABLE is set, the setting is left untouched.
				if (Config.ADMOB_ENABLE) {
					break;
				}
				apdat_.sysSave_.ints[9] = value;
				// -1 is passed on to SetOrientation as is; any other value reapplies the current
				// orientation.
				if (value == -1) {
					app_.SetOrientation(-1);
				} else {
					app_.SetOrientation (app_.GetOrientation());
				}
				apdat_.frmGame_.ResetOffscreen ();
				formMan_.DrawAllForms ();
				// The surface manager may be absent, so its rotation check runs only when one is
				// returned.
				if (canvas_.GetSurfaceManager () != null) {
					canvas_.GetSurfaceManager ().CheckScreenRotation (true);
				}
				break;
				
				default:
				if (Config.PRINT) {
					throw new System.ArgumentException ("setTouchValue() : not found value type (" + type + ")");
				}
				break;
			}
		}
		
		public virtual bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		public virtual void SetSoftLabel (int left, int right, int soft3 = -1, int soft4 = -1)
		{
			// Arguments are indices into AppData.softLabels_; soft3 or soft4 left at -1 passes
			// null for that label.
			base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right]
			,soft3 == -1?null:AppData.softLabels_[soft3], soft4 == -1?null:AppData.softLabels_[soft4]);
		}
		
		public int Tv (int type, int value)
		{
			// The & binds before the |, so the value is cut to 16 bits and ORed into the low half.
			// Tv(0x00080000, 3) gives 0x00080003, and a value of -1 packs as 0xFFFF.
			return (type | (short)value & 0xffff);
		}
		
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag) {
			// Overloads fill in barArwSpace -1, page 0 and pageMax -1 as defaults, all ending in
			// the full DrawWindow.
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag);
		}
		
		internal int[] DrawWindow (Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag, int page, int pageMax) {
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, page, pageMax);
		}

		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag) {
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, barArwSpace, flag, 0, -1);
		}
		
		internal int[] DrawWindow (Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag, int page, int pageMax) {
			if (drawWindow_tmp == null) {
				drawWindow_tmp = new int[WNDRET_BOX_END];
			}
			
			// With page 0 and pageMax 3 the title gets " 1/3"; a pageMax of 1 or less adds no page
			// text or arrows.
			if (pageMax > 1) {
				title += " " + (page + 1) + "/" + pageMax;
				if (!Jp ()) {
					barArwSpace += 10;
				}
			}
			if (pageMax > 1) {
				flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
			}
			
			int adjY = 0;
			// Pulls the window up by a negative adjY when its bottom would pass the game height.
			// With origin Y 10, height 200 and game height 220, 10+200+16+6 = 232, so adjY is -12.
			if (g.GetOriginY () + height + TITLE_HEIGHT + 6 > view_.GetGameHeight ()) {
				adjY = view_.GetGameHeight () - (g.GetOriginY () + height + TITLE_HEIGHT + 6);
			}
			apdat_.DrawWindow (g, width, height, adjY, title);
			
			if (apdat_.IsTopForm (this)) {
				arwFrame_ = (arwFrame_ + 1) % int.MaxValue;
			}
			
			// The window is centred on 120 in both axes. With width 100, LEFT is 70 and RIGHT is
			// 170. With height 100 and adjY 0, TOP is 120-50+16 = 86 and BOTTOM is 170. WIDTH and
			// HEIGHT count both edges, giving 101 and 85.
			drawWindow_tmp [WNDRET_TOP] = 120 - height / 2 + TITLE_HEIGHT + adjY;
			drawWindow_tmp [WNDRET_LEFT] = 120 - width / 2;
			drawWindow_tmp [WNDRET_RIGHT] = drawWindow_tmp [WNDRET_LEFT] + width;
			drawWindow_tmp [WNDRET_BOTTOM] = drawWindow_tmp [WNDRET_TOP] + height - TITLE_HEIGHT;
			drawWindow_tmp [WNDRET_WIDTH] = drawWindow_tmp [WNDRET_RIGHT] - drawWindow_tmp [WNDRET_LEFT] + 1;
			drawWindow_tmp [WNDRET_HEIGHT] = drawWindow_tmp [WNDRET_BOTTOM] - drawWindow_tmp [WNDRET_TOP] + 1;
			
			// The inner box is inset from the window edges by sideSpace, topSpace and bottomSpace;
			// it is filled only when WNDFLAG_BOX is set.
			drawWindow_tmp [WNDRET_BOX_LEFT] = drawWindow_tmp [WNDRET_LEFT] + sideSpace;
			drawWindow_tmp [WNDRET_BOX_RIGHT] = drawWindow_tmp [WNDRET_RIGHT] - sideSpace;
			drawWindow_tmp [WNDRET_BOX_TOP] = drawWindow_tmp [WNDRET_TOP] + topSpace;
			drawWindow_tmp [WNDRET_BOX_BOTTOM] = drawWindow_tmp [WNDRET_BOTTOM] - bottomSpace;
			drawWindow_tmp [WNDRET_BOX_WIDTH] = drawWindow_tmp [WNDRET_BOX_RIGHT] - drawWindow_tmp [WNDRET_BOX_LEFT] + 1;
			drawWindow_tmp [WNDRET_BOX_HEIGHT] = drawWindow_tmp [WNDRET_BOX_BOTTOM] - drawWindow_tmp [WNDRET_BOX_TOP] + 1;
			
			if (BitUtil.Check (flag, WNDFLAG_BOX)) {
				apdat_.DrawBox (g, drawWindow_tmp [WNDRET_BOX_LEFT], drawWindow_tmp [WNDRET_BOX_TOP], drawWindow_tmp [WNDRET_BOX_RIGHT], drawWindow_tmp [WNDRET_BOX_BOTTOM]);
			}
			
			return drawWindow_tmp;
		}
		
		public static int GetBoxHeaderY (int boxTop) {
			// Header text sits one title height above the box top; the footer starts 4 below the
			// box bottom.
			return boxTop - TITLE_HEIGHT;
		}

		public static int GetBoxFooterY (int boxBottom) {
			return boxBottom + 4;
		}
		
		public static string LT (string text) {
			return Language.TranslateText(text, true);
		}
		
		public static string LT (string text, string arg) {
			// Translates first, then substitutes arg into the translated text with
			// StringUtil.Replace.
			return Replace(Language.TranslateText(text, true), arg);
		}
		
		public static string LT (string text, long arg) {
			return Replace(Language.TranslateText(text, true), java.lang.JString.ValueOf(arg));
		}
		
		public TextFormat LF (string format) {
			return TextFormat.Create (format);
		}
		
		/// <summary>
		/// Returns null for Japanese. Otherwise it returns the parsed format if text fits in width,
		/// else shrinks the font height one step at a time until it fits.
		/// </summary>
		public TextFormat LF (string format, Graphics g, string text, int width) {
			if (Language.Japanese ()) {
				return null;
			}
			Font font = g.GetFont ();
			int fh = font.GetHeight ();
			string tgtPos = string.Empty;
			if (format != null) {
				TextFormat tf = LF (format);
				if (font.StringWidth (tf, text) <= width) {
					return tf;
				}
				// Starts from the format's own font minus 1 when the format gives one other than
				// -1; otherwise it starts from the current font height.
				if (tf.GetFont () != -1) {
					fh = tf.GetFont () - 1;
				}
				// Keeps the second comma-separated field of format, so "11,x,y" yields "x". The
				// field is reused in each smaller format tried below.
				int apos = format.IndexOf(',');
				if (apos != -1) {
					apos++;
					int apos2 = format.IndexOf (',', apos);
					if (apos2 == -1) {
						apos2 = java.lang.StringEx.Length (format);
					}
					if (apos < apos2) {
						tgtPos = java.lang.StringEx.SubstringJ (format, apos, apos2);
					}
				}
			}
			TextFormat ret = null;
			// Each try also adds a "+" offset of (12 - fh + 1) / 2, so fh 10 gives "+1". If no
			// size fits, the size-2 format is returned, and a start of 1 or less returns null.
			for (; fh > 1; fh--) {
				ret = LF (fh + "," + tgtPos + ",+" + ((12 - fh + 1) / 2));
				if (font.StringWidth (ret, text) <= width) {
					break;
				}
			}
			return ret;
		}

		public static string YEN (string text, long value) {
			return YEN (text, value, true);
		}

		public static string YEN (long value, string text) {
			return YEN (text, value, true);
		}

		public static string YEN (long value) {
			return YEN("元", value, true);
		}
		
		public static string YEN (long value, bool comma) {
			return YEN("元", value, comma);
		}
		
		public static string YEN (long value, string text, bool comma) {
			return YEN(text, value, comma);
		}
		
		/// <summary>
		/// eu is true when sysSave_ slot 10 equals 1. "万元" and "万" are then shown in thousands with
		/// one decimal, so 12345 becomes "$1,234.5k". Outside Japanese they are multiplied by 10,
		/// so 12345 becomes "¥123,450k".
		/// </summary>
		public static string YEN (string text, long value, bool comma) {
			var eu = AppData.GetInstance().sysSave_.ints[10] == 1;
			if (text.Equals("万元") || text.Equals("万")) {
				if (eu) {
					return "$" + (comma?Comma(value / 10):string.Empty + value / 10) + "." + value % 10 + "k";
				} else if (!Jp()) {
					return "¥" + (comma?Comma(value * 10):string.Empty + value * 10) + "k";
				}
			} else if (text.Equals("元")) {
				if (eu) {
					// The "$" form divides by 100, so 12345 becomes "$123"; the "¥" form keeps the
					// value as is.
					return "$" + (comma?Comma(value / 100):string.Empty + value / 100);
				} else if (!Jp()) {
					return "¥" + (comma?Comma(value):string.Empty + value);
				}
			} else if (text.Equals ("\\")) {
				if (eu) {
					return "$" + (comma?Comma(value / 100):string.Empty + value / 100);
				} else if (!Jp()) {
					return "¥" + (comma?Comma(value):string.Empty + value);
				} else {
					// Japanese with "\\" keeps the backslash prefix. For "万" and "元", Japanese
					// falls through to the plain number followed by text.
					return "\\" + (comma?Comma(value):string.Empty + value);
				}
			}
			// Fallback for any other unit text; the eu branch again divides by 100 before the text
			// is appended.
			if (eu) {
				return (comma?Comma(value / 100):string.Empty + value / 100) + text;
			} else {
				return (comma?Comma(value):string.Empty + value) + text;
			}
		}

		public static string UNI (string text, long value) {
			return UNI (text, value, true);
		}
		
		/// <summary>
		/// Japanese appends text to the number. Otherwise units containing "万" become value × 10
		/// with "k", and any other unit is dropped, leaving only the number.
		/// </summary>
		public static string UNI (string text, long value, bool comma) {
			if (Jp ()) {
				return java.lang.JString.ValueOf(comma?Comma(value):string.Empty + value) + text;
			} else if (text.Contains ("万")) {
				return (comma?Comma(value * 10):string.Empty + value * 10) + "k";
			} else {
				return java.lang.JString.ValueOf(comma?Comma(value):string.Empty + value);
			}
		}
		
		public int[] AddTouch(Graphics g, int[] area, int[] command) {
			return AddTouch(g, area[0], area[1], area[2], area[3], command);
		}

		/// <summary>
		/// Always returns the shared touchArea_ holding x, y, w and h. A null command only fills
		/// the area, and command[0] picks how the touch is registered.
		/// </summary>
		public int[] AddTouch(Graphics g, int x, int y, int w, int h, int[] command) {
			touchArea_[0] = x; touchArea_[1] = y; touchArea_[2] = w; touchArea_[3] = h;
			if (command == null) {
				return touchArea_;
			}
			if (command[0] == 5) {
				GameView.AddTouch(g, 5, x, y, w, h, 0, TouchOption.Create(256).Margin (20, 20, 10, 10));
			} else if (command[0] == 3) {
				// Where command[2] equals Lib.YES, the option is created with 256 instead of the
				// default.
				if (command[2] == Lib.YES) {
					GameView.AddTouch(g, 3, x, y, w, h, command[1], TouchOption.Create(256).Margin (20, 20, 10, 10));
				} else {
					GameView.AddTouch(g, 3, x, y, w, h, command[1], TouchOption.Create().Margin (20, 20, 10, 10));
				}
			} else if (command[0] == 12) {
				GameView.AddTouch(g, command[0], x, y, w, h, command[1], command[2] == Lib.YES ? TouchOption.Create(0x10) : null);
			} else if (command[0] == 0x22) {
				GameView.AddTouch(g, command[0], x, y, w, h, command[1]);
			} else if (command[0] == 0x24) {
				// A cancel flag on this form or its parent leaves the area unregistered but still
				// returns it.
				if (touchCommandCnacel_ || (parent_ != null && parent_.touchCommandCnacel_)) {
					return touchArea_;
				}
				// Base flag 0x1, with 0x10 added when command[2] equals Lib.YES; the touch is
				// registered as 36, the same as 0x24.
				int flag = 0x1;
				if (command[2] == Lib.YES) {
					flag |= 0x10;
				}
				GameView.AddTouch(g, 36, x, y, w, h, command[1], TouchOption.Create().Flag(flag));
			}
			return touchArea_;
		}
		
		internal static int[] Camera(int value, sbyte marker) {
			// Builds the command in the shared static array, with 36 sending it to AddTouch's 0x24
			// branch; the result is overwritten by the next call.
			touchCommand[0] = 36;
			touchCommand[1] = value;
			touchCommand[2] = marker;
			return touchCommand;
		}
		
		internal void FillCommandArea(Graphics g, bool focus, int x, int y, int w, int h, int[] touch) {
			FillCommandArea(g, focus, x, y, w, h, true, touch);
		}
		
		internal void FillCommandArea(Graphics g, bool focus, int x, int y, int w, int h, bool finger, int[] touch) {
			// The touch is registered only for the part Lib.ClipArea returns. When it returns
			// null, nothing is registered, though the highlight can still be drawn.
			int[] clipArea = Lib.ClipArea(g, x, y, w, h);
			if (clipArea != null) {
				AddTouch(g, clipArea[0], clipArea[1], clipArea[2], clipArea[3], touch);
			}
			if (!focus) {
				return;
			}
			// Fills the full unclipped rectangle with the cursor colour, and only for the focused
			// command.
			g.SetColor(AppData.DEF_CURSOR_COLOR);
			g.FillRect(x, y, w, h);
		}
		
		public int GetResult() {
			return result_;
		}
		
		/// <summary>
		/// Alpha defaults to 255 when omitted.
		/// </summary>
		protected static int Color(int r, int g, int b, int a = 255) {
			return Graphics.GetColorOfRGB(r, g, b, a);
		}
		
	}
}
