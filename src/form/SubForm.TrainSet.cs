/*
 * Implements the train-set screens of SubForm: a composition editor, a dialog that confirms
 * swapping one car, a list for placing a set on a platform and a route list. Each screen has an
 * Init, Update and Draw method. Init fills ary1_ and builds a ScrollList, Update reads keys once
 * per frame and returns the result of Push or Pop, and Draw renders from those same fields. The
 * editor pushes the confirmation form with its own ary1_ Vector, then reads the dialog's result_,
 * value4_ and value6_ on a later update. Stock changes made while editing are logged in ary4_ so
 * they can be undone before the set is committed to TrainManager.
 */
namespace form
{
	using System;
	using System.Collections.Generic;
	using ext.util;
	using data;
	using game;
	using main;
	using kairo.unity.form;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using java.util;
	using surface;
	
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Builds the editor state. ary1_ holds the cars being edited, plus one trailing dummy slot
		/// while there is room. ary2_ holds the car models that can be picked. ary4_ is the undo
		/// log, and array1_ holds an affinity value for each model id.
		/// </summary>
		private void InitTrainSet()
		{
			Map map = apdat_.maps_[0];
			// value2_ is the largest number of cars a set may have on this map. The slot logic in
			// UpdateTrainSet and DrawTrainSet compares ary1_.Size() against it.
			value2_ = map.GetMapData().carNumMax_;

			value3_ = 0;

			TrainManager trainManager = TrainManager.GetInstance();

			this.ary1_ = new Vector();
			// value1_ is the key passed to GetTrainSet. A null result means a new set is being
			// composed.
			trainSet_ = trainManager.GetTrainSet(value1_);
			if (trainSet_ != null)
			{
				var cars = trainSet_.ToArray();
				foreach (var c in cars)
				{
					ary1_.Add(c);
				}
			}
			// The dummy model is the empty slot a new car can be placed into. It is added only
			// while the set is below the car limit, so a full set has no empty slot.
			if (ary1_.Size() < value2_)
			{
				this.ary1_.Add(apdat_.carModels_[CarModel.IdDummy]);
			}

			map_ = apdat_.maps_[0];
			this.ary2_ = new Vector();
			foreach (var t in apdat_.carModels_)
			{
				// 対象外の列車編成モデルはスキップ
				if (t.Check(1)) continue;

				// The picker lists only models that pass Check(1) as false and have a state_ other
				// than 0.
				if (t.state_ == 0) continue;

				ary2_.Add(t);
			}
			this.ary4_ = new Vector();

			int pn = trainSet_ == null ? -1 : trainSet_.platformNo_;
			var ids = new int[apdat_.carModels_.Length];
			for (int i = 0; i < ids.Length; i++) { ids[i] = apdat_.carModels_[i].id_; }
			// The result is indexed by model id (array1_[cm.id_] in DrawTrainSet), so every model
			// id must be a valid index into it.
			array1_ = apdat_.GetGroundUnderAffinities(ids, pn);

			// Selection starts on the last entry, which is the empty slot when one exists.
			select_ = ary1_.Size() - 1;
			// value3_ is the index of the first of the four cars shown. Setting it to select_ - 3,
			// clamped at 0, keeps the selection inside the view. Example: 5 entries gives select_
			// = 4 and value3_ = 1, so cars 1 to 4 are visible.
			value3_  = AppData.ClampMin(select_ - 4 + 1, 0);

			var retPy = 1;
			
			var modelListSize = ary2_.Size();
			scrollList_ = new ScrollList(4, retPy, modelListSize, modelListSize, 51, 0, 0xC0000, 1, true)
				.SetOrientation(1)
				.SetElementSize(50, 51)
				.SetScrollBarOffset(1)
				.SetListAreaWidthMax(175)
				.SetListAreaOffsetY(-14)
				.SetListAreaHeightMax(65);
			
			ScrollListElementRender = CarBoxListRender;
			
			apdat_.ExecEvent(49, null, string.Empty, -1);
		}

