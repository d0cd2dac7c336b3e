// Stand-in for the chat and ranking service's SDK: it opens no screen and sends nothing; it only
// keeps the last request so that a test can see what the game asked for.
namespace lobi
{
	public static class LobiClient
	{
		/// <summary>
		/// The last request: "chat N", "ranking N" or "score N V".
		/// </summary>
		public static string LastRequest = string.Empty;

		public static void OpenChat(int room)
		{
			LastRequest = "chat " + room;
		}

		public static void OpenRanking(int ranking)
		{
			LastRequest = "ranking " + ranking;
		}

		public static void SendScore(int ranking, long score)
		{
			LastRequest = "score " + ranking + " " + score;
		}
	}
}
