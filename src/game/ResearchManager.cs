/*
 * Keeps the game's research state in one shared instance: three per-type lists of locked and
 * unlocked ResearchData, an array of researcher slots, and the skill effects that seated
 * researchers apply to chip models, characters, car models and cost rates. UpdateResearchList
 * rebuilds the lists from AppData's research array, while UnlockResearch and StartResearch move
 * single entries between them. ProgressAllResearches advances each running Researcher, then
 * completes or delays it and raises mail popups. Adding or removing a researcher calls
 * UpdateSkillValues, which resets every effect field to neutral and reapplies each occupied slot.
 * Serialize and Deserialize store only the slots.
 */
using System.Linq;
using game;
using data;
using ext.util;
using main;
using java.io;
using java.util;

namespace game {

    /// <summary>
    /// 研究所の管理クラス。
    /// </summary>
    public class ResearchManager {
        /// <summary>
        /// 研究所開放の初期値。
        /// </summary>
        public const int INITIAL_RESEARCHER_SLOT = 2;

        /// <summary>
        /// 研究スロットの最大数
        /// </summary>
        public const int MAX_RESEARCHER_SLOT = 10;

        /// <summary>
        /// アプリケーションデータ。
        /// </summary>
        private static readonly AppData apdat_;

        /// <summary>
        /// インスタンス。
        /// </summary>
        private static ResearchManager instance_;

        /// <summary>
        /// 現在開放されている研究スロット。
        /// </summary>
        private Researcher[] researcherSlots_;

        /// <summary>
        /// 開放されていない技術リスト。
        /// </summary>
        private Vector<ResearchData>[] lockedResearchList_;

        /// <summary>
        /// 開放されている技術リスト。
        /// </summary>
        private Vector<ResearchData>[] unlockedResearchList_;

        /// <summary>
        /// スキル効果値。
        /// </summary>
        private int[] skillValues_;

        /// <summary>
        /// 遅延率の減少率。
        /// </summary>
        private int delayDownRate_;

        /// <summary>
        /// 各研究タイプの速度率。
        /// </summary>
        private int[] researchSpeedRates_;

        /// <summary>
        /// 非公開のコンストラクタ。
        /// </summary>
        private ResearchManager() {
            // Init needs apdat_, which the static constructor assigns before it creates this
            // instance.
            Init();
        }

        /// <summary>
        /// 静的コンストラクタ。
        /// </summary>
        static ResearchManager() {
            // apdat_ must be set before the instance is built, because Init calls
            // AssignResearchNumbers, which reads apdat_.researchData_.
            apdat_ = AppData.GetInstance();
            instance_ = new ResearchManager();
        }

        /// <summary>
        /// インスタンスを返す。
        /// </summary>
        /// <returns>インスタンス。</returns>
        public static ResearchManager GetInstance() {
            // The instance is created once in the static constructor, so every caller shares the
            // same lists and slots.
            return instance_;
        }

        /// <summary>
        /// Rebuilds every list and slot array from scratch. Calling it again drops all seated
        /// researchers and leaves both research lists empty until UpdateResearchList runs. The list
        /// arrays have three entries, one per ResearchData type_ value, and each of the
        /// MAX_RESEARCHER_SLOT slots starts null.
        /// </summary>
        public void Init() {
            // リストのインスタンス化。
            lockedResearchList_ = Lib.CreateVectorArray<ResearchData>(3);
            unlockedResearchList_ = Lib.CreateVectorArray<ResearchData>(3);

            // スロットのインスタンス化。
            researcherSlots_ = Lib.CreateArray<Researcher>(MAX_RESEARCHER_SLOT, null);

            // 各種ステータス値を初期化。
            skillValues_ = new int[14];
            delayDownRate_ = 0;
            // Speed rates start at 100 for each research type. Researcher.StartResearch divides by
            // them, so 100 leaves the research period unchanged.
            researchSpeedRates_ = Lib.CreateIntArray(3, 100);

            // 研究のNumber値を、発見した順序を反映して割り当てる。
            AssignResearchNumbers();
        }

        /// <summary>
        /// アンロックリストを更新する。
        /// </summary>
        /// <param name="checkTerms">研究条件のチェックをするか？</param>
        /// <returns>新規にアンロックしたデータの個数。</returns>
        public int UpdateResearchList(bool checkTerms) {
            // 各種リストを空に。
            for (int i = 0; i < 3; i++) {
                // Both lists are rebuilt from nothing on each call, so earlier UnlockResearch or
                // StartResearch edits are replaced by whatever the current research states give.
                lockedResearchList_[i].RemoveAllElements();
                unlockedResearchList_[i].RemoveAllElements();
            }

            // cnt counts only entries that go from Lock to Unlock in this call; entries that were
            // already Unlock are listed but not counted.
            int cnt = 0;
            // Walks AppData's research array in array order, so within each type both lists keep
            // that order. Entries for which Check(Ok) returns true go into neither list.
            foreach (var researchData in apdat_.researchData_) {
                // 指定の条件に該当する場合、無視。
                if (researchData.Check((int)ResearchData.State.Ok)) continue;

                // 開発中、もしくは開発完了中の場合、無視。
                if (researchData.state_ == (int)ResearchData.State.Under
                    || researchData.state_ == (int)ResearchData.State.Complete)
                {
                    // Research that is under way or finished belongs in neither list;
                    // StartResearch and CompleteResearch set these states.
                    continue;
                }

                // もし装置開発で、その装置が無限に供給されてるのなら、無視。
                if (researchData.type_ == (int)ResearchData.Type.Device) {
                    // For Device research, dataId_ indexes AppData.chipModels_. The entry is
                    // dropped when that model's state is Exist and IsInifinity returns true.
                    int chipModelId = researchData.dataId_;
                    ChipModel chipModel = apdat_.chipModels_[chipModelId];

                    if (chipModel.state_ == (int)ChipModel.State.Exist && chipModel.IsInifinity()) continue;
                }

                // もし、状態が ロック 且つ 研究条件を確認するオプションが有効で、
                // 研究開発の条件を満たしていたなら、アンロックする。
                bool canUnlock = researchData.state_ == (int)ResearchData.State.Lock && checkTerms && CheckTerm(researchData);
                // Example: a Lock entry with checkTerms true and every term passing is counted,
                // listed as unlocked and switched to Unlock. The same entry with checkTerms false
                // stays in the locked list.
                if (canUnlock) {
                    cnt++;
                }

                // type_ indexes the three-entry list arrays, so it must be 0 to 2. ChangeState is
                // also called for entries that were already Unlock.
                if (researchData.state_ == (int)ResearchData.State.Unlock || canUnlock) {
                    unlockedResearchList_[researchData.type_].Add(researchData);
                    researchData.ChangeState((int)ResearchData.State.Unlock);
                } else {
                    lockedResearchList_[researchData.type_].Add(researchData);
                }
            }
            return cnt;
        }

