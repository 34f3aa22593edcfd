/*
 * Holds the settings of one tiled region as public fields: its rectangle, cell sizes in pixels,
 * tile count, and two trimming rectangles with their pixel sizes.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Pygmy_Lib
{
	public class Pyg_TileRegion
	{
		public Pyg_RectF mpRegionRect;
		public int miColWidthPx;
		public int miRowHeightPx;
		
		public int miTileCount;
		
		public float mfTileTexWidth;
		public float mfTileTexHeight;
		
		public Pyg_RectF mpTileTrimming;
		public float mfTrimWidthPx;
		public float mfTrimHeightPx;
		
		public int miNegateDestValues;
		public Pyg_RectF mpEggTileTrimming;
		public float mfEggTrimWidthPx;
		public float mfEggTrimHeightPx;
		public float mfNegateTrimValues = 1.0f;
		
		/// <summary>
		/// Both trimming rectangles start as (0,0,1,1) and the region rectangle as null;
		/// miNegateDestValues and the Egg pixel sizes keep their default 0, and mfNegateTrimValues
		/// keeps its initializer of 1.0.
		/// </summary>
		public Pyg_TileRegion()
		{
			mpRegionRect = null;
			miColWidthPx = 0;
			miRowHeightPx = 0;
			miTileCount = 0;
			mfTileTexWidth = 0.0f;
			mfTileTexHeight = 0.0f;
			mpTileTrimming = new Pyg_RectF(0.0f, 0.0f, 1.0f, 1.0f);
			mpEggTileTrimming = new Pyg_RectF(0.0f, 0.0f, 1.0f, 1.0f);
			mfTrimWidthPx = 0.0f;
			mfTrimHeightPx = 0.0f;
		}
	}
}
