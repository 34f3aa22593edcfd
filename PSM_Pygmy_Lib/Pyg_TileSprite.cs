/*
 * Draws sprites cut from a grid of tiles in one texture by filling a sprite batch with quads and
 * rendering them with per-region data. Create fetches the texture and shader, then builds and
 * registers a Pyg_SpriteBatch sized for the quad count. CreateRegion adds tile regions, and a
 * region's position in the list becomes the region number each quad carries. The AddQuad variants
 * turn a position, size, scale, angle, tile column and row, region and flip into four vertices.
 * Some pass the vertices to the batch's AddQuad; others write them straight into the batch's
 * shared vertex data and then raise the batch's count. Draw and Draw_PiP send each region's
 * top-left corner and tile size in texture units, with the view-projection matrix, as uniforms and
 * ask the batch to render, while Term unregisters the batch and drops the regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
namespace PSM_Pygmy_Lib
{	
	/// <summary>
	/// Holds one texture, its tile regions and the sprite batch that carries its quads. The call
	/// order is: constructor, Create, CreateRegion for each region, then AddQuad calls followed by
	/// Draw or Draw_PiP, and Term at the end.
	/// </summary>
	public class Pyg_TileSprite
	{
		// MEMBERS
		public const int MAX_SPRITE_REGIONS = 4;
		
		/// <summary>
		/// Texture fetched by file name in Create. Its pixel width and height are the divisors
		/// CreateRegion uses to turn pixel rects into texture-relative values, so Create must run
		/// before any CreateRegion call.
		/// </summary>
		Texture2D   mpTex;
		/// <summary>
		/// Texture id from the same texture manager, looked up by the same file name; in this class
		/// it is only handed on to the batch in Create.
		/// </summary>
		int			miTexID;
		/// <summary>
		/// Tile regions in the order CreateRegion added them. A region's index here is the
		/// regionNum the AddQuad methods take, the value stored in each vertex's position W, and
		/// the uniform slot Draw fills for it.
		/// </summary>
		List<Pyg_TileRegion> mpListTileRegions;
		
		/// <summary>
		/// Batch that holds this sprite's quads. It is built and registered with the batch manager
		/// in Create, then removed from the manager and set to null in Term, so it is null before
		/// Create and after Term.
		/// </summary>
		public	Pyg_SpriteBatch mpBatch;
		/// <summary>
		/// Quad capacity after the 2000 cap in Create; the batch is sized from it at four vertices
		/// per quad.
		/// </summary>
		int 		miMaxQuads;
		
		// PROPERTIES
		public bool HasQuadsToDraw
		{
			// True when the batch has at least one quad counted in the slot picked by
			// Pyg_BatchManager.miDrawIdx. The inline AddQuad methods raise the count in the
			// miQueueIdx slot instead, so their quads show up here only when both indices name the
			// same slot.
			get
			{
				if (mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] == 0)
				{
					return(false);							
				}
				else
				{
					return(true);	
				}
			}
		}
		
		
		// ------------------------
		// CLASS DEFINITION
		// ------------------------
		public Pyg_TileSprite ()
		{
			// The region list is created here and not in Create. Term sets it to null, so regions
			// can only be added to an instance that has not been through Term.
			mpListTileRegions = new List<Pyg_TileRegion>();
		}	
		
		// ------------------------
		// Create
		// ------------------------		
		public void Create(string texturefileName, string shaderfileName, int maxQuads)
		{
			// Create must run before CreateRegion, the AddQuad methods and Draw, since they all
			// use mpTex or mpBatch set here. The requested quad count is capped at 2000; a request
			// of 5000 becomes 2000, and values up to 2000, including zero or negative ones, pass
			// through unchanged.
			miMaxQuads = maxQuads;
			if(miMaxQuads > 2000) miMaxQuads = 2000;
			// The texture and its id come from the shared texture manager by the same file name.
			// The texture's size later drives every pixel-to-texture conversion in CreateRegion.
			mpTex = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture (texturefileName);
			miTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID (texturefileName);
			// The shader from the manager is cast to Pyg_ShaderTileSprite. A file name that
			// resolves to another shader type therefore throws InvalidCastException here, before
			// any batch is built or registered.
			Pyg_ShaderTileSprite lpShader = (Pyg_ShaderTileSprite)Pyg_Graphics.mpInstance.mpShaderMgr.GetShader (shaderfileName);
			mpBatch = new Pyg_SpriteBatch ();
			// Four vertices per quad: 2000 quads reserve 8000 vertices and 100 quads reserve 400.
			// The inline AddQuad methods rely on this four-element stride when they compute vertex
			// indices.
			mpBatch.Init ((miMaxQuads * 4), true);
			mpBatch.Create (lpShader, mpTex, miTexID);
			// Registers the batch with the global batch manager. Term must remove this same
			// instance, which is why mpBatch keeps the reference until RemoveBatch has run.
			Pyg_Graphics.mpInstance.mpBatchMgr.Add(mpBatch);
		}
		
		// ------------------------
		// Terminate
		// ------------------------	
		public void Term()
		{
			// Tears down in the reverse order of Create. The batch leaves the manager before
			// mpBatch is cleared, because RemoveBatch needs the reference.
			mpTex = null;
			Pyg_Graphics.mpInstance.mpBatchMgr.RemoveBatch(mpBatch);
			mpBatch = null;
			
			// The null check skips this part once the list is already gone. After Term,
			// CreateRegion, GetTileWidth, GetTileHeight, the AddQuad methods and Draw all touch a
			// null list or batch, so a fresh instance is needed to draw again.
			if(mpListTileRegions != null)
			{
				mpListTileRegions.Clear();
				mpListTileRegions = null;
			}
		}
		
		// =========================
		// Properties
		// =========================
		public int GetTileWidth(int iRegionNum)
		{
			// Returns the untrimmed tile width in pixels that was passed to CreateRegion for that
			// region. An iRegionNum outside 0 to Count-1 throws ArgumentOutOfRangeException from
			// the list indexer.
			return(mpListTileRegions[iRegionNum].miColWidthPx);	
		}
		
		/// <summary>
		/// Height counterpart of GetTileWidth: returns the untrimmed tile height in pixels given to
		/// CreateRegion, indexed by region number under the same range rule.
		/// </summary>
		public int GetTileHeight(int iRegionNum)
		{
			return(mpListTileRegions[iRegionNum].miRowHeightPx);	
		}
		
		
		// ------------------------
		// CreateRegion
		// ------------------------
		public void CreateRegion(	Pyg_RectF regionRectPixels, 
									int tileWidthPixels, 
									int tileHeightPixels,
									int tileCount, 
									Pyg_RectF trimmingRectPixels = null,
									Pyg_RectF trimmingRectPixels_Egg = null)
		{
			// Adds one region and appends it to the list, so its region number is the list count
			// before the call: the first region is 0, the second 1. Pixel values become
			// texture-relative by dividing by the texture size, so Create must already have loaded
			// mpTex. Each call adds a new entry, even for a region identical to an earlier one.
			Pyg_TileRegion lpRegion = new Pyg_TileRegion();
			// Load the required data
			lpRegion.miColWidthPx 	= tileWidthPixels;
			lpRegion.miRowHeightPx 	= tileHeightPixels;
			lpRegion.miTileCount	= tileCount;
			// Convert the tile rect (in pixels) to relative tem coordinates, doing it inline saves not having another class instance
			// create the rect from scratch is faster
			lpRegion.mpRegionRect = new Pyg_RectF(	regionRectPixels.Left   / mpTex.Width,
													regionRectPixels.Top    / mpTex.Height,
													regionRectPixels.Right  / mpTex.Width,
													regionRectPixels.Bottom / mpTex.Height	);
			
			// The region corners above and the tile size here are divided by the texture size. On
			// a 512 by 256 texture, a region at left 128 and top 64 becomes (0.25, 0.25), and 32
			// by 32 pixel tiles give a width of 32/512 = 0.0625 and a height of 32/256 = 0.125.
			// The float casts stop integer division from truncating those to 0.
			lpRegion.mfTileTexWidth = ((float)tileWidthPixels / (float)(mpTex.Width));
			lpRegion.mfTileTexHeight= ((float)tileHeightPixels / (float)(mpTex.Height));				
			
			// Now the trimming rect
			if(trimmingRectPixels != null)
			{
				// With trimming, the quad's size comes from the trim rect's pixel width and
				// height. Its texture window is the trim rect converted against one tile's width
				// and height, not the whole texture, so the stored rect is in tile-relative units.
				lpRegion.mfTrimWidthPx 	= trimmingRectPixels.Width;
				lpRegion.mfTrimHeightPx = trimmingRectPixels.Height;
				// The conversion runs on a new Pyg_RectF built from the caller's rect, not on the
				// caller's object itself.
				lpRegion.mpTileTrimming = new Pyg_RectF(trimmingRectPixels);
				lpRegion.mpTileTrimming.ConvertPixelToRelative((float)tileWidthPixels, (float)tileHeightPixels);
				
				// Egg versions of data
				if(trimmingRectPixels_Egg != null)
				{
					// Egg values are filled only when both trim rects are given. AddQuad_EGG and
					// SUPER_OPT_AddQuad_EGG_Inline read mpEggTileTrimming and the egg pixel sizes,
					// so regions used with those methods must be created with both rects.
					lpRegion.mfEggTrimWidthPx 	= trimmingRectPixels_Egg.Width;
					lpRegion.mfEggTrimHeightPx = trimmingRectPixels_Egg.Height;
					lpRegion.mpEggTileTrimming = new Pyg_RectF(trimmingRectPixels_Egg);
					lpRegion.mpEggTileTrimming.ConvertPixelToRelative((float)tileWidthPixels, (float)tileHeightPixels);
				}
				
				// These two factors act as a branch-free switch read by AddQuad, OPT_AddQuad and
				// the non-egg inline variants: size = trim size × mfNegateTrimValues + destination
				// size × miNegateDestValues. With trimming the factors are 0 and 1, so a 20 by 24
				// trim rect gives a 20 by 24 quad whatever iDestW and iDestH are.
				lpRegion.miNegateDestValues	= 0;
				lpRegion.mfNegateTrimValues	= 1;
			}
			else
			{
				// Without trimming the factors flip to 1 and 0, so the tile size stored here is
				// multiplied by 0 and the quad takes the caller's size. iDestW 64 and iDestH 48
				// give a 64 by 48 quad even on 32 by 32 tiles.
				lpRegion.mfTrimWidthPx 	= tileWidthPixels;
				lpRegion.mfTrimHeightPx = tileHeightPixels;
				lpRegion.miNegateDestValues	= 1;
				lpRegion.mfNegateTrimValues	= 0;
			}
			
			// Store it!
			mpListTileRegions.Add(lpRegion);
		}

		// ------------------------
		// AddQuad
		// ------------------------	
		public void AddQuad(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								Vector2 v2CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile = mpListTileRegions[regionNum].mpTileTrimming;
			// Builds one quad as four vertices in five 16-float streams (position, texture and
			// tile, colour, model corner, transform) and hands them to the batch. The region's
			// trim rect gives the texture window, and bHorzFlip swaps its left and right edges so
			// the image mirrors horizontally while top and bottom stay. Every call allocates five
			// new arrays. A regionNum outside the list throws ArgumentOutOfRangeException.
			float fTop 	= rectTile.Top;
			float fLeft	= bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight= bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom=rectTile.Bottom;
			
			// Quad size goes through the region's switch factors: trimmed regions give the trim
			// pixel size and untrimmed ones give iDestW by iDestH. The other term is always zeroed
			// by its factor of 0.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfTrimWidthPx  * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestW * mpListTileRegions[regionNum].miNegateDestValues);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfTrimHeightPx * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestH * mpListTileRegions[regionNum].miNegateDestValues);
			// Column, row and region number travel as floats in vertex attributes; integers up to
			// 16,777,216 convert to float exactly.
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			// Width, height, scale and angle in radians are packed once and repeated in every
			// vertex of the transform stream. All four vertices also share one position, so the
			// corners differ only through the model and texture streams.
			Vector4 v4Xform = new Vector4 (fXform_TrimWidthPx, fXform_TrimHeightPx, fScale, fAngleRad);
			
			// 16 float array
			float[] rgfVertexFormatPos = 
			{//  x      y      z               w
				fPosX, fPosY, zDepthOverride, fRegionNum, // Position Vertex 0
				fPosX, fPosY, zDepthOverride, fRegionNum, // Position Vertex 1
				fPosX, fPosY, zDepthOverride, fRegionNum, // Position Vertex 2
				fPosX, fPosY, zDepthOverride, fRegionNum  // Position Vertex 3
			};
			
			// Texture corners run top-left, top-right, bottom-right, bottom-left for vertices 0 to
			// 3. This matches the model corners (-0.5,-0.5), (0.5,-0.5), (0.5,0.5), (-0.5,0.5)
			// built below, and Z and W carry the same tile column and row for all four.
			// v2CenterOffSet shifts all four model corners alike: (0.5, 0.5) turns the -0.5..0.5
			// square into 0..1.
			float[] rgfVertexFormatTex = 
			{//  sx     sy             tileCol  tileRow
				fLeft,  fTop,    fTileCol,  fTileRow, // Texture & Tile values Vertex 0
				fRight, fTop,    fTileCol,  fTileRow, // Texture & Tile values Vertex 1
				fRight, fBottom, fTileCol,  fTileRow, // Texture & Tile values Vertex 2
				fLeft,  fBottom, fTileCol,  fTileRow  // Texture & Tile values Vertex 3
			};
			
			// 16 float array
			float[] rgfVertexFormatCol = 
			{//  R			G			B	A
				fColorMod,	fColorMod,	fColorMod, 1,	// Vertex 0-Colour Data
				fColorMod,	fColorMod,	fColorMod, 1,	// Vertex 1-Colour Data
				fColorMod,	fColorMod,	fColorMod, 1,	// Vertex 2-Colour Data
				fColorMod,	fColorMod,	fColorMod, 1	// Vertex 3-Colour Data
			};	
			
			// 16 float array - the geometry quad is in the range -0.5x,-0.5y > 0.5x,0.5y
			float[] rgfVertexFormatModel = 
			{//  x	   y	  z    w
				-0.5f + v2CenterOffSet.X, -0.5f + v2CenterOffSet.Y, 0, 1, // Model Data Vertex 0
				 0.5f + v2CenterOffSet.X, -0.5f + v2CenterOffSet.Y, 0, 1, // Model Data Vertex 1
				 0.5f + v2CenterOffSet.X,  0.5f + v2CenterOffSet.Y, 0, 1, // Model Data Vertex 2
				-0.5f + v2CenterOffSet.X,  0.5f + v2CenterOffSet.Y, 0, 1  // Model Data Vertex 3
			};
			
			// 16 float array
			float[] rgfVertexFormatXform = 
			{//  w	   h	  scale    rotate
				v4Xform.X,  v4Xform.Y, v4Xform.Z, v4Xform.W,// Transformation Data Vertex 0							 
				v4Xform.X,  v4Xform.Y, v4Xform.Z, v4Xform.W,// Transformation Data Vertex 1
				v4Xform.X,  v4Xform.Y, v4Xform.Z, v4Xform.W,// Transformation Data Vertex 2
				v4Xform.X,  v4Xform.Y, v4Xform.Z, v4Xform.W // Transformation Data Vertex 3
			};
			
			// Add this to the sprite batch - oh for a doubley indirected array :)
			mpBatch.AddQuad(rgfVertexFormatPos, rgfVertexFormatTex, rgfVertexFormatCol, rgfVertexFormatModel, rgfVertexFormatXform);
		}
		
		/// <summary>
		/// Scratch streams held in static storage and shared by every instance. OPT_AddQuad and
		/// AddQuad_EGG overwrite them on each call instead of allocating, so their contents only
		/// hold until the next such call from any instance.
		/// </summary>
		static float[] OPT_rgfPos   	= new float[16];
		static float[] OPT_rgfTex   	= new float[16];
		static float[] OPT_rgfCol   	= new float[16];
		/// <summary>
		/// OPT_AddQuad and AddQuad_EGG replace this reference with the caller's rgf16CenterOffSet.
		/// After the first such call it points at the caller's array, not at the 16 floats
		/// allocated here.
		/// </summary>
		static float[] OPT_rgfModel 	= new float[16];
		static float[] OPT_rgfXform	    = new float[16];
		/// <summary>
		/// Egg variant of OPT_AddQuad. The texture window comes from the region's egg trim rect,
		/// and the quad size comes straight from the egg trim pixel sizes without the switch
		/// factors. rgf16CenterOffSet supplies the whole model stream, four floats per vertex, and
		/// is handed on as is.
		/// </summary>
		public void AddQuad_EGG(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								float[] rgf16CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile= mpListTileRegions[regionNum].mpEggTileTrimming;
			float fTop 		  = rectTile.Top;
			float fLeft		  = bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight	  = bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom	  = rectTile.Bottom;
			
			// The egg sizes are used directly. CreateRegion sets them only for regions built with
			// both trim rects.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfEggTrimWidthPx);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfEggTrimHeightPx);
			
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			
			// Each stream is written by component: vertex v's x, y, z and w sit at indices 4v,
			// 4v+1, 4v+2 and 4v+3, so each line here sets one component for all four vertices.
			// Position W holds the region number, as in AddQuad.
			OPT_rgfPos[0]  = fPosX; OPT_rgfPos[4]  = fPosX; OPT_rgfPos[8]  = fPosX; OPT_rgfPos[12]  = fPosX;
			OPT_rgfPos[1]  = fPosY; OPT_rgfPos[5]  = fPosY; OPT_rgfPos[9]  = fPosY; OPT_rgfPos[13]  = fPosY;
			OPT_rgfPos[2]  = zDepthOverride; OPT_rgfPos[6]  = zDepthOverride; OPT_rgfPos[10] = zDepthOverride; OPT_rgfPos[14] = zDepthOverride;
			OPT_rgfPos[3]  = fRegionNum; OPT_rgfPos[7]  = fRegionNum; OPT_rgfPos[11] = fRegionNum; OPT_rgfPos[15] = fRegionNum;

			// Texture order matches AddQuad: index 0 is left/top, 4 right/top, 8 right/bottom and
			// 12 left/bottom, with the flip already folded into fLeft and fRight.
			OPT_rgfTex[0] = fLeft; OPT_rgfTex[4] = fRight; OPT_rgfTex[8] = fRight; OPT_rgfTex[12] = fLeft;            
			OPT_rgfTex[1] =  fTop; OPT_rgfTex[5] = fTop; OPT_rgfTex[9] = fBottom; OPT_rgfTex[13] = fBottom;
			OPT_rgfTex[2] = fTileCol; OPT_rgfTex[6] = fTileCol; OPT_rgfTex[10] = fTileCol; OPT_rgfTex[14] = fTileCol;
			OPT_rgfTex[3] = fTileRow; OPT_rgfTex[7] = fTileRow; OPT_rgfTex[11] = fTileRow; OPT_rgfTex[15] = fTileRow;
			
			// Colour is fColorMod in red, green and blue for all four vertices, with alpha fixed
			// at 1, as in AddQuad.
			OPT_rgfCol[0] = fColorMod; OPT_rgfCol[4] = fColorMod; OPT_rgfCol[8] = fColorMod; OPT_rgfCol[12] = fColorMod;
			OPT_rgfCol[1] = fColorMod; OPT_rgfCol[5] = fColorMod; OPT_rgfCol[9] = fColorMod; OPT_rgfCol[13] = fColorMod;
			OPT_rgfCol[2] = fColorMod; OPT_rgfCol[6] = fColorMod; OPT_rgfCol[10] = fColorMod; OPT_rgfCol[14] = fColorMod;
			OPT_rgfCol[3] = 1; OPT_rgfCol[7] = 1; OPT_rgfCol[11] = 1; OPT_rgfCol[15] = 1;
			
			// The model stream is the caller's array itself, because array assignment copies only
			// the reference. rgf16CenterOffSet must therefore hold 16 floats in the same
			// per-vertex layout, and later changes to it are seen through OPT_rgfModel.
			OPT_rgfModel = rgf16CenterOffSet;
			
			// Transform values are width, height, scale and angle, repeated for the four vertices,
			// matching AddQuad's packing.
			OPT_rgfXform[0] = fXform_TrimWidthPx; OPT_rgfXform[4] = fXform_TrimWidthPx; OPT_rgfXform[8] = fXform_TrimWidthPx; OPT_rgfXform[12] = fXform_TrimWidthPx;
			OPT_rgfXform[1] = fXform_TrimHeightPx; OPT_rgfXform[5] = fXform_TrimHeightPx; OPT_rgfXform[9] = fXform_TrimHeightPx; OPT_rgfXform[13] = fXform_TrimHeightPx;
			OPT_rgfXform[2] = fScale; OPT_rgfXform[6] = fScale; OPT_rgfXform[10] = fScale; OPT_rgfXform[14] = fScale;
			OPT_rgfXform[3] = fAngleRad; OPT_rgfXform[7] = fAngleRad; OPT_rgfXform[11] = fAngleRad; OPT_rgfXform[15] = fAngleRad;			
						
			// Add this to the sprite batch - oh for a doubley indirected array :)
			mpBatch.AddQuad(OPT_rgfPos, OPT_rgfTex, OPT_rgfCol, OPT_rgfModel, OPT_rgfXform);
		}
		
		// An optimized version that may not be used due to compiler inlining properly!
		public void SUPER_OPT_AddQuad_EGG_Inline(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								float[] rgf16CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile= mpListTileRegions[regionNum].mpEggTileTrimming;
			// Writes the egg quad straight into the batch's static shared vertex data instead of
			// going through mpBatch.AddQuad, then counts it. It uses the same egg trim rect, egg
			// sizes and model floats as AddQuad_EGG.
			float fTop 		  = rectTile.Top;
			float fLeft		  = bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight	  = bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom	  = rectTile.Bottom;
			
			// Like AddQuad_EGG, the quad size here comes only from the egg trim pixel sizes stored
			// by CreateRegion.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfEggTrimWidthPx);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfEggTrimHeightPx);
			
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			
			// PRE-CALCULATE METHOD
			const int iElementSize 					= 4;
			// The next free quad is the batch's start quad for the current queue slot plus the
			// quads already counted there. Start 10 and count 3 give quad 13, whose vertices are
			// elements 52 to 55. The caller must keep the count within the room the batch reserved
			// in Create.
			int iRenderObjCurrentQuadIdx 			= mpBatch.miStartQuadIdx[Pyg_BatchManager.miQueueIdx] + mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx];
			// Four vertex elements per quad turn the quad index into the element index of vertex
			// 0.
			int iRenderObjCurrentElementIdx 	    = iRenderObjCurrentQuadIdx * iElementSize;
			
			// Set the XYZW indices for Vertex 0
			// Replace shared vertex data directly
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[0]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[1];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[2];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[3];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 1
			
			// Set the XYZW indices for Vertex 1
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[4]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[5];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[6];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[7];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 2
			
			// Set the XYZW indices for Vertex 2
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[8]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[9];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[10];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[11];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 3
			
			// Set the XYZW indices for Vertex 3
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[12]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[13];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[14];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[15];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			// After this last field the count below is raised, which brings the finished quad into
			// the batch's count for this queue slot.
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			
			// Make it visible for rendering
			mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]++;
		}

		
		// ------------------------
		// AddQuad
		// ------------------------	
		// This may not be used due to the compiler in - lining the below stuff properly!
		public void OPT_AddQuad(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								float[] rgf16CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile = mpListTileRegions[regionNum].mpTileTrimming;
			// Fills the same streams as AddQuad, but in the static scratch arrays instead of new
			// ones, and takes the model stream whole from rgf16CenterOffSet instead of building it
			// from an offset vector. The texture window and size follow the region's normal trim
			// rect and switch factors, as in AddQuad.
			float fTop 	= rectTile.Top;
			float fLeft	= bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight= bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom=rectTile.Bottom;
			
			// This is the same size switch as AddQuad: a trimmed region gives the trim pixel size,
			// and an untrimmed one gives iDestW by iDestH.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfTrimWidthPx  * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestW * mpListTileRegions[regionNum].miNegateDestValues);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfTrimHeightPx * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestH * mpListTileRegions[regionNum].miNegateDestValues);
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			
			// The layout is the same as in AddQuad_EGG: index 4v+c holds component c of vertex v.
			OPT_rgfPos[0]  = fPosX; OPT_rgfPos[4]  = fPosX; OPT_rgfPos[8]  = fPosX; OPT_rgfPos[12]  = fPosX;
			OPT_rgfPos[1]  = fPosY; OPT_rgfPos[5]  = fPosY; OPT_rgfPos[9]  = fPosY; OPT_rgfPos[13]  = fPosY;
			OPT_rgfPos[2]  = zDepthOverride; OPT_rgfPos[6]  = zDepthOverride; OPT_rgfPos[10] = zDepthOverride; OPT_rgfPos[14] = zDepthOverride;
			OPT_rgfPos[3]  = fRegionNum; OPT_rgfPos[7]  = fRegionNum; OPT_rgfPos[11] = fRegionNum; OPT_rgfPos[15] = fRegionNum;

			// Flip is already resolved into fLeft and fRight, so vertices 0 and 3 take the left
			// edge and vertices 1 and 2 the right.
			OPT_rgfTex[0] = fLeft; OPT_rgfTex[4] = fRight; OPT_rgfTex[8] = fRight; OPT_rgfTex[12] = fLeft;
			OPT_rgfTex[1] = fTop; OPT_rgfTex[5] = fTop; OPT_rgfTex[9] = fBottom; OPT_rgfTex[13] = fBottom;
			OPT_rgfTex[2] = fTileCol; OPT_rgfTex[6] = fTileCol; OPT_rgfTex[10] = fTileCol; OPT_rgfTex[14] = fTileCol;
			OPT_rgfTex[3] = fTileRow; OPT_rgfTex[7] = fTileRow; OPT_rgfTex[11] = fTileRow; OPT_rgfTex[15] = fTileRow;
			
			OPT_rgfCol[0] = fColorMod; OPT_rgfCol[4] = fColorMod; OPT_rgfCol[8] = fColorMod; OPT_rgfCol[12] = fColorMod;
			OPT_rgfCol[1] = fColorMod; OPT_rgfCol[5] = fColorMod; OPT_rgfCol[9] = fColorMod; OPT_rgfCol[13] = fColorMod;
			OPT_rgfCol[2] = fColorMod; OPT_rgfCol[6] = fColorMod; OPT_rgfCol[10] = fColorMod; OPT_rgfCol[14] = fColorMod;
			OPT_rgfCol[3] = 1; OPT_rgfCol[7] = 1; OPT_rgfCol[11] = 1; OPT_rgfCol[15] = 1;
			
			// The caller's array becomes the model stream for this call and stays referenced by
			// the static field afterwards.
			OPT_rgfModel = rgf16CenterOffSet;
			
			// The size written here is the result of the switch above, so an untrimmed region
			// sends iDestW and iDestH to every vertex.
			OPT_rgfXform[0] = fXform_TrimWidthPx; OPT_rgfXform[4] = fXform_TrimWidthPx; OPT_rgfXform[8] = fXform_TrimWidthPx; OPT_rgfXform[12] = fXform_TrimWidthPx;
			OPT_rgfXform[1] = fXform_TrimHeightPx; OPT_rgfXform[5] = fXform_TrimHeightPx; OPT_rgfXform[9] = fXform_TrimHeightPx; OPT_rgfXform[13] = fXform_TrimHeightPx;
			OPT_rgfXform[2] = fScale; OPT_rgfXform[6] = fScale; OPT_rgfXform[10] = fScale; OPT_rgfXform[14] = fScale;
			OPT_rgfXform[3] = fAngleRad; OPT_rgfXform[7] = fAngleRad; OPT_rgfXform[11] = fAngleRad; OPT_rgfXform[15] = fAngleRad;
						
			// Add this to the sprite batch - oh for a doubley indirected array :)
			mpBatch.AddQuad(OPT_rgfPos, OPT_rgfTex, OPT_rgfCol, OPT_rgfModel, OPT_rgfXform);
		}
		
		// An optimized version that may not be used due to compiler inlining properly!
		public void OPT_AddQuad_Inline(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								float[] rgf16CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile = mpListTileRegions[regionNum].mpTileTrimming;
			// Direct-write counterpart of OPT_AddQuad. The same values go straight into
			// Pyg_SpriteBatch.mpSharedVertexData at the next free quad of the miQueueIdx slot, and
			// the batch's count for that slot is raised at the end.
			float fTop 	= rectTile.Top;
			float fLeft	= bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight= bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom=rectTile.Bottom;
			
			// Size uses the region's switch factors; see CreateRegion for trimmed and untrimmed
			// numbers.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfTrimWidthPx  * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestW * mpListTileRegions[regionNum].miNegateDestValues);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfTrimHeightPx * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestH * mpListTileRegions[regionNum].miNegateDestValues);
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			
			// PRE-CALCULATE METHOD
			const int iElementSize 					= 4;
			// Quad index = start quad of this slot + quads already counted. With start 0 and count
			// 0, the first quad fills elements 0 to 3 and the next fills 4 to 7.
			int iRenderObjCurrentQuadIdx 			= mpBatch.miStartQuadIdx[Pyg_BatchManager.miQueueIdx] + mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx];
			int iRenderObjCurrentElementIdx 	    = iRenderObjCurrentQuadIdx * iElementSize;
			
			// Set the XYZW indices for Vertex 0
			// Replace shared vertex data directly
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[0]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[1];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[2];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[3];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 1
			
			// Set the XYZW indices for Vertex 1
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[4]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[5];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[6];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[7];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 2
			
			// Set the XYZW indices for Vertex 2
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[8]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[9];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[10];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[11];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 3
			
			// Set the XYZW indices for Vertex 3
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[12]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[13];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[14];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[15];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			// This is the last write before the count increment that brings the quad into the
			// batch's count for this queue slot.
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			
			// Make it visible for rendering
			mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]++;
		}	
		
		// An optimized version that may not be used due to compiler inlining properly!
		public void SUPER_OPT_AddQuad_Inline(	float fPosX, 
								float fPosY,
								int iDestW,
								int iDestH,
								float fScale,
								float fAngleRad,
								int tileCol, 
								int tileRow, 
								int regionNum, 
								bool bHorzFlip, 
								float[] rgf16CenterOffSet,
								float zDepthOverride,
								float fColorMod = 0.5f)
		{
			// Micro optimizations - less indirections
			Pyg_RectF rectTile = mpListTileRegions[regionNum].mpTileTrimming;
			// Performs the same writes as OPT_AddQuad_Inline, field for field: normal trim rect,
			// switch-factor size, model floats from rgf16CenterOffSet, and the count raised at the
			// end.
			float fTop 	= rectTile.Top;
			float fLeft	= bHorzFlip ? rectTile.Right : rectTile.Left;
			float fRight= bHorzFlip ? rectTile.Left  : rectTile.Right;
			float fBottom=rectTile.Bottom;
			
			// This is the same trimmed-or-destination size choice as AddQuad, driven by the
			// region's two factors.
			float fXform_TrimWidthPx  = (mpListTileRegions[regionNum].mfTrimWidthPx  * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestW * mpListTileRegions[regionNum].miNegateDestValues);
			float fXform_TrimHeightPx = (mpListTileRegions[regionNum].mfTrimHeightPx * mpListTileRegions[regionNum].mfNegateTrimValues) + (iDestH * mpListTileRegions[regionNum].miNegateDestValues);
			float fTileCol = (float)tileCol;
			float fTileRow = (float)tileRow;
			float fRegionNum = (float)regionNum;
			
			// PRE-CALCULATE METHOD
			const int iElementSize 					= 4;
			// The next free quad is the start of the miQueueIdx slot plus its current count. Start
			// 10 and count 3 give quad 13 and elements 52 to 55.
			int iRenderObjCurrentQuadIdx 			= mpBatch.miStartQuadIdx[Pyg_BatchManager.miQueueIdx] + mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx];
			int iRenderObjCurrentElementIdx 	    = iRenderObjCurrentQuadIdx * iElementSize;
			
			// Set the XYZW indices for Vertex 0
			// Replace shared vertex data directly
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[0]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[1];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[2];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[3];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 1
			
			// Set the XYZW indices for Vertex 1
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fTop;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[4]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[5];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[6];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[7];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 2
			
			// Set the XYZW indices for Vertex 2
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fRight;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[8]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[9];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[10];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[11];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			iRenderObjCurrentElementIdx++; // Move to vertex 3
			
			// Set the XYZW indices for Vertex 3
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.X = fPosX;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Y = fPosY;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.Z = zDepthOverride;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Pos.W = fRegionNum;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.X = fLeft;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Y = fBottom;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.Z = fTileCol;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Tex.W = fTileRow;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.X = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Y = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.Z = fColorMod;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Col.W = 1;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.X = rgf16CenterOffSet[12]; 
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Y = rgf16CenterOffSet[13];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.Z = rgf16CenterOffSet[14];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Model.W = rgf16CenterOffSet[15];
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.X = fXform_TrimWidthPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Y = fXform_TrimHeightPx;
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.Z = fScale;
			// After this field the count below is raised, which brings the quad into the batch's
			// count for the queue slot.
			Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iRenderObjCurrentElementIdx].v4Data.W = fAngleRad;
			
			// Make it visible for rendering
			mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]++;
		}				
	
		// ------------------------
		// Draw
		// ------------------------		
		public void Draw()
		{
			// Builds a new uniform block on every call. The matrix slot takes the shared graphics
			// instance's mpm4PV unchanged.
			Pyg_UniformFormat_M4F8F4F4 lpUni = new Pyg_UniformFormat_M4F8F4F4();
			lpUni.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;

			// Each stored region gets one uniform slot at its own index, so the region number in
			// each vertex's position W lines up with these values. The loop writes as many slots
			// as there are regions, which the comment below puts at four, the value of
			// MAX_SPRITE_REGIONS.
			int iRegionsCount = mpListTileRegions.Count;

			// Up to 4 regions can be passed into the GPU via the unified format
			for(int i = 0; i < iRegionsCount; i++)
			{
				// Construct sprites from region rects
				lpUni.mrgfRegionTopLeft[i]   = new Vector2 (mpListTileRegions[i].mpRegionRect.Left, mpListTileRegions[i].mpRegionRect.Top);
				// Tile width and height here are in texture units, for example 0.0625 and 0.125
				// for 32-pixel tiles on a 512 by 256 texture. Together with the region's top-left
				// corner, they are the per-region values paired with the tile column and row each
				// vertex carries.
				lpUni.mrgfRegionTileWidth[i]  = mpListTileRegions[i].mfTileTexWidth;
				lpUni.mrgfRegionTileHeight[i] = mpListTileRegions[i].mfTileTexHeight;
			}
			
			// The uniforms are handed to the batch before rendering, so the render below uses this
			// call's regions and matrix.
			mpBatch.SetUniformData(lpUni);
			
			// Renders through the batch's normal path; Draw_PiP differs only in calling
			// RenderQuads_PiP here.
			mpBatch.RenderQuads();
		}
		
		// ------------------------
		// Draw
		// ------------------------		
		public void Draw_PiP()
		{
			// Uses the same uniform setup as Draw: a new block, mpm4PV as the matrix, and one slot
			// per region at its own index.
			Pyg_UniformFormat_M4F8F4F4 lpUni = new Pyg_UniformFormat_M4F8F4F4();
			lpUni.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;

			int iRegionsCount = mpListTileRegions.Count;

			// Up to 4 regions can be passed into the GPU via the unified format
			for(int i = 0; i < iRegionsCount; i++)
			{
				// Construct sprites from region rects
				lpUni.mrgfRegionTopLeft[i]   = new Vector2 (mpListTileRegions[i].mpRegionRect.Left, mpListTileRegions[i].mpRegionRect.Top);
				// Tile size in texture units, as computed in CreateRegion from the tile pixels and
				// the texture size.
				lpUni.mrgfRegionTileWidth[i]  = mpListTileRegions[i].mfTileTexWidth;
				lpUni.mrgfRegionTileHeight[i] = mpListTileRegions[i].mfTileTexHeight;
			}
			
			// The uniforms must be set before the render call below reads them.
			mpBatch.SetUniformData(lpUni);
			
			// This is the only difference from Draw: the batch's RenderQuads_PiP path is used.
			mpBatch.RenderQuads_PiP();
		}
	}
}
