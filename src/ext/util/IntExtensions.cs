/*
 * Extension helpers: an int membership test, LINQ-style queries over Vector, and drawing of sprite
 * frames from a ResourceManager. The query helpers only iterate their source and never change it;
 * Shuffle and Concat copy into new vectors. The drawing methods take a frame's sprite rows and
 * read each row by ImageData fields, skipping any row whose image number is negative.
 */
using System;
using java.util;
using kairo.unity.ui;


namespace ext.util
{
	public static class IntExtensions
	{
		/// <summary>
		/// Returns false when no values are given; for example 3.IsAny(1, 3) is true.
		/// </summary>
		public static bool IsAny (this int source, params int[] values)
		{
			foreach (int value in values) {
				if (value == source) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first match in iteration order, or null if none matches.
		/// </summary>
		public static T Search<T> (this Vector<T> source, Func<T,bool> predicate)
			where T : class
		{
			foreach (T val in source) {
				if (predicate (val)) {
					return val;
				}
			}
			return null;
		}

		public static Vector<T> Where<T> (this Vector<T> source, Func<T,bool> predicate)
		{
			var list = new Vector<T> ();
			foreach (T val in source) {
				if (predicate (val)) {
					list.Add (val);
				}
			}
			return list;
		}

		public static Vector<TResult> Select<T,TResult> (this Vector<T> source, Func<T,TResult> selector)
		{
			var list = new Vector<TResult> ();
			foreach (T val in source) {
				list.Add (selector (val));
			}
			return list;
		}

		public static int Sum (this Vector<int> source)
		{
			var sum = 0;
			foreach (int val in source) {
				sum += val;
			}
			return sum;
		}

		public static void ForEach<T> (this Vector<T> source, Action<T> action)
		{
			foreach (T value in source) {
				action (value);
			}
		}

		public static int IndexOf<T> (this Vector<T> source, Func<T,bool> predicate)
		{
			for (int i = 0; i < source.Size (); i++) {
				if (predicate (source.ElementAt (i))) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// An empty vector gives null instead of drawing an index.
		/// </summary>
		public static T Random<T> (this Vector<T> source)
			where T : class
		{
			if (source.IsEmpty ()) {
				return null;
			}
			return source.ElementAt (Lib.Random (source.Size ()));
		}

		/// <summary>
		/// Takes a non-generic Vector, so the foreach casts each element to T and throws on an
		/// element of another type.
		/// </summary>
		public static int Count<T> (this Vector source, Func<T,bool> predicate)
		{
			int count = 0;
			foreach (T value in source) {
				if (predicate (value)) {
					count++;
				}
			}
			return count;
		}

		public static int Count<T> (this Vector<T> source, Func<T,bool> predicate)
		{
			int count = 0;
			foreach (T value in source) {
				if (predicate (value)) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Works on a copy so the source keeps its order.
		/// </summary>
		public static Vector<T> Shuffle<T> (this Vector<T> source)
		{
			var count = source.Size ();
			var vector = new Vector<T> ();
			foreach (var value in source) {
				vector.Add (value);
			}
			// Walks from the last index down, swapping each slot with an index from Lib.Random(n +
			// 1), the Fisher–Yates pattern; it stops above 0, since a single remaining slot needs
			// no swap.
			for (var n = count - 1; 0 < n; n--) {
				var swapIndex = Lib.Random (n + 1);
				var tmp = vector.ElementAt (swapIndex);
				vector.SetElementAt (vector.ElementAt (n), swapIndex);
				vector.SetElementAt (tmp, n);
			}
			return vector;
		}

		public static Vector<T> Concat<T> (this Vector<T> source, Vector<T> other)
		{
			var vector = new Vector<T> ();
			foreach (var value in source) {
				vector.Add (value);
			}
			foreach (var value in other) {
				vector.Add (value);
			}
			return vector;
		}

		/// <summary>
		/// Draws every sprite row of the frame, or only row lineNo, always taking pixels from
		/// source.img[img] rather than from each row's own image number.
		/// </summary>
		public static void DrawSebImg (this ResourceManager source, Graphics g,
		                               int x, int y, int seb, int img,
		                               int frame = 0, int lineNo = -1)
		{
			var sls = source.seb [seb].GetSprites (frame);

			// With lineNo 2 the loop covers only index 2; with -1 it covers every row.
			int loop_start = ((lineNo == -1) ? 0 : lineNo);
			int loop_end = (lineNo == -1) ? sls.Length : (loop_start + 1);

			for (var i = loop_start; i < loop_end; i++) {
				var sl = sls [i];
				if (sl [(int)ImageData.ImgNo] < 0) {
					continue;
				}
				if (sl [(int)ImageData.reverse] == 1) {
					g.SetFlipMode (1);
				}
				g.DrawImage (source.img [img], x + sl [(int)ImageData.DstX_add],
				             y + sl [(int)ImageData.DstY_add], 
				            sl [(int)ImageData.SrcX], sl [(int)ImageData.SrcY], 
				            sl [(int)ImageData.Width], sl [(int)ImageData.Height]);
				// Flip mode goes back to 0 after each mirrored row, so later draws are not
				// mirrored.
				if (sl [(int)ImageData.reverse] == 1) {
					g.SetFlipMode (0);
				}
			}
		}
	
		public static void DrawSebScale (this ResourceManager source, Graphics g,
		                                 int x, int y, int seb, int frame, int scale)
		{
			DrawSebScaleLine (source, g, x, y, seb, frame, -1, scale);
		}

		/// <summary>
		/// 指定したフレームを写真直接描画
		/// </summary>
		/// <param name='g'>
		/// Graphics
		/// </param>
		/// <param name='x'>
		/// x
		/// </param>
		/// <param name='y'>
		/// y
		/// </param>
		/// <param name='seb'>
		/// SEB
		/// </param>
		/// <param name='frame'>
		/// Frame
		/// </param>
		/// <param name='layer'>
		/// Layer
		/// [IN]レイヤー番号
		/// </param>
		/// <param name='scale'>
		/// スケール率(%)
		/// 100で等倍拡率
		/// </param>
		public static void DrawSebScaleLine (this ResourceManager source, Graphics g,
		                                 int x, int y, int seb, int frame, int layer, int scale)
		{
			var sls = source.seb [seb].GetSprites (frame);
			int layersnum = source.seb [seb].GetLayersNum ();
		
			// The layer count comes from GetLayersNum, and each layer index also picks a row of
			// the frame's sprites.
			for (var layerno = 0; layerno < layersnum; layerno++) {
				//指定したレイヤーのみ
				if (layer != -1 && layerno != layer) {
					continue;
				}
		
				var sl = sls [layerno];
			
				if (sl [(int)ImageData.ImgNo] < 0) {
					continue;
				}
		
				// Integer percent math: width 40 at scale 150 gives 60, and scale 100 keeps the
				// size.
				int scaledWidth = sl [(int)ImageData.Width] * scale / 100;
				int scaledHeight = sl [(int)ImageData.Height] * scale / 100;
			
				int drawWidth = scaledWidth;
				int drawHeight = scaledHeight;
			
				// A scaled size of exactly -1 falls back to the unscaled size.
				if (drawWidth == -1) {
					drawWidth = sl [(int)ImageData.Width];
				}
				if (drawHeight == -1) {
					drawHeight = sl [(int)ImageData.Height];
				}
			
				// The offset scale is worked out again from the truncated size, so offsets match
				// what is drawn; width 3 at scale 50 gives size 1 and xscale 33.
				int xscale = scaledWidth * 100 / sl [(int)ImageData.Width];
				int yscale = scaledHeight * 100 / sl [(int)ImageData.Height];
			
				var img = source.img [sl [(int)ImageData.ImgNo]];
			
				// The source rectangle is always the whole unscaled sprite; the last argument is a
				// label naming seb, frame and layer.
				g.DrawScaledImage (img,
				                   x + (sl [(int)ImageData.DstX_add] * xscale) / 100, y + (sl [(int)ImageData.DstY_add] * yscale) / 100,
				                   drawWidth, drawHeight,
				                   sl [(int)ImageData.SrcX], sl [(int)ImageData.SrcY],
				                   sl [(int)ImageData.Width], sl [(int)ImageData.Height], "seb " + seb + " frame " + frame + " layer " + layerno);
			}
		}
	}
}
