/*
 * Turns a stream of per-finger touch samples into tap, long-press, drag and pinch callbacks.
 * ProcessInput appends each sample to a history list keyed by tracking ID, then hands it to the
 * handler for the current ListenerState, which may raise events through the registered delegates
 * and switch state. The CallEvent_ methods read oldest, latest and second-latest positions from
 * those histories, so a sample must be stored before its handler runs. muiOtherFingerDownID holds
 * the finger that began the gesture, with 0 meaning none, and the tap, drag and pinch paths all
 * read and clear it.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using PSM_Pygmy_Lib;

namespace PSM_Pygmy_Lib
{

	/// <summary>
	/// Time limits are checked only inside ProcessInput, so a long press or drag begins on the
	/// first sample that arrives after the wait has passed, not at the moment it elapses.
	/// </summary>
	public class Pyg_GestureListener
	{
		private enum GestureEventType
		{
			TouchDown,
			TouchUp
		}

		/// <summary>
		/// Samples for each tracking ID, oldest first; AddToHistory caps each list at 1000 entries
		/// and RemoveHistory drops the whole entry when a gesture ends.
		/// </summary>
		private Dictionary<uint, List<Pyg_Finger>> mpDataHistoryDict;

		private Pyg_RectF mpListenRect;
		private enum ListenerState
		{
			IDLE,
			WAITING_SHORT_UP,
			WAITING_LONG_UP,
			WAITING_DRAG_UP,
			WAITING_PINCH_UP
		}
		/// <summary>
		/// Starts as IDLE, the enum's first member, before any input or ResetState call.
		/// </summary>
		private ListenerState meState;

		// Common values
		private float mfTapWaitTimeMS;
		/// <summary>
		/// Tracking ID of the gesture's first finger; StateIdle only adopts a new first finger
		/// while this is 0.
		/// </summary>
		private UInt32 muiOtherFingerDownID;

		/// <summary>
		/// All flags start false and EnableDetector only ever sets them true; TouchDown and TapUp
		/// both depend on mbTapEnabled.
		/// </summary>
		private bool mbTapEnabled;
		private bool mbLongPressEnabled;
		private bool mbDragEnabled;
		private bool mbPinchEnabled;
		private bool mbTouchUpEnabled;

		/// <summary>
		/// Timestamp of the first finger's Down; StateWaitShort divides the difference by
		/// Stopwatch.Frequency, so it is expected in Stopwatch ticks.
		/// </summary>
		private long mlTimeStamp;
		
		// Event delegates
		private GestureEvent_TouchDown mdelTouchDown;
		private GestureEvent_TapUp mdelTapUp;
		private GestureEvent_TouchUp mdelTouchUp;
		private GestureEvent_DragStart mdelDragStart;
		private GestureEvent_DragMove mdelDragMove;
		private GestureEvent_DragEnd mdelDragEnd;
		private GestureEvent_LongPStart mdelLongPStart;
		private GestureEvent_LongPMove mdelLongPMove;
		private GestureEvent_LongPEnd mdelLongPEnd;
		private GestureEvent_LongPCancel mdelLongPCancel;
		private GestureEvent_PinchStart mdelPinchStart;
		private GestureEvent_PinchMove mdelPinchMove;
		private GestureEvent_PinchEnd mdelPinchEnd;

		/// <summary>
		/// Getter and setter each build a new Pyg_RectF from the given one rather than handing out
		/// or storing the argument itself.
		/// </summary>
		public Pyg_RectF ListenRect {
			get {
				return new Pyg_RectF(mpListenRect);
			}
			set {
				mpListenRect = new Pyg_RectF(value);
			}
		}
		
		public Pyg_GestureListener()
		{
			mpDataHistoryDict = new Dictionary<uint, List<Pyg_Finger>>();
		}

		/// <summary>
		/// Sets only the listen region; the constructor has already created the history dictionary.
		/// </summary>
		public void Init(Pyg_RectF pRegion)
		{
			mpListenRect = new Pyg_RectF(pRegion);
		}

		/// <summary>
		/// Returns to IDLE and forgets the first finger, but leaves histories, delegates and
		/// detector flags as they are; a leftover history is appended to if that tracking ID
		/// reappears.
		/// </summary>
		public void ResetState()
		{
			meState = ListenerState.IDLE;
			mfTapWaitTimeMS = 0.0f;
			muiOtherFingerDownID = 0;
		}

		// Register delegate functions
		public void RegisterDelegate(GestureEvent_TouchDown pDelegate)
		{
			// Each overload replaces any earlier delegate of its type; null turns that event off,
			// since every CallEvent_ method tests for null first.
			mdelTouchDown = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_TapUp pDelegate)
		{
			mdelTapUp = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_TouchUp pDelegate)
		{
			mdelTouchUp = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_DragStart pDelegate)
		{
			mdelDragStart = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_DragMove pDelegate)
		{
			mdelDragMove = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_DragEnd pDelegate)
		{
			mdelDragEnd = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_LongPStart pDelegate)
		{
			mdelLongPStart = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_LongPMove pDelegate)
		{
			mdelLongPMove = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_LongPEnd pDelegate)
		{
			mdelLongPEnd = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_LongPCancel pDelegate)
		{
			mdelLongPCancel = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_PinchStart pDelegate)
		{
			mdelPinchStart = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_PinchMove pDelegate)
		{
			mdelPinchMove = pDelegate;
		}
		public void RegisterDelegate(GestureEvent_PinchEnd pDelegate)
		{
			mdelPinchEnd = pDelegate;
		}

		// Enable Detector for each type
		public void EnableDetector(DetectorType eType)
		{
			// Unlisted types are ignored, and once set a flag stays true for the listener's
			// lifetime.
			switch(eType)
			{
			case DetectorType.TouchUpDetector:
				mbTouchUpEnabled = true;
				break;
			case DetectorType.TapDetector:
				mbTapEnabled = true;
				break;
			case DetectorType.LongPressDetector:
				mbLongPressEnabled = true;
				break;
			case DetectorType.DragDetector:
				mbDragEnabled = true;
				break;
			case DetectorType.PinchDetector:
				mbPinchEnabled = true;
				break;
			}
		}

		// Event function handler
		private void CallEvent_TapUp(UInt32 trackingID)
		{
			if(mdelTapUp != null)
			{
				// Start is the oldest retained sample and end the latest, which for a tap is the
				// Up sample ProcessInput just stored.
				Pyg_Finger pStart = mpDataHistoryDict[trackingID][0];
				Vector2 vStart = new Vector2(pStart.mfX, pStart.mfY);

				Pyg_Finger pEnd = mpDataHistoryDict[trackingID][mpDataHistoryDict[trackingID].Count-1];
				Vector2 vEnd = new Vector2(pEnd.mfX, pEnd.mfY);

				mdelTapUp(vStart, vEnd);
			}
		}

		private void CallEvent_TouchUp(UInt32 trackingID) {
			if(mdelTouchUp != null)
			{
				Pyg_Finger pStart = mpDataHistoryDict[trackingID][0];
				Vector2 vStart = new Vector2(pStart.mfX, pStart.mfY);
				
				Pyg_Finger pEnd = mpDataHistoryDict[trackingID][mpDataHistoryDict[trackingID].Count-1];
				Vector2 vEnd = new Vector2(pEnd.mfX, pEnd.mfY);
				
				mdelTouchUp(vStart, vEnd);
			}
		}

		private void CallEvent_TouchDown(UInt32 trackingID)
		{
			if(mdelTouchDown != null)
			{
				// Reports the finger's oldest sample, normally the Down that started it.
				Pyg_Finger pData = mpDataHistoryDict[trackingID][0];
				Vector2 vPos = new Vector2(pData.mfX, pData.mfY);

				mdelTouchDown(vPos);
			}
		}

		private void CallEvent_DragStart(UInt32 trackingID)
		{
			if(mdelDragStart != null)
			{
				// Reports where the drag began, not where the finger is now.
				Pyg_Finger pData = mpDataHistoryDict[trackingID][0];
				Vector2 vPos = new Vector2(pData.mfX, pData.mfY);
				mdelDragStart(vPos);
			}
		}

		private void CallEvent_DragMove(UInt32 trackingID)
		{
			if(mdelDragMove != null)
			{
				List<Pyg_Finger> pList = mpDataHistoryDict[trackingID];
				Vector2 vDif = new Vector2(0.0f, 0.0f);

				// The step is second-latest minus latest: a move from (10,10) to (15,10) reports
				// (-5,0); with one sample it stays zero.
				if(pList.Count >= 2)
				{
					Pyg_Finger pPrev = pList[pList.Count-1];
					Pyg_Finger pNext = pList[pList.Count-2];

					vDif.X = pNext.mfX - pPrev.mfX;
					vDif.Y = pNext.mfY - pPrev.mfY;
				}
				mdelDragMove (vDif);
			}
		}

		private void CallEvent_DragEnd(UInt32 trackingID)
		{
			if(mdelDragEnd != null)
			{
				List<Pyg_Finger> pList = mpDataHistoryDict[trackingID];
				Vector2 vDif = new Vector2(0.0f, 0.0f);
				Vector2 vEnd = new Vector2(0.0f, 0.0f);
				
				if(pList.Count >= 2)
				{
					Pyg_Finger pPrev = pList[pList.Count-1];
					Pyg_Finger pNext = pList[pList.Count-2];

					vDif.X = pNext.mfX - pPrev.mfX;
					vDif.Y = pNext.mfY - pPrev.mfY;

					// An Up sample can repeat the last move's position, giving a zero step; then
					// the third-latest sample is used instead, e.g. samples (0,0), (4,0), (4,0 Up)
					// give (-4,0).
					if(pPrev.mpStatus == TouchStatus.Up && pList.Count >= 3) {
						if(vDif.X == 0.0f && vDif.Y == 0.0f)
						{
							pNext = pList[pList.Count-3];
							vDif.X = pNext.mfX - pPrev.mfX;
							vDif.Y = pNext.mfY - pPrev.mfY;
						}
					}

					// End position is the latest sample of the given finger.
					vEnd.X = pPrev.mfX;
					vEnd.Y = pPrev.mfY;
				}

				mdelDragEnd (vEnd, vDif);
			}
		}
	
		private void CallEvent_LongPStart(UInt32 trackingID)
		{
			if(mdelLongPStart != null)
			{
				Pyg_Finger pData = mpDataHistoryDict[trackingID][0];
				Vector2 vPos = new Vector2(pData.mfX, pData.mfY);

				mdelLongPStart(vPos);
			}
		}

		private void CallEvent_LongPMove(UInt32 trackingID)
		{
			if(mdelLongPMove != null)
			{
				List<Pyg_Finger> pList = mpDataHistoryDict[trackingID];
				Vector2 vDif = new Vector2(0.0f, 0.0f);
				
				// Same second-latest minus latest step as DragMove.
				if(pList.Count >= 2)
				{
					Pyg_Finger pPrev = pList[pList.Count-1];
					Pyg_Finger pNext = pList[pList.Count-2];
					
					vDif.X = pNext.mfX - pPrev.mfX;
					vDif.Y = pNext.mfY - pPrev.mfY;
				}

				mdelLongPMove(vDif);
			}
		}

		private void CallEvent_LongPCancel(UInt32 trackingID)
		{
			if(mdelLongPCancel != null)
			{
				List<Pyg_Finger> pList = mpDataHistoryDict[trackingID];
				Vector2 vDif = new Vector2(0.0f, 0.0f);
				Vector2 vEnd = new Vector2(0.0f, 0.0f);
				
				// Latest position and last step, as in LongPEnd; called when a second finger goes
				// down or the finger strays too far.
				if(pList.Count >= 2)
				{
					Pyg_Finger pPrev = pList[pList.Count-1];
					Pyg_Finger pNext = pList[pList.Count-2];
					
					vDif.X = pNext.mfX - pPrev.mfX;
					vDif.Y = pNext.mfY - pPrev.mfY;
					
					vEnd.X = pPrev.mfX;
					vEnd.Y = pPrev.mfY;
				}
				
				mdelLongPCancel(vEnd, vDif);
			}
		}

		private void CallEvent_LongPEnd(UInt32 trackingID)
		{
			if(mdelLongPEnd != null)
			{
				List<Pyg_Finger> pList = mpDataHistoryDict[trackingID];
				Vector2 vDif = new Vector2(0.0f, 0.0f);
				Vector2 vEnd = new Vector2(0.0f, 0.0f);
				
				if(pList.Count >= 2)
				{
					Pyg_Finger pPrev = pList[pList.Count-1];
					Pyg_Finger pNext = pList[pList.Count-2];

					vDif.X = pNext.mfX - pPrev.mfX;
					vDif.Y = pNext.mfY - pPrev.mfY;
					
					vEnd.X = pPrev.mfX;
					vEnd.Y = pPrev.mfY;
				}
				
				mdelLongPEnd(vEnd, vDif);
			}
		}

		private void CallEvent_PinchStart(UInt32 trackingID)
		{
			if(mdelPinchStart != null)
			{
				// The first finger's history must still exist here; the dictionary indexer throws
				// KeyNotFoundException otherwise.
				List<Pyg_Finger> pListSecond = mpDataHistoryDict[muiOtherFingerDownID];
				List<Pyg_Finger> pListMain   = mpDataHistoryDict[trackingID];
				Vector2 vDifSecond = new Vector2(0.0f, 0.0f);
				Vector2 vDifMain   = new Vector2(0.0f, 0.0f);
				
				// Despite the names, both vectors are latest absolute positions: the first
				// finger's, then the given finger's.
				if(pListSecond.Count >= 1 && pListMain.Count >= 1)
				{
					Pyg_Finger pPrevSecond = pListSecond[pListSecond.Count-1];
					Pyg_Finger pPrevMain   = pListMain[pListMain.Count-1];
					
					vDifSecond.X = pPrevSecond.mfX;
					vDifSecond.Y = pPrevSecond.mfY;
					
					vDifMain.X = pPrevMain.mfX;
					vDifMain.Y = pPrevMain.mfY;
				}

				mdelPinchStart(vDifSecond, vDifMain);
			}
		}

		private void CallEvent_PinchMove(UInt32 trackingID)
		{
			// Moves of the first finger raise nothing; only the other finger's moves report both
			// fingers' latest positions.
			if(trackingID == muiOtherFingerDownID) {
				return;
			}

			if(mdelPinchMove != null)
			{
				List<Pyg_Finger> pListSecond = mpDataHistoryDict[muiOtherFingerDownID];
				List<Pyg_Finger> pListMain   = mpDataHistoryDict[trackingID];
				Vector2 vDifSecond = new Vector2(0.0f, 0.0f);
				Vector2 vDifMain   = new Vector2(0.0f, 0.0f);
				
				if(pListSecond.Count >= 1 && pListMain.Count >= 1)
				{
					Pyg_Finger pPrevSecond = pListSecond[pListSecond.Count-1];
					Pyg_Finger pPrevMain   = pListMain[pListMain.Count-1];
					
					vDifSecond.X = pPrevSecond.mfX;
					vDifSecond.Y = pPrevSecond.mfY;
					
					vDifMain.X = pPrevMain.mfX;
					vDifMain.Y = pPrevMain.mfY;
				}
				
				mdelPinchMove(vDifSecond, vDifMain);
			}
		}

		private void CallEvent_PinchEnd(UInt32 trackingID)
		{
			// Runs before the histories are removed, so the lifting finger's last position is its
			// Up sample.
			if(mdelPinchEnd != null)
			{
				List<Pyg_Finger> pListSecond = mpDataHistoryDict[muiOtherFingerDownID];
				List<Pyg_Finger> pListMain   = mpDataHistoryDict[trackingID];
				Vector2 vDifSecond = new Vector2(0.0f, 0.0f);
				Vector2 vDifMain   = new Vector2(0.0f, 0.0f);
				
				if(pListSecond.Count >= 1 && pListMain.Count >= 1)
				{
					Pyg_Finger pPrevSecond = pListSecond[pListSecond.Count-1];
					Pyg_Finger pPrevMain   = pListMain[pListMain.Count-1];
					
					vDifSecond.X = pPrevSecond.mfX;
					vDifSecond.Y = pPrevSecond.mfY;
					
					vDifMain.X = pPrevMain.mfX;
					vDifMain.Y = pPrevMain.mfY;
				}
				
				mdelPinchEnd(vDifSecond, vDifMain);
			}
		}

		// Data control functions
		private void AddToHistory(Pyg_Finger pData)
		{
			if(mpDataHistoryDict.ContainsKey(pData.muiTrackingID)) {
				List<Pyg_Finger> pList = mpDataHistoryDict[pData.muiTrackingID];
				pList.Add(pData);
				// Dropping the oldest sample keeps at most 1000, so for very long gestures the
				// start position used elsewhere is the oldest retained sample.
				if(pList.Count > 1000) {
					pList.RemoveAt(0);
				}
			}
			else
			{
				List<Pyg_Finger> pList = new List<Pyg_Finger>();
				pList.Add(pData);
				// A tracking ID seen for the first time gets a new one-element list.
				mpDataHistoryDict.Add(pData.muiTrackingID, pList);
			}
		}

		private void RemovePinchFinger(UInt32 uiTrackinID) {
			// Forgets the first finger only when it is the ID being removed.
			if(muiOtherFingerDownID == uiTrackinID) {
				muiOtherFingerDownID = 0;
			}
		}

		private void RemoveHistory(UInt32 uiTrackingID) {
			// Unknown IDs are a no-op.
			if(mpDataHistoryDict.ContainsKey(uiTrackingID)) {
				List<Pyg_Finger> pList = mpDataHistoryDict[uiTrackingID];
				pList.Clear();
				mpDataHistoryDict.Remove(uiTrackingID);
			}
		}

		/// <summary>
		/// Straight-line distance from oldest to latest sample; 0 for an unknown ID or a single
		/// sample. Example: (10,10) to (13,14) gives 5.
		/// </summary>
		private float GetDistanceFromStart(UInt32 uiTrackingID) {
			float fDistance = 0.0f;
			List<Pyg_Finger> pData = null;
			if(mpDataHistoryDict.ContainsKey(uiTrackingID)) {
				pData = mpDataHistoryDict[uiTrackingID];
			} else {
				return fDistance;
			}

			Vector2 vBegin = new Vector2(0.0f, 0.0f);
			Vector2 vEnd   = new Vector2(0.0f, 0.0f);
			Vector2 vDif   = new Vector2(0.0f, 0.0f);

			if(pData.Count >= 2) {
				Pyg_Finger pTemp;
				pTemp = pData[pData.Count-1];

				vEnd.X = pTemp.mfX;
				vEnd.Y = pTemp.mfY;

				pTemp = pData[0];

				vBegin.X = pTemp.mfX;
				vBegin.Y = pTemp.mfY;

				vDif.X = (vEnd.X - vBegin.X);
				vDif.Y = (vEnd.Y - vBegin.Y);

				fDistance = vDif.Length();
			}
			return fDistance;
		}

		// State Handlers
		private void StateIdle(Pyg_Finger pData, long lProcTimeStamp) {
			// The first Down becomes the gesture's first finger and starts the tap timer; a Down
			// while a first finger is still recorded goes straight to pinch if enabled, otherwise
			// it is only kept in history.
			if(pData.mpStatus == TouchStatus.Down) {
				if(muiOtherFingerDownID == 0) {
					muiOtherFingerDownID = pData.muiTrackingID;
					if(mbTapEnabled) {
						CallEvent_TouchDown(pData.muiTrackingID);
					}
					mlTimeStamp = lProcTimeStamp;
					meState = ListenerState.WAITING_SHORT_UP;
				} else {
					if(mbPinchEnabled) {
						CallEvent_PinchStart(pData.muiTrackingID);
						meState = ListenerState.WAITING_PINCH_UP;
					}
				}

			} else if(pData.mpStatus == TouchStatus.Up) {
				// An Up with no gesture running just discards that finger's history.
				RemoveHistory(pData.muiTrackingID);
			}
		}

		/// <summary>
		/// Elapsed time example: with Frequency 10,000,000 and a 2,500,000-tick gap,
		/// mfTapWaitTimeMS is 250.
		/// </summary>
		private void StateWaitShort(Pyg_Finger pData, long lProcTimeStamp) {
			// Measure time 
			mfTapWaitTimeMS = (float)((double)(lProcTimeStamp-mlTimeStamp) / System.Diagnostics.Stopwatch.Frequency * 1000.0);

			// Check Up Conditions
			if(pData.mpStatus == TouchStatus.Up) {

				// Call Delegates
				if(mbTapEnabled) {
					CallEvent_TapUp(pData.muiTrackingID);
				}

				// Whichever finger lifted, muiOtherFingerDownID ends at 0; if it was the first
				// finger, RemovePinchFinger already zeroed it and the follow-up calls act on ID 0.
				RemoveHistory(pData.muiTrackingID);
				RemovePinchFinger(pData.muiTrackingID);
				if(muiOtherFingerDownID != pData.muiTrackingID) {
					RemoveHistory(muiOtherFingerDownID);
					RemovePinchFinger(muiOtherFingerDownID);
					muiOtherFingerDownID = 0;
				}
				meState = ListenerState.IDLE;
			} else if(mfTapWaitTimeMS > Pyg_TouchInput.GESTURE_TAP_UP_WAIT_MS) {
				// Long press wins when both long press and drag are enabled; with neither, the
				// listener waits here for the Up.
				if(mbLongPressEnabled && !mbDragEnabled) {
					CallEvent_LongPStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_LONG_UP;
				} else if(mbDragEnabled && !mbLongPressEnabled) {
					CallEvent_DragStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_DRAG_UP;
				} else if(mbDragEnabled && mbLongPressEnabled) {
					CallEvent_LongPStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_LONG_UP;
				}
			} else {
				// Call pinch start
				if(pData.mpStatus == TouchStatus.Down && mbPinchEnabled) {
					// Before the timeout, a second finger's Down starts a pinch when enabled.
					CallEvent_PinchStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_PINCH_UP;
				} else {

					// Otherwise moving beyond GESTURE_LONGPRESS_MAX_RANGE from the first sample
					// starts a drag early; without drag enabled it keeps waiting.
					float fDis = GetDistanceFromStart(pData.muiTrackingID);
					if(fDis > Pyg_TouchInput.GESTURE_LONGPRESS_MAX_RANGE) {
						if(mbDragEnabled) {
							CallEvent_DragStart(pData.muiTrackingID);
							meState = ListenerState.WAITING_DRAG_UP;
						}
					}
				}
			}
		}
		
		private void StateWaitLong(Pyg_Finger pData) {
			// The return keeps the code below from running LongPMove on a finger whose history was
			// just removed.
			if(pData.mpStatus == TouchStatus.Up) {
				if(mbLongPressEnabled) {
					CallEvent_LongPEnd(pData.muiTrackingID);
				} else if(mbTouchUpEnabled) {
					CallEvent_TouchUp(pData.muiTrackingID);
				}

				RemoveHistory(pData.muiTrackingID);
				RemovePinchFinger(pData.muiTrackingID);
				meState = ListenerState.IDLE;
				return;
			} else if(pData.mpStatus == TouchStatus.Down) {
				// Move it to pinch.
				CallEvent_LongPCancel(pData.muiTrackingID);

				if(mbPinchEnabled) {
					CallEvent_PinchStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_PINCH_UP;
				}
			}

			// A Down also reaches this check: the new finger has one sample, distance 0, so
			// LongPMove fires for it with a zero step even after switching to pinch.
			float fDis = GetDistanceFromStart(pData.muiTrackingID);
			// Straying beyond GESTURE_LONGPRESS_CANCEL_MAX_RANGE cancels the press and becomes a
			// drag if enabled, else abandons the gesture.
			if(fDis > Pyg_TouchInput.GESTURE_LONGPRESS_CANCEL_MAX_RANGE) {
				CallEvent_LongPCancel(pData.muiTrackingID);
				if(mbDragEnabled) {
					CallEvent_DragStart(pData.muiTrackingID);
					meState = ListenerState.WAITING_DRAG_UP;
				} else {
					RemoveHistory(pData.muiTrackingID);
					RemovePinchFinger(pData.muiTrackingID);
					meState = ListenerState.IDLE;
				}
			} else {
				CallEvent_LongPMove(pData.muiTrackingID);
			}
		}

		private void StateWaitDrag(Pyg_Finger pData) {
			if(pData.mpStatus == TouchStatus.Up) {
				CallEvent_DragEnd(pData.muiTrackingID);

				RemoveHistory(pData.muiTrackingID);
				RemovePinchFinger(pData.muiTrackingID);
				if(muiOtherFingerDownID != pData.muiTrackingID) {
					RemoveHistory(muiOtherFingerDownID);
					RemovePinchFinger(muiOtherFingerDownID);
					muiOtherFingerDownID = 0;
				}
				meState = ListenerState.IDLE;
			} else if(pData.mpStatus == TouchStatus.Down) {
				// With pinch enabled the drag is closed and a pinch begins; otherwise the extra
				// finger is only kept in history.
				if(muiOtherFingerDownID == 0) {
					muiOtherFingerDownID = pData.muiTrackingID;
					if(mbPinchEnabled) {
						// The drag is ended on the new finger's one-sample history, so DragEnd
						// receives zero vectors.
						CallEvent_DragEnd(pData.muiTrackingID);
						CallEvent_PinchStart(pData.muiTrackingID);
						meState = ListenerState.WAITING_PINCH_UP;
					}
				} else {
					if(mbPinchEnabled) {
						// Here the drag is ended from the first finger's history, giving its last
						// position and step.
						CallEvent_DragEnd(muiOtherFingerDownID);
						CallEvent_PinchStart(pData.muiTrackingID);
						meState = ListenerState.WAITING_PINCH_UP;
					}
				}

			} else if(pData.mpStatus == TouchStatus.Move) {
				// Move samples of any finger report a step from that finger's own history.
				CallEvent_DragMove(pData.muiTrackingID);
			}
		}

		private void StateWaitPinch(Pyg_Finger pData) {
			if(pData.mpStatus == TouchStatus.Up) {
				CallEvent_PinchEnd(pData.muiTrackingID);

				RemoveHistory(pData.muiTrackingID);
				RemovePinchFinger(pData.muiTrackingID);
				// If the second finger lifts, the first finger's history goes too; if the first
				// lifts, RemovePinchFinger has already zeroed the ID, so the second finger's
				// history stays. Either way the remaining finger must go down again to start a
				// gesture.
				if(muiOtherFingerDownID != 0) {
					RemoveHistory(muiOtherFingerDownID);
					RemovePinchFinger(muiOtherFingerDownID);
				}
				meState = ListenerState.IDLE;
			} else if(pData.mpStatus == TouchStatus.Move) {
				CallEvent_PinchMove(pData.muiTrackingID);
			}
		}

		/// <summary>
		/// Stores the sample before dispatch so every handler sees it as the latest entry; returns
		/// true for an Up sample whatever state handled it.
		/// </summary>
		public bool ProcessInput(Pyg_Finger pData, long lTimeStamp)
		{
			bool bUp = pData.mpStatus == TouchStatus.Up;
			AddToHistory(pData);
			switch(meState)
			{
			case ListenerState.IDLE:
				StateIdle(pData, lTimeStamp);
				break;
			case ListenerState.WAITING_SHORT_UP:
				StateWaitShort(pData, lTimeStamp);
				break;
			case ListenerState.WAITING_LONG_UP:
				StateWaitLong(pData);
				break;
			case ListenerState.WAITING_DRAG_UP:
				StateWaitDrag(pData);
				break;
			case ListenerState.WAITING_PINCH_UP:
				StateWaitPinch(pData);
				break;
			}

			return bUp;
		}
	}
}
