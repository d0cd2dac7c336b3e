/*
 * Keeps a list of short animated effects. Add reads each effect's size, last frame and layer count
 * from a resource's seb entry. Update advances every effect one frame and drops those past their
 * last frame. Draw first gathers up to EFFECT_MAX effects that are on a visible floor and overlap
 * the view, then queues one z-sorted draw per layer of each.
 */
using form;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	public class Effect {
		public int res_;
		public int seb_;
		public int floor_;
		public int x_;
		public int y_;
		public int width_;
		public int height_;
		public int depth_;
		public int frame_;
		public int frameMax_;
		public int layersNum_;

		public Effect(int res, int seb, int floor, int x, int y, int width, int height, int depth, int frame, int frameMax, int layersNum) {
			this.res_ = res;
			this.seb_ = seb;
			this.floor_ = floor;
			this.x_ = x;
			this.y_ = y;
			this.width_ = width;
			this.height_ = height;
			this.depth_ = depth;
			this.frame_ = frame;
			this.frameMax_ = frameMax;
			this.layersNum_ = layersNum;
		}
	}

	public class EffectManager {
		/// <summary>
		/// Size of the per-draw visible buffer; effects beyond it are skipped for that frame.
		/// </summary>
		private const int EFFECT_MAX = 256;

		private static EffectManager instance_;

		private static main.AppData apdat_;

		private java.util.Vector<Effect> effects_;

		/// <summary>
		/// Reused each draw and filled by VisibleCheck; only the first visibleCount entries are
		/// current.
		/// </summary>
		private Effect[] visibleEffects_;

		static EffectManager() {
			EffectManager.instance_ = new EffectManager();
			EffectManager.apdat_ = main.AppData.GetInstance();
		}

		private EffectManager() {
			Init();
		}

		public static EffectManager GetInstance() {
			return EffectManager.instance_;
		}

		public void Init() {
			effects_ = new java.util.Vector<Effect>();
			visibleEffects_ = new Effect[EffectManager.EFFECT_MAX];
		}

		public void Add(int res, int sebId, int floor, int x, int y, int depth, int delay = 0) {
			var rm = apdat_.GetResourceManager(res);
			var seb = rm.seb[sebId];
			var rect = seb.GetBoundingRect();
			var width = rect[2];
			var height = rect[3];
			// A delay starts the effect at a negative frame. For example, delay 5 starts at −5,
			// and VisibleCheck hides the effect until its frame reaches 0.
			var frame = -delay;
			var frameMax = seb.GetMaxFrame();
			var layersNum = seb.GetLayersNum();
			effects_.Add(new Effect(res, sebId, floor, x, y, width, height, depth, frame, frameMax, layersNum));
		}

		public void Update() {
            var size = effects_.Size();
			for (int i = 0; i < size; i++) {
				var e = effects_.ElementAt(i);
				e.frame_++;
				if (e.frame_ > e.frameMax_) {
                    // Removing shifts later elements down, so the index and size step back to
                    // avoid skipping one.
                    effects_.RemoveElementAt(i); i--; size--;
				}
			}
		}

		public void Draw(int offX, int offY) {
			var visibleCount = VisibleCheck(offX, offY);
			for (var i = 0; i < visibleCount; i++) {
				var effect = visibleEffects_[i];
				for (var j = 0; j < effect.layersNum_; j++) {
					// Layer j is drawn at depth_ + j, so the layers stack in order.
					apdat_.InsertZSortObject(0, effect.res_, effect.depth_ + j, effect.seb_, effect.frame_,
							effect.x_ + offX, effect.y_ + offY, j);
				}
			}
		}

		private int VisibleCheck(int offX, int offY) {
			var visibleCount = 0;

			foreach (var e in effects_) {
				if (visibleCount >= EFFECT_MAX) {
					kairo.unity.util.Log.Println("[EffectManager.Draw] visibleCount >= EFFECT_MAX");
					break;
				}
				if (e.frame_ < 0) {
					continue;
				}
				if (!apdat_.frmGame_.visibleFloor_[e.floor_]) {
					continue;
				}
				var screenX = e.x_ + offX;
				var screenY = e.y_ + offY;
				// Keeps effects whose box touches the view, with edges counting as inside.
				if (screenX <= GameForm.VIEW_W && screenX + e.width_ >= 0 && screenY <= GameForm.VIEW_H && screenY + e.height_ >= 0) {
					visibleEffects_[visibleCount] = e;
					visibleCount++;
				}
			}

			return visibleCount;
		}
	}
}
