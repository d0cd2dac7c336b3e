using kairo.unity.sound;

namespace kairo.unity.ui
{
	/// <summary>
	/// The sound player with its channels (0 music, 1 effects). Sound plays nothing here, so the
	/// volumes, mutes and sounds given to it are kept by no one.
	/// </summary>
	public sealed class SoundPlayer
	{
		private static SoundPlayer instance_;

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void SetVolume(int channel, int volume)
		{
		}

		public void SetMute(int channel, bool mute)
		{
		}

		public void ReflectVolumeAndMute()
		{
		}

		public void Play(Sound sound)
		{
		}

		public void Stop(Sound sound)
		{
		}
	}
}
