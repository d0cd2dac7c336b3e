using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using surface;
using Xunit;

namespace tests
{
	/// <summary>The form stack, the canvas keys and the view's touch areas, run frame by frame.</summary>
	public class FrameworkFormTests
	{
		private class TestForm : FormBase
		{
			public List<string> log = new List<string>();
			public int result = -1;
			public int popWith = -1;
			public int select;
			public bool takeTouches = true;
			public List<int> events = new List<int>();
			public System.Action<Graphics> draw;

			public TestForm(int id) : base(id) { }

			public override bool Init() { log.Add("init"); return true; }
			public override void Suspend() { log.Add("suspend"); }
			public override bool Resume() { log.Add("resume"); return true; }
			public override bool Finish() { log.Add("finish"); return true; }

			public override bool Update()
			{
				if (popWith != -1) {
					result = popWith;
					return Pop();
				}
				return true;
			}

			public override void Draw(Graphics g)
			{
				if (draw != null) {
					draw(g);
				}
			}

			public override int GetTouchValue(int type, int index)
			{
				return (type & 0xFFFF0000) == 0x20000 ? select : 0;
			}

			public override void SetTouchValue(int type, int value)
			{
				if ((type & 0xFFFF0000) == 0x20000) {
					select = value;
				} else if ((type & 0xFFFF0000) == GameView.V_BUTTON) {
					Canvas.GetInstance().KeyClick(1 << value);
				}
			}

			public bool OnTouchEvent(TouchEvent e)
			{
				events.Add(e.type);
				return takeTouches;
			}
		}

		private static readonly Graphics g_ = new Graphics();

		private static FormManager Fresh()
		{
			FormManager fm = FormManager.GetInstance();
			fm.RemoveAllForms();
			new SurfaceManager();
			Canvas.GetInstance().ClearKeyBuffer();
			return fm;
		}

		private static void Frame(FormManager fm)
		{
			fm.Update();
			fm.Draw(g_);
		}

		[Fact]
		public void FormsArePushedAndPoppedWithAResult()
		{
			FormManager fm = Fresh();
			TestForm game = new TestForm(2);
			TestForm dialog = new TestForm(4);
			fm.Push(game);
			game.Push(dialog);
			Assert.Same(dialog, fm.GetTopForm());
			Assert.Equal(2, fm.GetFormsNum());
			Assert.Equal(new[] { "init", "suspend" }, game.log);

			// Only the top form runs; the dialog pops itself with its result.
			dialog.popWith = 1;
			Frame(fm);
			Assert.Same(game, fm.GetTopForm());
			Assert.Equal(1, dialog.result);
			Assert.Equal(new[] { "init", "finish" }, dialog.log);
			Assert.Equal("resume", game.log[game.log.Count - 1]);

			// A form goes in under another; changing the current form replaces the top only.
			TestForm title = new TestForm(3);
			fm.Push(game, title, true);
			Assert.Same(title, fm.GetForm(0));
			fm.ChangeCurrentForm(dialog);
			Assert.Same(title, fm.GetForm(0));
			Assert.Same(dialog, fm.GetTopForm());
			Assert.True(fm.RemoveForm(title));
			Assert.False(fm.RemoveForm(title));
			fm.RemoveAllForms();
			Assert.Null(fm.GetTopForm());
		}

		[Fact]
		public void AKeyPulsesOnceIsHeldAndRepeats()
		{
			FormManager fm = Fresh();
			Canvas c = Canvas.GetInstance();
			c.SetKeyRepeatInterval(3);
			int enter = 1 << Canvas.GetKeyId("ENTER");
			Assert.Equal(1048576, enter);

			c.KeyPressed(Canvas.KEYID_ENTER);
			Frame(fm);
			Assert.True(c.CheckKeyPulse(enter));
			Assert.True(c.CheckKeyState(enter));
			Assert.True(c.CheckKeyRepeat(enter));

			bool[] pulses = new bool[6], repeats = new bool[6];
			for (int i = 0; i < 6; i++) {
				Frame(fm);
				pulses[i] = c.CheckKeyPulse(enter);
				repeats[i] = c.CheckKeyRepeat(enter);
				Assert.True(c.CheckKeyState(enter));
			}
			Assert.Equal(new[] { false, false, false, false, false, false }, pulses);
			Assert.Equal(new[] { false, false, true, false, false, true }, repeats);

			c.KeyReleased(Canvas.KEYID_ENTER);
			Frame(fm);
			Assert.False(c.CheckKeyState(enter));
			Assert.False(c.CheckKeyRepeat(enter));

			// Pressed and released between two frames: it still pulses once. A click pulses only.
			c.KeyPressed(Canvas.KEYID_LEFT);
			c.KeyReleased(Canvas.KEYID_LEFT);
			c.KeyClick(Canvas.KEY_RIGHT);
			Frame(fm);
			Assert.True(c.CheckKeyPulse(0x10000));
			Assert.True(c.CheckKeyPulse(0x40000));
			Assert.False(c.CheckKeyState(0x10000 | 0x40000));
			Frame(fm);
			Assert.False(c.CheckKeyPulse(0x10000 | 0x40000));
		}

