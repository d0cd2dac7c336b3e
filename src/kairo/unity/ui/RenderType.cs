namespace kairo.unity.ui
{
	/// <summary>Render modes of Graphics.SetRenderMode besides 0 (normal) and 1 (alpha).</summary>
	public static class RenderType
	{
		public const int BLACK = 2;
	}
}
