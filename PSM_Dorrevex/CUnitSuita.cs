/*
 * Defines an enemy unit that wanders, locks onto the nearest unit of a kind it eats, walks up to
 * it and bites it until one of them dies. LoadAnimations must run before any instance is built: it
 * fills the static eat list and animation tables that the constructor and every Update index into.
 * Each Update runs the death check, the friend and food scans, and then a three-state machine (0
 * wander, 1 approach, 2 bite). It then moves the unit along its heading and picks one of four walk
 * animations from its facing angle. AddAnimQuad and UpdateAnimation read the animation state set
 * up there to draw and advance frames.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CUnitSuita : CUnitBase
    {
        /// <summary>
        /// Set in LoadAnimations to the number of AnimStates names, which is 4.
        /// </summary>
        public static int miNumAnimations;
        /// <summary>
        /// Indexed by AnimStates value, so reading it before LoadAnimations throws a
        /// NullReferenceException.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables = null;
        public static List<int> mpSharedEatList;
        public static List<int> mpSharedTekiList;
        /// <summary>
        /// Per-animation frame-advance mode taken from AnimationTypes and read by UpdateAnimation.
        /// </summary>
        public static int[] mirgAnimHacks;

        /// <summary>
        /// Instances share the static eat list by reference and read pAnimTables, so LoadAnimations
        /// must have run first.
        /// </summary>
        public CUnitSuita(float posx, float posy)
        {
            miExistsFlag = 1;
            miUnitKind = 103;
            miUnitKind2 = 0;
            miUnitState = 0;
            mfSize = 1.0f;

            // miUnitKind was set to 103 just above, so only that branch applies: mfPowerMax
            // becomes 150 and mfPower starts at 75.
            if (miUnitKind == 100) { mfPowerMax = 100; }
            if (miUnitKind == 101) { mfPowerMax = 300; }
            if (miUnitKind == 102) { mfPowerMax = 200; }
            if (miUnitKind == 103) { mfPowerMax = 150; }
            if (miUnitKind == 110) { mfPowerMax = 1600; }
            if (miUnitKind == 111) { mfPowerMax = 1300; }
            if (miUnitKind == 112) { mfPowerMax = 5000; }
            if (miUnitKind == 113) { mfPowerMax = 5000; }
            if (miUnitKind == 114) { mfPowerMax = 15000; }
            if (miUnitKind == 115) { mfPowerMax = 6000; }
            if (miUnitKind == 116) { mfPowerMax = 12000; }

            mfPower = (float)mfPowerMax / 2;
            miYoubunS_Eaten = 0;
            miYoubunN_Eaten = 0;
            miAliveCount = 0;
            mfPosX = mfDestX = posx;
            mfPosY = mfDestY = posy;
            mfPosZ = 0;
            mfQArcTan_Radians = 0;
            mpEatList = mpSharedEatList;

            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite("suita01.png");
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite("suita01.png");
            // The drawn size is taken from tile 0 of the first sprite.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);

            // state問題 (*˘v˘)
            miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
        }

        /// <summary>
        /// Draws the current frame of the current animation as one quad on the sprite chosen by the
        /// animation's sprite index.
        /// </summary>
        public override void AddAnimQuad() //オーバーライド
        {
            //フレーム情報
            int iv = mpAnimState.mpCurAnim.miSpriteIndex;
            int ia = mpAnimState.miCurFrame;
            int irgCol = mpAnimState.mpCurAnim.GetCol(ia);
            int irgRow = mpAnimState.mpCurAnim.GetRow(ia);
            int irgReg = mpAnimState.mpCurAnim.GetRegion(ia);
            bool iFlip = mpAnimState.mpCurAnim.GetFlip(ia);

            // Z深度を計算
            float fZDepth = (mfPosZ > -5.0f) ? CUtil.YPosToZDepth(mfPosY) : 0.2f; //Zが-5より大きい場合とだけする

            //描画情報
            mpRefSprite[iv].AddQuad(mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, (float)mfSize, 0.0f, irgCol, irgRow, irgReg, iFlip, CUtil.mpv2HalfOffset, fZDepth, 0.5f);
        }

        /// <summary>
        /// Builds the static data that all instances share and must be called once before any
        /// CUnitSuita is constructed.
        /// </summary>
        public static void LoadAnimations()
        {
            mpSharedEatList = new List<int>();
            // Kind 21 is the only kind this unit searches for food.
            mpSharedEatList.Add(21);

            mpSharedTekiList = new List<int>();

            miNumAnimations = Enum.GetNames(typeof(CUnitSuita.AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            mirgAnimHacks = new int[miNumAnimations];

            // Defaults every entry to ADVANCE_BY_ONE before the per-animation settings below.
            for (int i = 0; i < miNumAnimations; i++)
            {
                mirgAnimHacks[i] = 0;
            }

            Pyg_SpriteAnimation pSprAnim;
            float fAnimTime;

            /*/\/\/\/\/\/\/*/
            fAnimTime = 4.0f;

            /*| ANIM_WALK_UL |*/
            fAnimTime = 10.0f;
            // Four looping frames of 10 time units each from the first sprite. The UR and DL
            // tables reuse the UL and DR frames through AddFrameFlipped to make the mirrored
            // directions.
            pSprAnim = new Pyg_SpriteAnimation();
            pSprAnim.SetSpriteIndex(0);
            pSprAnim.AddFrame(0, 0, 0, fAnimTime);
            pSprAnim.AddFrame(0, 1, 0, fAnimTime);
            pSprAnim.AddFrame(0, 2, 0, fAnimTime);
            pSprAnim.AddFrame(0, 3, 0, fAnimTime);
            pSprAnim.mbLoopAnim = true;
            pAnimTables[(int)CUnitSuita.AnimStates.ANIM_WALK_UL] = pSprAnim;
            mirgAnimHacks[(int)CUnitSuita.AnimStates.ANIM_WALK_UL] = (int)CUnitSuita.AnimationTypes.ADVANCE_BY_ONE;

            /*| ANIM_WALK_UR |*/
            fAnimTime = 10.0f;
            pSprAnim = new Pyg_SpriteAnimation();
            pSprAnim.SetSpriteIndex(0);
            pSprAnim.AddFrameFlipped(0, 0, 0, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 1, 0, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 2, 0, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 3, 0, fAnimTime);
            pSprAnim.mbLoopAnim = true;
            pAnimTables[(int)CUnitSuita.AnimStates.ANIM_WALK_UR] = pSprAnim;
            mirgAnimHacks[(int)CUnitSuita.AnimStates.ANIM_WALK_UR] = (int)CUnitSuita.AnimationTypes.ADVANCE_BY_ONE;

            /*| ANIM_WALK_DR |*/
            fAnimTime = 10.0f;
            pSprAnim = new Pyg_SpriteAnimation();
            pSprAnim.SetSpriteIndex(0);
            pSprAnim.AddFrame(0, 0, 2, fAnimTime);
            pSprAnim.AddFrame(0, 1, 2, fAnimTime);
            pSprAnim.AddFrame(0, 2, 2, fAnimTime);
            pSprAnim.AddFrame(0, 3, 2, fAnimTime);
            pSprAnim.mbLoopAnim = true;
            pAnimTables[(int)CUnitSuita.AnimStates.ANIM_WALK_DR] = pSprAnim;
            mirgAnimHacks[(int)CUnitSuita.AnimStates.ANIM_WALK_DR] = (int)CUnitSuita.AnimationTypes.ADVANCE_BY_ONE;

            /*| ANIM_WALK_DL |*/
            fAnimTime = 10.0f;
            pSprAnim = new Pyg_SpriteAnimation();
            pSprAnim.SetSpriteIndex(0);
            pSprAnim.AddFrameFlipped(0, 0, 2, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 1, 2, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 2, 2, fAnimTime);
            pSprAnim.AddFrameFlipped(0, 3, 2, fAnimTime);
            pSprAnim.mbLoopAnim = true;
            pAnimTables[(int)CUnitSuita.AnimStates.ANIM_WALK_DL] = pSprAnim;
            mirgAnimHacks[(int)CUnitSuita.AnimStates.ANIM_WALK_DL] = (int)CUnitSuita.AnimationTypes.ADVANCE_BY_ONE;
        }

        /// <summary>
        /// Update adds an offset of 0 to 3 to ANIM_WALK_UL to pick an animation. These four members
        /// must therefore stay contiguous and in this order.
        /// </summary>
        public enum AnimStates
        {
            ANIM_WALK_UL,
            ANIM_WALK_UR,
            ANIM_WALK_DR,
            ANIM_WALK_DL,
        };

        /// <summary>
        /// UpdateAnimation advances ADVANCE_BY_ONE animations by time alone and ADVANCE_BY_CUSTOM
        /// ones by time scaled by speed.
        /// </summary>
        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM,
        };

        /// <summary>
        /// Keeps mpLockFoodRef on a live target, or replaces it with the nearest unit of an eaten
        /// kind closer than 500.
        /// </summary>
        private void FoodScan_TekiSuita()
        {
            //ロックオンされているか判定
            bool bLockOn = true;
            // A lock counts only if the target exists and its kind is from 30 to 49. Kind 21, the
            // only entry in the shared eat list, falls outside that range, so with that list the
            // search runs on every call.
            if (mpLockFoodRef == null) { bLockOn = false; }
            else if (mpLockFoodRef.miExistsFlag == 0) { bLockOn = false; }
            else if (mpLockFoodRef.miUnitKind < 30 || mpLockFoodRef.miUnitKind >= 50) { bLockOn = false; }

            //ターゲットと毎回調べるか、falseのときだけ調べる
            if (CUtil.RandInterp(100) == 0 || mfAliveCount == 0 || !bLockOn) //ロック状態じゃないときだけ探す
            {
                float fDistance = 500;
                // Clearing first leaves no target when nothing of an eaten kind is within 500.
                mpLockFoodRef = null;
                foreach (int iEatKind in mpEatList)
                {
                    CUnitList pKindList = CUtil.mpKindListLookup[iEatKind]; //iEatKindと同じタイプのリスト
                    foreach (CUnitBase pUnit in pKindList.mpUnits) //検索で見つかるくらいの距離だったら
                    {
                        float fDist = (float)Math.Sqrt((mfPosX - pUnit.mfPosX) * (mfPosX - pUnit.mfPosX) + (mfPosY - pUnit.mfPosY) * (mfPosY - pUnit.mfPosY));
                        // Strict less-than keeps the first unit found among equal distances.
                        if (fDist < fDistance)
                        {
                            fDistance = fDist;
                            miLockFoodID = -1;
                            mpLockFoodRef = pUnit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The state blocks below are separate ifs, not else-ifs. A state change made in one block
        /// therefore runs the next block in the same call, so wander can become approach and
        /// approach can become bite in one frame.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            // ***共通処理：まず死亡処理
            // -炎上死 (グエぇぇ..) ~~~
            if (mfPower < 0)
            {
                // 音再生
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);

                // エフェクトの爆発生成
                CUnitEffect pNewUnit = null;
                // Ten effects of kind 303 burst from the unit. For a non-negative Rand, X speed is
                // -5 to 4.9, Y speed is -9.9 to 0 and spin is -2 to 2.9.
                for (int i = 0; i < 10; i++)
                {
                    pNewUnit = new CUnitEffect(303, 11);
                    pNewUnit.miExistsFlag = 1;
                    pNewUnit.miUnitKind = 80; // とりあえずコンボの「+数」を出す前提
                    pNewUnit.miUnitKind2 = 303;
                    pNewUnit.mfSize = 1;
                    pNewUnit.miAliveCount = 0;
                    pNewUnit.mfPosX = mfPosX;
                    pNewUnit.mfPosY = mfPosY;
                    pNewUnit.mfQArcTan_Radians = 0;
                    pNewUnit.mfVelX = ((CUtil.Rand % 100) - 50) / 10.0f;
                    pNewUnit.mfVelY = -((CUtil.Rand % 100)) / 10.0f;
                    pNewUnit.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 10.0f;
                    CUtil.mpEffectListRef.Add(pNewUnit);
                }

                miAliveCount = 0;
                miExistsFlag = 0;
                Destroy();
                // Removes this unit from the enemy list, and the return skips all AI and movement
                // for the dead unit.
                CUtil.mpTekiListRef.Remove(this); //mpAllUnitListから自殺する用の

                return;
            }

            // ***AI処理：仲間を探す(共通処理でもいいかも)
            float fDist2;
            // Fills mpLockFriendRef with a nearby unit of kind 103, which the approach state
            // steers away from.
            FriendScan_SameTekiType(103, out mpLockFriendRef, out fDist2);

            // ***AI処理：食べ物を探す
            FoodScan_TekiSuita();

            // ***ステート別処理
            float fDist;

            // -大人しく徘徊(待機戻り)
            if (miUnitState == 0)
            {
                if (FoodTargetExists())
                {
                    miUnitState = 1;
                    miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
                    mpAnimState.SwitchAnimation(pAnimTables[miEnumState]);
                }

                // Distance to the current wander destination, used to decide when to choose a new
                // one.
                fDist = (float)Math.Sqrt((mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY));
                // A new destination is chosen when within 32 of the old one, on random checks, or
                // when outside 0–800 by 0–550. For a non-negative Rand the offset is -300 to 299:
                // from (400, 300) the target lands in 100–699 by 0–599.
                if (fDist < 32 || CUtil.RandInterp(500) == 0 || CUtil.RandInterp(100) == 0 || mfPosX < 0 || mfPosX > 800 || mfPosY < 0 || mfPosY > 550)
                {
                    mfDestX = mfPosX + (CUtil.Rand % 600) - 300;
                    mfDestY = mfPosY + (CUtil.Rand % 600) - 300;
                }

                // Movement heading and facing are both set toward the destination, at a wander
                // speed of 0.6.
                mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(mfDestY - mfPosY, mfDestX - mfPosX);
                mfVV = 0.6f;
            }

            // -食べ物に向かう
            if (miUnitState == 1)
            {
                // Losing the target drops back to wander. The check is repeated below, rather than
                // using else, so the approach only runs while a target still exists.
                if (!FoodTargetExists())
                {
                    miUnitState = 0;
                    miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
                    mpAnimState.SwitchAnimation(pAnimTables[miEnumState]);
                }

                if (FoodTargetExists())
                {
                    float fLength = (float)Math.Sqrt((mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY));

                    // Heads straight at the food at a slower 0.4.
                    mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX);
                    mfVV = 0.4f;

                    // 仲間を避けて通る
                    if (FriendTargetExists())
                    {
                        float fFriLength = (float)Math.Sqrt((mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) + (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY));
                        // Within 32 of a friend, during 8 of every 50 alive counts, the movement
                        // heading is turned about half a turn away from the friend.
                        // mfQHArcTan_Radians still points at the food, so the walk animation keeps
                        // facing it.
                        if (fFriLength < 32 && miAliveCount % 50 < 8)
                        {
                            mfQArcTan_Radians = (float)Math.Atan2(mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX) + 3.14f;
                        }
                    }

                    // Closer than 10 to the food stops the unit and starts the bite state with a
                    // fresh state counter.
                    if (fLength < 10)
                    {
                        miUnitState = 2;
                        ResetUnitStateCount();
                        mfVV = 0; //攻撃します
                        miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                    }
                }
            }

            // -食べ物に噛み付く
            if (miUnitState == 2)
            {
                // The counter grows with fTimeInterp. Past 40 the unit returns to wander, but the
                // bite code below still runs in this same call.
                IncrementUnitStateCount(fTimeInterp);
                if (miUnitState_Count > 40)
                {
                    miUnitState = 0;
                    ResetUnitStateCount();
                    miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }

                if (FoodTargetExists())
                {
                    mfVV = 0;
                    // Each time UnitStateCountModulus(20) reports true, the target loses 10 power
                    // and its damage flash restarts.
                    if (UnitStateCountModulus(20))
                    {
                        mpLockFoodRef.mfPower -= 10;
                        mpLockFoodRef.miTakingDamagedFlag = 1;
                        mpLockFoodRef.miTakingDamagedCount = 0;
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

                        // Keeps this unit's own power at or below its maximum.
                        if (mfPower > mfPowerMax) { mfPower = mfPowerMax; }

                        // エフェクト生成
                        CUnitEffect pNewUnit = null;
                        // Three small hit effects at the target, with half the spread of the death
                        // burst because the divisor is 20 instead of 10.
                        for (int i = 0; i < 3; i++)
                        {
                            pNewUnit = new CUnitEffect(291, 1);
                            pNewUnit.miExistsFlag = 1;
                            pNewUnit.miUnitKind = 80; // とりあえずコンボの「+数」を出す前提
                            pNewUnit.miUnitKind2 = 291;
                            pNewUnit.mfSize = 1;
                            pNewUnit.miAliveCount = 0;
                            pNewUnit.mfPosX = mpLockFoodRef.mfPosX;
                            pNewUnit.mfPosY = mpLockFoodRef.mfPosY;
                            pNewUnit.mfPosZ = 0;
                            pNewUnit.mfQArcTan_Radians = 0;
                            pNewUnit.mfVelX = ((CUtil.Rand % 100) - 50) / 20.0f;
                            pNewUnit.mfVelY = -((CUtil.Rand % 100)) / 20.0f;
                            pNewUnit.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 20.0f;
                            CUtil.mpEffectListRef.Add(pNewUnit);
                        }
                    }

                    // -- 食べ物が死亡した
                    if (mpLockFoodRef.mfPower < 0)
                    {
                        CUnitEffect pDield = null;
                        for (int i = 0; i < 10; i++)
                        {
                            pDield = new CUnitEffect(291, 1);
                            pDield.miExistsFlag = 1;
                            pDield.miUnitKind = 80;
                            pDield.miUnitKind2 = 291;
                            pDield.mfSize = 1;
                            pDield.miAliveCount = 0;
                            pDield.mfPosX = mpLockFoodRef.mfPosX;
                            pDield.mfPosY = mpLockFoodRef.mfPosY;
                            pDield.mfPosZ = 0;
                            pDield.mfQArcTan_Radians = 0;
                            pDield.mfVelX = ((CUtil.Rand % 100) - 50) / 15.0f;
                            pDield.mfVelY = -((CUtil.Rand % 100)) / 15.0f;
                            pDield.mfQVArcTan_Radians = ((CUtil.Rand % 50) - 20) / 15.0f;
                            CUtil.mpEffectListRef.Add(pDield);
                        }

                        mpLockFoodRef.miExistsFlag = 0;
                        CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove(mpLockFoodRef);
                        mpLockFoodRef.Destroy();
                        miLockFoodID = 1501;
                        mpLockFoodRef = null;
                        miUnitState = 0;
                        ResetUnitStateCount();
                        miEnumState = (int)CUnitSuita.AnimStates.ANIM_WALK_UL;
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                    }
                }
            }

            // 後処理: Quadの角度を0-2Π内に
            if (mfQArcTan_Radians < 0) { mfQArcTan_Radians += 6.28f; }
            // Atan2 gives -π to π, so one addition of 6.28 brings both angles into roughly 0 to
            // 6.28 for the animation choice below.
            if (mfQHArcTan_Radians < 0) { mfQHArcTan_Radians += 6.28f; }

            // 実際位置移動 -OldUnit.csからの応用
            mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            // Speed is per time unit. At mfVV 0.6, heading 0 and fTimeInterp 1, X grows by 0.6.
            mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;

            // 4/2 is integer 2, so the factor is 2/3.14, about 0.637. Facing 0.5 rad gives 0+2 = 2
            // (DR). 2.0 rad gives 1+2 = 3 (DL). 3.5 rad gives 2+2 → 0 (UL). 5.0 rad gives 3+2 → 1
            // (UR). Positive Y therefore selects the D animations.
            int ia = ((int)(mfQHArcTan_Radians * (4/2/3.14f)) + 2) % 4; //0-3の数字を作らなきゃ

            // miEnumState is ANIM_WALK_UL in every state here, so the index stays 0 to 3.
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + ia]);

            mfAni += mfVV;

            // Runs the base class's shared per-frame update after this unit's own movement.
            UpdateCommon(fTimeInterp);
            /// フレームクアッド用データを作成/// 

            // フレームクアッドを画面外判定　CUnitBaseクラスのVoid関数
            CullQuad();
        }

        /// <summary>
        /// Every animation built in LoadAnimations is ADVANCE_BY_ONE, so frames advance with time
        /// even while the unit stands still biting. A state of -1 bypasses the table lookup.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            if (miEnumState == -1) { mpAnimState.Update(fTimeInterp); return; }

            if (mirgAnimHacks[miEnumState] == (int)CUnitSuita.AnimationTypes.ADVANCE_BY_ONE)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            // Only ADVANCE_BY_CUSTOM animations reach here, stepping by speed times time, so they
            // freeze when mfVV is 0.
            mpAnimState.Update(mfVV * fTimeInterp);
        }
    }
}
