/*
 * Holds one research slot: the seated character, the research it runs, the remaining time, the
 * progress point at which a delay fires, whether the result is a big success, and whether a delay
 * is active. ResearchManager drives it. StartResearch sets the timer from the manager's speed and
 * delay-down rates, and ProgressResearch counts it down. DelayResearch and RecoverDelay add and
 * take back the delay period, and CompleteResearch stops the timer but keeps the research index.
 * Level, experience, skill and salary are read from the seated character in AppData, and AddExp
 * levels that character and triggers a full skill recompute in the manager.
 */
using java.io;
using data;
using ext.util;
using main;

namespace game {

    public class Researcher {
        /// <summary>
        /// These are sentinel index values. remainingTime_ also takes NO_RESEARCH while idle, which
        /// IsRunning treats as not running.
        /// </summary>
        public const int NO_CHARACTER = -1;
        public const int NO_RESEARCH = -1;
        private static AppData apdat_;

        /// <summary>
        /// 研究者のデータ番号
        /// </summary>
        private int characterIndex_;

        /// <summary>
        /// 研究開発データ番号
        /// </summary>
        private int researchIndex_;

        /// <summary>
        /// 残り時間。
        /// </summary>
        private int remainingTime_;

        /// <summary>
        /// 遅延期間の開始する進行率。
        /// </summary>
        private int delayTimingRatio_;

        /// <summary>
        /// 大成功するかどうか。
        /// </summary>
        private bool bigSuccessful_;

        /// <summary>
        /// 遅延期間中かどうか。
        /// </summary>
        private bool isDelay_;

        /// <summary>
        /// コンストラクタ。研究中ではない状態を作る。
        /// </summary>
        public Researcher()
            : this(NO_CHARACTER) {
        }

        /// <summary>
        /// コンストラクタ。研究中ではない状態を作る。
        /// </summary>
        /// <param name="characterIndex">研究者のデータ番号</param>
        public Researcher(int characterIndex) {
            characterIndex_ = characterIndex;
            researchIndex_ = NO_RESEARCH;
            remainingTime_ = NO_RESEARCH;
            isDelay_ = false;
        }

        /// <summary>
        /// 静的コンストラクタ。
        /// </summary>
        static Researcher() {
            apdat_ = AppData.GetInstance();
        }

        /// <summary>
        /// 研究を開始する。
        /// </summary>
        public void StartResearch(int researchIndex) {
            // An index outside AppData.researchData_ leaves the researcher unchanged.
            if (!Lib.CheckLength(apdat_.researchData_, researchIndex)) return;

            researchIndex_ = researchIndex;
            isDelay_ = false;

            ResearchData researchData = GetResearch();
            ResearchManager man = ResearchManager.GetInstance();
            // The delay chance is scaled by 100 minus the manager's summed delay-down rate,
            // floored at 0. Example: a delayRatio_ of 40 and a delay-down sum of 25 give 40 * 75 /
            // 100 = 30.
            int delayDownRate = AppData.ClampMin(100 - man.GetDelayDownRate(), 0);
            int delayRate = researchData.delayRatio_ * delayDownRate / 100;
            int speedRate = man.GetResearchSpeedRate(researchData.type_);
            // The period in time units is scaled by 100 over the type's speed rate: with 1000
            // units and a rate of 125, remainingTime_ becomes 800. GetProgressRatio repeats this
            // formula, so the two must stay in step.
            remainingTime_ = Lib.ConvertHourToTime(researchData.periodHour_) * 100 / speedRate;
            // delayTimingRatio_ becomes 50 or -1, chosen by Lib.Choose from delayRate; -1 means
            // ResearchManager never delays this run. bigSuccessful_ is also decided here, from
            // bigSuccessRatio_.
            delayTimingRatio_ = Lib.Choose(delayRate, 50, -1);
            bigSuccessful_ = Lib.Choose(researchData.bigSuccessRatio_, true, false);
        }

        /// <summary>
        /// 研究経過処理を行う。
        /// </summary>
        /// <param name="progressTime">進行する時間。</param>
        public void ProgressResearch(int progressTime) {
            // The result can go below zero; ResearchManager treats 0 or less as finished.
            remainingTime_ -= progressTime;
        }

        /// <summary>
        /// 研究を遅延させる。
        /// </summary>
        public void DelayResearch() {
            // Setting the ratio to -1 stops ResearchManager from delaying the same run again.
            remainingTime_ += Lib.ConvertHourToTime(GetResearch().delayPeriodHour_);
            delayTimingRatio_ = -1;
            isDelay_ = true;
        }

