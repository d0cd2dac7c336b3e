using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  /// <summary>
  /// One row of a data table: the id, the flags and share column it reads, the new mark, and the
  /// per-save and shared streams that the save writes it to.
  /// </summary>
  public abstract class BaseData
  {
    public int id_;
    public int flag_;
    public bool share_;
    public bool new_;
    public bool deleteNew_;

    protected AppData apdat_
    {
      get { return AppData.GetInstance(); }
    }

    public bool Check(int flag)
    {
      return BitUtil.Check(flag_, flag);
    }

    public abstract void Load(StringArrayStream sa);

    public virtual void NewGame()
    {
    }

    public virtual void Serialize(OutputStream stream)
    {
    }

    public virtual void Deserialize(InputStream stream)
    {
    }

    public virtual void SerializeShare(OutputStream stream)
    {
    }

    public virtual void DeserializeShare(InputStream stream)
    {
    }
  }
}
