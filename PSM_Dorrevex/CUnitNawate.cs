/*
 * Runs a unit (kind 41) through two states: in state 0 it wanders or engages an enemy, backing off
 * while its attack plays and firing a projectile at targets of kinds 100 to 119 whose z is below
 * -5. In state 1, entered when power falls below a hunger limit, it chases locked food and bites
 * or strikes it until power passes an end limit. A negative power turns it into a CUnitKare.
 * LoadAnimations must run first, since instances read its shared animation, timing-mode and
 * eat-kind lists. Update sets miAnimState and miEnumState together, and UpdateAnimation uses
 * miEnumState to pick the animation pace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitNawate : CUnitBase
	{
		public enum AnimStates
		{
			ANIM_IDLE,
			ANIM_ATTACK,
			ANIM_EAT,
			ANIM_SEED,
			ANIM_DIE,
		};

		/// <summary>
		/// Timing modes stored per animation slot in mirgAnimHacks and read by UpdateAnimation; no
		/// branch there handles modes 3 and 4, so a slot set to them would not advance.
		/// </summary>
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,
			ADVANCE_BY_CUSTOM,
			ADVANCE_BY_ONE_EATSPEED,
			ADVANCE_BY_ONE_ATKSPEED_G,
			ADVANCE_BY_ONE_ATKSPEED_A,
		};
	
		//これを食べる
		static public List < int >	mpSharedEatList;
		static public List < int >	mpSharedTekiList;

		/// <summary>
		/// Indexed by AnimStates value; LoadAnimations sets idle to 1, attack and eat to 2, and
		/// leaves seed and die at 0.
		/// </summary>
		static public int[]									mirgAnimHacks;
		static public int miNumAnimations;
		static public Pyg_SpriteAnimation[] pAnimTables;
		
		/// <summary>
		/// Starts in the idle animation with miEnumState set to match, because UpdateAnimation uses
		/// that value as an index.
		/// </summary>
		public CUnitNawate ( int unitID, float posx, float posy )
		{
			miUnitKind = 41;
			miUnitID = unitID;
			this.mpRefSprite[ 0 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ miUnitID ].msSpriteName1 );
			this.mpRefSprite[ 1 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ miUnitID ].msSpriteName2 );
			mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );
			miEnumState				= (int)AnimStates.ANIM_IDLE;

			this.mfPowerMax = CharPara.mpParams[ miUnitID ].miPowerMax;
			this.mfPower    = CharPara.mpParams[ miUnitID ].miPowerStart;
			this.mfSize = 0.6f;
			
			miAliveCount			= 0;
	
			this.miDestWidth  = this.mpRefSprite[ 0 ].GetTileWidth ( 0 );
			this.miDestHeight = this.mpRefSprite[ 0 ].GetTileHeight ( 0 );
			
			this.mfPosX = posx;
			this.mfPosY = posy;
			
			// Every instance holds the same list object, so a change to mpSharedEatList affects
			// all of them; it is null if LoadAnimations has not run.
			mpEatList = mpSharedEatList;
		}
		
		
		
		/// <summary>
		/// Rebuilds the shared eat list, an empty enemy-kind list, the animation table and its
		/// timing modes; calling it again leaves existing instances holding the old eat list.
		/// </summary>
		public static void LoadAnimations ()
		{
			CUnitNawate.mpSharedEatList = new List< int > ();
			CUnitNawate.mpSharedEatList.Add ( 31 );
			CUnitNawate.mpSharedEatList.Add ( 30 );
			CUnitNawate.mpSharedEatList.Add ( 35 );
			CUnitNawate.mpSharedEatList.Add ( 60 );
			
			CUnitNawate.mpSharedTekiList = new List< int > ();
			
			miNumAnimations = Enum.GetNames ( typeof( AnimStates ) ).Length;
			pAnimTables = new Pyg_SpriteAnimation[ miNumAnimations ];
			mirgAnimHacks = new int[ miNumAnimations ]; for ( int i = 0; i < miNumAnimations; i++ ) { mirgAnimHacks[ i ] = 0; }

			float fTime;
			fTime = 4.0f;
			// The later assignment wins, so idle and seed frames last 1.0 each.
			fTime = 1.0f;
			
			//共通
			//待機
			Pyg_SpriteAnimation anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 0, 0, fTime );
			anim0.AddFrame ( 0, 1, 0, fTime );
			anim0.AddFrame ( 0, 2, 0, fTime );
			anim0.AddFrame ( 0, 3, 0, fTime );
			anim0.AddFrame ( 0, 4, 0, fTime );
			anim0.AddFrame ( 0, 5, 0, fTime );
			anim0.mbLoopAnim = true;
			pAnimTables[ 0 ] = anim0;
			// Idle loops and uses ADVANCE_BY_CUSTOM, so its frames play at a tenth of the normal
			// rate.
			mirgAnimHacks[ 0 ] = 1;

			//エサ攻撃（泳ぐ
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 4, 3, fTime );	//5
			pAnimTables[ 3 ] = anim0;

			//地上
			fTime = 4.0f;
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 0, 1, fTime );	//0
			anim0.AddFrame ( 0, 1, 1, fTime );	//1
			anim0.AddFrame ( 0, 1, 1, fTime );	//1
			anim0.AddFrame ( 0, 2, 1, fTime );	//2
			anim0.AddFrame ( 0, 2, 1, fTime );	//2
			anim0.AddFrame ( 0, 3, 1, fTime );	//3
			anim0.AddFrame ( 0, 3, 1, fTime );	//3
			// Slot 2 is ANIM_EAT: seven frames of 4.0 with tiles 1 to 3 each shown twice, paced by
			// the eat timer in UpdateAnimation.
			pAnimTables[ 2 ] = anim0;
			mirgAnimHacks[ 2 ] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			
			fTime = 4.0f;
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 0, 2, fTime );	//0
			anim0.AddFrame ( 0, 1, 2, fTime );	//1
			anim0.AddFrame ( 0, 1, 2, fTime );	//1
			anim0.AddFrame ( 0, 2, 2, fTime );	//2
			anim0.AddFrame ( 0, 2, 2, fTime );	//2
			anim0.AddFrame ( 0, 3, 2, fTime );	//3
			anim0.AddFrame ( 0, 3, 2, fTime );	//3
			// Slot 1 is ANIM_ATTACK, the same layout with third argument 2, also paced by the eat
			// timer.
			pAnimTables[ 1 ] = anim0;
			mirgAnimHacks[ 1 ] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

			//死亡
			fTime = 6.0f;
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 0, 3, fTime );
			anim0.AddFrame ( 0, 1, 3, fTime );
			anim0.AddFrame ( 0, 2, 3, fTime );
			anim0.AddFrame ( 0, 3, 3, fTime );
			pAnimTables[ 4 ] = anim0;

		}

		/// <summary>
		/// Per frame: drain, death check, growth, scans, state logic, angle wrap, movement, then
		/// UpdateCommon and CullQuad.
		/// </summary>
		public override void Update ( float fTimeInterp )
		{
			if ( CUtil.RandInterp ( CharPara.mpParams[ miUnitID ].miMoriUpChance ) == 0 ) {	//もりの敵勢力UP	
				CSaveData.MoriPow++;
			}
			
			if ( AliveCountModulus( CharPara.mpParams[ miUnitID ].miPowerDownInterval ) ) {
				mfPower--;
			}

			// Death returns early, so the dying unit is neither moved nor passed to UpdateCommon
			// or CullQuad.
			if ( mfPower < 0 ) {
				mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_DIE ] );	
				miEnumState				= (int)AnimStates.ANIM_DIE;

				CUnitKare local_kare = new CUnitKare ( this );
				CUtil.mpKareListRef.Add ( local_kare );
			
				miExistsFlag = 0;
				Destroy();
				CUtil.mpNawateListRef.Remove ( this );

				return;
			}

			if ( AliveCountModulus ( 60 ) ) {
				mfSize = System.Math.Min ( mfSize + CharPara.mpParams[ miUnitID ].mfSizeIncrement, 1.0f );	//サイズも上げていく
			}
		
		
		
			//味方ターゲットの割り当て
			float fFoundFriendDist;
			
			// The friend lock refreshes only on a random hit or when mfAliveCount is 0; later uses
			// go through FriendTargetExists first.
			if ( CUtil.RandInterp ( 100 ) == 0 || mfAliveCount == 0 ) {
				FriendScan_SameType ( out mpLockFriendRef, out fFoundFriendDist );
			}

			// Food and enemy locks refresh every frame, before the state logic reads them.
			FoodScan_Type1();	//自分の仲間の昇順、自分の仲間で取り合いが起こるから
			TekiScan_Type1();	//存在しようがしまいが最新の情報にする
		

			// State 0 is normal; state 1 is the food-seeking mode, entered below
			// miHungerStartLimit and left above miHungerEndLimit.
			if ( miUnitState == 0 ) {
				//通常

				if ( mfPower < CharPara.mpParams[ miUnitID ].miHungerStartLimit ) {//空腹判定	
					// Entering hunger cancels any attack in progress and returns to idle.
					miUnitState = 1;
					ResetUnitStateCount();
					
					miAnimState = 0;
					ResetAnimStateCount();
					mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );		
					miEnumState				= (int)AnimStates.ANIM_IDLE;
				}
				else {
					//敵判定
					float fTargetDist;
					fTargetDist = 9999f;
					fTargetDist = TekiDetect();

					// An attack already started (miAnimState 2) keeps this branch running even
					// after the target leaves range or disappears.
					if ( miAnimState == 2 || ( fTargetDist < CharPara.mpParams[ miUnitID ].miEnemySearchRange && TekiTargetExists () ) ) {
						//通常攻撃はテキに近づくだけでも発動する
						mfVV = CharPara.mpParams[ miUnitID ].mfChaseEnemyVV;

						// A new attack starts only from idle, within 300 of the target, when
						// AliveCountModulus reports true for miAtkTime_Air.
						if ( miAnimState == 0 && fTargetDist < 300f ) {
							if ( AliveCountModulus ( CharPara.mpParams[ miUnitID ].miAtkTime_Air ) ) {
								miAnimState = 2;
								ResetAnimStateCount();

								mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_ATTACK ] );	
								miEnumState				= (int)AnimStates.ANIM_ATTACK;
							}
						}
						
						// During the attack the unit moves backward at a third of its chase speed,
						// e.g. 1.5 gives -0.5, and returns to idle once miAnimState_Count passes
						// 40.
						if ( miAnimState == 2 ) {
							//射撃チャージに入ったらさっと逃げる or のけ反る
							mfVV = -CharPara.mpParams[ miUnitID ].mfChaseEnemyVV / 3f;

							if ( miAnimState_Count	> 40 ) {	//数フレーム経ったら通常状態へ
								miAnimState = 0;
								ResetAnimStateCount();
							
								mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );			
								miEnumState				= (int)AnimStates.ANIM_IDLE;
							}
							
							
							if ( TekiTargetExists () ) {
								// A shot fires only on the frame the animation count crosses 35,
								// which ties it to that point in the attack.
								if ( mpLockTekiRef.miUnitKind >= 100 && mpLockTekiRef.miUnitKind < 120 ) {
									if ( mpLockTekiRef.mfPosZ < -5f ) {
										if ( mfPrevAnimState_Count <= 35 && mfAnimState_Count	>= 35 ) {
						
											CUnitTama local_tamaA = null; 
						
											// Unit IDs 34 to 37 pick projectile variants 5 to 8.
											if ( miUnitID == 34 ) {
												local_tamaA = new CUnitTama ( 296, 5 );
											}
											else if ( miUnitID == 35 ) {
												local_tamaA = new CUnitTama ( 296, 6 );
											}
											else if ( miUnitID == 36 ) {
												local_tamaA = new CUnitTama ( 296, 7 );
											}
											else if ( miUnitID == 37 ) {
												local_tamaA = new CUnitTama ( 296, 8 );
											}
											
											Pyg_SoundManager.mpInstance.PlaySound ( CSoundEffects.pyoro16_sWAV, 1.0f, true );
											
											local_tamaA.miExistsFlag = 1;
											local_tamaA.miUnitKind	= 121;
											local_tamaA.miUnitKind2	= 296;
											local_tamaA.miUnitID	= miUnitID;
											local_tamaA.miLockEnemyID = miLockEnemyID;
											local_tamaA.mfSize		= 1f;
											local_tamaA.miAliveCount = 0;
											// The projectile starts 20 above the unit and 10
											// further along negative z, sharing its lock and
											// facing.
											local_tamaA.mfPosX = mfPosX;
											local_tamaA.mfPosY = mfPosY - 20;
											local_tamaA.mfPosZ = mfPosZ - 10f;

											local_tamaA.mfQArcTan_Radians	= mfQArcTan_Radians;
											// Speed 3 along the facing angle, e.g. facing 0 gives
											// (3, 0), with a z velocity of -1.
											local_tamaA.mfVelX = (float)System.Math.Cos ( mfQArcTan_Radians ) * 3;
											local_tamaA.mfVelY = (float)System.Math.Sin ( mfQArcTan_Radians ) * 3;
											local_tamaA.mfVelZ = -1f;

											local_tamaA.mfQVArcTan_Radians	= 0f;
											local_tamaA.mpLockTekiRef = mpLockTekiRef;
											
											CUtil.mpTamaListRef.Add ( local_tamaA );
										}
									}
								}
							}
						}
						
						
					}
					else {
						//敵のいる時とは違って、視覚畑の先端はうろうろしない
						float DestDistance;

						DestDistance  = ( mfPosX - mfDestX ) * ( mfPosX - mfDestX ) + ( mfPosY - mfDestY ) * ( mfPosY - mfDestY );
						// Picks a new destination within 150 px on each axis when within 32 px of
						// the old one, on a random hit, or when outside -20 to 820 horizontally or
						// -20 to 570 vertically.
						if ( DestDistance < 32 * 32 || CUtil.RandInterp ( 500 ) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570 ) {	//目的地を決める
							mfDestX = mfPosX + CUtil.Rand % 300 - 150;
							mfDestY = mfPosY + CUtil.Rand % 300 - 150;
						}
							
						mfQHArcTan_Radians = mfQArcTan_Radians
							= (float)System.Math.Atan2 ( mfDestY - mfPosY, mfDestX - mfPosX );	//進行方向厳守	
						mfVV = CharPara.mpParams[ miUnitID ].mfRandomWalkVV;	//速さも進行方向	
					}
					
					
					if ( FriendTargetExists () ) {
						float local_dist;
						local_dist  = ( mfPosX - mpLockFriendRef.mfPosX ) * ( mfPosX - mpLockFriendRef.mfPosX ) + ( mfPosY - mpLockFriendRef.mfPosY ) * ( mfPosY - mpLockFriendRef.mfPosY );
						// With a friend within 16 px, the unit turns about opposite to it during 8
						// of every 50 counts of miAliveCount; only the movement angle flips.
						if ( local_dist < 16 * 16 && ( miAliveCount % 50 ) < 8 ) {	//友達が近くにいたら逃げる
							mfQArcTan_Radians = (float)System.Math.Atan2 ( mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX ) + 3.14f;
						}
					}
					
				}

			} 
			
			// Also runs in the same frame that state 0 switched into it, because this check comes
			// after state 0's block.
			if ( miUnitState == 1 ) {
				//エサを受け付けるモード
				
				IncrementUnitStateCount ( fTimeInterp );

				if ( mfPower > CharPara.mpParams[ miUnitID ].miHungerEndLimit ) {//空腹に戻る	
					miUnitState = 0;
					ResetUnitStateCount();
				
					miAnimState = 0;
					ResetAnimStateCount();
					mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );		
					miEnumState				= (int)AnimStates.ANIM_IDLE;
				}
				else {
					if ( FoodTargetExists () ) {

						float DestDistance;
						DestDistance  = ( mfPosX - mpLockFoodRef.mfPosX ) * ( mfPosX - mpLockFoodRef.mfPosX ) + ( mfPosY - mpLockFoodRef.mfPosY ) * ( mfPosY - mpLockFoodRef.mfPosY );
						mfQHArcTan_Radians = mfQArcTan_Radians
							= (float)System.Math.Atan2 ( mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX );	//ほしいものがある方向へ
						mfVV = CharPara.mpParams[ miUnitID ].mfChaseFoodVV;	//はさーず

						if ( FriendTargetExists () ) {
							float local_dist;
							local_dist  = ( mfPosX - mpLockFriendRef.mfPosX ) * ( mfPosX - mpLockFriendRef.mfPosX ) + ( mfPosY - mpLockFriendRef.mfPosY ) * ( mfPosY - mpLockFriendRef.mfPosY );
							if ( local_dist < 16 * 16 && ( miAliveCount % 50 ) < 8 ) {	//友達が近くにいたら逃げる
								mfQArcTan_Radians = (float)System.Math.Atan2 ( mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX ) + 3.14f;
							}
						}

						// Inside eat range the unit stops; miEatDistance_Squared is compared
						// against a squared distance.
						if ( DestDistance < CharPara.mpParams[ miUnitID ].miEatDistance_Squared && FoodTargetExists () ) {
							mfVV = 0.0f;
							
							// Kinds 40, 60, 42 and 41 are bitten with the eat animation; any other
							// food is struck with the attack animation.
							if ( mpLockFoodRef.miUnitKind == 40 || mpLockFoodRef.miUnitKind == 60 
								|| mpLockFoodRef.miUnitKind == 42 || mpLockFoodRef.miUnitKind == 41 ) {
								if ( miAnimState == 0 ) {
									miAnimState = 1;
									ResetAnimStateCount();
									
									mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_EAT ] );		
									miEnumState				= (int)AnimStates.ANIM_EAT;
								}
							}
							else {
								if ( DestDistance < CharPara.mpParams[ miUnitID ].miEatDistance_Squared && miAnimState == 0 ) {	//退いて攻撃ん
									miAnimState = 2;
									ResetAnimStateCount();
									
									mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_ATTACK ] );	
									miEnumState				= (int)AnimStates.ANIM_ATTACK;
								}
							}
						}
							
						//遅い攻撃
						if ( miAnimState == 1 && miAnimState_Count	>= CharPara.mpParams[ miUnitID ].miEatSpeed ) {
							// A bite completes once miAnimState_Count reaches miEatSpeed; heal,
							// shrink and growth apply only if the food is still in range.
							miAnimState = 0;	
							mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );
							miEnumState				= (int)AnimStates.ANIM_IDLE;
							mfVV = 0.0f;
							
							
							if ( DestDistance < CharPara.mpParams[ miUnitID ].miEatDistance_Squared ) {
								Pyg_SoundManager.mpInstance.PlaySound ( CSoundEffects.eat02ex_sWAV, 1.0f, true );

								mfPower += CharPara.mpParams[ miUnitID ].miEatHealAmt; 
								// Each bite removes 0.1 of the food's size and resets its
								// taking-damage count.
								mpLockFoodRef.mfSize -= 0.1f;
								mpLockFoodRef.miTakingDamagedFlag = 1;
								mpLockFoodRef.miTakingDamagedCount = 0;

								
								// Power is clamped to mfPowerMax after healing, and size to 1.0
								// after growth.
								if ( mfPower > mfPowerMax ) {
									mfPower = mfPowerMax;
								}
								
								//成長
								mfSize += CharPara.mpParams[ miUnitID ].mfSizeIncrement; 
								if ( mfSize > 1f ) {
									mfSize = 1f;
								}
								
								
								//相手エフェクトだしとこ
								//かみかみほめー
								for ( int local_i = 0; local_i < 3; local_i++ ) {
									//ミスかブルーりーフ
									CUnitEffect local_unit_effectA = new CUnitEffect ( 291, 1 );
									local_unit_effectA.miExistsFlag = 1;
									local_unit_effectA.miUnitKind	= 80;
									local_unit_effectA.miUnitKind2	= 291;
									local_unit_effectA.mfSize		= 1f;
									local_unit_effectA.miAliveCount = 0;
									local_unit_effectA.mfPosX = mpLockFoodRef.mfPosX;
									local_unit_effectA.mfPosY = mpLockFoodRef.mfPosY; 
									local_unit_effectA.mfPosZ = 0f;

									local_unit_effectA.mfQArcTan_Radians	= 0.0f;
									// Each of three pieces gets a random sideways speed, an upward
									// speed and a spin; e.g. a remainder of 90 gives (90 - 50) /
									// 20 = 2.0 sideways.
									local_unit_effectA.mfVelX = ( CUtil.Rand % 100 - 50 ) / 20f;
									local_unit_effectA.mfVelY = - ( CUtil.Rand % 100 ) / 20f;
									local_unit_effectA.mfQVArcTan_Radians	= ( CUtil.Rand % 50 - 20 ) / 20f;
									CUtil.mpEffectListRef.Add ( local_unit_effectA );
								}
							}
							
						
							// Food whose size reached zero is removed from the per-kind list for
							// its miUnitKind, destroyed and unlocked; this runs on every completed
							// bite, even one made out of range.
							if ( mpLockFoodRef.mfSize <= 0 ) {
								//死んだら何か出す
								mpLockFoodRef.miExistsFlag = 0;
								CUtil.mpKindListLookup[ mpLockFoodRef.miUnitKind ].Remove ( mpLockFoodRef );
								mpLockFoodRef.Destroy();
								mpLockFoodRef = null;
								miLockFoodID = 1501;
							}
						}
						
						//攻撃゛
						if ( miAnimState == 2 && miAnimState_Count >= CharPara.mpParams[ miUnitID ].miAtkTime_Ground ) {			
							//エサの防御、どーん
							miAnimState = 0;	
							// A strike completes after miAtkTime_Ground counts and subtracts
							// miAtkPow_Ground from the food's power rather than its size.
							mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_IDLE ] );		
							
							miEnumState				= (int)AnimStates.ANIM_IDLE;
							mfVV = 0.0f;
							
							mpLockFoodRef.mfPower -= CharPara.mpParams[ miUnitID ].miAtkPow_Ground;
							mpLockFoodRef.miTakingDamagedFlag = 1;
							mpLockFoodRef.miTakingDamagedCount = 0;
							
							Pyg_SoundManager.mpInstance.PlaySound ( CSoundEffects.hit40_b_sWAV, 1.0f, true );
								
							if ( mfPower > mfPowerMax ) {
								mfPower = mfPowerMax;
							}
								

							//相手エフェクトだしとこ
							//かみかみほめー
							for ( int local_i = 0; local_i < 3; local_i++ ) {
								//ミスかブルーりーフ
								CUnitEffect local_unit_effect = new CUnitEffect ( 291, 1 );
								local_unit_effect.miExistsFlag = 1;
								local_unit_effect.miUnitKind	= 80;
								local_unit_effect.miUnitKind2	= 291;
								local_unit_effect.mfSize		= 1f;
								local_unit_effect.miAliveCount = 0;
								local_unit_effect.mfPosX = mpLockFoodRef.mfPosX;
								local_unit_effect.mfPosY = mpLockFoodRef.mfPosY; 
								local_unit_effect.mfPosZ = 0f;

								local_unit_effect.mfQArcTan_Radians	= 0.0f;
								local_unit_effect.mfVelX = ( CUtil.Rand % 100 - 50 ) / 20f;
								local_unit_effect.mfVelY = - ( CUtil.Rand % 100 ) / 20f;
								local_unit_effect.mfQVArcTan_Radians	= ( CUtil.Rand % 50 - 20 ) / 20f;
								CUtil.mpEffectListRef.Add ( local_unit_effect );
							}
						}

					}
					else {
					
						float DestDistance;

						DestDistance  = ( mfPosX - mfDestX ) * ( mfPosX - mfDestX ) + ( mfPosY - mfDestY ) * ( mfPosY - mfDestY );
						// Without food the hungry unit wanders just as in state 0.
						if ( DestDistance < 32 * 32 || CUtil.RandInterp ( 500 ) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570 ) {	//目的地を決める
							mfDestX = mfPosX + CUtil.Rand % 300 - 150;
							mfDestY = mfPosY + CUtil.Rand % 300 - 150;
						}
								
						mfQHArcTan_Radians = mfQArcTan_Radians
							= (float)System.Math.Atan2 ( mfDestY - mfPosY, mfDestX - mfPosX );	//進行方向厳守	
	
						mfVV = CharPara.mpParams[ miUnitID ].mfRandomWalkVV;	//速さも進行方向	
					
						if ( FriendTargetExists () ) {
							float local_dist;
							local_dist  = ( mfPosX - mpLockFriendRef.mfPosX ) * ( mfPosX - mpLockFriendRef.mfPosX ) + ( mfPosY - mpLockFriendRef.mfPosY ) * ( mfPosY - mpLockFriendRef.mfPosY );
							if ( local_dist < 16 * 16 && ( miAliveCount % 50 ) < 8 ) {	//友達が近くにいたら逃げる
								mfQArcTan_Radians = (float)System.Math.Atan2 ( mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX ) + 3.14f;
							}
						}
					}
				}
			}
			
			//とりあえずシード
			if ( miAliveCount > 1000 ) {
				if ( CUtil.RandInterp ( CharPara.mpParams[ miUnitID ].miBirthChance ) == 0 ) {
				}
			}
		


			//き、キるーぷうぜぇぇ
			if ( mfQArcTan_Radians < 0 ) { mfQArcTan_Radians += 6.28f; }
			// Atan2 gives angles down to about -3.14, so one addition of 6.28 makes them
			// non-negative; the friend turn's +3.14 can exceed 6.28 and is left as is.
			if ( mfQHArcTan_Radians < 0 ) { mfQHArcTan_Radians += 6.28f; }
			
			// Moves along mfQArcTan_Radians by mfVV per time unit; e.g. facing 0 with mfVV 2 and
			// fTimeInterp 1 adds 2 to x, and a negative mfVV moves the unit backward.
			mfPosX += (float)System.Math.Cos ( mfQArcTan_Radians ) * mfVV * fTimeInterp;
			mfPosY += (float)System.Math.Sin ( mfQArcTan_Radians ) * mfVV * fTimeInterp;

			//共通部分
			if ( miUnitKind == 41 || miUnitKind == 44 ) {
				// Kinds 41 and 44 advance mfAni by 0.1 each update; other kinds advance it by the
				// current speed.
				mfAni += 0.1f;	//毎フレ進める
			}
			else {
				mfAni += mfVV;	//とびとび
			}

			UpdateCommon ( fTimeInterp );
			CullQuad();
		}

		/// <summary>
		/// Picks the animation pace from the timing mode of the slot named by miEnumState, which
		/// must be -1 or a valid AnimStates index.
		/// </summary>
		public override void UpdateAnimation ( float fTimeInterp )
		{
			if ( miEnumState == -1 ) {
				mpAnimState.Update ( fTimeInterp );
				return;
			}
			
			if ( mirgAnimHacks[ miEnumState ] == (int)AnimationTypes.ADVANCE_BY_ONE ) {
				mpAnimState.Update ( fTimeInterp );
				return;
			}

			// Custom mode plays at a tenth of the normal rate.
			if ( mirgAnimHacks[ miEnumState ] == (int)AnimationTypes.ADVANCE_BY_CUSTOM ) {
				mpAnimState.Update ( 0.1f * fTimeInterp );
				return;
			}

			if ( mirgAnimHacks[ miEnumState ] == (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED ) {
				// Eat-paced animations hold still until miAnimState_Count exceeds miEatSpeed minus
				// the total animation time; e.g. an eat speed of 40 and a total of 28 start
				// playback after count 12.
				if ( miAnimState_Count > ( CharPara.mpParams[ miUnitID ].miEatSpeed - mpAnimState.GetTotalAnimationTime () ) ) {
					mpAnimState.Update ( fTimeInterp );
				}
				return;
			}
		}
	};
} 
