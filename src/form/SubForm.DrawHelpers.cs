/*
 * Shared drawing helpers for the SubForm screens: the window frame, text placed in a box or
 * stacked in rows, price and currency display, small icon boxes and speech bubbles. Most helpers
 * set a color or font on Graphics and then delegate to Graphics, Lib or apdat_. Fonts are pushed
 * and popped inside a single call, but a color set with SetColor stays in effect for whatever the
 * caller draws next. Boxed text goes through BoxAnchorPos, which turns the box and the anchor bits
 * into a point; the same anchor is then passed to Graphics, and Graphics does the final alignment.
 */
using kairo.unity.ui;
using data;
using ext.util;
using main;

namespace form {
	/*
	 * 各画面で共有する描画と文字の部品
	 */
	public partial class SubForm : MyFormBase {

		/** 通貨 (0:ポイント 1:お金 2:コイン) のアイコン */
		private static readonly int[] CURRENCY_SEBS = { 50, 34, 55 };

		/** 支払える値段の数字の色と、足りない値段の数字の色 */
		private const int NUM_COLOR_ENOUGH = 26;
		private const int NUM_COLOR_SHORT = 112;

		// ----
		// ウィンドウ
		// ----

		/**
		 * この画面の大きさ (winW_ × winH_) のウィンドウを、左上が原点に来るように描く
		 * (ウィンドウは 120,120 を中心に描かれる)。flag は WNDFLAG_ の組み合わせ
		 */
		private int[] DrawWindow(Graphics g, string title, int flag = 0) {
			// The window is laid out around 120,120, so shifting the origin by half the size minus
			// 120 puts its top-left corner at 0,0. For winW_ 200, the left edge 120-100=20 is
			// shifted by 200/2-120=-20 and lands on 0.
			g.PushOrigin(winW_ / 2 - 120, winH_ / 2 - 120);
			try {
				return DrawWindow(g, winW_, winH_, title, 0, 0, 0, flag);
			}
			finally {
				g.PopOrigin();
			}
		}

		// ----
		// 文字
		// ----

		/** 箱の中の anchor の位置 (HCENTER 2, RIGHT 4, VCENTER 32, BOTTOM 64) */
		private static int[] BoxAnchorPos(int x, int y, int w, int h, int anchor) {
			// Without flags the point stays at the top-left corner. HCENTER takes priority over
			// RIGHT, and VCENTER over BOTTOM. For anchor 34 (2|32) and the box 10,20,100,30, the
			// result is 60,35.
			int px = x;
			int py = y;
			if ((anchor & 2) != 0) {
				px = x + w / 2;
			}
			else if ((anchor & 4) != 0) {
				px = x + w;
			}
			if ((anchor & 32) != 0) {
				py = y + h / 2;
			}
			else if ((anchor & 64) != 0) {
				py = y + h;
			}
			return new int[]{ px, py };
		}

		private void DrawString(Graphics g, string str, int x, int y, int anchor) {
			g.DrawString(str, x, y, anchor);
		}

		/// <summary>
		/// The color stays set after this call returns.
		/// </summary>
		private void DrawString(Graphics g, string str, int x, int y, int anchor, int color) {
			g.SetColor(color);
			g.DrawString(str, x, y, anchor);
		}

		/** 箱 (x, y, w, h) の中に anchor で揃えて描く */
		private void DrawString(Graphics g, string str, int x, int y, int w, int h, int anchor, int color) {
			int[] p = BoxAnchorPos(x, y, w, h, anchor);
			g.SetColor(color);
			// Passing the same anchor on lets Graphics align the text around the computed point.
			// With 34 the text is centred in the box.
			g.DrawString(str, p[0], p[1], anchor);
		}

		/** 箱 (x, y, w, h) の中に anchor で揃えて縁取り文字を描く */
		private void DrawStringBold(Graphics g, string str, int x, int y, int w, int h, int color, int anchor, int edgeColor) {
			int[] p = BoxAnchorPos(x, y, w, h, anchor);
			g.SetColor(color);
			g.DrawStringBold(str, p[0], p[1], edgeColor, anchor);
		}

		/** 文字列を step ずつ下へ並べる */
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int color, int anchor, int font) {
			// The font is restored when the call ends; the color is not.
			g.PushFont(font);
			g.SetColor(color);
			for (int i = 0; i < strs.Length; i++) {
				g.DrawString(strs[i], x, y + i * step, anchor);
			}
			g.PopFont();
		}

