/*
 * Holds one event: a once-limit, a condition script and an execution script as nested integer
 * arrays, plus a counter of how many times it has run. Load fills the fixed fields and the share_
 * flag. NewGame clears the counter. The two stream pairs write that counter either with the
 * ordinary save or with the shared save, depending on share_.
 */
using UnityEngine;
using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  public class EventData : BaseData
  {
    public const int EVENT_TYPE_GET_MONEY = 0;
    public const int EVENT_TYPE_GET_COIN = 1;
    public const int EVENT_TYPE_GET_POINT = 2;
    public const int EVENT_TYPE_GET_TRAIN = 3;
    public const int EVENT_TYPE_GET_CHIP = 4;
    public const int EVENT_TYPE_GET_ITEM = 5;
    /// <summary>
    /// Indexed by the EVENT_TYPE_GET_* values 0 to 5; the train, chip and item gains all map to the
    /// generic EVENT_MSG_GET.
    /// </summary>
    public static readonly int[] GET_EVENT_MESSAGES = {
      EventMessage.EVENT_MSG_GET_MONEY,
      EventMessage.EVENT_MSG_GET_COIN,
      EventMessage.EVENT_MSG_GET_POINT,
      EventMessage.EVENT_MSG_GET,
      EventMessage.EVENT_MSG_GET,
      EventMessage.EVENT_MSG_GET,
    };
    public byte onceLimit_;
    public int[][] termScript_;
    public int[][] execScript_;
    public int execNum_;

    public EventData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      onceLimit_ = (byte)sa.GetByte();
      termScript_ = sa.GetIntDoubleArray();
      execScript_ = sa.GetIntDoubleArray();
      share_ = sa.GetBool();
    }

    public override void NewGame()
    {
      execNum_ = 0;
    }

    /// <summary>
    /// Serialize and SerializeShare test share_ in opposite ways, so execNum_ is written to exactly
    /// one of the two streams.
    /// </summary>
    public override void Serialize(OutputStream stream)
    {
      if (!share_) StreamUtil.WriteInt(stream, execNum_);
    }

    /// <summary>
    /// Must test share_ exactly as Serialize does, or the read position drifts from what was
    /// written; share_ comes from Load, so Load has to run first.
    /// </summary>
    public override void Deserialize(InputStream stream)
    {
      if (!share_) execNum_ = StreamUtil.ReadInt(stream);
    }

    public override void SerializeShare(OutputStream stream)
    {
      if (share_) StreamUtil.WriteInt(stream, execNum_);
    }

    public override void DeserializeShare(InputStream stream)
    {
      if (share_) execNum_ = StreamUtil.ReadInt(stream);
    }
  }
}
