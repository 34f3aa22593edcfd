/*
 * Simulates one kind of creature. LoadAnimations builds a shared set of sprite animations and
 * lists once. Each constructed unit then takes its tuning from CharPara.mpParams by its unit ID.
 * Each Update drains power, and once power drops below zero it removes the unit and leaves a
 * CUnitShitai. Otherwise it scans for friends, food and enemies and runs a wander/hunger state
 * machine that chases, attacks or eats, and it may lay a CUnitEgg. Movement keeps two headings:
 * mfQArcTan_Radians for travel and mfQHArcTan_Radians for facing; the facing picks one of four
 * consecutive directional entries in pAnimTables, which UpdateAnimation advances by the mode
 * stored in mirgAnimHacks.
 */
using System;
using PSM_Pygmy_Lib;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Dorrevex
{
    //=================================================================================
    //CUnitZusi.cs
    //「ずし」を制御する
    //=================================================================================
    public class CUnitZusi : CUnitBase
    {
        //アニメーション用静的メンバ
        public static int miNumAnimations;
        /// <summary>
        /// Indexed by AnimStates and sized to miNumAnimations. It stays null until LoadAnimations
        /// runs, so constructing a unit before that throws when the constructor indexes it.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// Unit ID values this creature may eat. Every instance points its mpEatList at this same
        /// list object, so a change to it affects all of them.
        /// </summary>
        public static List<int> mpSharedEatList;
        /// <summary>
        /// Enemy list, shared by every instance the same way as mpSharedEatList.
        /// </summary>
        public static List<int> mpSharedTekiList;
        /// <summary>
        /// Per-AnimStates advance mode, an AnimationTypes value, read by UpdateAnimation;
        /// LoadAnimations fills it.
        /// </summary>
        public static int[] mirgAnimHacks;

        /// <summary>
        /// Indices into pAnimTables. Each directional group is four consecutive values in the order
        /// UL, UR, DR, DL, because Update adds a 0–3 facing offset to the group's UL value.
        /// Reordering or inserting values inside a group breaks that lookup.
        /// </summary>
        public enum AnimStates
        {
            ANIM_WALK_UL,   //歩き：左上
            ANIM_WALK_UR,   //歩き：右上
            ANIM_WALK_DR,   //歩き：右下
            ANIM_WALK_DL,   //歩き：左下
            /// <summary>
            /// The two death entries are picked directly from the facing rather than by offset, and
            /// ANIM_TAMAGO is only given to eggs.
            /// </summary>
            ANIM_DIE_LEFT,
            ANIM_DIE_RIGHT,
            ANIM_TAMAGO,
            ANIM_ATTACK_UL, //攻撃：左上
            ANIM_ATTACK_UR, //攻撃：右上
            ANIM_ATTACK_DR, //攻撃：右下
            ANIM_ATTACK_DL, //攻撃：左下
            ANIM_EAT_UL,    //捕食：左上
            ANIM_EAT_UR,    //捕食：右上
            ANIM_EAT_DR,    //捕食：右下
            ANIM_EAT_DL,    //捕食：左下
        };

        /// <summary>
        /// Modes for UpdateAnimation: plain time, time scaled by speed, or held until the last part
        /// of the eat, ground-attack or air-attack timer.
        /// </summary>
        public enum AnimationTypes
        {
            ADVANCE_BY_ONE,
            ADVANCE_BY_CUSTOM,
            ADVANCE_BY_ONE_EATSPEED,
            ADVANCE_BY_ONE_ATKSPEED_G,
            ADVANCE_BY_ONE_ATKSPEED_A
        };

        //コンストラクタ
        public CUnitZusi(int unitID, float posx, float posy)
        {
            //ID情報を受けとる
            miUnitKind = (int)CUtil.Kinds.ZUSI;
            // unitID indexes CharPara.mpParams, which supplies the sprites, power limits and size
            // here and every tuning value Update reads later.
            miUnitID = unitID;

            //画像情報をセットする
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);

            //アニメーション情報をセットする
            miEnumState = (int)AnimStates.ANIM_WALK_UL;
            // Needs pAnimTables already built. The walk group's UL entry is the base that Update
            // offsets by facing.
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

            //パワーをセットする
            mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
            // Power starts at miPowerStart, not at the maximum. Update lowers it over time, and
            // the unit dies only once it is below zero.
            mfPower = CharPara.mpParams[miUnitID].miPowerStart;
            mfSize = CharPara.mpParams[miUnitID].mfSizeInitial;
            miAliveCount = 0;

            // Draw size comes from the first tile of the first sprite and is later copied to any
            // eggs this unit lays.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);

            //ワールド座標を設定する
            mfPosX = posx;
            mfPosY = posy;
            // The first wander target is a random offset from the spawn point. For a non-negative
            // Rand, Rand % 300 - 150 lies in -150..149 on each axis; for example, Rand 420 gives
            // 120 - 150 = -30.
            mfDestX = mfPosX + CUtil.Rand % 300 - 150;;
            mfDestY = mfPosY + CUtil.Rand % 300 - 150;

            //食える相手のリストをセットする
            mpEatList = mpSharedEatList;

            //敵のリストをセットする
            mpTekiList = mpSharedTekiList;

            return;
        }

        /// <summary>
        /// Builds the shared lists, every pAnimTables entry and each entry's advance mode, and must
        /// run before any CUnitZusi is constructed. Frame times come from fTime, which changes by
        /// group: 1 for walking, 6 for dying and the egg, 4 for eating and attacking.
        /// </summary>
        public static void LoadAnimations()
        {
            //食える相手と敵のリストを設定する
            mpSharedEatList = new List<int>();
            // Update treats these same two IDs as prey that trigger the eating animation when a
            // target's miUnitKind matches them.
            mpSharedEatList.Add((int)CUtil.UnitIDs.PUCHI2);
            mpSharedEatList.Add((int)CUtil.UnitIDs.PUROPURO2);
            mpSharedTekiList = new List<int>();
            // The enemy list gets a single entry. Each call recreates both lists, so units built
            // earlier keep pointing at the old list objects.
            mpSharedTekiList.Add(1000);

            //歩き・死亡アニメーション
            miNumAnimations = System.Enum.GetNames(typeof(CUnitZusi.AnimStates)).Length;
            // The array size is the number of AnimStates names, so a new state grows both arrays.
            // Its pAnimTables slot stays null unless it is also assigned below.
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            mirgAnimHacks = new int[miNumAnimations];

            int i;
            for (i = 0; i < miNumAnimations; i++)
            {
                // Default mode. The death and egg entries keep it, and the walk, eat and attack
                // entries are overridden below.
                mirgAnimHacks[i] = (int)AnimationTypes.ADVANCE_BY_ONE;
            }

            float fTime = 4;

            //通常移動アニメーション
            fTime = 1;
            {
            // Upper-left walk: six frames whose second argument runs 0–5 with 0 in the third,
            // looping. ADVANCE_BY_CUSTOM makes UpdateAnimation advance it by mfVV * fTimeInterp,
            // so the cycle follows movement speed and halts when mfVV is 0.
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 0, fTime);
            step.AddFrame(0, 1, 0, fTime);
            step.AddFrame(0, 2, 0, fTime);
            step.AddFrame(0, 3, 0, fTime);
            step.AddFrame(0, 4, 0, fTime);
            step.AddFrame(0, 5, 0, fTime);
            step.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UL] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            // The upper-right walk reuses the upper-left frame arguments through AddFrameFlipped.
            // The lower-left walk further down does the same with the lower-right arguments.
            step.AddFrameFlipped(0, 0, 0, fTime);
            step.AddFrameFlipped(0, 1, 0, fTime);
            step.AddFrameFlipped(0, 2, 0, fTime);
            step.AddFrameFlipped(0, 3, 0, fTime);
            step.AddFrameFlipped(0, 4, 0, fTime);
            step.AddFrameFlipped(0, 5, 0, fTime);
            step.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_UR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            // The lower-right walk differs from upper-left only by 1 in the third argument.
            step.AddFrame(0, 0, 1, fTime);
            step.AddFrame(0, 1, 1, fTime);
            step.AddFrame(0, 2, 1, fTime);
            step.AddFrame(0, 3, 1, fTime);
            step.AddFrame(0, 4, 1, fTime);
            step.AddFrame(0, 5, 1, fTime);
            step.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 1, fTime);
            step.AddFrameFlipped(0, 1, 1, fTime);
            step.AddFrameFlipped(0, 2, 1, fTime);
            step.AddFrameFlipped(0, 3, 1, fTime);
            step.AddFrameFlipped(0, 4, 1, fTime);
            step.AddFrameFlipped(0, 5, 1, fTime);
            step.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_WALK_DL] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            }

            //死亡状態のアニメーション
            fTime = 6;
            {
            // Death frames: four at fTime 6, with no loop flag set here and the mode left at
            // ADVANCE_BY_ONE.
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 2, fTime);
            step.AddFrame(0, 1, 2, fTime);
            step.AddFrame(0, 2, 2, fTime);
            step.AddFrame(0, 3, 2, fTime);
            // Unflipped frames are stored as ANIM_DIE_RIGHT and flipped ones as ANIM_DIE_LEFT.
            // Update picks the right one for facing quadrants 1 and 2, and the left one for 0 and
            // 3.
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT] = step;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 2, fTime);
            step.AddFrameFlipped(0, 1, 2, fTime);
            step.AddFrameFlipped(0, 2, 2, fTime);
            step.AddFrameFlipped(0, 3, 2, fTime);
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT] = step;
            }

            //タマゴのアニメーション
            {
            // Single-frame egg animation, still at fTime 6, given to each CUnitEgg that Update
            // creates.
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 3, fTime);
            pAnimTables[(int)AnimStates.ANIM_TAMAGO] = step;
            }

            //捕食アニメーション
            fTime = 4;

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            // The eat cycle runs frame arguments 0,1,2,3 and back down to 0, seven frames of fTime
            // 4 each, and does not loop.
            step.AddFrame(0, 0, 4, fTime);
            step.AddFrame(0, 1, 4, fTime);
            step.AddFrame(0, 2, 4, fTime);
            step.AddFrame(0, 3, 4, fTime);
            step.AddFrame(0, 2, 4, fTime);
            step.AddFrame(0, 1, 4, fTime);
            step.AddFrame(0, 0, 4, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_EAT_UL] = step;
            // ADVANCE_BY_ONE_EATSPEED holds this animation until miAnimState_Count nears
            // miEatSpeed.
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

            step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 4, fTime);
            step.AddFrameFlipped(0, 1, 4, fTime);
            step.AddFrameFlipped(0, 2, 4, fTime);
            step.AddFrameFlipped(0, 3, 4, fTime);
            step.AddFrameFlipped(0, 2, 4, fTime);
            step.AddFrameFlipped(0, 1, 4, fTime);
            step.AddFrameFlipped(0, 0, 4, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_EAT_UR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 5, fTime);
            step.AddFrame(0, 1, 5, fTime);
            step.AddFrame(0, 2, 5, fTime);
            step.AddFrame(0, 3, 5, fTime);
            step.AddFrame(0, 2, 5, fTime);
            step.AddFrame(0, 1, 5, fTime);
            step.AddFrame(0, 0, 5, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_EAT_DR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

            step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 5, fTime);
            step.AddFrameFlipped(0, 1, 5, fTime);
            step.AddFrameFlipped(0, 2, 5, fTime);
            step.AddFrameFlipped(0, 3, 5, fTime);
            step.AddFrameFlipped(0, 2, 5, fTime);
            step.AddFrameFlipped(0, 1, 5, fTime);
            step.AddFrameFlipped(0, 0, 5, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_EAT_DL] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
            }

            //攻撃アニメーション
            fTime = 4;
            {
            // Attack cycles have the same seven-frame shape as eating, with 6 and 7 as the third
            // argument.
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 6, fTime);
            step.AddFrame(0, 1, 6, fTime);
            step.AddFrame(0, 2, 6, fTime);
            step.AddFrame(0, 3, 6, fTime);
            step.AddFrame(0, 2, 6, fTime);
            step.AddFrame(0, 1, 6, fTime);
            step.AddFrame(0, 0, 6, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = step;
            // Attack entries are timed against miAtkTime_Ground, the same count at which Update
            // ends an attack and applies damage.
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;

            step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 6, fTime);
            step.AddFrameFlipped(0, 1, 6, fTime);
            step.AddFrameFlipped(0, 2, 6, fTime);
            step.AddFrameFlipped(0, 3, 6, fTime);
            step.AddFrameFlipped(0, 2, 6, fTime);
            step.AddFrameFlipped(0, 1, 6, fTime);
            step.AddFrameFlipped(0, 0, 6, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
            }

            {
            Pyg_SpriteAnimation step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrame(0, 0, 7, fTime);
            step.AddFrame(0, 1, 7, fTime);
            step.AddFrame(0, 2, 7, fTime);
            step.AddFrame(0, 3, 7, fTime);
            step.AddFrame(0, 2, 7, fTime);
            step.AddFrame(0, 1, 7, fTime);
            step.AddFrame(0, 0, 7, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;

            step = new Pyg_SpriteAnimation();
            step.SetSpriteIndex(0);
            step.AddFrameFlipped(0, 0, 7, fTime);
            step.AddFrameFlipped(0, 1, 7, fTime);
            step.AddFrameFlipped(0, 2, 7, fTime);
            step.AddFrameFlipped(0, 3, 7, fTime);
            step.AddFrameFlipped(0, 2, 7, fTime);
            step.AddFrameFlipped(0, 1, 7, fTime);
            step.AddFrameFlipped(0, 0, 7, fTime);
            step.mbLoopAnim = false;
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = step;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
            }
        return;
        }

        // 自坊ユニット更新
        public override void Update(float fTimeInterp)
        {
            //==================================================
            //回復処理
            //==================================================
            if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
            {
                // Each frame may add one to the saved MoriPow counter when
                // RandInterp(miMoriUpChance) returns 0. This runs before the death check, so a
                // dying unit can still add one.
                CSaveData.MoriPow++;
            }

            //==================================================
            //パワー・現在飢え区分値を更新する
            //==================================================
            if (AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
            {
                // Power falls by one on frames where AliveCountModulus(miPowerDownInterval) is
                // true. A unit at exactly 0 still lives; only negative power kills it below.
                mfPower--;
            }

            //==================================================
            //死亡判定を行う
            //==================================================
            if (mfPower < 0)
            {
                //死亡アニメーション
                int iDieDir = (((int)(mfQHArcTan_Radians * 0.636942f)) + 2) % 4;
                // The facing becomes a quadrant the same way as for walking: the angle times
                // 0.636942 is truncated, shifted by 2 and wrapped to 0–3. For example, facing 0
                // gives (0 + 2) % 4 = 2, and facing 3.5 gives (2 + 2) % 4 = 0. Quadrants 1 and 2
                // use the right-hand death animation.
                if (iDieDir == 1 || iDieDir == 2)
                {
                    miEnumState = (int)AnimStates.ANIM_DIE_RIGHT;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else
                {
                    miEnumState = (int)AnimStates.ANIM_DIE_LEFT;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }

                //死体を生成する
                CUnitShitai effect = new CUnitShitai(this);
                // The death animation is set before the corpse is built from this unit, and the
                // corpse is then added to CUtil.mpShitaiListRef.
                CUtil.mpShitaiListRef.Add(effect);

                // Once flagged gone, destroyed and removed from the zusi list, the method returns,
                // so no scanning, movement or egg logic runs for a dead unit.
                miExistsFlag = 0;
                Destroy();
                CUtil.mpZusiListRef.Remove(this);
                return;
            }

            //==================================================
            //探索判定を行う
            //==================================================
            float len;
            // Friend scanning happens on the first tick (mfAliveCount 0) and then whenever
            // RandInterp(100) returns 0. Between scans mpLockFriendRef keeps its last value. The
            // len output is reassigned before any later read.
            if (CUtil.RandInterp(100) == 0 || mfAliveCount == 0)
            {
                FriendScan_SameType(out mpLockFriendRef, out len);
            }

            //食料となるオブジェクトを探索する
            FoodScan_Type1();

            //敵オブジェクトを探索する
            TekiScan_Type1();

            //==================================================
            //状態分岐
            //==================================================
            if (miUnitState == (int)UnitStates.STATE_WANDER)
            {
                //空腹状態に切り替わる
                if (mfPower < CharPara.mpParams[miUnitID].miHungerStartLimit)
                {
                    // Falling below miHungerStartLimit switches to hunger and resets the counters
                    // and the walk animation. The wander and hunger blocks are separate ifs, so
                    // the hunger logic runs in this same frame.
                    miUnitState = (int)UnitStates.STATE_HUNGER;
                    ResetUnitStateCount();

                    //移動アニメーション
                    miAnimState = (int)AnimationStates.STATE_WANDER;
                    ResetAnimStateCount();
                    miEnumState = (int)AnimStates.ANIM_WALK_UL;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else
                {
                    //敵が近くにいる場合は、襲い掛かる
                    float TekiDist = 9999;
                    TekiDist = TekiDetect();
                    // This branch is taken when already attacking, or when an enemy exists within
                    // miEnemySearchRange; otherwise the unit walks randomly. An attack in progress
                    // keeps the branch active even after the enemy leaves, so it runs to its timer
                    // unless hunger starts first.
                    if (miAnimState == (int)AnimationStates.STATE_ATTACK || (TekiDist < CharPara.mpParams[miUnitID].miEnemySearchRange && TekiTargetExists()))
                    {
                        //移動アニメーション
                        mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;

                        //敵に襲い掛かる
                        if (miAnimState == (int)AnimationStates.STATE_WANDER && TekiDist < CharPara.mpParams[miUnitID].miEatDistance)
                        {
                            //攻撃アニメーション
                            miAnimState = (int)AnimationStates.STATE_ATTACK;
                            // An attack starts only from walking and only when TekiDist is below
                            // miEatDistance. Here miEatDistance is compared unsquared, while the
                            // food check further down uses miEatDistance_Squared.
                            ResetAnimStateCount();
                            miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
                            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                        }

                        //攻撃アニメーションの設定時は、動きを止める
                        if (miAnimState == (int)AnimationStates.STATE_ATTACK)
                        {
                            // Speed is zero for the whole attack, cancelling the chase speed, so
                            // the unit stands still until the timer ends.
                            mfVV = 0;
                        }

                        //攻撃アニメーションご、ダメージを与える
                        if (miAnimState == (int)AnimationStates.STATE_ATTACK && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                        {
                            //アニメーションを移動に戻す
                            miAnimState = (int)AnimationStates.STATE_WANDER;
                            miEnumState = (int)AnimStates.ANIM_WALK_UL;
                            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

                            //攻撃SE
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit61_b_sWAV, 1.0f, true);

                            // The return to walking and the attack sound happen even if the enemy
                            // is gone when the timer ends. Damage and effects need the target to
                            // still exist.
                            if (TekiTargetExists())
                            {
                                //ダメージを与える
                                mpLockTekiRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                                // The target's power falls by miAtkPow_Ground, and its damage flag
                                // and counter are reset on every hit.
                                mpLockTekiRef.miTakingDamagedFlag = 1;
                                mpLockTekiRef.miTakingDamagedCount = 0;

                                //被ダメージSE
                                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

                                //体力を上限に収める
                                if (mfPower > mfPowerMax)
                                {
                                    mfPower = mfPowerMax;
                                }

                                //攻撃エフェクトを発生させる
                                int k;
                                // Three effects spawn at the target. For a non-negative Rand, X
                                // speed (Rand%100-50)/20 is in -2.5..2.45, Y speed -(Rand%100)/20
                                // is in -4.95..0, and spin (Rand%50-20)/20 is in -1.0..1.45. For
                                // example, Rand 73 gives an X speed of 1.15.
                                for (k = 0; k < 3; k++)
                                {
                                    CUnitEffect effect = new CUnitEffect((int)CUtil.UnitIDs.KEMUSHI, (int)CUtil.Kinds.GRASSEFFECT);
                                    effect.miExistsFlag = 1;
                                    effect.miUnitKind = (int)CUtil.Kinds.EFFECT;
                                    effect.miUnitKind2 = (int)CUtil.UnitIDs.KEMUSHI;

                                    effect.mfSize = 1;
                                    effect.miAliveCount = 0;
                                    effect.mfPosX = mpLockTekiRef.mfPosX;
                                    effect.mfPosY = mpLockTekiRef.mfPosY;
                                    effect.mfPosZ = 0;

                                    effect.mfQArcTan_Radians = 0;
                                    effect.mfVelX = (CUtil.Rand % 100 - 50) / 20.0f;
                                    effect.mfVelY = -(CUtil.Rand % 100) / 20.0f;
                                    effect.mfQVArcTan_Radians = (CUtil.Rand % 50 - 20) / 20.0f;

                                    CUtil.mpEffectListRef.Add(effect);
                                }
                            }
                        }
                    }
                    else
                    {
                        //ランダム移動アニメーション
                        len = (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY);
                        // A new random target is picked when within 32 units (1024 is 32 squared),
                        // when RandInterp(500) returns 0, or when outside -20..820 by -20..570.
                        if (len < 1024 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570)
                        {
                            mfDestX = mfPosX + CUtil.Rand % 300 - 150;;
                            mfDestY = mfPosY + CUtil.Rand % 300 - 150;
                        }
                        // Both headings point at the target; only the friend check below may then
                        // change the travel heading.
                        mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2(mfDestY - mfPosY, mfDestX - mfPosX);
                        mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
                    }

                    if (FriendTargetExists())
                    {
                        //仲間が近い時は、身体を寄せ合う
                        len = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) + (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        // With a friend within 16 units (256 squared), the travel heading turns
                        // 3.14 radians away from it, but only on 8 of every 50 ticks (miAliveCount
                        // % 50 in 0..7). The facing heading is untouched, so the unit steps back
                        // while still facing its goal.
                        if (len < 256 && miAliveCount % 50 < 8)
                        {
                            // The sum can reach about 6.28. Normalization only fixes negative
                            // values, and Cos and Sin accept this range.
                            mfQArcTan_Radians = (float)System.Math.Atan2(mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX) + 3.14f;
                        }
                    }
                }
            }

            // A switch back to wander here takes effect only next frame, because the wander block
            // has already run.
            if (miUnitState == (int)UnitStates.STATE_HUNGER)
            {
                // Only the hunger state advances the unit-state counter here.
                IncrementUnitStateCount(fTimeInterp);

                //満腹状態に切り替わる
                if (mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
                {
                    // Power above miHungerEndLimit ends hunger. If that limit is above
                    // miHungerStartLimit, power between the two keeps whichever state the unit is
                    // already in.
                    miUnitState = (int)UnitStates.STATE_WANDER;
                    ResetUnitStateCount();

                    //移動アニメーション
                    miAnimState = (int)AnimationStates.STATE_WANDER;
                    ResetAnimStateCount();
                    miEnumState = (int)AnimStates.ANIM_WALK_UL;
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else if (FoodTargetExists())
                {
                    //追跡アニメーション
                    len = (mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY);
                    // Chase the locked food. len is its squared distance, reused below for the
                    // eat-range and bite checks, and both headings point at it.
                    mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2(mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX);
                    mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;
                    
                    if (FriendTargetExists())
                    {
                        //仲間が近い時は、身体を寄せ合う
                        float friendDis = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) + (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        if (friendDis < 256 && miAliveCount % 50 < 8)
                        {
                            mfQArcTan_Radians = (float)System.Math.Atan2(mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX) + 3.14f;
                        }
                    }

                    //追いついた時、動きを止める
                    if (len < CharPara.mpParams[miUnitID].miEatDistance_Squared && FoodTargetExists())
                    {
                        // Inside miEatDistance_Squared the unit stops, and the food's kind decides
                        // whether it eats or attacks.
                        mfVV = 0.0f;

                        //虫であれば捕食行為を実行する
                        if (mpLockFoodRef.miUnitKind == (int)CUtil.Kinds.UNIT_SMALL || 
                            mpLockFoodRef.miUnitKind == (int)CUtil.Kinds.CARE || 
                            mpLockFoodRef.miUnitKind == (int)CUtil.UnitIDs.PUCHI2 ||
                            mpLockFoodRef.miUnitKind == (int)CUtil.UnitIDs.PUROPURO2)
                        {
                            //捕食アニメーション
                            if (miAnimState == (int)AnimationStates.STATE_WANDER)
                            {
                                // Food whose miUnitKind is UNIT_SMALL, CARE or one of the two
                                // eat-list IDs gets the eating animation. It starts only from
                                // walking, so a running eat or attack is not restarted.
                                miAnimState = (int)AnimationStates.EATING;
                                ResetAnimStateCount();
                                miEnumState = (int)AnimStates.ANIM_EAT_UL;
                                mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                            }
                        }

                        //それ以外（草等）は噛り付き行為を実行する
                        else
                        {
                            // Any other food gets the ground-attack animation, which damages it
                            // without healing this unit.
                            if (len < CharPara.mpParams[miUnitID].miEatDistance_Squared && miAnimState == (int)AnimationStates.STATE_WANDER)
                            {
                                //攻撃アニメーション
                                miAnimState = (int)AnimationStates.STATE_ATTACK;
                                ResetAnimStateCount();
                                miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
                                mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                            }
                        }
                    }

                    // Eating ends once miAnimState_Count reaches miEatSpeed. The bite applies only
                    // if the food is still in range; the size check after it runs either way.
                    if (miAnimState == (int)AnimationStates.EATING && miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
                    {
                        //アニメーションを移動に戻す
                        miAnimState = (int)AnimationStates.STATE_WANDER;
                        miEnumState = (int)AnimStates.ANIM_WALK_UL;
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

                        //移動アニメーション
                        mfVV = 0.0f;

                        //食べ物が食べられる位置にある場合は、その食べ物を食べる
                        if (len < CharPara.mpParams[miUnitID].miEatDistance_Squared)
                        {
                            //食べ物を食べてパワーを回復する
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect02_sWAV, 1.0f, true);
                            // The bite heals by miEatHealAmt, clamped to mfPowerMax, and takes 0.1
                            // off the food's size, so food starting at size 1 lasts about ten
                            // bites.
                            mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;
                            mpLockFoodRef.mfSize -= 0.1f;
                            mpLockFoodRef.miTakingDamagedFlag = 1;
                            mpLockFoodRef.miTakingDamagedCount = 0;

                            if (mfPower > mfPowerMax)
                            {
                                mfPower = mfPowerMax;
                            }

                            // Each bite grows this unit by mfSizeIncrement, capped at 1.0.
                            mfSize += CharPara.mpParams[miUnitID].mfSizeIncrement;
                            if (mfSize > 1.0f)
                            {
                                mfSize = 1.0f;
                            }

                            //捕食エフェクトを発生させる
                            int k;
                            // Same three-effect burst as an enemy hit, placed on the food.
                            for (k = 0; k < 3; k++)
                            {
                                CUnitEffect effect = new CUnitEffect((int)CUtil.UnitIDs.KEMUSHI, (int)CUtil.Kinds.GRASSEFFECT);
                                effect.miExistsFlag = 1;
                                effect.miUnitKind = (int)CUtil.Kinds.EFFECT;
                                effect.miUnitKind2 = (int)CUtil.UnitIDs.KEMUSHI;

                                effect.mfSize = 1;
                                effect.miAliveCount = 0;
                                effect.mfPosX = mpLockFoodRef.mfPosX;
                                effect.mfPosY = mpLockFoodRef.mfPosY;
                                effect.mfPosZ = 0;

                                effect.mfQArcTan_Radians = 0;
                                effect.mfVelX = (CUtil.Rand % 100 - 50) / 20.0f;
                                effect.mfVelY = -(CUtil.Rand % 100) / 20.0f;
                                effect.mfQVArcTan_Radians = (CUtil.Rand % 50 - 20) / 20.0f;

                                CUtil.mpEffectListRef.Add(effect);
                            }
                        }

                        // Food with no size left is flagged gone, removed from the list for its
                        // miUnitKind and destroyed, and the lock is cleared through both
                        // mpLockFoodRef and miLockFoodID.
                        if (mpLockFoodRef.mfSize <= 0.0f)
                        {
                            mpLockFoodRef.miExistsFlag = 0;
                            CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove(mpLockFoodRef);
                            mpLockFoodRef.Destroy();
                            mpLockFoodRef = null;
                            miLockFoodID = (int)CUtil.Kinds.NONE;
                        }
                    }

                    // Food attacked instead of eaten is hit when the ground-attack timer ends. Its
                    // power falls by miAtkPow_Ground, and this unit gets no heal.
                    if (miAnimState == (int)AnimationStates.STATE_ATTACK && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                    {
                        //アニメーションを移動に戻す
                        miAnimState = (int)AnimationStates.STATE_WANDER;
                        miEnumState = (int)AnimStates.ANIM_WALK_UL;
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);

                        //移動アニメーション
                        mfVV = 0.0f;

                        //ダメージを与える
                        mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                        mpLockFoodRef.miTakingDamagedFlag = 1;
                        mpLockFoodRef.miTakingDamagedCount = 0;

                        //被ダメージSE
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

                        //体力を上限に収める
                        if (mfPower > mfPowerMax)
                        {
                            mfPower = mfPowerMax;
                        }

                        //捕食エフェクトを発生させる
                        int k;
                        for (k = 0; k < 3; k++)
                        {
                            CUnitEffect effect = new CUnitEffect((int)CUtil.UnitIDs.KEMUSHI, (int)CUtil.Kinds.GRASSEFFECT);
                            effect.miExistsFlag = 1;
                            effect.miUnitKind = (int)CUtil.Kinds.EFFECT;
                            effect.miUnitKind2 = (int)CUtil.UnitIDs.KEMUSHI;

                            effect.mfSize = 1;
                            effect.miAliveCount = 0;
                            effect.mfPosX = mpLockFoodRef.mfPosX;
                            effect.mfPosY = mpLockFoodRef.mfPosY;
                            effect.mfPosZ = 0;

                            effect.mfQArcTan_Radians = 0;
                            effect.mfVelX = (CUtil.Rand % 100 - 50) / 20.0f;
                            effect.mfVelY = -(CUtil.Rand % 100) / 20.0f;
                            effect.mfQVArcTan_Radians = (CUtil.Rand % 50 - 20) / 20.0f;

                            CUtil.mpEffectListRef.Add(effect);
                        }
                    }
                }
                else
                {
                    //ランダム移動アニメーション
                    len = (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY);
                    // A hungry unit with no food walks randomly but retargets only when within
                    // about 5.7 units (32 squared), closer than the 32-unit radius used while
                    // wandering.
                    if (len < 32 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570)
                    {
                        mfDestX = mfPosX + CUtil.Rand % 300 - 150;;
                        mfDestY = mfPosY + CUtil.Rand % 300 - 150;
                    }
                    // Same heading, speed and friend spacing as the wander state's random walk.
                    mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2(mfDestY - mfPosY, mfDestX - mfPosX);
                    mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;

                    if (FriendTargetExists())
                    {
                        //仲間が近い時は、身体を寄せ合う
                        len = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) + (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        if (len < 256 && miAliveCount % 50 < 8)
                        {
                            mfQArcTan_Radians = (float)System.Math.Atan2(mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX) + 3.14f;
                        }
                    }
                }
            }

            //==================================================
            //タマゴ生産時処理
            //==================================================
            if (miAliveCount > 1000 && CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance) == 0 && mfPower > CharPara.mpParams[miUnitID].miBirthLimit)
            {
                // An egg needs more than 1000 alive ticks, a RandInterp(miBirthChance) hit and
                // power above miBirthLimit. Laying costs miBirthDamage; if that leaves power below
                // zero, the unit dies at the start of its next Update.
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV, 1.0f, true);
                mfPower -= CharPara.mpParams[miUnitID].miBirthDamage;

                // The egg takes this unit's ID, TAMAGO as its kind, and the egg kind from this
                // unit's params as miUnitKind2.
                CUnitEgg effect = new CUnitEgg(miUnitID, 0, 0);
                effect.miExistsFlag = 1;
                effect.miUnitKind = (int)CUtil.Kinds.TAMAGO;
                effect.miUnitKind2 = CharPara.mpParams[miUnitID].miKindOfEgg;

                // The egg lands up to miBirthFar away per axis. For a non-negative Rand the offset
                // is in -far..far-1; for example, far 20 and Rand 55 give 55 % 40 - 20 = -5.
                // miBirthFar must be positive, since % by zero throws DivideByZeroException.
                effect.mfPosX = mfPosX + CUtil.Rand % (CharPara.mpParams[miUnitID].miBirthFar * 2) - CharPara.mpParams[miUnitID].miBirthFar; 
                effect.mfPosY = mfPosY + CUtil.Rand % (CharPara.mpParams[miUnitID].miBirthFar * 2) - CharPara.mpParams[miUnitID].miBirthFar; 

                // Sprites are looked up by the ID the egg constructor stored in effect.miUnitID,
                // while draw size is copied from this unit.
                effect.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[effect.miUnitID].msSpriteName1);
                effect.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[effect.miUnitID].msSpriteName2);
                effect.miDestWidth = miDestWidth;
                effect.miDestHeight = miDestHeight;

                // Eggs use this class's ANIM_TAMAGO entry, so LoadAnimations must have run.
                effect.mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_TAMAGO]);

                CUtil.mpTamagoListRef.Add(effect);
            }

            //==================================================
            //角度を正規化する
            //==================================================
            if (mfQArcTan_Radians < 0) mfQArcTan_Radians += 6.28f;
            // Atan2 returns -π..π, so one addition of 6.28 brings negatives into roughly 0..2π,
            // keeping the quadrant math below in 0–3.
            if (mfQHArcTan_Radians < 0) mfQHArcTan_Radians += 6.28f;

            //移動する
            mfPosX += (float)System.Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            // Position moves along the travel heading, not the facing, scaled by mfVV and
            // fTimeInterp. With a speed of 0 (attacking or eating), the unit stays in place.
            mfPosY += (float)System.Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;

            //==================================================
            //四方向歩行アニメーション
            //==================================================

            //アニメーションを切り替える
            int iDir = (((int)(mfQHArcTan_Radians * 0.636942f)) + 2) % 4;
            // miEnumState stays at its group's UL value, and iDir 0–3 selects UL, UR, DR or DL.
            // For example, facing 1.6 gives int(1.019) = 1 and (1 + 2) % 4 = 3, so a walking unit
            // shows ANIM_WALK_DL.
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState + iDir]);
            mfAni += mfVV;

            //画面端面処理を行う
            WanderBoundsCheck();

            //共通処理を行う
            UpdateCommon(fTimeInterp);

            //描画を行わないならば、QuadTreeから削除する
            CullQuad();
        return;
        }

        //アニメーション更新
        public override void UpdateAnimation(float fTimeInterp)
        {
            // miEnumState -1 falls back to plain time-based advancing before mirgAnimHacks is
            // indexed with it.
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            // The mode is read at the group's UL index. All four entries in a group share one
            // mode, so it also fits the entry Update picked by facing.
            if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }

            if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_CUSTOM)
            {
                // Walk cycles advance by speed times time. At mfVV 2 and fTimeInterp 1 the
                // animation gets 2 time units, two frames of fTime 1; at mfVV 0 the pose freezes.
                mpAnimState.Update(mfVV * fTimeInterp);
                return;
            }

            if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED)
            {
                // The eat animation stays on its current frame until miAnimState_Count passes
                // miEatSpeed minus the total animation time. For example, miEatSpeed 60 with a
                // total of 28 starts it once the count exceeds 32. If the total exceeds
                // miEatSpeed, the threshold is negative and it plays at once.
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miEatSpeed - mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
            }

            if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G)
            {
                // Same hold as eating, timed against miAtkTime_Ground, the count at which Update
                // ends the attack.
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Ground - mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
            }

            if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_A)
            {
                // Same hold again, timed against miAtkTime_Air.
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Air - mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
            }

            // Any other mode value leaves the animation unadvanced this frame.
            return;
        }
    }
}
