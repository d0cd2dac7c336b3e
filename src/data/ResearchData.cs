using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  /// <summary>
  /// A research that a researcher can carry out: developing a facility (Device, dataId_ is the
  /// chip model), a car (Car, dataId_ is the car model), or the town (Research, whose
  /// bonusValues_ and results_ say what it brings). It unlocks when its terms are met or for
  /// unlockCost_ coins, then costs cost_ in currency_ and takes periodHour_ hours, may be delayed
  /// (delayRatio_ percent, delayPeriodHour_ hours) or succeed greatly (bigSuccessRatio_ percent),
  /// and reports by mail. text_ describes it.
  /// </summary>
  public class ResearchData : BaseData
  {
    public enum Type
    {
      Car = 0,
      Device = 1,
      Research = 2,
    }

    /// <summary>
    /// The states of a research. Ok is not a state but the flag bit of a research that is done
    /// without research and so is left out of the lists and the numbering.
    /// </summary>
    public enum State
    {
      Lock = 0,
      Unlock = 1,
      Under = 2,
      Complete = 3,
      Ok = 4,
    }

    public string name_;
    public string text_;
    public int type_;
    public int dataId_;
    public int chara_;
    public int cost_;
    public int currency_;
    public int periodHour_;
    public int delayRatio_;
    public int delayPeriodHour_;
    public int bigSuccessRatio_;
    public int successMail_;
    public int bigSuccessMail_;
    public int delaydMail_;
    public int unlockCost_;
    public int[][] termScript_;
    public int[] bonusValues_;
    public string[] results_;
    public int number_;
    public int state_;

    public ResearchData()
            : base()
    {
    }

    /// <summary>
    /// results_ is one column with the texts separated by '|'.
    /// </summary>
    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      text_ = sa.GetString();
      type_ = sa.GetInt();
      dataId_ = sa.GetInt();
      chara_ = sa.GetInt();
      cost_ = sa.GetInt();
      currency_ = sa.GetInt();
      periodHour_ = sa.GetInt();
      delayRatio_ = sa.GetInt();
      delayPeriodHour_ = sa.GetInt();
      bigSuccessRatio_ = sa.GetInt();
      successMail_ = sa.GetInt();
      bigSuccessMail_ = sa.GetInt();
      delaydMail_ = sa.GetInt();
      unlockCost_ = sa.GetInt();
      termScript_ = sa.GetIntDoubleArray();
      bonusValues_ = sa.GetIntArray();
      results_ = sa.GetString().Split('|');
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = (int)State.Lock;
    }

    /// <summary>
    /// The first unlock marks the research new.
    /// </summary>
    public void ChangeState(int state)
    {
      if (state_ == (int)State.Lock && state == (int)State.Unlock) new_ = true;
      state_ = state;
    }

    /// <summary>
    /// The coins that win back a delay: one for each started day of the delay, at least one.
    /// </summary>
    public int GetNumAdditionalCoin()
    {
      return AppData.ClampMin((delayPeriodHour_ + 23) / 24, 1);
    }

    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
    }

    public override void Deserialize(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
    }
  }
}
