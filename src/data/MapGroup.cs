/*
 * Holds one map group: whether it is an entrance or background group, an anchor value, and the
 * list of map ids it contains.
 */
using ext.util;

namespace data
{
  public class MapGroup : BaseData
  {
    public const int TYPE_ENTRANCE = 0;
    public const int TYPE_BACKGROUND = 1;
    public const int FRONT = 0;
    public const int BACK = 1;
    public int type_;
    public int anchor_;
    public int[] maps_;

    public MapGroup()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      type_ = sa.GetInt();
      anchor_ = sa.GetInt();
      maps_ = sa.GetIntArray();
    }
  }
}
