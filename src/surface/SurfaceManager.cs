using device;
using kairo.unity.ui;

namespace surface
{
	/// <summary>
	/// Holds the game's view and game pad, made by the start class for the screen, and keeps the
	/// view the size of the screen when the screen turns.
	/// </summary>
	public class SurfaceManager
	{
		public static GameView view_;
		public static GamePad gpad_;

		/// <summary>Makes the view for the device's screen and becomes the canvas's surface manager.</summary>
		public SurfaceManager()
		{
			view_ = new GameView(Device.screenWidth, Device.screenHeight);
			gpad_ = GamePad.GetInstance();
			Canvas.GetInstance().SetSurfaceManager(this);
		}

		/// <summary>
		/// Gives the view the screen's present size when the screen has turned, or always with
		/// force.
		/// </summary>
		public void CheckScreenRotation(bool force)
		{
			if (force || view_.GetGameWidth() != Device.screenWidth || view_.GetGameHeight() != Device.screenHeight) {
				view_.SetGameSize(Device.screenWidth, Device.screenHeight);
			}
		}
	}
}
