using java.io;

using ext.util;
using kairo.unity.util;

namespace data
{
  /// <summary>
  /// A season event that can be held in month_ (0 to 11) for cost_ of currency costType_: the
  /// trains then bring charaNum_ passengers of character chara_, and specialChara_ (-1 for none)
  /// once. The event is hidden until it is found.
  /// </summary>
  public class SeasonEventData : BaseData
  {
    public const int FLAG_INIT_FIND = 1;
    public const int STATE_UNFINDED = 0;
    public const int STATE_EXIST = 1;
    public string name_;
    public int month_;
    public int costType_;
    public int cost_;
    public int chara_;
    public int charaNum_;
    public int specialChara_;
    public string explain_;
    public int state_;

    public SeasonEventData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      month_ = sa.GetInt();
      costType_ = sa.GetInt();
      cost_ = sa.GetInt();
      chara_ = sa.GetInt();
      charaNum_ = sa.GetInt();
      specialChara_ = sa.GetInt();
      explain_ = sa.GetString();
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = STATE_UNFINDED;
      if (Check(FLAG_INIT_FIND)) ChangeState(STATE_EXIST);
    }

    /// <summary>
    /// The first find marks the event new.
    /// </summary>
    public void ChangeState(int state)
    {
      if (state_ == STATE_UNFINDED && state == STATE_EXIST) new_ = true;
      state_ = state;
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
