namespace main
{
	using java.util;
	using kairo.unity.io;
	using kairo.unity.ui;
	using kairo.unity.util;
	using ext.util;
	using data;
	using game;
	using form;

	/// <summary>
	/// Customers and the people of the station, the lists that screens show, the popups over the
	/// game screen, and the calls to the server.
	/// </summary>
	public partial class AppData
	{
		//--------
		//客

		/// <summary>
		/// A customer to get off a train of the given route: one of the customers found so far,
		/// in the shares of generation and gender that the route brings (RouteData.customerRates_,
		/// less on a platform of the wrong ground), those who like the season twice as likely;
		/// -1 when there is none. route -1: any customer found.
		/// </summary>
		public int ChooseCharacter(int route)
		{
			int[][] rates = null;
			if (route >= 0 && route < routeData_.Length)
			{
				RouteData routeData = routeData_[route];
				rates = routeData.GetCustomerRates(GetGroundUnderAffinity(routeData));
			}
			int total = 0;
			for (int i = 0; i < characters_.Length; i++)
			{
				total += GetCharacterWeight(characters_[i], rates);
			}
			if (total == 0)
			{
				return -1;
			}
			int r = Lib.Random(total);
			for (int i = 0; i < characters_.Length; i++)
			{
				r -= GetCharacterWeight(characters_[i], rates);
				if (r < 0)
				{
					return i;
				}
			}
			return -1;
		}

		private int GetCharacterWeight(Character chara, int[][] rates)
		{
			if (chara == null || chara.type_ != Character.TYPE_CUSTOMER || chara.state_ != (int)Character.State.Unemploy)
			{
				return 0;
			}
			int weight = IsSeason(chara.season_) ? 200 : 100;
			if (rates != null)
			{
				int rate = 0;
				if (chara.generation_ < rates.Length && chara.gender_ < rates[chara.generation_].Length)
				{
					rate = rates[chara.generation_][chara.gender_];
				}
				weight = weight * rate / 100;
			}
			return weight;
		}

		/// <summary>
		/// A special customer not found yet (one that the player catches on the map), or -1.
		/// </summary>
		public int ChooseSpecialCharacter()
		{
			Vector<int> candidates = new Vector<int>();
			for (int i = 0; i < characters_.Length; i++)
			{
				Character chara = characters_[i];
				if (chara != null && chara.type_ == Character.TYPE_CUSTOMER && chara.state_ == (int)Character.State.Unfinded && chara.generation_ == Generation.COUPE)
				{
					candidates.Add(i);
				}
			}
			if (candidates.IsEmpty())
			{
				return -1;
			}
			return candidates.ElementAt(Lib.Random(candidates.Size()));
		}

		/// <summary>
		/// A person of the station for a customer (chara -1: ChooseCharacter), added to the map's
		/// people; null when there is no customer.
		/// </summary>
		public Human CreateHuman(Map map, int chara = -1)
		{
			if (chara == -1)
			{
				chara = ChooseCharacter(-1);
			}
			if (chara == -1)
			{
				return null;
			}
			Human human = new Human(map, chara);
			map.allHumans_.Add(human);
			return human;
		}

		/// <summary>
		/// Each morning one customer not found yet (not a special one) comes to the station for the
		/// first time.
		/// </summary>
		public void UpdateCharacterDebut()
		{
			for (int i = 0; i < characters_.Length; i++)
			{
				Character chara = characters_[i];
				if (chara == null || chara.type_ != Character.TYPE_CUSTOMER || chara.state_ != (int)Character.State.Unfinded || chara.generation_ == Generation.COUPE)
				{
					continue;
				}
				ExecuteScript(new int[] {SCR_CHARA, i});
				return;
			}
		}

		/// <summary>
		/// Lifts a customer's level cap to the next one (paid by the caller).
		/// </summary>
		public void UnlockingCharaLevel(Character chara)
		{
			chara.UnlockLevel();
			AddCustomerLevelUpPopup(chara);
		}