        /// <summary>
        /// 指定した技術をアンロックリストに移動させる。
        /// </summary>
        /// <param name="research">アンロックさせるデータ。</param>
        public void UnlockResearch(ResearchData research) {
            // Unlike UpdateResearchList, this moves a single entry without checking its terms.
            research.ChangeState((int)ResearchData.State.Unlock);

            // ロックリストから研究を削除する。
            lockedResearchList_[research.type_].Remove(research);

            // アンロックリストに研究を挿入する。ただし、数値の大小関係を維持するように挿入する。
            Vector<ResearchData> list = unlockedResearchList_[research.type_];
            // Keeps the unlocked list ordered by number_, so it matches the numbering from
            // AssignResearchNumbers.
            if (list.IsEmpty()) {
                list.Add(research);
            } else {
                for (int i = 0; i < list.Size(); i++) {
                    ResearchData data = list.ElementAt(i);
                    // Example: for numbers 1, 3, 5 and a new entry with 4, the loop stops at 5 and
                    // inserts at index 2. An equal number goes after the existing ones, because
                    // the test is strictly greater.
                    if (data.number_ > research.number_) {
                        list.InsertElementAt(research, i);
                        return;
                    }
                }
                // No larger number was found, so the entry belongs at the end.
                list.Add(research);
            }
        }

        /// <summary>
        /// 研究データに Number を割り振る。
        /// 研究データ配列の存在順ではなく、発見した順で Number を割り当てるために必要。
        /// </summary>
        public void AssignResearchNumbers() {
            // 研究は、タイプ毎のListに一旦格納する。
            Vector<ResearchData>[] typeLists = Lib.CreateVectorArray<ResearchData>(3);
            // Makes one pass over the research array per type, so each list holds its type's
            // entries in array order. Entries for which Check(Ok) is true get no number.
            for (int t = 0; t < 3; t++) {
                foreach (var researchData in apdat_.researchData_) {
                    // 指定の条件に該当する場合、無視。
                    if (researchData.Check((int)ResearchData.State.Ok)) continue;

                    if (researchData.type_ == t) {
                        typeLists[t].Add(researchData);
                    }
                }
            }

            // 上記リストの先頭から、番号を割り当てる。
            foreach (Vector<ResearchData> researchList in typeLists) {
                // Numbers restart at 1 for each type. Example: types 0, 1, 0 in array order give
                // the two type-0 entries 1 and 2, and the type-1 entry 1.
                int count = 1;

                foreach (ResearchData researchData in researchList) {
                    researchData.number_ = count++;
                }
            }
        }

        /// <summary>
        /// 開発条件を見て、研究を進められるか確認する。
        /// </summary>
        /// <param name="research">確認する研究データ。</param>
        /// <returns>true: 研究を進められる。 / false: 進められない。</returns>
        private bool CheckTerm(ResearchData research) {
            // Every term must pass AppData.CheckTerm, and the first failure ends the loop. A null
            // or empty script has no conditions and always passes.
            int[][] script = research.termScript_;
            if (script == null || script.Length == 0) return true;
            foreach (int[] term in script) {
                if (!apdat_.CheckTerm(term)) return false;
            }
            return true;
        }

        /// <summary>
        /// 研究開発名と その条件設定を文字列にしたものを、指定したリストの要素数だけ作成して返す。
        /// </summary>
        /// <param name="type">研究のタイプ。</param>
        /// <returns>文字列。配列の添字が 研究開発名と その条件設定に対応している。</returns>
        public string[][][] MakeTermTexts(int type) {
            // Reads the locked list as filled by the last UpdateResearchList, so the result
            // indexes follow that list's order for the given type.
            int size = lockedResearchList_[type].Size();

            string[][][] articles = new string[size][][];
            for (int i = 0; i < size; i++) {
                ResearchData researchData = lockedResearchList_[type].ElementAt(i);
                articles[i] = MakeTermTexts(researchData);
            }

            return articles;
        }

        /// <summary>
        /// 研究開発名と その条件設定を文字列にしたものを作成して返す。
        /// </summary>
        /// <param name="research">研究データ。</param>
        /// <returns>文字列。配列の添字が 研究開発名と その条件設定に対応している。</returns>
        private string[][] MakeTermTexts(ResearchData research) {
            // Builds one text pair per term, in script order.
            int[][] scrs = research.termScript_;
            string[][] texts = new string[scrs.Length][];
            for (int i = 0; i < scrs.Length; i++) {
                texts[i] = MakeTermTexts(scrs[i]);
            }
            return texts;
        }

