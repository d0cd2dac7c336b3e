using java.io;

using ext.util;
using game;
using kairo.unity.util;
using main;

namespace data
{
  /// <summary>
  /// A character: a customer of the station (type 1), a researcher (TYPE_RESEARCHER), or a
  /// person of the story. A customer has a generation, gender, favourite attribute and season,
  /// gains levels up to a cap that the player unlocks, carries money and HP to spend in the
  /// facilities and owns property in the town; it may bring a researcher (researcherCharaId_)
  /// whom the player can recruit once it has been found. A researcher has a skill, a salary and
  /// a recruit cost.
  /// </summary>
  public class Character : BaseData
  {
    public enum State
    {
      /// <summary>Not found yet.</summary>
      Unfinded = 0,
      /// <summary>Found; for a researcher, found and not working in a research slot.</summary>
      Unemploy = 1,
      /// <summary>A researcher working in a research slot.</summary>
      Stay = 2,
    }

    public const int TYPE_CUSTOMER = 1;
    public const int TYPE_RESEARCHER = 2;
    /// <summary>
    /// Found from the start; the first two such customers are the first target customers.
    /// </summary>
    public const int FLAG_INIT_FIND = 1;
    /// <summary>
    /// Indexed by generation_; generation 3 (game.Generation.COUPE) is a couple.
    /// </summary>
    public static readonly string[] GENERATION_STRS = {
      "少年", "青年", "老年", "情侣"
    };
    public const int LEVEL_MAX = 99;
    /// <summary>
    /// The first level cap; each unlock raises the cap by LEVEL_LOCK_STEP.
    /// </summary>
    public const int LEVEL_LOCK_FIRST = 10;
    public const int LEVEL_LOCK_STEP = 10;
    /// <summary>
    /// The experience a customer needs per level: level * LEVEL_EXP.
    /// </summary>
    public const int LEVEL_EXP = 100;
    /// <summary>
    /// Each level above 1 adds this percentage to a customer's money, HP and property.
    /// </summary>
    public const int LEVEL_UP_RATE = 10;
    /// <summary>
    /// How long a researcher recruited first stands at the building he comes to.
    /// </summary>
    public const int RECRUIT_SHOW_FRAMES = 90;
    public string name_;
    public int type_;
    public int generation_;
    public int gender_;
    public int attribute_;
    public int season_;
    public int imgId_;
    public string text_;
    public int charaEvent_;
    public int skill_;
    public int researcherCharaId_;
    public int recruitCost_;
    public int salary_;
    public int money_;
    public int hp_;
    public int property_;
    public int satisfactionToExp_;
    public int[] talks_;
    public int state_;
    public int level_;
    public int exp_;
    public int levelLimit_;
    public bool isResidents_;
    public bool newEmploy_;
    public int getDownNumYearly_;
    public int enterNumYearly_;
    public int moveSpeed_;
    public int satisfactionRate_;
    public int hpRate_;
    public int moneyRate_;
    public int fareRate_;
    private bool recruit_;
    private int extraProperty_;

    public Character()
            : base()
    {
      moveSpeed_ = 100;
      satisfactionRate_ = 100;
      hpRate_ = 100;
      moneyRate_ = 100;
      fareRate_ = 100;
    }

    public override void Load(StringArrayStream sa)
    {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      generation_ = sa.GetInt();
      gender_ = sa.GetInt();
      attribute_ = sa.GetInt();
      season_ = sa.GetInt();
      imgId_ = sa.GetInt();
      text_ = sa.GetString();
      charaEvent_ = sa.GetInt();
      skill_ = sa.GetInt();
      researcherCharaId_ = sa.GetInt();
      recruitCost_ = sa.GetInt();
      salary_ = sa.GetInt();
      money_ = sa.GetInt();
      hp_ = sa.GetInt();
      property_ = sa.GetInt();
      satisfactionToExp_ = sa.GetInt();
      talks_ = sa.GetIntArray();
      flag_ = sa.GetInt();
    }