		/// <summary>
		/// The customers found, one page for each generation; sort 1 puts the highest level first,
		/// 0 keeps the table's order.
		/// </summary>
		public Vector[] GetCustomerList(int sort)
		{
			Vector[] pages = new Vector[4];
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i] = new Vector();
				foreach (Character chara in characters_)
				{
					if (chara != null && chara.state_ == 1 && chara.type_ == 1 && chara.generation_ == i)
					{
						pages[i].Add(chara);
					}
				}
				if (sort == 1)
				{
					((System.Collections.Generic.List<object>)pages[i].List).Sort((a, b) => { return ((Character)b).level_ - ((Character)a).level_; });
				}
			}
			return pages;
		}

		//--------
		//リスト

		/// <summary>
		/// The items found (category 0), without those out of stock when ignoreZero is set.
		/// </summary>
		public Vector MakeItemList(bool ignoreZero)
		{
			Vector list = new Vector();
			foreach (ItemData item in itemData_)
			{
				if (item == null || item.category_ != ItemData.CATEGORY_ITEM || item.state_ != ItemData.STATE_FINDED)
				{
					continue;
				}
				if (ignoreZero && item.GetStock() <= 0)
				{
					continue;
				}
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// The residents' texts of a map that may be shown at its save stage (saveId -1: no save).
		/// </summary>
		public Vector<MapTextData> MakeMapTextVector(int[] mapTexts, int saveId)
		{
			Vector<MapTextData> list = new Vector<MapTextData>();
			foreach (int id in mapTexts)
			{
				MapTextData mt = mapTextData_[id];
				if (mt.saveId_ <= saveId)
				{
					list.Add(mt);
				}
			}
			return list;
		}

		/// <summary>
		/// The name of a floor: the ground floor is 1F, the one under it B1F.
		/// </summary>
		public string MakeFloorStr(Map map, int floor, string under, string upper)
		{
			int ground = map.GetGroundFloorIndex();
			if (floor >= ground)
			{
				return (floor - ground + 1) + upper;
			}
			return under + (ground - floor) + upper;
		}

		/// <summary>
		/// Whether a wall stands on side dir (0 back-right, 1 front-right, 2 front-left, 3
		/// back-left) of a floor chip: at the edge of the map and toward ground not opened yet.
		/// </summary>
		public bool CheckWall(MapChip chip, MapChip neighbor, int dir)
		{
			if (neighbor == null)
			{
				return true;
			}
			int id = neighbor.GetModelId(false);
			return id == hideChip_ || id == wildChip_ || id == expandableChip_;
		}

		//--------
		//ポップアップ (プレゼント、客のレベルアップ、運賃アップ)

		private const int POPUP_FRAMES = 60;

		/// <summary>
		/// Presents taken from buildings: {item id, x, y, floor, depth, frame}.
		/// </summary>
		private Vector<int[]> presentPopups_ = new Vector<int[]>();
		/// <summary>
		/// Customers whose level cap was raised: {character id, frame}.
		/// </summary>
		private Vector<int[]> customerLevelUpPopups_ = new Vector<int[]>();
		/// <summary>
		/// Fare range rises: {difference, range now, frame}.
		/// </summary>
		private Vector<int[]> fareUpPopups_ = new Vector<int[]>();

		public void AddPresentPopup(Building building)
		{
			MapChip chip = building.mapchip_;
			presentPopups_.Add(new int[] {building.present_, chip.drawX_ + 30, chip.drawY_ - chip.GetModel().height_, chip.floor_, chip.depth_, 0});
		}

		public void UpdatePresentPopup()
		{
			UpdatePopups(presentPopups_);
		}

		/// <summary>
		/// The present rises from its building and fades.
		/// </summary>
		public void DrawPresentPopup(Graphics g, int offX, int offY)
		{
			foreach (int[] p in presentPopups_)
			{
				int frame = p[5];
				if (!frmGame_.IsVisible(p[3]))
				{
					continue;
				}
				ItemData item = itemData_[p[0]];
				int y = p[2] + offY - frame / 2;
				g.SetColor(ColorWhite);
				g.DrawStringBold(item.name_, p[1] + offX, y, ColorBlack, Graphics.HCENTER);
			}
		}

		public void AddCustomerLevelUpPopup(Character chara)
		{
			customerLevelUpPopups_.Add(new int[] {chara.id_, 0});
		}

		public void UpdateCustomerLevelUpPopup()
		{
			UpdatePopups(customerLevelUpPopups_);
		}

		public void DrawCustomerLevelUpPopup(Graphics g)
		{
			if (customerLevelUpPopups_.IsEmpty())
			{
				return;
			}
			int[] p = customerLevelUpPopups_.ElementAt(0);
			Character chara = characters_[p[0]];
			DrawPopupBar(g, LT("<0> Lv<1>", chara.name_ + "\t" + chara.level_), p[p.Length - 1]);
		}

		/// <summary>
		/// Called by UpdateFareRange when the fare range of the station grows.
		/// </summary>
		private void AddFareUpPopup(int diff, int nowRange)
		{
			fareUpPopups_.Add(new int[] {diff, nowRange, 0});
		}

		public void UpdateFareUpPopup()
		{
			UpdatePopups(fareUpPopups_);
		}

		public void DrawFareUpPopup(Graphics g)
		{
			if (fareUpPopups_.IsEmpty())
			{
				return;
			}
			int[] p = fareUpPopups_.ElementAt(0);
			DrawPopupBar(g, LT("运费范围扩大了<0>站！(<1>站)", p[0] + "\t" + p[1]), p[2]);
		}

		/// <summary>
		/// Counts the frames of the first popup of a queue, and drops it when its time is over.
		/// Present popups all move at once.
		/// </summary>
		private void UpdatePopups(Vector<int[]> popups)
		{
			for (int i = 0; i < popups.Size(); i++)
			{
				int[] p = popups.ElementAt(i);
				p[p.Length - 1]++;
				if (p[p.Length - 1] > POPUP_FRAMES)
				{
					popups.RemoveElementAt(i--);
				}
				if (popups != presentPopups_)
				{
					break;
				}
			}
		}

		/// <summary>
		/// A bar across the top of the game screen that slides in with the text.
		/// </summary>
		private void DrawPopupBar(Graphics g, string text, int frame)
		{
			int y = 40 + ClampMax(frame, 8) * 2 - 16;
			Lib.FillAlpha(g, Lib.BLACK, 0, y, 240, 20, 160);
			g.SetColor(ColorYellow);
			g.DrawString(text, 120, y + 4, Graphics.HCENTER);
		}

		//--------
		//サーバー

		/// <summary>
		/// The host of the game's server (the stand-in on this machine answers for it).
		/// </summary>
		private const string SERVER_HOST = "server-b.example";

		/// <summary>
		/// Registers the device with the server; the reply's first line is the newest application
		/// id, its second line the key that the service uses (kept in sysSave_.bins[0]).
		/// </summary>
		public byte[] CgiRegist(string id, string mode)
		{
			string url = "http://" + SERVER_HOST + "/regist.cgi?app=" + APP_ID + "&id=" + id + "&mode=" + mode;
			byte[] reply = Http.Get(url);
			string[] lines = StringUtil.Split(java.lang.JString.New(reply), "\n");
			if (lines.Length > 1 && lines[1].Length > 0)
			{
				sysSave_.bins[0] = System.Text.Encoding.UTF8.GetBytes(lines[1].Trim());
				system.KairoService.GetInstance().SetKey(sysSave_.bins[0]);
			}
			return reply;
		}

		public string GetHttpErrorText()
		{
			return Http.GetErrorText();
		}

		/// <summary>
		/// Asks the server for the time (milliseconds since 1970 UTC) so that the real date of
		/// the game follows the server; the device clock stays in use when it does not answer.
		/// </summary>
		public void FetchServerTime(string host)
		{
			try
			{
				byte[] reply = Http.Get("http://" + host + "/time.cgi");
				long serverTime = long.Parse(java.lang.JString.New(reply).Trim());
				ClockTime.SetServerTime(serverTime);
			}
			catch (System.Exception e)
			{
				Log.Info("[AppData.FetchServerTime] " + e.Message);
			}
		}

		/// <summary>
		/// After a failed load: the resources are to be fetched again at the next start. Here they
		/// are read from res/ at every start and nothing is kept between starts, so only the log
		/// says so; the resources already loaded (resCom_) stay for the error dialog.
		/// </summary>
		public void ResourceReDownload()
		{
			Log.Println("[AppData.ResourceReDownload] the resources are read again at the next start");
		}

		/// <summary>
		/// Writes an error report to the log.
		/// </summary>
		public void AddErrorLog(string text)
		{
			Log.Println("[error] " + text);
		}
	}
}
