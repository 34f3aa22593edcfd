/*
 * Defines a roaming enemy unit of kind 111. It wanders to random points, locks onto the nearest
 * unit whose kind is in a shared eat list, and stops to strike that unit in timed bursts.
 * LoadAnimations must run once before any unit is built, because the constructor reads the static
 * animation table and eat list it fills. Each frame, Update either removes the unit when its power
 * drops below zero, or runs the scans, the wander/attack state machine and movement, then picks
 * one of four facing variants of the current animation. UpdateAnimation runs walk cycles at
 * movement speed and attack cycles at time speed, and AddAnimQuad draws the current frame.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;

using PSM_Pygmy_Lib;
using static PSM_Pygmy_Lib.Pyg_Graphics;

namespace PSM_Dorrevex
{
    /// <summary>
    /// Walk states use miUnitState 0 and attack states use 2; miEnumState holds the base animation
    /// (0 for walk, 4 for attack), and a facing offset 0 to 3 is added to it each frame.
    /// </summary>
    public class CUnitNakamozu : CUnitBase
    {
        /// <summary>
        /// Set by LoadAnimations to the number of AnimStates names, which is 8.
        /// </summary>
        public static int miNumAnimations;
        public static Pyg_SpriteAnimation[] pAnimTables;

        /// <summary>
        /// Unit kinds this class hunts, shared by reference with every instance through mpEatList.
        /// </summary>
        static public List<int> mpSharedEatList;
        static public List<int> mpSharedTekiList;

        /// <summary>
        /// One flag per animation: 1 means UpdateAnimation scales playback by movement speed, 0
        /// means plain frame time.
        /// </summary>
        public static int[] mirgAnimHacks;

        public CUnitNakamozu(float posx, float posy)
        {

            miExistsFlag = 1;
            miUnitKind = 111;
            miUnitKind2 = 0;
            miUnitState = 0;

            mfSize = 1;

            // miUnitKind was set to 111 just above, so of this chain only the 111 branch runs,
            // giving mfPowerMax 1300.
            if (miUnitKind == 100)
            {
                mfPowerMax = 100;
            }
            if (miUnitKind == 101)
            {
                mfPowerMax = 300;
            }
            if (miUnitKind == 102)
            {
                mfPowerMax = 200;
            }
            if (miUnitKind == 103)
            {
                mfPowerMax = 150;
            }

            if (miUnitKind == 110)
            {
                mfPowerMax = 1600;
            }
            if (miUnitKind == 111)
            {
                mfPowerMax = 1300;
            }
            if (miUnitKind == 112)
            {
                mfPowerMax = 5000;
            }
            if (miUnitKind == 113)
            {
                mfPowerMax = 5000;
            }
            if (miUnitKind == 114)
            {
                mfPowerMax = 15000;
            }
            if (miUnitKind == 115)
            {
                mfPowerMax = 6000;
            }
            if (miUnitKind == 116)
            {
                mfPowerMax = 12000;
            }

            // A new unit starts at half power, 650.
            mfPower = mfPowerMax / 2;

            miYoubunS_Eaten = 0;
            miYoubunN_Eaten = 0;

            miAliveCount = 0;

            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0;
            mfQArcTan_Radians = 0;

            // Assigns the shared list rather than a copy, so every unit scans the same kinds.
            mpEatList = mpSharedEatList;

            // Both sprite slots use the same sheet; AddAnimQuad picks the slot through the
            // animation's sprite index, which is 0 for every table built here.
            mpRefSprite[0] = SpriteMgr.GetTileSprite("nakamozu01.png");
            mpRefSprite[1] = SpriteMgr.GetTileSprite("nakamozu01.png");


            // The on-screen size comes from tile 0 and is used for every frame.
            miDestWidth = (int)(mpRefSprite[0].GetTileWidth(0));
            miDestHeight = (int)(mpRefSprite[0].GetTileHeight(0));

            miEnumState = (int)(CUnitNakamozu.AnimStates.ANIM_WALK_UL);
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

        }

        /// <summary>
        /// The order matters: the four directions of each action must stay contiguous, and in the
        /// order UL, UR, DR, DL, because Update adds a facing offset 0 to 3 to ANIM_WALK_UL or
        /// ANIM_ATTACK_UL.
        /// </summary>
        public enum AnimStates : int
        {
            ANIM_WALK_UL = 0,
            ANIM_WALK_UR,
            ANIM_WALK_DR,
            ANIM_WALK_DL,

            ANIM_ATTACK_UL,
            ANIM_ATTACK_UR,
            ANIM_ATTACK_DR,
            ANIM_ATTACK_DL,
        }

        public enum AnimationTypes : int
        {
            ADVANCE_BY_ONE = 0,
            ADVANCE_BY_CUSTOM = 1,
        }


        /// <summary>
        /// Fills the static eat list, animation tables and speed flags; it must run before the
        /// first constructor or Update call, which index pAnimTables.
        /// </summary>
        static public void LoadAnimations()
        {
            // Kind 40 appears twice, so it is scanned twice; the strict less-than in
            // FoodScan_TekiNakamozu means the second pass never replaces a target already chosen.
            mpSharedEatList = new List<int> { 30, 31, 
				32, 33, 34, 35, 40, 
				41, 40, 42, 44, 43 
			};
            mpSharedTekiList = new List<int> { };

            miNumAnimations = Enum.GetNames(typeof(CUnitNakamozu.AnimStates)).Length;

            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

            // All flags start at 0, and each table below then sets its own entry.
            mirgAnimHacks = new int[miNumAnimations];

            int ii;
            for (ii = 0; ii < miNumAnimations; ii++)
            {
                mirgAnimHacks[ii] = 0;
            }

            float fA = 4.0f;
            fA = 1.0f;
            // Walk UL takes six looping frames from sheet row 0, each lasting 1.0; UR reuses the
            // same frames mirrored, and DR/DL do the same with row 1.
            Pyg_SpriteAnimation pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrame(0 + 0, 0, 0, fA);
            pA.AddFrame(0 + 0, 1, 0, fA);
            pA.AddFrame(0 + 0, 2, 0, fA);
            pA.AddFrame(0 + 0, 3, 0, fA);
            pA.AddFrame(0 + 0, 4, 0, fA);
            pA.AddFrame(0 + 0, 5, 0, fA);
            pA.mbLoopAnim = true;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_UL)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_UL)] = 1;

            fA = 1.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrameFlipped(0 + 0, 0, 0, fA);
            pA.AddFrameFlipped(0 + 0, 1, 0, fA);
            pA.AddFrameFlipped(0 + 0, 2, 0, fA);
            pA.AddFrameFlipped(0 + 0, 3, 0, fA);
            pA.AddFrameFlipped(0 + 0, 4, 0, fA);
            pA.AddFrameFlipped(0 + 0, 5, 0, fA);
            pA.mbLoopAnim = true;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_UR)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_UR)] = 1;

            fA = 1.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrame(0 + 0, 0, 1, fA);
            pA.AddFrame(0 + 0, 1, 1, fA);
            pA.AddFrame(0 + 0, 2, 1, fA);
            pA.AddFrame(0 + 0, 3, 1, fA);
            pA.AddFrame(0 + 0, 4, 1, fA);
            pA.AddFrame(0 + 0, 5, 1, fA);
            pA.mbLoopAnim = true;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_DR)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_DR)] = 1;

            fA = 1.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrameFlipped(0 + 0, 0, 1, fA);
            pA.AddFrameFlipped(0 + 0, 1, 1, fA);
            pA.AddFrameFlipped(0 + 0, 2, 1, fA);
            pA.AddFrameFlipped(0 + 0, 3, 1, fA);
            pA.AddFrameFlipped(0 + 0, 4, 1, fA);
            pA.AddFrameFlipped(0 + 0, 5, 1, fA);
            pA.mbLoopAnim = true;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_DL)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_WALK_DL)] = 1;


            // Attack tables use rows 2 and 3 and their own per-frame durations; the fA value set
            // here is not passed to any frame.
            fA = 10.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrame(0 + 0, 0, 2, 5.0f);
            pA.AddFrame(0 + 0, 1, 2, 5.0f);

            pA.AddFrame(0 + 0, 2, 2, 10.0f);
            pA.AddFrame(0 + 0, 3, 2, 10.0f);

            pA.AddFrame(0 + 0, 4, 2, 50.0f);
            pA.AddFrame(0 + 0, 5, 2, 1.0f);

            // Durations 5+5+10+10+50+1 give 81 time units, and the clip does not loop, so it holds
            // its last frame until Update returns to walking at count 120.
            pA.mbLoopAnim = false;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_UL)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_UL)] = 0;

            fA = 10.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrameFlipped(0 + 0, 0, 2, 5.0f);
            pA.AddFrameFlipped(0 + 0, 1, 2, 5.0f);

            pA.AddFrameFlipped(0 + 0, 2, 2, 10.0f);
            pA.AddFrameFlipped(0 + 0, 3, 2, 10.0f);

            pA.AddFrameFlipped(0 + 0, 4, 2, 50.0f);
            pA.AddFrameFlipped(0 + 0, 5, 2, 1.0f);

            pA.mbLoopAnim = false;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_UR)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_UR)] = 0;

            fA = 10.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrame(0 + 0, 0, 3, 5.0f);
            pA.AddFrame(0 + 0, 1, 3, 5.0f);

            pA.AddFrame(0 + 0, 2, 3, 10.0f);
            pA.AddFrame(0 + 0, 3, 3, 10.0f);

            pA.AddFrame(0 + 0, 4, 3, 50.0f);
            pA.AddFrame(0 + 0, 5, 3, 1.0f);

            pA.mbLoopAnim = false;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_DR)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_DR)] = 0;

            fA = 10.0f;
            pA = new Pyg_SpriteAnimation();
            pA.SetSpriteIndex(0);

            pA.AddFrameFlipped(0 + 0, 0, 3, 5.0f);
            pA.AddFrameFlipped(0 + 0, 1, 3, 5.0f);

            pA.AddFrameFlipped(0 + 0, 2, 3, 10.0f);
            pA.AddFrameFlipped(0 + 0, 3, 3, 10.0f);

            pA.AddFrameFlipped(0 + 0, 4, 3, 50.0f);
            pA.AddFrameFlipped(0 + 0, 5, 3, 1.0f);

            pA.mbLoopAnim = false;
            pAnimTables[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_DL)] = pA;
            mirgAnimHacks[(int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_DL)] = 0;

        }

        /// <summary>
        /// Keeps the current food target unless it is null or no longer exists, on a random
        /// 1-in-100 draw, or on the unit's first frame; in those cases it rescans for the nearest
        /// eligible unit.
        /// </summary>
        private void FoodScan_TekiNakamozu()
        {
            bool bNeedAdjust = true;
            if (mpLockFoodRef == null)
            {
                bNeedAdjust = false;
            }
            else 
            {
                if (mpLockFoodRef.miExistsFlag == 0)
                {
                    bNeedAdjust = false;
                }
                else 
                {
                    if (mpLockFoodRef.miUnitKind < 30 && mpLockFoodRef.miUnitKind >= 50)
                    {
                        bNeedAdjust = false;
                    }
                }
            }

            // A rescan clears mpLockFoodRef first, so if nothing falls inside the range the unit
            // ends up with no target.
            if (CUtil.RandInterp(100) == 0 || mfAliveCount == 0 || !bNeedAdjust)
            {
                float kyori;
                float kyoritemp;

                // The search works with squared distances to avoid square roots: targets must lie
                // farther than 100 and nearer than 500.
                kyori = 500 * 500;

                mpLockFoodRef = null;
                CUnitList u;
                foreach (int i in mpEatList)
                {
                    u = CUtil.mpKindListLookup[i];

                    foreach (CUnitBase tp in u.mpUnits)
                    {
                        kyoritemp = (mfPosX - tp.mfPosX) * (mfPosX - tp.mfPosX) + (mfPosY - tp.mfPosY) * (mfPosY - tp.mfPosY);

                        // For example, with candidates at distances 80, 200 and 600, the first is
                        // inside the 100 floor, the third is beyond 500, and the one at 200 (40000
                        // squared) is chosen.
                        if (kyoritemp < kyori && kyoritemp > 100 * 100)
                        {
                            miLockFoodID = -1;
                            mpLockFoodRef = tp;
                            kyori = kyoritemp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame logic; fTimeInterp scales movement and the state counter.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            // Death path: sound, 20 debris effects with random upward-biased velocities, then the
            // unit clears its flags, calls Destroy, leaves the enemy list, and returns before any
            // movement.
            if (mfPower < 0)
            {
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);
                CUnitEffect en = null;
                for (int i = 0; i < 20; i++)
                {
                    en = new CUnitEffect(303, 11);
                    en.miExistsFlag = 1;
                    en.miUnitKind = 80;
                    en.miUnitKind2 = 303;
                    en.mfSize = 1.0f;
                    en.miAliveCount = 0;
                    en.mfPosX = mfPosX;
                    en.mfPosY = mfPosY;
                    en.mfQArcTan_Radians = 0;
                    en.mfVelX = (CUtil.Rand % 100 - 50) / 10.0f;
                    en.mfVelY = -(CUtil.Rand % 100) / 10.0f;
                    en.mfQVArcTan_Radians = (CUtil.Rand % 50 - 20) / 10.0f;
                    CUtil.mpEffectListRef.Add(en);
                }


                miAliveCount = 0;
                miExistsFlag = 0;
                Destroy();
                CUtil.mpTekiListRef.Remove(this);
                return;
            }
            float minDist;
            // Finds the nearest other kind-111 unit into mpLockFriendRef before the food scan
            // runs.
            FriendScan_SameTekiType(111, out mpLockFriendRef, out minDist);
            FoodScan_TekiNakamozu();


            float kyori;
            float kyori2;
            // Wander state: heads toward a destination and re-rolls it within 0..799 by 0..499
            // once the unit is within 32 of it, or on the first frame.
            if (miUnitState == 0)
            {
                kyori = (float)(Math.Sqrt((mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY)));
                
                if (kyori < 32 || mfAliveCount == 0)
                {
                    mfDestX = CUtil.Rand%800;
                    mfDestY = CUtil.Rand % 500;
                }

                // The heading drives movement (mfQArcTan_Radians) and facing (mfQHArcTan_Radians);
                // both are set to the same angle from atan2, whose range is -pi to pi.
                mfQHArcTan_Radians = mfQArcTan_Radians = (float)(Math.Atan2(mfDestY - mfPosY, mfDestX - mfPosX));
                

                mfVV = 0.4f;

                if (FoodTargetExists())
                {
                    kyori2 = (float)(Math.Sqrt((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY)));

                    // With a target within 250 and a 1-in-150 draw, the unit turns to face the
                    // target, stops, and enters state 2 with the attack animation; the state 2
                    // block below then runs in the same frame.
                    if (kyori2 < 250 && CUtil.RandInterp(150) == 0)
                    {
                        mfQHArcTan_Radians = mfQArcTan_Radians = (float)(Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX));
                        miUnitState = 2;

                        ResetUnitStateCount();
                        mfVV = 0;
                        miEnumState = (int)(CUnitNakamozu.AnimStates.ANIM_ATTACK_UL);
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

                    }
                }
            }

            // Attack state: the counter advances with time, and after 120 the unit returns to
            // walking.
            if (miUnitState == 2)
            {
                IncrementUnitStateCount(fTimeInterp);
                if (miUnitState_Count > 120)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                    miEnumState = (int)(CUnitNakamozu.AnimStates.ANIM_WALK_UL);
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }

                if (FoodTargetExists())
                {
                    mfVV = 0;
                    // Five strikes, at counts 40, 45, 50, 55 and 60, each take 30 power from the
                    // target, so a full burst deals 150.
                    if (UnitStateCountEquals(40) || 
                        UnitStateCountEquals(45) ||
                        UnitStateCountEquals(50) ||
                        UnitStateCountEquals(55) ||
                        UnitStateCountEquals(60))
                    {
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.gun006ex_a_sWAV, 1.0f, true);
                        mpLockFoodRef.mfPower -= 30;
                        mpLockFoodRef.miTakingDamagedFlag = 1;
                        mpLockFoodRef.miTakingDamagedCount = 0;
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

                        // Clamps this unit's own power to its maximum.
                        if (mfPower > mfPowerMax)
                        {
                            mfPower = mfPowerMax;
                        }

                        CUnitEffect en = null;
                        // Twenty spark effects spawn on the target, each thrown along the
                        // attacker-to-target direction at speed 5 plus random jitter.
                        for (int i = 0; i < 20; i++)
                        {
                            en = new CUnitEffect(291, 1);
                            en.miExistsFlag = 1;
                            en.miUnitKind = 80;
                            en.miUnitKind2 = 291;
                            en.mfSize = 1.0f;
                            en.miAliveCount = 0;
                            en.mfPosX = mpLockFoodRef.mfPosX;
                            en.mfPosY = mpLockFoodRef.mfPosY;
                            en.mfPosZ = 0;
                            en.mfQArcTan_Radians = 0;
                            kyori = (float)(Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX));
                            en.mfVelX = (CUtil.Rand % 100 - 50) / 20.0f + (float)(Math.Cos(kyori)) * 5;
                            en.mfVelY = -(CUtil.Rand % 100) / 20.0f + (float)(Math.Sin(kyori)) * 5;
                            en.mfQVArcTan_Radians = (CUtil.Rand % 50 - 20) / 20.0f;
                            CUtil.mpEffectListRef.Add(en);
                        }
                        en = new CUnitEffect(292, 2);
                        en.miExistsFlag = 1;
                        en.miUnitKind = 80;
                        en.miUnitKind2 = 292;
                        en.mfSize = 1.0f;
                        en.miAliveCount = 0;
                        // This uses the same quadrant formula as the facing selection below, and
                        // places one extra effect at a fixed offset above the unit for each
                        // facing.
                        int k1 = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;
                        if (k1 == 0)
                        {
                            en.mfPosX = mfPosX - 48;
                            en.mfPosY = mfPosY - 84;
                        }
                        if (k1 == 1)
                        {
                            en.mfPosX = mfPosX + 48;
                            en.mfPosY = mfPosY - 84;
                        }
                        if (k1 == 2)
                        {
                            en.mfPosX = mfPosX + 60;
                            en.mfPosY = mfPosY - 44;
                        }
                        if (k1 == 3)
                        {
                            en.mfPosX = mfPosX - 60;
                            en.mfPosY = mfPosY - 44;
                        }
                        en.mfQArcTan_Radians = 0;
                        en.mfVelX = 0;
                        en.mfVelY = 0;
                        CUtil.mpEffectListRef.Add(en);

                        // Once the target's power is below zero the reference is dropped, so later
                        // strikes in the same burst find no target.
                        if (mpLockFoodRef.mfPower < 0)
                        {
                            mpLockFoodRef = null;
                        }
                    }
                }
            }


            // Shifts negative atan2 results up into 0..6.28 so the quadrant formula below never
            // sees a negative angle.
            if (mfQArcTan_Radians < 0)
            {
                mfQArcTan_Radians += 3.14f * 2;
            }

            if (mfQHArcTan_Radians < 0)
            {
                mfQHArcTan_Radians += 3.14f * 2;
            }


            // Moves along the heading at speed mfVV; in attack state mfVV is 0, so the unit stands
            // still.
            mfPosX += (float)(Math.Cos(mfQArcTan_Radians)) * mfVV * fTimeInterp;
            mfPosY += (float)(Math.Sin(mfQArcTan_Radians)) * mfVV * fTimeInterp;
            // 0.636942 is about 2/pi, so this splits the circle into quarters. For example, angle
            // 1.0 gives int 0, so k=2 (DR); 2.0 gives 1, so k=3 (DL); 3.5 gives 2, so k=0 (UL);
            // 5.0 gives 3, so k=1 (UR).
            int k = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + k]);
            mfAni += mfVV / 3;

            UpdateCommon(fTimeInterp);

            CullQuad();
        }

        /// <summary>
        /// Draws the current animation frame using its column, row, region and flip flag, at mfPosY
        /// offset by mfPosZ.
        /// </summary>
        public override void AddAnimQuad()
        {
            int iBitmapindex;
            int iBitmapID;
            int iCol;
            int iRow;
            int nj;
            bool nk;
            float fz;

            iBitmapindex = mpAnimState.mpCurAnim.miSpriteIndex;
            iBitmapID = mpAnimState.miCurFrame;
            iCol = mpAnimState.mpCurAnim.GetCol(iBitmapID);
            iRow = mpAnimState.mpCurAnim.GetRow(iBitmapID);
            nj = mpAnimState.mpCurAnim.GetRegion(iBitmapID);
            nk = mpAnimState.mpCurAnim.GetFlip(iBitmapID);

            // Depth normally follows Y, so lower units draw in front; when mfPosZ is at or below
            // -5 it uses a fixed 0.2.
            if (mfPosZ > -5)
            {
                fz = CUtil.YPosToZDepth(mfPosY);
            }
            else
            {
                fz = 0.2f;
            }

            // The tint value is 0.5 normally and 1.0 while miTakingDamagedFlag is 1.
            float colG = (0.5f) + miTakingDamagedFlag * (0.5f);
            mpRefSprite[iBitmapindex].AddQuad(mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, mfSize,
                0, iCol, iRow, nj, nk, CUtil.mpv2HalfOffset, fz, colG); 

        }

        /// <summary>
        /// An miEnumState of -1 bypasses the flag table and plays at frame time.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            // Walk clips advance by mfVV/3 per time unit, so at 0.4 speed they play at about 0.133
            // rate and freeze when the unit stops; attack clips advance by plain time.
            if (mirgAnimHacks[miEnumState] == 0)
                mpAnimState.Update(fTimeInterp);
            else
                mpAnimState.Update(mfVV / 3 * fTimeInterp);

        }

    }

}
