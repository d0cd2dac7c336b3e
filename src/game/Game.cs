using ext.util;
using kairo.unity.surface;
using kairo.unity.ui;
using main;

namespace game
{
  /// <summary>
  /// The state of the game being played.
  /// </summary>
  public class Game
  {
    /// <summary>
    /// Names of the cost types, indexed by cost type (0 facilities, 1 items, 2 trains, 3 coin items).
    /// </summary>
    public static readonly string[] COST_NAMES = { "设施", "道具", "车辆", "硬币道具" };

    /// <summary>
    /// The season whose sale halves each cost type, indexed by cost type; each season has one
    /// cost type on sale, so the same table also gives the cost type of a season.
    /// </summary>
    public static readonly int[] SALE_SEASON_COST_TYPES = { 0, 1, 2, 3 };

    /// <summary>
    /// The fever gauge fills with the price of what is built, up to this value.
    /// </summary>
    public const int FEVER_GAUGE_MAX = 1000;

    /// <summary>
    /// A fever lasts this many frames.
    /// </summary>
    public const int FEVER_FRAMES = 600;

    /// <summary>
    /// Fever may be started only in these hours of the day (the rush hours), each {from, to}.
    /// </summary>
    private static readonly int[][] FEVER_TIME_ZONES = { new int[] { 7, 9 }, new int[] { 17, 19 } };

    /// <summary>
    /// The key that the fever button sends.
    /// </summary>
    public const int KEY_FEVER = -2147483648;

    /// <summary>
    /// Percentages applied to each kind of cost; 100 is the full price.
    /// </summary>
    public int[] costRates_ = { 100, 100, 100, 100, 100, 100, 100, 100 };

    /// <summary>
    /// Debug: humans appear every frame, and trains let 50 off.
    /// </summary>
    public bool rush_;

    /// <summary>
    /// Debug: season events bring the most characters.
    /// </summary>
    public bool seasonEventNumMax_;

    /// <summary>
    /// Debug: season events always bring their special character.
    /// </summary>
    public bool seasonEventSpecialChara_;

    private int feverGauge_;
    private int drawFeverGauge_;
    private int feverFrame_;
    private int frame_;

    private AppData apdat_
    {
      get { return AppData.GetInstance(); }
    }

    public void InitCostRates()
    {
      Lib.InitArray(costRates_, 100);
    }

    /// <summary>
    /// Runs every frame of the game screen.
    /// </summary>
    public void Update()
    {
      frame_ = (frame_ + 1) % int.MaxValue;
    }

    /// <summary>
    /// Adds to the fever gauge; it stops at FEVER_GAUGE_MAX.
    /// </summary>
    public void AddFeverGauge(int value)
    {
      if (IsFever())
      {
        return;
      }
      feverGauge_ = AppData.Clamp(feverGauge_ + value, 0, FEVER_GAUGE_MAX);
    }

    /// <summary>
    /// Moves the shown gauge towards the real one, a tenth of the way each frame.
    /// </summary>
    public void UpdateFeverGauge()
    {
      int diff = feverGauge_ - drawFeverGauge_;
      if (diff == 0)
      {
        return;
      }
      int step = diff / 10;
      if (step == 0)
      {
        step = diff > 0 ? 1 : -1;
      }
      drawFeverGauge_ += step;
    }

    /// <summary>
    /// Counts the fever down; the gauge empties with it.
    /// </summary>
    public void UpdateFever()
    {
      if (feverFrame_ <= 0)
      {
        return;
      }
      feverFrame_--;
      feverGauge_ = FEVER_GAUGE_MAX * feverFrame_ / FEVER_FRAMES;
    }

    public bool IsFever()
    {
      return feverFrame_ > 0;
    }

    /// <summary>
    /// Whether the game time is in one of the rush hours.
    /// </summary>
    public bool IsFeverTimeZone()
    {
      int hour = apdat_.save_.ints[(int)data.SaveData.INT.Time] / 3600;
      foreach (int[] zone in FEVER_TIME_ZONES)
      {
        if (hour >= zone[0] && hour < zone[1])
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Whether a fever can start now: the gauge is full, in a rush hour, and no fever runs.
    /// </summary>
    public bool CanFever()
    {
      return !IsFever() && feverGauge_ >= FEVER_GAUGE_MAX && IsFeverTimeZone();
    }

    /// <summary>
    /// Starts a fever if one can start.
    /// </summary>
    public void Fever()
    {
      if (!CanFever())
      {
        return;
      }
      feverFrame_ = FEVER_FRAMES;
    }

    /// <summary>
    /// The gauge, 50 wide, right-aligned 8px from the right edge of the game view.
    /// </summary>
    public void DrawFeverGauge(Graphics g, int gameWidth, int y)
    {
      int w = 50;
      int x = gameWidth - w - 8;
      int rate = drawFeverGauge_ * 100 / FEVER_GAUGE_MAX;
      int color = IsFever() ? Lib.GetColorOfRGB(255, 80, 40) : Lib.GetColorOfRGB(255, 200, 0);
      Lib.DrawGauge(g, x, y, w, 6, rate, color, color);
    }

    /// <summary>
    /// The button that starts a fever; it takes touches only while a fever can start.
    /// </summary>
    public void DrawFeverButton(Graphics g, int x, int y)
    {
      bool enable = CanFever();
      int w = 50, h = 16;
      Lib.FillBox(g, x, y, w, h, new int[] { AppData.ColorWhite, enable ? Lib.GetColorOfRGB(255, 120, 0) : AppData.ColorLightGray });
      g.SetColor(AppData.ColorWhite);
      g.PushFont(10);
      g.DrawString("FEVER", x + w / 2, y + h / 2, 34);
      g.PopFont();
      if (enable)
      {
        surface.GameView.AddTouch(g, 3, x, y, w, h, 0x1D0000, TouchOption.Create().Keys(KEY_FEVER));
      }
    }

    /// <summary>
    /// The meter of the fever time left, 100 wide, shown only during a fever.
    /// </summary>
    public void DrawFeverMeter(Graphics g, int x, int y)
    {
      if (!IsFever())
      {
        return;
      }
      int color = Lib.GetColorOfRGB(255, 80, 40);
      Lib.DrawGauge(g, x, y, 100, 8, feverFrame_ * 100 / FEVER_FRAMES, color, color);
      g.PushFont(10);
      g.SetColor(color);
      g.DrawString("FEVER!", x + 50, y - 12 - frame_ / 10 % 2, 2);
      g.PopFont();
    }
  }
}
