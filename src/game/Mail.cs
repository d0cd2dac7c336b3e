/*
 * Represents one received mail. The constructor stamps the current game year and month. Serialize
 * writes the mail, sender and research ids, the UTF-8 arguments, the date and the two flags.
 * Deserialize reads them back in that order and resolves the ids against AppData's tables, so
 * those tables must already be loaded.
 */
using data;
using java.io;
using kairo.unity.util;
using main;

namespace game
{
	/// <summary>
	/// 受信箱に届いたメール1通。
	/// </summary>
	public class Mail
	{
		public MailData mailData_;

		/// <summary>
		/// 差出人のキャラクター番号。
		/// </summary>
		public int charaDataId_;

		/// <summary>
		/// 差出人。
		/// </summary>
		public Character charaData_;

		/// <summary>
		/// 本文のタブ区切りの引数。
		/// </summary>
		public string args_;

		/// <summary>
		/// 研究のメールなら、その研究。
		/// </summary>
		public ResearchData researchData_;

		/// <summary>
		/// 届いた年(0から)。
		/// </summary>
		public int year_;

		/// <summary>
		/// 届いた月(0-11)。
		/// </summary>
		public int month_;

		public bool read_;

		/// <summary>
		/// メールの品を受け取ったか(スクリプトを実行したか)。
		/// </summary>
		public bool itemReceived_;

		public Mail()
		{
		}

		public Mail(MailData mailData, int charaDataId, string args, ResearchData researchData)
		{
			AppData apdat = AppData.GetInstance();
			mailData_ = mailData;
			charaDataId_ = charaDataId;
			charaData_ = apdat.characters_[charaDataId];
			args_ = args;
			researchData_ = researchData;
			year_ = apdat.GetYear();
			month_ = apdat.save_.ints[(int)SaveData.INT.Month];
			read_ = false;
			itemReceived_ = false;
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, mailData_.id_);
			StreamUtil.WriteInt(stream, charaDataId_);
			// -1 stands for no research; Deserialize maps it back to null.
			StreamUtil.WriteInt(stream, researchData_ == null ? -1 : researchData_.id_);
			// A null args_ is written as a null array and comes back from Deserialize as an empty
			// string, not null.
			StreamUtil.WriteArray(stream, args_ == null ? null : System.Text.Encoding.UTF8.GetBytes(args_), 1);
			StreamUtil.WriteInt(stream, year_);
			StreamUtil.WriteInt(stream, month_);
			StreamUtil.WriteBoolean(stream, read_);
			StreamUtil.WriteBoolean(stream, itemReceived_);
		}

		public void Deserialize(InputStream stream)
		{
			AppData apdat = AppData.GetInstance();
			// Each stored id indexes AppData's arrays directly, so it must lie within the loaded
			// table.
			mailData_ = apdat.mailData_[StreamUtil.ReadInt(stream)];
			charaDataId_ = StreamUtil.ReadInt(stream);
			charaData_ = apdat.characters_[charaDataId_];
			int researchId = StreamUtil.ReadInt(stream);
			researchData_ = researchId == -1 ? null : apdat.researchData_[researchId];
			byte[] args = StreamUtil.ReadArray<byte[]>(stream, 1);
			args_ = args == null ? string.Empty : System.Text.Encoding.UTF8.GetString(args);
			year_ = StreamUtil.ReadInt(stream);
			month_ = StreamUtil.ReadInt(stream);
			read_ = StreamUtil.ReadBoolean(stream);
			itemReceived_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
