// Stand-in for the phone's text input panel (the platform's keyboard over the game): no keyboard
// is shown here; the panel answers at once with the text that the host or a test set in
// MainPanel.nextInput (then cleared), or with null, which the game takes as cancel.
using System;
using System.Collections.Generic;

namespace kfw.panel
{
	public class MainPanel
	{
		/// <summary>The text that the next panel answers with; null answers cancel.</summary>
		public static string nextInput = null;
		/// <summary>Title and first text of the panels shown, oldest first.</summary>
		public static readonly List<string> shownPanels = new List<string>();

		private readonly string title_;
		private readonly string text_;
		private readonly int maxLength_;

		/// <summary>
		/// A panel titled title, holding text at first, taking at most maxLength characters in
		/// lines lines; option is the platform's input options (none here).
		/// </summary>
		public MainPanel(string title, string text, int maxLength, int lines, object option)
		{
			title_ = title;
			text_ = text;
			maxLength_ = maxLength;
		}

		/// <summary>
		/// Shows the panel over canvas; onClose gets the text entered (cut to maxLength) or null.
		/// </summary>
		public void Show(object canvas, Action<string> onClose)
		{
			shownPanels.Add(title_ + ": " + text_);
			string input = nextInput;
			nextInput = null;
			if (input != null && input.Length > maxLength_)
			{
				input = input.Substring(0, maxLength_);
			}
			onClose(input);
		}
	}
}
