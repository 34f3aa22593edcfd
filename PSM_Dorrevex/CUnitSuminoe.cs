/*
 * Defines a floating enemy unit of kind 102. It wanders the field, sometimes stops to eat nearby
 * food units, and launches a projectile while eating. LoadAnimations must run once before any
 * instance is built, because the constructor and Update read the static tables and the shared eat
 * list it fills. Each frame Update moves the unit up and down, handles death once power drops
 * below zero, rescans for food through FoodScan_TekiSuminoe, and runs the walk or eat state. It
 * then picks one of four facing animations from the heading. UpdateAnimation advances that
 * animation, and AddAnimQuad draws the current frame at the unit's position lifted by its height.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CUnitSuminoe : CUnitBase
    {
        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM
        }


        /// <summary>
        /// The order matters: each group of four runs UL, UR, DR, DL and starts at 0 (walk), 4
        /// (attack) or 8 (eat), so Update can add a facing offset of 0 to 3 to a group's first
        /// value to index pAnimTables.
        /// </summary>
        public enum AnimStates
        {
            ANIM_WALK_UL,
            ANIM_WALK_UR,
            ANIM_WALK_DR,
            ANIM_WALK_DL,
            ANIM_ATTACK_UL,
            ANIM_ATTACK_UR,
            ANIM_ATTACK_DR,
            ANIM_ATTACK_DL,
            ANIM_EAT_UL,
            ANIM_EAT_UR,
            ANIM_EAT_DR,
            ANIM_EAT_DL
                
        }
        // STATIC
        public static int miNumAnimations;
        /// <summary>
        /// Filled by LoadAnimations with one entry per AnimStates value; all entries with the same
        /// facing share one animation object.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// Unit kinds this type hunts; every instance points its mpEatList at this same list
        /// object.
        /// </summary>
        public static System.Collections.Generic.List<int> mpSharedEatList;
        public static System.Collections.Generic.List<int> mpSharedTekiList;
        /// <summary>
        /// Per-animation rate flag read by UpdateAnimation: 0 advances at full rate, nonzero at a
        /// tenth of it.
        /// </summary>
        public static int[] mirgAnimHacks;


        // INSTANCE
        public CUnitSuminoe(float posx,float posy)
        {
            // Requires LoadAnimations to have run; otherwise pAnimTables and mpSharedEatList are
            // null and the ChangeAnimation call below throws.
            miExistsFlag = 1;
			miUnitKind = 102;
            miUnitKind2 = 0;
            miUnitState = 0;

            mfSize = 1.0f;
            // miUnitKind was just set to 102, so only that branch applies: mfPowerMax is 200 and
            // mfPower starts at 100.
            if (miUnitKind == 100)
				mfPowerMax = 100.0f;
			if (miUnitKind == 101)
				mfPowerMax = 300.0f;
			if (miUnitKind == 102)
				mfPowerMax = 200.0f;
			if (miUnitKind == 103)
				mfPowerMax = 150.0f;
			if (miUnitKind == 110)
				mfPowerMax = 1600.0f;
			if (miUnitKind == 111)
				mfPowerMax = 1300.0f;
			if (miUnitKind == 112)
				mfPowerMax = 5000.0f;
			if (miUnitKind == 113)
				mfPowerMax = 5000.0f;
			if (miUnitKind == 114)
				mfPowerMax = 15000.0f;
			if (miUnitKind == 115)
				mfPowerMax = 6000.0f;
			if (miUnitKind == 116)
				mfPowerMax = 12000.0f;
            mfPower = (float)mfPowerMax / 2;
            

            // Default to 50% starting size
            miYoubunS_Eaten = 0;
            miYoubunN_Eaten = 0;
            miAliveCount = 0;


            // The destination starts at the spawn point, at distance 0, so the walk state draws a
            // new one on its first update.
            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0.0f;

            

            mfQArcTan_Radians = 0.0f;

            mpEatList = mpSharedEatList;

            // Both slots hold the same sheet; every table uses sprite index 0, so AddAnimQuad
            // draws from slot 0.
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");


            
            // The draw size comes from tile 0 of the sheet and is used for every frame.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);

            miEnumState = (int)AnimStates.ANIM_WALK_UL;
            // Starts in the walk group; Update adds the facing offset on each frame.
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);


        }

        public static void LoadAnimations() 
        {
            // Kind 40 is listed twice, so FoodScan_TekiSuminoe walks that kind's units twice; the
            // strict less-than test means the repeat never replaces the first match.
            mpSharedEatList =  new List<int>();
            mpSharedEatList.Add(30);
            mpSharedEatList.Add(31);
            mpSharedEatList.Add(32);
            mpSharedEatList.Add(33);
            mpSharedEatList.Add(34);
            mpSharedEatList.Add(35);            
            mpSharedEatList.Add(40);
            mpSharedEatList.Add(41);
            mpSharedEatList.Add(40);
            mpSharedEatList.Add(42);
            mpSharedEatList.Add(44);
            mpSharedEatList.Add(43);
            mpSharedTekiList = new List<int>();

            // Sized from the enum, so an added AnimStates value grows the arrays, but its table
            // entry stays null unless it is filled below.
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            mirgAnimHacks = new int[miNumAnimations];
            for (int j = 0; j < miNumAnimations; j++)
            {
                mirgAnimHacks[j] = 0;
            }
            
            

            float animSpeed = 4.0f;
            animSpeed = 1.0f; 
            

            // Setup animation tables
            Pyg_SpriteAnimation TmpAnim = new Pyg_SpriteAnimation();
            TmpAnim.SetSpriteIndex(0);
            TmpAnim.AddFrame(1, 0, 0, animSpeed);
            TmpAnim.AddFrame(1, 1, 0, animSpeed);
            TmpAnim.AddFrame(1, 2, 0, animSpeed);
            TmpAnim.AddFrame(1, 3, 0, animSpeed);
            TmpAnim.mbLoopAnim = true;
            // One object serves walk, attack and eat for this facing, so a change to it affects
            // all three; each flag set to 1 makes UpdateAnimation run that entry at a tenth of the
            // rate.
            pAnimTables[(int)AnimStates.ANIM_WALK_UL] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = TmpAnim; 
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_UL] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = 1;

            // UR holds the UL frames added through AddFrameFlipped.
            TmpAnim = new Pyg_SpriteAnimation();
            TmpAnim.SetSpriteIndex(0);
            TmpAnim.AddFrameFlipped(1, 0, 0, animSpeed);
            TmpAnim.AddFrameFlipped(1, 1, 0, animSpeed);
            TmpAnim.AddFrameFlipped(1, 2, 0, animSpeed);
            TmpAnim.AddFrameFlipped(1, 3, 0, animSpeed);
            TmpAnim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_UR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = 1;

            // DR and DL repeat UL and UR with the third frame argument set to 1 instead of 0.
            TmpAnim = new Pyg_SpriteAnimation();
            TmpAnim.SetSpriteIndex(0);
            TmpAnim.AddFrame(1, 0, 1, animSpeed);
            TmpAnim.AddFrame(1, 1, 1, animSpeed);
            TmpAnim.AddFrame(1, 2, 1, animSpeed);
            TmpAnim.AddFrame(1, 3, 1, animSpeed);
            TmpAnim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DR] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = 1;

            TmpAnim = new Pyg_SpriteAnimation();
            TmpAnim.SetSpriteIndex(0);
            TmpAnim.AddFrameFlipped(1, 0, 1, animSpeed);
            TmpAnim.AddFrameFlipped(1, 1, 1, animSpeed);
            TmpAnim.AddFrameFlipped(1, 2, 1, animSpeed);
            TmpAnim.AddFrameFlipped(1, 3, 1, animSpeed);
            TmpAnim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DL] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DL] = TmpAnim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = 1;






        }

        public override void AddAnimQuad()
        {
	        // Reads the current frame's sheet slot, cell and flip from the active animation, so
	        // mpCurAnim must already be set by ChangeAnimation or SwitchAnimation.
	        int iSpriteSetIdx = mpAnimState.mpCurAnim.miSpriteIndex;

            int iCurFrame;
            iCurFrame = mpAnimState.miCurFrame;
	        int quadu = mpAnimState.mpCurAnim.GetCol(iCurFrame);
        			
	        int quadv = mpAnimState.mpCurAnim.GetRow(iCurFrame);
	        int quadIdx = mpAnimState.mpCurAnim.GetRegion(iCurFrame);
	        bool bQuadFlip = mpAnimState.mpCurAnim.GetFlip(iCurFrame);

            // Near the ground (mfPosZ above -5) the depth follows the Y position; higher up it is
            // fixed at 0.2. The quad is drawn at mfPosY + mfPosZ, so a negative Z draws the unit
            // higher.
            float fDepth = mfPosZ > -5 ? CUtil.YPosToZDepth( mfPosY ) : 0.2f;
            // With miTakingDamagedFlag at 0 the blend is 0.5; at 1 it is 1.0.
            float fColorBlend = 0.5f + miTakingDamagedFlag * 0.5f;

            
	        mpRefSprite[iSpriteSetIdx].OPT_AddQuad(
				mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, 
				mfSize, 0.0f, 
				quadu, quadv, quadIdx, bQuadFlip, 
				CUtil.mrgf16_OffsetHalf,
                fDepth, fColorBlend);

        }




        /// <summary>
        /// Locks mpLockFoodRef onto the nearest unit of the kinds in mpEatList that lies within 500
        /// units, and returns its squared distance; when no rescan happens or nothing is in range,
        /// the output stays 500.
        /// </summary>
        protected void FoodScan_TekiSuminoe(out float fFoodDistSqrd)
        {
            // False marks a lock that has to be replaced: there is no locked unit, or it no longer
            // exists.
            bool bScanTargetInvalidated = true;

            if (mpLockFoodRef == null)
            {
                bScanTargetInvalidated = false;
            }
            else if (mpLockFoodRef.miExistsFlag == 0)
            {
                bScanTargetInvalidated = false;
            }
            else if (mpLockFoodRef.miUnitKind < 30 &&
                     mpLockFoodRef.miUnitKind >=50)
            {
                bScanTargetInvalidated = false;
            }
            

            fFoodDistSqrd = 500.0f;

            // Rescan rarely, or if no locked target
            if (((CUtil.RandInterp(100) == 0) || (mfAliveCount == 0)) || bScanTargetInvalidated == false)
            {
                // A squared limit, so only units closer than 500 units qualify; the lock is
                // cleared first so it stays null if none do.
                float closestDistA = 500*500;
                mpLockFoodRef = null;



                foreach (int iEatKind in mpEatList)
			    {
				    // Looks up each kind's unit list directly by the kind number.
				    CUnitList iterSearchList = CUtil.mpKindListLookup[iEatKind];
				    {
					    foreach (CUnitBase iter in iterSearchList.mpUnits)
					    {
						    float fDistSq = (mfPosX-iter.mfPosX)*(mfPosX-iter.mfPosX)+(mfPosY-iter.mfPosY)*(mfPosY-iter.mfPosY);
						    {
							    if (fDistSq < closestDistA)
							    {
								    // Example: units at squared distances 90000 and 40000 leave
								    // the 40000 one locked; a unit at exactly 250000 is never
								    // taken.
								    fFoodDistSqrd = closestDistA = fDistSq;
								    miLockFoodID = -1;
								    mpLockFoodRef = iter;
							    }
						    }
					    }
				    }
			    }
            }
        }


        public override void Update(float fTimeInterp)
        {
			

            // Vertical speed is rebuilt from a sine of mfAliveCount on every frame and then nudged
            // by 0.2 toward a height of -100, so it never builds up. At mfPosZ 0, mfAliveCount 0
            // and fTimeInterp 1, mfVelZ is -0.2.
            mfVelZ = (float)Math.Sin(mfAliveCount / 50f) * 0.5f;

            if (mfPosZ > -100.0f)
                mfVelZ -= 0.2f * fTimeInterp;
            else
                mfVelZ += 0.2f * fTimeInterp;
 
            mfPosZ += mfVelZ * fTimeInterp;

            // Die on -
            if (mfPower < 0)
            {
                // Spawns the explosion effect at the drawn position (Y plus height), plays a
                // sound, and then removes this unit.
                CUnitEffect newEffect = new CUnitEffect(303, (int)CUnitEffect.AnimStates.ANIM_BAKUHA);

                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);
                
                newEffect.miExistsFlag = 1;
                newEffect.miUnitKind = 80;
                newEffect.miUnitKind2 = 303;
                newEffect.mfSize = 1.0f;
                newEffect.miAliveCount = 0;
                newEffect.mfPosX = mfPosX;
                newEffect.mfPosY = mfPosY + mfPosZ;
                newEffect.mfQArcTan_Radians = 0.0f;
                // For a nonnegative Rand, X speed runs from -5.0 to 4.9 and Y speed from -9.9 to
                // 0.
                newEffect.mfVelX = ((int)(CUtil.Rand % 100) - 50) / 10.0f;
                newEffect.mfVelY = -(int)(CUtil.Rand % 100) / 10.0f;
                newEffect.mfQVArcTan_Radians = (int)(CUtil.Rand % 50 - 20) / 10.0f;
                CUtil.mpEffectListRef.Add(newEffect);

                miAliveCount = 0;
                miExistsFlag = 0;

                // The return after removal keeps the rest of Update from running on a unit that
                // has left the list.
                Destroy();

                CUtil.mpTekiListRef.Remove(this);
                return;
            }


            
            float closestDistA = 500 * 500;
            // The out parameter replaces the 500 squared set just above; mpLockFriendRef is filled
            // by the same call.
            FriendScan_SameTekiType(102, out mpLockFriendRef, out closestDistA);

            float tmpClosestDist;
            // Runs before the state logic on every frame, so mpLockFoodRef and tmpClosestDist are
            // current there.
            FoodScan_TekiSuminoe(out tmpClosestDist);

            
            if (miUnitState == 0) // Walk About
            {
                float fDistSq = (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY);
                // 32 squared is 1024; once that close, or when mfAliveCount is zero, a new
                // destination is drawn from Rand modulo 800 and 550.
                if (fDistSq < (32 * 32) || mfAliveCount == 0)
                {
                    mfDestX = CUtil.Rand % 800;
                    mfDestY = CUtil.Rand % 550;
                }
                mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(mfDestY - mfPosY, mfDestX - mfPosX);

                // See if target food
                if (FoodTargetExists())
                {
                    float fDistSqToT = (mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY);
                    // Eating starts only when the food is within 60 units (3600 squared) and
                    // RandInterp(150) returns zero; the heading then turns toward the food.
                    if (fDistSqToT < (60 * 60) && CUtil.RandInterp(150) == 0)
                    {
                        mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX);
                        // The eat block below is a separate if, so it already runs in this same
                        // frame.
                        miUnitState = 2;
                        ResetUnitStateCount();
                        miEnumState = (int)AnimStates.ANIM_EAT_UL;
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                    }
                }


	            // Nothing in this method changes mfVV while eating, so the unit keeps moving along
	            // its heading toward the food.
	            mfVV = 0.5f;
            }  
            if (miUnitState == 2) // Eating
            {
                IncrementUnitStateCount(fTimeInterp);
                
                // Once the count passes 100, the unit goes back to walking and the walk group.
                if (miUnitState_Count > 100)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                    miEnumState = (int)AnimStates.ANIM_WALK_UL;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }

                // A projectile is only launched when the locked unit's kind is from 30 to 49.
                if (FoodTargetExists() && mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50)
                {
                    if (UnitStateCountEquals(40))
                    {
                        CUnitTama newEffect;
                        newEffect = new CUnitTama(131, (int)CUnitTama.AnimStates.ANIM_BOMB);

                        newEffect.miExistsFlag = 1;
                        newEffect.miUnitKind = 120;
                        newEffect.miUnitKind2 = 131;
                        newEffect.mfSize = 1.0f;
                        newEffect.miAliveCount = 0;
                        newEffect.mfPosX = mfPosX;
                        newEffect.mfPosY = mfPosY;
                        // The angle grows with the food distance: with tmpClosestDist at 900, it
                        // is -2.355 + 30 = 27.645.
                        newEffect.mfQArcTan_Radians = -2.355f + (float)Math.Sqrt(tmpClosestDist);
                        // For a nonnegative Rand, this adds a small drift of -0.5 to 0.4 per axis.
                        newEffect.mfVelX = ((int)(CUtil.Rand % 10) - 5) / 10.0f;
                        newEffect.mfVelY = ((int)(CUtil.Rand % 10) - 5) / 10.0f;
                        newEffect.mfPosZ = mfPosZ;
                        newEffect.mfVelZ = 0.0f;
                        newEffect.mfQVArcTan_Radians = 0.0f;
                        CUtil.mpTamaListRef.Add(newEffect);
                    }                    
                } 
            }


			// Atan2 gives -pi to pi; adding 6.28 brings both headings into 0 to 6.28, so the
			// facing index below stays in 0 to 3.
			if (mfQArcTan_Radians < 0.0f)
				mfQArcTan_Radians += 6.28f;
            if (mfQHArcTan_Radians < 0.0f)
                mfQHArcTan_Radians += 6.28f;

            mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;


            // Multiplying by 0.636942 turns the heading into a quarter index from 0 to 3, and +2
            // mod 4 maps it to the UL, UR, DR, DL order. Heading 0 (increasing X) gives 2, DR;
            // about 1.57 (increasing Y) gives 3, DL; about 3.14 gives 0, UL; about 4.71 gives 1,
            // UR.
            int iHOffsetIndex = (((int)(mfQHArcTan_Radians * 0.636942f)) + 2) % 4;
            // miEnumState holds the group start (0 or 8), so the sum picks the facing entry;
            // ChangeAnimation is only used when the state changes.
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + iHOffsetIndex]);
            mfAni += 0.1f;
          

   
            UpdateCommon(fTimeInterp);

            CullQuad();
            
  			// The shadow stays at the ground position whatever the height is.
  			CUtil.mpShadowMgrRef.AddShadow(mfPosX, mfPosY, 32, 32, CUtil.mpv2Center);
    
            return;
        }

        public override void UpdateAnimation(float fTimeInterp)
        { 
            // -1 means no group is set, so the rate flags are not read. Elsewhere the flag comes
            // from the group start, not the facing entry; LoadAnimations sets every flag to 1, so
            // this unit animates at a tenth of fTimeInterp.
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
            }
            else
            {
                if (mirgAnimHacks[miEnumState] == 0)
                {
                    mpAnimState.Update(fTimeInterp);
                }
                else
                {
                    mpAnimState.Update(0.1f * fTimeInterp);

                }
            }
        }
    }
}
