using ext.util;
using main;

namespace data
{
  /// <summary>
  /// The plan of a customer: at each level of EVENT_LEVELS the customer's event runs the script
  /// of the same index (an empty script means no event at that level), and texts_ says what the
  /// event brings, for the customer info list.
  /// </summary>
  public class CharaEventData : BaseData
  {
    /// <summary>
    /// The levels with an event, in order; script_ and texts_ are indexed alike.
    /// </summary>
    public static readonly int[] EVENT_LEVELS = {
      5, 10, 20, 30, 50
    };
    public int[][] script_;
    public string[] texts_;

    public CharaEventData()
            : base()
    {
    }

    /// <summary>
    /// The texts are one column with the texts of the levels separated by '|'.
    /// </summary>
    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      script_ = sa.GetIntDoubleArray();
      texts_ = sa.GetString().Split('|');
    }

    public string GetEventText(int index)
    {
      if (index < 0 || index >= texts_.Length) return string.Empty;
      return texts_[index];
    }

    /// <summary>
    /// Runs the event of charaEvent that belongs to level, if that level has one: its script line
    /// runs for the character charaIndex (types.CHARA_EVENT.TYPE_FORM_DEBUG for none), whose name
    /// is the text argument.
    /// </summary>
    public static void ExecEvent(int level, int charaEvent, int charaIndex)
    {
      AppData apdat = AppData.GetInstance();
      CharaEventData data = apdat.charaEventData_[charaEvent];
      for (int i = 0; i < EVENT_LEVELS.Length && i < data.script_.Length; i++)
      {
        if (EVENT_LEVELS[i] != level) continue;
        if (data.script_[i].Length == 0) return;

        string name = string.Empty;
        if (charaIndex >= 0) name = apdat.characters_[charaIndex].name_;
        apdat.ExecuteScript(data.script_[i], name, charaIndex);
        return;
      }
    }
  }
}
