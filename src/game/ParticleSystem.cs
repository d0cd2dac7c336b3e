/*
 * Keeps one shared list of falling particles: each Update adds at most one new particle while
 * fever or snow is on, up to 120, then moves every particle by its speed in 1/16-pixel units and
 * drops those that left the view; Draw paints each as a 2x2 box.
 */
using ext.util;
using java.util;

namespace game
{
	/// <summary>
	/// Falling particles drawn over the game screen: sparkles while the fever lasts and snow in
	/// winter on maps that have snow (MapData.FLAG_SNOW).
	/// </summary>
	public class ParticleSystem {
		private const int PARTICLE_MAX = 120;

		private static main.AppData apdat_;
		private static ParticleSystem instance_;

		/// <summary>x, y, speed x, speed y (1/16 pixel), colour.</summary>
		private Vector<int[]> particles_;

		static ParticleSystem() {
			apdat_ = main.AppData.GetInstance();
			instance_ = new ParticleSystem();
		}

		private ParticleSystem() {
			particles_ = new Vector<int[]>();
		}

		public static ParticleSystem GetInstance() {
			return instance_;
		}

		private bool IsSnowing() {
			var map = apdat_.map_;
			return map != null && map.GetMapData().Check(data.MapData.FLAG_SNOW) && apdat_.GetSeason() == 3;
		}

		public void Update() {
			int w = form.GameForm.VIEW_W;
			int h = form.GameForm.VIEW_H;
			bool fever = apdat_.game_.IsFever();
			bool snow = IsSnowing();
			if ((fever || snow) && particles_.Size() < PARTICLE_MAX) {
				int color;
				// Fever colours win over white snow when both hold.
				if (fever) {
					color = Lib.GetColorOfRGB(255, 200 + Lib.Random(56), Lib.Random(256));
				} else {
					color = Lib.GetColorOfRGB(255, 255, 255);
				}
				// Positions are stored shifted left by 4, so y -16 starts one pixel above the top
				// edge.
				particles_.Add(new int[] { Lib.Random(w) << 4, -16, Lib.Random(-8, 8), Lib.Random(16, 40), color });
			}
			// Walking backwards lets RemoveElementAt drop an element without skipping the one
			// after it.
			for (int i = particles_.Size() - 1; i >= 0; i--) {
				int[] p = particles_.ElementAt(i);
				p[0] += p[2];
				p[1] += p[3];
				if ((p[1] >> 4) > h || (p[0] >> 4) < -4 || (p[0] >> 4) > w + 4) {
					particles_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(kairo.unity.ui.Graphics g) {
			foreach (int[] p in particles_) {
				Lib.FillBox(g, p[0] >> 4, p[1] >> 4, 2, 2, p[4]);
			}
		}
	}
}
