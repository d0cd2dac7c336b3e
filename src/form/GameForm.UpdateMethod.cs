/*
 * Declares the delegate type GameForm uses for update steps, each returning a bool.
 */
using java.lang;
using java.util;

using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.common.cfg;

using ext.util;

using surface;
using main;

namespace form
{
	public partial class GameForm : MyFormBase
	{

		private delegate bool UpdateMethod();
		
	}

}
