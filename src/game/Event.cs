namespace game
{
	/// <summary>
	/// イベント。
	/// </summary>
	public class Event
	{
		/// <summary>
		/// 決まった時に実行するイベントの番号 (EventData の番号)。
		/// </summary>
		public enum Timing
		{
			ResearchEnd = 110,	// 研究が完了した際
		}
	}
}
