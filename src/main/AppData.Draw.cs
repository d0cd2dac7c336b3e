namespace main
{
	using java.util;
	using kairo.unity.ui;
	using ext.util;
	using data;
	using game;
	using surface;

	/// <summary>
	/// The drawing helpers that the screens share: windows, boxes, meters, number sprites,
	/// characters, cars, speech bubbles; the depth-sorted drawing of the map; the cells of the
	/// isometric map.
	/// </summary>
	public partial class AppData
	{
		//--------
		//ウィンドウ

		private const int TITLE_HEIGHT = 16;
		private static readonly int WINDOW_COLOR = Graphics.GetColorOfRGB(255, 250, 235, 255);
		private static readonly int WINDOW_FRAME_COLOR = Graphics.GetColorOfRGB(120, 90, 50, 255);
		private static readonly int TITLE_COLOR = Graphics.GetColorOfRGB(60, 120, 200, 255);

		/// <summary>
		/// A window centred on (120, 120), moved down by adjY, with its title in a bar along the
		/// top. While the window opens (windowFrame_ 0 to 4) it grows from its centre.
		/// </summary>
		public void DrawWindow(Graphics g, int width, int height, int adjY, string title)
		{
			int grow = ClampMax(windowFrame_, 4);
			int w = width * (6 + grow) / 10;
			int h = height * (6 + grow) / 10;
			int left = 120 - w / 2;
			int top = 120 - h / 2 + adjY;
			Lib.FillBox(g, left, top, w + 1, h + 1, WINDOW_FRAME_COLOR, WINDOW_COLOR);
			if (grow < 4)
			{
				return;
			}
			g.SetColor(TITLE_COLOR);
			g.FillRect(left + 1, top + 1, w - 1, TITLE_HEIGHT - 1);
			if (title != null && title.Length > 0)
			{
				g.SetColor(ColorWhite);
				g.DrawStringBold(title, 120, top + TITLE_HEIGHT / 2, ColorBlack, Graphics.HCENTER | Graphics.VCENTER);
			}
		}

		/// <summary>
		/// The inner box of a window, from (left, top) to (right, bottom) inclusive.
		/// </summary>
		public void DrawBox(Graphics g, int left, int top, int right, int bottom)
		{
			Lib.FillBox(g, left, top, right - left + 1, bottom - top + 1, ColorLightGray, ColorWhite);
		}

		/// <summary>
		/// A blinking frame around a selected rectangle.
		/// </summary>
		public void DrawCursorRect(Graphics g, int x, int y, int w, int h, int frame)
		{
			if (frame / 10 % 2 == 0)
			{
				g.SetColor(ColorYellow);
			}
			else
			{
				g.SetColor(ColorRed);
			}
			g.DrawRect2(x, y, w, h);
			g.DrawRect2(x + 1, y + 1, w - 2, h - 2);
		}

		//--------
		//メーター

		/// <summary>
		/// A horizontal meter of a resource: frame 0 of the sprite is the empty meter, frame 1 the
		/// full one, shown up to rate percent.
		/// </summary>
		public void DrawHorizontalMeter(Graphics g, ResourceManager res, int seb, int x, int y, int rate)
		{
			rate = Clamp(rate, 0, 100);
			int[] rect = res.seb[seb].GetBoundingRect();
			res.DrawSeb(g, x, y, seb, 0);
			g.PushClip(x + rect[0], y + rect[1], rect[2] * rate / 100, rect[3]);
			res.DrawSeb(g, x, y, seb, 1);
			g.PopClip();
		}

		public void DrawHorizontalMeter(Graphics g, int seb, int x, int y, int rate)
		{
			DrawHorizontalMeter(g, resCom_, seb, x, y, rate);
		}

		//--------
		//数字画像

		/// <summary>
		/// Text in the number sprites of resCom_.seb[numSeb] (a digit is the frame of its value,
		/// any other character frame 10), at scale percent, placed by anchor (Graphics.LEFT,
		/// HCENTER, 4 right; VCENTER). bold draws it twice, a pixel apart. Gives the width drawn.
		/// </summary>
		public int DrawNumImage(Graphics g, string text, int numSeb, int x, int y, int anchor, bool bold, int scale)
		{
			int width = GetNumImageWidth(text, numSeb, scale);
			Seb seb = resCom_.seb[numSeb];
			int height = seb.GetBoundingRect()[3] * scale / 100;
			if ((anchor & 4) != 0)
			{
				x -= width;
			}
			else if ((anchor & Graphics.HCENTER) != 0)
			{
				x -= width / 2;
			}
			if ((anchor & Graphics.VCENTER) != 0)
			{
				y -= height / 2;
			}
			foreach (char c in text)
			{
				int frame = NumImageFrame(c);
				resCom_.DrawSebScale(g, x, y, numSeb, frame, scale);
				if (bold)
				{
					resCom_.DrawSebScale(g, x + 1, y, numSeb, frame, scale);
				}
				x += seb.GetSprite(frame)[(int)ImageData.Width] * scale / 100;
			}
			return width;
		}

		public int DrawNumImage(Graphics g, string text, int numSeb, int x, int y, int anchor)
		{
			return DrawNumImage(g, text, numSeb, x, y, anchor, false, 100);
		}

		public int DrawNumImage(Graphics g, string text, int numSeb, int x, int y)
		{
			return DrawNumImage(g, text, numSeb, x, y, Graphics.LEFT, false, 100);
		}

		public int DrawNumImage(Graphics g, long value, int numSeb, int x, int y, int anchor, bool bold, int scale)
		{
			return DrawNumImage(g, value.ToString(), numSeb, x, y, anchor, bold, scale);
		}

		public int DrawNumImage(Graphics g, long value, int numSeb, int x, int y, int anchor)
		{
			return DrawNumImage(g, value.ToString(), numSeb, x, y, anchor, false, 100);
		}

		public int GetNumImageWidth(string text, int numSeb, int scale)
		{
			return Lib.MeasureNumImageWidth(text, numSeb) * scale / 100;
		}

		public int GetNumImageWidth(long value, int numSeb, int scale)
		{
			return GetNumImageWidth(value.ToString(), numSeb, scale);
		}

		private static int NumImageFrame(char c)
		{
			return c >= '0' && c <= '9' ? c - '0' : 10;
		}

		/// <summary>
		/// A red badge with a count (nothing when the count is 0).
		/// </summary>
		public void DrawNumberCircle(Graphics g, int x, int y, int count)
		{
			if (count <= 0)
			{
				return;
			}
			string text = count > 99 ? "99" : count.ToString();
			g.PushFont(9);
			int w = ClampMin(g.GetFont().StringWidth(text) + 4, 11);
			Lib.FillBox(g, x, y, w, 11, ColorWhite, ColorRed);
			g.SetColor(ColorWhite);
			g.DrawString(text, x + w / 2, y + 6, Graphics.HCENTER | Graphics.VCENTER);
			g.PopFont();
		}

		//--------
		//スプライト

		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int scale)
		{
			ResourceManager rm = seb.GetManager();
			rm.DrawSebScale(g, x, y, System.Array.IndexOf(rm.seb, seb), frame, scale);
		}

		/// <summary>
		/// A frame of a sprite stretched so that the area of the sprite becomes w by h.
		/// </summary>
		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int w, int h)
		{
			int[] rect = seb.GetBoundingRect();
			if (rect[2] == 0 || rect[3] == 0)
			{
				return;
			}
			ResourceManager rm = seb.GetManager();
			foreach (int[] sl in seb.GetSprites(frame))
			{
				int imgNo = sl[(int)ImageData.ImgNo];
				if (imgNo < 0 || imgNo >= rm.img.Length)
				{
					continue;
				}
				int sw = sl[(int)ImageData.Width];
				int sh = sl[(int)ImageData.Height];
				g.DrawScaledImage(rm.img[imgNo],
				                  x + (sl[(int)ImageData.DstX_add] - rect[0]) * w / rect[2], y + (sl[(int)ImageData.DstY_add] - rect[1]) * h / rect[3],
				                  sw * w / rect[2], sh * h / rect[3],
				                  sl[(int)ImageData.SrcX], sl[(int)ImageData.SrcY], sw, sh, "seb " + System.Array.IndexOf(rm.seb, seb) + " frame " + frame + " layer " + System.Array.IndexOf(seb.GetSprites(frame), sl));
			}
		}

		/// <summary>
		/// The rectangle {x, y, w, h} that a frame of a sprite covers when drawn at (x, y).
		/// </summary>
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			int x0 = int.MaxValue, y0 = int.MaxValue, x1 = int.MinValue, y1 = int.MinValue;
			foreach (int[] sl in seb.GetSprites(frame))
			{
				if (sl[(int)ImageData.ImgNo] < 0)
				{
					continue;
				}
				x0 = System.Math.Min(x0, sl[(int)ImageData.DstX_add]);
				y0 = System.Math.Min(y0, sl[(int)ImageData.DstY_add]);
				x1 = System.Math.Max(x1, sl[(int)ImageData.DstX_add] + sl[(int)ImageData.Width]);
				y1 = System.Math.Max(y1, sl[(int)ImageData.DstY_add] + sl[(int)ImageData.Height]);
			}
			if (x0 > x1)
			{
				return new int[] {x, y, 0, 0};
			}
			return new int[] {x + x0, y + y0, x1 - x0, y1 - y0};
		}

		//--------
		//キャラクター

		/// <summary>
		/// A staff character: body sprite motion (resBody_) at frame, with the head of chara
		/// (resHead_) on it, at scale percent; (x, y) is the feet.
		/// </summary>
		public void DrawChara(Graphics g, int x, int y, int motion, int frame, int chara, int scale)
		{
			resBody_.DrawSebScale(g, x, y, motion, frame, scale);
			if (chara >= 0 && chara < resHead_.seb.Length)
			{
				resHead_.DrawSebScale(g, x, y, chara, 0, scale);
			}
		}

		/// <summary>
		/// A customer facing dir (the body sprites 1 to 6 of resBody_), with the head of the
		/// character; layer -1 draws every layer.
		/// </summary>
		public void DrawHuman(Graphics g, int x, int y, int dir, int frame, Character chara, int scale = 100, int layer = -1)
		{
			DrawHumanImg(g, x, y, dir, frame, chara.id_, scale, layer);
		}

		public void DrawHuman(Graphics g, int x, int y, int dir, int frame, int charaIndex, int scale = 100, int layer = -1)
		{
			DrawHuman(g, x, y, dir, frame, characters_[charaIndex], scale, layer);
		}

		/// <summary>
		/// A person facing dir with head image img (resHead_).
		/// </summary>
		public void DrawHumanImg(Graphics g, int x, int y, int dir, int frame, int img, int scale, int layer)
		{
			resBody_.DrawSebScaleLine(g, x, y, dir, frame, layer, scale);
			if (img >= 0 && img < resHead_.seb.Length)
			{
				resHead_.DrawSebScale(g, x, y, img, 0, scale);
			}
		}

		/// <summary>
		/// The picture of a character that has one (imgId_), its feet at (x, y), mirrored when
		/// flip is set.
		/// </summary>
		public void DrawEventChara(Graphics g, int x, int y, Character chara, bool flip)
		{
			if (chara.imgId_ < 0 || chara.imgId_ >= resHead_.seb.Length)
			{
				return;
			}
			if (flip)
			{
				g.SetFlipMode(1);
			}
			resHead_.DrawSebAnchor(g, x, y, chara.imgId_, 0, Graphics.HCENTER | 64);
			if (flip)
			{
				g.SetFlipMode(0);
			}
		}

		/// <summary>
		/// carNum cars of a car model in a row (resTrain_ sprite seb), the first at (x, y), at scale
		/// percent.
		/// </summary>
		public void DrawCar(Graphics g, int x, int y, int seb, int carNum, CarModel model, int scale)
		{
			int carWidth = resTrain_.seb[seb].GetBoundingRect()[2] * scale / 100;
			for (int i = carNum - 1; i >= 0; i--)
			{
				resTrain_.DrawSebScale(g, x - i * carWidth, y, seb, i == 0 ? 0 : 1, scale);
			}
		}

		//--------
		//吹き出し

		/// <summary>
		/// A speech bubble w by h with its top left at (x, y) and its tail at tailX under it;
		/// tailAnchor Graphics.HCENTER | VCENTER points the tail down, other values up. flip
		/// mirrors the tail; frame moves it for the bounce.
		/// </summary>
		public void DrawFukidashi(Graphics g, int x, int y, int w, int h, int tailX, int tailAnchor, bool flip, int frame)
		{
			Lib.FillBox(g, x, y, w, h, ColorGray, ColorWhite);
			int tx = flip ? x + w - (tailX - x) : tailX;
			int ty = tailAnchor == (Graphics.HCENTER | Graphics.VCENTER) ? y + h : y - 5;
			g.SetColor(ColorWhite);
			for (int i = 0; i < 5; i++)
			{
				g.FillRect(tx - (4 - i), ty + (tailAnchor == (Graphics.HCENTER | Graphics.VCENTER) ? i : 4 - i) + frame, (4 - i) * 2 + 1, 1);
			}
		}

		/// <summary>
		/// A speech bubble with text in color.
		/// </summary>
		public void DrawFukidashi(Graphics g, string text, int color, int x, int y, int w, int h, int tailX, int tailAnchor, bool flip = false, int frame = 0)
		{
			DrawFukidashi(g, x, y, w, h, tailX, tailAnchor, flip, frame);
			g.SetColor(color);
			g.DrawString(text, x + w / 2, y + h / 2, Graphics.HCENTER | Graphics.VCENTER);
		}

		//--------
		//画面の部品

		/// <summary>
		/// The mail button at the top right with the number of mails; in the menu it only shows.
		/// </summary>
		public void DrawMailIcon(Graphics g, bool inMenu)
		{
			int mailNum = MailManager.GetAllMailsNum();
			int x = GameView.GetInstance().GetGameWidth() - 30;
			int y = 52;
			resCom_.DrawSeb(g, x, y, SEB_MAIL_ICON, 0);
			DrawNumberCircle(g, x + 14, y - 4, mailNum);
			if (!inMenu)
			{
				GameView.AddTouch(g, 5, x, y, 24, 20, TOUCH_MAIL);
			}
		}

		/// <summary>
		/// The high speed button of the main menu: on or off, and locked until high speed mode is
		/// open.
		/// </summary>
		public void DrawGameSpeedButton(Graphics g)
		{
			int x = 200;
			int y = 209;
			bool open = IsHighspeedModeOpen();
			int frame = !open ? 2 : (sysSave_.ints[23] == 1 ? 1 : 0);
			resCom_.DrawSeb(g, x, y, SEB_SPEED_BUTTON, frame);
			// SubForm 0x190000 value 5: toggles the mode, or offers it for sale while locked
			GameView.AddTouch(g, 5, x, y, 36, 24, 0x00190000 | 5);
		}

		/// <summary>
		/// resCom_ sprites of the mail button and the high speed button.
		/// </summary>
		private const int SEB_MAIL_ICON = 2;
		private const int SEB_SPEED_BUTTON = 143;
		/// <summary>
		/// Touch value of the mail button: the game screen's mini menu entry 4, the mail box (31).
		/// </summary>
		private const int TOUCH_MAIL = 0x00190000 | 4;

		/// <summary>
		/// Moves the origin so that an area w by h sits in the game view: centred across, and
		/// (x, y) from there; with Lib.ANCHOR_HEIGHT_CENTER also centred down the height h.
		/// Gives the origin {x, y}.
		/// </summary>
		public static int[] SetOffsetPos(Graphics g, int x, int w, int y, int h, int anchor)
		{
			GameView view = GameView.GetInstance();
			int ox = x + (view.GetGameWidth() - w) / 2;
			int oy = y;
			if ((anchor & Lib.ANCHOR_HEIGHT_CENTER) != 0)
			{
				oy += (view.GetGameHeight() - h) / 2;
			}
			g.SetOrigin(ox, oy);
			return new int[] {ox, oy};
		}

		/// <summary>
		/// Moves the origin so that an area w by h is in the middle of the game view, lowered by
		/// offsetY.
		/// </summary>
		public static void SetOffsetPosCenter(Graphics g, int w, int h, int offsetY = 0)
		{
			GameView view = GameView.GetInstance();
			g.SetOrigin((view.GetGameWidth() - w) / 2, (view.GetGameHeight() - h) / 2 + offsetY);
		}

		//--------
		//マップのセル (アイソメトリック: セルは幅60、高さ30の菱形)

		/// <summary>
		/// The top left of the box around cell (xi, yi) on the ground plane.
		/// </summary>
		public int[] GetIsometric(int xi, int yi)
		{
			return new int[] {GetIsometricX(xi, yi), GetIsometricY(xi, yi)};
		}

		public int GetIsometricX(int xi, int yi)
		{
			return (xi - yi) * 30;
		}

		public int GetIsometricY(int xi, int yi)
		{
			return (xi + yi) * 15;
		}

		public int[] GetCellCenter(int xi, int yi)
		{
			return new int[] {GetIsometricX(xi, yi) + 30, GetIsometricY(xi, yi) + 15};
		}

		/// <summary>
		/// The cell {xi, yi} whose diamond holds point (x, y) of the ground plane.
		/// </summary>
		public int[] GetCellLocation(int x, int y)
		{
			int xi = (int)System.Math.Floor((x + 2.0 * y - 30) / 60.0);
			int yi = (int)System.Math.Floor((2.0 * y - x + 30) / 60.0);
			return new int[] {xi, yi};
		}

		/// <summary>
		/// Turns a point of the isometric view into the view from above, where each cell is an
		/// upright square: the top corner of a cell goes to the square's top left.
		/// </summary>
		public int[] TransormTopView(int x, int y)
		{
			return new int[] {x + 2 * y, 2 * y - x};
		}

		//--------
		//Zソート

		/// <summary>
		/// One thing to draw on the map, drawn in order of depth.
		/// </summary>
		private class ZSortObject
		{
			public int kind_;	// 0 sprite, 1 number, 2 gauge
			public int id_;
			public int res_;
			public int depth_;
			public int seb_;
			public int frame_;
			public int x_;
			public int y_;
			public int layer_;
			public int alpha_;
			public int color_;
			public string text_;
			public int order_;
		}

		private Vector<ZSortObject> zsortObjects_ = new Vector<ZSortObject>();
		private ZSortObject[] zsorted_ = new ZSortObject[0];

		public void ClearZSortObjects()
		{
			zsortObjects_.RemoveAllElements();
			zsorted_ = new ZSortObject[0];
		}

		/// <summary>
		/// A sprite of resource res (a resource record number, see GetResourceManager). id: the
		/// land of a chip or the character of a person. layer -1 draws every layer; alpha 0 to
		/// 255, or 1000 plus the alpha of a light; color -1 or the colour the sprite is drawn in.
		/// </summary>
		public void InsertZSortObject(int id, int res, int depth, int seb, int frame, int x, int y, int layer = -1, int alpha = 255, int color = -1)
		{
			ZSortObject obj = new ZSortObject();
			obj.kind_ = 0;
			obj.id_ = id;
			obj.res_ = res;
			obj.depth_ = depth;
			obj.seb_ = seb;
			obj.frame_ = frame;
			obj.x_ = x;
			obj.y_ = y;
			obj.layer_ = layer;
			obj.alpha_ = alpha;
			obj.color_ = color;
			obj.order_ = zsortObjects_.Size();
			zsortObjects_.Add(obj);
		}

		/// <summary>
		/// Text in number sprites, placed by anchor (as DrawNumImage).
		/// </summary>
		public void InsertZSortNum(int id, int res, int depth, int numSeb, int x, int y, string text, int anchor)
		{
			InsertZSortObject(id, res, depth, numSeb, anchor, x, y);
			ZSortObject obj = zsortObjects_.LastElement();
			obj.kind_ = 1;
			obj.text_ = text;
		}

		/// <summary>
		/// A gauge sprite filled to rate percent (frame 0 empty, frame 1 full); horizontal fills
		/// from the left, otherwise from the bottom.
		/// </summary>
		public void InsertZSortGauge(int id, int res, int depth, int seb, int x, int y, int rate, bool horizontal)
		{
			InsertZSortObject(id, res, depth, seb, 0, x, y, -1, Clamp(rate, 0, 100), horizontal ? 1 : 0);
			ZSortObject obj = zsortObjects_.LastElement();
			obj.kind_ = 2;
		}

		/// <summary>
		/// Orders the objects by depth, keeping the order of insertion for the same depth.
		/// </summary>
		public void Zsort()
		{
			zsorted_ = zsortObjects_.ToArray();
			System.Array.Sort(zsorted_, (a, b) => a.depth_ != b.depth_ ? a.depth_.CompareTo(b.depth_) : a.order_.CompareTo(b.order_));
		}

		public void DrawZSortObjects(Graphics g)
		{
			foreach (ZSortObject obj in zsorted_)
			{
				ResourceManager rm = GetResourceManager(obj.res_);
				if (rm == null || obj.seb_ < 0 || obj.seb_ >= rm.seb.Length)
				{
					continue;
				}
				if (obj.kind_ == 1)
				{
					DrawNumImage(g, obj.text_, obj.seb_, obj.x_, obj.y_, obj.frame_, false, 100);
					continue;
				}
				if (obj.kind_ == 2)
				{
					int rate = obj.alpha_;
					int[] rect = rm.seb[obj.seb_].GetBoundingRect();
					rm.DrawSeb(g, obj.x_, obj.y_, obj.seb_, 0);
					if (obj.color_ == 1)
					{
						g.PushClip(obj.x_ + rect[0], obj.y_ + rect[1], rect[2] * rate / 100, rect[3]);
					}
					else
					{
						int h = rect[3] * rate / 100;
						g.PushClip(obj.x_ + rect[0], obj.y_ + rect[1] + rect[3] - h, rect[2], h);
					}
					rm.DrawSeb(g, obj.x_, obj.y_, obj.seb_, 1);
					g.PopClip();
					continue;
				}
				int alpha = obj.alpha_ >= 1000 ? obj.alpha_ - 1000 : obj.alpha_;
				if (alpha <= 0)
				{
					continue;
				}
				if (alpha < 255)
				{
					g.SetRenderMode(1, alpha);
				}
				if (obj.color_ != -1)
				{
					g.SetColor(obj.color_);
				}
				rm.DrawSeb(g, obj.x_, obj.y_, obj.seb_, obj.frame_, obj.layer_);
				if (alpha < 255)
				{
					g.SetRenderMode();
				}
			}
		}
	}
}
