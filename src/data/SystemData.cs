using kairo.unity.util;

namespace data
{
  /// <summary>
  /// The system save, shared by all games: coins, settings, the registration key and one record
  /// for each map.
  /// </summary>
  public class SystemData : Property
  {
    public SystemData()
            : base(32, 16, 8, 4, 0)
    {
    }
  }
}
