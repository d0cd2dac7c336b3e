using System.Text;
using kairo.common.cfg;
using kairo.unity.io;

namespace system
{
	/// <summary>
	/// The maker's service as the game sees it. Init keeps the application id, the service's
	/// two hosts (the first for debug builds, the second for release builds), the device's
	/// registration key and the options; Start signs the device in at the service and fails
	/// with an exception when the service cannot be reached or refuses.
	/// </summary>
	public class KairoService
	{
		private static KairoService instance_ = new KairoService();

		private int appId_;
		private string debugHost_;
		private string releaseHost_;
		private byte[] key_;
		private int option_;
		private bool root_;

		private KairoService()
		{
		}

		public static KairoService GetInstance()
		{
			return instance_;
		}

		public void Init(int appId, string debugHost, string releaseHost, byte[] key, int option, bool root)
		{
			appId_ = appId;
			debugHost_ = debugHost;
			releaseHost_ = releaseHost;
			key_ = key;
			option_ = option;
			root_ = root;
		}

		/// <summary>
		/// The key that registration gave, in place of the one Init took.
		/// </summary>
		public void SetKey(byte[] key)
		{
			key_ = key;
		}

		/// <summary>
		/// Signs in: posts the application id, the key (hex) and the options to the service. Its
		/// answer's first line is 0 when it accepts; otherwise the second line says why.
		/// </summary>
		public void Start()
		{
			string host = Config.DEBUG ? debugHost_ : releaseHost_;
			StringBuilder key = new StringBuilder();
			if (key_ != null) {
				foreach (byte b in key_) {
					key.Append(b.ToString("x2"));
				}
			}
			string body = "app=" + appId_ + "&key=" + key + "&opt=" + option_ + "&root=" + (root_ ? 1 : 0);
			byte[] answer = Http.Post("http://" + host + "/kairo/start", Encoding.UTF8.GetBytes(body));
			string[] lines = Encoding.UTF8.GetString(answer).Split('\n');
			if (lines[0].Trim() != "0") {
				throw new System.InvalidOperationException(lines.Length > 1 ? lines[1] : lines[0]);
			}
		}
	}
}