		/** 文字列を step ずつ下へ並べる。色は行ごと */
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int[] colors, int anchor, int font) {
			g.PushFont(font);
			for (int i = 0; i < strs.Length; i++) {
				// Colors repeat over the rows: three rows with two colors use colors 0, 1, 0.
				g.SetColor(colors[i % colors.Length]);
				g.DrawString(strs[i], x, y + i * step, anchor);
			}
			g.PopFont();
		}

		/** 金額を書式 (<0> に3桁区切りの値) で並べる。負の値は minusColor */
		private void DrawValueStrArray(Graphics g, long[] values, string format, int x, int y, int step, int plusColor, int minusColor, int anchor) {
			for (int i = 0; i < values.Length; i++) {
				// Zero counts as positive and uses plusColor.
				g.SetColor(values[i] < 0 ? minusColor : plusColor);
				// Comma formats the value, and LT puts the result into the <0> slot of format.
				g.DrawString(LT(format, Comma(values[i])), x, y + i * step, anchor);
			}
		}

		/** 値を行ごとの書式で並べる */
		private void DrawValueStrArray(Graphics g, int[] values, string[] formats, int x, int y, int step, int color, int anchor) {
			g.SetColor(color);
			for (int i = 0; i < values.Length; i++) {
				// Formats repeat over the rows in the same way that colors do in DrawStringArray.
				g.DrawString(LT(formats[i % formats.Length], Comma(values[i])), x, y + i * step, anchor);
			}
		}

		/** 表の罫線 (num 本の横線) */
		private void DrawLines(Graphics g, int num, int x, int y, int w, int step, int color) {
			g.SetColor(color);
			for (int i = 0; i < num; i++) {
				// Lines start at y and are step apart, so the last one is at y+(num-1)*step. When
				// num is 0, nothing is drawn.
				g.DrawLine(x, y + i * step, x + w, y + i * step, 1);
			}
		}

		// ----
		// 絵
		// ----

		/** リソース番号 res の seb を描く (3 は共通リソース) */
		private void DrawSeb(Graphics g, int x, int y, int res, int seb) {
			apdat_.GetResourceManager(res).DrawSeb(g, x, y, seb);
		}

		private void DrawCursorRect(Graphics g, int x, int y, int w, int h) {
			// Passing loopCounter_ lets the cursor animate with the form's frame counter.
			apdat_.DrawCursorRect(g, x, y, w, h, loopCounter_);
		}

		/** 通貨のアイコン */
		private void DrawCurrencyIcon(Graphics g, int currency, int x, int y, int anchor) {
			apdat_.resCom_.DrawSebAnchor(g, x, y, CURRENCY_SEBS[currency], anchor);
		}

		/** 値段の数字の色。払えるなら 26、足りないなら 112 */
		private int GetPriceSeb(int price, int currency) {
			// Returns a color code for DrawNumImage rather than a seb. CheckCost decides which
			// one.
			return apdat_.CheckCost(price, currency) ? NUM_COLOR_ENOUGH : NUM_COLOR_SHORT;
		}

		/** 費用を数字の絵と通貨のアイコンで描き、全体の幅を返す。足りなければ数字の色が変わる */
		private int DrawCostNumImage(Graphics g, int costType, int cost, int color, int x, int y, int anchor) {
			// An unaffordable cost overrides the caller's color.
			if (!apdat_.CheckCost(cost, costType)) {
				color = NUM_COLOR_SHORT;
			}
			int numW = apdat_.DrawNumImage(g, Comma(cost), color, x, y, anchor, false, 100);
			// The icon goes 2 px beyond the width numW measured back from x.
			int iconX = x - numW - 2;
			DrawCurrencyIcon(g, costType, iconX, y - 2, anchor);
			int[] sp = apdat_.resCom_.seb[CURRENCY_SEBS[costType]].GetSprite(0, 0);
			// The total width is the number, a 2 px gap, and sp[4] of the icon's first sprite. For
			// example, numW 30 and sp[4] 14 give 46.
			return numW + 2 + sp[4];
		}

		/** ランキング報酬の車両のアイコン */
		private void DrawCarIcon(Graphics g, int x, int y, int carModelId) {
			CarModel model = apdat_.carModels_[carModelId];
			// Two-color background, then a clip to the same 50x22 box so that the car drawn at
			// scale 25 stays inside it.
			Lib.FillBox(g, x, y - 22, 50, 22, new int[]{ Color(150, 150, 150), Color(184, 204, 185) });
			g.ClipRect(x, y - 22, 50, 22, true);
			apdat_.DrawCar(g, x + 32, y - 3, model.seb_, 2, model, 25);
			g.PopClip();
		}

		/** 世代と性別ごとの相性の値の箱 (20x22): 世代 (seb 58) と性別 (seb 59) のアイコンと相性の値 */
		private void DrawAffinityBox(Graphics g, int x, int y, int generation, int gender, int affinity) {
			Lib.FillBox(g, x, y, 20, 22, new int[]{ Color(160, 160, 160), AppData.ColorWhite });
			// Generation icon at x+1 and gender icon at x+11. The value uses anchor 4 (RIGHT), so
			// its right edge is at x+19.
			apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 58, generation);
			apdat_.resCom_.DrawSeb(g, x + 11, y + 1, 59, gender);
			apdat_.DrawNumImage(g, affinity, 77, x + 19, y + 14, 4, false, 100);
		}

		/** セール中の箱 */
		private void DrawSaleBox(Graphics g, int x, int y) {
			DrawSaleBox(g, "销售中！", x, y);
		}

		private void DrawSaleBox(Graphics g, string text, int x, int y) {
			Lib.FillBox(g, x, y, 226, 18, new int[]{ Color(255, 96, 96), Color(255, 226, 226) });
			apdat_.resCom_.DrawSeb(g, x + 2, y - 2, 107);
			g.PushFont(10);
			g.SetColor(Color(200, 30, 30));
			// x+113 and y+9 are the centre of the 226x18 box, and anchor 34 centres the text on
			// that point.
			g.DrawString(text, x + 113, y + 9, 34);
			g.PopFont();
		}

		/** 道具のアイコン、名前と効果 (MakeItemParamStrs の文字列、なければ説明) の箱の中身 */
		private void DrawItemParamBox(Graphics g, int x, int y, ItemData item, string[] paramStrs) {
			DrawItemIcon(g, item, x, y + 1, true, false, false, false);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(item.name_, x + 36, y + 2);
			// With no parameter strings, the item's explanation is drawn as wrapped gray text
			// instead.
			if (paramStrs == null || paramStrs.Length == 0) {
				g.SetColor(AppData.ColorGray);
				Lib.DrawString2(g, item.explain_, x + 36, y + 14, 176, 20, 0, 1);
			}
			else {
				g.SetColor(AppData.ColorBlue);
				for (int i = 0; i < paramStrs.Length; i++) {
					// Two columns 88 px apart, with a new row every 11 px. For example, i=3 lands
					// at x+124, y+25.
					g.DrawString(paramStrs[i], x + 36 + (i % 2) * 88, y + 14 + (i / 2) * 11);
				}
			}
			g.PopFont();
		}

		// ----
		// 吹き出し
		// ----

		/** 左端 x、下端 y の小さな吹き出し */
		public static void DrawFukidashi(Graphics g, string text, int x, int y, int color) {
			// This method is static, so it fetches AppData through GetInstance instead of using
			// apdat_.
			AppData apdat = AppData.GetInstance();
			// The width is the text width plus 12 px of padding, and the height is fixed at 20.
			// Passing y-h makes y the bubble's bottom edge.
			int w = Lib.StringWidth(g, text) + 12;
			int h = 20;
			apdat.DrawFukidashi(g, text, color, x, y - h, w, h, 10, 34, true, 0);
		}

		/** 案内役が話す吹き出し。右下に案内役が立つ */
		private void DrawAssistFukidashi(Graphics g, string text, int x, int y, int w, int h, int anchor) {
			apdat_.DrawFukidashi(g, text, Color(117, 116, 116, 255), x, y, w, h, w - 44, anchor, false, 0);
			// The guide character stands below the bubble, near its right end, at x+w-36, y+h+22.
			apdat_.DrawChara(g, x + w - 36, y + h + 22, 39, loopCounter_, 28, 100);
		}

		/** 投資できるものがない */
		private void DrawNoInvestFukidashi(Graphics g, int x, int y) {
			DrawAssistFukidashi(g, "现在没有可以投资的项目。", x + 10, y, 202, 19, 34);
		}
	}
}
