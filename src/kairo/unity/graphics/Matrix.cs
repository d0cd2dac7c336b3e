namespace kairo.unity.graphics
{
	/// <summary>A 2D transform for Graphics.PushMatrix: a rotation by degrees about a pivot.</summary>
	public sealed class Matrix
	{
		private float degrees_;
		private float pivotX_;
		private float pivotY_;

		public void SetRotate(float degrees, float pivotX, float pivotY)
		{
			degrees_ = degrees;
			pivotX_ = pivotX;
			pivotY_ = pivotY;
		}
	}
}
