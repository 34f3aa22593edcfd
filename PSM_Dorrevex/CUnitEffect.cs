/*
 * Short-lived visual effect unit with shared sprite and animation tables. PreLoadSprites and
 * LoadAnimations fill the static mpSpriteRefArray and pAnimTables, and both must run before any
 * constructor, since the constructor indexes both. Each instance picks an animation by AnimStates
 * value and copies the seven sprite references, then SetTypeData sets that effect's size, growth,
 * lifetime and acceleration. Update grows or shrinks the effect, moves and damps it, and removes
 * it from CUtil.mpEffectListRef once its size runs out or its lifetime ends. AddAnimQuad draws the
 * current frame in one of four ways chosen by miUnitKind2.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CUnitEffect : CUnitBase
    {
        /// <summary>
        /// Number of sprite slots; PreLoadSprites fills exactly this many, and the SetSpriteIndex
        /// values in LoadAnimations run from 0 to 6, so they must change together.
        /// </summary>
        public const int NUM_SPRITES_USED = 7;

        /// <summary>
        /// Indexes pAnimTables and selects SetTypeData's settings; LoadAnimations sizes the table
        /// from the number of names here, so a new entry needs its own assignment there or its slot
        /// stays null.
        /// </summary>
        public enum AnimStates
        {
            ANIM_BAKU1,
            ANIM_KASU1,
            ANIM_BAKU2,
            ANIM_FIRE,
            ANIM_LASER,
            ANIM_TANPA,
            ANIM_TANPAZ_1,
            ANIM_TANPAZ_2,
            ANIM_TANPAZ_3,
            ANIM_TANPAZ_4,
            ANIM_BAKU_RED,
            ANIM_BAKUHA,
            ANIM_KEMURI,
            ANIM_HP_BAR_G,
            ANIM_HP_BAR_R
        }

        /// <summary>
        /// Size change per unit of fTimeInterp; negative values shrink the effect.
        /// </summary>
        public float mfSizeDelta;
        /// <summary>
        /// Lifetime compared against mfAliveCount in Update; with a positive mfSizeDelta it also
        /// sets the growth cap.
        /// </summary>
        public int miKillCount;
        public static int miNumAnimations;
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// Per-step velocity keep factor used by the damping in Update; 1 means no slowdown.
        /// </summary>
        public float mfDeltaShrink;
        public float mfYVelAdd;
        public float mfZVelAdd;

        /// <summary>
        /// When true, shrinking below zero ends the effect instead of just clamping its size.
        /// </summary>
        public bool mbSizeTriggersKill;

        static private Pyg_TileSprite[] mpSpriteRefArray;
        /// <summary>
        /// Defaults come first and SetTypeData runs last, so any state it leaves alone keeps these
        /// values; miUnitKind is always 80, while the caller's miUnitKind2 steers AddAnimQuad.
        /// </summary>
        public CUnitEffect(int iUnitKind2, int animState)
        {
            mfSizeDelta = 0.0f;
            miKillCount = 1;
            mfDeltaShrink = 1.0f;
            mfYVelAdd = 0.0f;
            mfZVelAdd = 0.0f;

            mbSizeTriggersKill = false;

            miUnitKind = 80;
            miUnitKind2 = iUnitKind2;
            mpAnimState.ChangeAnimation(pAnimTables[animState]);
            miAliveCount = 0;
            
            // Default destination size is 64 by 64; only BAKU1 (32) and BAKU_RED (96) change it.
            miDestWidth = miDestHeight = 64;

            // Each instance gets its own array, filled with the entries PreLoadSprites loaded.
            mpRefSprite = new Pyg_TileSprite[NUM_SPRITES_USED];
            for (int i = 0; i < NUM_SPRITES_USED; i++)
            {
                mpRefSprite[i] = mpSpriteRefArray[i];
            }

            SetTypeData(animState);
        }

        /// <summary>
        /// Casts the raw index to AnimStates and applies that effect's settings; every enum value
        /// has a case, and BAKU2, LASER and the two HP bars change only the lifetime. For example,
        /// BAKU1 draws at 32 pixels, grows 0.1 per step and reaches its kill count at 12.
        /// </summary>
        private void SetTypeData(int animState)
        {
            AnimStates tmp = (AnimStates)animState;
            switch (tmp)
            {
                case AnimStates.ANIM_BAKU1:
                    miDestWidth = miDestHeight = 32;
                    mfSizeDelta = 0.1f;
                    miKillCount = 12;
                    break;
                case AnimStates.ANIM_BAKU2: // CUnitBaseにセットする値がない。
                    miKillCount = 2;
                    break;
                case AnimStates.ANIM_BAKUHA:
                    miKillCount = 60;
                    mfSizeDelta = -0.02f;
                    mfYVelAdd = 0.2f;
                    // ちょっと上に飛ぶ。
                    break;
                
                case AnimStates.ANIM_BAKU_RED:
                    miDestWidth = miDestHeight = 96;
                    mfSizeDelta = 0.2f;
                    miKillCount = 6;
                    break;

                case AnimStates.ANIM_FIRE:
                    miKillCount = 72;
                    break;
                case AnimStates.ANIM_KASU1:
                    mfSizeDelta = -0.05f;
                    miKillCount = 30;
                    // ちょっと上に飛ぶ。
                    mfYVelAdd = 0.2f;
                    break;
                // With a 9999 lifetime and mbSizeTriggersKill set, this effect normally ends by
                // shrinking below zero; the 0.95 keep factor slows it, and mfZVelAdd keeps adding
                // z velocity.
                case AnimStates.ANIM_KEMURI:
                    mfSizeDelta = -0.02f;
                    mbSizeTriggersKill = true;
                    mfDeltaShrink = 0.95f;
                    mfZVelAdd = 0.1f;
                    miKillCount = 9999;
                    break;
                case AnimStates.ANIM_LASER: // CUnitBaseにセットする値がない。
                    miKillCount = 1;
                    break;
                case AnimStates.ANIM_TANPAZ_1: // CUnitBaseにセットする値がない。
                    mfSizeDelta = 0.1f;
                    miKillCount = 9;
                    break;
                case AnimStates.ANIM_TANPAZ_2: // CUnitBaseにセットする値がない。
                    mfSizeDelta = 0.1f;
                    miKillCount = 9;
                    break;
                case AnimStates.ANIM_TANPAZ_3: // CUnitBaseにセットする値がない。
                    mfSizeDelta = 0.1f;
                    miKillCount = 9;
                    break;
                case AnimStates.ANIM_TANPAZ_4: // CUnitBaseにセットする値がない。
                    mfSizeDelta = 0.1f;
                    miKillCount = 9;
                    break;
                case AnimStates.ANIM_TANPA: // CUnitBaseにセットする値がない。
                    mfSizeDelta = 0.1f;
                    miKillCount = 9;
                    break;
                case AnimStates.ANIM_HP_BAR_G:
                    miKillCount = 1;
                    break;
                case AnimStates.ANIM_HP_BAR_R:
                    miKillCount = 1;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads the seven sheets into fixed slots that SetSpriteIndex in LoadAnimations refers to
        /// by number; slots 2 and 3, and slots 4 and 5, load the same file, so each TANPAZ
        /// animation has a slot of its own.
        /// </summary>
        public static void PreLoadSprites()
        {
            mpSpriteRefArray = new Pyg_TileSprite[NUM_SPRITES_USED];

            int spriteOffset = 0;
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("effe.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("tamatukuri01a.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("nawate01.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("nawate01.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("nawate03.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("nawate03.png");
            mpSpriteRefArray[spriteOffset++] = Pyg_Graphics.SpriteMgr.GetTileSprite("ten_r01.png");
        }
        
        /// <summary>
        /// Builds one animation for each AnimStates value, so all fifteen slots are filled; every
        /// one is a single frame except FIRE.
        /// </summary>
        public static void LoadAnimations()
        {
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

            float fFPS = 8.0f;
            int xcol = 0;
            int yrow = 2;

            fFPS = 8.0f;
            xcol = 0;
            yrow = 2;
            Pyg_SpriteAnimation pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_BAKU1] = pAnim;

            fFPS = 8.0f;
            xcol = 0;
            yrow = 0;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(1, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_KASU1] = pAnim;

            fFPS = 8.0f;
            xcol = 0;
            yrow = 2;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_BAKU2] = pAnim;
      
            // This is the FIRE effect
            fFPS = 12.0f;
            // FIRE steps through columns 6, 5, 4, 5, 6 along row 1 at 12 fps, sweeping back and
            // forth across three tiles.
            xcol = 6;
            yrow = 1;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnim.AddFrame(0, xcol - 1, yrow, fFPS);
            pAnim.AddFrame(0, xcol - 2, yrow, fFPS);
            pAnim.AddFrame(0, xcol - 1, yrow, fFPS);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_FIRE] = pAnim;

            // This is the "Laser hit effect"
            fFPS = 8.0f;
            xcol = 0;
            yrow = 7;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_LASER] = pAnim;

            fFPS = 8.0f;
            xcol = 7;
            yrow = 4;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(1);
            pAnim.AddFrame(1, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_TANPA] = pAnim;

            // The four TANPAZ variants share column 5: 1 and 3 use row 2, 2 and 4 use row 6, each
            // on sprite slots 2 to 5 in turn.
            fFPS = 8.0f;
            xcol = 5;
            yrow = 2;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(2);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_TANPAZ_1] = pAnim;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(3);
            pAnim.AddFrame(0, xcol, yrow + 4, fFPS);
            pAnimTables[(int)AnimStates.ANIM_TANPAZ_2] = pAnim;

            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(4);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_TANPAZ_3] = pAnim;

            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(5);
            pAnim.AddFrame(0, xcol, yrow + 4, fFPS);
            pAnimTables[(int)AnimStates.ANIM_TANPAZ_4] = pAnim;

            fFPS = 8.0f;
            xcol = 1;
            yrow = 3;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(6);
            pAnim.AddFrame(2, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_BAKU_RED] = pAnim;

            fFPS = 8.0f;
            xcol = 4;
            yrow = 4;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_BAKUHA] = pAnim;

            fFPS = 8.0f;
            xcol = 4;
            yrow = 2;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_KEMURI] = pAnim;

            fFPS = 8.0f;
            xcol = 5;
            yrow = 5;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_HP_BAR_G] = pAnim;

            fFPS = 8.0f;
            xcol = 5;
            yrow = 6;
            pAnim = new Pyg_SpriteAnimation();
            pAnim.SetSpriteIndex(0);
            pAnim.AddFrame(0, xcol, yrow, fFPS);
            pAnimTables[(int)AnimStates.ANIM_HP_BAR_R] = pAnim;
        }

        /// <summary>
        /// Draws the current frame: sprite slot, column, row, region and flip all come from the
        /// current animation at miCurFrame, and mfPosZ is added to the y coordinate.
        /// </summary>
        public override void AddAnimQuad()
        {
            int iSpriteIdx = this.mpAnimState.mpCurAnim.miSpriteIndex;

            int xcol = this.mpAnimState.mpCurAnim.GetCol(mpAnimState.miCurFrame);
            int yrow = this.mpAnimState.mpCurAnim.GetRow(mpAnimState.miCurFrame);
            int region = this.mpAnimState.mpCurAnim.GetRegion(mpAnimState.miCurFrame);
            bool fliph = this.mpAnimState.mpCurAnim.GetFlip(mpAnimState.miCurFrame);

            // 293 draws a further 16 pixels off in y with the half-offset origin; 294 uses mfSize
            // as the pixel width of a 64-high quad at scale 1, so growth stretches it; 305 scales
            // about the center through AddQuad; anything else uses OPT_AddQuad with
            // mrgf16_OffsetCenter.
            if (miUnitKind2 == 293)
            {
                mpRefSprite[iSpriteIdx].AddQuad(mfPosX, mfPosY + mfPosZ - 16, miDestWidth, miDestHeight,
                                    mfSize, mfQArcTan_Radians, xcol, yrow, region, fliph, CUtil.mpv2HalfOffset, 0.16f, 0.5f);
            }
            else if (miUnitKind2 == 294)
            {
                mpRefSprite[iSpriteIdx].AddQuad(mfPosX, mfPosY + mfPosZ, (int)mfSize, 64,
                    1.0f, mfQArcTan_Radians, xcol, yrow, region, fliph, CUtil.mpv2Center, 0.16f, 0.5f);
            }
            else if (miUnitKind2 == 305)
            {
                mpRefSprite[iSpriteIdx].AddQuad(mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight,
                    mfSize, mfQArcTan_Radians, xcol, yrow, region, fliph, CUtil.mpv2Center, 0.16f, 0.5f);
            }
            else
            {
                mpRefSprite[iSpriteIdx].OPT_AddQuad(mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight,
                                mfSize, mfQArcTan_Radians, xcol, yrow, region, fliph, CUtil.mrgf16_OffsetCenter, 0.16f, 0.5f);
            }
        }

        /// <summary>
        /// All rates are scaled by fTimeInterp. Size is handled first, then lifetime, then motion,
        /// so an effect that ends this step is removed and returns before moving.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            mfSize += mfSizeDelta * fTimeInterp;
            // Size is never left negative; with mbSizeTriggersKill set, the unit clears
            // miExistsFlag, leaves the effect list, is destroyed and returns so nothing else
            // touches it.
            if (mfSize < 0.0f)
            {
                mfSize = 0.0f;
                if (mbSizeTriggersKill)
                {
                    miExistsFlag = 0;
                    CUtil.mpEffectListRef.Remove(this);
                    Destroy();
                    return;
                }
            }
            else if (miKillCount > 0)
            {
                // Growth cap: once size passes mfSizeDelta * miKillCount + 1 it is pulled back to
                // mfSizeDelta * miKillCount; with BAKU1's 0.1 and 12 the threshold is 2.2 and the
                // clamp is 1.2.
                if (mfSizeDelta > 0)
                {
                    if (mfSize > mfSizeDelta * miKillCount + 1.0f)
                    {
                        mfSize = mfSizeDelta * miKillCount;
                    }
                }
            }

            // Lifetime end: mfAliveCount is compared with miKillCount, and the same three removal
            // steps run as for the size kill.
            if (mfAliveCount >= miKillCount)
            {
                miExistsFlag = 0;
                CUtil.mpEffectListRef.Remove(this);
                Destroy();
                return;
            }

            mfPosX += mfVelX * fTimeInterp;
            mfPosY += mfVelY * fTimeInterp;
            mfPosZ += mfVelZ * fTimeInterp;
            mfQArcTan_Radians += mfQVArcTan_Radians * fTimeInterp;
            
            // This effectively acts as gravity
            mfVelY += mfYVelAdd * fTimeInterp;
            mfVelZ += mfZVelAdd * fTimeInterp;

            // This simulates an air-resistance, so smoke slows down and drifts up.
            mfVelX *= (1 - (1 - mfDeltaShrink) * fTimeInterp);
            mfVelY *= (1 - (1 - mfDeltaShrink) * fTimeInterp);
            mfVelZ *= (1 - (1 - mfDeltaShrink) * fTimeInterp);

            UpdateCommon(fTimeInterp);
            CullQuad();
        }


        /// <summary>
        /// Advances only the frame timer; motion and lifetime stay in Update.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            this.mpAnimState.Update(fTimeInterp);
        }
    }
}
