using UnityEngine;
using kairo.unity.form;
using kairo.unity.ui;
using form;
using surface;

namespace main
{
	/// <summary>
	/// The game's start, the component that the engine runs: Start makes the application, its
	/// data, the form stack, the view and the canvas and pushes the boot form; each engine frame
	/// Update runs the top form, draws every form and renders the cameras (the map's offscreen).
	/// </summary>
	public class App : MonoBehaviour
	{
		private IApplication app_;
		private AppData apdat_;
		private FormManager formMan_;
		private Canvas canvas_;
		private Graphics g_;

		public void Start()
		{
			app_ = new IApplication();
			apdat_ = AppData.GetInstance() ?? new AppData();
			formMan_ = FormManager.GetInstance();
			new SurfaceManager();
			canvas_ = Canvas.GetInstance();
			g_ = new Graphics();
			Application.targetFrameRate = formMan_.GetTargetFps();
			formMan_.Push(new BootForm());
		}

		public void Update()
		{
			formMan_.Update();
			DisplayList.Clear();
			formMan_.Draw(g_);
			canvas_.EndPaint(g_);
			foreach (Camera camera in Camera.allCameras)
			{
				camera.Render();
			}
			Application.targetFrameRate = formMan_.GetTargetFps();
		}
	}
}
