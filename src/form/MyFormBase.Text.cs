namespace form
{
	public partial class MyFormBase
	{
		/// <summary>
		/// Translates text and puts args in its places &lt;0&gt;, &lt;1&gt;... in order (each arg
		/// as its text, joined by tabs as Replace takes them).
		/// </summary>
		public static string LT(string text, params object[] args)
		{
			string[] strs = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				strs[i] = args[i] == null ? string.Empty : args[i].ToString();
			}
			return LT(text, string.Join("\t", strs));
		}
	}
}
