using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace PSM_Pygmy_Lib
{
	// Polls the touch screen (ProcessTouch, input side) and hands the samples to the gesture listeners (ProcessGestures, update side).
	public static class Pyg_TouchInput
	{
		public const int WAIT_POLL_TIME_MS = 16;							// input poll interval: one 60 Hz frame
		public const float GESTURE_TAP_UP_WAIT_MS = 500.0f;					// a touch held longer becomes a long press (or a drag)
		public const float GESTURE_LONGPRESS_MAX_RANGE = 10.0f;				// px moved before that time: a drag
		public const float GESTURE_LONGPRESS_CANCEL_MAX_RANGE = 150.0f;		// px moved during a long press: cancelled

		private static object mpoQueueMutex = new object();
		private static Queue<KeyValuePair<Pyg_Finger, long>> mpSampleQueue = new Queue<KeyValuePair<Pyg_Finger, long>>();

		private static List<Pyg_GestureListener> mpListeners = new List<Pyg_GestureListener>();
		private static Dictionary<uint, Pyg_GestureListener> mpFingerOwners = new Dictionary<uint, Pyg_GestureListener>();	// null: a touch no listener took

		private static GestureEvent_EmptyTouchUp mdelEmptyTouchUp;
		private static bool mbEmptyTouchEnabled;

		public static void ProcessTouch()
		{
			List<TouchData> pTouches = Touch.GetData(0);
			// One timestamp, in Stopwatch ticks, is shared by every finger of this poll.
			long lTimeStamp = Stopwatch.GetTimestamp();
			float fScreenW = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fScreenH = Pyg_Graphics.mpInstance.GContext.Screen.Height;

			// ProcessGestures drains this queue from the update side, so every access to it goes
			// through this lock.
			lock (mpoQueueMutex)
			{
				foreach (TouchData pTouch in pTouches)
				{
					Pyg_Finger pFinger = new Pyg_Finger();
					pFinger.muiTrackingID = (uint)(pTouch.ID + 1);
					// Maps normalised -0.5..0.5 to pixels: on a 960-wide screen, X -0.5 gives 0, 0
					// gives 480 and 0.5 gives 960.
					pFinger.mfX = (pTouch.X + 0.5f) * fScreenW;
					pFinger.mfY = (pTouch.Y + 0.5f) * fScreenH;
					pFinger.mpStatus = pTouch.Status;
					mpSampleQueue.Enqueue(new KeyValuePair<Pyg_Finger, long>(pFinger, lTimeStamp));
				}
			}
		}

		// A finger belongs to the top-most (last registered) listener whose rect holds it when it goes down, and follows it until up.
		public static void ProcessGestures()
		{
			while (true)
			{
				KeyValuePair<Pyg_Finger, long> pSample;
				// Only the dequeue is locked. ProcessInput and the delegate run outside the lock,
				// so ProcessTouch is not held up by them.
				lock (mpoQueueMutex)
				{
					if (mpSampleQueue.Count == 0)
					{
						return;
					}
					pSample = mpSampleQueue.Dequeue();
				}

				Pyg_Finger pFinger = pSample.Key;
				Pyg_GestureListener pOwner = null;
				if (pFinger.mpStatus == TouchStatus.Down)
				{
					for (int i = mpListeners.Count - 1; i >= 0; --i)
					{
						if (mpListeners[i].ListenRect.Contains(pFinger.mfX, pFinger.mfY))
						{
							pOwner = mpListeners[i];
							break;
						}
					}
					// Stored even when null, so the finger's later samples reach no listener and
					// its Up goes to the empty-touch delegate.
					mpFingerOwners[pFinger.muiTrackingID] = pOwner;
				}
				else if (!mpFingerOwners.TryGetValue(pFinger.muiTrackingID, out pOwner))
				{
					// A Move or Up whose Down was never seen is dropped.
					continue;
				}

				if (pOwner != null)
				{
					pOwner.ProcessInput(pFinger, pSample.Value);
				}
				else if (pFinger.mpStatus == TouchStatus.Up && mbEmptyTouchEnabled && mdelEmptyTouchUp != null)
				{
					mdelEmptyTouchUp(new Vector2(pFinger.mfX, pFinger.mfY));
				}

				if (pFinger.mpStatus == TouchStatus.Up)
				{
					// Freed on Up so a later Down may reuse the ID.
					mpFingerOwners.Remove(pFinger.muiTrackingID);
				}
			}
		}

		public static void RegisterGestureListener(Pyg_GestureListener pListener)
		{
			mpListeners.Add(pListener);
		}

		public static void DeregisterGestureListener(Pyg_GestureListener pListener)
		{
			mpListeners.Remove(pListener);
		}

		public static void RegisterEmptyTouchUpDelegate(GestureEvent_EmptyTouchUp pDelegate)
		{
			mdelEmptyTouchUp += pDelegate;
		}

		public static void DeregisterAllEmptyTouchDelegates()
		{
			mdelEmptyTouchUp = null;
		}

		public static void EnableEmptyTouchHandling()
		{
			mbEmptyTouchEnabled = true;
		}

		public static void DisableEmptyTouchHandling()
		{
			mbEmptyTouchEnabled = false;
		}
	}
}
