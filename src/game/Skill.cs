namespace game
{
	/// <summary>
	/// 研究員スキル。
	/// </summary>
	public class Skill
	{
		/// <summary>
		/// スキル効果の種類。SkillData.type_ の値。
		/// </summary>
		public enum Effect
		{
			ResearchSpeedUp,		// 研究速度
			ItemGetAreaAdd,			// 窓口速度
			ItemTakeSpeedUp,		// 携帯機器速度
			ResearchPenaltyDown,	// 遅延率減少
			CustomerMoveSpeedUp,	// 乗客移動速度
			CustomerMoveAreaAdd,	// 乗客移動エリア
			RouteChange,			// 路線変更
			CustomerSatisfactionUp,	// 乗客満足度
			CostDown,				// 施設費用
			ChipModelParam,			// 機器パラメータ
			SpeedModelRankUp,		// 車両速度ランク
			CapacityModelRankUp,	// 車両容量ランク
			ModelLevelUp,			// モデルレベル
		}
	}
}
