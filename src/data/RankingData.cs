using ext.util;

namespace data
{
  /// <summary>
  /// A rival station of the national ranking, with the score it ranks at and the bonus paid for
  /// reaching its place: coins, prize money, points and up to three items.
  /// </summary>
  public class RankingData : BaseData
  {
    public string name_;
    public int rankPoint_;
    public int coin_;
    public int prize_;
    public int point_;
    public int[] items_;

    public RankingData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      rankPoint_ = sa.GetInt();
      coin_ = sa.GetInt();
      prize_ = sa.GetInt();
      point_ = sa.GetInt();
      items_ = sa.GetIntArray();
    }

    /// <summary>
    /// The rival's score on a map: its base score scaled by the map's ranking difficulty in
    /// percent, e.g. 5000 at difficulty 120 gives 6000.
    /// </summary>
    public int GetRankPoint(int difficulty)
    {
      return (int)((long)rankPoint_ * difficulty / 100);
    }
  }
}
