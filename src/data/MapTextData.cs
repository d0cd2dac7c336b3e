using ext.util;

namespace data
{
  /// <summary>
  /// A resident's voice shown in the map select: who says it (name and human image) and what.
  /// saveId_ is the save stage of the map from which the text may be picked; -1 means it may also
  /// be picked for a map that has no save yet.
  /// </summary>
  public class MapTextData : BaseData
  {
    public string name_;
    public int charaImg_;
    public string text_;
    public int saveId_;

    public MapTextData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      charaImg_ = sa.GetInt();
      text_ = sa.GetString();
      saveId_ = sa.GetInt();
    }
  }
}
