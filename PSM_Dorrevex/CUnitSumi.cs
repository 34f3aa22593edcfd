/*
 * Runs one wandering enemy unit of kind 100 that moves toward food units, nibbles them, and bursts
 * into particles when its power drops below zero. LoadAnimations fills the static animation
 * tables, the shared eat list and the per-state flags. It must run before any constructor, because
 * the constructor reads pAnimTables[0] and mpSharedEatList. Each tick, Update runs a state machine
 * (0 wander, 1 chase, 2 eat), moves the unit along mfQArcTan_Radians at speed mfVV, and picks one
 * of four facing animations from mfQHArcTan_Radians. UpdateAnimation advances frames in proportion
 * to mfVV, and AddAnimQuad draws the current frame.
 */
using System;
using System.Collections.Generic;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    /// <summary>
    /// Per-instance state lives in CUnitBase, and every static field here is shared by all
    /// instances. On death Update removes the unit from CUtil.mpTekiListRef, so instances are
    /// expected to be held in that list.
    /// </summary>
    public class CUnitSumi : CUnitBase
    {
        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM,
        }

        /// <summary>
        /// Three blocks of four facings in the order UL, UR, DR, DL; Update adds a quadrant 0-3 to
        /// miEnumState to index pAnimTables, so that order matters, and miNumAnimations is taken
        /// from this enum's length.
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

        /// <summary>
        /// Set by LoadAnimations to the AnimStates count, 12.
        /// </summary>
        public static int miNumAnimations;
        /// <summary>
        /// One entry per AnimStates value; the walk, attack and eat entries of one facing hold the
        /// same Pyg_SpriteAnimation object.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;

        /// <summary>
        /// Unit kinds this class feeds on; the constructor hands this same list object to every
        /// instance through mpEatList.
        /// </summary>
        public static List<int> mpSharedEatList;
        public static List<int> mpSharedTekiList;

        /// <summary>
        /// One flag per animation state: 1 makes UpdateAnimation scale frame time by mfVV, 0
        /// advances frames at the plain tick rate.
        /// </summary>
        public static int[] mirgAnimHacks;

        //! Constructor
        public CUnitSumi(float posx, float posy)
        {
            miExistsFlag = 1;
            miUnitKind = 100;
            miUnitKind2 = 0;

            miUnitState = 0;

            mfSize = 1.0f;

            // miUnitKind was set to 100 just above, so only the first branch applies: mfPowerMax
            // becomes 100 and mfPower starts at half, 50.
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

            // The destination starts at the spawn point, so the first Update measures distance 0,
            // which is below 1024, and draws a fresh random destination.
            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0;
            mfQArcTan_Radians = 0;

            // Shares the static list rather than copying it, so LoadAnimations must have run first
            // or this is null.
            mpEatList = mpSharedEatList;


            // Both sprite slots hold the same sheet; AddAnimQuad picks a slot by the animation's
            // sprite index, which LoadAnimations sets to 0.
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite("sumi01.png");
            // Draw size is taken from tile 0 of the sheet.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);

            miEnumState = 0;
            // Starts on ANIM_WALK_UL; Update then switches among the entries at miEnumState plus
            // quadrant.
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
        }


        /// <summary>
        /// Call once before creating any CUnitSumi. Calling it again replaces the static lists, but
        /// instances already built keep the old eat list through their mpEatList reference.
        /// </summary>
        public static void LoadAnimations()
        {
            //! ------ eat list
            mpSharedEatList = new List<int>();
            // Kinds 30-35 and 40-44; kind 40 is added twice.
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

            // The table size follows the enum's name count, so a new AnimStates value grows every
            // table, but its slot stays null unless an animation is assigned below.
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

            mirgAnimHacks = new int[miNumAnimations];

            for (int i = 0; i < miNumAnimations; i++)
            {
                mirgAnimHacks[i] = 0;
            }

            //!! turbo is faster (number lower)
            float turbo = 4.0f;
            // The 4.0 is overwritten, so every frame below is added with 1 as its last argument.
            turbo = 1;

            Pyg_SpriteAnimation anim;

            // Four looped frames with the second argument running 0 to 3 and the third at 0. This
            // one object serves as walk, eat and attack up-left.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrame(0, 0, 0, turbo);
            anim.AddFrame(0, 1, 0, turbo);
            anim.AddFrame(0, 2, 0, turbo);
            anim.AddFrame(0, 3, 0, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = 1;

            pAnimTables[(int)AnimStates.ANIM_EAT_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = 1;

            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = 1;


            // The up-left frames added through AddFrameFlipped, mirrored, serve as the up-right
            // facing.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrameFlipped(0, 0, 0, turbo);
            anim.AddFrameFlipped(0, 1, 0, turbo);
            anim.AddFrameFlipped(0, 2, 0, turbo);
            anim.AddFrameFlipped(0, 3, 0, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = 1;

            // The third argument 1 selects the down-facing frames; unflipped, they serve as
            // down-right.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrame(0, 0, 1, turbo);
            anim.AddFrame(0, 1, 1, turbo);
            anim.AddFrame(0, 2, 1, turbo);
            anim.AddFrame(0, 3, 1, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = 1;

            // The down frames, mirrored, serve as down-left.
            anim = new Pyg_SpriteAnimation();
            anim.SetSpriteIndex(0);
            anim.AddFrameFlipped(0, 0, 1, turbo);
            anim.AddFrameFlipped(0, 1, 1, turbo);
            anim.AddFrameFlipped(0, 2, 1, turbo);
            anim.AddFrameFlipped(0, 3, 1, turbo);
            anim.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_EAT_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = 1;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = anim;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = 1;
        }

        /// <summary>
        /// Queues one quad for the current frame: tile column, row, region and flip come from the
        /// running animation, and the quad goes to the sprite slot that animation names.
        /// </summary>
        public override void AddAnimQuad()
        {
            int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
            int frame = mpAnimState.miCurFrame;
            int col = mpAnimState.mpCurAnim.GetCol(frame);
            int row = mpAnimState.mpCurAnim.GetRow(frame);
            int region = mpAnimState.mpCurAnim.GetRegion(frame);
            bool flip = mpAnimState.mpCurAnim.GetFlip(frame);

            // While Z is above -5, depth comes from Y through CUtil.YPosToZDepth; a unit lifted
            // higher gets a fixed 0.2.
            float depth = mfPosZ > -5 ? CUtil.YPosToZDepth(mfPosY) : 0.2f;

            // The result is 0.5 normally and 1.0 while miTakingDamagedFlag is 1.
            float alpha = 0.5f + miTakingDamagedFlag * 0.5f;

            // Y is offset by mfPosZ, so a negative Z draws the sprite at a smaller Y.
            mpRefSprite[spriteIndex].OPT_AddQuad(
            mfPosX, mfPosY + mfPosZ,
            miDestWidth, miDestHeight, mfSize, 0,
            col, row, region, flip,
            CUtil.mrgf16_OffsetHalf,
            depth,
            alpha);
        }

        /// <summary>
        /// fTimeInterp scales every movement, gravity and state-counter step, so the state-2
        /// timings are in scaled ticks.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            // Death sequence: play a burst sound, spray ten particles from the unit's position,
            // then destroy the unit and drop it from the enemy list. The early return skips all
            // movement for this tick.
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

                    // For example, Rand values of 73 and then 40 give an X velocity of (73-50)/10
                    // = 2.3 and a Y velocity of -40/10 = -4.0.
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
            // Looks up another kind-100 unit into mpLockFriendRef, which the chase below uses to
            // turn away from crowding.
            FriendScan_SameTekiType(100, out mpLockFriendRef, out frienddist);

            // This base-class scan sets mpLockFoodRef, which is tested through FoodTargetExists
            // below.
            FoodScan_Teki();


            // State 0 moves to state 1 at once. With no food, state 1 drops back to 0 on the same
            // tick, so the destination is re-checked every tick.
            if (miUnitState == 0)
            {
                miUnitState = 1;
                float dist;
                //! if we're already there, pick a new target
                dist = ((mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY));
                // Distances are squared, so 1024 means 32 px. A new destination is drawn when the
                // unit is within 32 px of it, on either random roll, or whenever the unit is
                // outside 0-800 by 0-550.
                if (dist < 1024 ||
                    CUtil.RandInterp(500) == 0 ||
                    CUtil.RandInterp(100) == 0 ||
                    mfPosX < 0 ||
                    mfPosX > 800 ||
                    mfPosY < 0 ||
                    mfPosY > 550)
                {
                    // The offset is Rand % 300 minus 150 around the current spot; for example, 200
                    // gives +50. The new point may lie off the field, and the bounds test above
                    // then catches it on the next tick.
                    mfDestX = mfPosX + CUtil.Rand % 300 - 150;
                    mfDestY = mfPosY + CUtil.Rand % 300 - 150;
                }

                // The movement heading and the facing both point at the destination.
                mfQHArcTan_Radians = mfQArcTan_Radians =
                (float)Math.Atan2((double)(mfDestY - mfPosY), (double)(mfDestX - mfPosX));

                // Slow wandering speed; the chase uses 0.4.
                mfVV = 0.08f;
            }

            if (miUnitState == 1 && !FoodTargetExists())
            {
                miUnitState = 0;
            }

            // State 1 chase: the unit faces the locked food and heads for it at speed 0.4.
            if (miUnitState == 1 && FoodTargetExists())
            {
                float foodDist;
                foodDist = ((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY));
                mfQHArcTan_Radians = mfQArcTan_Radians =
                (float)Math.Atan2((double)(mpLockFoodRef.mfPosY - mfPosY), (double)(mpLockFoodRef.mfPosX - mfPosX));

                mfVV = 0.4f;


                if (FriendTargetExists())
                {
                    float numDist;

                    numDist = ((mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) + (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY));

                    // When a same-kind neighbour is within 32 px, Rand % 50 below 8 adds 3.14 to
                    // the movement heading, pointing it away from the neighbour, while the facing
                    // stays on the food.
                    if (numDist < 1024)
                     {
                       if(CUtil.Rand % 50 < 8)
                         {
                           mfQArcTan_Radians = (float)Math.Atan2((double)(mpLockFriendRef.mfPosY - mfPosY), (double)
                           (mpLockFriendRef.mfPosX - mfPosX)) + 3.14f;
                         }
                    }
                }


                
                // Within 10 px (100 squared) the unit stops and starts the eat counter in state 2.
                if (foodDist < 100)
                {
                    miUnitState = 2;
                    ResetUnitStateCount();

                    mfVV = 0;
                }
            }

            // State 2 eat: the counter advances each tick, a bite happens when it equals 19, and
            // the unit returns to state 0 once the counter passes 20.
            if (miUnitState == 2)
            {
                IncrementUnitStateCount(fTimeInterp);
                
                if (FoodTargetExists())
               { 
                   // If the food's power is already below zero, the lock is dropped and
                   // miLockFoodID is set to 1501, which the bite test below also rejects.
                   if (mpLockFoodRef.mfPower < 0)
                    {
                        miLockFoodID = 1501;
                        mpLockFoodRef = null;
                    }
                    else
                 {
                        float foodDist;
                        foodDist = ((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY)
        * (mfPosY - mpLockFoodRef.mfPosY));

                  // A bite needs the target still within 10 px, of kind 30-49, and not marked
                  // 1501.
                  if (foodDist < 100 && mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50 && miLockFoodID != 1501 )
                        {
                            mfVV = 0;
                            // The bite is tied to counter value 19, just before the state ends at
                            // a count above 20.
                            if (UnitStateCountEquals(19))
                           {
                                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.kachi03_sWAV, 1.0f, true);
                                // Each bite takes 5 power from the target, sets its damage flag
                                // and restarts its damage count.
                                mpLockFoodRef.mfPower -= 5;
                                mpLockFoodRef.miTakingDamagedFlag = 1;
                                mpLockFoodRef.miTakingDamagedCount = 0;
                                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

                        if (mfPower > mfPowerMax)
                          {
                            mfPower = mfPowerMax;
                          }

                                CUnitEffect newfx = null;
                                // Spawns three small particles at the food's position; the divisor
                                // of 20 gives half the spread of the death burst.
                                for (int i = 0; i < 3; i++)
                                {
                                    newfx = new CUnitEffect(291, 1);
                                    newfx.miExistsFlag = 1;
                                    newfx.miUnitKind = 80;
                                    newfx.miUnitKind2 = 291;
                                    newfx.mfSize = 1.0f;
                                    newfx.miAliveCount = 0;

                                    newfx.mfPosX = mpLockFoodRef.mfPosX;
                                    newfx.mfPosY = mpLockFoodRef.mfPosY;
                                    newfx.mfPosZ = 0;
                                    newfx.mfQArcTan_Radians = 0;

                                    newfx.mfVelX = ((CUtil.Rand % 100) - 50) / 20.0f; ;
                                    newfx.mfVelY = -(CUtil.Rand % 100) / 20.0f;
                                    newfx.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 20.0f;

                                    CUtil.mpEffectListRef.Add(newfx);
                                }
                            }
                        }
                    }
                }

                // The timeout returns the unit to state 0 whether or not the food is still there.
                if (miUnitState_Count > 20)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                }
            }


            // Atan2 gives -π..π; adding 6.28 moves negative angles into 0..6.28, so the quadrant
            // formula below gets a non-negative input.
            if (mfQArcTan_Radians < 0)
            { mfQArcTan_Radians += 6.28f; }
            if (mfQHArcTan_Radians < 0)
            { mfQHArcTan_Radians += 6.28f; }
            // On the ground the unit moves along its heading. In the air (Z negative) it falls
            // with 0.05 gravity, lands when Z reaches 0, and drifts by mfVelX and mfVelY.
            if (mfPosZ >= 0)
            {
                //! perform movement
                mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
                mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;
            }
            else
            {
                //! falling!
                mfVelZ += 0.05f * fTimeInterp;
                mfPosZ += mfVelZ * fTimeInterp;
                if (mfPosZ > 0)
                { mfPosZ = 0; mfVelZ = 0; }

                mfPosX += mfVelX * fTimeInterp;
                mfPosY += mfVelY * fTimeInterp;
            }

            // 0.636942 is about 2/π, so each quarter turn is one step. A heading of 0 gives
            // (0+2)%4 = 2 (WALK_DR), 1.6 gives 1+2 = 3 (DL), 3.14 gives (2+2)%4 = 0 (UL), and 5.0
            // gives (3+2)%4 = 1 (UR).
            int quadrant = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;

            //! select animation
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + quadrant]);

            mfAni += mfVV;

            UpdateCommon(fTimeInterp);

            CullQuad();

            // A shadow is added only while the unit is more than 10 units up.
            if (mfPosZ < -10)
            {
                CUtil.mpShadowMgrRef.AddShadow(mfPosX, mfPosY, 32, 32, CUtil.mpv2Center);
            }
        }

        /// <summary>
        /// In state -1, or in a state whose flag is 0, frames advance by plain time. Flagged states
        /// advance by mfVV times the time, so a unit standing still (mfVV 0) holds its frame, and a
        /// chase at 0.4 animates five times faster than wandering at 0.08.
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

            mpAnimState.Update(mfVV * fTimeInterp);
        }
    }
}
