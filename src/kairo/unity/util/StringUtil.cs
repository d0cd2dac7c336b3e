using kairo.unity.io;

namespace kairo.unity.util
{
	public static class StringUtil
	{
		private static readonly System.Text.RegularExpressions.Regex argMark_ = new System.Text.RegularExpressions.Regex ("<([0-9]+)>");

		/// <summary>
		/// str padded on the left with spaces to len characters; a longer str stays as it is.
		/// </summary>
		public static string FormatString (string str, int len)
		{
			return FormatString (str, len, ' ');
		}

		/// <summary>
		/// str padded on the left with padding to len characters, so ("7", 2, '0') gives "07"; a
		/// longer str stays as it is.
		/// </summary>
		public static string FormatString (string str, int len, char padding)
		{
			return str.PadLeft (len, padding);
		}

		/// <summary>
		/// The pieces of str between each separator, empty pieces included: ("a\t\tb", "\t")
		/// gives "a", "", "b".
		/// </summary>
		public static string[] Split (string str, string separator)
		{
			return str.Split (separator);
		}

		/// <summary>
		/// Puts the tab-separated pieces of arg in place of the marks &lt;0&gt;, &lt;1&gt;, ... of text, in
		/// one pass; a mark without a piece stays, and a null arg leaves text as it is.
		/// </summary>
		public static string Replace (string text, string arg)
		{
			if (text == null || arg == null) {
				return text;
			}
			string[] args = arg.Split ('\t');
			return argMark_.Replace (text, m => {
				int n;
				if (int.TryParse (m.Groups [1].Value, out n) && n < args.Length) {
					return args [n];
				}
				return m.Value;
			});
		}

		/// <summary>
		/// text with every oldStr replaced by newStr.
		/// </summary>
		public static string Replace (string text, string oldStr, string newStr)
		{
			return text.Replace (oldStr, newStr);
		}

		/// <summary>
		/// The lines of a UTF-8 text file in the archive, one row a line ("\n" or "\r\n"); with
		/// skipEmpty, empty lines (such as after the last line break) are left out.
		/// </summary>
		public static string[] LoadStringArray (JarInflater jinf, string name, bool skipEmpty)
		{
			string text = System.Text.Encoding.UTF8.GetString (jinf.GetBytes (name));
			string[] lines = text.Replace ("\r\n", "\n").Split ('\n');
			if (!skipEmpty) {
				return lines;
			}
			return System.Array.FindAll (lines, line => line.Length > 0);
		}
	}
}
