// Stand-in for the Unity engine's input: the host example sets what a device would report.
namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount { get; set; }
	}
}
