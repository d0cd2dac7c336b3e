/*
 * Keeps the inbox as one static list with the newest mail at index 0. AddMail builds the Mail and
 * marks its MailData as found. The Remove methods prune by object, by category or by sender.
 * ExecScript applies a mail's script once, and Serialize/Deserialize write and rebuild the list in
 * stored order.
 */
using data;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game
{
	/// <summary>
	/// 受信箱。新しいメールが先頭に来る。
	/// </summary>
	public static class MailManager
	{
		private static Vector<Mail> mails_ = new Vector<Mail>();

		public static void Init()
		{
			mails_ = new Vector<Mail>();
		}

		/// <summary>
		/// メールを受信箱に届ける。
		/// </summary>
		public static Mail AddMail(MailData mailData, int charaDataId, string args, ResearchData researchData)
		{
			Mail mail = new Mail(mailData, charaDataId, args, researchData);
			// Inserting at 0 keeps the list newest first, so GetMail(0) is the latest arrival.
			mails_.InsertElementAt(mail, 0);
			mailData.state_ = MailData.STATE_FINDED;
			return mail;
		}

		public static int GetAllMailsNum()
		{
			return mails_.Size();
		}

		/// <summary>
		/// index 番目のメール。範囲外なら null。
		/// </summary>
		public static Mail GetMail(int index)
		{
			if (index < 0 || index >= mails_.Size()) {
				return null;
			}
			return mails_.ElementAt(index);
		}

		/// <summary>
		/// 種類(MailData.TypeReport から TypeNews)ごとの未読の数。
		/// </summary>
		public static int GetMailsNumTypeOf(int type)
		{
			int unreadNum = 0;
			foreach (Mail mail in mails_) {
				if (mail.mailData_.type_ == type && !mail.read_) {
					unreadNum++;
				}
			}
			return unreadNum;
		}

		public static void RemoveMail(Mail mail)
		{
			mails_.Remove(mail);
		}

		/// <summary>
		/// 分類(MailData.Category*)が category のメールを全て消す。
		/// </summary>
		public static void RemoveMailCategoryOf(int category)
		{
			// Walks backwards so a removal does not skip the element that slides into index i.
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				if (mails_.ElementAt(i).mailData_.category_ == category) {
					mails_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// 研究員 researcher から届いた、分類が category のメールを消す。
		/// </summary>
		public static void RemoveResearchMail(int category, Researcher researcher)
		{
			int charaId = researcher.GetCharacter().id_;
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				Mail mail = mails_.ElementAt(i);
				if (mail.mailData_.category_ == category && mail.charaDataId_ == charaId) {
					mails_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// メールのスクリプトを実行する。1通につき1度だけ実行し、
		/// ニュース(TypeNews)は読むたびにニュースだけを見せる(品は1度だけ)。
		/// </summary>
		/// <param name="mail">メール。</param>
		/// <param name="read">既読にするか。</param>
		public static void ExecScript(Mail mail, bool read)
		{
			if (read) {
				mail.read_ = true;
			}
			MailData md = mail.mailData_;
			// received is captured before the flag is set. On the first call it is false and every
			// script line runs. On later calls only news mails get past the check, and then only
			// their SCR_NEWS lines run.
			bool received = mail.itemReceived_;
			if (received && md.type_ != MailData.TypeNews) {
				return;
			}
			// The flag is set even when the mail has no script, so such a mail is treated as
			// received from then on.
			mail.itemReceived_ = true;
			if (md.script_ == null) {
				return;
			}
			foreach (int[] line in md.script_) {
				if (received && line[0] != AppData.SCR_NEWS) {
					continue;
				}
				AppData.GetInstance().ExecuteScript(line, mail.args_, -1);
			}
		}

		public static void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, mails_.Size());
			foreach (Mail mail in mails_) {
				mail.Serialize(stream);
			}
		}

		public static void Deserialize(InputStream stream)
		{
			Init();
			int mailsNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < mailsNum; i++) {
				Mail mail = new Mail();
				mail.Deserialize(stream);
				// Add appends, so the saved newest-first order is kept as read.
				mails_.Add(mail);
			}
		}
	}
}
