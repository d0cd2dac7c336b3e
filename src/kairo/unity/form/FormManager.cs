using System.Collections.Generic;
using kairo.unity.surface;
using kairo.unity.ui;
using surface;

namespace kairo.unity.form
{
	/// <summary>
	/// The stack of forms, the bottom one first. Each frame the start class calls Update, which
	/// hands the touches to the view, decides the keys and updates the top form, and then Draw,
	/// which draws every form from the bottom up.
	/// </summary>
	public class FormManager
	{
		// A soft label's box at a bottom corner of the view, clear of what the screens draw
		// lowest (the game screen's building info: its buttons end 13 pixels above the bottom,
		// its text starts 39 pixels from the left).
		private const int SOFT_LABEL_WIDTH = 36;
		private const int SOFT_LABEL_HEIGHT = 12;
		private const int SOFT_LABEL_FONT = 10;

		private static FormManager instance_;
		private List<FormBase> forms_ = new List<FormBase>();
		private List<FormBase> tmpStack_ = new List<FormBase>();
		private int targetFps_ = 30;
		private Graphics graphics_;
		private FormBase drawingForm_;
		private int initializing_;

		public static FormManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new FormManager();
			}
			return instance_;
		}

		/// <summary>Puts form on top: the form below is suspended, form is initialised.</summary>
		public bool Push(FormBase form)
		{
			FormBase top = GetTopForm();
			if (top != null) {
				top.Suspend();
			}
			forms_.Add(form);
			InitForm(form);
			return true;
		}

		/// <summary>Puts form just under (under true) or just over pos, and initialises it.</summary>
		public bool Push(FormBase pos, FormBase form, bool under)
		{
			int index = forms_.IndexOf(pos);
			if (index < 0) {
				return Push(form);
			}
			if (!under) {
				index++;
			}
			if (index == forms_.Count) {
				forms_[index - 1].Suspend();
			}
			forms_.Insert(index, form);
			InitForm(form);
			return true;
		}

		/// <summary>Initialises form; meanwhile DrawAllForms draws nothing (the form is not ready).</summary>
		private void InitForm(FormBase form)
		{
			initializing_++;
			try {
				form.Init();
			} finally {
				initializing_--;
			}
		}

		/// <summary>Takes the top form off the stack.</summary>
		public bool Pop()
		{
			FormBase top = GetTopForm();
			if (top == null) {
				return false;
			}
			return RemoveForm(top);
		}

		/// <summary>Takes form off the stack.</summary>
		public bool Pop(FormBase form)
		{
			return RemoveForm(form);
		}

		/// <summary>
		/// Takes form off the stack wherever it stands and finishes it; when it was on top, the
		/// form now on top resumes. False when form is not on the stack.
		/// </summary>
		public bool RemoveForm(FormBase form)
		{
			int index = forms_.IndexOf(form);
			if (index < 0) {
				return false;
			}
			bool wasTop = index == forms_.Count - 1;
			forms_.RemoveAt(index);
			form.Finish();
			if (wasTop && forms_.Count > 0) {
				GetTopForm().Resume();
			}
			return true;
		}

		/// <summary>Finishes every form, the top one first, and empties the stack.</summary>
		public bool RemoveAllForms()
		{
			while (forms_.Count > 0) {
				FormBase top = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				top.Finish();
			}
			return true;
		}

		/// <summary>Puts form in the place of the top form, which is finished.</summary>
		public bool ChangeCurrentForm(FormBase form)
		{
			if (forms_.Count > 0) {
				FormBase top = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				top.Finish();
			}
			forms_.Add(form);
			InitForm(form);
			return true;
		}

		/// <summary>The form at index, 0 being the bottom one.</summary>
		public FormBase GetForm(int index)
		{
			return forms_[index];
		}

		public int GetFormsNum()
		{
			return forms_.Count;
		}

		/// <summary>The form on top, or null when the stack is empty.</summary>
		public FormBase GetTopForm()
		{
			return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
		}

		/// <summary>Keeps form aside, off the stack, until PopTmpStack takes it back.</summary>
		public void PushTmpStack(FormBase form)
		{
			tmpStack_.Add(form);
		}

		/// <summary>The form kept aside last, or null when none is kept.</summary>
		public FormBase PopTmpStack()
		{
			if (tmpStack_.Count == 0) {
				return null;
			}
			FormBase form = tmpStack_[tmpStack_.Count - 1];
			tmpStack_.RemoveAt(tmpStack_.Count - 1);
			return form;
		}

		/// <summary>Nothing pauses the forms.</summary>
		public bool IsPause()
		{
			return false;
		}

		public void SetTargetFps(int fps)
		{
			targetFps_ = fps;
		}

		/// <summary>The frame rate the forms ask for; the start class runs the frames at it.</summary>
		public int GetTargetFps()
		{
			return targetFps_;
		}

		/// <summary>The form being drawn, whose touch areas the view is collecting; null between draws.</summary>
		public FormBase GetDrawingForm()
		{
			return drawingForm_;
		}

		/// <summary>
		/// One frame's logic: work posted to the UI thread runs, the view hands out the touches
		/// made since the last frame, the keys are decided and the top form is updated.
		/// </summary>
		public void Update()
		{
			IApplication app = IApplication.GetCurrentApp();
			if (app != null) {
				app.RunUiThreadTasks();
			}
			if (SurfaceManager.view_ != null) {
				SurfaceManager.view_.ProcessTouches();
			}
			Canvas.GetInstance().DecideKeyState();
			FormBase top = GetTopForm();
			if (top != null) {
				top.Update();
			}
		}

		/// <summary>Draws every form, the bottom one first, the top form's soft labels and the touch effects over them.</summary>
		public void Draw(Graphics g)
		{
			graphics_ = g;
			DrawForms(g);
			TouchEffectManager.GetInstance().Draw(g);
		}

		private void DrawForms(Graphics g)
		{
			if (SurfaceManager.view_ != null) {
				SurfaceManager.view_.BeginPaint();
			}
			FormBase[] forms = forms_.ToArray();
			foreach (FormBase form in forms) {
				drawingForm_ = form;
				g.SetOrigin(0, 0);
				try {
					form.Draw(g);
				} finally {
					drawingForm_ = null;
				}
			}
			g.SetOrigin(0, 0);
			DrawSoftLabels(g);
		}

		/// <summary>
		/// The top form's left and right soft labels, when not empty, at the bottom corners of the
		/// view; a tap on one presses its soft key.
		/// </summary>
		private void DrawSoftLabels(Graphics g)
		{
			FormBase top = GetTopForm();
			if (top == null || SurfaceManager.view_ == null) {
				return;
			}
			string[] labels = { top.GetLeftSoftLabel(), top.GetRightSoftLabel() };
			int[] keyIds = { Canvas.KEYID_SOFT_LEFT, Canvas.KEYID_SOFT_RIGHT };
			int y = SurfaceManager.view_.GetGameHeight() - SOFT_LABEL_HEIGHT;
			for (int i = 0; i < labels.Length; i++) {
				if (string.IsNullOrEmpty(labels[i])) {
					continue;
				}
				int x = i * (SurfaceManager.view_.GetGameWidth() - SOFT_LABEL_WIDTH);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0, 160));
				g.FillRect(x, y, SOFT_LABEL_WIDTH, SOFT_LABEL_HEIGHT);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.PushFont(SOFT_LABEL_FONT);
				g.DrawString(labels[i], x + SOFT_LABEL_WIDTH / 2, y + 1, Graphics.HCENTER);
				g.PopFont();
				GameView.AddTouch(g, 5, x, y, SOFT_LABEL_WIDTH, SOFT_LABEL_HEIGHT, GameView.V_BUTTON | keyIds[i]);
			}
		}

		/// <summary>
		/// Draws every form again at once on the screen of the last frame, so that a changed
		/// setting shows before the frame ends. Nothing is drawn before the first frame, while
		/// the forms are being drawn or while a form is being initialised.
		/// </summary>
		public void DrawAllForms()
		{
			if (graphics_ == null || drawingForm_ != null || initializing_ > 0) {
				return;
			}
			DrawForms(graphics_);
		}
	}
}
