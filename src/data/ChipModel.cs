using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  /// <summary>
  /// A model of map chip: ground, floor, stairs, elevators and the facilities the player builds.
  /// Beside its picture and size it holds the facility parameters per level (PARAM order), what
  /// it pays (rewardType_), which trader type runs it, and the game state of the model: found,
  /// the build stock the player holds, how many stand on the map, and the model's level.
  /// </summary>
  public class ChipModel : BaseData
  {
    /// <summary>
    /// The facility parameters, indexes of the params_ lists and of PARAM_NAMES; Turnover is not
    /// a table parameter but the skill rate for how fast visitors are served.
    /// </summary>
    public enum PARAM
    {
      Quality = 0,
      Stock = 1,
      Charge = 2,
      Fare = 3,
      Equipment = 4,
      Rent = 5,
      Turnover = 6,
    }

    public enum State
    {
      Unfinded = 0,
      Exist = 1,
    }

    public const int PARAM_NUM = 6;
    public static readonly string[] PARAM_NAMES = {
      "品质", "库存", "使用费", "运费", "设备", "租金"
    };
    public static readonly string[] PARAM_UNITS = {
      "", "个", "元", "元", "个", "万"
    };
    /// <summary>
    /// How a parameter value is written.
    /// </summary>
    public static readonly string[] PARAM_FORMATS = {
      "<0>", "<0>个", "<0>元", "<0>元", "<0>个", "<0>万"
    };
    /// <summary>
    /// How a bonus on a parameter is written: percentages, except stock and equipment, which
    /// are added as counts.
    /// </summary>
    public static readonly string[] PARAM_RATE_FORMATS = {
      "<0>%", "<0>", "<0>%", "<0>%", "<0>", "<0>%"
    };
    /// <summary>
    /// The tabs of the build menu, indexed by category_.
    /// </summary>
    public static readonly string[] CATEGORY_STR = {
      "基本", "商店", "餐饮", "娱乐"
    };
    public const int FLAG_INIT_FIND = 1;
    /// <summary>
    /// GetBuildStock of a model with unlimited stock (buildMax_ below 0).
    /// </summary>
    public const int INFINITY_STOCK = 999;
    public string name_;
    public int type_;
    public int category_;
    public int seb_;
    public int sebLight_;
    public int sizeWidth_;
    public int sizeHeight_;
    public int height_;
    private long price_;
    public int levelMax_;
    /// <summary>
    /// params_[PARAM][level - 1].
    /// </summary>
    private int[][] params_;
    public int rewardType_;
    public int rewardMax_;
    public int capacity_;
    public int attribute_;
    public int traderType_;
    public int goodLocation_;
    public int buildWait_;
    public int buildMax_;
    public int firstBuildStock_;
    public int addNumLevelInterval_;
    public int[] aroundParams_;
    public int levelTermChara_;
    public int levelUpUseCount_;
    public string explain_;
    public int state_;
    public int level_;
    public int buildCount_;
    public int remainingUseCountToLevelUp_;
    public int extraSpeedRate_;
    public int skillTurnover_;
    public int animSpeedRate_;
    public int[] skillParams_;
    private int buildStock_;
    private int buildNum_;

    public ChipModel()
            : base()
    {
      skillTurnover_ = 100;
      animSpeedRate_ = 100;
      skillParams_ = new int[PARAM_NUM];
    }

    /// <summary>
    /// The parameters are one column: per PARAM a comma list of the values at each level, the
    /// lists joined by '/'.
    /// </summary>
    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      category_ = sa.GetInt();
      seb_ = sa.GetInt();
      sebLight_ = sa.GetInt();
      sizeWidth_ = sa.GetInt();
      sizeHeight_ = sa.GetInt();
      height_ = sa.GetInt();
      price_ = sa.GetLong();
      levelMax_ = sa.GetInt();
      params_ = sa.GetIntDoubleArray();
      rewardType_ = sa.GetInt();
      rewardMax_ = sa.GetInt();
      capacity_ = sa.GetInt();
      attribute_ = sa.GetInt();
      traderType_ = sa.GetInt();
      goodLocation_ = sa.GetInt();
      buildWait_ = sa.GetInt();
      buildMax_ = sa.GetInt();
      firstBuildStock_ = sa.GetInt();
      addNumLevelInterval_ = sa.GetInt();
      aroundParams_ = sa.GetIntArray();
      levelTermChara_ = sa.GetInt();
      levelUpUseCount_ = sa.GetInt();
      explain_ = sa.GetString();
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = (int)State.Unfinded;
      level_ = 1;
      buildStock_ = firstBuildStock_;
      buildNum_ = 0;
      buildCount_ = 0;
      remainingUseCountToLevelUp_ = levelUpUseCount_;
      if (Check(FLAG_INIT_FIND)) ChangeState((int)State.Exist);
    }

    /// <summary>
    /// The first find marks the model new and counts toward the found facilities, except for
    /// models found from the start.
    /// </summary>
    public void ChangeState(int state)
    {
      // 初発見したら新規マークをつけて、発見施設数を加算
      if (state_ == (int)State.Unfinded && state == (int)State.Exist)
      {
        new_ = true;
        if (!Check(FLAG_INIT_FIND)) apdat_.sysSave_.ints[(int)SystemData.INT.FoundBuildingNum]++;
      }
      state_ = state;
    }

    /// <summary>
    /// A model whose buildMax_ is below 0 can be built without limit.
    /// </summary>
    public bool IsInifinity()
    {
      return buildMax_ < 0;
    }

    /// <summary>
    /// The stock held and the buildings standing have reached buildMax_, so no more stock comes.
    /// </summary>
    public bool IsStockLimit()
    {
      if (IsInifinity()) return false;
      return buildStock_ + buildNum_ >= buildMax_;
    }

    public int GetBuildStock()
    {
      if (IsInifinity()) return INFINITY_STOCK;
      return buildStock_;
    }

    /// <summary>
    /// Getting stock also finds the model.
    /// </summary>
    public void AddBuildStock(int num)
    {
      if (!IsInifinity()) buildStock_ = AppData.ClampMin(buildStock_ + num, 0);
      ChangeState((int)State.Exist);
    }

    public void SubBuildStock(int num)
    {
      if (!IsInifinity()) buildStock_ = AppData.ClampMin(buildStock_ - num, 0);
    }

    public int GetBuildNum()
    {
      return buildNum_;
    }

    /// <summary>
    /// buildCount_ keeps the total ever built, which removing does not lower.
    /// </summary>
    public void AddBuildNum(int num)
    {
      buildNum_ += num;
      buildCount_ += num;
    }

    public void SubBuildNum(int num)
    {
      buildNum_ = AppData.ClampMin(buildNum_ - num, 0);
    }

    /// <summary>
    /// Raises the model one level, up to levelMax_, restarts the count of uses to the next level
    /// and shows the building level-up event.
    /// </summary>
    public void LevelUp()
    {
      if (level_ >= levelMax_) return;
      level_++;
      remainingUseCountToLevelUp_ = levelUpUseCount_;
      apdat_.Push(form.SubForm.MakeEvent(EventMessage.EVENT_MSG_BUILDING_LEVEL_UP, name_, new int[] { id_ }, false));
    }

    /// <summary>
    /// The price in 万 after the facility cost rate; the facility sale season halves the rate.
    /// </summary>
    public int GetPrice()
    {
      int rate = apdat_.game_.costRates_[0];
      if (apdat_.IsSeason(0)) rate = rate * 50 / 100;
      rate = AppData.ClampMin(rate, 1);
      return (int)(price_ * rate / 100);
    }

    /// <summary>
    /// A parameter at a level with the researchers' bonus: stock and equipment add the bonus as a
    /// count, the others as a percentage. Levels past the table keep its last value; a parameter
    /// the model lacks is 0.
    /// </summary>
    public int GetParam(int index, int level)
    {
      if (index < 0 || index >= params_.Length || params_[index].Length == 0) return 0;
      int[] values = params_[index];
      int value = values[AppData.Clamp(level - 1, 0, values.Length - 1)];
      if (value <= 0) return value;
      if (index == (int)PARAM.Stock || index == (int)PARAM.Equipment)
      {
        return value + skillParams_[index];
      }
      return value * (100 + skillParams_[index]) / 100;
    }

    public int GetParam(int index)
    {
      return GetParam(index, level_);
    }

    public int GetQuality()
    {
      return GetParam((int)PARAM.Quality);
    }

    public int GetStockMax()
    {
      return GetParam((int)PARAM.Stock);
    }

    public int GetRent()
    {
      return GetParam((int)PARAM.Rent);
    }

    public int GetEquipmentMax()
    {
      return GetParam((int)PARAM.Equipment);
    }

    /// <summary>
    /// The model raises a parameter of the facilities around it.
    /// </summary>
    public bool IsAroundParamUp()
    {
      foreach (int param in aroundParams_)
      {
        if (param > 0) return true;
      }
      return false;
    }

    /// <summary>
    /// A chip with no ground picture of its own.
    /// </summary>
    public bool IsEmptyChip()
    {
      return seb_ < 0;
    }

    public void InitSkillParams()
    {
      Lib.InitArray(skillParams_, 0);
    }

    /// <summary>
    /// Whether the model is found is kept for all games; the rest is kept per game.
    /// </summary>
    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, level_);
      StreamUtil.WriteInt(stream, buildStock_);
      StreamUtil.WriteInt(stream, buildNum_);
      StreamUtil.WriteInt(stream, buildCount_);
      StreamUtil.WriteInt(stream, remainingUseCountToLevelUp_);
    }

    public override void Deserialize(InputStream stream)
    {
      level_ = StreamUtil.ReadInt(stream);
      buildStock_ = StreamUtil.ReadInt(stream);
      buildNum_ = StreamUtil.ReadInt(stream);
      buildCount_ = StreamUtil.ReadInt(stream);
      remainingUseCountToLevelUp_ = StreamUtil.ReadInt(stream);
    }

    public override void SerializeShare(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
    }

    public override void DeserializeShare(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
    }
  }
}
