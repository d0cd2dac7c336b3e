namespace game
{
	/// <summary>
	/// ポップアップ1つ分。
	/// </summary>
	public class Popup
	{
		/// <summary>
		/// ポップアップの種類。
		/// </summary>
		public enum Type
		{
			Assist,				// 秘書の案内
			Mail,				// メール着信
			NewFindResearch,	// 新しい研究の発見
		}

		public Type type_;

		/// <summary>
		/// 表示するキャラクター番号。
		/// </summary>
		public int id_;

		/// <summary>
		/// 表示するテキスト (引数は置換済み)。
		/// </summary>
		public string text_;

		/// <summary>
		/// 期限が無く、RemoveAllInfinityPopups まで残るか。
		/// </summary>
		public bool infinity_;

		/// <summary>
		/// 作成時に渡されたオブジェクト。
		/// </summary>
		public object[] args_;

		/// <summary>
		/// 表示を始めてからのフレーム数。
		/// </summary>
		public int frame_;

		public Popup(Type type, int id, string text, bool infinity, object[] args)
		{
			type_ = type;
			id_ = id;
			text_ = text;
			infinity_ = infinity;
			args_ = args;
			frame_ = 0;
		}
	}
}
