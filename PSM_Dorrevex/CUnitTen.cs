/*
 * Drives one kind of roaming creature unit. LoadAnimations fills static per-direction animation
 * tables and the shared mpSharedEatList/mpSharedTekiList, and the constructor reads both, so it
 * must run before any CUnitTen is built. Each Update drains power and turns the unit into a
 * CUnitShitai once power falls below zero. Otherwise Update runs a two-state machine: WANDER roams
 * to random destinations or chases, and HUNGRY heads for locked food and eats or attacks it. After
 * that the unit may lay an egg, moves along its movement angle, and picks one of four directional
 * frames from its facing angle.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;

namespace PSM_Dorrevex
{
	public class CUnitTen : CUnitBase
	{
		#region Common Members
		
		/// <summary>
		/// Count of AnimStates values, which sizes both pAnimTables and mirgAnimHacks.
		/// </summary>
		public static int miNumAnimations;
		public static Pyg_SpriteAnimation[] pAnimTables;
		/// <summary>
		/// A per-state flag. A value of 1 makes UpdateAnimation advance by mfVV*fTimeInterp, so the
		/// cycle follows movement speed; 0 advances by plain time.
		/// </summary>
		static public int[] mirgAnimHacks;
		#endregion
		
		/// <summary>
		/// Values come in groups of four directions in UL, UR, DR, DL order, so a group's first
		/// value plus a 0..3 direction index picks the entry. DIE_LEFT, DIE_RIGHT and TAMAGO are
		/// 16, 17 and 18, which match the literal indices used in LoadAnimations.
		/// </summary>
		public enum AnimStates
		{	
			ANIM_WALK_UL,
			ANIM_WALK_UR,
			ANIM_WALK_DR,
			ANIM_WALK_DL,
			ANIM_RUN_UL,
			ANIM_RUN_UR,
			ANIM_RUN_DR,
			ANIM_RUN_DL,
			ANIM_ATTACK_UL,
			ANIM_ATTACK_UR,
			ANIM_ATTACK_DR,
			ANIM_ATTACK_DL,
			ANIM_EAT_UL,
			ANIM_EAT_UR,
			ANIM_EAT_DR,
			ANIM_EAT_DL,
			ANIM_DIE_LEFT,				
			ANIM_DIE_RIGHT,
			ANIM_TAMAGO
		}
		
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,			
			ADVANCE_BY_CUSTOM
		}

		/// <summary>
		/// Every CUnitTen is handed these same list objects by reference in its constructor. They
		/// stay null until LoadAnimations runs.
		/// </summary>
		static public List<int>   mpSharedEatList  = null;
		static public List<int>   mpSharedTekiList = null;
		
		public CUnitTen(int unitID, float posx, float posy)
		{
			miUnitKind = CDefines.TEN;
			miUnitID = unitID;
			
			// Reads settings from CharPara by unitID and uses pAnimTables, so LoadAnimations must
			// already have run.
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);
			
			miEnumState = (int)AnimStates.ANIM_WALK_UL;
			mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
			
			mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
			mfPower = CharPara.mpParams[miUnitID].miPowerStart;
			mfSize = CharPara.mpParams[miUnitID].mfSizeInitial;
			miAliveCount = 0;
			
			// Draw size is taken from tile 0 of the first sprite.
			miDestWidth = mpRefSprite[0].GetTileWidth(0);
			miDestHeight = mpRefSprite[0].GetTileHeight(0);
			
			mfPosX = posx;
			mfPosY = posy;
			// The first destination is Rand%300-150 from the spawn point on each axis, which is
			// -150..149 when Rand is non-negative.
			mfDestX = mfPosX+CUtil.Rand%300-150;
			mfDestY = mfPosY+CUtil.Rand%300-150;
			
			mpEatList = mpSharedEatList;
			mpTekiList = mpSharedTekiList;
		}
		
		static public void LoadAnimations()
		{
			
			mpSharedEatList = new List<int>();
			mpSharedEatList.Add( 40 ); //shokubutsu
			
			mpSharedTekiList = new List<int>();	//は、無い。
			
			miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
			
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			mirgAnimHacks = new int[miNumAnimations];
			for (int i = 0; i<miNumAnimations; i++)
			{
				mirgAnimHacks[i] = 0;
			}
			
			#region Walking Left Animation Setup
			float fSpeed = 4.0f;
			fSpeed = 1.0f;
			Pyg_SpriteAnimation tAnim;
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex( 0 );			
			tAnim.AddFrame(0,0,0,fSpeed);	
			tAnim.AddFrame(0,1,0,fSpeed);
			tAnim.AddFrame(0,2,0,fSpeed);	
			tAnim.AddFrame(0,3,0,fSpeed);	
			tAnim.AddFrame(0,4,0,fSpeed);
			tAnim.AddFrame(0,5,0,fSpeed);
			tAnim.mbLoopAnim = true;
			// One animation object serves WALK, RUN, EAT and ATTACK for this direction, so those
			// states differ only in the state machine, not in their frames. Each of these states
			// is marked in mirgAnimHacks as speed-driven.
			pAnimTables[(int)AnimStates.ANIM_WALK_UL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL]=1;
			pAnimTables[(int)AnimStates.ANIM_RUN_UL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_RUN_UL]=1;
			pAnimTables[(int)AnimStates.ANIM_EAT_UL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL]=1;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL]=1;
			#endregion
			
			#region Walking Right Animation Setup
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex( 0 );				
			// Flipped frames from the same row give the mirrored direction.
			tAnim.AddFrameFlipped(0,0,0,fSpeed);	
			tAnim.AddFrameFlipped(0,1,0,fSpeed);
			tAnim.AddFrameFlipped(0,2,0,fSpeed);
			tAnim.AddFrameFlipped(0,3,0,fSpeed);
			tAnim.AddFrameFlipped(0,4,0,fSpeed);
			tAnim.AddFrameFlipped(0,5,0,fSpeed);
			tAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_UR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR]=1;
			pAnimTables[(int)AnimStates.ANIM_RUN_UR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_RUN_UR]=1;
			pAnimTables[(int)AnimStates.ANIM_EAT_UR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR]=1;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR]=1;
			#endregion
			
			#region Walking Down Animation Setup
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex( 0 );			
			tAnim.AddFrame(0,0,1,fSpeed);	
			tAnim.AddFrame(0,1,1,fSpeed);
			tAnim.AddFrame(0,2,1,fSpeed);	
			tAnim.AddFrame(0,3,1,fSpeed);	
			tAnim.AddFrame(0,4,1,fSpeed);
			tAnim.AddFrame(0,5,1,fSpeed);
			tAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR]=1;
			pAnimTables[(int)AnimStates.ANIM_RUN_DR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_RUN_DR]=1;
			pAnimTables[(int)AnimStates.ANIM_EAT_DR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR]=1;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR]=1;
			#endregion
			
			#region Walking Up Animation Setup
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex( 0 );			
			tAnim.AddFrameFlipped(0,0,1,fSpeed);
			tAnim.AddFrameFlipped(0,1,1,fSpeed);
			tAnim.AddFrameFlipped(0,2,1,fSpeed);
			tAnim.AddFrameFlipped(0,3,1,fSpeed);
			tAnim.AddFrameFlipped(0,4,1,fSpeed);
			tAnim.AddFrameFlipped(0,5,1,fSpeed);
			tAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DL] = tAnim; mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL]=1;
			pAnimTables[(int)AnimStates.ANIM_RUN_DL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_RUN_DL]=1;
			pAnimTables[(int)AnimStates.ANIM_EAT_DL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL]=1;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = tAnim;mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL]=1;
			#endregion
			
			#region Setup Tamago
			// TAMAGO is a single frame. Its mirgAnimHacks entry stays 0, so it advances by time.
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex(0);
			tAnim.AddFrame(0,0,3,fSpeed);
			pAnimTables[18] = tAnim;
			#endregion
			
			#region Setup Death Animations
			// The death animations use speed 6.0. Index 17 (DIE_RIGHT) gets unflipped frames and
			// index 16 (DIE_LEFT) gets flipped ones; both stay time-driven.
			fSpeed = 6.0f;
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex(0);
			tAnim.AddFrame(0,0,2,fSpeed);
			tAnim.AddFrame(0,1,2,fSpeed);
			tAnim.AddFrame(0,2,2,fSpeed);
			tAnim.AddFrame(0,3,2,fSpeed);
			pAnimTables[17] = tAnim;
			
			fSpeed = 6.0f;
			tAnim = new Pyg_SpriteAnimation();
			tAnim.SetSpriteIndex(0);
			tAnim.AddFrameFlipped(0,0,2,fSpeed);
			tAnim.AddFrameFlipped(0,1,2,fSpeed);
			tAnim.AddFrameFlipped(0,2,2,fSpeed);
			tAnim.AddFrameFlipped(0,3,2,fSpeed);
			pAnimTables[16] = tAnim;			
			#endregion
		}
		
        public override void Update(float fTimeInterp)
        {            
			// Each frame has a CharPara-set chance of raising the global CSaveData.MoriPow
			// counter.
			if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
			{
				CSaveData.MoriPow++;
			}
			
			// Power drops by one whenever AliveCountModulus reports the configured interval.
			if (AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
			{
				mfPower--;				
			}
			
			if (mfPower < 0)
			{
				//shitai
				int iDir = ((int)(mfQHArcTan_Radians*0.636942f)+2)%4;
				if (iDir == 1||iDir==2)
				{
					miEnumState = (int)AnimStates.ANIM_DIE_RIGHT;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
				else 
				{
					miEnumState = (int)AnimStates.ANIM_DIE_LEFT;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
				
				// The death animation is set before the CUnitShitai is built, because the remains
				// copy this unit's animation state and sprites.
				CUnitShitai pShitai = new CUnitShitai(this);
				CUtil.mpShitaiListRef.Add(pShitai);
				
				// The unit is cleared, destroyed and taken out of mpTenListRef, then the return
				// stops anything below from touching it.
				miExistsFlag = 0;				
				Destroy();				
				
				CUtil.mpTenListRef.Remove(this);
				return;
			}			
             
			float fFriendDist;
			// The friend scan runs only when Rand%100 is 0 or mfAliveCount is zero. Between scans,
			// mpLockFriendRef keeps its previous value.
			if(CUtil.Rand%100==0||mfAliveCount==0)				
				FriendScan_SameType(out mpLockFriendRef, out fFriendDist);
			
			FoodScan_Type1();
			TekiScan_Type1();
			
			//--UnitState = WANDER
			if (miUnitState == (int)UnitStates.UNIT_WANDER)			
			{
                
				// Falling below miHungerStartLimit switches the unit to HUNGRY. The jump lands
				// just before the HUNGRY block, so hunger behaviour starts in this same frame.
				if (mfPower<CharPara.mpParams[miUnitID].miHungerStartLimit)
				{
					miUnitState = (int)UnitStates.UNIT_HUNGRY;
					ResetUnitStateCount();
					
					miAnimState = (int)AnimationStates.ANIM_STATE_MOVE;
					ResetAnimStateCount();
					
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
					goto continuies;
				}
				
				//--AnimState = MOVE
                float closestEnemyFromHere = 9999;
                
                // The unit chases when an attack is in progress, or when the nearest enemy from
                // TekiDetect is inside miEnemySearchRange and a target exists. This branch only
                // sets speed, not heading.
                closestEnemyFromHere = TekiDetect();
				
				if ( this.miAnimState == (int)AnimationStates.ATTACK || 
				     ( closestEnemyFromHere < CharPara.mpParams[miUnitID].miEnemySearchRange && TekiTargetExists()))
				{
					mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;
				}
				else 
				{
					// This is the squared distance to the destination, and 1024 is 32 squared. A
					// new random destination is chosen on arrival within 32 units, when
					// RandInterp(500) returns 0, or when the unit is outside -20..820 by -20..570.
					float fPosToDest = ((mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY));	
					if (fPosToDest < 1024 || CUtil.RandInterp(500)==0 || (mfPosX<-20)||(mfPosX>820)||(mfPosY<-20)||(mfPosY>570) )
					{						
						mfDestX = mfPosX+CUtil.Rand%300-150;
						mfDestY = mfPosY+CUtil.Rand%300-150;
					}
					// Both angles point at the destination: mfQHArcTan_Radians picks frames and
					// mfQArcTan_Radians drives movement.
					mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2((float)(mfDestY-mfPosY),(float)(mfDestX-mfPosX));
					mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
				}

				if (FriendTargetExists())
				{	
					// Within 16 units of the locked friend (256 squared), for 8 of every 50 counts
					// of miAliveCount, the movement angle points π away from the friend. The
					// facing angle is left alone, so the unit drifts apart without its frames
					// turning around.
					float fPosToPosFriend = ((mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY));		
					
					if (fPosToPosFriend<256)
					{
						if (miAliveCount%50<8)
						{
							mfQArcTan_Radians = (float)Math.Atan2((float)(mpLockFriendRef.mfPosY-mfPosY),(float)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;	
						}
					}
					
				}
				
			}
			//--UnitState END

		continuies:
			
			//--UnitState = HUNGRY
			if (miUnitState == (int)UnitStates.UNIT_HUNGRY)	
			{
				// Counts the time spent in the hungry state.
				IncrementUnitStateCount(fTimeInterp);
					
				// Once power exceeds miHungerEndLimit, the unit returns to WANDER and skips the
				// rest of this block. The WANDER block sits above, so it first runs next frame.
				if (mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
				{
					miUnitState = (int)UnitStates.UNIT_WANDER;
					ResetUnitStateCount();
					
					miAnimState = (int)AnimationStates.ANIM_STATE_MOVE;
					ResetAnimStateCount();
					
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
					goto continueish;
				}
				
				if (FoodTargetExists())
				{
					// Squared distance to the locked food, reused below for both the range test
					// and the heal test.
					float fPosToDest = ((mfPosX-mpLockFoodRef.mfPosX)*(mfPosX-mpLockFoodRef.mfPosX)+(mfPosY-mpLockFoodRef.mfPosY)*(mfPosY-mpLockFoodRef.mfPosY));
					mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2((float)(mpLockFoodRef.mfPosY-mfPosY),(float)(mpLockFoodRef.mfPosX-mfPosX));
					mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;
					if (FriendTargetExists())
					{	
						float fPosToPosFriend = ((mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY));		
						
						if (fPosToPosFriend<256)
						{
							if (miAliveCount%50<8)
							{
								mfQArcTan_Radians = (float)Math.Atan2((float)(mpLockFriendRef.mfPosY-mfPosY),(float)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;	
							}
						}
					}
					// Inside miEatDistance_Squared the unit stops. Food of kind HANA, SHITAI,
					// KONOHANA or NAWATE is eaten, and any other kind is attacked. Either action
					// starts only from the move state, so one already running is not restarted.
					if (fPosToDest < CharPara.mpParams[miUnitID].miEatDistance_Squared)
					{                                                                                                                                                                        
						if (FoodTargetExists())
						{
							mfVV = 0;
							if (mpLockFoodRef.miUnitKind == CDefines.HANA||mpLockFoodRef.miUnitKind == CDefines.SHITAI||mpLockFoodRef.miUnitKind == CDefines.KONOHANA||mpLockFoodRef.miUnitKind == CDefines.NAWATE)
							{
								if (miAnimState==(int)CUnitBase.AnimationStates.ANIM_STATE_MOVE)
								{
									miAnimState = (int)CUnitBase.AnimationStates.EAT;
									ResetAnimStateCount();
									miEnumState = (int)AnimStates.ANIM_EAT_UL;
									mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
								}
							}
							else
							{
								// An attack also needs the squared distance to be below
								// miEatDistance, a second threshold.
								if (fPosToDest<CharPara.mpParams[miUnitID].miEatDistance)
								{
                                    
									
									if (miAnimState == (int)CUnitBase.AnimationStates.ANIM_STATE_MOVE)
									{
										miAnimState = (int)CUnitBase.AnimationStates.ATTACK;
										ResetAnimStateCount();
										miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
										mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
									}
								}
							}
						}
					}
					
					// An eat finishes once miAnimState_Count reaches miEatSpeed and the unit walks
					// again. If still in range, it heals by miEatHealAmt up to mfPowerMax, shrinks
					// the food by 0.1, marks it damaged, grows by mfSizeIncrement up to 1.0, and
					// emits three particles.
					if (miAnimState == (int)CUnitBase.AnimationStates.EAT)
					{
						if (miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
						{	
							miAnimState = (int)CUnitBase.AnimationStates.ANIM_STATE_MOVE;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
							
							mfVV = 0;			
							if (fPosToDest < CharPara.mpParams[miUnitID].miEatDistance_Squared)
							{
                                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect02_sWAV, 1.0f, true);
								mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;

								mpLockFoodRef.mfSize -= 0.1f;
								mpLockFoodRef.miTakingDamagedFlag = 1;
								mpLockFoodRef.miTakingDamagedCount = 0;
								
								if (mfPower > mfPowerMax)
								{
									mfPower = mfPowerMax;
								}				
							
								mfSize += CharPara.mpParams[miUnitID].mfSizeIncrement;
								if (mfSize > 1.0f)
								{
									mfSize = 1.0f;
								}
								
								for (int i = 0; i<3; i++)
								{
									CUnitEffect pEffect;
									pEffect = new CUnitEffect(291, 1);
									pEffect.miExistsFlag = 1;
									pEffect.miUnitKind = CDefines.EFFE;
									pEffect.miUnitKind2 = 291;
									pEffect.mfSize = 1.0f;
									pEffect.miAliveCount  = 0;
									pEffect.mfPosX = mpLockFoodRef.mfPosX;
									pEffect.mfPosY = mpLockFoodRef.mfPosY;
									pEffect.mfPosZ = 0;
									pEffect.mfQArcTan_Radians = 0;				
									// Particle X velocity is -2.5..2.45, Y velocity is -4.95..0,
									// and spin is -1.0..1.45, when Rand is non-negative.
									pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
									pEffect.mfVelY = -((CUtil.Rand%100)/20.0f);
									pEffect.mfQVArcTan_Radians = (float)(CUtil.Rand%50-20)/20.0f;
									CUtil.mpEffectListRef.Add(pEffect);	
								}
							}
						
							// Food whose size reaches zero or below is removed from its kind list,
							// destroyed and unlocked. This runs whenever an eat finishes, even if
							// the unit was out of range.
							if (mpLockFoodRef.mfSize <= 0)
							{
								mpLockFoodRef.miExistsFlag = 0;				
								CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove(mpLockFoodRef);
								mpLockFoodRef.Destroy();
								mpLockFoodRef = null;
								
								miLockFoodID = 1501;
							}
						}
					}
					
					
					// A finished eat has already set miAnimState back to move, so this block
					// cannot run after mpLockFoodRef was cleared above.
					if (miAnimState == (int)CUnitBase.AnimationStates.ATTACK)
					{
						// A finished attack subtracts miAtkPow_Ground from the target's power,
						// marks the target damaged and emits the same three particles. The target
						// is not removed here.
						if (miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
						{	
							miAnimState = (int)CUnitBase.AnimationStates.ANIM_STATE_MOVE;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
							
							mfVV = 0;							
							
							mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
							
							mpLockFoodRef.miTakingDamagedFlag = 1;
							mpLockFoodRef.miTakingDamagedCount = 0;
							
							Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
							
							if (mfPower > mfPowerMax)
							{
								mfPower = mfPowerMax;
							}
							
							for (int i = 0; i<3; i++)
							{
								CUnitEffect pEffect;
								pEffect = new CUnitEffect(291, 1);
								pEffect.miExistsFlag = 1;
								pEffect.miUnitKind = CDefines.EFFE;
								pEffect.miUnitKind2 = 291;
								pEffect.mfSize = 1.0f;
								pEffect.miAliveCount  = 0;
								pEffect.mfPosX = mpLockFoodRef.mfPosX;
								pEffect.mfPosY = mpLockFoodRef.mfPosY;
								pEffect.mfPosZ = 0;
								pEffect.mfQArcTan_Radians = 0;				
								pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
								pEffect.mfVelY = -((CUtil.Rand%100)/20.0f);
								pEffect.mfQVArcTan_Radians = (float)(CUtil.Rand%50-20)/20.0f;
								CUtil.mpEffectListRef.Add(pEffect);	
							}
						}
					}
					
				}
				else
				{
					// Without locked food, a hungry unit roams just as in WANDER, including the
					// friend spacing.
					float fPosToDest;
					fPosToDest = ((mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY));						
					if (fPosToDest < 1024 || CUtil.RandInterp(500)==0 || (mfPosX<-20)||(mfPosX>820)||(mfPosY<-20)||(mfPosY>570) )
					{						
						mfDestX = mfPosX+CUtil.Rand%300-150;
						mfDestY = mfPosY+CUtil.Rand%300-150;
					}
					mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2((float)(mfDestY-mfPosY),(float)(mfDestX-mfPosX));
					mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;					
					
					if (FriendTargetExists())
					{	
						float fPosToPosFriend = ((mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY));		
						
						if (fPosToPosFriend<256)
						{
							if (miAliveCount%50<8)
							{
								mfQArcTan_Radians = (float)Math.Atan2((float)(mpLockFriendRef.mfPosY-mfPosY),(float)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;	
							}
						}
						
					}
				}
			}//--UnitState END	
					
					
			continueish:
			
			if (miAliveCount > 1000)
			{
				// Once miAliveCount passes 1000, an egg needs both a miBirthChance roll and power
				// above miBirthLimit. Laying it costs miBirthDamage power.
				if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance)==0)
				{
					if (mfPower > CharPara.mpParams[miUnitID].miBirthLimit)
					{
						Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV, 1.0f, true);
						mfPower-= CharPara.mpParams[miUnitID].miBirthDamage;
						
						CUnitEgg pTenCand = new CUnitEgg(miUnitID, 0, 0);
						
						pTenCand.miExistsFlag = 1;
						pTenCand.miUnitKind = CDefines.TAMAGO;
						pTenCand.miUnitKind2 = CharPara.mpParams[miUnitID].miKindOfEgg;
						
						// The offset is Rand%(2F)-F with F = miBirthFar, which is -F..F-1 when
						// Rand is non-negative. For example, F = 30 gives -30..29.
						pTenCand.mfPosX = mfPosX+CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;								
						pTenCand.mfPosY = mfPosY+CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;								
										
						// Sprites are looked up through the egg's own miUnitID, while its draw
						// size is copied from this unit.
						pTenCand.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[pTenCand.miUnitID].msSpriteName1);
                        pTenCand.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[pTenCand.miUnitID].msSpriteName2);
						pTenCand.miDestWidth = miDestWidth;
						pTenCand.miDestHeight = miDestHeight;
						
						// The egg shows the TAMAGO frame from this class's static tables.
						pTenCand.mpAnimState.ChangeAnimation(pAnimTables[(int)AnimStates.ANIM_TAMAGO]);
						
						CUtil.mpTamagoListRef.Add(pTenCand);
					}				
				}
			}
			
			
			// Atan2 gives -π..π, and the friend turn adds 3.14, so negative angles are lifted by
			// 6.28. For facing angles set by the Atan2 calls here, this keeps the value in [0,
			// 6.28), and so the quarter-turn index below stays in 0..3.
			if (mfQArcTan_Radians < 0)
			{
				mfQArcTan_Radians += 6.28f;
			}
			
			if (mfQHArcTan_Radians < 0)
			{
				mfQHArcTan_Radians += 6.28f;
			}
			
			// Moves along the movement angle at mfVV scaled by fTimeInterp; when mfVV is zero the
			// position does not change.
			mfPosX += (float)Math.Cos(mfQArcTan_Radians)*mfVV*fTimeInterp;
			mfPosY += (float)Math.Sin(mfQArcTan_Radians)*mfVV*fTimeInterp;
			
			// Uses the same quarter-turn mapping as the death choice, added to the group base in
			// miEnumState. For example, 5.0 rad gives 3, then 1, so WALK_UL + 1 = WALK_UR; 2.0 rad
			// gives DL.
			int iPow = ((int)(mfQHArcTan_Radians*0.636942f)+2)%4;			
			mpAnimState.SwitchAnimation(pAnimTables[miEnumState+iPow]);
			mfAni += mfVV;
			
			WanderBoundsCheck();
						
			UpdateCommon(fTimeInterp);
			CullQuad();		
		}
		
        public override void UpdateAnimation(float fTimeInterp)
        {
			// A miEnumState of -1 cannot index mirgAnimHacks, so the animation advances by time
			// directly.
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
			
			// Speed-driven states advance by mfVV*fTimeInterp, so frame progress follows movement
			// speed.
			mpAnimState.Update(mfVV*fTimeInterp);
		}
	}
}
