#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

#endregion

namespace PSM_Pygmy_Lib
{
	public class Pyg_MusicManager
	{
		public static Pyg_MusicManager mpInstance; //singleton pattern, this is global static object for overall program.

		Dictionary<int, string> mpFilenameLookup; //contains all the file names by bar index
		Dictionary<string, int> mpKeyLookup;  //contains all the bar indices by file name

		Bgm mpMusic; //the Psm music player. we only have one.

		BgmPlayer mpPlayer; //player made from the psm music player.

		int miPlaylistCounter; //used to gives indices to the bars as the bars are added to the playlist.

		//psm BGM player does not provide high enough granularity for exact memory measurements,
		//instead we track it for debug purposes.
		public long mulMemUse;

		//counterpart to bar index. indicates which bar we are currently playing.
		int miCurrentBGMIdx;

		private float mfVolume = 1.0f;

		//adjust the volume of the music
		public float Volume
		{
			get { return mfVolume; }	
			set
			{
				// Clamps to the 0..1 range, so 1.5 is stored as 1.0 and -0.2 as 0.
				if (value < 0) value = 0;
				if (value > 1.0f) value = 1.0f;
				mfVolume = value;
				// Before the first bar plays there is no player, so the value is kept in mfVolume
				// and applied when a player is created.
				if (mpPlayer != null) mpPlayer.Volume = mfVolume;
			}
		}

		public Pyg_MusicManager()
		{
			// Destroy must run first, since it is what clears mpInstance.
			if(mpInstance != null)
				throw new System.InvalidProgramException("Only one music manager may exist at a time!");
			mpInstance = this;
			
			mpFilenameLookup = new Dictionary<int, string>();
			mpKeyLookup = new Dictionary<string, int>();

			mpMusic = null;

			if(Pyg_Debug.mbDebug_ShowSoundManagerText)
				Console.WriteLine("MusicManager: created");
		}

		public int AddToPlaylist(string file)
		{
			int ret = -1;

			// A file can be added only once; a repeat makes the key lookup's Add throw.
			mpFilenameLookup.Add(miPlaylistCounter, file);
			mpKeyLookup.Add(file, miPlaylistCounter);

			if(Pyg_Debug.mbDebug_ShowSoundManagerText)
				Console.WriteLine("MusicManager: Adding song " + file + " to playlist.");

			// Indices start at 0 and grow by one per added file, so the first three files get 0, 1
			// and 2.
			ret = miPlaylistCounter;
			miPlaylistCounter++;

			return ret;
		}

		//stops whatever song is currently being played. 
		//notes if these songs are already stopped or paused (relies on psm). then no action happens.
		public void StopMusic()
		{
			if (mpPlayer != null)
			{
				if (mpPlayer.Status == BgmStatus.Stop)
				{
					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: Requested song " + mpFilenameLookup[miCurrentBGMIdx] +
					                      " already stopped");

					return;
				}

				if (mpPlayer.Status == BgmStatus.Playing)
				{
					mpPlayer.Stop();

					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: STOPPING requested song " +
											mpFilenameLookup[miCurrentBGMIdx]);
					return;
				}

				if (mpPlayer.Status == BgmStatus.Pause)
				{
					mpPlayer.Stop();

					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: Was paused, now STOPPING requested song " +
												mpFilenameLookup[miCurrentBGMIdx]);
				}
			}
		}

		//loads and plays a bar and automatically stops any bar already being played.
		//notes: currently as we only have one screen, we only load the references to all the bar files
		//and then leave it up to the objects to play their own bars as necessary (though in reality this
		//function should only be called by objects who own their own music).
		//notes: if a player is paused, will resume it, and if a player is stopped, it will rewind and play.
		public void PlayMusic(int songID)
		{
			// An index that was never added throws KeyNotFoundException.
			string filename = mpFilenameLookup[songID];

			//if this is the exact same file, we either play/resume/rewind

			if (songID == miCurrentBGMIdx && mpPlayer != null)
			{
				if (mpPlayer.Status == BgmStatus.Playing)
				{
					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: Requested song " +
					                                  filename + " already playing");
					return;
				}

				if (mpPlayer.Status == BgmStatus.Stop)
				{
					// The volume is applied again before restarting, so the current setting is
					// what plays.
					mpPlayer.Volume = mfVolume;
					mpPlayer.Play();
					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: RESTARTING requested song " +
														filename);
					return;
				}

				if (mpPlayer.Status == BgmStatus.Pause)
				{
					mpPlayer.Resume();
					if(Pyg_Debug.mbDebug_ShowSoundManagerText)
						Console.WriteLine("MusicManager: RESUMING requested song " +
													filename);
				}
				return;
			}

			//for debugging, show how the py memory grows:
			FileInfo fInf = new FileInfo(filename);
			// This is only ever added to, so it sums every file loaded, not what is held now.
			mulMemUse += fInf.Length;
			

			//otherwise, we get rid of the old player and its bgm object, and create a new one.
			if(mpPlayer != null)
			{
				// The player is stopped and disposed before the Bgm it was created from.
				mpPlayer.Stop();
				mpPlayer.Dispose();
				mpPlayer = null;

				if (mpMusic != null)
				{
					mpMusic.Dispose();
					mpMusic = null;
				}

				// This stays -1 if loading the new bar below throws.
				miCurrentBGMIdx = -1;
			}

			if(Pyg_Debug.mbDebug_ShowSoundManagerText)
			{
				Console.WriteLine("MusicManager: Playing song " + filename + "(" +
					                         string.Format("{0:###,###,###}", fInf.Length) + ") New MemUse: " +
				                     string.Format("{0:###,###,###}", mulMemUse));
			}
			
			mpMusic = new Bgm(filename);
			

			//finally: all new player for the new bar
			mpPlayer = mpMusic.CreatePlayer();

			//loop the file and start
			mpPlayer.Loop = true;
			mpPlayer.Volume = mfVolume;

			mpPlayer.Play();
			// Set only after Play returns, so a failed load never records the new index.
			miCurrentBGMIdx = songID;
			Console.WriteLine("Music: " + filename);
		}

		//compatibility layer: this is what you should call. this will convert your filename to the bar index
		//and look up the bar.
		public void PlayMusic(string filename)
		{
			// A file name that was never added throws KeyNotFoundException.
			PlayMusic(mpKeyLookup[filename]);
		}

		//returns -1 if we have no bar.
		public int GetCurrentSongID()
		{
			// This is 0 before the first PlayMusic and -1 while a bar switch is in progress.
			return miCurrentBGMIdx;
		}
		

		//clean up all our references so that we can destroy this class
		public void Destroy()
		{
			if (mpPlayer != null)
			{
				mpPlayer.Stop();
				mpPlayer.Dispose();
				mpPlayer = null;
			}

			if (mpMusic != null)
			{
				mpMusic.Dispose();
				mpMusic = null;
			}

			mpFilenameLookup.Clear();
			mpKeyLookup.Clear();
			// Clearing the instance lets a new manager be constructed.
			mpInstance = null;

			if(Pyg_Debug.mbDebug_ShowSoundManagerText)
				Console.WriteLine("MusicManager: Destroyed");
		}
	}
}
