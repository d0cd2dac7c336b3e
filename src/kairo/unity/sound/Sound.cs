namespace kairo.unity.sound
{
	/// <summary>A blank sound of a resource: its type (0 music, 1 effect) and loop count (-1 endless).</summary>
	public sealed class Sound
	{
		private int soundType_;
		private int loop_;

		public void SetSoundType(int type)
		{
			soundType_ = type;
		}

		public void SetLoop(int loop)
		{
			loop_ = loop;
		}
	}
}