        /// <summary>
        /// 研究の遅延を回復させる。
        /// </summary>
        public void RecoverDelay() {
            // Takes back the same delay period and floors the result at 0.
            remainingTime_ -= Lib.ConvertHourToTime(GetResearch().delayPeriodHour_);
            if (remainingTime_ < 0) remainingTime_ = 0;
            isDelay_ = false;
        }

        /// <summary>
        /// 研究を完了させる。
        /// </summary>
        public void CompleteResearch() {
            // researchIndex_ is kept so GetResearch still returns the finished research. The -1
            // makes IsRunning false, so the slot can start new work.
            remainingTime_ = NO_RESEARCH;
            isDelay_ = false;
        }

        /// <summary>
        /// 研究者が管理している キャラクターデータを返す。
        /// </summary>
        /// <returns>キャラクターデータ。</returns>
        public Character GetCharacter() {
            return apdat_.characters_[characterIndex_];
        }

        /// <summary>
        /// 研究者が実行している 研究開発データを返す。
        /// </summary>
        /// <returns>研究開発データ</returns>
        public ResearchData GetResearch() {
            // Returns null only when no research has been set; after CompleteResearch the last
            // research is still returned.
            if (researchIndex_ == NO_RESEARCH) return null;
            return apdat_.researchData_[researchIndex_];
        }

        /// <summary>
        /// 残り時間を返す。
        /// </summary>
        /// <returns></returns>
        public int GetRemainingTime() {
            return remainingTime_;
        }

        /// <summary>
        /// 遅延を発生させるタイミングの進行率を返す。
        /// </summary>
        /// <returns>進行率。</returns>
        public int GetDelayTimingRatio() {
            return delayTimingRatio_;
        }

        /// <summary>
        /// 研究中かどうか。
        /// </summary>
        /// <returns>研究中 / 研究中でない。</returns>
        public bool IsRunning() {
            return remainingTime_ > 0;
        }

        /// <summary>
        /// 大成功かどうか。
        /// </summary>
        /// <returns></returns>
        public bool BigSuccessful() {
            return bigSuccessful_;
        }

        /// <summary>
        /// 進行率を返す。
        /// </summary>
        /// <returns>進行率(%)。</returns>
        public int GetProgressRatio() {
            // Recomputes the scaled total period with the current speed rate, the same formula
            // StartResearch uses, and returns 100 minus Lib.GetRatio of the remaining time over
            // that total.
            int totalPeriodTime = Lib.ConvertHourToTime(GetResearch().periodHour_) * 100 / ResearchManager.GetInstance().GetResearchSpeedRate(GetResearch().type_);
            return 100 - Lib.GetRatio(remainingTime_, totalPeriodTime);
        }

        /// <summary>
        /// 研究者に紐づけられた スキル(キャラクター) の現在のレベルを返す。
        /// </summary>
        /// <returns>現在のレベル。</returns>
        public int GetLevel() {
            return GetCharacter().level_;
        }

        /// <summary>
        /// 研究者に紐づけられた スキル(キャラクター) の最大レベルを返す。
        /// </summary>
        /// <returns>最大レベル</returns>
        public int GetLevelMax() {
            return GetSkill().levelMax_;
        }

        /// <summary>
        /// 最大レベルかどうかを返す。
        /// </summary>
        /// <returns>最大ならtrue 最大以外は false</returns>
        public bool IsLevelMax() {
            return GetLevel() >= GetLevelMax();
        }

        /// <summary>
        /// 研究者に紐づけられた スキル効果データを返す。
        /// </summary>
        /// <returns>スキル効果データ</returns>
        public SkillData GetSkill() {
            return GetCharacter().GetSkill();
        }

        /// <summary>
        /// スキル(キャラクター) の現在レベルに対応する スキル効果値を返す。
        /// </summary>
        /// <returns>スキル効果値。</returns>
        public int GetSkillValue() {
            // The value comes from the skill data for the character's current level, so it changes
            // after each level up.
            return GetSkill().GetValue(GetLevel());
        }

        /// <summary>
        /// 次のレベルアップに必要な経験値を計算して返す。
        /// </summary>
        /// <returns>次のレベルアップに必要な経験値。</returns>
        public int GetLevelExp() {
            return GetLevelExp(GetLevel(), GetSkill().levelUpRate_);
        }

        /// <summary>
        /// 現在の段階から次の段階に移行する際に 必要な経験値を求める。
        /// </summary>
        /// <param name="currentLevel">現在の段階</param>
        /// <param name="rate">レベルの段階が上昇することによって乗算する倍率</param>
        /// <returns>経験値</returns>
        public static int GetLevelExp(int currentLevel, int rate) {
            // Example: level 2 with a levelUpRate_ of 150 needs 2 * 3000 * 150 / 100 = 9000.
            int levelExp = currentLevel * 3000;
            return levelExp * rate / 100;
        }

