/*
 * Runs one ranged enemy unit of kind 101 that roams the whole field, sometimes stops to face a
 * food unit 40 to 300 px away and fires one projectile at it, and bursts into particles when its
 * power drops below zero. LoadAnimations fills this class's own static tables and eat list and
 * must run before the constructor, which reads pAnimTables[0] and mpSharedEatList. CUnitTama's
 * animation tables must also be loaded before any shot is fired. Each tick, Update refreshes the
 * food lock with FoodScan_TekiSumiyoshi, runs a two-state machine (0 roam, 2 aim and shoot), moves
 * along mfQArcTan_Radians at mfVV, and picks one of four facing animations.
 */
using System;
using System.Collections.Generic;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    /// <summary>
    /// Per-instance state lives in CUnitBase. On death Update removes the unit from
    /// CUtil.mpTekiListRef, so instances are expected to be held there.
    /// </summary>
    public class CUnitSumiyoshi : CUnitBase
    {
        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM,
        }

        /// <summary>
        /// Update indexes pAnimTables with miEnumState plus a quadrant 0-3, so the UL, UR, DR, DL
        /// order within each block matters.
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
            ANIM_EAT_DL,
        }

        //! Constructor
        public CUnitSumiyoshi(float posx, float posy)
        {
            miExistsFlag = 1;
            miUnitKind = 101;
            miUnitKind2 = 0;

            miUnitState = 0;

            mfSize = 1.0f;

            // miUnitKind is 101, so only the 300 branch applies and mfPower starts at 150.
            if (miUnitKind == 100)
            { mfPowerMax = 100; }
            if (miUnitKind == 101)
            { mfPowerMax = 300; }
            if (miUnitKind == 102)
            { mfPowerMax = 200; }
            if (miUnitKind == 103)
            { mfPowerMax = 150; }
            if (miUnitKind == 110)
            { mfPowerMax = 1600; }
            if (miUnitKind == 111)
            { mfPowerMax = 1300; }
            if (miUnitKind == 112)
            { mfPowerMax = 5000; }
            if (miUnitKind == 113)
            { mfPowerMax = 5000; }
            if (miUnitKind == 114)
            { mfPowerMax = 15000; }
            if (miUnitKind == 115)
            { mfPowerMax = 6000; }
            if (miUnitKind == 116)
            { mfPowerMax = 12000; }
            mfPower = ((float)mfPowerMax) / 2;

            miYoubunS_Eaten = 0;
            miYoubunN_Eaten = 0;

            miAliveCount = 0;

            // The destination starts at the spawn point, so the first roam tick is within 32 px
            // and draws a new destination.
            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0;
            mfQArcTan_Radians = 0;

            // Reads this class's own static eat list, which is null until this class's
            // LoadAnimations has run.
            mpEatList = mpSharedEatList;

            // Uses the same sheet as CUnitSumi; the animations differ only in the first frame
            // argument, 2 instead of 0.
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);

            miEnumState = 0;
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
        }

        /// <summary>
        /// Queues the current frame's quad. Depth follows Y unless Z is at -5 or below, and alpha
        /// is 0.5 plus half the damage flag.
        /// </summary>
        public override void AddAnimQuad()
        {
            int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
            int frame = mpAnimState.miCurFrame;
            int col = mpAnimState.mpCurAnim.GetCol(frame);
            int row = mpAnimState.mpCurAnim.GetRow(frame);
            int region = mpAnimState.mpCurAnim.GetRegion(frame);
            bool flip = mpAnimState.mpCurAnim.GetFlip(frame);

            float depth = mfPosZ > -5 ? CUtil.YPosToZDepth(mfPosY) : 0.2f;

            float alpha = 0.5f + miTakingDamagedFlag * 0.5f;

            // mfPosZ shifts the drawn Y, so a negative Z draws the sprite at a smaller Y.
            mpRefSprite[spriteIndex].OPT_AddQuad(
            mfPosX, mfPosY + mfPosZ,
            miDestWidth, miDestHeight, mfSize, 0,
            col, row, region, flip,
            CUtil.mrgf16_OffsetHalf,
            depth,
            alpha);
        }

        /// <summary>
        /// Separate from CUnitSumi's statics of the same names; each class loads its own.
        /// </summary>
        public static int miNumAnimations;
        public static Pyg_SpriteAnimation[] pAnimTables;

        public static List<int> mpSharedEatList;
        public static List<int> mpSharedTekiList;

        /// <summary>
        /// A flag of 1 makes UpdateAnimation scale frame time by mfVV/8; a flag of 0 advances
        /// frames at the plain tick rate.
        /// </summary>
        public static int[] mirgAnimHacks;

        /// <summary>
        /// Builds this class's tables and must run before any CUnitSumiyoshi is constructed.
        /// Instances keep the eat list they were given even if this is called again.
        /// </summary>
        public static void LoadAnimations()
        {
            //! ------ eat list
            mpSharedEatList = new List<int>();
            // Kind 40 is added twice, so FoodScan_TekiSumiyoshi walks kind 40's units twice. Its
            // strict less-than keeps the first hit, so the result is unchanged.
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

            //! ---- teki list
            mpSharedTekiList = new List<int>();

            // The table size follows the enum's name count, so any added state needs an animation
            // assigned below or its slot stays null.
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

            mirgAnimHacks = new int[miNumAnimations];

            for (int i = 0; i < miNumAnimations; i++)
            {
                mirgAnimHacks[i] = 0;
            }

            //!! turbo is faster (number lower)
            float turbo = 4.0f;
            // The 4.0 is overwritten, so every frame is added with 1 as its last argument.
            turbo = 1;

            Pyg_SpriteAnimation anim;

            // Four looped frames with the second argument running 0 to 3 and the third at 0; this
            // one object serves as walk, eat and attack up-left.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrame(2, 0, 0, turbo);
            anim.AddFrame(2, 1, 0, turbo);
            anim.AddFrame(2, 2, 0, turbo);
            anim.AddFrame(2, 3, 0, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = 1;

            pAnimTables[(int)AnimStates.ANIM_EAT_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = 1;

            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = 1;


            // The same frames mirrored serve as the up-right facing.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrameFlipped(2, 0, 0, turbo);
            anim.AddFrameFlipped(2, 1, 0, turbo);
            anim.AddFrameFlipped(2, 2, 0, turbo);
            anim.AddFrameFlipped(2, 3, 0, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = 1;

            // The third argument 1 selects the down frames, which serve as down-right.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrame(2, 0, 1, turbo);
            anim.AddFrame(2, 1, 1, turbo);
            anim.AddFrame(2, 2, 1, turbo);
            anim.AddFrame(2, 3, 1, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = 1;

            // The down frames mirrored serve as down-left.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrameFlipped(2, 0, 1, turbo);
            anim.AddFrameFlipped(2, 1, 1, turbo);
            anim.AddFrameFlipped(2, 2, 1, turbo);
            anim.AddFrameFlipped(2, 3, 1, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = 1;
        }


        /// <summary>
        /// fTimeInterp scales movement and the state counter, so the 50 and 100 counter limits are
        /// in scaled ticks.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            // Death sequence: play a burst sound, spray ten particles, destroy the unit and remove
            // it from the enemy list, then return before any movement.
            if (mfPower < 0)
            {
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);
                
                CUnitEffect newfx = null;
                for (int i = 0; i < 10; i++)
                {
                    newfx = new CUnitEffect(303, 11);
                    newfx.miExistsFlag = 1;
                    newfx.miUnitKind = 80;
                    newfx.miUnitKind2 = 303;
                    newfx.mfSize = 1.0f;
                    newfx.miAliveCount = 0;

                    newfx.mfPosX = mfPosX;
                    newfx.mfPosY = mfPosY;
                    newfx.mfQArcTan_Radians = 0;

                    // For example, Rand values of 90 and then 30 give an X velocity of (90-50)/10
                    // = 4.0 and a Y velocity of -30/10 = -3.0.
                    newfx.mfVelX = ((CUtil.Rand % 100) - 50) / 10.0f;
                    newfx.mfVelY = -(CUtil.Rand % 100) / 10.0f;
                    newfx.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 10.0f;

                    CUtil.mpEffectListRef.Add(newfx);
                }

                miAliveCount = 0;
                miExistsFlag = 0;
                Destroy();
                CUtil.mpTekiListRef.Remove(this);

                return;
            }




            float frienddist;
            // Refreshes mpLockFriendRef with a kind-101 neighbour through the base class.
            FriendScan_SameTekiType(101, out mpLockFriendRef, out frienddist);

            // Keeps or replaces mpLockFoodRef before the state logic reads it.
            FoodScan_TekiSumiyoshi();


            // State 0 roams at speed 0.4 toward a destination anywhere in the 800 by 550 field.
            if (miUnitState == 0)
            {
                float dist;
                //! if we're already there, pick a new target
                dist = ((mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY));
                // A new destination is drawn when the unit is within 32 px (1024 squared) of it or
                // while mfAliveCount is 0; for example, Rand % 800 of 1234 gives an X of 434.
                if (dist < 1024 || mfAliveCount == 0)
                {
                    mfDestX = CUtil.Rand % 800;
                    mfDestY = CUtil.Rand % 550;
                }

                // The movement heading and the facing both point at the destination.
                mfQHArcTan_Radians = mfQArcTan_Radians =
                (float)Math.Atan2((double)(mfDestY - mfPosY), (double)(mfDestX - mfPosX));

                mfVV = 0.4f;





                if (FoodTargetExists())
                    {
                    float foodDist;
                    foodDist = ((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY));

                     // Only food between 40 px (1600) and 300 px (90000) qualifies, and only on a
                     // RandInterp(60) roll. The unit then faces the food, stops and enters state
                     // 2.
                     if (foodDist > 1600 && foodDist < 90000 && CUtil.RandInterp(60) == 0)
                     {
                       mfQHArcTan_Radians = mfQArcTan_Radians =
                       (float)Math.Atan2((double)(mpLockFoodRef.mfPosY - mfPosY), (double)(mpLockFoodRef.mfPosX - mfPosX));
                       miUnitState = 2;
                       ResetUnitStateCount();

                       mfVV = 0;
                     }
                   }
              }

            // State 2 aim lasts until the counter passes 100 and fires one projectile when the
            // counter equals 50.
            if (miUnitState == 2)
            {
                IncrementUnitStateCount(fTimeInterp);
                // The reset happens first. The food check below still runs on this tick and may
                // set mfVV to 0, and state 0 restores 0.4 on the next tick.
                if (miUnitState_Count > 100)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                }

                if (FoodTargetExists())
                {
                    // Only kinds 30-49 are shot at; otherwise mfVV keeps its value, which is 0
                    // from entering state 2.
                    if (mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50)
                    {
                        mfVV = 0;
                        if (UnitStateCountEquals(50))
                        {
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bosu15_sWAV, 1.0f, true);

                            float distBonus = 0;
                            if (UnitStateCountEquals(50))
                            { distBonus = 0; }

                            // Creates a projectile of kind 120 with its alive count at zero.
                            CUnitTama newdanm = new CUnitTama(130, 0);
                            newdanm.miExistsFlag = 1;
                            newdanm.miUnitKind = 120;
                            newdanm.miUnitKind2 = 130;
                            newdanm.mfSize = 1.0f;
                            newdanm.miAliveCount = 0;

                            // Uses the same formula as the facing animation, so the shot follows
                            // the sprite's quadrant rather than the exact direction to the food.
                            // For example, a facing of 0.5 rad gives (0+2)%4 = 2, the down-right
                            // shot at 0.785.
                            int shotQuadrant = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;

                            // Quadrant 0 spawns the projectile 16 left of and 24 above the unit
                            // and flies it at -2.355 rad; at speed 0.5 its velocity is about
                            // (-0.35, -0.35).
                            if (shotQuadrant == 0)
                            {
                                newdanm.mfPosX = mfPosX - 16;
                                newdanm.mfPosY = mfPosY - 24;
                                newdanm.mfQArcTan_Radians = -2.355f + distBonus;

                                newdanm.mfVelX = (float)Math.Cos(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfVelY = (float)Math.Sin(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfQVArcTan_Radians = 0;
                                newdanm.mpAnimState.ChangeAnimation(CUnitTama.pAnimTables[(int)CUnitTama.AnimStates.ANIM_ROCKET_UL]);
                            }
                            // Quadrant 1 spawns the projectile 16 right of and 24 above the unit
                            // at -0.785 rad, for a velocity of about (0.35, -0.35).
                            if (shotQuadrant == 1)
                            {
                                newdanm.mfPosX = mfPosX + 16;
                                newdanm.mfPosY = mfPosY - 24;
                                newdanm.mfQArcTan_Radians = -0.785f + distBonus;

                                newdanm.mfVelX = (float)Math.Cos(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfVelY = (float)Math.Sin(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfQVArcTan_Radians = 0;
                                newdanm.mpAnimState.ChangeAnimation(CUnitTama.pAnimTables[(int)CUnitTama.AnimStates.ANIM_ROCKET_UR]);
                            }
                            // Quadrant 2 spawns the projectile 16 right of and 20 above the unit
                            // at 0.785 rad, for a velocity of about (0.35, 0.35).
                            if (shotQuadrant == 2)
                            {
                                newdanm.mfPosX = mfPosX + 16;
                                newdanm.mfPosY = mfPosY - 20;
                                newdanm.mfQArcTan_Radians = 0.785f + distBonus;

                                newdanm.mfVelX = (float)Math.Cos(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfVelY = (float)Math.Sin(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfQVArcTan_Radians = 0;
                                newdanm.mpAnimState.ChangeAnimation(CUnitTama.pAnimTables[(int)CUnitTama.AnimStates.ANIM_ROCKET_DR]);
                            }
                            // Quadrant 3 spawns the projectile 16 left of and 20 above the unit at
                            // 2.355 rad, for a velocity of about (-0.35, 0.35).
                            if (shotQuadrant == 3)
                            {
                                newdanm.mfPosX = mfPosX - 16;
                                newdanm.mfPosY = mfPosY - 20;
                                newdanm.mfQArcTan_Radians = 2.355f + distBonus;

                                newdanm.mfVelX = (float)Math.Cos(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfVelY = (float)Math.Sin(newdanm.mfQArcTan_Radians) * 0.5f;
                                newdanm.mfQVArcTan_Radians = 0;
                                newdanm.mpAnimState.ChangeAnimation(CUnitTama.pAnimTables[(int)CUnitTama.AnimStates.ANIM_ROCKET_DL]);
                            }

                            // The projectile goes to the shared projectile list, not the effect
                            // list.
                            CUtil.mpTamaListRef.Add(newdanm);
                        }
                    }
                }
            }




            // Maps Atan2's negative results into 0..6.28 so the quadrant formula gets a
            // non-negative input.
            if (mfQArcTan_Radians < 0)
            { mfQArcTan_Radians += 6.28f; }
            if (mfQHArcTan_Radians < 0)
            { mfQHArcTan_Radians += 6.28f; }

            //! perform movement
            mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            // This class has no airborne branch, and with mfVV at 0 in state 2 the position does
            // not change.
            mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;

            // For example, a heading of 1.6 gives (1+2)%4 = 3 (WALK_DL), and 5.0 gives (3+2)%4 = 1
            // (WALK_UR).
            int quadrant = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;

            //! select animation
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + quadrant]);

            // Grows at one eighth of the speed, the same scaling UpdateAnimation uses.
            mfAni += mfVV / 8;

            UpdateCommon(fTimeInterp);

            CullQuad();
        }

        /// <summary>
        /// Keeps the current lock unless a rescan is due. A rescan picks the nearest unit of any
        /// eat-list kind that lies more than 50 px (2500) and less than 500 px (250000) away.
        /// </summary>
        private void FoodScan_TekiSumiyoshi()
        {
            // A value of false forces a rescan below; a null lock, or one whose miExistsFlag is 0,
            // sets it.
            bool oldFoodInvalid = true;
            if (mpLockFoodRef == null) { oldFoodInvalid = false; }
            else if (mpLockFoodRef.miExistsFlag == 0) { oldFoodInvalid = false; }
            else if (mpLockFoodRef.miUnitKind < 30 && mpLockFoodRef.miUnitKind >= 50) { oldFoodInvalid = false; }


            // A rescan also happens on a RandInterp(100) roll or while mfAliveCount is at or below
            // 0.
            if (CUtil.RandInterp(100) == 0 || mfAliveCount <= 0 || oldFoodInvalid == false)
            {
                float mindist = 250000;
                // The lock is cleared first, so if no unit lies in range it stays null and
                // FoodTargetExists fails in Update.
                mpLockFoodRef = null;
                float dist;
                foreach (int eat in mpEatList)
                {
                    // CUtil.mpKindListLookup maps each eat-list kind to the list of units of that
                    // kind.
                    CUnitList unitList = CUtil.mpKindListLookup[eat];
                    foreach (CUnitBase unit in unitList.mpUnits)
                    {
                        dist =
                            (mfPosX - unit.mfPosX) * (mfPosX - unit.mfPosX) +
                            (mfPosY - unit.mfPosY) * (mfPosY - unit.mfPosY);
                        // For example, a unit at 40 px (1600) is skipped as too close, and one at
                        // 100 px (10000) beats one at 200 px (40000).
                        if (dist < mindist && dist > 2500)
                        {
                            mindist = dist;
                            miLockFoodID = -1;
                            mpLockFoodRef = unit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In state -1, or in a state whose flag is 0, frames advance by plain time. Flagged states
        /// advance by mfVV/8 times the time, so roaming at 0.4 moves 0.05 per unit of time, and
        /// standing still in state 2 freezes the frame.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            if (mirgAnimHacks[miEnumState] == 0)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            mpAnimState.Update((mfVV / 8) * fTimeInterp);
        }
    }
}
