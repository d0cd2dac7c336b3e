using ext.util;
using main;

namespace data
{
  /// <summary>
  /// The affinity of two facility models: a building of chipModel1_ with a building of
  /// chipModel2_ around it gets value_ added to its parameter effectType_ (a ChipModel.PARAM
  /// index). A positive value is a good affinity, a negative one a bad affinity.
  /// </summary>
  public class AffinityData : BaseData
  {
    /// <summary>
    /// Affinities act between buildings at most this many cells apart.
    /// </summary>
    public const int RANGE = 2;
    public int chipModel1_;
    public int chipModel2_;
    public int effectType_;
    public int value_;

    public AffinityData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      chipModel1_ = sa.GetInt();
      chipModel2_ = sa.GetInt();
      effectType_ = sa.GetInt();
      value_ = sa.GetInt();
    }

    /// <summary>
    /// The value the affinity gives between buildings range cells apart: value_ within RANGE,
    /// 0 beyond it or without data.
    /// </summary>
    public static int GetValue(AffinityData data, int range)
    {
      if (data == null || range > RANGE) return 0;
      return data.value_;
    }

    /// <summary>
    /// "○" for a good affinity, "×" for a bad one.
    /// </summary>
    public static string GetMark(AffinityData data)
    {
      return data.value_ > 0 ? "○" : "×";
    }

    /// <summary>
    /// The name of the partner model whose presence gives the affinity.
    /// </summary>
    public static string GetModelName(AffinityData data)
    {
      ChipModel model = AppData.GetInstance().chipModels_[data.chipModel2_];
      return model == null ? string.Empty : model.name_;
    }

    /// <summary>
    /// The name of the parameter the affinity changes.
    /// </summary>
    public static string GetEffect(AffinityData data)
    {
      return ChipModel.PARAM_NAMES[data.effectType_];
    }

    /// <summary>
    /// The value with its sign and the unit of the parameter, e.g. "+5%" or "-3".
    /// </summary>
    public static string GetValueStr(AffinityData data, int value)
    {
      string sign = value >= 0 ? "+" : "-";
      return sign + AppData.LT(ChipModel.PARAM_RATE_FORMATS[data.effectType_], System.Math.Abs(value));
    }
  }
}
