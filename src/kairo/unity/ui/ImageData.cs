namespace kairo.unity.ui
{
	/// <summary>The columns of a sprite line (one layer of one frame of a sprite set).</summary>
	public enum ImageData
	{
		Layer,
		ImgNo,
		SrcX,
		SrcY,
		Width,
		Height,
		DstX_add,
		DstY_add,
		reverse,
	}
}
