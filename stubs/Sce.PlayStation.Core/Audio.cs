// Stand-in for the PSM runtime (Sce.PlayStation.Core.Audio): sounds and music need their file; players keep their state and play nothing.
using System;
using System.Diagnostics;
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
		private double mdSeconds;

		// The length of a PCM WAV: its data bytes (after the 44-byte header) over the byte rate at offset 28.
		public Sound(string filename)
		{
			if (File.Exists(filename) == false)
			{
				throw new FileNotFoundException("File not found.", filename);
			}
			byte[] rgbHead = new byte[44];
			long lLength;
			using (FileStream pStream = File.OpenRead(filename))
			{
				lLength = pStream.Length;
				pStream.ReadAtLeast(rgbHead, 44, false);
			}
			int iByteRate = BitConverter.ToInt32(rgbHead, 28);
			mdSeconds = (iByteRate > 0) ? Math.Max(0, lLength - 44) / (double)iByteRate : 0.0;
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(mdSeconds);
		}

		public void Dispose()
		{
		}
	}

	// Plays nothing, but is Playing for the sound's length (at its PlaybackRate), then Stop, as on the device.
	public class SoundPlayer
	{
		private double mdSeconds;
		private Stopwatch mpPlayTime = new Stopwatch();

		internal SoundPlayer(double dSeconds)
		{
			mdSeconds = dSeconds;
			PlaybackRate = 1.0f;
		}

		public SoundStatus Status
		{
			get { return (mpPlayTime.IsRunning && (mpPlayTime.Elapsed.TotalSeconds * PlaybackRate < mdSeconds)) ? SoundStatus.Playing : SoundStatus.Stop; }
		}

		public float Volume { get; set; }

		public float PlaybackRate { get; set; }

		public void Play()
		{
			mpPlayTime.Restart();
		}

		public void Stop()
		{
			mpPlayTime.Reset();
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
