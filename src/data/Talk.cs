using ext.util;

namespace data
{
  /// <summary>
  /// One talk: the character who speaks it and its text, whose tab-separated pieces are the pages
  /// that the talk screen types out one after another. A table column cannot hold a tab, so the
  /// table writes the page break as "\t".
  /// </summary>
  public class Talk : BaseData
  {
    public int charaIndex_;
    public string text_;

    public Talk()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      charaIndex_ = sa.GetInt();
      text_ = sa.GetString().Replace("\\t", "\t");
    }
  }
}
