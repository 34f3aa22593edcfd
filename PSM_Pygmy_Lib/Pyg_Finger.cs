using Sce.PlayStation.Core.Input;

namespace PSM_Pygmy_Lib
{
	// One touch sample of one finger, as Pyg_TouchInput hands it to the gesture listeners.
	public class Pyg_Finger
	{
		public uint			muiTrackingID;	// never 0 (0 means "no finger" to the listeners)
		public float		mfX;			// screen pixels, origin top-left
		public float		mfY;
		/// <summary>
		/// Down, Move and Up drive the gesture listener's state changes.
		/// </summary>
		public TouchStatus	mpStatus;
	}
}