		[Fact]
		public void ATouchOnAnAreaGivesItsValueAndOutsideGivesNone()
		{
			FormManager fm = Fresh();
			Canvas c = Canvas.GetInstance();
			GameView view = SurfaceManager.view_;
			TestForm game = new TestForm(2);
			TestForm menu = new TestForm(4);
			game.draw = g => GameView.AddTouch(g, 19, 0, 0, 240, 320, 0, TouchOption.Drag(1, 1));
			menu.draw = g => {
				g.PushOrigin(20, 40);
				view.BeginWindow(g);
				GameView.AddTouch(g, 3, 0, 0, 100, 20, 0x20000 | 2);
				GameView.AddTouch(g, 5, 0, 100, 30, 20, GameView.V_BUTTON | Canvas.KEYID_USER1, TouchOption.Create().Margin(10, 10, 10, 10));
				view.EndWindow();
				g.PopOrigin();
			};
			fm.Push(game);
			fm.Push(menu);
			Frame(fm);

			// Only the top form's areas are reachable, the last added first.
			List<TouchComponent> areas = view.GetTouchComponents();
			Assert.Equal(2, areas.Count);
			Assert.Equal(GameView.V_BUTTON | 25, areas[0].value);
			Assert.Equal(20, areas[1].paintX);
			Assert.Equal(40, areas[1].paintY);

			view.Tap(30, 45);
			Frame(fm);
			Assert.Equal(2, menu.select);
			Assert.Equal(new[] { TouchEvent.PRESSED, TouchEvent.FOCUSED, TouchEvent.RELEASED, TouchEvent.CLICKED }, menu.events);
			Assert.Empty(game.events);

			// In the button's margin: its key is clicked for this frame.
			view.Tap(55, 165);
			Frame(fm);
			Assert.True(c.CheckKeyPulse(33554432));

			// Outside every area of the menu: nothing, not even for the game below.
			menu.select = 0;
			menu.events.Clear();
			view.Tap(200, 300);
			Frame(fm);
			Assert.Equal(0, menu.select);
			Assert.Empty(menu.events);
			Assert.Empty(game.events);
			Assert.False(c.CheckKeyPulse(-1));

			// A form that keeps the touch to itself gets the events but no value is set.
			menu.takeTouches = false;
			view.Tap(30, 45);
			Frame(fm);
			Assert.Equal(0, menu.select);
			Assert.Equal(new[] { TouchEvent.PRESSED, TouchEvent.FOCUSED, TouchEvent.RELEASED, TouchEvent.CLICKED }, menu.events);

			// Once the menu is gone the game's drag area takes the touch, and holds it while down.
			fm.Pop();
			Frame(fm);
			view.TouchDown(100, 100);
			view.TouchMove(110, 95);
			Frame(fm);
			Assert.True(view.CheckFirstTouch(19));
			Assert.Equal(new[] { TouchEvent.PRESSED, TouchEvent.FOCUSED, TouchEvent.DRAGGED }, game.events);
			view.TouchUp(110, 95);
			Frame(fm);
			Assert.False(view.CheckFirstTouch(19));
			Assert.False(c.CheckKeyPulse(-1));

			// A page bar of 5 pages, 100 high: touched at 70 it gives page 3.
			game.draw = g => GameView.AddTouch(g, 13, 200, 0, 10, 100, 0x20000, TouchOption.Create(5, 1, 0x20000).Flag(TouchOption.FLAG_BAR));
			Frame(fm);
			view.Tap(205, 70);
			Frame(fm);
			Assert.Equal(3, game.select);
		}
	}
}
