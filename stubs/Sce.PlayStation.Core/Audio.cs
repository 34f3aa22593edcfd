// Stand-in for the PSM runtime (Sce.PlayStation.Core.Audio): sounds and music need their file; players keep their state and play nothing.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus
	{
		Stop,
		Playing,
	}

	public enum BgmStatus
	{
		Stop,
		Playing,
		Pause,
	}

	public class Sound
	{
		public Sound(string filename)
		{
			if (File.Exists(filename) == false)
			{
				throw new FileNotFoundException("File not found.", filename);
			}
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer();
		}

		public void Dispose()
		{
		}
	}

	public class SoundPlayer
	{
		private SoundStatus meStatus = SoundStatus.Stop;

		public SoundStatus Status
		{
			get { return meStatus; }
		}

		public float Volume { get; set; }

		public float PlaybackRate { get; set; }

		public void Play()
		{
			meStatus = SoundStatus.Playing;
		}

		public void Stop()
		{
			meStatus = SoundStatus.Stop;
		}

		public void Dispose()
		{
		}
	}

	public class Bgm
	{
		public Bgm(string filename)
		{
			if (File.Exists(filename) == false)
			{
				throw new FileNotFoundException("File not found.", filename);
			}
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer();
		}

		public void Dispose()
		{
		}
	}

	public class BgmPlayer
	{
		private BgmStatus meStatus = BgmStatus.Stop;

		public BgmStatus Status
		{
			get { return meStatus; }
		}

		public float Volume { get; set; }

		public bool Loop { get; set; }

		public void Play()
		{
			meStatus = BgmStatus.Playing;
		}

		public void Stop()
		{
			meStatus = BgmStatus.Stop;
		}

		public void Resume()
		{
			meStatus = BgmStatus.Playing;
		}

		public void Dispose()
		{
		}
	}
}
