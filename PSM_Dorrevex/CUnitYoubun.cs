/*
 * A nutrient, either blue (S) or red (N), that homes in on the nearest egg or seed within 100 px.
 * It drifts 1 px per frame toward that target. Within 8 px it adds one to the target's S or N
 * count, which CUnitSeed reads to change species, and then removes itself from the nutrient list.
 * With nothing in range it stays where it is.
 */
using System;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	// 養分：タマゴかタネの近くに落ちると吸い込まれ、食べられた数を数える
	public class CUnitYoubun : CUnitBase
	{
		public static int miNumAnimations;
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		public enum AnimStates
		{
			ANIM_YOUBUN_S,
			ANIM_YOUBUN_N,
		}
		
		const float EAT_SEARCH_RANGE = 100.0f;	// この距離のタマゴ・タネに吸い込まれる
		/// <summary>
		/// Closer than this, the nutrient counts as eaten.
		/// </summary>
		const float EAT_DISTANCE = 8.0f;
		
		public CUnitYoubun(bool bNormal, float posx, float posy)
		{
			miExistsFlag = 1;
			// bNormal gives the red N kind, otherwise the blue S kind; the animation is chosen the
			// same way.
			miUnitKind = bNormal ? CDefines.YOUBUN_N : CDefines.YOUBUN_S;
			
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("effe.png");
			mpRefSprite[1] = mpRefSprite[0];
			
			miEnumState = bNormal ? (int)AnimStates.ANIM_YOUBUN_N : (int)AnimStates.ANIM_YOUBUN_S;
			mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
			
			miDestWidth = miDestHeight = 64;
			mfSize = 0.5f;
			// Drift speed toward the target, per frame.
			mfVV = 1.0f;
			miAliveCount = 0;
			
			mfPosX = posx;
			mfPosY = posy;
		}
		
		public static void LoadAnimations()
		{
			miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			
			float defaultFrameTime = 8.0f;
			
			// blue (S)
			Pyg_SpriteAnimation spriteAnim = new Pyg_SpriteAnimation();
			spriteAnim.SetSpriteIndex(0);
			spriteAnim.AddFrame(0, 0, 4, defaultFrameTime);
			pAnimTables[(int)AnimStates.ANIM_YOUBUN_S] = spriteAnim;
			
			// red (N)
			spriteAnim = new Pyg_SpriteAnimation();
			spriteAnim.SetSpriteIndex(0);
			spriteAnim.AddFrame(0, 1, 4, defaultFrameTime);
			pAnimTables[(int)AnimStates.ANIM_YOUBUN_N] = spriteAnim;
		}
		
		/// <summary>
		/// Keeps the nearest unit closer than fDistSqrd. The shared ref lets the second call
		/// compare against the first call's best, so the nearest across both lists wins; on a tie
		/// the earlier unit stays.
		/// </summary>
		void EaterScan(CUnitList pList, ref float fDistSqrd)
		{
			foreach(CUnitBase temp in pList.mpUnits)
			{
				float newDistance = (mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) + (mfPosY - temp.mfPosY)*(mfPosY - temp.mfPosY);
				
				if(newDistance < fDistSqrd)
				{
					fDistSqrd = newDistance;
					mpLockFoodRef = temp;
				}
			}
		}
		
		public override void Update(float fTimeInterp)
		{
			// Rescans when there is no target, and now and then at random, so a nearer egg or seed
			// can take over.
			if(FoodTargetExists() == false || CUtil.RandInterp(50) == 0)
			{
				// Starting at 100² = 10000 limits the search to 100 px; clearing first leaves the
				// target null when nothing is in range.
				float fDistSqrd = EAT_SEARCH_RANGE * EAT_SEARCH_RANGE;
				mpLockFoodRef = null;
				EaterScan(CUtil.mpTamagoListRef, ref fDistSqrd);
				EaterScan(CUtil.mpSeedListRef, ref fDistSqrd);
			}
			
			if(FoodTargetExists())
			{
				float distance = (float)Math.Sqrt((mfPosX - mpLockFoodRef.mfPosX)*(mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY)*(mfPosY - mpLockFoodRef.mfPosY));
				
				if(distance < EAT_DISTANCE)
				{
					if(miUnitKind == CDefines.YOUBUN_S)
					{
						// Only the locked target's counters change, one per nutrient.
						mpLockFoodRef.miYoubunS_Eaten++;
					}
					else
					{
						mpLockFoodRef.miYoubunN_Eaten++;
					}
					
					miExistsFlag = 0;
					CUtil.mpYoubunListRef.Remove(this);
					Destroy();
					return;
				}
				
				// Steps mfVV along the direction to the target, scaled by the frame interpolation.
				mfQArcTan_Radians = (float)Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX);
				mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
				mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;
			}
			
			UpdateCommon(fTimeInterp);
			CullQuad();
		}
		
		public override void UpdateAnimation(float fTimeInterp)
		{
			mpAnimState.Update(fTimeInterp);
		}
		
		public override void AddAnimQuad()
		{
			int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
			int frame = mpAnimState.miCurFrame;
			int col = mpAnimState.mpCurAnim.GetCol(frame);
			int row = mpAnimState.mpCurAnim.GetRow(frame);
			int region = mpAnimState.mpCurAnim.GetRegion(frame);
			bool flip = mpAnimState.mpCurAnim.GetFlip(frame);
			
			mpRefSprite[spriteIndex].OPT_AddQuad(mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight,
				mfSize, 0.0f, col, row, region, flip, CUtil.mrgf16_OffsetCenter, CUtil.YPosToZDepth(mfPosY), 0.5f);
		}
	}
}
