using kairo.unity.surface;
using kairo.unity.ui;
using surface;

namespace ext.util
{
	/// <summary>
	/// A list of elements in columns that scrolls from top to bottom inside an area of a number of
	/// rows (or, with orientation 1, in rows that scroll from left to right inside an area of a
	/// number of columns). The form draws the elements itself at the scroll offset; the list gives
	/// the clip, the scroll bar, a drag area (touch id 19) and the element touch areas (touch id 11,
	/// value touchKey | index), and scrolls by dragging (with some glide) and by the up and down
	/// keys.
	/// </summary>
	public sealed class ScrollList
	{
		private const int TOUCH_SCROLL_AREA = 19;
		private const int TOUCH_ELEMENT = 0xb;
		private const int SCROLL_BAR_W = 3;

		private readonly int width_;
		private int height_;
		private readonly int elementPitch_;
		private readonly int columnSpace_;
		private readonly int touchKey_;
		private readonly int[] margin_;
		private readonly bool dragScroll_;
		private int elementsMaxNum_;
		private int listAreaHeightMax_ = -1;
		private int listAreaWidthMax_ = -1;
		private int listAreaOffsetX_;
		private int listAreaOffsetY_;
		private int orientation_ = ext.util.Orientation.LANDSCAPE;
		private int touchOptionFlag_;
		private bool drawsScrollBar_ = true;
		private int scroll_;
		private int speed_;
		private bool dragging_;

		public int elementWidth;
		public int elementHeight;
		public int elementsNum;
		public int scrollBarOffset;

		/// <param name="width">columns</param>
		/// <param name="height">rows shown</param>
		/// <param name="elementPitch">height of a row, element and space</param>
		/// <param name="columnSpace">space between columns</param>
		/// <param name="touchKey">the high bits of the element touch values</param>
		/// <param name="marginRight">room right of the last column</param>
		/// <param name="dragScroll">whether a drag scrolls the list</param>
		public ScrollList(int width, int height, int elementsNum, int elementsMaxNum, int elementPitch, int columnSpace, int touchKey, int marginRight = 0, bool dragScroll = true)
		{
			width_ = width;
			height_ = height;
			this.elementsNum = elementsNum;
			elementsMaxNum_ = elementsMaxNum;
			elementPitch_ = elementPitch;
			columnSpace_ = columnSpace;
			touchKey_ = touchKey;
			margin_ = new int[] { 0, marginRight, 0, 0 };
			dragScroll_ = dragScroll;
			elementHeight = elementPitch;
		}

		public ScrollList SetElementSize(int w, int h)
		{
			elementWidth = w;
			elementHeight = h;
			return this;
		}

		public ScrollList SetListAreaHeightMax(int h)
		{
			listAreaHeightMax_ = h;
			return this;
		}

		public ScrollList SetListAreaWidthMax(int w)
		{
			listAreaWidthMax_ = w;
			return this;
		}

		/// <summary>Moves the clip and drag area from the list's position (to take in the elements' frames).</summary>
		public ScrollList SetListAreaOffsetX(int x)
		{
			listAreaOffsetX_ = x;
			return this;
		}

		public ScrollList SetListAreaOffsetY(int y)
		{
			listAreaOffsetY_ = y;
			return this;
		}

		public ScrollList SetOrientation(int orientation)
		{
			orientation_ = orientation;
			return this;
		}

		public ScrollList SetScrollBarOffset(int offset)
		{
			scrollBarOffset = offset;
			return this;
		}

		public ScrollList SetTouchOptionFlag(int flag)
		{
			touchOptionFlag_ = flag;
			return this;
		}

		public ScrollList SetDrawsScrollBar(bool draws)
		{
			drawsScrollBar_ = draws;
			return this;
		}

		public void SetHeight(int rows)
		{
			height_ = rows;
			ClampScroll();
		}

		public void SetElementsNum(int n)
		{
			elementsNum = n;
		}

		public void SetElementsMaxNum(int n)
		{
			elementsMaxNum_ = n;
			ClampScroll();
		}

		public void ResetScroll()
		{
			scroll_ = 0;
			speed_ = 0;
		}

