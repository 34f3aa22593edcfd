/*
 * Global switches, all off by default, that the scene, sound and text code check before writing
 * trace lines to the console.
 */
using Sce.PlayStation.Core;

namespace PSM_Pygmy_Lib
{
	public static class Pyg_Debug
	{
		public static CMTPerformance mpMTPerf;
		/// <summary>
		/// Turns on the update and render work-slot trace printed by WorkProduced, WorkExists and
		/// WorkConsumed.
		/// </summary>
		public static bool mbDebug_ThreadText = false;
		public static bool mbDebug_SceneSwitchText = false;
		public static bool mbDebug_BatchText = false;
		public static bool mbDebug_PygText = false;
		public static bool mbDebug_TextureMemUsage = false;
		public static bool mbDebug_ShowSoundManagerText = false;
		public static bool mbDebug_ShowSoundPlayText = false;
	}
}
