// Stand-in for the PSM runtime (Sce.PlayStation.Core.Input): the touch screen, fed from an input script.
//
// Input script (file named by env PSM_INPUT), one event a line; blank lines are ignored:
//   <frame> down <x> <y>    a new finger touches (IDs 0, 1, 2... in order of appearance)
//   <frame> move <x> <y>    the finger still down nearest to (x,y) moves there
//   <frame> up <x> <y>      the finger still down nearest to (x,y) is lifted there
//   <frame> quit            SystemEvents.CheckEvents ends the process (exit code 0) from this frame on
// x,y are screen pixels, origin top-left (960x544). <frame> counts SwapBuffers calls; frame 0 is the frame
// current when the script is loaded (at start, or when PSM_INPUT changes value).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Input
{
	/// <summary>
	/// This stub has no None or Canceled status, both of which PSM's TouchStatus defines, so a
	/// cancelled touch never reaches callers here.
	/// </summary>
	public enum TouchStatus
	{
		Down,
		Up,
		Move,
	}

	// X, Y in the device's normalised coordinates: -0.5 (left/top) .. 0.5 (right/bottom).
	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X;
		public float Y;
	}

	public static class Touch
	{
		// Every finger down in the current frame: Down on its down frame, Move after, Up on its up frame.
		public static List<TouchData> GetData(int deviceIndex)
		{
			List<TouchData> pData = new List<TouchData>();
			lock (InputScript.mpLock)
			{
				InputScript.Load();
				int iFrame = GraphicsContext.miFrame - InputScript.miStartFrame;
				foreach (InputScript.Finger pFinger in InputScript.mpFingers)
				{
					if ((iFrame < pFinger.miDown) || (iFrame > pFinger.miUp))
					{
						continue;
					}
					TouchData pTouch = new TouchData();
					pTouch.ID = pFinger.miID;
					pTouch.Status = (iFrame == pFinger.miDown) ? TouchStatus.Down : ((iFrame == pFinger.miUp) ? TouchStatus.Up : TouchStatus.Move);
					for (int i = 0; (i < pFinger.mpFrames.Count) && (pFinger.mpFrames[i] <= iFrame); i++)
					{
						pTouch.X = pFinger.mpX[i] / 960.0f - 0.5f;
						pTouch.Y = pFinger.mpY[i] / 544.0f - 0.5f;
					}
					pData.Add(pTouch);
				}
			}
			return pData;
		}
	}

	internal static class InputScript
	{
		internal class Finger
		{
			public int miID;
			public int miDown;
			public int miUp = int.MaxValue;
			public List<int> mpFrames = new List<int>();
			public List<float> mpX = new List<float>();
			public List<float> mpY = new List<float>();
		}

		internal static object mpLock = new object();
		internal static List<Finger> mpFingers = new List<Finger>();
		internal static int miStartFrame;
		internal static int miQuit = int.MaxValue;
		private static string mstrLoaded;

		// (Re)reads the script when PSM_INPUT has a new value; its frame 0 is the current frame.
		internal static void Load()
		{
			string strPath = System.Environment.GetEnvironmentVariable("PSM_INPUT");
			if (strPath == mstrLoaded)
			{
				return;
			}
			mstrLoaded = strPath;
			miStartFrame = GraphicsContext.miFrame;
			miQuit = int.MaxValue;
			mpFingers = new List<Finger>();
			if (string.IsNullOrEmpty(strPath))
			{
				return;
			}
			foreach (string strLine in File.ReadAllLines(strPath))
			{
				string[] rgstrWords = strLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (rgstrWords.Length == 0)
				{
					continue;
				}
				int iFrame = int.Parse(rgstrWords[0], CultureInfo.InvariantCulture);
				if (rgstrWords[1] == "quit")
				{
					miQuit = Math.Min(miQuit, iFrame);
					continue;
				}
				float fX = float.Parse(rgstrWords[2], CultureInfo.InvariantCulture);
				float fY = float.Parse(rgstrWords[3], CultureInfo.InvariantCulture);
				Finger pFinger = null;
				if (rgstrWords[1] == "down")
				{
					pFinger = new Finger();
					pFinger.miID = mpFingers.Count;
					pFinger.miDown = iFrame;
					mpFingers.Add(pFinger);
				}
				else
				{
					float fBest = float.MaxValue;
					foreach (Finger pDown in mpFingers)
					{
						int iLast = pDown.mpFrames.Count - 1;
						float fDist = (pDown.mpX[iLast] - fX) * (pDown.mpX[iLast] - fX) + (pDown.mpY[iLast] - fY) * (pDown.mpY[iLast] - fY);
						if ((pDown.miUp == int.MaxValue) && (fDist < fBest))
						{
							fBest = fDist;
							pFinger = pDown;
						}
					}
					if (pFinger == null)
					{
						continue;
					}
					if (rgstrWords[1] == "up")
					{
						pFinger.miUp = iFrame;
					}
				}
				pFinger.mpFrames.Add(iFrame);
				pFinger.mpX.Add(fX);
				pFinger.mpY.Add(fY);
			}
		}
	}
}
