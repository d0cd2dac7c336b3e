namespace game
{
	/// <summary>
	/// 条件スクリプト。1行は { 種類, 引数... } の int 配列。
	/// </summary>
	public class Script
	{
		/// <summary>
		/// 条件の種類。スクリプト行の先頭の値。
		/// </summary>
		public enum Type
		{
			Year,					// { Year, 年数 }
			Month,					// { Month, 月 }
			RideNum,				// { RideNum, 乗車人数 }
			PassengerNum,			// { PassengerNum, 同時利用人数 }
			Population,				// { Population, 人口 }
			TownLevel,				// { TownLevel, 街レベル }
			ItemTypeNum,			// { ItemTypeNum, 種類数 }
			ItemNum,				// { ItemNum, アイテム番号, 個数 }
			FoundCharacterNum,		// { FoundCharacterNum, 人数 }
			RunningTrainNum,		// { RunningTrainNum, 種類数 }
			AddAreaNum,				// { AddAreaNum, 回数 }
			BuildNum,				// { BuildNum, 施設数 }
			FloorAddNum,			// { FloorAddNum, 階数 }
			Coin,					// { Coin, 枚数 }
			Point,					// { Point, ポイント }
			PlatformAddNum,			// { PlatformAddNum, ホーム追加数 }
			FloorAreaAddNum,		// { FloorAreaAddNum, 回数 }
			ExpandNum,				// { ExpandNum, 回数 }
			AddUpperFloor,			// { AddUpperFloor }
			AddUnderGround,			// { AddUnderGround }
			CustomerMaxLevel,		// { CustomerMaxLevel, レベル }
			FoundResearcherNum,		// { FoundResearcherNum, 人数 }
			FoundBuildingNum,		// { FoundBuildingNum, 個数 }
			MoveNum,				// { MoveNum, 人数 }
			TotalExitNum,			// { TotalExitNum, 人数 }
			TotalProperty,			// { TotalProperty, 万 }
			RouteSet,				// { RouteSet, 路線番号 }
			Ranking,				// { Ranking, マップ番号, 順位 }
			Build,					// { Build, 機器番号, 個数 }
			CameraMove,				// { CameraMove, 回数 }
			FloorButton,			// { FloorButton, 回数 }
		}
	}
}
