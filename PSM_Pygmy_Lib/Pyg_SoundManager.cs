using System;
using System.IO;
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

namespace PSM_Pygmy_Lib
{
	/// <summary>
	/// Singleton. A second instance throws until Destroy clears mpInstance.
	/// </summary>
	public class Pyg_SoundManager
	{
		private class CSoundChannel
		{
			public SoundPlayer mpPlayer;
			public int miSoundDictKey; //For your lucky convenience
			public bool mbInterruptable;

			public CSoundChannel()
			{
				mpPlayer = null;
				miSoundDictKey = -1;
				// New channels count as interruptable, so empty slots never block
				// FindValidChannel.
				mbInterruptable = true; //By default just let caller override
			}

			public void Destroy()
			{
				if (mpPlayer != null)
				{
					mpPlayer.Stop();
					mpPlayer.Dispose();
					mpPlayer = null;
					miSoundDictKey = -1;
				}
			}
		};

		//MEMBER VARIABLES
		public static Pyg_SoundManager mpInstance;

		//For debugging natural text name of sound
		private Dictionary<int, String> mpFilenameLookup;

		//Used when converting filename to dictionary key
		private Dictionary<String, int> mpKeyLookup;

		//Key is number starting at 0 and incrementing, value is Sound
		private Dictionary<int, Sound> mpSoundDict;

		//KeyCode generator
		private int miSoundCounter;

		//How many SoundPlayers to create
		private int miMaxChannels = 64;

		//Use this array to hold and later destroy the SoundPlayers
		private CSoundChannel[] mprgChannels;

		//The index that we are going to use
		private int miCurIdx;

		//Sound Effect Volume(separate BGM and SE volume on your end)
		float mfVolume = 1.0f;

		//Easier access to memory use
		public long mulMemUse;

		//Accessor methods
		public float Volume
		{
			get { return mfVolume; }
			set {
				// Clamped to 0..1. Only players created after the change get the new volume.
				if (value < 0.0f) mfVolume = 0.0f;
				else if (value > 1.0f) mfVolume = 1.0f;
				else mfVolume = value;
			}
		}

		public int MaxChannels
		{
			get { return miMaxChannels; }
		}

		//1.Enforce singleton, 2. Create the sound channels
		public Pyg_SoundManager(int iMaxChannels)
		{
			//Enforce singleton
			if (mpInstance != null) throw new  InvalidProgramException("Only one sound manager may exist at a time!");
			else mpInstance = this;

			//Create mpFilenameLookup
			mpFilenameLookup = new Dictionary<int, String>();
			mpKeyLookup = new Dictionary<string,int>();
			mpSoundDict = new Dictionary<int,Sound>();
			miSoundCounter = 0;

			//Validate and possibly adjust channel amt
			if (iMaxChannels > 128) miMaxChannels = 128;
			else if (iMaxChannels < 4) miMaxChannels = 4;
			else miMaxChannels = iMaxChannels;

			//Create a bunch of slots for sound players
			CreateChannels();

			if (Pyg_Debug.mbDebug_ShowSoundManagerText) Console.WriteLine("SoundManager: " + miMaxChannels + " max channels created");
		}

		//Create the array slots
		private void CreateChannels()
		{
			mprgChannels = new CSoundChannel[miMaxChannels];

			for(int c0=0;c0<miMaxChannels;c0++)
			{
				//Not using Sound Player until you loadsound
				mprgChannels[c0] = new CSoundChannel();
			}
		}

		/// <summary>
		/// Keys are handed out in order from 0. Loading the same file twice throws
		/// ArgumentException at the filename-to-key lookup, and the counter is not advanced.
		/// </summary>
		public int LoadSound(String file)
		{
			int retCode = -1;

			//So later we kno what filenames are associated to the keys
			mpFilenameLookup.Add(miSoundCounter, file);

			//So we convert from filename to key
			mpKeyLookup.Add(file, miSoundCounter);

			//Put the new sound in
			Sound s = new Sound(file);
			mpSoundDict.Add(miSoundCounter, s);

			//Get the size of the file
			FileInfo f = new FileInfo(file);
			// Adds the size of the file on disk across loads, not the decoded size.
			mulMemUse += f.Length;

			if (Pyg_Debug.mbDebug_ShowSoundManagerText) Console.WriteLine("SoundManager: Loading " + file + " (" + String.Format("{0:###,###,###}", f.Length) + ") New MemUse: " +  String.Format("{0:###,###,###}", mulMemUse));

			retCode = miSoundCounter;
			//Create code, inc since we're done using it
			miSoundCounter++;

			return retCode;
		}

