using kairo.unity.util;

namespace data
{
  /// <summary>
  /// The save of one game: its counters by index, its names and its tables' per-save state.
  /// </summary>
  public class SaveData : Property
  {
    /// <summary>
    /// Named slots of ints; each value is the index that the code also uses as a number.
    /// </summary>
    public enum INT
    {
      Season = 9,          // 季節 (0-3)
      Month = 10,          // 月 (0-11)
      Time = 13,           // 一日の経過秒
      Population = 18,     // 人口
      PopulationMonth = 20,  // 今月の人口増加
      TownLv = 22,         // 街レベル
      CustomerMonth = 26,  // 今月の駅利用(降車)人数
      SatisfactionYear = 28, // 今年の合計満足
      RideNum = 30,        // 電車の最大乗車人数
      PassengerNum = 31,   // 駅の最大同時利用人数
      FoundCharaNum = 32,  // 発見した客の人数
      ExitPeopleNum = 33,  // 改札を出た累計人数
      DownsNum = 34,       // 降車の累計人数
      MissionDay = 51,     // 今日の任務の日付 (年*10000+月*100+日)
      MissionIndex = 52,   // 今日の任務の番号 (MissionData)
      MissionValue = 53,   // 今日の任務の達成値
      MissionState = 54,   // 今日の任務の状態 (MissionManager.STATE_*)
      MissionRemaining = 55, // 今日の残り任務数
      TutorialStep = 56,   // チュートリアルの進行 (TutorialData の番号)
      CameraMove = 57,     // 画面を動かした回数 (ドラッグ、ピンチ、キー)
      FloorButton = 58,    // 階の表示ボタンを押した回数
    }

    /// <summary>
    /// 降車人数: 今月の駅利用人数に数える。
    /// </summary>
    public const int INT_GET_DOWN_NUM = (int)INT.CustomerMonth;

    /// <summary>
    /// 降車の累計人数。
    /// </summary>
    public const int INT_DOWNS_NUM = (int)INT.DownsNum;

    public SaveData()
            : base(64, 16, 8, 0, 0)
    {
    }
  }
}
