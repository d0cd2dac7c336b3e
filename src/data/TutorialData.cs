using ext.util;

namespace data
{
  /// <summary>
  /// One step of the tutorial: the text the tutorial frame shows, what it points at (targetType_
  /// says the kind of thing, target_ which one, e.g. the menu id) and the terms (script terms as
  /// AppData.CheckTerm reads them) that finish the step.
  /// </summary>
  public class TutorialData : BaseData
  {
    public string text_;
    public int targetType_;
    public int target_;
    public int[][] termScript_;

    public TutorialData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      text_ = sa.GetString();
      targetType_ = sa.GetInt();
      target_ = sa.GetInt();
      termScript_ = sa.GetIntDoubleArray();
    }
  }
}
