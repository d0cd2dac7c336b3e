/*
 * Holds one shop or inventory item: its static definition, filled by Load in a fixed field order,
 * and its runtime found state and stock. NewGame resets the state and stock, and marks the item
 * found at once when FLAG_INIT_FIND is set. AddStock and SubStock keep the stock at zero or above,
 * and AddStock also marks the item found. GetPrice turns the base price into the shown price
 * through a cost rate from the game state and a season discount. Only state_ and stock_ are
 * persisted, and only through the shared stream.
 */
using System.Text;
using java.io;

using ext.util;
using kairo.unity.util;
using main;

namespace data
{
  public class ItemData : BaseData
  {
    public const int CATEGORY_ITEM = 0;
    public const int CATEGORY_COIN = 1;
    public const int CATEGORY_SPECIAL = 2;
    public const int TYPE_EQUIP = 0;
    public const int TYPE_STOCK_RECOVERY = 1;
    public const int TYPE_STOCK_RECOVERY_ALL = 2;
    public const int TYPE_RECOMMENDED = 3;
    public const int TYPE_STOCK_INFINITY = 4;
    public const int TYPE_SATISFACTION_UP = 5;
    public const int TYPE_CHIP_MODEL_LEVEL_UP = 6;
    public const int TYPE_CUSTOMER_LEVEL_UP = 7;
    public const int TYPE_TRAIN_GET = 8;
    public const int TYPE_CHIP_MODEL_GET = 9;
    public const int TYPE_COIN_GET = 10;
    public const int TYPE_MONEY_GET = 11;
    public const int TYPE_COIN = 12;
    public const int TYPE_AD_ON = 13;
    public const int TYPE_REVIEW = 14;
    public const int TYPE_POINT_GET = 15;
    public const int ShopTypeItem = 0;
    public const int ShopTypeCoin = 1;
    public const int CurrencyPoint = 0;
    public const int CurrencyMoney = 1;
    public const int CurrencyBilling = 2;
    public const int CurrencyAd = 3;
    public const int CurrencyReview = 4;
    public const int FLAG_INIT_FIND = 1;
    public const int FLAG_ITEM_GET = 2;
    public const int STATE_UNFINDED = 0;
    public const int STATE_FINDED = 1;
    public const int ITEM_WELCOMEPACK_BOX_ID = 1;
    public string name_;
    public int category_;
    public int type_;
    public int shopType_;
    public int currency_;
    private long price_;
    public int num_;
    public int[] value_;
    public int effectTime_;
    public int rank_;
    public int icon_;
    public int firstStock_;
    public int attribute_;
    public int exp_;
    public int paramQualityRate_;
    public int paramStock_;
    public int paramChargeRate_;
    public int paramRentRate_;
    public int dayOfWeek_;
    public string explain_;
    public int state_;
    private int stock_;

    public ItemData()
            : base()
    {
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      category_ = sa.GetInt();
      type_ = sa.GetInt();
      shopType_ = sa.GetInt();
      currency_ = sa.GetInt();
      price_ = sa.GetLong();
      num_ = sa.GetInt();
      value_ = sa.GetIntArray();
      effectTime_ = sa.GetInt();
      rank_ = sa.GetInt();
      icon_ = sa.GetInt();
      firstStock_ = sa.GetInt();
      attribute_ = sa.GetInt();
      exp_ = sa.GetInt();
      paramQualityRate_ = sa.GetInt();
      paramStock_ = sa.GetInt();
      paramChargeRate_ = sa.GetInt();
      paramRentRate_ = sa.GetInt();
      dayOfWeek_ = sa.GetInt();
      explain_ = sa.GetString();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
    }

    public override void NewGame()
    {
      state_ = STATE_UNFINDED;
      stock_ = firstStock_;

      if (Check(FLAG_INIT_FIND)) ChangeState(STATE_FINDED);
    }

    /// <summary>
    /// Only the change from unfound to found sets the new mark and raises the counter. That happens
    /// once per game, because state_ is found afterward. Items found from the start through NewGame
    /// get the mark but are not counted.
    /// </summary>
    public void ChangeState(int state)
    {
      // 初発見したら新規マークをつけて、初取得アイテム数を加算
      if (state_ == STATE_UNFINDED && state == STATE_FINDED)
      {
        new_ = true;
        if (!Check(FLAG_INIT_FIND)) apdat_.save_.ints[35]++;
      }

      state_ = state;
    }

    public void AddStock(int num)
    {
      // The stock never drops below zero. For example, stock 2 plus -5 clamps to 0.
      stock_ = AppData.ClampMin(stock_ + num, 0);
      ChangeState(STATE_FINDED);
    }

    public void SubStock(int num)
    {
      // A stock of 2 minus 5 clamps to 0, not -3. Unlike AddStock, it leaves the found state
      // unchanged.
      stock_ = AppData.ClampMin(stock_ - num, 0);
    }

    public int GetStock()
    {
      return stock_;
    }

    public int GetPrice()
    {
      // Billing-priced items return the base price unscaled.
      if (currency_ == CurrencyBilling)
      {
        return (int)price_;
      }
      else
      {
        // The rate is a percentage of the base price. If the season for this shop type is active,
        // the rate is halved with integer division, then clamped to at least 1. For example, price
        // 1000 with rate 80 in season gives rate 40 and returns 400. A rate of 1 halves to 0 and
        // is clamped back to 1, giving 10.
        int rate = GetPriceDownRate();
        if (shopType_ == ShopTypeItem)
        {
          if (apdat_.IsSeason(1))
          {
            rate = rate * 50 / 100;
          }
        }
        else
        if (shopType_ == ShopTypeCoin)
        {
          if (apdat_.IsSeason(3))
          {
            rate = rate * 50 / 100;
          }
        }
        rate = AppData.ClampMin(rate, 1);
        return (int)price_ * rate / 100;
      }
    }

    /// <summary>
    /// Coin-category items read costRates_[3]; every other category reads costRates_[1].
    /// </summary>
    private int GetPriceDownRate()
    {
      if (category_ == CATEGORY_COIN) return apdat_.game_.costRates_[3];
      return apdat_.game_.costRates_[1];
    }

    /// <summary>
    /// The ordinary save stream carries nothing for items.
    /// </summary>
    public override void Serialize(OutputStream stream)
    {
    }

    public override void Deserialize(InputStream stream)
    {
    }

    /// <summary>
    /// state_ and stock_ are written whatever share_ holds, and DeserializeShare must read them
    /// back in the same order.
    /// </summary>
    public override void SerializeShare(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
      StreamUtil.WriteInt(stream, stock_);
    }

    public override void DeserializeShare(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
      stock_ = StreamUtil.ReadInt(stream);
    }
  }
}