        private string[] MakeTermTexts(int[] scr) {
            // Each term is an int array: element 0 selects the Script.Type and the later elements
            // are that type's arguments. Every branch returns two strings, the condition text and
            // the current value text.
            Script.Type type = (Script.Type)(scr[0]);
            switch (type) {
            case Script.Type.Year:
                // The stored year and month are shown plus one; for example, a stored month of 0
                // shows as 1.
                return new string[]{
                    AppData.LT("<0>年间站点制作", scr[1]),
                    MakeCurrentValueText(apdat_.GetYear() + 1)
                };

            case Script.Type.Month:
                return new string[]{
                    AppData.LT("<0>月间站点制作", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.Month] + 1)
                };

            case Script.Type.RideNum:
                TrainManager.GetInstance().GetMaxPassengers();
                return new string[]{
                    AppData.LT("电车有<0>人乘车", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.RideNum])
                };

            case Script.Type.PassengerNum:
                apdat_.map_.TotalCustomers();
                return new string[]{
                    AppData.LT("站点<0>人同时利用", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.PassengerNum])
                };

            case Script.Type.Population:
                return new string[]{
                    AppData.LT("城镇人口有<0>人", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.Population])
                };

            case Script.Type.TownLevel:
                return new string[]{
                    AppData.LT("城镇LVが<0>", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.TownLv])
                };

            case Script.Type.ItemTypeNum:
                return new string[]{
                    AppData.LT("道具收集了<0>种", scr[1]),
                    MakeCurrentValueText(apdat_.CountItemTypeNum())
                };

            // For ItemNum, scr[1] indexes AppData.itemData_ and scr[2] is the required count. Both
            // go into one tab-joined argument for the <0> and <1> placeholders, the same packing
            // that Ranking and Build use.
            case Script.Type.ItemNum:
                ItemData itemData = apdat_.itemData_[scr[1]];
                return new string[]{
                    AppData.LT("道具:<0><1>个", itemData.name_ + "\t" + scr[2]),
                    MakeCurrentValueText(itemData.GetStock())
                };

            case Script.Type.FoundCharacterNum:
                return new string[]{
                    AppData.LT("发现客人<0>人", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.FoundCharaNum])
                };

            case Script.Type.RunningTrainNum:
                return new string[]{
                    AppData.LT("车辆运行<0>种", scr[1]),
                    MakeCurrentValueText(TrainManager.GetInstance().CountRunningCarTypes())
                };

            case Script.Type.AddAreaNum:
                return new string[]{
                    AppData.LT("站点的候车厅增设<0>回", scr[1]),
                    MakeCurrentValueText(apdat_.map_.GetAddAreaCount())
                };

            case Script.Type.BuildNum:
                return new string[]{
                    AppData.LT("<0>个设施设施", scr[1]),
                    MakeCurrentValueText(apdat_.map_.facilities_.Size())
                };

            case Script.Type.FloorAddNum:
                return new string[]{
                    AppData.LT("<0>F分的阶层做成", scr[1]),
                    MakeCurrentValueText(apdat_.map_.GetFloorAddCount())
                };

            case Script.Type.Coin:
                return new string[]{
                    AppData.LT("硬币收集<0>枚", scr[1]),
                    MakeCurrentValueText(apdat_.sysSave_.ints[(int)SystemData.INT.Coin])
                };

            case Script.Type.Point:
                return new string[]{
                    AppData.LT("<pic=lamp>收集<0>Pt", scr[1]),
                    MakeCurrentValueText(apdat_.GetPoint())
                };

            // Both the target and the current count are shown plus one. Example: scr[1] of 2 with
            // no added platforms shows a target of 3 and a current value of 1.
            case Script.Type.PlatformAddNum:
                return new string[]{
                    AppData.LT("站点有<0>个", scr[1] + 1),
                    MakeCurrentValueText(apdat_.map_.GetAddPlatformCount() + 1)
                };

            case Script.Type.FloorAreaAddNum:
                return new string[]{
                    AppData.LT("候车厅制作<0>回", scr[1]),
                    MakeCurrentValueText(apdat_.map_.GetAddFloorAreaCount())
                };

            case Script.Type.ExpandNum:
                return new string[]{
                    AppData.LT("ﾎ站点的候车厅延长<0>回", scr[1]),
                    MakeCurrentValueText(apdat_.map_.GetExpandCount())
                };

            // Floor conditions pass a fixed template argument and have no current value, so the
            // second string is empty.
            case Script.Type.AddUpperFloor:
                return new string[]{
                    AppData.LT("地上2階に建設", 2),
                    ""
                };

            case Script.Type.AddUnderGround:
                return new string[]{
                    AppData.LT("地下1階に建設", 1),
                    ""
                };

            case Script.Type.CustomerMaxLevel:
                return new string[]{
                    AppData.LT("客人的Lv为<0>", scr[1]),
                    MakeCurrentValueText(apdat_.GetCustomerMaxLevel())
                };

            case Script.Type.FoundResearcherNum:
                return new string[]{
                    AppData.LT("研究员发现<0>人", scr[1]),
                    MakeCurrentValueText(apdat_.sysSave_.ints[(int)SystemData.INT.FoundResearcherNum])
                };

            case Script.Type.FoundBuildingNum:
                return new string[]{
                    AppData.LT("设施发现<0>个", scr[1]),
                    MakeCurrentValueText(apdat_.sysSave_.ints[(int)SystemData.INT.FoundBuildingNum])
                };

            case Script.Type.MoveNum:
                return new string[]{
                    AppData.LT("<0>人移居城镇", scr[1]),
                    MakeCurrentValueText(apdat_.CountResidents())
                };

            case Script.Type.TotalExitNum:
                return new string[]{
                    AppData.LT("<0>人检票离开", scr[1]),
                    MakeCurrentValueText(apdat_.save_.ints[(int)SaveData.INT.ExitPeopleNum])
                };

            case Script.Type.TotalProperty:
                return new string[]{
                    AppData.LT("城镇合计财产<0>万达成", scr[1]),
                    MakeCurrentValueText(apdat_.TotalProperty())
                };

            // RouteSet shows the name of route scr[1] and has no current value.
            case Script.Type.RouteSet:
                return new string[]{
                    AppData.LT("路线 <0>链接", apdat_.routeData_[scr[1]].name_),
                    ""
                };

            // scr[1] indexes AppData.mapList_ for both the map name and GetMapRank, and scr[2] is
            // the rank shown in the condition.
            case Script.Type.Ranking:
                return new string[]{
                    AppData.LT("<0>年间<1>位达成 ", apdat_.mapList_[scr[1]].name_ + "\t" + scr[2]),
                    MakeCurrentValueText(apdat_.GetMapRank(scr[1]))
                };

            // scr[1] indexes chipModels_ for both the name and buildCount_, and scr[2] is the
            // required count.
            case Script.Type.Build:
                return new string[]{
                    AppData.LT("<0><1>个设置", apdat_.chipModels_[scr[1]].name_ + "\t" + scr[2]),
                    MakeCurrentValueText(apdat_.chipModels_[scr[1]].buildCount_)
                };

            // Unknown types still yield two strings, so callers can always read both elements.
            default:
                return new string[]{ "", "" };

            }
        }

        /// <summary>
        /// システムセーブデータに書かれている数値を文字列にしたものを返す。
        /// </summary>
        /// <param name="value">数値</param>
        /// <returns>文字列</returns>
        private string MakeCurrentValueText(int value) {
            // Every current value passes through this one call, so changing its format changes all
            // condition rows at once.
            return AppData.LT("", value);
        }

        /// <summary>
        /// 開放されている研究のリストを返す。
        /// </summary>
        /// <param name="type">研究タイプ。</param>
        /// <returns>配列。</returns>
        public Vector<ResearchData> GetUnlockedResearchList(int type) {
            // Returns the live list, not a copy. UpdateResearchList clears and refills it, and
            // UnlockResearch and StartResearch edit it.
            return unlockedResearchList_[type];
        }

        /// <summary>
        /// 開放前の研究のリストを返す。
        /// </summary>
        /// <param name="type">研究タイプ。</param>
        /// <returns>配列。</returns>
        public Vector<ResearchData> GetLockedResearchList(int type) {
            // Also returns the live list; MakeTermTexts(int) indexes it in the same order.
            return lockedResearchList_[type];
        }

        /// <summary>
        /// 研究者をスロットに割り当てる。
        /// </summary>
        /// <param name="index">スロット番号。</param>
        /// <param name="characterIndex">搭乗させるキャラクター番号。</param>
        public void AddResearcher(int index, int characterIndex) {
            // The index is checked against the slot array with Lib.CheckLength. An occupied slot
            // is left as it is, so replacing a researcher has to go through ChangeResearcher.
            if (!Lib.CheckLength(researcherSlots_, index)) return;
            if (researcherSlots_[index] != null) return;

            Researcher r = new Researcher(characterIndex);
            // The character is marked Stay while it holds a slot; RemoveResearcher sets it back to
            // Unemploy.
            r.GetCharacter().state_ = (int)Character.State.Stay;
            researcherSlots_[index] = r;

            // Effects are recomputed from scratch, so the new researcher's skill applies at once.
            UpdateSkillValues();
        }

        /// <summary>
        /// 研究者を、別の研究者に変更する。
        /// </summary>
        /// <param name="index">スロット番号。</param>
        /// <param name="characterIndex">搭乗させるキャラクター番号。</param>
        public void ChangeResearcher(int index, int characterIndex) {
            if (!Lib.CheckLength(researcherSlots_, index)) return;
            // Removal has to come first because AddResearcher ignores an occupied slot. If the
            // slot is empty, RemoveResearcher does nothing. Skill values are recomputed by each of
            // the two calls.
            RemoveResearcher(index);
            AddResearcher(index, characterIndex);
        }

        /// <summary>
        /// 研究者をスロットから外す。
        /// </summary>
        /// <param name="index">スロット番号。</param>
        public void RemoveResearcher(int index) {
            if (!Lib.CheckLength(researcherSlots_, index)) return;
            Researcher r = researcherSlots_[index];
            if (r == null) return;
            Character c = r.GetCharacter();
            // The character returns to the unemployed state and is flagged newEmploy_.
            c.state_ = (int)Character.State.Unemploy;
            c.newEmploy_ = true;
            researcherSlots_[index] = null;

            UpdateSkillValues();
        }

        /// <summary>
        /// 研究開発を開始させる。
        /// </summary>
        /// <param name="researcherIndex">研究者スロットの配列番号。</param>
        /// <param name="researchDataId">研究データ番号。</param>
        public void StartResearch(int researcherIndex, int researchDataId) {
            // スロットの入力値をチェック
            if (!Lib.CheckLength(researcherSlots_, researcherIndex)) return;

            // 研究者スロットを取得
            Researcher r = researcherSlots_[researcherIndex];

            // 無人スロットか、動作中(研究中)スロットの場合、無視。
            if (r == null || r.IsRunning()) return;

            // Researcher.StartResearch reads the current speed rate and delay-down rate from this
            // manager. The remaining time is therefore fixed by the researchers seated at the
            // moment the research starts.
            r.StartResearch(researchDataId);

            // 研究中へステータス変更。
            ResearchData rd = apdat_.researchData_[researchDataId];
            // The Under state keeps UpdateResearchList from listing this research again.
            rd.state_ = (int)ResearchData.State.Under;

            // アンロックリストから削除。
            unlockedResearchList_[rd.type_].Remove(rd);
        }

        /// <summary>
        /// 実行している研究データを進行させる。
        /// 研究終了する場合、ポップアップを使用して 結果を表示する。
        /// </summary>
        /// <param name="progressTime">進行する時間。</param>
        public void ProgressAllResearches(int progressTime) {
            // Empty slots and slots whose remaining time is 0 or less are skipped.
            foreach (Researcher researcher in researcherSlots_) {

                if (researcher == null || !researcher.IsRunning()) continue;

                researcher.ProgressResearch(progressTime);
                // Completion is checked before delay, so a step that reaches zero completes the
                // research even if it also crossed the delay point.
                if (researcher.GetRemainingTime() <= 0) {
                    CompleteResearch(researcher);
                } else if (researcher.GetDelayTimingRatio() > -1 &&
                        researcher.GetProgressRatio() >= researcher.GetDelayTimingRatio()) {
                    // A delay timing ratio of -1 means no delay. DelayResearch sets the ratio to
                    // -1, so each run is delayed at most once. Example: a ratio of 50 triggers on
                    // the first step where GetProgressRatio reaches 50.
                    DelayResearch(researcher);
                }
            }
        }

        public void CompleteResearch(int researcherId) {
            // Indexes the slot array directly, so the index must name an occupied slot.
            CompleteResearch(researcherSlots_[researcherId]);
        }

        /// <summary>
        /// 研究を完了させる。
        /// </summary>
        /// <param name="researcher">完了させる研究者。</param>
        public void CompleteResearch(Researcher researcher) {
            // Researcher.CompleteResearch clears the remaining time but keeps the research index.
            // This lets GetResearch below and AddCompleteMailPopup still reach the finished
            // research.
            researcher.CompleteResearch();

            ResearchData researchData = researcher.GetResearch();
            // The Complete state keeps UpdateResearchList from listing this research again.
            researchData.state_ = (int)ResearchData.State.Complete;

            // 研究メールを削除する。
            MailManager.RemoveResearchMail(1, researcher);

            // 完了メールポップアップを作成する。
            AddCompleteMailPopup(researcher);

            // 研究が完了した際のイベント
            apdat_.ExecEvent((int)Event.Timing.ResearchEnd);
        }

        /// <summary>
        /// 研究を遅延させる。
        /// </summary>
        public void DelayResearch(Researcher researcher) {
            // Adds the research's delay period to the remaining time before the popup is built.
            researcher.DelayResearch();

            // 遅延メールポップアップを作成する。
            AddDelayMailPopup(researcher);
        }

        /// <summary>
        /// 研究の遅延を回復させる。
        /// </summary>
        /// <param name="researcher"></param>
        public void RecoverDelay(Researcher researcher) {
            // Only the researcher's timer changes; no popup or list update follows.
            researcher.RecoverDelay();
        }

        /// <summary>
        /// 研究完了メールを、研究者スロットに溜まっているポップアップの型に追加する。
        /// </summary>
        /// <param name="researcher">メッセージ引数を取得するのに必要な研究者。</param>
        private void AddCompleteMailPopup(Researcher researcher) {
            ResearchData researchData = researcher.GetResearch();

            // メールを取得する。
            int mailIndex = Lib.Choose(researcher.BigSuccessful(),
                    researchData.bigSuccessMail_,
                    researchData.successMail_);
            // Lib.Choose picks bigSuccessMail_ or successMail_ according to BigSuccessful(), and
            // the result indexes AppData.mailData_. The popup payload carries both the mail and
            // the research data.
            MailData mailData = apdat_.mailData_[mailIndex];

            // メッセージ引数を取得する。
            string messageArgs = GetMailMessageArgs(researchData);

            // メールビューのCompleteポップアップを生成する。
            PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail,
                    researcher.GetCharacter().id_, // ID
                    mailData.popup_, // ポップアップデータ
                    false, // 選択肢の配置方向。省略可。
                    messageArgs, // メッセージ引数
                    new object[]{ mailData, researchData });
        }

        /// <summary>
        /// 研究遅延メールを、研究者スロットに溜まっているポップアップの型に追加する。
        /// </summary>
        /// <param name="researcher">メッセージ引数を取得するのに必要な研究者。</param>
        private void AddDelayMailPopup(Researcher researcher) {
            // The delay popup passes the research name and its delayPeriodHour_, joined by a tab
            // as two message arguments. Its payload is built like the completion popup's.
            ResearchData researchData = researcher.GetResearch();

            // メールを取得する。
            MailData mailData = apdat_.mailData_[researchData.delaydMail_];

            // メッセージ引数を取得する。
            string messageArgs = researchData.name_ + "\t" + researchData.delayPeriodHour_;

            // メールビューのDelayポップアップを生成する。
            PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail,
                    researcher.GetCharacter().id_, // ID
                    mailData.popup_, // ポップアップデータ
                    false, // 選択肢の配置方向。省略可。
                    messageArgs, // メッセージ引数
                    new object[]{ mailData, researchData });
        }

        /// <summary>
        /// メール「完成」用のメッセージ引数を取得する。
        /// </summary>
        /// <param name="research">研究データ。</param>
        /// <returns>メールメッセージに渡す　第一引数の値</returns>
        private string GetMailMessageArgs(ResearchData research) {
            // The argument depends on type_: Device and Car look up a model name by dataId_,
            // Research uses the first results_ entry, and any other type gives an empty string.
            switch (research.type_) {
            case (int)ResearchData.Type.Device:
                ChipModel chipModel = apdat_.chipModels_[research.dataId_];
                return chipModel.name_;

            case (int)ResearchData.Type.Car:
                CarModel carModel = apdat_.carModels_[research.dataId_];
                return carModel.name_;

            case (int)ResearchData.Type.Research:
                return research.results_[0];

            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// 指定したリストにあるデータの個数を返す。
        /// </summary>
        /// <param name="type">研究タイプ。</param>
        /// <returns>データの個数。</returns>
        public int GetNumUnlockedResearchOf(int type) {
            return unlockedResearchList_[type].Size();
        }

        /// <summary>
        /// 研究者スロットの配列番号を入力する。
        /// 存在していない場合、null を返す。
        /// </summary>
        /// <param name="slotIndex">研究者スロットの配列番号。</param>
        /// <returns>研究者データ</returns>
        public Researcher GetResearcher(int slotIndex) {
            // Returns null both for an index outside the slot array and for an empty slot.
            if (!Lib.CheckLength(researcherSlots_, slotIndex)) return null;
            return researcherSlots_[slotIndex];
        }

        /// <summary>
        /// 研究者から キャラクターデータ番号検索して、見つかったら その研究者を返す。
        /// </summary>
        /// <param name="charaDataId"></param>
        /// <returns></returns>
        public Researcher SearchResearcher(int charaDataId) {
            // Returns the first seated researcher whose character id_ matches, or null if there is
            // none.
            foreach (Researcher researcher in researcherSlots_) {
                if (researcher != null && researcher.GetCharacter().id_ == charaDataId) return researcher;
            }
            return null;
        }

        /// <summary>
        /// 現在、開放している研究スロットの数。
        /// </summary>
        /// <returns>研究スロット数。</returns>
        public int GetOpenSlotsNum() {
            // The open slot count is kept in the system save data, not in researcherSlots_, whose
            // length does not follow it.
            return apdat_.sysSave_.ints[(int)SystemData.INT.PowderNum];
        }

        /// <summary>
        /// 研究スロットを開放するために必要なコインの数。
        /// </summary>
        /// <returns>コインの数。</returns>
        public int GetOpenSlotCoinCost() {
            // Example: with 2 open slots the next one costs 50 coins; with 3 it costs 75.
            return GetOpenSlotsNum() * 25;
        }

        /// <summary>
        /// 研究スロットを開放する。
        /// </summary>
        public void AddSlot() {
            // The stored count goes up by one, capped at MAX_RESEARCHER_SLOT, so a call at 10
            // leaves it at 10. No coins are deducted here.
            int max = MAX_RESEARCHER_SLOT;
            apdat_.sysSave_.ints[(int)SystemData.INT.PowderNum]
                    = AppData.ClampMax(apdat_.sysSave_.ints[(int)SystemData.INT.PowderNum] + 1, max);
        }

        private int GetMaxOpenSlotsNum() {
            return 8;
        }

        /// <summary>
        /// 待機時間計算を行うスキル効果を初期化する。
        /// </summary>
        private void InitSkillValues() {
            // Every field an updater writes goes back to neutral: rates to 100, and accumulators
            // such as extraSpeedRate_ and delayDownRate_ to 0. Without this reset, the updaters
            // that add would stack on each recompute.
            foreach (var model in apdat_.chipModels_) {
                if (model == null) continue;
                model.extraSpeedRate_ = 0;
                model.skillTurnover_ = 100;
                model.animSpeedRate_ = 100;
                model.InitSkillParams();
            }
            foreach (var character in apdat_.characters_) {
                character.moveSpeed_ = 100;
                character.satisfactionRate_ = 100;
                character.hpRate_ = 100;
                character.moneyRate_ = 100;
                character.fareRate_ = 100;
            }
            foreach (var carModel in apdat_.carModels_) {
                carModel.speedRate_ = 100;
                carModel.capacityRate_ = 100;
            }
            // Cost rates are reset through apdat_.game_, because UpdateCostDown writes into its
            // costRates_.
            apdat_.game_.InitCostRates();
            delayDownRate_ = 0;
            Lib.InitArray(researchSpeedRates_, 100);
        }

        /// <summary>
        /// 研究に応じて、スキル効果を現在のレベルを反映させて再計算(更新)する。
        /// </summary>
        public void UpdateSkillValues() {
            // 一旦、効果値を初期化する
            InitSkillValues();

            // 採用中の研究者スロットを抽出する
            var researchers = researcherSlots_.Where(r => (r != null)).ToList();

            // 効果値を算出する
            foreach (var r in researchers) {

                // 効果値の種類を取得する
                var skill = r.GetSkill();
                // Each occupied slot applies its skill in slot order. Updaters that assign
                // overwrite, so for two researchers on the same target the later slot wins (120
                // then 130 leaves 130). Updaters that add, such as delay-down, sum (10 and 15 give
                // 25). ModelLevelUp does nothing here; Researcher.AddExp applies it on level up.
                var type = skill.type_;
                if (type == (int)Skill.Effect.ResearchSpeedUp) {  // 研究速度 ---------------------------
                    UpdateResearchSpeedRate(r);
                } else if (type == (int)Skill.Effect.ItemGetAreaAdd) {   // 窓口速度 ---------------------------
                    UpdateWicketSpeedUp(r);
                } else if (type == (int)Skill.Effect.ItemTakeSpeedUp) {  // 携帯機器速度 -------------------------
                    UpdateMobileEquipmentSpeed(r);
                } else if (type == (int)Skill.Effect.ResearchPenaltyDown) {  // 遅延率減少 ---------------------------
                    UpdateDelayRateDown(r);
                } else if (type == (int)Skill.Effect.CustomerMoveSpeedUp) {  // 乗客移動速度 --------------------------
                    UpdateCustomersMoveSpeed(r);
                } else if (type == (int)Skill.Effect.CustomerMoveAreaAdd) {  // 乗客移動エリア ---------------------------
                    UpdateCustomersMoveArea(r);
                } else if (type == (int)Skill.Effect.RouteChange) {   // 路線変更 -------------------------
                    UpdateChangeRoute(r);
                } else if (type == (int)Skill.Effect.CustomerSatisfactionUp) {  // 乗客満足度 -------------------------
                    UpdateSatisfactionUp(r);
                } else if (type == (int)Skill.Effect.CostDown) {  // 施設費用 ----------------------
                    UpdateCostDown(r);
                } else if (type == (int)Skill.Effect.ChipModelParam) { // 機器パラメータ--------------------------
                    UpdateChipModelParam(r);
                } else if (type == (int)Skill.Effect.SpeedModelRankUp) {  // 車両速度ランク -------------------
                    UpdateCarModelSpeedUp(r);
                } else if (type == (int)Skill.Effect.CapacityModelRankUp) {  // 車両容量ランク -------------------
                    UpdateCarModelCapacityUp(r);
                } else if (type == (int)Skill.Effect.ModelLevelUp) {
                }
            }
        }

        /// <summary>
        /// 研究開発速度の効果値を更新する。
        /// </summary>
        /// <param name="researcher">研究者。</param>
        private void UpdateResearchSpeedRate(Researcher researcher) {
            // targets_[0] is the research type, and the value becomes that type's speed rate in
            // percent. Example: 125 turns a period of 1000 time units into 1000 * 100 / 125 = 800
            // at StartResearch. Rates must stay above zero because Researcher divides by them.
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            int researchType = skill.targets_[0];
            researchSpeedRates_[researchType] = effect;
        }

        /// <summary>
        /// 窓口速度の効果値を更新する。
        /// </summary>
        private void UpdateWicketSpeedUp(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            // targets_ holds chip model ids, and -1 entries are skipped.
            foreach (int chipModelDataId in skill.targets_) {
                if (chipModelDataId == -1) continue;
                apdat_.chipModels_[chipModelDataId].animSpeedRate_ = effect;
            }
        }


        /// <summary>
        /// 携帯機器速度の効果値を更新する。
        /// </summary>
        private void UpdateMobileEquipmentSpeed(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            foreach (int chipModelDataId in skill.targets_) {
                if (chipModelDataId == -1) continue;
                // Adds the effect's offset from 100, so 120 adds 20, and two such researchers add
                // 40 to the 0 set by InitSkillValues.
                apdat_.chipModels_[chipModelDataId].extraSpeedRate_ += effect - 100;
            }
        }

        /// <summary>
        /// 遅延率減少の効果値を更新する。
        /// </summary>
        private void UpdateDelayRateDown(Researcher researcher) {
            int effect = researcher.GetSkillValue();
            // Summed over all researchers. Researcher.StartResearch uses 100 minus this sum,
            // floored at 0: a delayRatio_ of 40 with a sum of 25 becomes 40 * 75 / 100 = 30.
            delayDownRate_ += effect;
        }

        /// <summary>
        /// ターゲットにしたお客を リストにして返す。
        /// </summary>
        /// <param name="skill">対象とする お客(Character)のスキルデータ。</param>
        /// <returns>Vector型の配列。</returns>
        private Vector<Character> GetTargetCharacters(SkillData skill) {
            Vector<Character> characters = new Vector<Character>();
            // targets_[0] is the generation and targets_[1] the gender, and -1 in either matches
            // every value. Example: generation -1 and gender 1 select every character whose
            // gender_ is 1.
            int generation = skill.targets_[0], gender = skill.targets_[1];
            if (gender == -1) {
                foreach (Character c in apdat_.characters_) {
                    if (generation == -1 || c.generation_ == generation) {
                        characters.Add(c);
                    }
                }

            } else if(generation == -1) {
                foreach (Character c in apdat_.characters_) {
                    if (c.gender_ == gender) {
                        characters.Add(c);
                    }
                }

            } else {
                foreach (Character c in apdat_.characters_) {
                    if (c.generation_ == generation && c.gender_ == gender) {
                        characters.Add(c);
                    }
                }
            }
            return characters;
        }

        /// <summary>
        /// 乗客移動速度の効果値を更新する。
        /// </summary>
        private void UpdateCustomersMoveSpeed(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            Vector<Character> chars = GetTargetCharacters(skill);
            foreach (Character c in chars) {
                c.moveSpeed_ = effect;
            }
        }

        /// <summary>
        /// 乗客移動エリアの効果値を更新する。
        /// </summary>
        private void UpdateCustomersMoveArea(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            Vector<Character> chars = GetTargetCharacters(skill);
            foreach (Character c in chars) {
                // The one value sets both hpRate_ and moneyRate_.
                c.hpRate_ = effect;
                c.moneyRate_ = effect;
            }
        }

        /// <summary>
        /// 路線変更の効果値を更新する。
        /// </summary>
        private void UpdateChangeRoute(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            Vector<Character> chars = GetTargetCharacters(skill);
            foreach (Character c in chars) {
                // Here the value is an offset: an effect of 20 gives a fareRate_ of 120.
                c.fareRate_ = 100 + effect;
            }
        }

        /// <summary>
        /// 乗客満足度の効果値を更新する。
        /// </summary>
        private void UpdateSatisfactionUp(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            Vector<Character> chars = GetTargetCharacters(skill);
            foreach (Character c in chars) {
                c.satisfactionRate_ = effect;
            }
        }

        /// <summary>
        /// 施設費用の効果値を更新する。
        /// </summary>
        private void UpdateCostDown(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            // targets_[0] indexes apdat_.game_.costRates_.
            int buildType = skill.targets_[0];
            apdat_.game_.costRates_[buildType] = effect;
        }


        /// <summary>
        /// 機器パラメータの効果値を更新する。
        /// </summary>
        private void UpdateChipModelParam(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            // targets_[0] filters chip models by attribute_, with -1 matching all, and targets_[1]
            // picks the parameter. Turnover is assigned, while other parameters add onto
            // skillParams_, which InitSkillParams resets first.
            int targetAttr = skill.targets_[0];
            int paramIndex = skill.targets_[1];
            foreach (ChipModel model in apdat_.chipModels_) {
                if (model == null) continue;
                if (targetAttr != -1 && model.attribute_ != targetAttr) continue;
                if (paramIndex == (int)ChipModel.PARAM.Turnover) {
                    model.skillTurnover_ = effect;
                } else {
                    model.skillParams_[paramIndex] += effect;
                }
            }
        }

        /// <summary>
        /// 車両スピードランクの効果値を更新する。
        /// </summary>
        private void UpdateCarModelSpeedUp(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            int typeId = skill.targets_[0];
            foreach (CarModel carModel in apdat_.carModels_) {
                // A typeId of -1 applies to every car model.
                if (typeId != -1 && carModel.type_ != typeId) continue;
                carModel.speedRate_ = effect;
            }
        }

        /// <summary>
        /// 車両キャパランクの効果値を更新する。
        /// </summary>
        private void UpdateCarModelCapacityUp(Researcher researcher) {
            SkillData skill = researcher.GetSkill();
            int effect = researcher.GetSkillValue();
            int typeId = skill.targets_[0];
            foreach (CarModel carModel in apdat_.carModels_) {
                if (typeId != -1 && carModel.type_ != typeId) continue;
                carModel.capacityRate_ = effect;
            }
        }

        /// <summary>
        /// 明細ビューの月会計レコードに「給料」項目を追加する。
        /// </summary>
        public void PaySalary() {
            // The same total is subtracted from the money and logged as a monthly Staff expense.
            int totalSalary = TotalSalary();
            apdat_.SubMoney(totalSalary, true);
            BalanceRecordManager.GetInstance().AddExpense(BalanceRecordPeriod.Monthly, // 月会計
                    BalanceRecordType.Staff, // 研究員給与
                    totalSalary);
        }

        /// <summary>
        /// 研究者、全員の給料額を計算し、それを合計した額を返す。
        /// </summary>
        /// <returns>給料額。</returns>
        public int TotalSalary() {
            // Empty slots add nothing, so with no researchers the salary is 0.
            int sum = 0;
            for (int i = 0; i < researcherSlots_.Length; i++) {
                Researcher researcher = researcherSlots_[i];
                if (researcher == null) continue;
                sum += researcher.GetSalary();
            }
            return sum;
        }

        /// <summary>
        /// 遅延減少率を取得する。
        /// </summary>
        /// <returns>遅延減少率。</returns>
        public int GetDelayDownRate() {
            return delayDownRate_;
        }

        /// <summary>
        /// 研究タイプ毎の研究速度比率を返す。
        /// </summary>
        /// <param name="type">研究タイプ</param>
        /// <returns>研究速度比率(%)</returns>
        public int GetResearchSpeedRate(int type) {
            // type indexes the three-entry rate array; types with no speed-up researcher stay at
            // 100.
            return researchSpeedRates_[type];
        }

        public void Serialize(OutputStream stream) {
            // Format: the slot count, then for each slot a boolean presence flag followed by the
            // researcher's own data when the flag is true, then a trailing int 0. Deserialize
            // reads in exactly this order.
            kairo.unity.util.StreamUtil.WriteInt(stream, researcherSlots_.Length);
            foreach (var researcher in researcherSlots_) {
                if (researcher == null) {
                    kairo.unity.util.StreamUtil.WriteBoolean(stream, false);
                    continue;
                } else {
                    kairo.unity.util.StreamUtil.WriteBoolean(stream, true);
                    researcher.Serialize(stream);
                }
            }
            kairo.unity.util.StreamUtil.WriteInt(stream, 0); // _dummy
        }

        public void Deserialize(InputStream stream) {
            int researcherSlotsSize = kairo.unity.util.StreamUtil.ReadInt(stream);
            // The slot array takes the stored length, replacing the one made by Init; absent slots
            // stay null.
            researcherSlots_ = new Researcher[researcherSlotsSize];
            for (int i = 0; i < researcherSlotsSize; i++) {
                if (kairo.unity.util.StreamUtil.ReadBoolean(stream)) {
                    Researcher researcher = new Researcher();
                    researcher.Deserialize(stream);
                    researcherSlots_[i] = researcher;
                }
            }

            // The trailing int is read and discarded to stay aligned with Serialize.
            kairo.unity.util.StreamUtil.ReadInt(stream); // _dummy
        }
    }
}
