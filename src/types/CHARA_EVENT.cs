namespace types
{
  /// <summary>
  /// Values for running a character's event outside the event table.
  /// </summary>
  public static class CHARA_EVENT
  {
    /// <summary>
    /// The event timing that AppData.ExecEvent takes for a script given by the caller rather than
    /// one from the event table: the given script runs as it is.
    /// </summary>
    public const int EVENT_CUSTOM = -1;

    /// <summary>
    /// The character index that CharaEventData.ExecEvent takes when the debug form runs events
    /// with no character behind them.
    /// </summary>
    public const int TYPE_FORM_DEBUG = -1;
  }
}
