namespace kairo.unity.m3d4.util3d
{
	/// <summary>A 3D vector value (a field of this type starts at zero).</summary>
	public struct Vector3D
	{
		private float x_;
		private float y_;
		private float z_;

		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }
		public void SetX(float x) { x_ = x; }
		public void SetZ(float z) { z_ = z; }

		public void Set(float x, float y, float z)
		{
			x_ = x;
			y_ = y;
			z_ = z;
		}

		public void Add(float x, float y, float z)
		{
			x_ += x;
			y_ += y;
			z_ += z;
		}

		public void Add(Vector3D v)
		{
			Add(v.x_, v.y_, v.z_);
		}
	}
}
