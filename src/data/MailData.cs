/*
 * Holds one mail record: its name, type, category, character, script, text, popup text and flags,
 * loaded from a string array stream. NewGame marks it unfound.
 */
using ext.util;

namespace data
{
  public class MailData : BaseData
  {
    /// <summary>
    /// Labels indexed by the Type* constants: report, research and news. TypeEnd equals the label
    /// count.
    /// </summary>
    public static readonly string[] MailStrs = {
      "报告", "研究", "新闻"
    };
    public const int TypeReport = 0;
    public const int TypeResearch = 1;
    public const int TypeNews = 2;
    public const int TypeEnd = 3;
    public const int CategoryAddFloor = 0;
    public const int CategoryResearchReport = 1;
    public const int CategoryResearchComplete = 2;
    public const int CategoryGeneral = 3;
    public const int FLAG_READ_DELETE = 1;
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    public string name_;
    public int type_;
    public int category_;
    public int chara_;
    public int[][] script_;
    public string text_;
    public string popup_;
    public int state_;

    public MailData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      category_ = sa.GetInt();
      chara_ = sa.GetInt();
      script_ = sa.GetIntDoubleArray();
      text_ = sa.GetString();
      popup_ = sa.GetString();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
    }

    /// <summary>
    /// Only the found state is reset; every loaded field is left as it is.
    /// </summary>
    public override void NewGame()
    {
      state_ = STATE_UNFINDED;
    }
  }
}
