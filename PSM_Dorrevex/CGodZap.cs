/*
 * Plain holder for a zap's position, hit flag, target Y value and target unit, with no logic.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CGodZap
	{
		public Vector2 mpv2ZapPos;
		public bool mbHit;
		public float mfTargetYVal;
		public CUnitBase mpTargetRef;
		
		public CGodZap()
		{
		}
	}
}
