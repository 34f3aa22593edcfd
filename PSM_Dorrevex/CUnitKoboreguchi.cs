/*
 * Defines a creature unit that loses power over time, wanders while it is fed, chases and strikes
 * nearby enemy kinds, and looks for food once its power drops below a hunger limit. LoadAnimations
 * must run once before any instance is built, because it fills the static animation tables, the
 * per-animation update modes and the two kind lists that each constructor copies by reference.
 * Each frame, Update chooses a behaviour from miUnitState and miAnimState and times attacks or
 * meals against CharPara values. It then applies damage, healing and particles and moves the unit
 * along its heading. UpdateAnimation uses the mode table to decide whether the sprite animation
 * advances.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    /// <summary>
    /// キャラクター、コボレグチのクラス
    /// </summary>
    public class CUnitKoboreguchi : CUnitBase
    {
        /// <summary>
        /// コボレグチのアニメーション状態
        /// </summary>
        public enum AnimStates
        {
            /// <summary>
            /// The order of these members matters: their values index pAnimTables and
            /// mirgAnimHacks, and Update writes miAnimState = 0 to mean ANIM_IDLE. In Update the
            /// state number and the table played are crossed over: ANIM_EAT plays the ANIM_ATTACK
            /// table, and ANIM_ATTACK plays the ANIM_EAT table.
            /// </summary>
            ANIM_IDLE,      ///<歩く状態
            ANIM_ATTACK,    ///<攻撃する状態
            ANIM_EAT,       ///<食べる状態
            ANIM_SEED,      ///<種を植える状態
            ANIM_DIE        ///<死ぬ状態
        }
        /// <summary>
        /// アニメーションのタイプ。アニメーションの加速方法を決める
        /// </summary>
        public enum AnimationTypes
        {
            /// 1フレーム毎にインデックスを1ずつ増やす
            ADVANCE_BY_ONE,
            /// カスタムスピードで増やす。ぼちぼち使う
            ADVANCE_BY_CUSTOM,
            /// 攻撃スピードにスピードをあわせる。"食べる"アニメーション限定
            ADVANCE_BY_ONE_EATSPEED,
            /// 攻撃スピードにスピードをあわせる。「攻撃する」アニメーション限定
            ADVANCE_BY_ONE_ATKSPEED_G,
            /// 攻撃スピードにスピードをあわせる。「攻撃する」アニメーション限定
            ADVANCE_BY_ONE_ATKSPEED_A
        }
        /// <summary>
        /// アニメーションの数
        /// </summary>
        public static int miNumAnimations;
        /// <summary>
        /// アニメーションを参照する配列
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// 共有の食べるListを参照する
        /// </summary>
        public static List<int> mpSharedEatList;
        /// <summary>
        /// 共有の敵Listを参照する
        /// </summary>
        public static List<int> mpSharedTekiList;
        /// <summary>
        /// 各アクションを実行するためのフラグ変数
        /// </summary>
        public static int[] mirgAnimHacks;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="unitID">ユニットのID</param>
        /// <param name="posx">初期X座標</param>
        /// <param name="posy">初期Y座標</param>
        public CUnitKoboreguchi(int unitID, float posx, float posy)
        {
            // Every value read from CharPara.mpParams is indexed by miUnitID, so unitID must be a
            // valid index into that table.
            miUnitKind = (int)EUnitKind.KIND_KOBOREGUCHI;
            miUnitID = unitID;
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);
            // pAnimTables is filled by LoadAnimations, so constructing a unit before that call has
            // run fails here.
            mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
            mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
            mfPower = (float)CharPara.mpParams[miUnitID].miPowerStart;
            // Units start at size 0.6, and each completed meal in Update grows them by
            // mfSizeIncrement up to a cap of 1.0.
            mfSize = 0.6f;
            miAliveCount = 0;
            // The draw size comes from tile 0 of the first sprite only, so both sprites are
            // expected to share tile dimensions.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);
            mfPosX = posx;
            mfPosY = posy;
            // Both list fields take the shared static instances and not copies, so a change made
            // through one unit's mpEatList or mpTekiList affects every unit of this class.
            this.mpEatList = CUnitKoboreguchi.mpSharedEatList;
            this.mpTekiList = CUnitKoboreguchi.mpSharedTekiList;
        }
        /// <summary>
        /// コボレグチのアニメーションを読み込む
        /// </summary>
        public static void LoadAnimations()
        {
            // These are the kinds this unit may lock onto as food. They are shared with every
            // instance through the constructor.
            mpSharedEatList = new List<int>();
            mpSharedEatList.Add((int)EUnitKind.KIND_YASAIGI);
            mpSharedEatList.Add((int)EUnitKind.KIND_MOONWORM);
            mpSharedEatList.Add((int)EUnitKind.KIND_GEJI);
            mpSharedEatList.Add((int)EUnitKind.KIND_PRPR);

            // Update walks the kinds in this list, in this order, when the ground attack lands and
            // looks each one up in CUtil.mpKindListLookup, so each entry must have a matching
            // lookup list.
            mpSharedTekiList = new List<int>();
            mpSharedTekiList.Add((int)EUnitKind.KIND_MOONWORM);
            mpSharedTekiList.Add((int)EUnitKind.KIND_GEJI);
            mpSharedTekiList.Add((int)EUnitKind.KIND_YASAIGI);
            mpSharedTekiList.Add((int)EUnitKind.KIND_GUNSO);
            mpSharedTekiList.Add((int)EUnitKind.KIND_GOKIBURI);
            mpSharedTekiList.Add((int)EUnitKind.KIND_GUNSONEST);
            mpSharedTekiList.Add(1000);     //1000番はウラの神様用であった（Ver0.01～0.06）

            // The count comes from the enum itself, so adding a member to AnimStates grows both
            // arrays. A matching table entry must then be built below, or it stays null.
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            // Mode 0 means a plain time-based advance in UpdateAnimation, mode 1 scales the
            // advance by mfVV, and mode 2 holds the animation until the end of the eat or attack
            // timer.
            mirgAnimHacks = new int[miNumAnimations];
            {
                int i;
                for (i = 0; i < miNumAnimations; i++) {
                    mirgAnimHacks[i] = 0; //0がすべてデフォルト
                }
            }

            ///////////////
            //待機アニメ
            ///////////////
            float f1 = 10.0f;
            // The idle animation uses six frames in which the second AddFrame argument steps from
            // 0 to 5 while the third stays 0. Each frame lasts f1 = 10, and the animation loops.
            Pyg_SpriteAnimation tmppSA1 = new Pyg_SpriteAnimation();
            tmppSA1.SetSpriteIndex(0);
            tmppSA1.AddFrame(0, 0, 0, f1);  //待機
            tmppSA1.AddFrame(0, 1, 0, f1);
            tmppSA1.AddFrame(0, 2, 0, f1);
            tmppSA1.AddFrame(0, 3, 0, f1);
            tmppSA1.AddFrame(0, 4, 0, f1);
            tmppSA1.AddFrame(0, 5, 0, f1);
            tmppSA1.mbLoopAnim = true;
            pAnimTables[(int)AnimStates.ANIM_IDLE] = tmppSA1;

            // The seed animation is a single frame, so it shows a still pose.
            tmppSA1 = new Pyg_SpriteAnimation();
            tmppSA1.SetSpriteIndex(0);
            tmppSA1.AddFrame(0, 4, 3, f1);
            pAnimTables[(int)AnimStates.ANIM_SEED] = tmppSA1;

            // The eat table uses a shorter frame time of 4 and plays 0,1,2,3,2,1,0 as a ping-pong.
            // That is seven frames, a total of 7 × 4 = 28 if the total is the sum of frame times.
            f1 = 4.0f;
            Pyg_SpriteAnimation pSA1 = new Pyg_SpriteAnimation();
            pSA1.SetSpriteIndex(0);
            pSA1.AddFrame(0, 0, 1, f1);
            pSA1.AddFrame(0, 1, 1, f1);
            pSA1.AddFrame(0, 2, 1, f1);
            pSA1.AddFrame(0, 3, 1, f1);
            pSA1.AddFrame(0, 2, 1, f1);
            pSA1.AddFrame(0, 1, 1, f1);
            pSA1.AddFrame(0, 0, 1, f1);
            pAnimTables[(int)AnimStates.ANIM_EAT] = pSA1;
            // Mode 2 makes UpdateAnimation hold this animation back until only its own play length
            // remains before the miEatSpeed deadline.
            mirgAnimHacks[(int)AnimStates.ANIM_EAT] = 2;

            f1 = 4.0f;
            // The attack table plays frames 0 to 5 and then returns to frame 0, so it ends on the
            // same pose it started from.
            Pyg_SpriteAnimation pSA = new Pyg_SpriteAnimation();
            pSA.SetSpriteIndex(0);
            pSA.AddFrame(0, 0, 2, f1);
            pSA.AddFrame(0, 1, 2, f1);
            pSA.AddFrame(0, 2, 2, f1);
            pSA.AddFrame(0, 3, 2, f1);
            pSA.AddFrame(0, 4, 2, f1);
            pSA.AddFrame(0, 5, 2, f1);
            pSA.AddFrame(0, 0, 2, f1);
            pAnimTables[(int)AnimStates.ANIM_ATTACK] = pSA;
            // Like the eat table, the attack table runs in mode 2, so its timing is also tied to
            // miEatSpeed.
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK] = 2;

            // The death animation has four frames of 6 and does not set mbLoopAnim, unlike the
            // idle table.
            f1 = 6.0f;
            pSA = new Pyg_SpriteAnimation();
            pSA.SetSpriteIndex(0);
            pSA.AddFrame(0, 0, 3, f1);
            pSA.AddFrame(0, 1, 3, f1);
            pSA.AddFrame(0, 2, 3, f1);
            pSA.AddFrame(0, 3, 3, f1);
            pAnimTables[(int)AnimStates.ANIM_DIE] = pSA;
        }

        /// <summary>
        /// 座標と座標ベクトルを更新する
        /// </summary>
        /// <param name="fTimeInterp">時間</param>
        public override void Update(float fTimeInterp)
        {
            // A random roll against miMoriUpChance can raise the global CSaveData.MoriPow by one
            // on any frame, whatever state the unit is in.
            if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
                ++CSaveData.MoriPow;
            /////////////////
            //死のリスク
            /////////////////
            if (this.AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
            {
                --mfPower;
            }
            // Death happens only once power is below zero, not at exactly zero. The unit leaves a
            // CUnitKare built from itself, is marked as no longer existing, is destroyed and is
            // removed from the shared list. The early return keeps the rest of Update from acting
            // on the removed unit.
            if (mfPower < 0.0f)
            {
                mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_DIE]);
                CUnitKare pKare = new CUnitKare(this);
                CUtil.mpKareListRef.Add(pKare);
                this.miExistsFlag = 0;
                this.Destroy();
                CUtil.mpKoboreguchiListRef.Remove(this);
                return;
            }

            /////////////////
            //近傍の検査
            /////////////////
            float distance;
            // Friend scanning is expensive and unsettling for movement, so it runs only on the
            // very first frame (mfAliveCount == 0) or when a RandInterp(100) roll comes up zero.
            // Between scans the unit keeps its previous mpLockFriendRef.
            if (CUtil.RandInterp(100) == 0 || mfAliveCount == 0.0f) //じゃないと脱走的行動になりがちだ
                FriendScan_SameType(out this.mpLockFriendRef, out distance);
            // Food and enemy locks are refreshed every frame, before the state logic below reads
            // them.
            FoodScan_Type1();
            TekiScan_Type1();
            /////////////////
            //状態
            /////////////////
            if (miUnitState == (int)UnitStates.UNIT_WANDER)
            {
                if (mfPower < CharPara.mpParams[miUnitID].miHungerStartLimit)
                {
                    miUnitState = (int)UnitStates.UNIT_HUNGRY;
                    ResetUnitStateCount();
                    miAnimState = (int)AnimStates.ANIM_IDLE;
                    ResetAnimStateCount();
                    mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
                }
                else
                {
                    float tekiDistance = 9999;      //敵との距離
                    tekiDistance = TekiDetect();
                    // The chase branch is kept while an attack is already running (miAnimState ==
                    // ANIM_EAT), even if the enemy moves out of range, so a started strike always
                    // completes.
                    if (miAnimState == (int)AnimStates.ANIM_EAT || (tekiDistance < CharPara.mpParams[miUnitID].miEnemySearchRange && this.TekiTargetExists()))       
                    {
                        mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;
                        if (miAnimState == (int)AnimStates.ANIM_IDLE && tekiDistance < CharPara.mpParams[miUnitID].miEatDistance + mfSize * 20.0f)
                        {
                            miAnimState = (int)AnimStates.ANIM_EAT;
                            ResetAnimStateCount();
                            // Entering state ANIM_EAT plays the ANIM_ATTACK table.
                            // miAnimState_Count, reset just above, then times the strike.
                            mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_ATTACK]);
                        }

                        // The hit lands once the strike timer reaches miAtkTime_Ground. The state
                        // returns to idle first, so the next frame can trigger a new strike.
                        if (miAnimState == (int)AnimStates.ANIM_EAT && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                        {
                            miAnimState = (int)AnimStates.ANIM_IDLE;
                            mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
                            //モンスターを調べる
                            foreach (int key in mpTekiList)
                            {
                                // ENEMY_TYPE_ANY selects the whole enemy list. Any other key must
                                // exist in CUtil.mpKindListLookup, or the lookup fails.
                                CUnitList pList = (key == CDefines.ENEMY_TYPE_ANY) ? CUtil.mpTekiListRef : CUtil.mpKindListLookup[key];
                                foreach (CUnitBase pBase in pList.mpUnits)
                                {
                                    float f2 = (this.mfPosX - pBase.mfPosX) * (this.mfPosX - pBase.mfPosX) + (this.mfPosY - pBase.mfPosY) * (this.mfPosY - pBase.mfPosY);
                                    // The hit range scales both terms by size and is compared with
                                    // the squared distance f2. For example, with size 0.6 and
                                    // miEatDistance 20: 12 + 12 = 24, squared 576. Every enemy
                                    // inside that circle is hit, not just the locked target.
                                    float eatdist = mfSize * CharPara.mpParams[miUnitID].miEatDistance + mfSize * 20.0f;
                                    float eatdist2 = eatdist * eatdist;
                                    if (f2 < eatdist2)
                                    {
                                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
                                        // round is the angle from this unit to the target.
                                        // Subtracting cos and sin × 8 moves the target 8 units
                                        // along that line toward this unit. For example, a target
                                        // straight to the right (round = 0) has its X reduced by
                                        // 8.
                                        float round = (float)Math.Atan2((double)(pBase.mfPosY - this.mfPosY), (double)(pBase.mfPosX - this.mfPosX));
                                        pBase.mfPosX -= (float)Math.Cos(round) * 8.0f;
                                        pBase.mfPosY -= (float)Math.Sin(round) * 8.0f;
                                        // Damage is a flat miAtkPow_Ground. The damaged flag and
                                        // the zeroed count start the target's hit reaction.
                                        pBase.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                                        pBase.miTakingDamagedFlag = 1;
                                        pBase.miTakingDamagedCount = 0;

                                        // Spawns three particles at the target. For a non-negative
                                        // Rand, X velocity lies in -2.5 to 2.45, Y velocity in
                                        // -4.95 to 0 (upward or still), and spin in -1.0 to 1.45.
                                        for (int k = 0; k < 3; ++k)
                                        {
                                            CUnitEffect pE = new CUnitEffect((int)EUnitKindSub.KIND_ET_CATKFRAME, 1);
                                            pE.miExistsFlag = 1;
                                            pE.miUnitKind = (int)EUnitKind.KIND_EFFECT;
                                            pE.miUnitKind2 = (int)EUnitKindSub.KIND_ET_CATKFRAME;
                                            pE.mfSize = 1.0f;
                                            pE.miAliveCount = 0;
                                            pE.mfPosX = pBase.mfPosX;
                                            pE.mfPosY = pBase.mfPosY;
                                            pE.mfPosZ = 0;
                                            pE.mfQArcTan_Radians = 0;
                                            pE.mfVelX = (float)(CUtil.Rand % 100 - 50) / 20.0f;
                                            pE.mfVelY = (float)(-(int)(CUtil.Rand % 100)) / 20.0f;
                                            pE.mfQVArcTan_Radians = (float)(CUtil.Rand % 50 - 20) / 20.0f;
                                            CUtil.mpEffectListRef.Add(pE);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    ////ブラーンと歩く。
                    else
                    {
                        // distance holds a squared value here, compared against 32 × 32 = 1024.
                        distance = (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY);
                        // A new destination is picked when the current one is within 32 units, on
                        // a 1-in-500 roll, or when the unit has left the box from -20 to 820 on X
                        // and -20 to 570 on Y. The new point is the current position offset by
                        // -150 to 149 on each axis.
                        if (distance < 32.0f * 32.0f || CUtil.RandInterp(500) == 0 ||
                            mfPosX < 0.0f - 20.0f || mfPosX > 820.0f ||
                            mfPosY < 0.0f - 20.0f || mfPosY > 570.0f)
                        {
                            mfDestX = mfPosX + (float)(CUtil.Rand % 300 - 150);
                            mfDestY = mfPosY + (float)(CUtil.Rand % 300 - 150);
                        }
                        // Both angles face the destination, and mfVV switches to the slower
                        // random-walk speed.
                        mfQHArcTan_Radians = mfQArcTan_Radians =
                            (float)Math.Atan2((double)(mfDestY - mfPosY), (double)(mfDestX - mfPosX));
                        mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
                    }

                    // This runs after both the chase and walk branches, so crowding can override
                    // either heading.
                    if (this.FriendTargetExists())
                    {
                        distance = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) +
                            (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        if (distance < 16 * 16 && (miAliveCount % 50) < 8)
                        {
                            this.mfQArcTan_Radians = (float)Math.Atan2(
                                (double)(this.mpLockFriendRef.mfPosY - this.mfPosY),
                                (double)(this.mpLockFriendRef.mfPosX - this.mfPosX)) + 3.14f;
                        }
                    }
                }
            }
            else if (miUnitState == (int)UnitStates.UNIT_HUNGRY)
            {
                // The state counter advances only in the hungry state. The wander state never
                // increments it.
                IncrementUnitStateCount(fTimeInterp);
                if (mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
                {
                    // Leaving hunger resets both counters and the animation, so an eat or strike
                    // that was in progress is dropped.
                    miUnitState = (int)UnitStates.UNIT_WANDER;
                    ResetUnitStateCount();
                    miAnimState = (int)AnimStates.ANIM_IDLE;
                    ResetAnimStateCount();
                    mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
                }
                else if (this.FoodTargetExists())
                {
                    distance = (mfPosX - mpLockFoodRef.mfPosX) *
                        (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY);
                    mfQHArcTan_Radians = mfQArcTan_Radians =
                        (float)Math.Atan2((double)(mpLockFoodRef.mfPosY - mfPosY),
                                          (double)(mpLockFoodRef.mfPosX - mfPosX));
                    mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;

                    // The unit applies the same friend-avoidance turn as in wandering, so hungry
                    // units still spread out while chasing food.
                    if (FriendTargetExists()) {
                        float friendDistance = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) +
                            (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        if (friendDistance < 16 * 16 && (miAliveCount % 50) < 8) {
                            this.mfQArcTan_Radians = (float)Math.Atan2(
                                (double)(this.mpLockFriendRef.mfPosY - this.mfPosY),
                                (double)(this.mpLockFriendRef.mfPosX - this.mfPosX)) + 3.14f;
                        }
                    }
                    //食べるストップ。
                    if (distance < CharPara.mpParams[miUnitID].miEatDistance_Squared && FoodTargetExists()) {
                        // The unit stops moving once it is inside miEatDistance_Squared, which is
                        // compared with the squared distance.
                        mfVV = 0.0f;
                        // These four kinds are eaten gradually and enter state ANIM_ATTACK, which
                        // plays the eat table. Any other food kind is struck instead, through
                        // state ANIM_EAT and the attack table. The else branch repeats the
                        // distance check already made by the enclosing if.
                        if (mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_YASAI ||
                            mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_PRPR ||
                            mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_SHIKZEMI ||
                            mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_KAREI) {
                            if (miAnimState == (int)AnimStates.ANIM_IDLE)
                            {
                                miAnimState = (int)AnimStates.ANIM_ATTACK;
                                ResetAnimStateCount();
                                mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_EAT]);
                            }

                        }
                        else if ( distance < CharPara.mpParams[miUnitID].miEatDistance_Squared && miAnimState == (int)AnimStates.ANIM_IDLE)
                        {
                            miAnimState = (int)AnimStates.ANIM_EAT;
                            ResetAnimStateCount();
                            mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_ATTACK]);
                        }
                    }

                    if (miAnimState == (int)AnimStates.ANIM_ATTACK &&
                        miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
                    {
                        //やさいごに
                        miAnimState = 0;
                        mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
                        mfVV = 0.0f;
                        // Rewards apply only if the food is still in range when the timer ends.
                        // The food shrinks by 0.1, power rises by miEatHealAmt capped at
                        // mfPowerMax, and this unit grows by mfSizeIncrement capped at 1.0.
                        if (distance < CharPara.mpParams[miUnitID].miEatDistance_Squared)
                        {
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.eat02ex_sWAV, 1.0f, true);
                            mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;
                            mpLockFoodRef.mfSize -= 0.1f; //0.1 = YASAI_P
                            mpLockFoodRef.miTakingDamagedFlag = 1;
                            mpLockFoodRef.miTakingDamagedCount = 0;
                            if (this.mfPower > this.mfPowerMax)
                                this.mfPower = this.mfPowerMax;
                            this.mfSize += CharPara.mpParams[miUnitID].mfSizeIncrement;
                            if (this.mfSize > 1.0f)
                                this.mfSize = 1.0f;

                            // The particles match the strike particles, but they spawn at the
                            // food's position.
                            for (int k = 0; k < 3; ++k) {
                                CUnitEffect pE = new CUnitEffect((int)EUnitKindSub.KIND_ET_CATKFRAME, 1);
                                pE.miExistsFlag = 1;
                                pE.miUnitKind = (int)EUnitKind.KIND_EFFECT;
                                pE.miUnitKind2 = (int)EUnitKindSub.KIND_ET_CATKFRAME;
                                pE.mfSize = 1.0f;
                                pE.miAliveCount = 0;
                                pE.mfPosX = this.mpLockFoodRef.mfPosX;
                                pE.mfPosY = this.mpLockFoodRef.mfPosY;
                                pE.mfPosZ = 0;
                                pE.mfQArcTan_Radians = 0;
                                pE.mfVelX = (float)(CUtil.Rand % 100 - 50) / 20.0f;
                                pE.mfVelY = (float)(-(int)(CUtil.Rand % 100)) / 20.0f;
                                pE.mfQVArcTan_Radians = (float)(CUtil.Rand % 50 - 20) / 20.0f;
                                CUtil.mpEffectListRef.Add(pE);
                            }
                        }

                        //死亡チェック
                        if (this.mpLockFoodRef.mfSize <= 0)
                        {
                            this.mpLockFoodRef.miExistsFlag = 0;
                            CUtil.mpKindListLookup[this.mpLockFoodRef.miUnitKind].Remove(this.mpLockFoodRef);
                            this.mpLockFoodRef.Destroy();
                            this.mpLockFoodRef = null;
                            miLockFoodID = 1501;
                        }
                    }
                    // A struck food loses miAtkPow_Ground power once the timer reaches
                    // miAtkTime_Ground. This path gives no healing, so the clamp below only trims
                    // power that was already above the maximum.
                    if (miAnimState == (int)AnimStates.ANIM_EAT &&
                        miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                    {
                        //やさいごに
                        miAnimState = 0;
                        mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_IDLE]);
                        mfVV = 0.0f;
                        mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                        mpLockFoodRef.miTakingDamagedFlag = 1;
                        mpLockFoodRef.miTakingDamagedCount = 0;
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
                        if (this.mfPower > this.mfPowerMax)
                            this.mfPower = this.mfPowerMax;

                        for (int k = 0; k < 3; ++k) {
                            CUnitEffect pE = new CUnitEffect((int)EUnitKindSub.KIND_ET_CATKFRAME, 1);
                            pE.miExistsFlag = 1;
                            pE.miUnitKind = (int)EUnitKind.KIND_EFFECT;
                            pE.miUnitKind2 = (int)EUnitKindSub.KIND_ET_CATKFRAME;
                            pE.mfSize = 1.0f;
                            pE.miAliveCount = 0;
                            pE.mfPosX = this.mpLockFoodRef.mfPosX;
                            pE.mfPosY = this.mpLockFoodRef.mfPosY;
                            pE.mfPosZ = 0;
                            pE.mfQArcTan_Radians = 0;
                            pE.mfVelX = (float)(CUtil.Rand % 100 - 50) / 20.0f;
                            pE.mfVelY = (float)(-(int)(CUtil.Rand % 100)) / 20.0f;
                            pE.mfQVArcTan_Radians = (float)(CUtil.Rand % 50 - 20) / 20.0f;
                            CUtil.mpEffectListRef.Add(pE);
                        }
                    }
                }
                else
                {
                    // With no food locked, a hungry unit walks at random in the same way as a
                    // wandering unit, until the food scan finds a target.
                    distance = (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY);
                    if (distance < 32.0f * 32.0f || CUtil.RandInterp(500) == 0 ||
                        mfPosX < 0.0f - 20.0f || mfPosX > 820.0f ||
                        mfPosY < 0.0f - 20.0f || mfPosY > 570.0f)
                    {
                        mfDestX = mfPosX + (float)(CUtil.Rand % 300 - 150);
                        mfDestY = mfPosY + (float)(CUtil.Rand % 300 - 150);
                    }
                    mfQHArcTan_Radians = mfQArcTan_Radians =
                        (float)Math.Atan2((double)(mfDestY - mfPosY), (double)(mfDestX - mfPosX));
                    mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
                    if (FriendTargetExists()) {
                        distance = (mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) +
                            (mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY);
                        if (distance < 16 * 16 && (miAliveCount % 50) < 8) {
                            this.mfQArcTan_Radians = (float)Math.Atan2(
                                (double)(this.mpLockFriendRef.mfPosY - this.mfPosY),
                                (double)(this.mpLockFriendRef.mfPosX - this.mfPosX)) + 3.14f;
                        }
                    }
                }
            }
            // After 1000 counts of life, a roll is made against miBirthChance.
            if (miAliveCount > 1000) {
                CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance);
            }

            // Atan2 returns values from -π to π, and adding 6.28 wraps negatives into 0 to 2π. For
            // example, -1.0 becomes 5.28. Angles above π, which the +3.14 friend turn can produce,
            // are left as they are.
            if (mfQArcTan_Radians < 0)
                mfQArcTan_Radians += 6.28f;
            if (mfQHArcTan_Radians < 0)
                mfQHArcTan_Radians += 6.28f;
            // Movement is heading × mfVV × fTimeInterp. For example, with angle 0, mfVV 2 and
            // fTimeInterp 1, X grows by 2. mfVV is 0 while eating, so the unit stands still.
            mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
            mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;
            // The constructor sets miUnitKind to KIND_KOBOREGUCHI, so for units built here mfAni
            // steps by a fixed 0.1 per call instead of following speed.
            if (miUnitKind == (int)EUnitKind.KIND_KAREI || this.miUnitKind == (int)EUnitKind.KIND_KOBOREGUCHI)
            {
                mfAni += 0.1f;
            }
            else
            {
                mfAni += mfVV;
            }
            this.UpdateCommon(fTimeInterp);
            CullQuad();
        }
        /// <summary>
        /// 状況によって飛び飛びでアニメーションを更新する
        /// </summary>
        /// <param name="fTimeInterp">時間</param>
        public override void UpdateAnimation(float fTimeInterp)
        {
            // miEnumState indexes mirgAnimHacks whenever it is not -1, so it must stay within 0 to
            // miNumAnimations - 1.
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
            }
            else
            {
                if (mirgAnimHacks[miEnumState] == 1)
                {
                    // Mode 1 advances the animation in proportion to speed, so a stopped unit's
                    // animation freezes.
                    mpAnimState.Update(mfVV * fTimeInterp);
                }
                else if (mirgAnimHacks[miEnumState] == 2)
                {
                    // Mode 2 lets the animation run only during the last stretch before
                    // miEatSpeed, so it ends as the timer does. For example, with miEatSpeed 60
                    // and a total time of 28, frames advance once the count passes 32.
                    if (miAnimState_Count > CharPara.mpParams[miUnitID].miEatSpeed - mpAnimState.GetTotalAnimationTime())
                    {
                        mpAnimState.Update(fTimeInterp);
                    }
                }
                else
                {
                    mpAnimState.Update(fTimeInterp);
                }
            }
        }
    }
}
