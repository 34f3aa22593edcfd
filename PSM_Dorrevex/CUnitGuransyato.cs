/*
 * Drives one large enemy unit that drops onto the field from above, lands with a debris burst,
 * then sits still and periodically opens to release smaller enemies. LoadAnimations must run once
 * before any instance is built, because the constructor reads the shared eat list and indexes
 * pAnimTables. Each frame, Update handles death, then the fall and landing, then a food scan that
 * keeps mpLockFoodRef current. It then runs a two-state machine in which state 0 waits and state 2
 * plays the door animation and adds units to the enemy list. UpdateAnimation and AddAnimQuad then
 * advance and draw the frame chosen by miEnumState, the shared index into pAnimTables and
 * mirgAnimHacks.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;

namespace PSM_Dorrevex
{
    public class CUnitGuransyato : CUnitBase
    {
        /// <summary>
        /// Set by LoadAnimations to the number of AnimStates names, which is 2, and used as the
        /// length of both per-state tables.
        /// </summary>
        public static int miNumAnimations = 0;
        /// <summary>
        /// One animation per AnimStates value, shared by all instances and handed to
        /// mpAnimState.ChangeAnimation whenever miEnumState changes.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables = null;
        /// <summary>
        /// Unit kinds this enemy targets; the constructor assigns this same list reference to
        /// mpEatList, so all instances scan one list.
        /// </summary>
        public static List<int> mpSharedEatList = null;
        /// <summary>
        /// Created empty by LoadAnimations and not read in this class.
        /// </summary>
        public static List<int> mpSharedTekiList = null;
        /// <summary>
        /// Per-state switch read by UpdateAnimation: zero advances frames by elapsed time, nonzero
        /// by mfVV / 8. Both states are set to zero.
        /// </summary>
        public static int[] mirgAnimHacks;

        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM
        }

        /// <summary>
        /// Values double as indices into pAnimTables and mirgAnimHacks, so their order must match
        /// the table setup in LoadAnimations.
        /// </summary>
        public enum AnimStates
        {
            ANIM_IDLE,
            ANIM_DOOR
        }

        public CUnitGuransyato(float posx, float posy)
        {
            miExistsFlag = 1;
            // Kind 115 selects mfPowerMax 6000 from the chain below, so a new unit starts with
            // mfPower 3000; it dies once Update sees mfPower below zero.
            miUnitKind = 115;
            miUnitKind2 = 0;
            miUnitState = 0;
            mfSize = 1.0f;
            if (miUnitKind == 100) mfPowerMax = 100;
            if (miUnitKind == 101) mfPowerMax = 300;
            if (miUnitKind == 102) mfPowerMax = 200;
            if (miUnitKind == 103) mfPowerMax = 150;
            if (miUnitKind == 110) mfPowerMax = 1600;
            if (miUnitKind == 111) mfPowerMax = 1300;
            if (miUnitKind == 112) mfPowerMax = 5000;
            if (miUnitKind == 113) mfPowerMax = 5000;
            if (miUnitKind == 114) mfPowerMax = 15000;
            if (miUnitKind == 115) mfPowerMax = 6000;
            if (miUnitKind == 116) mfPowerMax = 12000;
            mfPower = (float)mfPowerMax / 2;
            miYoubunS_Eaten = 0;
            miYoubunN_Eaten = 0;
            miAliveCount = 0;
            // This spawn position lasts only until the first Update, which moves the unit to 700,
            // 350 while mfAliveCount is zero.
            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0;
            mfQArcTan_Radians = 0;

            mpEatList = mpSharedEatList;
            // Both sprite slots load the same sheet; AddAnimQuad picks the slot from the current
            // animation's sprite index, which is 0 for both animations.
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("guransyato01.png");
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite("guransyato01.png");
            miDestWidth = 256;
            miDestHeight = 512;

            // pAnimTables must already be filled by LoadAnimations, or this indexing fails on a
            // null array.
            miEnumState = (int)AnimStates.ANIM_IDLE;
            this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
        }

        public static void LoadAnimations()
        {
            // Kind 40 is added twice, so its units are checked twice per food scan; the strict
            // less-than test there leaves the chosen target unchanged.
            mpSharedEatList = new List<int>();
            mpSharedEatList.Add(30); // Kari
            mpSharedEatList.Add(31); // Harakudari
            mpSharedEatList.Add(32); // Omocha
            mpSharedEatList.Add(33); // Kibako
            mpSharedEatList.Add(34); // Tukumo
            mpSharedEatList.Add(35); // Toudai
            mpSharedEatList.Add(40); // Alien Z
            mpSharedEatList.Add(41); // Alien W
            mpSharedEatList.Add(40); // Alien Z
            mpSharedEatList.Add(42); // Alien G
            mpSharedEatList.Add(44); // Alien K
            mpSharedEatList.Add(43); // Alien H

            mpSharedTekiList = new List<int>();

            miNumAnimations = System.Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            mirgAnimHacks = new int[miNumAnimations];
            int i;
            for (i = 0; i < miNumAnimations; i++)
            {
                mirgAnimHacks[i] = 0;
            }

            // Only the final value 1.0 is used, as the single idle frame's duration.
            float fswing = 4.0f;
            fswing = 1.0f;
            Pyg_SpriteAnimation ani = new Pyg_SpriteAnimation();
            ani.SetSpriteIndex(0);
            ani.AddFrame(0, 1, 0, fswing); // rnormal
            ani.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_IDLE] = ani;
            mirgAnimHacks[(int)AnimStates.ANIM_IDLE] = 0;

            // The door frames below use literal durations; their total is 200, the same count at
            // which Update returns state 2 to idle.
            fswing = 4.0f;
            ani = new Pyg_SpriteAnimation();
            ani.SetSpriteIndex(0);
            ani.AddFrame(0, 1, 0, 20.0f); // op
            ani.AddFrame(0, 2, 0, 20.0f); // opkuti
            ani.AddFrame(0, 3, 0, 20.0f); // kuti
            ani.AddFrame(0, 0, 1, 100.0f); // cl
            ani.AddFrame(0, 1, 1, 20.0f); // clop
            ani.AddFrame(0, 2, 1, 20.0f); // clkuti
            // Played once per charge; the return to idle is driven by Update's state counter, not
            // by this animation ending.
            ani.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_DOOR] = ani;
            mirgAnimHacks[(int)AnimStates.ANIM_DOOR] = 0;
        }

        /// <summary>
        /// Refreshes mpLockFoodRef and reports a distance through fFoodDistSqrd. The current target
        /// stays valid only if it is non-null, still exists and has a kind from 30 to 49. Without a
        /// rescan the out value is 1500, not a squared distance; with a rescan it is the squared
        /// distance to the nearest match, or 2,250,000 if none lies within 1500 units.
        /// </summary>
        protected void FoodScan_TekiGuransyato(out float fFoodDistSqrd)
        {
            bool bTargetStillValid = true;
            if (mpLockFoodRef == null)
            {
                bTargetStillValid = false;
            }
            else
            {
                if (mpLockFoodRef.miExistsFlag == 0)
                {
                    bTargetStillValid = false;
                }
                else
                {
                    if (mpLockFoodRef.miUnitKind < 30 || mpLockFoodRef.miUnitKind >= 50) bTargetStillValid = false;
                }
            }

            // Default big distance
            fFoodDistSqrd = 1500;

            // Look for the closest target food from the given kind list
            if (CUtil.RandInterp(50) == 0 || (mfAliveCount == 0) || !bTargetStillValid)
            {
                // A rescan happens on a random roll, while mfAliveCount is zero, or whenever the
                // old target is invalid.
                float fDistSqrd;
                fFoodDistSqrd = fDistSqrd = 1500 * 1500;
                // Cleared first so that, when no listed unit is within 1500 units, the unit ends
                // with no target.
                mpLockFoodRef = null;

                foreach (int iKind in mpEatList)
                {
                    // The lookup is indexed directly by kind, so every kind in mpEatList needs an
                    // entry there.
                    CUnitList tempList = CUtil.mpKindListLookup[iKind];

                    foreach (CUnitBase unit_A in tempList.mpUnits)
                    {
                        // Squared distance avoids a square root; for example, a unit 300 right and
                        // 400 down gives 250,000, below the 2,250,000 start, so it becomes the
                        // target unless a nearer one follows.
                        float TempDist = (mfPosX - unit_A.mfPosX) * (mfPosX - unit_A.mfPosX) + (mfPosY - unit_A.mfPosY) * (mfPosY - unit_A.mfPosY);
                        if (TempDist < fDistSqrd)
                        {
                            fFoodDistSqrd = fDistSqrd = TempDist;
                            miLockFoodID = -1;
                            mpLockFoodRef = unit_A;
                        }
                    }
                }
            }
        }

        // <<<<<<<<<<<<<<<<<<<<<<<<<<<<< Tekisyu Update >>>>>>>>>>>>>>>>>>>>>>>>>>>>
        public override void Update(float fTimeInterp)
        {
            // With mfPower below zero the unit spawns 30 burst effects, sets every unit in the
            // enemy list to power -1, then destroys itself and leaves the list before any movement
            // runs.
            if (mfPower < 0)
            {
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);

                // Add effect
                CUnitEffect ef = null;
                for (int j = 0; j < 30; j++)
                {
                    ef = new CUnitEffect(303, 11);
                    ef.miExistsFlag = 1;
                    ef.miUnitKind = 80; //effect!
                    ef.miUnitKind2 = 303;
                    ef.mfSize = 1.0f;
                    ef.miAliveCount = 0;
                    ef.mfPosX = mfPosX;
                    // Effects start at the drawn position, Y plus Z, so they appear where the
                    // sprite is shown.
                    ef.mfPosY = mfPosY + mfPosZ;
                    ef.mfQArcTan_Radians = 0;

                    // For a non-negative Rand, X speed falls in -5 to 4.9 and Y speed in -9.9 to
                    // 0, so pieces fly sideways and upward.
                    ef.mfVelX = (CUtil.Rand % 100 - 50) / 10f;
                    ef.mfVelY = -(CUtil.Rand % 100) / 10f; ;
                    ef.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 10f;
                    CUtil.mpEffectListRef.Add(ef);
                }

                miAliveCount = 0;
                miExistsFlag = 0;
                // The loop only changes power; this unit is removed after it ends, so the list is
                // not modified while it is iterated.
                foreach (CUnitBase unit_b in CUtil.mpTekiListRef.mpUnits)
                {
                    unit_b.mfPower = -1; // Kill them All!
                }

                Destroy();
                CUtil.mpTekiListRef.Remove(this);

                return;
            }

            // First frame: placed at 700, 350 and 500 units above ground, with all motion cleared.
            if ((mfAliveCount == 0))
            {
                // Initialize
                mfPosX = 700;

                mfPosY = 350;
                mfPosZ = -500;
                mfVelZ = 0;
                mfVelX = 0;
                mfVelY = 0;
                mfVV = 0;
            }

            mfPosX += mfVelX * fTimeInterp;
            mfPosY += mfVelY * fTimeInterp;
            // Z is integrated only while negative, so once grounded at zero the unit stays there
            // even though mfVelZ keeps growing.
            if (mfPosZ < 0) mfPosZ += mfVelZ * fTimeInterp;
            // Gravity: from Z -500 with 0.1 added per unit of fTimeInterp, the fall takes roughly
            // 100 units and lands with mfVelZ near 10.
            mfVelZ += 0.1f * fTimeInterp;

            // Jiku!!
            if (mfPosX < 0) mfPosX = 0;
            // Together with the line above, these keep the position within 0 to 800 on X and 0 to
            // 550 on Y.
            if (mfPosX > 800) mfPosX = 800;
            if (mfPosY < 0) mfPosY = 0;
            if (mfPosY > 550) mfPosY = 550;

            // Bousi
            if (mfPosZ > 0)
            {
                // Only a landing faster than 1 makes noise and debris; the opening drop lands near
                // 10, so it does.
                if (mfVelZ > 1)
                {
                    Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom16_sWAV, 1.0f, true);

                    // 破片
                    CUnitEffect ef = null;
                    for (int j = 0; j < 40; j++)
                    {
                        ef = new CUnitEffect(304, 12);
                        ef.miExistsFlag = 1;
                        ef.miUnitKind = 80; //effect!
                        ef.miUnitKind2 = 304;
                        ef.mfSize = 1.0f;
                        ef.miAliveCount = 0;

                        // Ten pieces start at each offset in turn: (-50,-50), (-50,+50),
                        // (+50,+50), then (+50,-50) from the centre.
                        if (j < 10)
                        {
                            ef.mfPosX = mfPosX - 50;
                            ef.mfPosY = mfPosY - 50;
                        }
                        else if (j < 20)
                        {
                            ef.mfPosX = mfPosX - 50;
                            ef.mfPosY = mfPosY + 50;
                        }
                        else if (j < 30)
                        {
                            ef.mfPosX = mfPosX + 50;
                            ef.mfPosY = mfPosY + 50;
                        }
                        else
                        {
                            ef.mfPosX = mfPosX + 50;
                            ef.mfPosY = mfPosY - 50;
                        }
                        ef.mfQArcTan_Radians = 0;

                        ef.mfVelX = (CUtil.Rand % 100 - 50) / 20f;
                        ef.mfVelY = (CUtil.Rand % 100 - 50) / 20f;
                        // Negative Z speed launches each piece upward, while its X and Y drift
                        // stays within about 2.5 either way.
                        ef.mfVelZ = -(CUtil.Rand % 100) / 20f; ;
                        ef.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 10f;
                        CUtil.mpEffectListRef.Add(ef);
                    }
                }

                // Any landing, hard or soft, snaps the unit to the ground and stops all motion.
                mfPosZ = 0;
                mfVelZ = 0;

                // Slow down!
                mfVelX = 0;
                mfVelY = 0;
            }

            // Scan for food, need to do this every frame
            float fFoodDistSqrd = 0;
            // Runs each frame so mpLockFoodRef is cleared or replaced before FoodTargetExists is
            // checked below.
            this.FoodScan_TekiGuransyato(out fFoodDistSqrd);

            if (miUnitState == 0)
            {
                if (FoodTargetExists())
                {
                    // Overwritten with the true, unsquared distance; nothing later in Update reads
                    // it.
                    fFoodDistSqrd = (float)System.Math.Sqrt((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY));

                    // 体当たり判定
                    if(mfPosZ >= 0 && CUtil.RandInterp(200) == 0 && mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50)
                    {
                        // The charge starts only when grounded, on a random roll, and against a
                        // target of kind 30 to 49; the unit then faces the target, enters state 2
                        // and plays the door animation.
                        mfQArcTan_Radians = (float)System.Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX);

                        miUnitState = 2;
                        ResetUnitStateCount();
                        miEnumState = (int)AnimStates.ANIM_DOOR;
                        this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                    }
                }

                // 最低！速度はゼロやな！
                mfVV = 0;
            }else if (miUnitState == 2)
            {
                // State 2 lasts until the counter, advanced by fTimeInterp at the end of this
                // branch, passes 200; beeps sound at counts 40 and 160.
                if (miUnitState_Count > 200)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                    miEnumState = (int)AnimStates.ANIM_IDLE;
                    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

                }else
                {
                    // まぶた処理
                    if (UnitStateCountEquals(40))
                    {
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.beep11_sWAV, 1.0f, true);
                    }
                    if (UnitStateCountEquals(160))
                    {
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.beep11_sWAV, 1.0f, true);
                    }

                    // 派生関係
                    if (UnitStateCountEquals(70))
                        mfRoulette = CUtil.Rand % 3;

                    // 派生登場判定
                    if (UnitStateCountEquals(80) || UnitStateCountEquals(100) || UnitStateCountEquals(120) )
                    {
                        // The type picked at count 70 (0, 1 or 2 for a non-negative Rand) is used
                        // for all three spawns at counts 80, 100 and 120, so each cycle releases
                        // three units of one type.
                        CUnitBase tempUnit = null;
                        if (mfRoulette == 0) tempUnit = new CUnitSumi(0, 0);
                        if (mfRoulette == 1) tempUnit = new CUnitSumiyoshi(0, 0);
                        if (mfRoulette == 2) tempUnit = new CUnitSuminoe(0, 0);
                        tempUnit.miExistsFlag = 1;
                        tempUnit.miUnitKind2 = 0;
                        tempUnit.miUnitState = 0;
                        tempUnit.mfSize = 1.0f;
                        // Each spawn starts at half its own mfPowerMax, matching how this unit
                        // starts.
                        tempUnit.mfPower = (float)tempUnit.mfPowerMax / 2;
                        tempUnit.miYoubunS_Eaten = 0;
                        tempUnit.miYoubunN_Eaten = 0;
                        // The next lines place the spawn 42 units left and 42 down from this unit,
                        // at ground level.
                        tempUnit.miAliveCount = 0;

                        // 左下から湧きだす
                        tempUnit.mfPosX = mfPosX - 42;
                        tempUnit.mfPosY = mfPosY + 42;
                        tempUnit.mfPosZ = 0;
                        tempUnit.mfQArcTan_Radians = 0;
                        // Added to the shared enemy list, so this unit's later death also sets
                        // these spawns to power -1 if they are still listed.
                        CUtil.mpTekiListRef.Add(tempUnit);
                    }
                }

                IncrementUnitStateCount(fTimeInterp);
            }

            // atan going negative appears to be a problem
            if (mfQArcTan_Radians < 0)
            {
                // Atan2 returns values from -pi to pi, so one addition of 6.28 brings any negative
                // heading back into roughly 0 to 2pi.
                mfQArcTan_Radians += 6.28f;
            }

            // Within this class mfVV is only ever assigned zero, so these two lines and the mfAni
            // step add nothing unless mfVV is set elsewhere.
            mfPosX += (float)System.Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            mfPosY += (float)System.Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;

            // HACK: SEKIからアニメ進行の流用
            mfAni += mfVV / 8;

            // Shared per-frame work and culling follow movement; the shadow below uses the ground
            // X and Y without Z, so it stays on the floor while the unit falls.
            UpdateCommon(fTimeInterp);
            CullQuad();

            // Add shadow
            CUtil.mpShadowMgrRef.AddShadow(mfPosX, mfPosY, 384, 336, CUtil.mpv2Center);


        }

        /// <summary>
        /// A miEnumState of -1 skips the hack table; otherwise the table picks elapsed time or mfVV
        /// / 8 as the step. Both current entries are zero, so frames advance with fTimeInterp.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            // 歩くための派生が使用されている
            if (mirgAnimHacks[miEnumState] == 0)
            {
                mpAnimState.Update(fTimeInterp);
            }
            else
            {
                mpAnimState.Update(mfVV / 8 * fTimeInterp);
            }
        }

        /// <summary>
        /// Draws the current frame directly in 2D: column, row, region and flip come from the
        /// active animation, and the sprite is placed at Y plus Z, so a negative Z lifts it up the
        /// screen.
        /// </summary>
        public override void AddAnimQuad()
        {
            // mod START
            int iSpriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
            int iCurFrame = mpAnimState.miCurFrame;

            int iFlipCol = mpAnimState.mpCurAnim.GetCol(iCurFrame);
            int iFlipRow = mpAnimState.mpCurAnim.GetRow(iCurFrame);
            int iFlipRegion = mpAnimState.mpCurAnim.GetRegion(iCurFrame);
            bool iFlipFlag = mpAnimState.mpCurAnim.GetFlip(iCurFrame);
            // mod END


            // -5 here is here for enemies/effects being out of Z-range when empty...
            float zdept = mfPosZ > -5 ? CUtil.YPosToZDepth(mfPosY) : 0.2f;

            // Depth follows Y once Z is above -5, while a unit high in the air gets a fixed 0.2.
            // Alpha is 0.5 normally and 1.0 when miTakingDamagedFlag is 1.
            float alpha = 0.5f + miTakingDamagedFlag * 0.5f;

            // 自前で描画
            // 3D座標化を避ける。
            mpRefSprite[iSpriteIndex].AddQuad(
                mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight,
                mfSize, 0,
                iFlipCol, iFlipRow, iFlipRegion, iFlipFlag,
                CUtil.mpv2BigOffset, zdept, alpha);
        }
    }
}
