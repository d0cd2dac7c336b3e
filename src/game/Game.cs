namespace game
{
  /// <summary>
  /// The state of the game being played.
  /// </summary>
  public class Game
  {
    /// <summary>
    /// Percentages applied to each kind of cost; 100 is the full price.
    /// </summary>
    public int[] costRates_ = { 100, 100, 100, 100, 100, 100, 100, 100 };
  }
}
