/*
 * Drives one kind of roaming enemy unit that wanders, chases and bites nearby food units, then
 * bursts into sparks when its power falls below zero. LoadAnimations must run once before any unit
 * is built, because it fills the static eat list, animation tables and speed-driven flags that
 * every instance reads. Each frame, Update rescans for food, runs an idle, chase or eat state,
 * moves along a heading and picks a direction sprite from the facing angle. UpdateAnimation then
 * advances walk frames by movement speed, and AddAnimQuad draws the current frame.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using static PSM_Pygmy_Lib.Pyg_Graphics;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Dorrevex
{
	public class CUnitDainichi : CUnitBase
	{
		/// <summary>
		/// Values are laid out in groups of four directions (UL, UR, DR, DL), so adding a direction
		/// offset of 0 to 3 to a group's first value selects the table for that direction.
		/// </summary>
		public enum AnimStates
		{
			ANIM_WALK_UL = 0,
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
			ANIM_EAT_DL
		};

		public enum AnimationTypes
		{
			ADVANCE_BY_ONE = 0,
			ADVANCE_BY_CUSTOM = 1
		};

		/// <summary>
		/// Set from the AnimStates name count, which is 12, and sizes both static arrays below.
		/// </summary>
		public static int miNumAnimations;
		public static Pyg_SpriteAnimation[] pAnimTables;
		public static List<int> mpSharedEatList;
		public static List<int> mpSharedTekiList;
		/// <summary>
		/// One entry per animation, where 1 means frames advance by movement speed in
		/// UpdateAnimation and 0 means they advance with elapsed time.
		/// </summary>
		public static int[] mirgAnimHacks;

		/// <summary>
		/// Relies on LoadAnimations having already run, since it reads mpSharedEatList and
		/// pAnimTables.
		/// </summary>
		public CUnitDainichi(float posx, float posy)
		{
			miExistsFlag = 1;
			miUnitKind = 110;
			miUnitKind2 = 0;
			miUnitState = 0;

			this.mfSize = 1.0f;

			// miUnitKind is set to 110 just above, so this chain gives mfPowerMax 1600 and the
			// unit starts at half, 800.
			if (miUnitKind == 100)
			{
				mfPowerMax = 100;
			}
			if (miUnitKind == 101)
			{
				mfPowerMax = 300;
			}
			if (miUnitKind == 102)
			{
				mfPowerMax = 200;
			}
			if (miUnitKind == 103)
			{
				mfPowerMax = 150;
			}

			//Dainichi
			if (miUnitKind == 110)
			{
				mfPowerMax = 1600;
			}
			if (miUnitKind == 111)
			{
				mfPowerMax = 1300;
			}

			if (miUnitKind == 112)
			{
				mfPowerMax = 5000;
			}
			if (miUnitKind == 113)
			{
				mfPowerMax = 5000;
			}

			if (miUnitKind == 114)
			{
				mfPowerMax = 15000;
			}
			if (miUnitKind == 115)
			{
				mfPowerMax = 6000;
			}

			if (miUnitKind == 116)
			{
				mfPowerMax = 12000;
			}

			mfPower = (float)mfPowerMax / 2.0f;

			//Consumption Count hack variables.
			this.miYoubunS_Eaten = 0;
			this.miYoubunN_Eaten = 0;

			this.miAliveCount = 0;

			this.mfPosX = mfDestX = posx;
			this.mfPosY = mfDestY = posy;
			this.mfPosZ = 0.0f;
			this.mfQArcTan_Radians = 0.0f;

			// Every instance shares one list object, so changing it affects all units of this
			// kind.
			mpEatList = mpSharedEatList;
			
			mpRefSprite[0] = SpriteMgr.GetTileSprite("dainichi01.png");
			mpRefSprite[1] = SpriteMgr.GetTileSprite("dainichi01.png");

			miDestWidth = mpRefSprite[0].GetTileWidth(0);
			miDestHeight = mpRefSprite[0].GetTileHeight(0);

			//Dainichi's Table.
			this.miEnumState = (int)AnimStates.ANIM_WALK_UL;
			// Starts in the walking group; Update later adds a direction offset to this base.
			this.mpAnimState.ChangeAnimation(pAnimTables[this.miEnumState]);
		}

		public override void AddAnimQuad()
		{
			int SubImage = this.mpAnimState.mpCurAnim.miSpriteIndex;
			int CurFrame = this.mpAnimState.miCurFrame;

			int dw = this.mpAnimState.mpCurAnim.GetCol(CurFrame);
			int dh = this.mpAnimState.mpCurAnim.GetRow(CurFrame);
			int dt = this.mpAnimState.mpCurAnim.GetRegion(CurFrame);
			bool flip = this.mpAnimState.mpCurAnim.GetFlip(CurFrame);

			// Units lowered past -5 on Z are drawn at a fixed depth of 0.2 instead of being sorted
			// by their Y position.
			float zdepth = mfPosZ > -5.0f ? CUtil.YPosToZDepth(mfPosY) : 0.2f;
			// Brightness is 0.5 normally and 1.0 while the damage flag is 1.
			float custombright = 0.5f + 0.5f * (float)this.miTakingDamagedFlag;

			this.mpRefSprite[SubImage].AddQuad(
				mfPosX,
				mfPosY + mfPosZ,
				miDestWidth,
				miDestHeight,
				mfSize,
				0.0f,
				dw,
				dh,
				dt,
				flip,
				CUtil.mpv2HalfOffset,
				zdepth,
				custombright
			);
		}

		public static void LoadAnimations()
		{
			// Food kinds scanned by FoodScan_TekiDainichi. Kind 40 appears twice, so its units are
			// checked twice; the strict less-than test keeps the result the same.
			mpSharedEatList = new List<int>();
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

            mpSharedTekiList = new List<int>();

            miNumAnimations = System.Enum.GetNames(typeof(AnimStates)).Length;

			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

			//Hacked Animations, that don't need movement advancement.
			mirgAnimHacks = new int[miNumAnimations];

			int enote;
			for (enote = 0; enote < miNumAnimations; enote++)
			{
				mirgAnimHacks[enote] = 0;
			}

			//Some temp values.
			float dd = 4.0f;
			dd = 1.0f;
			// The second AddFrame argument steps through the columns and the third picks the row
			// for a direction pair; the flipped calls mirror the same cells for the opposite side.
			Pyg_SpriteAnimation ptemp = new Pyg_SpriteAnimation();

			//ANIM_WALK_UL
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrame(0, 0, 0, dd);
			ptemp.AddFrame(0, 1, 0, dd);
			ptemp.AddFrame(0, 2, 0, dd);
			ptemp.AddFrame(0, 3, 0, dd);
			ptemp.AddFrame(0, 4, 0, dd);
			ptemp.AddFrame(0, 5, 0, dd);

			// The four walk tables loop, while the attack tables below play once.
			ptemp.mbLoopAnim = true;

			pAnimTables[0] = ptemp;
			mirgAnimHacks[0] = 1;

			//ANIM_WALK_UR
			dd = 1.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrameFlipped(0, 0, 0, dd);
			ptemp.AddFrameFlipped(0, 1, 0, dd);
			ptemp.AddFrameFlipped(0, 2, 0, dd);
			ptemp.AddFrameFlipped(0, 3, 0, dd);
			ptemp.AddFrameFlipped(0, 4, 0, dd);
			ptemp.AddFrameFlipped(0, 5, 0, dd);

			ptemp.mbLoopAnim = true;

			pAnimTables[1] = ptemp;
			mirgAnimHacks[1] = 1;

			//ANIM_WALK_DR
			dd = 1.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrame(0, 0, 1, dd);
			ptemp.AddFrame(0, 1, 1, dd);
			ptemp.AddFrame(0, 2, 1, dd);
			ptemp.AddFrame(0, 3, 1, dd);
			ptemp.AddFrame(0, 4, 1, dd);
			ptemp.AddFrame(0, 5, 1, dd);

			ptemp.mbLoopAnim = true;

			pAnimTables[2] = ptemp;
			mirgAnimHacks[2] = 1;

			//ANIM_WALK_DL
			dd = 1.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrameFlipped(0, 0, 1, dd);
			ptemp.AddFrameFlipped(0, 1, 1, dd);
			ptemp.AddFrameFlipped(0, 2, 1, dd);
			ptemp.AddFrameFlipped(0, 3, 1, dd);
			ptemp.AddFrameFlipped(0, 4, 1, dd);
			ptemp.AddFrameFlipped(0, 5, 1, dd);

			ptemp.mbLoopAnim = true;

			pAnimTables[3] = ptemp;
			mirgAnimHacks[3] = 1;

			//ANIM_ATTACK_UL
			dd = 10.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrame(0, 0, 2, dd);
			ptemp.AddFrame(0, 1, 2, dd);
			ptemp.AddFrame(0, 2, 2, dd);
			ptemp.AddFrame(0, 3, 2, dd);
			ptemp.AddFrame(0, 5, 2, dd);

			ptemp.mbLoopAnim = false;

			pAnimTables[4] = ptemp;
			mirgAnimHacks[4] = 0;

			//ANIM_EAT_UL
			pAnimTables[8] = ptemp;
			mirgAnimHacks[8] = 0;

			//ANIM_ATTACK_UR
			dd = 10.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrameFlipped(0, 0, 2, dd);
			ptemp.AddFrameFlipped(0, 1, 2, dd);
			ptemp.AddFrameFlipped(0, 2, 2, dd);
			ptemp.AddFrameFlipped(0, 3, 2, dd);
			ptemp.AddFrameFlipped(0, 5, 2, dd);

			ptemp.mbLoopAnim = false;

			pAnimTables[5] = ptemp;
			mirgAnimHacks[5] = 0;

			//ANIM_EAT_UR
			pAnimTables[9] = ptemp;
			mirgAnimHacks[9] = 0;

			//ANIM_ATTACK_DR
			dd = 10.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrame(0, 0, 3, dd);
			ptemp.AddFrame(0, 1, 3, dd);
			ptemp.AddFrame(0, 2, 3, dd);
			ptemp.AddFrame(0, 3, 3, dd);
			ptemp.AddFrame(0, 5, 3, dd);

			ptemp.mbLoopAnim = false;

			pAnimTables[6] = ptemp;
			mirgAnimHacks[6] = 0;

			//ANIM_EAT_DR
			pAnimTables[10] = ptemp;
			mirgAnimHacks[10] = 0;

			//ANIM_ATTACK_DL
			dd = 10.0f;
			ptemp = new Pyg_SpriteAnimation();
			ptemp.SetSpriteIndex(0);

			ptemp.AddFrameFlipped(0, 0, 3, dd);
			ptemp.AddFrameFlipped(0, 1, 3, dd);
			ptemp.AddFrameFlipped(0, 2, 3, dd);
			ptemp.AddFrameFlipped(0, 3, 3, dd);
			ptemp.AddFrameFlipped(0, 5, 3, dd);

			ptemp.mbLoopAnim = false;

			pAnimTables[7] = ptemp;
			mirgAnimHacks[7] = 0;

			//ANIM_EAT_DL
			pAnimTables[11] = ptemp;
			mirgAnimHacks[11] = 0;
		}

		protected void FoodScan_TekiDainichi(out float fFoodDistSqrd)
		{
			bool bFoodTargetExists = true;

			//Check if target actually exists.
			if (this.mpLockFoodRef == null)
			{
				bFoodTargetExists = false;
			}
			else if (this.mpLockFoodRef.miExistsFlag == 0)
			{
				bFoodTargetExists = false;
			}
			else if (this.mpLockFoodRef.miUnitKind < 30 && this.mpLockFoodRef.miUnitKind >= 50)
			{
				bFoodTargetExists = false;
			}

			// 250000 is 500 squared. When no rescan happens, the out value stays at this default
			// rather than the distance to the kept target.
			fFoodDistSqrd = 250000.0f;

			//Search every eat targets.
			if (CUtil.RandInterp(100) == 0 || this.miAliveCount <= 1 || bFoodTargetExists == false)
			{
				float fbestDistance;
				fFoodDistSqrd = fbestDistance = 250000.0f;
				// The lock is cleared first, so it stays null if no unit of any eat kind lies
				// within 500 units.
				this.mpLockFoodRef = null;

				foreach (int key in this.mpEatList)
				{
					CUnitList Zoom = CUtil.mpKindListLookup[key];

					foreach (CUnitBase entry in Zoom.mpUnits)
					{
						float tempdist = (mfPosX - entry.mfPosX) * (mfPosX - entry.mfPosX) +
						(mfPosY - entry.mfPosY) * (mfPosY - entry.mfPosY);

						if (tempdist < fbestDistance)
						{
							fFoodDistSqrd = fbestDistance = tempdist;

							// A new lock resets miLockFoodID to -1, which keeps the 1501 check in
							// the eating state from blocking the bite.
							this.miLockFoodID = -1;
							this.mpLockFoodRef = entry;
						}
					}
				}
			}
		}

		public override void Update(float fTimeInterp)
		{
			//Respawn
			if (mfPower < 0)
			{
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);

				CUnitEffect instance;

				//Add Sparks.
				for (int itt = 0; itt < 20; itt++)
				{
					instance = new CUnitEffect(303, 11);

					instance.miExistsFlag = 1;
					instance.miUnitKind = 80;
					instance.miUnitKind2 = 303;
					instance.mfSize = 1.0f;
					instance.miAliveCount = 0;

					instance.mfPosX = mfPosX;
					instance.mfPosY = mfPosY;

					instance.mfQArcTan_Radians = 0.0f;
					// For a non-negative Rand, horizontal speed spans -5.0 to 4.9, vertical speed
					// spans 0 to -9.9 (upward), and spin spans -2.0 to 2.9.
					instance.mfVelX = (float)((CUtil.Rand % 100)-50) / 10.0f;
					instance.mfVelY = -(float)((CUtil.Rand % 100)) / 10.0f;
					instance.mfQVArcTan_Radians = (float)((CUtil.Rand % 50)-20) / 10.0f;

					CUtil.mpEffectListRef.Add(instance);
				}

				this.miAliveCount = 0;
				this.miExistsFlag = 0;

				Destroy();
				CUtil.mpTekiListRef.Remove(this);
				return;
			}

			float fFriendDistSqrd;
			FriendScan_SameTekiType(110, out mpLockFriendRef, out fFriendDistSqrd);

			float fFoodDistSqrd;
			FoodScan_TekiDainichi(out fFoodDistSqrd);

			float dx, dy, diffdist;

			//Idle State.
			if (miUnitState == 0)
			{
				if (CUtil.RandInterp(300) == 0)
				{
					miUnitState = 1;
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.SwitchAnimation(pAnimTables[miEnumState]);
				}

				dx = mfPosX - mfDestX;
				dy = mfPosY - mfDestY;
				diffdist = (float)Math.Sqrt(dx * dx + dy * dy);

				// A new wander point within 150 units on each axis is picked when the unit is near
				// its point, on a random 1-in-100 roll, or once it leaves the 800 by 550 area.
				if (diffdist < 32 || mfAliveCount == 0 || CUtil.RandInterp(100) == 0 ||
					mfPosX < 0.0f || mfPosX > 800.0f || mfPosY < 0.0f || mfPosY > 550)
				{
					mfDestX = mfPosX + (CUtil.Rand % 300) - 150;
					mfDestY = mfPosY + (CUtil.Rand % 300) - 150;
				}

				mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(
					mfDestY - mfPosY, mfDestX - mfPosX
					);

				mfVV = 0.2f;
			}

			//Chasing State
			if (miUnitState == 1 && FoodTargetExists())
			{
				dx = mfPosX - mpLockFoodRef.mfPosX;
				dy = mfPosY - mpLockFoodRef.mfPosY;
				diffdist = (float)Math.Sqrt(dx * dx + dy * dy);

				mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2(
					mpLockFoodRef.mfPosY - mfPosY, mpLockFoodRef.mfPosX - mfPosX
					);

				mfVV = 0.3f;

				//Annoy friends.
				if (FriendTargetExists())
				{
					float DaintoFriendDist = (float)Math.Sqrt(
						(mfPosX - mpLockFriendRef.mfPosX) * (mfPosX - mpLockFriendRef.mfPosX) +
						(mfPosY - mpLockFriendRef.mfPosY) * (mfPosY - mpLockFriendRef.mfPosY)
					);

					// Within 64 units of a friend, for 30 of every 100 alive counts, the movement
					// heading turns about half a circle away. mfQHArcTan_Radians still points at
					// the food, so the sprite keeps facing it while moving off.
					if (DaintoFriendDist < 64)
					{
						if (this.miAliveCount % 100 < 30)
						{
							mfQArcTan_Radians = (float)Math.Atan2(
							mpLockFriendRef.mfPosY - mfPosY, mpLockFriendRef.mfPosX - mfPosX
							) + 3.14f;
						}
					}
				}

				// Reaching within 32 units stops movement and switches to the attack group.
				// Otherwise, a 1-in-800 roll drops back to idle.
				if (diffdist < 32)		//Eat target.
				{
					miUnitState = 2;
					ResetUnitStateCount();

					mfVV = 0.0f;
					miEnumState = (int)AnimStates.ANIM_ATTACK_UL;

					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
				else
				{
					if (CUtil.RandInterp(800) == 0)
					{
						miUnitState = 0;
						ResetUnitStateCount();

						miEnumState = 0;
						mpAnimState.SwitchAnimation(pAnimTables[miEnumState]);
					}
				}
			}

			//Eating State
			if (miUnitState == 2)
			{
				IncrementUnitStateCount(fTimeInterp);

				if (FoodTargetExists())
				{
					//Eat when target is very close.
					if (mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50 && this.miLockFoodID != 1501)
					{
						mfVV = 0.0f;

						//Do damage
						if (UnitStateCountEquals(40))
						{
							Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit58_c_sWAV, 1.0f, true);
							mpLockFoodRef.mfPower -= 100.0f;
							mpLockFoodRef.miTakingDamagedFlag = 1;
							mpLockFoodRef.miTakingDamagedCount = 0;

							Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);

							if (mfPower > mfPowerMax)
								mfPower = mfPowerMax;

							CUnitEffect instance;

							//Make blood effect.
							for (int itt = 0; itt < 3; itt++)
							{
								instance = new CUnitEffect(291, 1);

								instance.miExistsFlag = 1;
								instance.miUnitKind = 80;
								instance.miUnitKind2 = 291;
								instance.mfSize = 1.0f;
								instance.miAliveCount = 0;

								instance.mfPosX = mpLockFoodRef.mfPosX;
								instance.mfPosY = mpLockFoodRef.mfPosY;
								instance.mfPosZ = 0.0f;

								instance.mfQArcTan_Radians = 0.0f;
								instance.mfVelX = (float)((CUtil.Rand % 100)-50) / 20.0f;
								instance.mfVelY = -(float)((CUtil.Rand % 100)) / 20.0f;
								instance.mfQVArcTan_Radians = (float)((CUtil.Rand % 50)-20) / 20.0f;

								CUtil.mpEffectListRef.Add(instance);
							}

							// A target pushed below zero power is released so the next scan picks
							// a new one.
							if (mpLockFoodRef.mfPower < 0.0f)
							{
								mpLockFoodRef = null;
							}
						}
					}
				}

				if (miUnitState_Count > 60)
				{
					miUnitState = 1;
					ResetUnitStateCount();

					miEnumState = 0;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
			}

			// Adds 6.28 to map Atan2 results into the range 0 to 2π. Without this, the int cast
			// below would truncate negative values toward zero and merge the two sectors next to
			// angle 0.
			if (mfQArcTan_Radians < 0)
				mfQArcTan_Radians += 3.14f * 2.0f;

			if (mfQHArcTan_Radians < 0)
				mfQHArcTan_Radians += 3.14f * 2.0f;

			mfPosX += (float)Math.Cos(mfQArcTan_Radians) * mfVV * fTimeInterp;
			mfPosY += (float)Math.Sin(mfQArcTan_Radians) * mfVV * fTimeInterp;

			//Dainichi only use walk animations except eating angle.
			int RegionNum = ((int)(mfQHArcTan_Radians * 0.636942f) + 2) % 4;
			mpAnimState.SwitchAnimation(pAnimTables[miEnumState + RegionNum]);

			//Offset Animation by movement.
			mfAni += mfVV / 8.0f;

			UpdateCommon(fTimeInterp);
			CullQuad();
		}

		public override void UpdateAnimation(float fTimeInterp)
		{
			// The -1 check guards the array index. Flagged walk tables advance by mfVV/8 per time
			// unit, so chasing at 0.3 advances 0.0375 and the frames freeze when mfVV is 0.
			if (miEnumState == -1 || mirgAnimHacks[miEnumState] == 0)
			{
				mpAnimState.Update(fTimeInterp);
				return;
			}

			mpAnimState.Update(mfVV / 8.0f * fTimeInterp);
		}

	}
}