		//Go to the next array slot, while checking validity(this hons to know about music/SE channels for interruption)
		public void FindValidChannel()
		{
			//Go to next position
			miCurIdx++;

			//Wrap position if we exceed array size
			if (miCurIdx > miMaxChannels - 1) miCurIdx = 0;

			//Find free channel
			bool gottenAChannel = false;

			//Walk until we find one
			while (gottenAChannel == false)
			{
				// Advances at least one slot per call, giving round-robin reuse. If every channel
				// is non-interruptable and still playing, this keeps spinning until one stops.
				if (mprgChannels[miCurIdx].mpPlayer == null)
					gottenAChannel = true; //If potential channel is null, use it
				else if (mprgChannels[miCurIdx].mbInterruptable == true)
					gottenAChannel = true; //If this channel can be interrupted, use it
				else if (mprgChannels[miCurIdx].mpPlayer.Status == SoundStatus.Stop)
					gottenAChannel = true; //If this channel is stopped(ready to play), use it
				else
				{
					//READY TO MOVE
					miCurIdx++;
					if (miCurIdx > miMaxChannels - 1) miCurIdx = 0;

					gottenAChannel = false;
				}
			}
		}

		//Choosing channel here using round-robin for always-interruptable sounds(SE) or fixed channel for interruptable sound, like events
		public void PlaySound(int iSoundIndex, float fPitch = 1.0f, bool bInterruptable = true)
		{
			//Now we have the new index, now we can potentially unload and reload soundplayers
			FindValidChannel();

			//Now check if we can actually use this channel
			if (mprgChannels[miCurIdx].mpPlayer != null)
			{
				//Stop, kill the existing soundplayer and put in the new one
				mprgChannels[miCurIdx].mpPlayer.Stop();
				// A chosen channel may still be playing if it is interruptable; that sound is cut
				// off here.
				mprgChannels[miCurIdx].mpPlayer.Dispose();
				mprgChannels[miCurIdx].mpPlayer = null;
				mprgChannels[miCurIdx].miSoundDictKey = -1;
			}

			//Alloc new player
			mprgChannels[miCurIdx].mpPlayer = mpSoundDict[iSoundIndex].CreatePlayer();
			// An unknown index throws KeyNotFoundException from mpSoundDict.
			mprgChannels[miCurIdx].miSoundDictKey = iSoundIndex;
			// A non-interruptable channel is skipped by FindValidChannel until its player reports
			// Stop.
			mprgChannels[miCurIdx].mbInterruptable = bInterruptable;

			//Update ALL values
			mprgChannels[miCurIdx].mpPlayer.Volume = this.mfVolume;
			if (Pyg_Debug.mbDebug_ShowSoundPlayText) Console.WriteLine("SoundManager: Playing SE#" + mprgChannels[miCurIdx].miSoundDictKey + " on CH#" + miCurIdx + ": " +  mpFilenameLookup[mprgChannels[miCurIdx].miSoundDictKey]);

			// 1.0 plays at normal rate.
			mprgChannels[miCurIdx].mpPlayer.PlaybackRate = fPitch;
			mprgChannels[miCurIdx].mpPlayer.Play();
		}

		//Play sound while allowing fPitch and bInterruptables to be defaults
		public void PlaySound(String strFilename)
		{
			// An unknown filename throws KeyNotFoundException.
			PlaySound(mpKeyLookup[strFilename]);
		}

		//Kill all active sound channels and soundplayers
		public void Destroy()
		{
			//Destroy all sounds contained in the sound dict
			foreach (KeyValuePair<int, Sound> item in mpSoundDict)
			{
				item.Value.Dispose();
			}

			//Kill all sound channels
			for (int c0 = 0; c0 < miMaxChannels; c0++)
			{
				mprgChannels[c0].Destroy();
				// Channels are nulled, so the manager cannot play again after Destroy; a new
				// instance is needed.
				mprgChannels[c0] = null;
			}

			//Kill dictionaries
			mpSoundDict.Clear();
			mpFilenameLookup.Clear();
			mpKeyLookup.Clear();

			// Cleared so a new manager can be constructed.
			mpInstance = null;

			if (Pyg_Debug.mbDebug_ShowSoundManagerText) Console.WriteLine("SoundManager: Destroyed");
		}
	}
}
