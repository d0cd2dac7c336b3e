/*
 * Holds short-lived speech bubbles placed in world coordinates. Callers add one through
 * CreateNoStock. Update ages every bubble once per call and drops it after its life. Draw, given
 * the current scroll offset, hands the bubbles that are on visible floors and near the screen to
 * AppData's depth-sorted draw list rather than drawing them itself.
 */
using form;
using main;

namespace game
{
	/// <summary>
	/// マップ上の吹き出し1つ分。座標はワールド座標。
	/// </summary>
	public class Fukidashi
	{
		public int floor_;
		public int x_;
		public int y_;
		public int depth_;

		/// <summary>
		/// 吹き出しの絵: リソース番号、SEB 番号、SEB のフレーム。
		/// </summary>
		public int res_;
		public int seb_;
		public int sebFrame_;

		public int frame_;
		public int life_;

		public Fukidashi(int floor, int x, int y, int depth, int res, int seb, int sebFrame, int life)
		{
			floor_ = floor;
			x_ = x;
			y_ = y;
			depth_ = depth;
			res_ = res;
			seb_ = seb;
			sebFrame_ = sebFrame;
			frame_ = 0;
			life_ = life;
		}
	}

	/// <summary>
	/// マップ上の吹き出し(在庫切れなど)の管理クラス。期限が来たら消え、
	/// 表示中の階で画面に入るものを奥行き順の描画に登録する。
	/// </summary>
	public class FukidashiSystem
	{
		/// <summary>
		/// 期限を指定しない吹き出しの表示フレーム数。
		/// </summary>
		public const int DEFAULT_LIFE = 90;

		private static FukidashiSystem instance_;

		private static AppData apdat_
		{
			get { return AppData.GetInstance(); }
		}

		private java.util.Vector<Fukidashi> fukidashis_;

		static FukidashiSystem()
		{
			instance_ = new FukidashiSystem();
		}

		private FukidashiSystem()
		{
			Init();
		}

		public static FukidashiSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			fukidashis_ = new java.util.Vector<Fukidashi>();
		}

		/// <summary>
		/// 在庫切れの吹き出しの絵 (共通リソースの回収吹き出しと同じ SEB の別フレーム)。
		/// </summary>
		private const int NO_STOCK_RES = 9;
		private const int NO_STOCK_SEB = 37;
		private const int NO_STOCK_FRAME = 2;

		/// <summary>
		/// 施設の上に在庫切れの吹き出しを出す。位置は回収の吹き出しと同じく、施設の根元の
		/// マップチップの上。
		/// </summary>
		public void CreateNoStock(Building b)
		{
			MapChip mc = b.mapchip_;
			int x = mc.drawX_ + 30;
			// Raises the bubble with the building's height: a model with sizeHeight_ 2 puts the
			// bubble's bottom at drawY_ - 46.
			int y = mc.drawY_ - b.model_.sizeHeight_ * 13 - 20;
			Add(mc.floor_, x, y, mc.depth_, NO_STOCK_RES, NO_STOCK_SEB, NO_STOCK_FRAME);
		}

		/// <summary>
		/// 吹き出しを出す。
		/// </summary>
		/// <param name="floor">階。</param>
		/// <param name="x">吹き出しの下端中央のワールド X 座標。</param>
		/// <param name="y">吹き出しの下端中央のワールド Y 座標。</param>
		/// <param name="depth">奥行き。</param>
		/// <param name="res">絵のリソース番号。</param>
		/// <param name="seb">絵の SEB 番号。</param>
		/// <param name="sebFrame">絵の SEB のフレーム。</param>
		/// <param name="life">表示フレーム数。</param>
		private Fukidashi Add(int floor, int x, int y, int depth, int res, int seb, int sebFrame, int life = DEFAULT_LIFE)
		{
			Fukidashi f = new Fukidashi(floor, x, y, depth, res, seb, sebFrame, life);
			fukidashis_.Add(f);
			return f;
		}

		public void Update()
		{
			// Runs from the end so RemoveElementAt does not shift bubbles still to be visited. A
			// bubble is dropped once frame_ passes life_, so with the default 90 it is removed on
			// the 91st call.
			for (int i = fukidashis_.Size() - 1; i >= 0; i--) {
				Fukidashi f = fukidashis_.ElementAt(i);
				f.frame_++;
				if (f.frame_ > f.life_) {
					fukidashis_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(int offX, int offY)
		{
			foreach (Fukidashi f in fukidashis_) {
				if (!apdat_.frmGame_.visibleFloor_[f.floor_]) {
					continue;
				}
				int x = f.x_ + offX;
				// 10フレームごとに1ドット上下に揺れる。
				int y = f.y_ + offY + f.frame_ / 10 % 2;
				// Skips bubbles whose anchor is more than 60 px left or right of the view, above
				// its top edge, or more than 40 px below its bottom.
				if (x < -60 || x > GameForm.VIEW_W + 60 || y < 0 || y > GameForm.VIEW_H + 40) {
					continue;
				}
				apdat_.InsertZSortObject(0, f.res_, f.depth_ + 998, f.seb_, f.sebFrame_, x, y);
			}
		}
	}
}
