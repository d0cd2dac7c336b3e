/*
 * Queues bottom-of-screen notifications and draws at most three at a time. CreatePopup formats the
 * text, delivers a mail to MailManager when the popup is a mail, and appends the popup. Update
 * ages only the popups in the first SHOW_MAX slots, so a queued popup starts its timer only after
 * older ones leave. Draw stacks the shown popups upward from a given bottom edge, with slide-in
 * and slide-out offsets.
 */
using data;
using ext.util;
using java.util;
using kairo.unity.ui;
using main;

namespace game
{
	/// <summary>
	/// ゲーム画面下部に出すポップアップの管理クラス。
	/// 作られた順に並び、先頭から SHOW_MAX 個を表示し、期限が来たら消す。
	/// </summary>
	public class PopupSystem
	{
		/// <summary>
		/// 同時に表示する最大数。
		/// </summary>
		public const int SHOW_MAX = 3;

		/// <summary>
		/// 期限のあるポップアップの表示フレーム数。
		/// </summary>
		public const int LIFE_FRAMES = 120;

		/// <summary>
		/// 出入りのアニメーションのフレーム数。
		/// </summary>
		private const int FADE_FRAMES = 8;

		private const int POPUP_W = 224;
		private const int LINE_H = 12;

		private static AppData apdat_
		{
			get { return AppData.GetInstance(); }
		}

		private static PopupSystem instance_;

		/// <summary>
		/// 待機中と表示中のポップアップ。
		/// </summary>
		private Vector<Popup> popups_;

		static PopupSystem()
		{
			instance_ = new PopupSystem();
		}

		private PopupSystem()
		{
			Init();
		}

		public static PopupSystem GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			popups_ = new Vector<Popup>();
		}

		/// <summary>
		/// ポップアップを作って列に加える。メールのポップアップは、そのメールを受信箱に届ける。
		/// </summary>
		/// <param name="type">種類。</param>
		/// <param name="id">表示するキャラクター番号。</param>
		/// <param name="message">テキスト。&lt;0&gt; などは messageArgs で置換する。</param>
		/// <param name="infinity">期限なし(案内が済むまで残す)か。</param>
		/// <param name="messageArgs">タブ区切りのメッセージ引数。</param>
		/// <param name="args">メールなら { MailData, ResearchData }、研究発見なら { 発見数 }。</param>
		public Popup CreatePopup(Popup.Type type, int id, string message, bool infinity = false, string messageArgs = "", params object[] args)
		{
			if (messageArgs == null) {
				messageArgs = string.Empty;
			}
			if (args == null) {
				args = new object[0];
			}
			string text;
			switch (type) {
			case Popup.Type.Mail:
				MailData mailData = args.Length > 0 ? args[0] as MailData : null;
				ResearchData researchData = args.Length > 1 ? args[1] as ResearchData : null;
				if (mailData != null) {
					// 研究なしで届いた研究のメール(スクリプト、デバッグメニュー)には、そのメールを送る研究を付ける。
					researchData = researchData ?? System.Array.Find(apdat_.researchData_, r => r.successMail_ == mailData.id_ || r.bigSuccessMail_ == mailData.id_ || r.delaydMail_ == mailData.id_);
					MailManager.AddMail(mailData, id, messageArgs, researchData);
				}
				text = AppData.LT(message, messageArgs);
				break;
			case Popup.Type.NewFindResearch:
				int foundNum = args.Length > 0 && args[0] is int ? (int)args[0] : 0;
				text = AppData.LT("发现了<0>个新的研究开发", foundNum);
				id = 28;
				break;
			default:
				text = AppData.LT(message, messageArgs);
				break;
			}
			Popup popup = new Popup(type, id, text, infinity, args);
			popups_.Add(popup);
			return popup;
		}

