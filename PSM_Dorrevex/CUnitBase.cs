/*
 * Holds the state shared by the game's units (position, velocity, power, size, lock-on references
 * and time counters) and the helpers that subclasses call from their Update. Each update,
 * UpdateCommon advances the alive and animation counters and keeps their previous values, so the
 * Count helpers can tell when a threshold or a multiple was crossed during a fractional time step.
 * The scan methods pick the nearest candidate from CUtil's lists and store it in a lock reference,
 * and the TargetExists checks later test that reference against the target's exists flag. CullQuad
 * queues the unit for drawing, AddAnimQuad writes its sprite quad, and Zap applies touch damage
 * and spawns effects.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitBase
	{
		// BASE UNIT DATA
		public int miUnitID;
		/// <summary>
		/// 1 means alive and drawn, 0 means dead; the target checks and Zap's kill branches use
		/// this flag, and UnitExistence gives the same two values names.
		/// </summary>
		public int miExistsFlag;
		public int miUnitKind;
		public int miUnitKind2;

		public int miAnimState;
		public int miAnimState_Count;
		/// <summary>
		/// The float counter and its previous value together let the Count helpers detect a
		/// crossing even when one step adds a fractional or larger-than-one amount.
		/// </summary>
		public float mfAnimState_Count;
		public float mfPrevAnimState_Count;

		public int miUnitState; // specifc to each unit's base class
		public int miUnitState_Count;
		public float mfUnitState_Count;
		public float mfPrevUnitState_Count;

		public int miLockFriendID;
		public int miLockFoodID; // food detection
		public int miLockEnemyID; // food teki detection
		public int miLockTane;

		/// <summary>
		/// These references are set by the scans and can go on pointing at a unit that has since
		/// died, so callers should test them with the TargetExists methods before using them.
		/// </summary>
		public CUnitBase mpLockFriendRef;
		public CUnitBase mpLockTaneRef;
		public CUnitBase mpLockTekiRef;
		public CUnitBase mpLockFoodRef;

		public int miAliveCount;
		public float mfAliveCount;
		public float mfPrevAliveCount;

		public int miYoubunS_Eaten;
		public int miYoubunN_Eaten;

		public int miTakingDamagedFlag;
		public int miTakingDamagedCount;

		public float mfPosX;
		public float mfPosY;
		public float mfPosZ;
		public float mfVelX;
		public float mfVelY;
		public float mfVelZ;
		/// <summary>
		/// TekiDetect sets this, and mfQHArcTan_Radians, to Atan2(dy, dx) from this unit to the
		/// locked target.
		/// </summary>
		public float mfQArcTan_Radians;
		public float mfQHArcTan_Radians;
		public float mfQVArcTan_Radians;
		public float mfVV;

		public float mfDestX;
		public float mfDestY;

		public float mfPower;
		public float mfPowerMax;
		public float mfSize;
		public float mfAni;

		public int mfRoulette;

		/// <summary>
		/// Two sprite slots, chosen by the current animation's sprite index, so that index must be
		/// 0 or 1.
		/// </summary>
		public Pyg_TileSprite[] mpRefSprite; // Sprite Ref
		public Pyg_SpriteAnimation_State mpAnimState;

		public int miEnumState;

		public int miDestWidth,
			miDestHeight;

			
		/// <summary>
		/// CUnitList.AddQuads sets this to the absolute index of the quad the unit just added, and
		/// AddQuads_PiP reads it back to copy that quad's vertices.
		/// </summary>
		public int miQuadIndex; // unit specific pip rendering hooks
		/// <summary>
		/// Counted in UpdateCommon calls and not scaled by time, so the flash lasts seven updates
		/// whatever the frame interpolation.
		/// </summary>
		public const int DAMAGE_FLASH_TIME = 7;
		public const float DAMAGE_FLASH_MOD = 1.0f;
		
		// miExistsFlag, miTakingDamagedFlag
		public const int EXITS_ALIVE = 1;
		public const int DEAD = 0;
		public const int TAKING_DAMAGED_ON1 = 1;
		
		public enum UnitExistence
		{
			UNIT_NONE = DEAD,
			UNIT_RENDER = EXITS_ALIVE,
		}
		
		// miUnitState
		public enum UnitStates
		{
			UNIT_WANDER,
			UNIT_HUNGRY,
			UNITSTATE_SEARCH = UNIT_WANDER,
			UNITSTATE_EAT = UNIT_HUNGRY,
			STATE_WANDER = UNIT_WANDER,
			STATE_HUNGER = UNIT_HUNGRY,
			GENYOU = UNIT_WANDER,
			BAKU = UNIT_HUNGRY,
		}
		
		// miAnimState
		public enum AnimationStates
		{
			ANIM_STATE_MOVE,
			EAT,
			ATTACK,
			STATE_WANDER = ANIM_STATE_MOVE,
			EATING = EAT,
			STATE_ATTACK = ATTACK,
		}
		
		/// <summary>
		/// These enums are defined from AnimationStates so that their values stay at 0, 1 and 2.
		/// </summary>
		public enum AnimStates
		{
			ANIM_EAT = (int)AnimationStates.EAT,
			ANIM_ATTACK = (int)AnimationStates.ATTACK,
		}
		
		public enum AttackState
		{
			WANDERING = (int)AnimationStates.ANIM_STATE_MOVE,
			EATING = (int)AnimationStates.EAT,
			ATTACKING = (int)AnimationStates.ATTACK,
		}
		
		public enum AIAnimStates
		{
			ANIM_STATE_WALK = (int)AnimationStates.ANIM_STATE_MOVE,
			ANIM_STATE_EAT = (int)AnimationStates.EAT,
			ANIM_STATE_FLOATING = (int)AnimationStates.ATTACK,
		}
		
		
		/// <summary>
		/// Unit kinds used as keys into CUtil.mpKindListLookup by the food scans; it is null by
		/// default, so a subclass must assign it before calling FoodScan_Teki or FoodScan_Type1.
		/// </summary>
		public List<int> mpEatList;
		public List<int> mpTekiList;

		/// <summary>
		/// Static and shared by all units; CUnitList.Update clears it and refills it with its own
		/// units before updating them, and FriendScan_SameTekiType removes paired units so they are
		/// not paired again in the same pass.
		/// </summary>
		public static List<CUnitBase> mpListFriendsList;

		/// <summary>
		/// The second block of assignments overrides the first, so a new unit starts at (300, 300)
		/// with kind 40, ID 30, power 30 of 60 and size 0.5; subclasses overwrite these afterwards.
		/// </summary>
		public CUnitBase()
		{
			miExistsFlag	= 1;
			miUnitKind = 0;
			miUnitKind2 = 0;
			miUnitID = 0;
			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;
			miAliveCount = 0;
			mfAliveCount = 0.0f;
			mfPrevAliveCount = 0.0f;

			mfPosX = 0.0f;
			mfPosY = 0.0f;

			mfQArcTan_Radians = 0.0f;

			mpRefSprite = new Pyg_TileSprite[2];
			mpAnimState = new Pyg_SpriteAnimation_State();

			miEnumState = -1; // set default to none

			miUnitID = 30;
			miExistsFlag = 1;
			miUnitKind =40;
			miUnitKind2 = 0;
			miAnimState = 0;
			miAnimState_Count = 0;
			miUnitState = 0;
			miUnitState_Count = 0;
			miLockFriendID = 0;
			miLockFoodID = 0;
			miLockEnemyID = 0;
			miLockTane = 0;
			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;
			miTakingDamagedFlag = 0;
			miTakingDamagedCount = 0;

			mfPosX = 300.0f;
			mfPosY = 300.0f;
			mfPosZ = 0.0f;
			mfVelX = 0.0f;
			mfVelY = 0.0f;
			mfVelZ = 0.0f;
			mfQArcTan_Radians = 0.0f;
			mfQHArcTan_Radians = 0.0f;
			mfQVArcTan_Radians = 0.0f;
			mfVV = 0.0f;

			mfDestX = 0.0f;
			mfDestY = 0.0f;

			mfPower = 30.0f;
			mfPowerMax = 60.0f;
			mfSize = 0.5f;
			mfAni = 1.0f; // normal animation state.
			mfRoulette = 0;

			mpLockFriendRef = null;
			mpLockTaneRef = null;
			mpLockTekiRef = null;
			mpLockFoodRef = null;


			mfAliveCount = mfPrevAliveCount = 0.0f;
			mfAnimState_Count = mfPrevAnimState_Count = 0.0f;
			mfUnitState_Count = mfPrevUnitState_Count = 0.0f;


			mpEatList = null;
			mpTekiList = null;

			// The shared friend list is created by the first construction only and reused by every
			// later unit.
			if( mpListFriendsList == null)
			{
				mpListFriendsList = new List<CUnitBase>();
			}
		}
		
		/// <summary>
		/// Returns true only when a food lock is set and its target's exists flag is nonzero; the
		/// reference is not cleared here when it fails.
		/// </summary>
		public virtual bool FoodTargetExists()
		{
			if( mpLockFoodRef == null)
			{
				return false;	
			}
			
			if( mpLockFoodRef.miExistsFlag == 0)
			{
				return false;
			}
			
			return true;
		}

		public virtual bool TekiTargetExists()
		{
			if( mpLockTekiRef == null)
			{
				return false;
			}

			if( mpLockTekiRef.miExistsFlag == 0)
			{
				return false;
			}

			return true;
		}

		public virtual bool FriendTargetExists()
		{
			if( mpLockFriendRef == null)
			{
				return false;
			}

			if( mpLockFriendRef.miExistsFlag == 0)
			{
				return false;
			}

			return true;
		}
		
		

		/// <summary>
		/// Plays a sound chosen by kind range (30–39 or 40–49; no sound for other kinds), spawns
		/// five particles at the touch point and takes 100 power. If power then falls below zero,
		/// it spawns ten faster particles and updates the stage counters. For kinds 20 and 21 it
		/// also flags the unit dead and removes it from its list. Particle velocity example:
		/// Rand%100 = 80 gives X = (80-50)/20 = 1.5; Y = -(Rand%100)/20 lies in (-4.95, 0], so it
		/// is never positive.
		/// </summary>
		public virtual void Zap(Vector2 v2TouchPos)
		{
						if( miUnitKind >= 30 && miUnitKind < 40 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit27_sWAV, 1.0f, true);
			}
			else if( miUnitKind >= 40 && miUnitKind < 50 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.insect04_sWAV, 1.0f, true);
			}
			CUnitEffect temp;
			
			for(int j = 0; j < 5; j++)
			{
				temp = new CUnitEffect(291, 1);
				temp.miExistsFlag = 1;
				temp.miUnitKind = 80;
				temp.miUnitKind2 = 291;
				temp.mfSize = 1.0f;
				temp.miAliveCount = 0;
				temp.mfPosX = v2TouchPos.X;
				temp.mfPosY = v2TouchPos.Y;
				temp.mfPosZ = 0.0f;
				temp.mfQArcTan_Radians = 0.0f;
				temp.mfVelX = (((float)(CUtil.Rand % 100)) - 50.0f ) / 20.0f;
				temp.mfVelY = -((float)(CUtil.Rand% 100) ) / 20.0f;
				temp.mfQVArcTan_Radians = (((float)(CUtil.Rand % 50)) - 20.0f ) / 20.0f;
				CUtil.mpEffectListRef.Add(temp);
			}
			
			
			// The kill branch below tests for less than zero, so a unit with exactly 100 power is
			// left at 0 and survives this zap.
			mfPower -= 100.0f;
			
			Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true);
			
			if(mfPower < 0.0f)
			{
				for(int j = 0; j < 10; j++)
				{
					temp = new CUnitEffect(291, 1);
					temp.miExistsFlag = 1;
					temp.miUnitKind = 80;
					temp.miUnitKind2 = 291;
					temp.mfSize = 1.0f;
					temp.miAliveCount = 0;
					temp.mfPosX = v2TouchPos.X;
					temp.mfPosY = v2TouchPos.Y;
					temp.mfPosZ = 0.0f;
					temp.mfQArcTan_Radians = 0.0f;
					temp.mfVelX = (((float)(CUtil.Rand % 100)) - 50.0f ) / 15.0f;
					temp.mfVelY = -((float)(CUtil.Rand% 100) ) / 15.0f;
					temp.mfQVArcTan_Radians = (((float)(CUtil.Rand % 50)) - 20.0f ) / 15.0f;
					CUtil.mpEffectListRef.Add(temp);
				}
				
				
				// zap like a boss
				if(CMissionEventManager.miStageLoaded == (int)CMissionEventManager.MissionStageStates.MSTAGE_ERAINCHALLENGE1)
				{
					if(miUnitKind == 40)
					{
						CMissionEventManager.miHack_HanaZapCount++;
					}
					
				}
				if(CMissionEventManager.miStageLoaded == (int)CMissionEventManager.MissionStageStates.MSTAGE_ZOKUICHALLENGE1)
				{
					if(miUnitKind == 30)
					{
						CMissionEventManager.miHack_TenZapCount++;
					}
					
				}
				
				

				// Only kinds 21 and 20 are removed here; other kinds with negative power stay in
				// their lists, and their own Update reacts to the power (CUnitHana turns into a
				// CUnitKare on its next Update).
				if(miUnitKind == 21)
				{
					miExistsFlag = 0;
					
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.kachi15_sWAV, 1.0f, true);
					CUtil.mpTamagoListRef.Remove(this);
					Destroy();
					
					
					if(CMissionEventManager.miStageLoaded == (int)CMissionEventManager.MissionStageStates.MSTAGE_ZOKUICHALLENGE1)
					{
						CMissionEventManager.miHack_TenZapCount++;
					}
				}
				
				if(miUnitKind == 20)
				{
					miExistsFlag = 0;
					
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.saku04_sWAV, 1.0f, true);
					CUtil.mpSeedListRef.Remove(this);
					Destroy();
					
					if(CMissionEventManager.miStageLoaded == (int)CMissionEventManager.MissionStageStates.MSTAGE_ERAINCHALLENGE1)
					{
						CMissionEventManager.miHack_HanaZapCount++;
					}
				}
			}
		}
		
		/// <summary>
		/// True when the integer part of the alive count crossed a multiple of i during the last
		/// update. Example with i = 60: previous 59.5 and current 60.3 give 0 and 1, so it returns
		/// true once. An i of 0 throws DivideByZeroException.
		/// </summary>
		public bool AliveCountModulus(int i)
		{
			int temp = (int)mfPrevAliveCount / i;
			int temp2 = (int)mfAliveCount / i;
			
			if(temp != temp2)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// True only on the update where the unit-state counter first reaches i. Example with i =
		/// 30: previous 29.6 and current 30.1 return true, and on the next update the previous
		/// value is 30.1, so it returns false.
		/// </summary>
		public bool UnitStateCountEquals(int i)
		{
			if(mfPrevUnitState_Count < i && mfUnitState_Count >= i)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Works like AliveCountModulus but on the unit-state counter, which only
		/// IncrementUnitStateCount advances.
		/// </summary>
		public bool UnitStateCountModulus(int i)
		{
			int temp = (int)mfPrevUnitState_Count / i;
			int temp2 = (int)mfUnitState_Count / i;
			
			if(temp != temp2)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// UpdateCommon does not advance this counter, so a subclass must call this once per
		/// update; the previous value is saved first so the Count checks see this step.
		/// </summary>
		public void IncrementUnitStateCount(float fTimeInterp)
		{
			mfPrevUnitState_Count = mfUnitState_Count;
			
			mfUnitState_Count += 1.0f * fTimeInterp;
			
			miUnitState_Count = (int)mfUnitState_Count;
		}
		
		public void ResetUnitStateCount()
		{
			mfUnitState_Count = 0.0f;
			mfPrevUnitState_Count = 0.0f;
			miUnitState_Count = 0;
		}

		public void ResetAnimStateCount()
		{
			mfAnimState_Count = 0.0f;
			mfPrevAnimState_Count = 0.0f;
			miAnimState_Count = 0;
		}

		/// <summary>
		/// Clamps the position to x in [-20, 820] and y in [-20, 570], letting a unit stand
		/// slightly past each edge.
		/// </summary>
		public void WanderBoundsCheck()
		{

			if(mfPosX < -20)
			{
				mfPosX = -20;
			}

			if(mfPosX > 820.0f)
			{
				mfPosX = 820.0f;
			}

			if(mfPosY < -20)
			{
				mfPosY = -20;
			}

			if(mfPosY > 570.0f)
			{
				mfPosY = 570.0f;
			}
		}
		
		/// <summary>
		/// The damage flash counts raw calls, while the alive and animation counters advance by
		/// fInterpTime; the previous values are stored before adding so the Modulus checks can
		/// compare them.
		/// </summary>
		public void UpdateCommon(float fInterpTime)
		{
			if(miTakingDamagedFlag == 1)
			{
				miTakingDamagedCount++;

				if(miTakingDamagedCount >= DAMAGE_FLASH_TIME)
				{
					miTakingDamagedFlag = 0;
					miTakingDamagedCount = 0;
				}
			}
			mfPrevAliveCount = mfAliveCount;
			mfAliveCount += 1.0f * fInterpTime;
			miAliveCount = (int)mfAliveCount;
			
			mfPrevAnimState_Count = mfAnimState_Count;
			mfAnimState_Count += 1.0f * fInterpTime;
			miAnimState_Count = (int)mfAnimState_Count;
		}

		/// <summary>
		/// Spawns two effects side by side for the left and right parts of the bar, split by power
		/// relative to half of the maximum. Example: miDestWidth 64 and size 1 give width 25.6 and
		/// energyPoints 51.2; power 15 of 60 gives fCalc 0.5, so each part is 25.6 wide, xPos =
		/// mfPosX - 6.4, xPos2 = mfPosX + 6.4, and the height is (int)3.2 = 3.
		/// </summary>
		public void CreateLifeBar()
		{
			// Draw power bar at produced ID Percentage
			
			float width = miDestWidth * mfSize * 0.4f;
			
			float energyPoints = width / 32.0f;
				energyPoints *= 64.0f;
			
			float fCalc = mfPower / (mfPowerMax * 0.5f);
			
			float energyWidthLeft = fCalc * energyPoints;
			float energyWidthRight = (1.0f - fCalc) * energyPoints;
			
			
			float pW = energyWidthLeft * 0.5f;
			
			float xPos = mfPosX - (width*0.5f) + (fCalc * (width*0.5f));
			float pW2 = energyWidthRight * 0.5f;
			float xPos2 = xPos + (pW*0.5f) + pW2 * 0.5f;
			
			CUnitEffect Temp = new CUnitEffect(305, 13);
			Temp.miExistsFlag = 1;
			Temp.miUnitKind = 80;
			Temp.miUnitKind2 = 305;
			Temp.miAliveCount = 0;
			Temp.mfPosX = xPos;
			Temp.mfPosY = mfPosY;
			Temp.mfPosZ = 0.0f;
			Temp.mfQArcTan_Radians = 0.0f;
			Temp.mfSize = 1.0f;
			Temp.mfVelX = 0.0f;
			Temp.mfVelY = 0.0f;
			Temp.mfQVArcTan_Radians = 0.0f;
			Temp.miDestWidth = (int)(energyWidthLeft);
			Temp.miDestHeight = (int)(width / 8);
			CUtil.mpEffectListRef.Add(Temp);
			
			Temp = new CUnitEffect(305, 14);
			Temp.miExistsFlag = 1;
			Temp.miUnitKind = 80;
			Temp.miUnitKind2 = 305;
			Temp.miAliveCount = 0;
			Temp.mfPosX = xPos2;
			Temp.mfPosY = mfPosY;
			Temp.mfPosZ = 0.0f;
			Temp.mfQArcTan_Radians = 0.0f;
			Temp.mfSize = 1.0f;
			Temp.mfVelX = 0.0f;
			Temp.mfVelY = 0.0f;
			Temp.mfQVArcTan_Radians = 0.0f;
			Temp.miDestWidth = (int)(energyWidthRight);
			Temp.miDestHeight = (int)(width / 8);
			
			CUtil.mpEffectListRef.Add(Temp);
		}

		public void Destroy()
		{
		}
		
		/// <summary>
		/// Builds a rectangle centred on the position, a scaled half tile on each side and moved
		/// down by zAltitude. Example with defaults at (100, 200): (68, 168) to (132, 232).
		/// </summary>
		public Pyg_RectF PositionToSpriteRect_Center(float fScale = 1.0f, float tileWidth = 64, float tileHeight = 64, float zAltitude = 0.0f)
		{
			float width = ((tileWidth*0.5f)*fScale);
			float height = ((tileHeight*0.5f)*fScale);
			
			return new Pyg_RectF(mfPosX-width, mfPosY + zAltitude-height, mfPosX+width, mfPosY + zAltitude+height );
		}
		
		public virtual void Update(float fTimeInterp)
		{
		}
		
		/// <summary>
		/// Returns the plain Euclidean distance, unlike the squared distances used by the scans, or
		/// 9999 when no lock is set; it does not check the target's exists flag. As a side effect
		/// it turns the unit toward the target.
		/// </summary>
		protected float TekiDetect()
		{
			if(mpLockTekiRef == null)
			{
				return 9999.0f;
			}
			
			float distance = (float)Math.Sqrt(((mfPosX - mpLockTekiRef.mfPosX)*(mfPosX - mpLockTekiRef.mfPosX))
				+ ((mfPosY - mpLockTekiRef.mfPosY)*(mfPosY - mpLockTekiRef.mfPosY) ) );
			
			mfQArcTan_Radians = mfQHArcTan_Radians = (float)Math.Atan2( (double)(mpLockTekiRef.mfPosY - mfPosY), (double)(mpLockTekiRef.mfPosX - mfPosX) );
						
			return distance;
		}
		
		/// <summary>
		/// Finds the nearest unit of kind iMatchKind in the shared friend list within a squared
		/// distance of 250000 (radius 500). When one is found, both units are taken off the shared
		/// list and only the partner's friend lock is set; the caller gets the partner through
		/// pFoundFriend. When none is found, fFriendDistSqrd comes back as 250000.
		/// </summary>
		protected void FriendScan_SameTekiType(int iMatchKind, out CUnitBase pFoundFriend, out float fFriendDistSqrd )
		{
			float distance = 250000.0f;
			
			pFoundFriend = null;
			fFriendDistSqrd = 0;
			
			CUnitList tempList = CUtil.mpKindListLookup[this.miUnitKind];
			
			float newDistance;
			foreach( CUnitBase temp in mpListFriendsList)
			{
				if(temp != this)
				{
					if(temp.miUnitKind == iMatchKind)
					{
						newDistance = ((mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) )
						+ ((mfPosY - temp.mfPosY)*(mfPosY - temp.mfPosY) );
						
						if(newDistance < distance)
						{
							distance = newDistance;

							pFoundFriend = temp;
						}
					}
				}
			}
			
			if(pFoundFriend != null)
			{
				mpListFriendsList.Remove(this);
				mpListFriendsList.Remove(pFoundFriend);
				
				pFoundFriend.mpLockFriendRef = this;
			}
			
			fFriendDistSqrd = distance;
		}
		
		/// <summary>
		/// Finds the nearest other unit in this unit's own kind list within radius 500; unlike the
		/// Teki variant it removes nothing and sets no lock.
		/// </summary>
		protected void FriendScan_SameType(out CUnitBase pFoundFriend, out float fFriendDistSqrd )
		{
			float distance = 250000.0f;
			
			pFoundFriend = null;
			fFriendDistSqrd = 0;
			
			float newDistance;
			CUnitList tempList = CUtil.mpKindListLookup[this.miUnitKind];
			
			
			foreach( CUnitBase temp in tempList.mpUnits)
			{
				if(temp != this)
				{
					newDistance = ((mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) )
					+ ((mfPosY - temp.mfPosY)*(mfPosY - temp.mfPosY) );
					
					if(newDistance < distance)
					{
						distance = newDistance;

						pFoundFriend = temp;
					}
				}
			}
			
			fFriendDistSqrd = distance;
		}
		
		/// <summary>
		/// Keeps the current food lock unless it is missing, dead or outside kinds 30–49. The
		/// search also runs on the first update (alive count 0) and on a 1-in-100 RandInterp roll.
		/// The search has no range limit, because distance starts at int.MaxValue, and it leaves
		/// the lock null when mpEatList's kind lists are empty.
		/// </summary>
		protected void FoodScan_Teki()
		{
			bool validTarget = true;
			
			if(mpLockFoodRef == null)
			{
				validTarget = false;
			}
			else if(mpLockFoodRef.miExistsFlag == 0)
			{
				validTarget = false;
			}
			else if(mpLockFoodRef.miUnitKind < 30 || mpLockFoodRef.miUnitKind >= 50)
			{
				validTarget = false;
			}
			
			
			float distance = int.MaxValue;
			
			if( (CUtil.RandInterp(100) == 0 || mfAliveCount == 0) || validTarget == false)
			{
				mpLockFoodRef = null;

				float newDistance;
				
				foreach(int checkTypeList in mpEatList)
				{
					CUnitList tempList = CUtil.mpKindListLookup[checkTypeList];
					
					foreach( CUnitBase temp in tempList.mpUnits)
					{
						newDistance = ((mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) )
							+ ((mfPosY - temp.mfPosY )*(mfPosY - temp.mfPosY) );


						if(newDistance < distance)
						{
							distance = newDistance;
							
							

							miLockFoodID = -1;
							mpLockFoodRef = temp;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Works like FoodScan_Teki, but the search radius comes from the unit's CharPara
		/// food-search range (already squared) and the re-roll uses Rand % 100.
		/// </summary>
		protected void FoodScan_Type1()
		{
			bool validTarget = true;
			
			if(mpLockFoodRef == null)
			{
				validTarget = false;
			}
			else if(mpLockFoodRef.miExistsFlag == 0)
			{
				validTarget = false;
			}
			else if(mpLockFoodRef.miUnitKind < 30 && mpLockFoodRef.miUnitKind >= 50)
			{
				validTarget = false;
			}
			
			if( (CUtil.Rand % 100 == 0 || mfAliveCount == 0) || validTarget == false)
			{
				float distance = CharPara.mpParams[miUnitID].miFoodSearchRange_Squared;
				
				mpLockFoodRef = null;

				float newDistance;
				
				foreach(int checkTypeList in mpEatList)
				{
					CUnitList tempList = CUtil.mpKindListLookup[checkTypeList];
					
					foreach( CUnitBase temp in tempList.mpUnits)
					{
						newDistance = ((mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) )
							+ ((mfPosY - temp.mfPosY )*(mfPosY - temp.mfPosY) );


						if(newDistance < distance)
						{
							distance = newDistance;
							
							

							miLockFoodID = -1;
							mpLockFoodRef = temp;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Searches the teki list for kinds 100–119 within radius 500. Ground targets (mfPosZ above
		/// -5) count only if the unit's ground attack power is nonzero, and air targets (below -5)
		/// only if its air power is nonzero; a target at exactly -5 matches neither.
		/// </summary>
		protected void TekiScan_Type1()
		{
			bool validTarget = true;
			
			if(mpLockTekiRef == null)
			{
				validTarget = false;
			}
			else if(mpLockTekiRef.miExistsFlag == 0)
			{
				validTarget = false;
			}
			else if(mpLockTekiRef.miUnitKind >= 100 && mpLockTekiRef.miUnitKind < 120)
			{
				validTarget = false;
			}
			
			if( (CUtil.RandInterp(100) == 0 || mfAliveCount == 0) || validTarget == false)
			{
				
				float distance = 250000.0f;
				
				mpLockTekiRef = null;

				float newDistance;
					
				foreach( CUnitBase temp in CUtil.mpTekiListRef.mpUnits)
				{
					
					if(( CharPara.mpParams[miUnitID].miAtkPow_Ground != 0 &&
						temp.miUnitKind >= 100 && temp.miUnitKind < 120 && temp.mfPosZ > -5.0f) ||
						(CharPara.mpParams[miUnitID].miAtkPow_Air != 0 &&
						temp.miUnitKind >= 100 && temp.miUnitKind < 120 && temp.mfPosZ < -5.0f) )
					{
						newDistance = ((mfPosX - temp.mfPosX)*(mfPosX - temp.mfPosX) )
							+ ((mfPosY - temp.mfPosY )*(mfPosY - temp.mfPosY) );


						if(newDistance < distance)
						{
							distance = newDistance;
							
							miLockEnemyID = -1;
							mpLockTekiRef = temp;
						}
					}
				}
				
			}
		}
		
		/// <summary>
		/// The unit joins the draw list only when the batch's IncreaseQuadCount returns true, and
		/// joins the PiP draw list only if it is also on the main list and its rectangle meets
		/// CUtil's culling rectangle.
		/// </summary>
		public virtual void CullQuad()
		{
			int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
			bool cameraCull = mpRefSprite[spriteIndex].mpBatch.IncreaseQuadCount();
			
			
			if(cameraCull)
			{
				CUtil.mpDrawListRef.Add(this);
			}
			
			if(CPiPFeature.mbShowPip)
			{
				if(cameraCull)
				{
					Pyg_RectF pipRectCull = new Pyg_RectF(this.mfPosX - (this.miDestWidth*0.5f), this.mfPosY + this.mfPosZ - (this.miDestHeight*0.5f), new Vector2(this.miDestWidth, this.miDestHeight));
					
					if(CUtil.mpCullingRect.InteresectsRect(pipRectCull) == true)
					{
						bool pipCull = mpRefSprite[spriteIndex].mpBatch.IncreaseQuadCount_PiP();
						if(pipCull)
						{
							CUtil.mpPiPDrawListRef.Add(this);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Draws the unit at Y plus Z, so a negative Z lifts it on screen. Grounded units take a
		/// depth from their Y and airborne units a fixed 0.2. The colour is 0.5 normally and 1.0
		/// while the damage flag is 1.
		/// </summary>
		public virtual void AddAnimQuad()
		{
			int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
			int frame = mpAnimState.miCurFrame;
			int col = mpAnimState.mpCurAnim.GetCol(frame);
			int row = mpAnimState.mpCurAnim.GetRow(frame);
			int region = CharPara.mpParams[miUnitID].miRegionNum;
			bool flip = mpAnimState.mpCurAnim.GetFlip(frame);
			float zapIn = mfPosZ > -5.0f ? CUtil.YPosToZDepth(mfPosY) : 0.2f;

			float color = 0.5f + ((float)miTakingDamagedFlag * 0.5f);
			
			mpRefSprite[spriteIndex].SUPER_OPT_AddQuad_Inline( mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight,
				mfSize, 
				0, col, row, region, flip, CUtil.mrgf16_OffsetHalf, zapIn, color);
		}
		
		public virtual void UpdateAnimation(float fTimeInterp)
		{
		}
	}
}
