using kairo.unity.sound;

namespace kairo.unity.ui
{
	/// <summary>
	/// The sound player with its channels (0 music, 1 effects). Sound plays nothing here: it keeps
	/// the volume and mute of each channel and what was played last.
	/// </summary>
	public sealed class SoundPlayer
	{
		private static SoundPlayer instance_;

		private readonly int[] volume_ = { 255, 255 };
		private readonly bool[] mute_ = new bool[2];
		private readonly int[] appliedVolume_ = { 255, 255 };
		private Sound last_;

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
			volume_[channel] = volume;
		}

		public void SetMute(int channel, bool mute)
		{
			mute_[channel] = mute;
		}

		/// <summary>Applies the volumes and mutes set since the last call.</summary>
		public void ReflectVolumeAndMute()
		{
			for (int i = 0; i < volume_.Length; i++)
			{
				appliedVolume_[i] = mute_[i] ? 0 : volume_[i];
			}
		}

		public void Play(Sound sound)
		{
			last_ = sound;
		}

		public void Stop(Sound sound)
		{
			if (last_ == sound)
			{
				last_ = null;
			}
		}
	}
}