    public override void NewGame()
    {
      state_ = (int)State.Unfinded;
      level_ = 1;
      exp_ = 0;
      levelLimit_ = LEVEL_LOCK_FIRST;
      isResidents_ = false;
      newEmploy_ = false;
      getDownNumYearly_ = 0;
      enterNumYearly_ = 0;
      recruit_ = false;
      extraProperty_ = 0;
      if (Check(FLAG_INIT_FIND)) ChangeState((int)State.Unemploy);
    }

    /// <summary>
    /// The first find marks the character new and counts it: customers among the customers
    /// found in this game, researchers among the researchers found in all games. Characters
    /// found from the start are not counted.
    /// </summary>
    public void ChangeState(int state)
    {
      // 初発見したら新規マークをつけて、発見数を加算
      if (state_ == (int)State.Unfinded && state != (int)State.Unfinded)
      {
        new_ = true;
        if (!Check(FLAG_INIT_FIND))
        {
          if (type_ == TYPE_CUSTOMER) apdat_.save_.ints[(int)SaveData.INT.FoundCharaNum]++;
          else if (type_ == TYPE_RESEARCHER) apdat_.sysSave_.ints[(int)SystemData.INT.FoundResearcherNum]++;
        }
      }
      state_ = state;
    }

    /// <summary>
    /// The researcher's skill, or null for a character without one.
    /// </summary>
    public SkillData GetSkill()
    {
      if (skill_ < 0 || skill_ >= apdat_.skillData_.Length) return null;
      return apdat_.skillData_[skill_];
    }

    /// <summary>
    /// The customer reveals the researcher it brings, who can then be recruited.
    /// </summary>
    public void FindResearcher()
    {
      if (researcherCharaId_ != -1) recruit_ = true;
    }

    /// <summary>
    /// The customer brings a researcher that the player may recruit.
    /// </summary>
    public bool IsRecruit()
    {
      return recruit_ && researcherCharaId_ != -1;
    }

    /// <summary>
    /// Recruits this researcher into the research slot that the recruit screen was opened for
    /// (the first empty open slot when there is no such screen), replacing whoever sat there,
    /// and closes the recruit screen and the research menu below it, back to the research list,
    /// where the slot shows him as newly employed.
    /// </summary>
    public void ResearcherCreate()
    {
      ResearchManager man = ResearchManager.GetInstance();
      int slot = FindRecruitSlot(man);
      if (slot == -1) return;
      man.ChangeResearcher(slot, id_);
      newEmploy_ = true;
      apdat_.RemoveSubForm(form.SubForm.TYPE_RECRUIT_SELECT);
      apdat_.RemoveSubForm(form.SubForm.TYPE_RESEARCH_MENU);
    }

    /// <summary>
    /// Recruits this researcher, who shows himself for RECRUIT_SHOW_FRAMES at (x, y) on floor
    /// (the building he comes to) before he leaves the map.
    /// </summary>
    public void ResearcherCreate(int x, int y, int floor)
    {
      Human human = apdat_.CreateHuman(apdat_.map_, id_);
      if (human != null)
      {
        human.SetPosition(x, y, 2);
        human.floor_ = floor;
        human.AddCommandWait(RECRUIT_SHOW_FRAMES);
        human.AddCommandRemove();
      }
      ResearcherCreate();
    }

    private static int FindRecruitSlot(ResearchManager man)
    {
      kairo.unity.form.FormManager formMan = kairo.unity.form.FormManager.GetInstance();
      for (int i = formMan.GetFormsNum() - 1; i >= 0; i--)
      {
        form.SubForm sub = formMan.GetForm(i) as form.SubForm;
        if (sub != null && sub.type_ == form.SubForm.TYPE_RECRUIT_SELECT) return sub.value1_;
      }
      for (int i = 0; i < man.GetOpenSlotsNum(); i++)
      {
        if (man.GetResearcher(i) == null) return i;
      }
      return -1;
    }

    /// <summary>
    /// A researcher's monthly salary in 万: salary_ at level 1, rising evenly to twice that at
    /// levelMax.
    /// </summary>
    public int GetSalary(int level, int levelMax)
    {
      int steps = AppData.ClampMin(levelMax - 1, 1);
      int rise = AppData.Clamp(level - 1, 0, steps);
      return salary_ + salary_ * rise / steps;
    }

