using ext.util;

namespace data
{
  /// <summary>
  /// A season's bonus on one kind of collection (type_: 0 rent, 1 usage charge, 2 point, 3
  /// population, see AppData.REWARD_SEASON_BONUS_TYPES): value_ is the rate in percent (120 pays
  /// 20% more) and applies while the collected sum is at most effectLimit_.
  /// </summary>
  public class SeasonBonusData : BaseData
  {
    public int season_;
    public int type_;
    public int value_;
    public int effectLimit_;

    public SeasonBonusData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      season_ = sa.GetInt();
      type_ = sa.GetInt();
      value_ = sa.GetInt();
      effectLimit_ = sa.GetInt();
    }
  }
}
