using System;
using System.IO;
using System.Text;
using kairo.unity.io;
using kairo.unity.sound;

namespace kairo.unity.ui
{
	/// <summary>
	/// The images, sprite sets and sounds of one resource file. The art is blank: the file only
	/// says how many there are and their sizes. It is UTF-8 text, one item a line, numbered in
	/// order within each kind ('#' starts a comment):
	///   img W H                      an image of W by H
	///   seb IMG FRAMES LAYERS W H    a sprite set whose every layer of every frame shows the part
	///                                (0, 0, W, H) of image IMG (-1: an empty layer) at the
	///                                drawing point
	///   sound                        a sound
	/// </summary>
	public sealed class ResourceManager
	{
		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public Sound[] sound = new Sound[0];

		// The index names of images, sprite sets and sounds; an empty name leaves that kind out.
		private readonly string imgInf_;
		private readonly string sebInf_;
		private readonly string soundInf_;

		public ResourceManager() : this("img.inf", "seb.inf", "snd.inf", string.Empty, string.Empty, string.Empty, string.Empty)
		{
		}

		public ResourceManager(string imgInf, string sebInf, string soundInf, string inf4, string inf5, string inf6, string inf7)
		{
			imgInf_ = imgInf;
			sebInf_ = sebInf;
			soundInf_ = soundInf;
		}

		/// <summary>Loads the resource file of that name shipped with the application.</summary>
		public void Load(string fileName, int flags)
		{
			Load(Storage.Read(3, false, fileName), flags);
		}

		/// <summary>Makes the blank resources that the data lists. Flag 1 makes images, flag 2 sprite sets.</summary>
		public void Load(byte[] data, int flags)
		{
			if (data == null)
			{
				throw new IOException("no resource data");
			}
			var imgs = new System.Collections.Generic.List<Image>();
			var sebs = new System.Collections.Generic.List<Seb>();
			var sounds = new System.Collections.Generic.List<Sound>();
			string[] lines = Encoding.UTF8.GetString(data).Split('\n');
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n];
				int hash = line.IndexOf('#');
				if (hash >= 0)
				{
					line = line.Substring(0, hash);
				}
				string[] f = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0)
				{
					continue;
				}
				try
				{
					if (f[0] == "img" && (flags & 1) != 0 && imgInf_.Length > 0)
					{
						imgs.Add(Image.CreateImage(int.Parse(f[1]), int.Parse(f[2])));
					}
					else if (f[0] == "seb" && (flags & 2) != 0 && sebInf_.Length > 0)
					{
						sebs.Add(MakeSeb(sebs.Count, int.Parse(f[1]), int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]), int.Parse(f[5])));
					}
					else if (f[0] == "sound" && soundInf_.Length > 0)
					{
						sounds.Add(new Sound());
					}
					else if (f[0] != "img" && f[0] != "seb" && f[0] != "sound")
					{
						throw new FormatException(f[0]);
					}
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
				{
					throw new IOException("resource line " + (n + 1) + ": " + lines[n].Trim());
				}
			}
			img = imgs.ToArray();
			seb = sebs.ToArray();
			sound = sounds.ToArray();
		}

		private Seb MakeSeb(int id, int imgNo, int frames, int layers, int w, int h)
		{
			int[][][] sprites = new int[frames][][];
			for (int f = 0; f < frames; f++)
			{
				sprites[f] = new int[layers][];
				for (int l = 0; l < layers; l++)
				{
					// Layer, ImgNo, SrcX, SrcY, Width, Height, DstX_add, DstY_add, reverse
					sprites[f][l] = new int[] { l, imgNo, 0, 0, w, h, 0, 0, 0 };
				}
			}
			return new Seb(this, id, sprites);
		}

		public void Dispose()
		{
			foreach (Image image in img)
			{
				image.Dispose();
			}
			img = new Image[0];
			seb = new Seb[0];
			sound = new Sound[0];
		}

		/// <summary>Draws every layer of the sprite set's current frame.</summary>
		public void DrawSeb(Graphics g, float x, float y, int sebNo)
		{
			DrawSeb(g, x, y, sebNo, seb[sebNo].GetCurFrame(), -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int sebNo, int frame)
		{
			DrawSeb(g, x, y, sebNo, frame, -1);
		}

		/// <summary>Draws one layer of a frame (every layer when layer is -1) at (x, y).</summary>
		public void DrawSeb(Graphics g, float x, float y, int sebNo, int frame, int layer)
		{
			Seb s = seb[sebNo];
			int[][] sls = s.GetSprites(frame);
			int ix = (int)Math.Floor(x + 0.5f);
			int iy = (int)Math.Floor(y + 0.5f);
			for (int i = 0; i < sls.Length; i++)
			{
				if (layer != -1 && i != layer)
				{
					continue;
				}
				int[] sl = sls[i];
				int imgNo = sl[(int)ImageData.ImgNo];
				if (imgNo < 0 || imgNo >= img.Length)
				{
					continue;
				}
				int w = sl[(int)ImageData.Width];
				int h = sl[(int)ImageData.Height];
				if (sl[(int)ImageData.reverse] == 1)
				{
					g.SetFlipMode(1);
				}
				g.DrawSprite(img[imgNo], ix + sl[(int)ImageData.DstX_add], iy + sl[(int)ImageData.DstY_add],
				             sl[(int)ImageData.SrcX], sl[(int)ImageData.SrcY], w, h, w, h,
				             "seb " + sebNo + " frame " + FrameOf(s, frame) + " layer " + i);
				if (sl[(int)ImageData.reverse] == 1)
				{
					g.SetFlipMode(0);
				}
			}
		}

		/// <summary>Draws the current frame with the anchor (Graphics anchors) on the sprite set's bounds.</summary>
		public void DrawSebAnchor(Graphics g, float x, float y, int sebNo, int anchor)
		{
			DrawSebAnchor(g, x, y, sebNo, seb[sebNo].GetCurFrame(), anchor);
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int sebNo, int frame, int anchor)
		{
			int[] rect = seb[sebNo].GetBoundingRect();
			int ix = (int)Math.Floor(x + 0.5f);
			int iy = (int)Math.Floor(y + 0.5f);
			ix = Graphics.AnchorX(ix, rect[2], anchor) - rect[0];
			iy = Graphics.AnchorY(iy, rect[3], anchor) - rect[1];
			DrawSeb(g, ix, iy, sebNo, frame, -1);
		}

		private static int FrameOf(Seb s, int frame)
		{
			int max = s.GetMaxFrame();
			return max == 0 ? 0 : ((frame % max) + max) % max;
		}
	}
}