		/// <summary>
		/// Runs one frame of the editor. In order, it handles any dialog that just closed, updates
		/// the picker list, handles scrolling with Left/Right, and then handles confirm, commit,
		/// remove, the view toggle and revert.
		/// </summary>
		private bool UpdateTrainSet()
		{
			apdat_.resCom_.seb[65].Frame();

			int size = ary1_.Size();
			// maxCarPageMax is the number of valid values for value3_. Example: 6 entries gives 3
			// values (0 to 2) for a four-car view. Scrolling is enabled only when there are more
			// than 4 entries.
			int maxCarPageMax = size - 4 + 1;
			bool isScrollBarUse = size > 4;

			if (dialog_ != null)
			{
				SubForm dialog = dialog_;
				// dialog_ is cleared before the result is read, so each closed dialog is handled
				// exactly once.
				dialog_ = null;

				if (dialog.dialogId_ == DLGID_TRAIN_SET_CONFIRM)
				{
					if (dialog.result_ == 0)
					{
						// cm1 is read before SetElementAt overwrites the slot, so it holds the
						// model being replaced.
						CarModel cm1 = ary1_.ElementAt(select_) as CarModel;
						CarModel cm2 = ary2_.ElementAt(select2_) as CarModel;
						ary1_.SetElementAt(cm2, select_);

						if (cm2.id_ != cm1.id_)
						{
							// The replaced model returns to stock and the new one is taken from
							// it. A purchase made in the dialog has already added the unit that
							// SubStock removes here.
							cm1.AddStock(1);
							cm2.SubStock(1);

							// Log entry layout is {new id, old id, amount paid, currency}. Revert
							// and removal read the same layout.
							this.ary4_.Add(new int[]{ cm2.id_, cm1.id_, dialog.value4_, dialog.value6_ });
						}

						// Filling the trailing empty slot while still under the limit opens a new
						// empty slot after it. The selection moves onto the new slot, and the view
						// scrolls by one without going past its last valid offset.
						if (select_ == ary1_.Size() - 1 && ary1_.Size() < value2_)
						{
							this.ary1_.Add(apdat_.carModels_[CarModel.IdDummy]);

							this.select_ = ary1_.Size() - 1;

							size = ary1_.Size();
							maxCarPageMax = size - 4 + 1;
							isScrollBarUse = size > 4;

							if (isScrollBarUse)
							{
								value3_++;
								if (value3_ >= maxCarPageMax) { value3_ = maxCarPageMax - 1; }
							}
						}
					}
				}
				else if (dialog.dialogId_ == 96)
				{
					// Revert is confirmed. Each logged change is undone in insertion order. The
					// new model goes back to stock and the old model is taken out again.
					if (dialog.result_ == 1)
					{
						foreach (int[] dat in ary4_)
						{
							int before = dat[0];
							int after = dat[1];
							int value4 = dat[2];
							int value6 = dat[3];
							CarModel beforeModel = (before != -1) ? apdat_.carModels_[before] : null;
							CarModel afterModel = (after != -1) ? apdat_.carModels_[after] : null;
							if (beforeModel != null) { beforeModel.AddStock(1); }
							if (afterModel != null) { afterModel.SubStock(1); }
							// For a purchased car the price is refunded in the currency that was
							// recorded, 1 for money and 2 for coins. The extra SubStock then
							// removes the unit the purchase added.
							if (value4 > 0)
							{
								if (value6 == 1)
								{
									apdat_.AddMoney(value4, false);
								}
								else if (value6 == 2)
								{
									apdat_.AddCoin(value4);
								}
								if (beforeModel != null) { beforeModel.SubStock(1); }
							}
						}
						// Only the log and stock are undone here. trainSet_ is written only by the
						// commit path, so leaving without committing keeps the stored set as it
						// was.
						ary4_.RemoveAllElements();
	
						return Pop();
					}
				}
			}

			apdat_.resCom_.seb[107].Frame();

			scrollList_.Update(true);

			if (isScrollBarUse)
			{
				// Selection and view move together. Example with 6 entries (maxCarPageMax 3):
				// pressing Right from select_ 5, value3_ 2 pushes value3_ to 3 and select_ to 6,
				// so both wrap to 0. Pressing Right from select_ 3, value3_ 2 clamps value3_ back
				// to 2 and gives select_ 4.
				if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
				{
					value3_++;
					this.select_++;
					if (value3_ >= maxCarPageMax)
					{
						if (select_ >= size)
						{
							value3_ = 0;
							this.select_ = 0;
						}
						else
						{
							value3_ = maxCarPageMax - 1;
						}
					}
				}
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					value3_--;
					this.select_--;
					// Mirrors the Right case. Stepping before the first car wraps to the last car
					// with the view at its last offset. Otherwise the view stays clamped at 0.
					if (value3_ < 0)
					{
						if (select_ < 0)
						{
							value3_ = maxCarPageMax - 1;
							this.select_ = size - 1;
						}
						else
						{
							value3_ = 0;
						}
					}
				}
			}

