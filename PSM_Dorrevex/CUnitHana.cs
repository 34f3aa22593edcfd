/*
 * A unit of kind 40 whose sprites and stats are read from CharPara by unit ID and whose animations
 * sit in a static table. LoadAnimations must run before any construction, because the constructor
 * and Update index pAnimTables. Each Update rolls for a MoriPow gain, drains power and grows size
 * on alive-count intervals, and may drop a CUnitSeed nearby. When power goes negative it leaves
 * its kind list, becomes a CUnitKare and skips the shared update and culling.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitHana : CUnitBase
	{
		public static int miNumAnimations;
		/// <summary>
		/// Shared by every instance and indexed in AnimStates order: 0 idle, 1 seed, 2 die.
		/// </summary>
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		public enum AnimStates
		{
			ANIM_IDLE,
			ANIM_SEED,
			ANIM_DIE,
		}

		public CUnitHana(int unitID, float posx, float posy)
		{
			miUnitKind = 40;
			miUnitID = unitID;
			
			mpRefSprite[0] =Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
			
			mpRefSprite[1] =
			Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);
				
			mpAnimState.ChangeAnimation(pAnimTables[0] );
			
			mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
			mfPower = CharPara.mpParams[miUnitID].miPowerStart;
			
			mfSize = 0.6f;
			miAliveCount = 0;
			
			
			miDestWidth = mpRefSprite[0].GetTileWidth(0);
			miDestHeight = mpRefSprite[0].GetTileHeight(0);
			
			mfPosX = posx;
			mfPosY = posy;
		}
		
	    /// <summary>
	    /// Sizes the table from the enum's name count (three) and fills slots 0, 1 and 2 to match
	    /// AnimStates; all frames use sprite 0 and 8 time units per frame.
	    /// </summary>
	    public static void LoadAnimations()
	    {
			miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
			
		
			//*******************************
			// ANIM_HANA : Flower
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			
			float defaultFrameTime = 8.0f;
			
			// create animation for the flower
			Pyg_SpriteAnimation spriteAnim = new Pyg_SpriteAnimation();
			spriteAnim.SetSpriteIndex(0);
			spriteAnim.AddFrame(0, 0, 0, defaultFrameTime);
			pAnimTables[0] = spriteAnim;
			
			// create animation for the seed
			spriteAnim = new Pyg_SpriteAnimation();
			spriteAnim.SetSpriteIndex(0);
			spriteAnim.AddFrame(0, 4, 0, defaultFrameTime);
			pAnimTables[1] = spriteAnim;
			
			// create death animation.
			spriteAnim = new Pyg_SpriteAnimation();
			spriteAnim.SetSpriteIndex(0);			
			spriteAnim.AddFrame(0, 1, 0, defaultFrameTime);
			spriteAnim.AddFrame(0, 2, 0, defaultFrameTime);
			spriteAnim.AddFrame(0, 3, 0, defaultFrameTime);
			
			pAnimTables[2] = spriteAnim;
			
			
	    }
		
		public override void Update(float fTimeInterp)
		{
			if(CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
			{
				CSaveData.MoriPow++;
			}
			
			if(AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
			{
				mfPower--;
			}
			
			if(AliveCountModulus(60))
			{
				mfSize = Math.Min(mfSize + CharPara.mpParams[miUnitID].mfSizeIncrement, 1.0f);
			}
			
			if(mfPower < 0.0f)
			{
				// The original kind is saved in miUnitKind2 before the kind becomes 50, so the
				// removal below looks up the list of the kind the unit had.
				miUnitKind2 = miUnitKind;
				miUnitKind = 50;
				miAliveCount = 0;
				
				miExistsFlag = 0;
				// When this is the list CUnitList.Update is iterating, its backward index loop
				// tolerates the current unit removing itself.
				CUtil.mpKindListLookup[miUnitKind2].Remove(this);
				
				mpAnimState.ChangeAnimation(pAnimTables[2] );
				
				CUnitKare temp = new CUnitKare(this);

				CUtil.mpKareListRef.Add(temp);
				this.Destroy();
				// Returning here skips UpdateCommon and CullQuad, so the dead flower is not queued
				// for drawing in this update.
				return;
			}
			
			
			if(miAliveCount > 1000 && CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance) ==0 )
			{
				
				// Rand % (2·far) − far gives an offset in [−far, far−1]; with miBirthFar 20 a seed
				// lands between 20 left of and 19 right of the flower. A miBirthFar of 0 throws on
				// the modulo.
				float truePosX = (mfPosX + (float)( (CUtil.Rand %(CharPara.mpParams[miUnitID].miBirthFar*2) )) - CharPara.mpParams[miUnitID].miBirthFar );
				float truePosY = (mfPosY + (float)( (CUtil.Rand %(CharPara.mpParams[miUnitID].miBirthFar*2) )) - CharPara.mpParams[miUnitID].miBirthFar );
				
				CUnitSeed temp = new CUnitSeed(miUnitID, truePosX, truePosY);
				temp.mpRefSprite[0] =Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[temp.miUnitID].msSpriteName1);
				
				temp.mpRefSprite[1] =
				Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[temp.miUnitID].msSpriteName2);
				
				temp.miDestWidth = temp.miDestHeight = 64;
				temp.mpAnimState.ChangeAnimation(pAnimTables[1] );
				
				CUtil.mpSeedListRef.Add(
					temp);
			}
			
			UpdateCommon(fTimeInterp);
			
			CullQuad();
		}
	
	    public override void UpdateAnimation(float fTimeInterp)
	    {
	        // Advances the animation by a fixed 1.0 per call and ignores fTimeInterp.
	        mpAnimState.Update(1.0f);
	    }
	}
}
