using kairo.unity.util;

namespace data
{
  /// <summary>
  /// The system save, shared by all games: coins, settings, the registration key and one record
  /// for each map.
  /// </summary>
  public class SystemData : Property
  {
    /// <summary>
    /// Named slots of ints; each value is the index that the code also uses as a number.
    /// </summary>
    public enum INT
    {
      Coin = 16,                // コイン
      PowderNum = 12,           // 開放している研究スロット数
      FoundResearcherNum = 13,  // 発見した研究員の人数
      FoundBuildingNum = 14,    // 発見した施設の個数
    }

    /// <summary>
    /// The number of map records in pros (AppData.GetSysGame(mapDataId)), one for each of the ten
    /// game save records that BootForm.InitApp reserves; map ids must stay below it.
    /// </summary>
    public const int MAP_NUM = 10;

    /// <summary>
    /// Slot sizes of one map record (the code reads ints 0 to 11 and strs 0, the station name);
    /// ints[1] is -1 while the map has no game save.
    /// </summary>
    public const int SYS_GAME_INT_NUM = 16;
    public const int SYS_GAME_LNG_NUM = 4;
    public const int SYS_GAME_STR_NUM = 2;

    public SystemData()
            : base(32, 16, 8, 4, MAP_NUM)
    {
      for (int i = 0; i < MAP_NUM; i++)
      {
        pros[i] = new Property(SYS_GAME_INT_NUM, SYS_GAME_LNG_NUM, SYS_GAME_STR_NUM, 0, 0);
        pros[i].ints[1] = -1;
        pros[i].strs[0] = "";
      }
    }
  }
}