			// Confirm opens the swap dialog for the car in slot select_ and the model highlighted
			// in the picker (select2_). The dialog receives the same ary1_ Vector instance.
			if (canvas_.CheckKeyPulse(CR))
			{
				CarModel cm1 = ary1_.ElementAt(select_) as CarModel;
				CarModel cm2 = ary2_.ElementAt(select2_) as CarModel;

				//同じ設定だったら反応しない
				if (cm2.id_ == cm1.id_) return true;

				// Choosing a model clears its new_ flag, even if the swap is cancelled later.
				cm2.new_ = false;
				dialog_ = CreateTrainSetConfirm(cm1.id_, cm2.id_, value2_, ary1_, select_, trainSet_);
				dialog_.dialogId_ = DLGID_TRAIN_SET_CONFIRM;

				return base.Push(dialog_);
			}

			// Commit. A set made only of the empty slot deletes the existing train set, or simply
			// closes the editor if the set was never created.
			if (canvas_.CheckKeyPulse(Canvas.KEY_USER1))
			{
				TrainManager trainManager = TrainManager.GetInstance();

				apdat_.ExecEvent(51, null, string.Empty, -1);

				if (ary1_.Size() == 1 &&
				    ((CarModel)ary1_.FirstElement()).id_ == CarModel.IdDummy)
				{
					if (trainSet_ == null)
					{
						return Pop();
					}
					else
					{
						trainManager.RemoveTrainSet(trainSet_);
						return Pop();
					}
				}

				// Only one dummy can be present, so the loop breaks right after removing it.
				// Removing while enumerating is therefore never followed by another step of the
				// enumeration.
				foreach (CarModel cm in ary1_)
				{
					if (cm.id_ == CarModel.IdDummy)
					{
						ary1_.Remove(cm);
						break;
					}
				}

				var ar = new CarModel[ary1_.Size()];
				for (int i = 0; i < ar.Length; i++)
				{
					ar[i] = ary1_.ElementAt(i) as CarModel;
				}

				// A new set is created under value1_. An existing set has its car list replaced by
				// the array.
				if (trainSet_ == null)
				{
					trainSet_ = trainManager.CreateTrainSet(value1_, ar);
				}
				else
				{
					trainSet_.ChangeCarModelIds(ar);
				}

				apdat_.UpdateFareRange();

				base.Push(CreateTrainSetApply(trainSet_));

				return Pop();
			}

			// These two keys choose which parameters are shown. select3_ 0 shows the selected car
			// and 1 shows the whole set. The confirmation dialog reads select3_ the same way.
			if (canvas_.CheckKeyPulse(Canvas.KEY_USER2))
			{
				select3_ = 0;
			}
			else if (canvas_.CheckKeyPulse(0x8000000))
			{
				select3_ = 1;
			}
			else if (canvas_.CheckKeyPulse(0x10000000))
			{
				CarModel cm = ary1_.ElementAt(select_) as CarModel;
				// The empty slot cannot be removed.
				if (cm.Check(1))
				{
					return true;
				}
				// tailExist is true when the set is at its limit with a real car in the last slot,
				// meaning there is no empty slot. After the removal, the first model that passes
				// Check(1) is appended to bring the empty slot back, and the selection stays where
				// it is.
				bool tailExist = ary1_.Size() == value2_ && (ary1_.ElementAt(value2_ - 1) as CarModel).Check(1) == false;
				ary1_.RemoveElementAt(select_);
				if (tailExist == true)
				{
					foreach (CarModel c in apdat_.carModels_)
					{
						if (c.Check(1))
						{
							ary1_.Add(c);
							break;
						}
					}
				}
				else
				{
					// Otherwise the list shrinks, so the selection is pulled back if it now points
					// past the end, and the view scrolls back by one.
					if (select_ >= ary1_.Size())
					{
						select_--;
					}
					if (value3_ > 0)
					{
						value3_--;
					}
				}

				cm.AddStock(1);

				// A removal is logged with -1 as the new id and amount 0, so revert only calls
				// SubStock on the removed model.
				this.ary4_.Add(new int[]{ -1, cm.id_, 0, -1 });
			}
			else if (apdat_.IsPushSoftLabel(20))
			{
				dialog_ = MakeDialog("要返回变更以前吗？", "否\t是", 0, "信息");
				dialog_.dialogId_ = 96;
				return base.Push(dialog_);
			}

