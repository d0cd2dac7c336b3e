using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  /// <summary>
  /// A model of train car: its picture, price, base speed and capacity, how much each kind of
  /// customer likes it (customerAffinity_[generation][gender]), and where its doors are for each
  /// place in a train set. The player finds models and keeps a stock of cars to put into trains.
  /// </summary>
  public class CarModel : BaseData
  {
    /// <summary>
    /// The row that stands for "no car" at the end of a train set being edited.
    /// </summary>
    public const int IdDummy = 1;
    public const int FLAG_INIT_FIND = 2;
    /// <summary>
    /// A locomotive: at the tail of a set it is drawn as a middle car, and at the head it carries
    /// no one.
    /// </summary>
    public const int PULLING_CAR = 4;
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    /// <summary>
    /// Indexed by type_; type 2 runs underground.
    /// </summary>
    public static readonly string[] TYPE_NAMES = {
      "通勤电车", "特急", "地铁", "新干线", "货物列车", "蒸汽机车", "路面电车", "特殊车辆"
    };
    /// <summary>
    /// Places in a train set that have their own door positions: front, middle, rear (game.Car
    /// FRONT, MIDDLE, REAR) and the picture of a car running alone (overwriteImg_).
    /// </summary>
    public const int PLACES_NUM = 4;
    /// <summary>
    /// Each level of the model above 1 adds this percentage to its speed and capacity.
    /// </summary>
    public const int LEVEL_UP_RATE = 10;
    /// <summary>
    /// A car on the wrong ground (an underground car on the surface or the other way round, see
    /// AppData.GetGroundUnderAffinity) keeps this percentage of its speed, capacity and affinity.
    /// </summary>
    public const int GROUND_UNDER_RATE = 50;
    public string name_;
    public int type_;
    public int seb_;
    private long price_;
    public int speed_;
    public int capacity_;
    public int[][] customerAffinity_;
    public int[][][] doorOffsets_;
    public int overwriteImg_;
    public int state_;
    public int level_;
    public int speedRate_;
    public int capacityRate_;
    private int stock_;

    public CarModel()
            : base()
    {
      speedRate_ = 100;
      capacityRate_ = 100;
    }

    /// <summary>
    /// The door offsets take four columns, one per place of PLACES_NUM, each a list of x,y pairs.
    /// </summary>
    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      seb_ = sa.GetInt();
      price_ = sa.GetLong();
      speed_ = sa.GetInt();
      capacity_ = sa.GetInt();
      customerAffinity_ = sa.GetIntDoubleArray();
      doorOffsets_ = new int[PLACES_NUM][][];
      for (int i = 0; i < PLACES_NUM; i++)
      {
        doorOffsets_[i] = sa.GetIntDoubleArray();
      }
      overwriteImg_ = sa.GetInt();
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = STATE_UNFINDED;
      stock_ = 0;
      level_ = 1;
      if (Check(FLAG_INIT_FIND)) ChangeState(STATE_FINDED);
    }

    /// <summary>
    /// The first find marks the model new.
    /// </summary>
    public void ChangeState(int state)
    {
      if (state_ == STATE_UNFINDED && state == STATE_FINDED) new_ = true;
      state_ = state;
    }

    public int GetStock()
    {
      return stock_;
    }

    /// <summary>
    /// Getting a car also finds its model.
    /// </summary>
    public void AddStock(int num)
    {
      stock_ = AppData.ClampMin(stock_ + num, 0);
      ChangeState(STATE_FINDED);
    }

    public void SubStock(int num)
    {
      stock_ = AppData.ClampMin(stock_ - num, 0);
    }

    /// <summary>
    /// The price in 万 after the train cost rate; the train sale season halves the rate.
    /// </summary>
    public int GetPrice()
    {
      int rate = apdat_.game_.costRates_[2];
      if (apdat_.IsSeason(2)) rate = rate * 50 / 100;
      rate = AppData.ClampMin(rate, 1);
      return (int)(price_ * rate / 100);
    }

    /// <summary>
    /// The speed with the researchers' speed rate and the model level, reduced on the wrong
    /// ground (groundUnderAffinity other than 0).
    /// </summary>
    public int GetSpeed(int groundUnderAffinity)
    {
      long speed = (long)speed_ * speedRate_ / 100 * GetLevelRate() / 100;
      if (groundUnderAffinity != 0) speed = speed * GROUND_UNDER_RATE / 100;
      return (int)speed;
    }

    /// <summary>
    /// The passengers the car carries; a car without doors at its place carries none.
    /// </summary>
    public int GetCapacity(bool hasDoor, int groundUnderAffinity)
    {
      if (!hasDoor) return 0;
      long capacity = (long)capacity_ * capacityRate_ / 100 * GetLevelRate() / 100;
      if (groundUnderAffinity != 0) capacity = capacity * GROUND_UNDER_RATE / 100;
      return (int)capacity;
    }

    /// <summary>
    /// A copy of customerAffinity_, reduced on the wrong ground.
    /// </summary>
    public int[][] GetCustomerAffinity(int groundUnderAffinity)
    {
      int[][] affinity = new int[customerAffinity_.Length][];
      for (int i = 0; i < affinity.Length; i++)
      {
        affinity[i] = new int[customerAffinity_[i].Length];
        for (int j = 0; j < affinity[i].Length; j++)
        {
          int value = customerAffinity_[i][j];
          if (groundUnderAffinity != 0) value = value * GROUND_UNDER_RATE / 100;
          affinity[i][j] = value;
        }
      }
      return affinity;
    }

    private int GetLevelRate()
    {
      return 100 + (AppData.ClampMin(level_, 1) - 1) * LEVEL_UP_RATE;
    }

    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
      StreamUtil.WriteInt(stream, stock_);
      StreamUtil.WriteInt(stream, level_);
    }

    public override void Deserialize(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
      stock_ = StreamUtil.ReadInt(stream);
      level_ = StreamUtil.ReadInt(stream);
    }
  }
}