    public int GetSalaryMin()
    {
      SkillData skill = GetSkill();
      return GetSalary(1, skill == null ? 1 : skill.levelMax_);
    }

    public bool IsMaxLevel()
    {
      return level_ >= LEVEL_MAX;
    }

    /// <summary>
    /// The customer has reached its level cap and needs an unlock to grow further.
    /// </summary>
    public bool IsLevelLocked()
    {
      return !IsMaxLevel() && level_ >= levelLimit_;
    }

    /// <summary>
    /// The cap after the next unlock.
    /// </summary>
    public int GetNextLockLevel()
    {
      return AppData.ClampMax(levelLimit_ + LEVEL_LOCK_STEP, LEVEL_MAX);
    }

    public void UnlockLevel()
    {
      levelLimit_ = GetNextLockLevel();
    }

    /// <summary>
    /// The points that unlock the cap at a level: 50 for the first cap, 50 more for each later
    /// one.
    /// </summary>
    public static int GetLevelUnlockCost(int level)
    {
      return (AppData.ClampMin(level, 1) / LEVEL_LOCK_STEP + 1) * 50;
    }

    public int GetLevelExp()
    {
      return level_ * LEVEL_EXP;
    }

    public int GetExpRate()
    {
      return AppData.Clamp(exp_ * 100 / AppData.ClampMin(GetLevelExp(), 1), 0, 100);
    }

    /// <summary>
    /// Raises the customer one level unless it is at its cap. popup: the level-up popup shows;
    /// execEvent: the customer's event of the new level runs.
    /// </summary>
    public void LevelUp(bool popup, bool execEvent)
    {
      if (IsMaxLevel() || IsLevelLocked()) return;
      level_++;
      exp_ = 0;
      if (popup) apdat_.AddCustomerLevelUpPopup(this);
      if (execEvent) CharaEventData.ExecEvent(level_, charaEvent_, id_);
    }

    private int GetLevelRate()
    {
      return 100 + (level_ - 1) * LEVEL_UP_RATE;
    }

    /// <summary>
    /// The money in 万 the customer brings to spend.
    /// </summary>
    public int GetMoney()
    {
      return money_ * GetLevelRate() / 100 * moneyRate_ / 100;
    }

    public int GetHp()
    {
      return hp_ * GetLevelRate() / 100 * hpRate_ / 100;
    }

    /// <summary>
    /// The customer's property in the town in 万, with what town development added.
    /// </summary>
    public int GetProperty()
    {
      return property_ * GetLevelRate() / 100 + extraProperty_;
    }

    public void AddExtraProperty(int num)
    {
      extraProperty_ += num;
    }

    /// <summary>
    /// The satisfaction at which a visit gives the customer experience.
    /// </summary>
    public int GetSatisfactionToExp()
    {
      return satisfactionToExp_;
    }

    public override void Serialize(OutputStream stream)
    {
      StreamUtil.WriteInt(stream, state_);
      StreamUtil.WriteInt(stream, level_);
      StreamUtil.WriteInt(stream, exp_);
      StreamUtil.WriteInt(stream, levelLimit_);
      StreamUtil.WriteBoolean(stream, isResidents_);
      StreamUtil.WriteBoolean(stream, newEmploy_);
      StreamUtil.WriteInt(stream, getDownNumYearly_);
      StreamUtil.WriteInt(stream, enterNumYearly_);
      StreamUtil.WriteBoolean(stream, recruit_);
      StreamUtil.WriteInt(stream, extraProperty_);
    }

    public override void Deserialize(InputStream stream)
    {
      state_ = StreamUtil.ReadInt(stream);
      level_ = StreamUtil.ReadInt(stream);
      exp_ = StreamUtil.ReadInt(stream);
      levelLimit_ = StreamUtil.ReadInt(stream);
      isResidents_ = StreamUtil.ReadBoolean(stream);
      newEmploy_ = StreamUtil.ReadBoolean(stream);
      getDownNumYearly_ = StreamUtil.ReadInt(stream);
      enterNumYearly_ = StreamUtil.ReadInt(stream);
      recruit_ = StreamUtil.ReadBoolean(stream);
      extraProperty_ = StreamUtil.ReadInt(stream);
    }
  }
}