			return true;
		}

		/// <summary>
		/// Draws the editor: a diagonal strip of cars offset by value3_, the set's platform and
		/// name, the parameter box for select3_, the selected car and the model picker.
		/// </summary>
		private void DrawTrainSet(Graphics g)
		{
			int px, py;

			int sizeHereModel = ary1_.Size();
			bool isModelFull = sizeHereModel >= value2_;
			// remCarCount is the number of cars that can still be added. Example: limit 6 with 5
			// cars plus the empty slot gives 6 - 5 = 1. With 6 real cars the last entry is not the
			// dummy, so the count drops to 0.
			int remCarCount = value2_ - (sizeHereModel - 1);
			if (isModelFull)
			{
				CarModel currCarModel = ary1_.ElementAt(sizeHereModel - 1) as CarModel;
				if (currCarModel.id_ != CarModel.IdDummy)
				{
					remCarCount--;
				}
			}

			DrawWindow(g, LT("车辆编成") + " " + LT("車両を<0>編成出来ます", remCarCount), 1);

			if (apdat_.IsCostSale(2))
			{
				DrawSeb(g, 4, 5, 3, 107);
			}

			px = 5;
			py = 29;
			Lib.FillBox(g, px + 1, py + 1, 224, 148, MyFormBase.Color (198, 209, 138, 255));
			g.PushClip(px + 1, py + 1, 224, 148);
			{
				// Tiles the background in a diagonal band to the same 24:12 slope as the car
				// strip.
				for (int i = 0; i < 2; i++)
				{
					for (int j = -1; j < 10; j++)
					{
						int bgpx = px + j * 24;
						int bgpy = py + 32 + j * 12 - i * 24;
						apdat_.resCom_.DrawSeb(g, bgpx, bgpy, 73);
					}
				}
			}

			for (int i = 0; i < sizeHereModel; i++)
			{
				// Each car sits 43 px right and 22 px lower than the one before it, measured from
				// the first visible car (value3_). Cars outside the view are clipped.
				int x = px + 56 + (i - value3_) * 43;
				int by = py + 56 + (i - value3_) * 22;

				int place = 1;
				CarModel cm = ary1_.ElementAt(i) as CarModel;
				bool isItModelCar = cm.Check(4);
				// When the set is not full the last entry is the empty slot, so it is left out of
				// the car count used to work out each car's position in the set.
				if (isModelFull)
				{
					place = Car.GetPlaceInTrainSet(i, sizeHereModel, 3, isItModelCar);
				}
				else
				{
					place = Car.GetPlaceInTrainSet(i, sizeHereModel - 1, 3, isItModelCar);
				}

				apdat_.DrawCar(g, x, by, cm.seb_, place, cm, 50);

				apdat_.DrawNumImage(g, i + 1, 77, x - 42, by - 20, 1, false, 100);

				if (i == select_)
				{
					apdat_.resGame_.DrawSeb(g, x - 10, by - 34 + loopCounter_ / 10 % 2, 5, 0);
				}
				if (i == 0)
				{
					apdat_.resCom_.DrawSeb(g, x - 37, by - 13, 108);
				}
				apdat_.resCom_.DrawSeb(g, x - 19, by - 21 + loopCounter_ / 10 % 2, 128, array1_[cm.id_]);

				//列車編成内のindexを格納.
				GameView.AddTouch(g,
				                  24,
				                  x - 43,
				                  by - 49,
				                  40,
				                  52,
				                  0x20000 + i,
				                  TouchOption.Create().Margin(0, 0, 0, 0));
			}
			
			g.PopClip();

			if (sizeHereModel > 4)
			{
				apdat_.resCom_.DrawSeb(g, px + 30 - loopCounter_ / 10 % 2 * 2, py + 72 - loopCounter_ / 10 % 2, 72, 0);
				apdat_.resCom_.DrawSeb(g, px + 162 + loopCounter_ / 10 % 2 * 2, py + 40 + loopCounter_ / 10 % 2, 72, 1);

				GameView.AddTouch(g, 6, px + 30, py + 72, 32, 19, 0x00010010, TouchOption.Create().Margin(120, 20, 20, 30));
				GameView.AddTouch(g, 6, px + 162, py + 40, 32, 19, 0x00010012, TouchOption.Create().Margin(20, 120, 30, 20));
			}

			int tx = px + 76;
			int ty = py;

			Lib.FillBox(g, tx, ty, 150, 21, new int[]{ MyFormBase.Color (207, 192, 163, 255),
			                                          MyFormBase.Color (231, 237, 231, 255) });
			g.SetColor(AppData.ColorBlack);
			// A platform is shown only when the set is bound to a platform and has a floor.
			// Platform numbers are 0-based and shown 1-based.
			if (trainSet_ != null && trainSet_.platformNo_ != -1 && trainSet_.floor_ != -1)
			{
				g.DrawString(apdat_.MakeFloorStr(apdat_.map_, trainSet_.floor_, "B", "F"), tx + 4, ty + 5);
				g.DrawString(LT ("<0>班线", trainSet_.platformNo_ + 1), tx + 21, ty + 5);
			}
			else
			{
				g.DrawString("未配置", tx + 4, ty + 5);
			}

			string name;
			if (trainSet_ != null) {
				name = trainSet_.name_;
			} else {
				name = TrainManager.GetInstance().MakeTrainSetName();
			}

			g.DrawString(name, tx + 71, ty + 5);

			CarModel selectedModel = ary1_.ElementAt(select_) as CarModel;
			// No parameter box is drawn while the empty slot is selected.
			if (selectedModel.id_ != CarModel.IdDummy)
			{
				int bx = px;
				int bby = py + 111;
				Lib.FillBox(g, bx, bby, 150, 39, new int[]{ MyFormBase.Color (207, 192, 163, 255),
				                                           MyFormBase.Color (231, 237, 231, 255) });
				if (select3_ == 0)
				{
					DrawCarParams(g, bx + 4, bby + 3, selectedModel, array1_[selectedModel.id_]);
				}
				else
				{
					DrawTrainParams(g, bx + 4, bby + 3, ary1_, true, trainSet_);
				}
				DrawCarParamSwitchBox(g, bx + 1, bby - 14);
			}

			g.SetColor (184, 184, 184);
			g.DrawRect2 (px, py, 226, 150);

			px = 5;
			py = 180;
			DrawCarBox(g, px, py, selectedModel, true);

			px = 56;
			py = 180;
			DrawScrollList (g, px, py);

			DrawButton(g, "清除", 22, 242, 94, 5, 0x0001001C, null);
			DrawButton(g, "编成完了", 126, 242, 94, 5, 0x00010019, null);
		}

		/// <summary>
		/// The confirmation dialog reuses the generic fields. value1_ is the old model id, value2_
		/// the new model id, value3_ the car limit and value5_ the slot index. ary1_ is the
		/// caller's Vector, not a copy.
		/// </summary>
		public static SubForm CreateTrainSetConfirm(int beforeCarModelId, int afterCarModelId, int maxCarsNum, Vector cars, int changeIndex, TrainSet trainSet)
		{
			return new SubForm(25)
			{
				value1_ = beforeCarModelId,
				value2_ = afterCarModelId,
				value3_ = maxCarsNum,
				ary1_ = cars,
				value5_ = changeIndex,
				trainSet_ = trainSet
			};
		}

		/// <summary>
		/// Works out the swap's effect in advance. The speed and capacity differences and the
		/// whole-set totals go into doubleArray_, the customer affinities into tripleArray_, and
		/// the label, value template and difference columns into textTable_.
		/// </summary>
		private void InitTrainSetConfirm()
		{
			CarModel beforeModel = apdat_.carModels_[value1_];
			CarModel afterModel = apdat_.carModels_[value2_];
			int pn = trainSet_ == null ? -1 : trainSet_.platformNo_;
			int beforeAffinity = apdat_.GetGroundUnderAffinity(value1_, pn);
			int afterAffinity = apdat_.GetGroundUnderAffinity(value2_, pn);
			int speedDiff = afterModel.GetSpeed(afterAffinity) - beforeModel.GetSpeed(beforeAffinity);
			int capacityDiff = afterModel.GetCapacity(true, afterAffinity) - beforeModel.GetCapacity(true, beforeAffinity);

			// 入れ替え後の編成
			Vector<CarModel> changedCars = new Vector<CarModel>();
			for (int i = 0; i < ary1_.Size(); i++)
			{
				// The set is rebuilt with the new model in slot value5_. If value5_ is past the
				// end, the model is appended instead.
				if (i == value5_)
				{
					changedCars.Add(afterModel);
				}
				else
				{
					changedCars.Add(ary1_.ElementAt(i) as CarModel);
				}
			}
			if (value5_ >= ary1_.Size())
			{
				changedCars.Add(afterModel);
			}

			int totalSpeed = 0;
			int totalCapacity = 0;
			for (int i = 0; i < changedCars.Size(); i++)
			{
				CarModel car = changedCars.ElementAt(i);
				// Dummy entries add nothing to the totals.
				if (car.Check(1)) continue;

				int affinity = apdat_.GetGroundUnderAffinity(car.id_, pn);
				totalSpeed += car.GetSpeed(affinity);

				// If the first car passes Check(4), it adds speed but no capacity.
				if (car.Check(4) && i == 0) continue;

				totalCapacity += car.GetCapacity(true, affinity);
			}

			// A 3x2 table. It starts from the route affinities of the bound platform, if there is
			// one, and each real car's customer affinity is added to it.
			int[][] totalAffinity = Lib.CreateDoubleArray<int>(3, 2, 0);
			if (trainSet_ != null && trainSet_.platformNo_ != -1)
			{
				int[][] routeAffinity = apdat_.map_.GetRouteAffiniies(trainSet_.platformNo_);
				for (int i = 0; i < routeAffinity.Length; i++)
				{
					for (int j = 0; j < routeAffinity[i].Length; j++)
					{
						totalAffinity[i][j] += routeAffinity[i][j];
					}
				}
			}
			foreach (CarModel car in changedCars)
			{
				if (car.Check(1)) continue;

				int affinity = apdat_.GetGroundUnderAffinity(car.id_, pn);
				int[][] carAffinity = car.GetCustomerAffinity(affinity);
				for (int i = 0; i < totalAffinity.Length; i++)
				{
					for (int j = 0; j < totalAffinity[i].Length; j++)
					{
						totalAffinity[i][j] += carAffinity[i][j];
					}
				}
			}

			doubleArray_ = new int[][]
			{
				new int[]{ afterModel.GetSpeed(afterAffinity), afterModel.GetCapacity(true, afterAffinity) },
				new int[]{ totalSpeed, totalCapacity }
			};
			tripleArray_ = new int[][][] { afterModel.GetCustomerAffinity(afterAffinity), totalAffinity };
			// Rows are drawn as columns: labels, value templates filled from
			// doubleArray_[select3_], and signed differences. The format puts '+' in front of
			// gains, and a zero difference is written without digits.
			textTable_ = new string[][]
			{
				new string[]{ "速度", "最大乘客数" },
				new string[]{ "<0>", "<0>人" },
				new string[]{ speedDiff.ToString("+#;-#;#"), capacityDiff.ToString("+#;-#;#") }
			};
		}

		/// <summary>
		/// Confirm closes the dialog with 0, which UpdateTrainSet treats as acceptance, and soft
		/// label 3 closes it with 1. If the new model has no stock, it is bought first and the
		/// dialog closes from the payment callback.
		/// </summary>
		private bool UpdateTrainSetConfirm()
		{
			apdat_.resCom_.seb[107].Frame();

			if (canvas_.CheckKeyPulse(CR))
			{
				CarModel model = apdat_.carModels_[value2_];
				if (model.GetStock() <= 0)
				{
					// 在庫が無ければ購入してから決定
					apdat_.PayCost(model.GetPrice(), 1, paid =>
					{
						// The bought unit is added to stock in every case. value4_ and value6_
						// record the amount and the currency (1 money, 2 coins) for the editor's
						// undo log.
						model.AddStock(1);
						if (paid)
						{
							value4_ = model.GetPrice();
							value6_ = 1;
							// 設備費として記録された購入費を車両費に付け替える
							BalanceRecordManager.GetInstance().AddExpense(BalanceRecordPeriod.Daily, BalanceRecordType.Facility, -value4_);
							BalanceRecordManager.GetInstance().AddExpense(BalanceRecordPeriod.Daily, BalanceRecordType.Train, value4_);
						}
						else
						{
							value4_ = apdat_.GetMoneyProxyCoin(model.GetPrice());
							value6_ = 2;
						}
						Pop(0);
					});
					// Returning here keeps the dialog open until the callback calls Pop(0).
					return true;
				}
				return Pop(0);
			}

			if (canvas_.CheckKeyPulse(Canvas.KEY_USER2))
			{
				select3_ = 0;
			}
			else if (canvas_.CheckKeyPulse(0x8000000))
			{
				select3_ = 1;
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				return Pop(1);
			}

			return true;
		}

		private void DrawTrainSetConfirm(Graphics g)
		{
			int x = 0, y = 0;

			DrawWindow(g, "车辆的更换", 1);

			if (apdat_.IsSeason(2))
			{
				apdat_.resCom_.DrawSeb(g, 5, 6, 107);
			}

			g.PushFont(10);

			CarModel beforeModel = apdat_.carModels_[value1_];
			CarModel afterModel = apdat_.carModels_[value2_];

			apdat_.DrawCar(g, x + 70, y + 82, beforeModel.seb_, 2, beforeModel, 50);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(LT("Lv<0>", beforeModel.level_), x + 54, y + 79, AppData.ColorBlack, 2);

			apdat_.DrawCar(g, x + 193, y + 82, afterModel.seb_, 2, afterModel, 50);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(LT("Lv<0>", afterModel.level_), x + 182, y + 79, AppData.ColorBlack, 2);

			// The stock count is drawn in a different number style when the stock is zero or less.
			int stockColor = afterModel.GetStock() > 0 ? 78 : 111;
			apdat_.DrawNumImage(g, "×" + afterModel.GetStock(), stockColor, x + 199, y + 34, 1, false, 100);

			for (int i = 0; i < 3; i++)
			{
				apdat_.resCom_.DrawSeb(g, x + 100 + i * 12, y + 49, 68);
			}

			DrawCarParamSwitchBox(g, 87, 84);

			Lib.FillBox(g, 13, 97, 210, 110, new int[]{ MyFormBase.Color (185, 185, 185, 255), AppData.ColorWhite });

			int[] columnColors = new int[]{ AppData.ColorBlue, AppData.ColorBlack, AppData.ColorBlue };
			int[][] columnLayouts = new int[][]{ new int[]{ 67, 2 }, new int[]{ 113, 1 }, new int[]{ 154, 2 } };
			// Column 1 holds value templates that are filled from the current view. Any text that
			// starts with '-' is drawn in red.
			for (int col = 0; col < textTable_.Length; col++)
			{
				string[] texts = textTable_[col];
				int[] layout = columnLayouts[col];
				for (int row = 0; row < texts.Length; row++)
				{
					g.SetColor(columnColors[col]);
					if (texts[row].StartsWith("-"))
					{
						g.SetColor(AppData.ColorRed);
					}
					string text = texts[row];
					if (col == 1)
					{
						text = LT(text, doubleArray_[select3_][row]);
					}
					g.DrawString(text, 13 + layout[0], 103 + row * 16, layout[1]);
				}
			}

			g.SetColor(AppData.ColorBlue);
			g.DrawString("相性", 19, 136);

			int pn = trainSet_ == null ? -1 : trainSet_.platformNo_;
			int beforeAffinity = apdat_.GetGroundUnderAffinity(value1_, pn);
			int afterAffinity = apdat_.GetGroundUnderAffinity(value2_, pn);
			int[][] affinities = tripleArray_[select3_];
			for (int i = 0; i < 3; i++)
			{
				int bx = 41;
				int by = 134 + i * 23;
				int[] affinity = affinities[i];
				// The affinity difference is the new model's affinity minus the old model's. The
				// subtraction is skipped when the old slot was the empty dummy.
				int diff0 = afterModel.GetCustomerAffinity(afterAffinity)[i][0];
				int diff1 = afterModel.GetCustomerAffinity(afterAffinity)[i][1];
				if (!beforeModel.Check(1))
				{
					diff0 -= beforeModel.GetCustomerAffinity(beforeAffinity)[i][0];
					diff1 -= beforeModel.GetCustomerAffinity(beforeAffinity)[i][1];
				}
				DrawAffinityListBox(g, bx + 1, by + 1, i, 0, affinity[0], diff0);
				DrawAffinityListBox(g, bx + 1 + 84, by + 1, i, 1, affinity[1], diff1);
				g.SetColor(156, 183, 219);
				g.DrawRect2(bx, by, 170, 24);
			}

			g.PopFont();

			// With no stock, a purchase button showing the price replaces the plain confirm
			// button. Both use touch id 3.
			if (afterModel.GetStock() <= 0)
			{
				x = 41;
				y = 210;
				DrawButtonBase(g, x, y, 156);
				apdat_.resCom_.DrawSeb(g, x + 9, y + 5, 34);
				apdat_.DrawNumImage(g, LT("<0>万", MyFormBase.Comma(afterModel.GetPrice())), 26, x + 25, y + 7, 1, false, 100);
				g.SetColor(50, 50, 50);
				g.DrawStringBold("购入", x + 122, y + 12, Lib.GetColorOfRGB(215, 215, 215), 32);
				GameView.AddTouch(g, 3, x, y, 156, 24);
			}
			else
			{
				x = 71;
				y = 210;
				DrawButton(g, "決定", x, y, 94, 0, 0, null);
				GameView.AddTouch(g, 3, x, y, 94, 24);
			}

			apdat_.DrawChara(g, 24, 235, 38, loopCounter_, 34, 100);
			apdat_.DrawChara(g, 213, 235, 39, loopCounter_, 34, 100);

			if (apdat_.IsSeason(2))
			{
				DrawSaleBox(g, 7, 241);
			}
		}

		public static SubForm CreateTrainPlace(TrainSet trainSet)
		{
			return new SubForm(TYPE_TRAIN_PLACE) { trainSet_ = trainSet };
		}

		/// <summary>
		/// Lists only platforms that have a route. array1_ gets upper and lower affinities from the
		/// train set found on each listed platform, in the same order as ary1_.
		/// </summary>
		private void InitTrainPlace()
		{
			Map map = apdat_.maps_[0];
			TrainManager trainManager = TrainManager.GetInstance();
			this.ary1_ = new Vector();
			foreach (Platform pf in map.platforms_)
			{
				if (pf.Route != -1)
				{
					ary1_.Add(pf);
				}
			}

			TrainSet[] ts = new TrainSet[ary1_.Size()];
			for (int i = 0; i < ts.Length; i++)
			{
				Platform pf = ary1_.ElementAt(i) as Platform;
				TrainSet tsTmp = TrainManager.GetInstance().SearchTrainSet(pf.platformNo_);
				ts[i] = tsTmp;
			}

			array1_ = MakeTrainSetUpperUnderAffinities(ts);

			int max = ary1_.Size();
			scrollList_ = new ScrollList(1, 3, max, max, 60, 1, TOUCH_TAP, 0, true)
				.SetElementSize(220, 60)
				.SetScrollBarOffset(2)
				.SetListAreaHeightMax(131);
			
			ScrollListElementRender = DrawTrainPlaceListBoxRender;
		}

		private bool UpdateTrainPlace()
		{
			scrollList_.Update(true);
			
			// Binds the edited set to the selected platform. A different set already on that
			// platform is unbound first, and choosing the platform the set already uses does
			// nothing.
			if (canvas_.CheckKeyPulse(CR))
			{
				if (ary1_.IsEmpty())
				{
					return true;
				}
				Platform pl = ary1_.ElementAt(select_) as Platform;
				TrainManager trainManager = TrainManager.GetInstance();
				TrainSet ts_old = trainManager.SearchTrainSet(pl.platformNo_);
				
				if (ts_old == null)
				{
					trainSet_.BindPlatform(pl);
				}
				else
				{
					if (ts_old == trainSet_)
					{
						//何もしない.
						return true;
					}
					else
					{
						ts_old.UnbindPlatform();
						trainSet_.BindPlatform(pl);
					}
				}
				
				apdat_.UpdateFareRange();
				
				// The placement form is popped before the completion message is pushed.
				Pop();
				return base.Push(CreateMessageBox(LT("<0>的<1>番线配置完成。\n下一次发车时会显示。", trainSet_.name_ + "\t" + (pl.platformNo_ + 1))));
			}
			
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			
			return true;
		}

		private void DrawTrainPlace(Graphics g)
		{
			int x = 0, y = 0;

			DrawWindow(g, "车辆的配置", 0);

			g.PushFont(10);

			x = 5;
			y = 29;
			DrawTrainSetBox(g, x, y, -1, trainSet_, MyFormBase.Color (98, 213, 209, 255), false);
			g.SetColor(53, 49, 247);
			g.DrawString("更换地点", winW_ / 2, 90, 2);
			g.DrawLine(5, 95, 95, 95, 1);
			g.DrawLine(140, 95, 225, 95, 1);

			x = 5;
			y = 101;
			DrawScrollList(g, x, y);

			g.PopFont();

			x = 18;
			y = 242;
			apdat_.DrawFukidashi(g, "要配置哪条班线", MyFormBase.Color (117, 116, 116, 255),
			                  x, y,
			                         202, 19, 158, 34,
			                         false, 0);
			apdat_.DrawChara(g, x + 166, y + 41, 39, loopCounter_, 28, 100);
		}

		public static SubForm CreateRouteSelect(Platform platform)
		{
			return new SubForm(TYPE_ROUTE_SELECT) { platform_ = platform };
		}

		/// <summary>
		/// Lists every route with a state_ other than 0. Routes with state_ 0 are listed only if
		/// their found-points entry for the current map id is nonzero.
		/// </summary>
		private void InitRouteSelect()
		{
			int mapId = apdat_.map_.GetMapData().id_;

			this.ary1_ = new Vector();
			
			foreach (RouteData d in apdat_.routeData_)
			{
				if (d.state_ == 0)
				{
					if (d.foundRoutePoints_[mapId] == 0)
					{
						continue;
					}
				}
				ary1_.Add(d);
			}
			
			// bool1_ records whether a platform was passed in. The same choice picks which event
			// is run below.
			bool1_ = !(platform_ == null);
			
			int max = ary1_.Size();

			scrollList_ = new ScrollList(1, 5, max, max, 40, 1, TOUCH_TAP, 0, true)
				.SetElementSize(218, 40);
			
			ScrollListElementRender = DrawRouteSelectListBoxRender;
			
			if (platform_ == null)
			{
				apdat_.ExecEvent(52, null, string.Empty, -1);
			}
			else
			{
				apdat_.ExecEvent(117, null, string.Empty, -1);
			}
		}
	}
}
