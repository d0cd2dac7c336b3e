namespace kairo.unity.sound
{
	/// <summary>A blank sound of a resource: it plays nothing, so its type (0 music, 1 effect) and loop count (-1 endless) are kept by no one.</summary>
	public sealed class Sound
	{
		public void SetSoundType(int type)
		{
		}

		public void SetLoop(int loop)
		{
		}
	}
}
