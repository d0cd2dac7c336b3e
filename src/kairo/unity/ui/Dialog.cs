using device;

namespace kairo.unity.ui
{
	/// <summary>
	/// The platform's own dialog, for messages shown before the game's resources are there. Show
	/// waits for the user and gives the button pressed.
	/// </summary>
	public class Dialog
	{
		public const int DIALOG_YESNO = 3;
		public const int DIALOG_YESNOCANCEL = 4;

		public const int BUTTON_OK = 1;
		public const int BUTTON_CANCEL = 2;
		public const int BUTTON_NO = 8;

		private int type_;
		private string title_;
		private string text_ = string.Empty;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text;
		}

		/// <summary>
		/// Shows the dialog and gives the pressed button. A question is answered No (or Cancel)
		/// unless the user picks otherwise; a message is answered OK.
		/// </summary>
		public int Show()
		{
			int plain = BUTTON_OK;
			if (type_ == DIALOG_YESNO) {
				plain = BUTTON_NO;
			} else if (type_ == DIALOG_YESNOCANCEL) {
				plain = BUTTON_CANCEL;
			}
			return Device.ShowDialog(title_, text_, plain);
		}
	}
}
