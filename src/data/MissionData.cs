using ext.util;

namespace data
{
  /// <summary>
  /// A daily mission: its kind (MissionManager.TYPE_*), the text with the current and target
  /// values, the target value, the kind's targets and the reward (MissionManager.REWARD_*).
  /// </summary>
  public class MissionData : BaseData
  {
    /// <summary>
    /// Indexed by rewardType_: money, coin, point.
    /// </summary>
    public static readonly string[] REWARD_TEXTS = {
      "<0>万", "硬币<0>枚", "<pic=lamp><0>Pt"
    };
    public int type_;
    public string text_;
    public int value_;
    public int[] targets_;
    public int rewardType_;
    public int reward_;

    public MissionData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      type_ = sa.GetInt();
      text_ = sa.GetString();
      value_ = sa.GetInt();
      targets_ = sa.GetIntArray();
      rewardType_ = sa.GetInt();
      reward_ = sa.GetInt();
    }
  }
}
