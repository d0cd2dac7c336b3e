using System;

namespace ext.util
{
  /// <summary>
  /// Reads one table row column by column: columns are separated by tabs, an int array is a
  /// comma list, a double array is comma lists joined by '/', and "\n" in a string is a line
  /// break.
  /// </summary>
  public class StringArrayStream
  {
    private readonly string[] columns_;
    private int pos_;

    public StringArrayStream(string row)
    {
      columns_ = row.Split('\t');
    }

    public string GetString()
    {
      if (pos_ >= columns_.Length) throw new FormatException("missing column " + pos_);
      return columns_[pos_++].Replace("\\n", "\n");
    }

    public int GetInt()
    {
      return int.Parse(GetString());
    }

    public long GetLong()
    {
      return long.Parse(GetString());
    }

    public int GetByte()
    {
      return sbyte.Parse(GetString());
    }

    public bool GetBool()
    {
      return GetInt() != 0;
    }

    public int[] GetIntArray()
    {
      return ParseInts(GetString());
    }

    public int[][] GetIntDoubleArray()
    {
      string s = GetString();
      if (s.Length == 0) return new int[0][];
      return Array.ConvertAll(s.Split('/'), ParseInts);
    }

    private static int[] ParseInts(string s)
    {
      if (s.Length == 0) return new int[0];
      return Array.ConvertAll(s.Split(','), int.Parse);
    }
  }
}
