namespace kairo.unity.ui
{
	/// <summary>
	/// A sprite set: frames of layers, each layer a sprite line in the ImageData column layout,
	/// with a current frame for animation.
	/// </summary>
	public sealed class Seb
	{
		private readonly ResourceManager manager_;
		private readonly int id_;
		// [frame][layer][column]
		private readonly int[][][] sprites_;
		private int curFrame_;

		internal Seb(ResourceManager manager, int id, int[][][] sprites)
		{
			manager_ = manager;
			id_ = id;
			sprites_ = sprites;
		}

		internal int Id
		{
			get { return id_; }
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		public int GetMaxFrame()
		{
			return sprites_.Length;
		}

		public int GetLayersNum()
		{
			return sprites_.Length == 0 ? 0 : sprites_[0].Length;
		}

		public int GetCurFrame()
		{
			return curFrame_;
		}

		public void SetCurFrame(int frame)
		{
			curFrame_ = Wrap(frame);
		}

		/// <summary>Advances the current frame, back to 0 after the last.</summary>
		public void Frame()
		{
			SetCurFrame(curFrame_ + 1);
		}

		/// <summary>The sprite lines of all layers of a frame; a frame out of range wraps round.</summary>
		public int[][] GetSprites(int frame)
		{
			return sprites_[Wrap(frame)];
		}

		public int[] GetSprite(int frame)
		{
			return GetSprite(frame, 0);
		}

		public int[] GetSprite(int frame, int layer)
		{
			return GetSprites(frame)[layer];
		}

		/// <summary>x, y, width, height of the area that all frames cover, from the drawing point.</summary>
		public int[] GetBoundingRect()
		{
			int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
			foreach (int[][] frame in sprites_)
			{
				foreach (int[] sl in frame)
				{
					if (sl[(int)ImageData.ImgNo] < 0)
					{
						continue;
					}
					int x = sl[(int)ImageData.DstX_add];
					int y = sl[(int)ImageData.DstY_add];
					x0 = System.Math.Min(x0, x);
					y0 = System.Math.Min(y0, y);
					x1 = System.Math.Max(x1, x + sl[(int)ImageData.Width]);
					y1 = System.Math.Max(y1, y + sl[(int)ImageData.Height]);
				}
			}
			if (x0 > x1)
			{
				return new int[] { 0, 0, 0, 0 };
			}
			return new int[] { x0, y0, x1 - x0, y1 - y0 };
		}

		private int Wrap(int frame)
		{
			int max = sprites_.Length;
			return max == 0 ? 0 : ((frame % max) + max) % max;
		}
	}
}
