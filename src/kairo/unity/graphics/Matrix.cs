namespace kairo.unity.graphics
{
	/// <summary>A 2D transform for Graphics.PushMatrix: a rotation by degrees about a pivot, which the display list does not record.</summary>
	public sealed class Matrix
	{
		public void SetRotate(float degrees, float pivotX, float pivotY)
		{
		}
	}
}
