using main;

namespace lobi
{
	/// <summary>
	/// チャットとランキングのサービスの、ゲーム側の入り口。
	/// </summary>
	public class MyLobi
	{
		/// <summary>
		/// Open の種類。
		/// </summary>
		public const int TYPE_CHAT = 0;
		public const int TYPE_RANKING = 1;

		/// <summary>
		/// みんなのチャットの部屋番号。
		/// </summary>
		public const int CHAT_NUMBER_GENERAL = 0;

		/// <summary>
		/// プレイポイントのランキング番号。
		/// </summary>
		public const int RANKING_NUMBER_PLAY_POINT = 0;

		private static MyLobi instance_;

		static MyLobi()
		{
			instance_ = new MyLobi();
		}

		private MyLobi()
		{
		}

		public static MyLobi GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// チャット(TYPE_CHAT)の部屋、またはランキング(TYPE_RANKING)を開く。
		/// ランキングは、開く前に今のポイントを送る。
		/// </summary>
		/// <param name="type">種類。</param>
		/// <param name="number">部屋番号かランキング番号。</param>
		public void Open(int type, int number)
		{
			if (type == TYPE_RANKING) {
				LobiClient.SendScore(number, AppData.GetInstance().GetPoint());
				LobiClient.OpenRanking(number);
			} else {
				LobiClient.OpenChat(number);
			}
		}
	}
}
