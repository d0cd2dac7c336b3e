using kairo.unity.ui;

namespace kairo.unity.graph
{
	/// <summary>
	/// A bar graph of up to 12 values that grows from the axis: each Update grows the bars, Flush
	/// shows them at full height. Positive bars rise from the middle, negative bars drop; the
	/// highlighted bar has its own colour.
	/// </summary>
	public sealed class BarGraph
	{
		private const int BAR_W = 12;
		private const int BAR_SPACE = 2;
		private const int HALF_H = 24;
		private const int GROW_FRAMES = 20;

		private int[] values_ = new int[0];
		private int highlight_ = -1;
		private int frame_;

		public void ChangeValues(int[] values)
		{
			values_ = values;
		}

		public void SetHighlightValueIndex(int index)
		{
			highlight_ = index;
		}

		public void ResetFrame()
		{
			frame_ = 0;
		}

		public void Update()
		{
			if (frame_ < GROW_FRAMES)
			{
				frame_++;
			}
		}

		public void Flush()
		{
			frame_ = GROW_FRAMES;
		}

		public void Draw(Graphics g, int x, int y)
		{
			int max = 1;
			foreach (int v in values_)
			{
				max = System.Math.Max(max, System.Math.Abs(v));
			}
			int axisY = y + HALF_H;
			g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
			g.DrawLine(x, axisY, x + 12 * (BAR_W + BAR_SPACE), axisY, 1);
			for (int i = 0; i < values_.Length; i++)
			{
				int h = Graph.Easing(0, (int)((long)values_[i] * HALF_H / max), GROW_FRAMES, frame_, 80);
				g.SetColor(i == highlight_ ? Graphics.GetColorOfRGB(255, 120, 0) : Graphics.GetColorOfRGB(80, 150, 230));
				int bx = x + i * (BAR_W + BAR_SPACE);
				if (h >= 0)
				{
					g.FillRect(bx, axisY - h, BAR_W, h);
				}
				else
				{
					g.FillRect(bx, axisY, BAR_W, -h);
				}
			}
		}
	}
}
