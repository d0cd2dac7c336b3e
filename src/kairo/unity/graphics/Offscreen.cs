using kairo.unity.ui;
using UnityEngine;

namespace kairo.unity.graphics
{
	/// <summary>
	/// Drawing into an image. Render draws into a given image once. CreateOffscreen makes an
	/// offscreen on its own camera: each time the engine renders that camera, the layout gives the
	/// image's size (a new image, with the static drawing, when it changes) and the dynamic drawing
	/// draws into it.
	/// </summary>
	public sealed class Offscreen : MonoBehaviour
	{
		public delegate bool RenderMethod(kairo.unity.ui.Graphics g, Offscreen offscreen);

		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		private RenderMethod dynamicRender_;
		private RenderMethod staticRender_;
		private GetLayoutMethod layout_;
		private int depth_;
		private Camera camera_;
		private Image image_;
		private bool empty_ = true;

		public Image Image
		{
			get { return image_; }
		}

		/// <summary>True until a drawing has filled the image.</summary>
		public bool IsEmpty
		{
			get { return empty_; }
		}

		public static void Render(Image image, RenderMethod method)
		{
			method(new kairo.unity.ui.Graphics(image), null);
		}

		public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout, int depth)
		{
			GameObject go = new GameObject("Offscreen");
			Camera camera = go.AddComponent<Camera>();
			Offscreen offscreen = go.AddComponent<Offscreen>();
			offscreen.dynamicRender_ = dynamicRender;
			offscreen.staticRender_ = staticRender;
			offscreen.layout_ = layout;
			offscreen.depth_ = depth;
			offscreen.camera_ = camera;
			Camera.onPreRender += offscreen.OnCameraRender;
			return offscreen;
		}

		private void OnCameraRender(Camera camera)
		{
			if (camera != camera_)
			{
				return;
			}
			int width, height;
			Image.Format format;
			Image.Filter filter;
			layout_(out width, out height, out format, out filter);
			if (image_ == null || image_.Width != width || image_.Height != height)
			{
				if (image_ != null)
				{
					image_.Dispose();
				}
				image_ = Image.CreateImage(width, height, format, filter);
				empty_ = true;
				if (staticRender_(new kairo.unity.ui.Graphics(image_), this))
				{
					empty_ = false;
				}
			}
			if (dynamicRender_(new kairo.unity.ui.Graphics(image_), this))
			{
				empty_ = false;
			}
		}

		public void Dispose()
		{
			Camera.onPreRender -= OnCameraRender;
			camera_.Destroy();
			if (image_ != null)
			{
				image_.Dispose();
				image_ = null;
			}
		}
	}
}
