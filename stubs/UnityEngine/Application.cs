// Stand-in for the Unity engine's application settings: the frame rate that the game asks the
// engine for. The host example runs its frames at this rate.
namespace UnityEngine
{
	public static class Application
	{
		/// <summary>Frames per second the game asks for; -1 leaves it to the platform (30).</summary>
		public static int targetFrameRate = -1;
	}
}
