/*
 * Holds one manual entry: an id followed by its text.
 */
using ext.util;

namespace data
{
  public class Manual : BaseData
  {
    public string text_;

    public Manual()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      text_ = sa.GetString();
    }
  }
}
