/*
 * Holds one map: its names, entrances, backgrounds, floor range, population, cost tables, ranking
 * settings, attributes and texts, all read in a fixed order by Load. The found state is not stored
 * on the object. It lives in slot 0 of the system property that apdat_.GetSysGame returns for this
 * id, and both ChangeState and IsOpen use that slot. Only the ranking-bonus flag goes through the
 * save stream.
 */
using UnityEngine;
using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  public class MapData : BaseData
  {
    public const int FLAG_SNOW = 1;
    public const int FLAG_INIT_FIND = 2;
    public const int FLOOR_MIN = -2;
    public const int NAME_CHARAS = 10;
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    public const int RANKING_BONUS_CARS_NUM = 3;
    public string name_;
    public string stationName_;
    public int mapId_;
    public int[] entrances_;
    public int[] backgrounds_;
    public int imgId_;
    public int bottomFloor_;
    public int topFloor_;
    public int population_;
    public int restartCostBilling_;
    public int restartCostCoin_;
    public int addAreaCostMin_;
    public int addAreaCostMax_;
    public int addAreaCostUpStep_;
    public int expandCostMin_;
    public int expandCostMax_;
    public int expandCostUpStep_;
    public int addFloorCost_;
    public int addFloorUpCost_;
    public int pinchScaleMin_;
    public int rankingDifficulty_;
    public int rankingBonusCar_;
    public int carNumMax_;
    public int[] attributes_;
    public int[] mapTexts_;
    public bool rankingBonusGotten_;

    public MapData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      stationName_ = sa.GetString();
      mapId_ = sa.GetInt();
      entrances_ = sa.GetIntArray();
      backgrounds_ = sa.GetIntArray();
      imgId_ = sa.GetInt();
      bottomFloor_ = sa.GetInt();
      topFloor_ = sa.GetInt();
      population_ = sa.GetInt();
      restartCostBilling_ = sa.GetInt();
      restartCostCoin_ = sa.GetInt();
      addAreaCostMin_ = sa.GetInt();
      addAreaCostMax_ = sa.GetInt();
      addAreaCostUpStep_ = sa.GetInt();
      expandCostMin_ = sa.GetInt();
      expandCostMax_ = sa.GetInt();
      expandCostUpStep_ = sa.GetInt();
      addFloorCost_ = sa.GetInt();
      addFloorUpCost_ = sa.GetInt();
      pinchScaleMin_ = sa.GetInt();
      rankingDifficulty_ = sa.GetInt();
      rankingBonusCar_ = sa.GetInt();
      carNumMax_ = sa.GetInt();
      attributes_ = sa.GetIntArray();
      mapTexts_ = sa.GetIntArray();
      flag_ = sa.GetInt();
    }

    /// <summary>
    /// The found state is not cleared here, because it lives in the system property. An already
    /// opened map stays open across new games.
    /// </summary>
    public override void NewGame()
    {
      rankingBonusGotten_ = false;

      if (Check(FLAG_INIT_FIND)) ChangeState(STATE_FINDED);
    }

    /// <summary>
    /// Only the change from unfound to found writes anything, so this call can never close a map.
    /// Repeated calls after the first do nothing.
    /// </summary>
    public void ChangeState(int state)
    {
      // 初発見したら新規マークをつける
      Property prop = apdat_.GetSysGame(id_);
      if (prop.ints[0] == STATE_UNFINDED && state == STATE_FINDED)
      {
        new_ = true;
        prop.ints[0] = STATE_FINDED;
        // Maps found from the start are marked new but not counted.
        if (!Check(FLAG_INIT_FIND)) apdat_.save_.ints[37]++;
      }
    }

    /// <summary>
    /// Reads the same property slot that ChangeState writes.
    /// </summary>
    public bool IsOpen()
    {
      return apdat_.GetSysGame(id_).ints[0] == STATE_FINDED;
    }

    /// <summary>
    /// Only the ranking-bonus flag is saved; Deserialize reads back that single boolean.
    /// </summary>
    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteBoolean(stream, rankingBonusGotten_);
    }

    public override void Deserialize(InputStream stream)
    {
      rankingBonusGotten_ = StreamUtil.ReadBoolean(stream);
    }
  }
}
