using kairo.unity.util;

namespace data
{
  /// <summary>
  /// The save of one game: its counters by index, its names and its tables' per-save state.
  /// </summary>
  public class SaveData : Property
  {
    public SaveData()
            : base(64, 16, 8, 0, 0)
    {
    }
  }
}
