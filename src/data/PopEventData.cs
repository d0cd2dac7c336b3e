using ext.util;

namespace data
{
  /// <summary>
  /// One town level: the population each map must reach to leave it (indexed by map id), and
  /// what the level-up brings.
  /// </summary>
  public class PopEventData : BaseData
  {
    public int[] population_;

    public PopEventData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      population_ = sa.GetIntArray();
      flag_ = sa.GetInt();
    }
  }
}
