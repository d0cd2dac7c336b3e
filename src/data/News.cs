using ext.util;

namespace data
{
  /// <summary>
  /// One news article: the mail box lists it by its title, and the news screen shows its text.
  /// </summary>
  public class News : BaseData
  {
    public string title_;
    public string text_;

    public News()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      title_ = sa.GetString();
      text_ = sa.GetString();
    }
  }
}
