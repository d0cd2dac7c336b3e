using ext.util;

namespace data
{
  /// <summary>
  /// A trader (railway tenant) who applies to run a facility whose model asks for its type_
  /// (ChipModel.traderType_; 0 asks for none). params_ holds its bonus on each ChipModel.PARAM
  /// of the facility it runs, rank_ its stars and chara_ the character drawn for it.
  /// </summary>
  public class TraderData : BaseData
  {
    /// <summary>
    /// Indexed by type_; 0 is the type of models that take no trader.
    /// </summary>
    public static readonly string[] TYPE_NAMES = {
      "", "商店", "餐饮", "服务"
    };
    public int type_;
    public string name_;
    public int rank_;
    public int chara_;
    public int[] params_;

    public TraderData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      type_ = sa.GetInt();
      name_ = sa.GetString();
      rank_ = sa.GetInt();
      chara_ = sa.GetInt();
      params_ = sa.GetIntArray();
    }
  }
}
