namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// The game screen is form id 2: the sub forms keep their own size over it (SubForm.Draw).
		/// It makes the tables and buffers that its fields are declared without.
		/// </summary>
		public GameForm() : base(2)
		{
			// [layer][key][r, g, b]: layer 0 tints the outdoor chips and people, layer 1 is the
			// sky; keys 0 morning, 1 day, 2 evening, 3 night (UpdateTimeZoneColor).
			TIME_ZONE_COLORS = new int[][][] {
				new int[][] { new int[] { 255, 230, 200 }, new int[] { 255, 255, 255 }, new int[] { 255, 190, 150 }, new int[] { 110, 120, 170 } },
				new int[][] { new int[] { 255, 200, 150 }, new int[] { 140, 220, 255 }, new int[] { 240, 140, 90 }, new int[] { 20, 30, 70 } },
			};
			// The cell itself and its four neighbours (GetCellLocation).
			CHECK = new int[][] { new int[] { 0, 0 }, new int[] { -1, 0 }, new int[] { 1, 0 }, new int[] { 0, -1 }, new int[] { 0, 1 } };
			touchCameraPoint_ = new java.util.Vector<int[]>();
			getScaleRange_tmp = new int[2];
			getCurCellLocation_tmp = new int[2];
			getCellLocation_tmp = new int[2];
			// One update a frame until CheckFpsBoost has measured the frame rate.
			frameSkipList_ = new int[] { 1 };
			InitFpsBoost();
			// Several updates a frame (high speed mode, frame skipping) are on; the debug menu's
			// fast forward entry turns them off.
			skipFrame_ = true;
		}
	}
}