		public int Orientation
		{
			get { return orientation_; }
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public int GetElementHeight()
		{
			return elementPitch_;
		}

		public int GetColumnSpace()
		{
			return columnSpace_;
		}

		/// <summary>left, right, top, bottom</summary>
		public int[] GetMargin()
		{
			return margin_;
		}

		public int GetTouchOptionFlag()
		{
			return touchOptionFlag_;
		}

		/// <summary>The height of the shown rows, at most the set maximum.</summary>
		public int GetAreaHeight()
		{
			int h = height_ * elementPitch_;
			return listAreaHeightMax_ >= 0 && h > listAreaHeightMax_ ? listAreaHeightMax_ : h;
		}

		/// <summary>How far the list is moved up, 0 or less.</summary>
		public int GetScroll()
		{
			return scroll_;
		}

		private bool IsVertical()
		{
			return orientation_ == ext.util.Orientation.LANDSCAPE;
		}

		// The length of all elements along the scroll.
		private int GetContentLength()
		{
			if (IsVertical())
			{
				return (elementsMaxNum_ + width_ - 1) / width_ * elementPitch_;
			}
			return (elementsMaxNum_ + height_ - 1) / height_ * (elementWidth + columnSpace_);
		}

		// The length of the shown part along the scroll.
		private int GetViewLength()
		{
			if (IsVertical())
			{
				return GetAreaHeight();
			}
			int w = width_ * (elementWidth + columnSpace_);
			return listAreaWidthMax_ >= 0 && w > listAreaWidthMax_ ? listAreaWidthMax_ : w;
		}

		private int GetAreaWidth(int w)
		{
			return listAreaWidthMax_ >= 0 ? listAreaWidthMax_ : w;
		}

		private int GetMinScroll()
		{
			return System.Math.Min(0, GetViewLength() - GetContentLength());
		}

		private void ClampScroll()
		{
			int min = GetMinScroll();
			if (scroll_ < min)
			{
				scroll_ = min;
				speed_ = 0;
			}
			if (scroll_ > 0)
			{
				scroll_ = 0;
				speed_ = 0;
			}
		}

		/// <summary>
		/// Glides after a drag and, with keys, scrolls a row on up and down. Returns the direction
		/// keys pressed this frame.
		/// </summary>
		public int Update(bool keys = false)
		{
			if (!dragging_ && speed_ != 0)
			{
				scroll_ += speed_;
				speed_ = speed_ * 3 / 4;
			}
			int pressed = 0;
			if (keys)
			{
				Canvas canvas = Canvas.GetInstance();
				foreach (int key in new int[] { Canvas.KEY_LEFT, Canvas.KEY_UP, Canvas.KEY_RIGHT, Canvas.KEY_DOWN })
				{
					if (canvas.CheckKeyPulse(key))
					{
						pressed |= key;
					}
				}
				if (IsVertical() && (pressed & Canvas.KEY_UP) != 0)
				{
					scroll_ += elementPitch_;
				}
				if (IsVertical() && (pressed & Canvas.KEY_DOWN) != 0)
				{
					scroll_ -= elementPitch_;
				}
			}
			ClampScroll();
			return pressed;
		}

		/// <summary>A drag on the list area scrolls it; the release lets it glide.</summary>
		public void OnTouchCamera(int type, int value, TouchEvent e)
		{
			if (!dragScroll_)
			{
				return;
			}
			if (type == TouchEvent.PRESSED)
			{
				dragging_ = true;
				speed_ = 0;
			}
			else if (type == TouchEvent.DRAGGED)
			{
				int d = IsVertical() ? e.dy : e.dx;
				scroll_ += d;
				speed_ = d;
				ClampScroll();
			}
			else if (type == TouchEvent.RELEASED)
			{
				dragging_ = false;
			}
		}

		/// <summary>A drag that starts on an element scrolls the list like one on the area.</summary>
		public void OnTouchList(int type, int value, TouchEvent e)
		{
			OnTouchCamera(type, value, e);
		}

		/// <summary>
		/// The bar at (x, y) along the list (down its right side, or under it): the thumb shows the
		/// shown part of the list.
		/// </summary>
		public void DrawScrollBar(Graphics g, int x, int y)
		{
			int view = GetViewLength();
			int content = GetContentLength();
			if (!drawsScrollBar_ || content <= view)
			{
				return;
			}
			int thumb = System.Math.Max(4, view * view / content);
			int pos = (view - thumb) * scroll_ / GetMinScroll();
			g.SetColor(Lib.GetColorOfRGB(200, 200, 200));
			if (IsVertical())
			{
				g.FillRect(x, y, SCROLL_BAR_W, view);
				g.SetColor(Lib.GetColorOfRGB(100, 100, 100));
				g.FillRect(x, y + pos, SCROLL_BAR_W, thumb);
			}
			else
			{
				g.FillRect(x, y, view, SCROLL_BAR_W);
				g.SetColor(Lib.GetColorOfRGB(100, 100, 100));
				g.FillRect(x + pos, y, thumb, SCROLL_BAR_W);
			}
		}

		/// <summary>The drag area over the list at (x, y), w wide.</summary>
		public void AddAreaTouch(Graphics g, int x, int y, int w)
		{
			GameView.AddTouch(g, TOUCH_SCROLL_AREA, x + listAreaOffsetX_, y + listAreaOffsetY_, GetAreaWidth(w), GetAreaHeight(), 0);
		}

		public void ClipRect(Graphics g, int x, int y, int w)
		{
			g.PushClip(x + listAreaOffsetX_, y + listAreaOffsetY_, GetAreaWidth(w), GetAreaHeight());
		}

		public void PopClip(Graphics g)
		{
			g.PopClip();
		}

		/// <summary>The touch area of element index, the part of it inside the area rows (areaY, areaH).</summary>
		public void AddElementTouch(Graphics g, int x, int y, int w, int h, int areaY, int areaH, int index, int flag)
		{
			int y0 = System.Math.Max(y, areaY);
			int y1 = System.Math.Min(y + h, areaY + areaH);
			if (y1 > y0)
			{
				GameView.AddTouch(g, TOUCH_ELEMENT, x, y0, w, y1 - y0, touchKey_ | index, TouchOption.Create(flag));
			}
		}

		/// <summary>The same for a list that runs left to right, inside the area columns (areaX, areaW).</summary>
		public void AddElementTouchHorizontal(Graphics g, int x, int y, int w, int h, int areaX, int areaW, int index, int flag)
		{
			int x0 = System.Math.Max(x, areaX);
			int x1 = System.Math.Min(x + w, areaX + areaW);
			if (x1 > x0)
			{
				GameView.AddTouch(g, TOUCH_ELEMENT, x0, y, x1 - x0, h, touchKey_ | index, TouchOption.Create(flag));
			}
		}
	}
}
