using kairo.unity.form;

namespace kairo.unity.surface
{
	/// <summary>
	/// A touch area as it was added during a frame's drawing: its kind (id), its value, where it
	/// was painted in game coordinates, its option, and the form that drew it.
	/// </summary>
	public class TouchComponent
	{
		public int id;
		public int value;
		public TouchOption option;
		public int paintX;
		public int paintY;
		public int width;
		public int height;
		public FormBase form;

		public TouchComponent(FormBase form, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			this.form = form;
			this.id = id;
			this.paintX = x;
			this.paintY = y;
			this.width = w;
			this.height = h;
			this.value = value;
			this.option = option != null ? option : TouchOption.Create();
		}

		/// <summary>True when (x, y) lies on the area itself.</summary>
		internal bool Contains(int x, int y)
		{
			return x >= paintX && x < paintX + width && y >= paintY && y < paintY + height;
		}

		/// <summary>True when (x, y) lies on the area grown by its margins.</summary>
		internal bool ContainsWithMargin(int x, int y)
		{
			return x >= paintX - option.marginLeft && x < paintX + width + option.marginRight
				&& y >= paintY - option.marginTop && y < paintY + height + option.marginBottom;
		}

		/// <summary>Squared distance from (x, y) to the nearest point of the area.</summary>
		internal int Distance2(int x, int y)
		{
			int dx = x < paintX ? paintX - x : (x >= paintX + width ? x - (paintX + width - 1) : 0);
			int dy = y < paintY ? paintY - y : (y >= paintY + height ? y - (paintY + height - 1) : 0);
			return dx * dx + dy * dy;
		}
	}
}
