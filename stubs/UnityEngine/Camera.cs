// Stand-in for the Unity engine's cameras and shaders. Nothing is rendered: Render() only tells
// the listeners of onPreRender that this camera draws now, so an offscreen renderer records its
// drawing into the display list. The host calls Render() on each of allCameras once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> cameras_ = new List<Camera>();

		public static event System.Action<Camera> onPreRender;

		public Camera()
		{
			cameras_.Add(this);
		}

		public static Camera[] allCameras
		{
			get { return cameras_.ToArray(); }
		}

		public void Render()
		{
			if (enabled && onPreRender != null)
			{
				onPreRender(this);
			}
		}

		// Takes the camera out of allCameras when its owner is destroyed.
		public void Destroy()
		{
			cameras_.Remove(this);
		}
	}

	public sealed class Shader
	{
		public readonly string name;

		private Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}
}
