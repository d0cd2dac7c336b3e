namespace game
{
	/// <summary>
	/// 時計。サーバーの時刻を知らされた後は、端末の時計との差を足してサーバーの時刻を返す。
	/// </summary>
	public class ClockTime
	{
		/// <summary>
		/// サーバーの時刻 - 端末の時刻 (ミリ秒)。
		/// </summary>
		private static long offset_;

		/// <summary>
		/// 現在の時刻を返す。
		/// </summary>
		/// <returns>1970年1月1日 0時(UTC)からのミリ秒。</returns>
		public static long GetTime()
		{
			return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + offset_;
		}

		/// <summary>
		/// サーバーの時刻を知らせる。
		/// </summary>
		/// <param name="serverMillis">サーバーの時刻 (1970年1月1日 0時(UTC)からのミリ秒)。</param>
		public static void SetServerTime(long serverMillis)
		{
			offset_ = serverMillis - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
