#region

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

#endregion

namespace PSM_Pygmy_Lib
{
	//actually, this assignment of bits and the bit shifting is completely wasted - since I am
	//testing against only one detector at a time. a simple enumeration list would have been just as
	//good.
	public enum DetectorType
	{
		/// <summary>
		/// Each base detector is its own bit, so they could be combined as flags. The aliases below
		/// share these values, so a switch can list only one name per value.
		/// </summary>
		TapDetector = (1 << 0),
		LongPressDetector = (1 << 1),
		DragDetector = (1 << 2),
		PinchDetector = (1 << 3),
		TouchUpDetector = (1 << 4),
		// The game's other spellings of the detectors (TouchDown fires only with the tap detector; DOUBLETAP and
		// FLICK callers handle TapUp only, which a quick or moving touch still gives)
		TAP = TapDetector,
		Tap = TapDetector,
		TAP_UP = TapDetector,
		PYG_GESTURE_TAPUP = TapDetector,
		TouchDown = TapDetector,
		TOUCH_DOWN = TapDetector,
		DOWN = TapDetector,
		DOUBLETAP = TapDetector,
		FLICK = TapDetector,
		LONGPRESS = LongPressDetector,
		LONG_PRESS = LongPressDetector,
		DRAG = DragDetector,
		PYG_GESTURE_DRAGMOVE = DragDetector,
		PINCH = PinchDetector,
		TOUCH_UP = TouchUpDetector
	}
}
