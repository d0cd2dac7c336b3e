using ext.util;

namespace data
{
  /// <summary>
  /// One town level: the population each map must reach to leave it (indexed by map id), and
  /// what the level-up brings.
  /// </summary>
  public class PopEventData : BaseData
  {
    /// <summary>
    /// The level-up opens the background load screen.
    /// </summary>
    public const int FLAG_BACKGROUND_LOAD = 1;
    /// <summary>
    /// The level-up raises the map's entrances by one level.
    /// </summary>
    public const int FLAG_ENTRANCE_LEVEL_UP = 2;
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
