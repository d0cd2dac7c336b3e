/*
 * Describes one entrance record: an id, a name, a map id and a direction, read from a string array
 * stream.
 */
using UnityEngine;

using ext.util;

namespace data
{
  public class EntranceData : BaseData
  {
    public string name_;
    public int mapId_;
    public int dir_;

    public EntranceData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      mapId_ = sa.GetInt();
      dir_ = sa.GetInt();
    }
  }
}