		/// <summary>
		/// 表示中のポップアップを進め、期限の来たものを消す。
		/// </summary>
		public void Update()
		{
			int shown = System.Math.Min(SHOW_MAX, popups_.Size());
			// Runs backwards so a removal at i does not shift the next slot to visit. A popup with
			// infinity_ set never expires here and keeps holding a shown slot until
			// RemoveAllInfinityPopups.
			for (int i = shown - 1; i >= 0; i--) {
				Popup p = popups_.ElementAt(i);
				p.frame_++;
				if (!p.infinity_ && p.frame_ >= LIFE_FRAMES) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 期限なしのポップアップを全て消す。
		/// </summary>
		public void RemoveAllInfinityPopups()
		{
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				if (popups_.ElementAt(i).infinity_) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 表示中のポップアップを、古いものを下にして bottom から上へ積んで描く。
		/// </summary>
		/// <param name="g">グラフィックス。</param>
		/// <param name="bottom">一番下のポップアップの下端。</param>
		public void Draw(Graphics g, int bottom)
		{
			int y = bottom - 4;
			int x = 8;
			g.PushFont(10);
			for (int i = 0; i < popups_.Size() && i < SHOW_MAX; i++) {
				Popup p = popups_.ElementAt(i);
				string[] lines = p.text_.Split('\n');
				// Height grows with the line count but never drops below 28: one line gives 28,
				// two give 32, three give 44.
				int h = System.Math.Max(28, 8 + lines.Length * LINE_H);

				// 出る時は下から、消える時は右へ。
				int dx = 0;
				int dy = 0;
				if (p.frame_ < FADE_FRAMES) {
					// On entry, frame 0 is drawn 16 px low and rises 2 px per frame until it rests
					// at frame 8. On exit, frame 113 is 30 px right and frame 119 is 210 px right,
					// the last frame drawn before Update removes it at 120.
					dy = (FADE_FRAMES - p.frame_) * 2;
				} else if (!p.infinity_ && p.frame_ > LIFE_FRAMES - FADE_FRAMES) {
					dx = (p.frame_ - (LIFE_FRAMES - FADE_FRAMES)) * 30;
				}
				// y accumulates only heights and 2 px gaps. dx and dy move the drawn box but not
				// its slot, so an animating popup does not push its neighbours.
				y -= h;
				int px = x + dx;
				int py = y + dy;

				int bg = p.type_ == Popup.Type.Mail ? Lib.GetColorOfRGB(255, 250, 220) : AppData.ColorWhite;
				Lib.FillBox(g, px, py, POPUP_W, h, new int[] { AppData.ColorLightGray, bg });
				DrawFace(g, p, px + 14, py + h - 2);

				g.SetColor(AppData.ColorBlack);
				for (int l = 0; l < lines.Length; l++) {
					// Centres the text block vertically. For one line in a 28-high box the offset
					// is (28 - 8 - 12) / 2 = 4, so the text starts 8 px below the top.
					g.DrawString(lines[l], px + 32, py + 4 + l * LINE_H + (h - 8 - lines.Length * LINE_H) / 2);
				}
				y -= 2;
			}
			g.PopFont();
		}

		/// <summary>
		/// ポップアップの左に、キャラクターを足元を (x, y) にして描く。
		/// </summary>
		private void DrawFace(Graphics g, Popup p, int x, int y)
		{
			g.ClipRect(x - 12, y - 24, 24, 24, true);
			// Only mail popups with a valid, non-zero character id draw that character, using its
			// event image when imgId_ is not -1. Every other popup draws chara 28 for mail or the
			// popup's id otherwise.
			if (p.type_ == Popup.Type.Mail && Lib.CheckLength(apdat_.characters_, p.id_) && p.id_ != 0) {
				Character chara = apdat_.characters_[p.id_];
				if (chara.imgId_ != -1) {
					apdat_.DrawEventChara(g, x, y, chara, false);
				} else {
					apdat_.DrawHuman(g, x, y, 1, p.frame_, chara, 100, -1);
				}
			} else {
				apdat_.DrawChara(g, x, y, 38, p.frame_, p.type_ == Popup.Type.Mail ? 28 : p.id_, 100);
			}
			g.PopClip();
		}
	}
}
