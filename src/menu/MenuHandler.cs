namespace menu
{
	/// <summary>
	/// Menu ids the screens name (the menu numbers of SubForm.MENU_STR, AppData.OpenMenu and
	/// IsMenuOpen): ID_MISSION is the daily mission, opened by an event like the other menus.
	/// </summary>
	public static class MenuHandler
	{
		public const int ID_MISSION = 24;
	}
}
