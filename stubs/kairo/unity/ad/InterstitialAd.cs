// Stand-in for the ad network's full-screen (interstitial) ad. It loads nothing and shows none:
// its state is at once FAILED, and Show does nothing.
namespace kairo.unity.ad
{
	public class InterstitialAd
	{
		public enum State
		{
			LOADING,
			LOADED,
			FAILED,
			DISPOSED,
		}

		private State state_ = State.FAILED;

		public State GetState()
		{
			return state_;
		}

		public void Show()
		{
		}

		public void Dispose()
		{
			state_ = State.DISPOSED;
		}
	}
}