        /// <summary>
        /// 経験値を獲得する。
        /// </summary>
        /// <param name="exp">獲得する経験値。</param>
        /// <returns>レベルアップしたかどうか。</returns>
        public bool AddExp(int exp) {
            // A character already at levelMax_ gains nothing, and the call returns false.
            if (GetLevel() >= GetSkill().levelMax_) {
                return false;
            }
            int beforeLevel = GetLevel();
            Character c = GetCharacter();
            // Experience is added one point at a time, so one large gain can cross several levels.
            // Example: level 1 at rate 100 needs 3000; with exp_ at 2999 and a gain of 5, the
            // first point reaches 3000, exp_ drops to 0 and the level becomes 2, and the remaining
            // 4 points leave exp_ at 4.
            while (exp > 0) {
                c.exp_ += 1;
                exp--;

                if (c.exp_ >= GetLevelExp()) {
                    // Both GetLevelExp calls run before level_ is raised, so the same threshold is
                    // compared and subtracted.
                    c.exp_ -= GetLevelExp();
                    // Raising level_ before UpdateSkillValues lets every effect be recomputed at
                    // the new level through GetSkillValue.
                    c.level_ += 1;

                    // 単純な効果値を算出して更新する。
                    ResearchManager.GetInstance().UpdateSkillValues();

                    SkillData skill = GetSkill();

                    // モデルのレベル効果値を算出して更新する。
                    if (skill.type_ == (int)Skill.Effect.ModelLevelUp) { // モデルレベル
                        // UpdateSkillValues does not handle ModelLevelUp. Instead, each level up
                        // raises level_ of every car model whose type_ equals targets_[0].
                        int typeId = skill.targets_[0];
                        foreach (CarModel model in apdat_.carModels_) {
                            if (model.type_ == typeId) {
                                model.level_ += 1;
                            }
                        }
                    }

                    // At the cap the level is clamped and exp_ is set to the full threshold of
                    // that level, so GetExpRate shows 100; any leftover experience is dropped.
                    if (c.level_ >= skill.levelMax_) {
                        c.level_ = skill.levelMax_;
                        c.exp_ = GetLevelExp();
                        return true;
                    }
                }
            }
            return (c.level_ > beforeLevel); // レベルが前のより上になっていたらtrue
        }

        /// <summary>
        /// 現在の経験値がレベルアップ可能値の何％か計算して返す。
        /// </summary>
        /// <returns>経験値ゲージ率(%)</returns>
        public int GetExpRate() {
            return GetExpRate(GetCharacter());
        }

        /// <summary>
        /// 現在の経験値がレベルアップ可能値の何％か計算して返す。
        /// </summary>
        /// <param name="chara">キャラクターデータ。</param>
        /// <returns>経験値ゲージ率(%)</returns>
        public static int GetExpRate(Character chara) {
            // Example: an exp_ of 1500 against a threshold of 3000 gives 50.
            return chara.exp_ * 100 / GetLevelExp(chara.level_, chara.GetSkill().levelUpRate_);
        }

        /// <summary>
        /// 給料を計算して返す。
        /// </summary>
        /// <returns>給料</returns>
        public int GetSalary() {
            Character c = GetCharacter();
            return c.GetSalary(c.level_, GetLevelMax());
        }

        /// <summary>
        /// 遅延中かどうか。
        /// </summary>
        /// <returns>遅延中ならtrue / それ以外は、false</returns>
        public bool IsDelay() {
            return isDelay_;
        }

        public void Serialize(OutputStream stream) {
            // Writes four ints and then two booleans. Deserialize reads the same fields in the
            // same order, and ResearchManager wraps this block with its presence flag.
            kairo.unity.util.StreamUtil.WriteInt(stream, characterIndex_);
            kairo.unity.util.StreamUtil.WriteInt(stream, researchIndex_);
            kairo.unity.util.StreamUtil.WriteInt(stream, remainingTime_);
            kairo.unity.util.StreamUtil.WriteInt(stream, delayTimingRatio_);
            kairo.unity.util.StreamUtil.WriteBoolean(stream, bigSuccessful_);
            kairo.unity.util.StreamUtil.WriteBoolean(stream, isDelay_);
        }

        public void Deserialize(InputStream stream) {
            characterIndex_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            researchIndex_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            remainingTime_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            delayTimingRatio_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            bigSuccessful_ = kairo.unity.util.StreamUtil.ReadBoolean(stream);
            isDelay_ = kairo.unity.util.StreamUtil.ReadBoolean(stream);
        }
    }
}
