using java.io;

using ext.util;
using kairo.unity.util;

namespace data
{
  /// <summary>
  /// A railway route that a platform can be linked to: its stars, its fares, the share of each
  /// kind of customer it brings (customerRates_[generation][gender] in percent), and on each map
  /// the route points that find it (foundRoutePoints_[map id]; 0 means it is not found there).
  /// Once found, it counts the months it has run since it was last linked.
  /// </summary>
  public class RouteData : BaseData
  {
    public const int FLAG_INIT_FIND = 1;
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    /// <summary>
    /// On a platform of the wrong ground (AppData.GetGroundUnderAffinity other than 0) the route
    /// brings this percentage of its customers.
    /// </summary>
    public const int GROUND_UNDER_RATE = 50;
    public string name_;
    public int rank_;
    public int fareMin_;
    public int fareMax_;
    public int[][] customerRates_;
    public int[] foundRoutePoints_;
    public int state_;
    private int periodMonth_;

    public RouteData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      rank_ = sa.GetInt();
      fareMin_ = sa.GetInt();
      fareMax_ = sa.GetInt();
      customerRates_ = sa.GetIntDoubleArray();
      foundRoutePoints_ = sa.GetIntArray();
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = STATE_UNFINDED;
      periodMonth_ = 0;
      if (Check(FLAG_INIT_FIND)) ChangeState(STATE_FINDED);
    }

    /// <summary>
    /// The first find marks the route new.
    /// </summary>
    public void ChangeState(int state)
    {
      if (state_ == STATE_UNFINDED && state == STATE_FINDED) new_ = true;
      state_ = state;
    }

    /// <summary>
    /// A copy of customerRates_, reduced on a platform of the wrong ground.
    /// </summary>
    public int[][] GetCustomerRates(int groundUnderAffinity)
    {
      int[][] rates = new int[customerRates_.Length][];
      for (int i = 0; i < rates.Length; i++)
      {
        rates[i] = new int[customerRates_[i].Length];
        for (int j = 0; j < rates[i].Length; j++)
        {
          int rate = customerRates_[i][j];
          if (groundUnderAffinity != 0) rate = rate * GROUND_UNDER_RATE / 100;
          rates[i][j] = rate;
        }
      }
      return rates;
    }

    public int GetFareMin()
    {
      return fareMin_;
    }

    public int GetFareMax()
    {
      return fareMax_;
    }

    /// <summary>
    /// The months the route has run on its platform, counted from 0.
    /// </summary>
    public int GetPeriodMonth()
    {
      return periodMonth_;
    }

    public void AddPeriodMonth(int month)
    {
      periodMonth_ += month;
    }

    public void ResetPeriodMonth()
    {
      periodMonth_ = 0;
    }

    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
      StreamUtil.WriteInt(stream, periodMonth_);
    }

    public override void Deserialize(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
      periodMonth_ = StreamUtil.ReadInt(stream);
    }
  }
}
