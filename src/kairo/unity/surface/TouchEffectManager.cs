using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	/// <summary>Keeps the touch effects that are playing, advances and draws them each frame.</summary>
	public class TouchEffectManager
	{
		private static TouchEffectManager instance_;
		private List<TouchEffect> effects_ = new List<TouchEffect>();

		public static TouchEffectManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new TouchEffectManager();
			}
			return instance_;
		}

		internal TouchEffect Add(int id, int x, int y, int frames, TouchComponent component)
		{
			TouchEffect e = new TouchEffect(id, x, y, frames, component);
			effects_.Add(e);
			return e;
		}

		/// <summary>Stops every effect at once.</summary>
		public void Clear()
		{
			effects_.Clear();
		}

		/// <summary>Draws the effects at screen origin and drops those that have run out.</summary>
		public void Draw(Graphics g)
		{
			for (int i = effects_.Count - 1; i >= 0; i--) {
				TouchEffect e = effects_[i];
				e.Draw(g);
				if (!e.Update()) {
					effects_.RemoveAt(i);
				}
			}
		}
	}
}
