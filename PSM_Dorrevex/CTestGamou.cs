/*
 * Shared sprite sheets and animation tables for one monster type, plus per-instance drawing. Init
 * loads two tile sprites and then builds one animation per AnimStates value into static tables, so
 * it must run before any instance calls Update. Each instance owns its own animation state. Update
 * advances that state, reads the current frame's column, row, region and flip, and queues a
 * 128x128 quad at the instance's position with a depth taken from its Y.
 */
using System;

using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

// ガモウクラス

namespace PSM_Dorrevex
{
    public class CTestGamou : CTestEntity
    {
        public static int miNumAnimations;
        public static Pyg_SpriteAnimation[] pAnimTables;
        public static Pyg_TileSprite[] mpRefSprite; // 絵を参照しにいく
        public static int miNumGamou = 200;

        /// <summary>
        /// Each value's integer is its index into pAnimTables, and the member count sets the table
        /// size, so a new state needs both a value here and an entry in LoadAnimations.
        /// </summary>
        public enum AnimStates
        {
            ANIM_MOVE_TL = 0,
            ANIM_MOVE_TR,
            ANIM_MOVE_BR,
            ANIM_MOVE_BL,
            ANIM_DIE_R,
            ANIM_DIE_L,
            ANIM_BITE_TL,
            ANIM_BITE_TR,
            ANIM_BITE_BR,
            ANIM_BITE_BL,
            ANIM_PUNCH_TL,
            ANIM_PUNCH_TR,
            ANIM_PUNCH_BR,
            ANIM_PUNCH_BL
        }

        public CTestGamou()
        {
            mpAnimState = new Pyg_SpriteAnimation_State();
        }

        private static void SetSprites()
        {
            mpRefSprite = new Pyg_TileSprite[2];
            mpRefSprite[0] = Pyg_Graphics.mpInstance.mpSpriteMgr.GetTileSprite("gamou01a.png");
            mpRefSprite[1] = Pyg_Graphics.mpInstance.mpSpriteMgr.GetTileSprite("gamou01b.png");
        }

        /// <summary>
        /// Builds one animation from a single row of the sheet at spriteIdx, adding columns 0 to
        /// colCount-1 in order; AssignRow(0, 4, 4) gives frames (0,4), (1,4), (2,4), (3,4).
        /// </summary>
        private static Pyg_SpriteAnimation AssignRow(int spriteIdx, int rowNum, int colCount)
        {
            float fFPS = 0.16f;
            Pyg_SpriteAnimation mAnim;

            mAnim = new Pyg_SpriteAnimation();
            mAnim.SetSpriteIndex(spriteIdx);
            mAnim.SetCommonValues(0, fFPS);

            for (int n = 0; n < colCount; ++n)
            {
                mAnim.AddFrameQuick(n, rowNum);
            }

            return mAnim;
        }

        /// <summary>
        /// Sprite 0 holds the four move rows (six frames each) and two die rows (four frames each);
        /// sprite 1 holds bite rows 0-3 and punch rows 4-7, all six frames.
        /// </summary>
        private static void LoadAnimations()
        {
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;

            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

            pAnimTables[(int)AnimStates.ANIM_MOVE_TL] = AssignRow(0, 0, 6);
            pAnimTables[(int)AnimStates.ANIM_MOVE_TR] = AssignRow(0, 1, 6);
            pAnimTables[(int)AnimStates.ANIM_MOVE_BR] = AssignRow(0, 2, 6);
            pAnimTables[(int)AnimStates.ANIM_MOVE_BL] = AssignRow(0, 3, 6);
            pAnimTables[(int)AnimStates.ANIM_DIE_R] = AssignRow(0, 4, 4);
            pAnimTables[(int)AnimStates.ANIM_DIE_L] = AssignRow(0, 5, 4);
            pAnimTables[(int)AnimStates.ANIM_BITE_TL] = AssignRow(1, 0, 6);
            pAnimTables[(int)AnimStates.ANIM_BITE_TR] = AssignRow(1, 1, 6);
            pAnimTables[(int)AnimStates.ANIM_BITE_BR] = AssignRow(1, 2, 6);
            pAnimTables[(int)AnimStates.ANIM_BITE_BL] = AssignRow(1, 3, 6);
            pAnimTables[(int)AnimStates.ANIM_PUNCH_TL] = AssignRow(1, 4, 6);
            pAnimTables[(int)AnimStates.ANIM_PUNCH_TR] = AssignRow(1, 5, 6);
            pAnimTables[(int)AnimStates.ANIM_PUNCH_BR] = AssignRow(1, 6, 6);
            pAnimTables[(int)AnimStates.ANIM_PUNCH_BL] = AssignRow(1, 7, 6);
        }

        public static void Init()
        {
            SetSprites();
            LoadAnimations();
        }

        /// <summary>
        /// The constructor only creates the state, so mpAnimState.mpCurAnim must be assigned before
        /// the first call, and its sprite index must be 0 or 1 to fit mpRefSprite.
        /// </summary>
        public override void Update(float fTime)
        {
            int spriteIdx;
            int frame;
            int irow;
            int icol;
            int iregion;
            bool bflip;

            mpAnimState.Update(fTime);

            spriteIdx = mpAnimState.mpCurAnim.miSpriteIndex;
            frame = mpAnimState.miCurFrame;
            icol = mpAnimState.mpCurAnim.GetCol(frame);
            irow = mpAnimState.mpCurAnim.GetRow(frame);
            iregion = mpAnimState.mpCurAnim.GetRegion(frame);
            bflip = mpAnimState.mpCurAnim.GetFlip(frame);
            mpRefSprite[spriteIdx].AddQuad(mPos.X, mPos.Y, 128, 128, 1.0f, 0.0f, icol, irow, iregion, bflip, CUtil.mpv2HalfOffset, CUtil.YPosToZDepth(mPos.Y), 0.5f);
        }
    }
}
