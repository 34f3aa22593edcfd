/*
 * Runs a creature unit that wanders, hunts enemies, eats food, lays eggs and dies when its power
 * runs out; Update drives it once per frame and UpdateAnimation animates it. LoadAnimations must
 * run before any instance is built, because it fills the static clip table, the per-clip advance
 * rules and the shared eat and enemy lists that the constructor and both update methods read.
 * Update is a two-state machine (wander and hungry) with a nested wandering, attacking or eating
 * action. Each action stores a base clip in miEnumState, and the facing heading adds 0 to 3 to
 * reach the directional variant. UpdateAnimation then advances that clip by the rule stored for
 * the base clip, and every tuning value comes from the CharPara entry selected by miUnitID.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Dorrevex
{
	/// <summary>
	/// Instances share every clip and both target lists through static fields, so only position,
	/// power, size, headings and states belong to each unit.
	/// </summary>
	public class CUnitGamou : CUnitBase
	{
		/// <summary>
		/// Count of AnimStates members, set by LoadAnimations; it sizes pAnimTables and
		/// mirgAnimHacks.
		/// </summary>
		public static int miNumAnimations;
		/// <summary>
		/// One clip per AnimStates value, indexed by the enum's integer value; filled once by
		/// LoadAnimations and read by every instance.
		/// </summary>
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		/// <summary>
		/// Order matters: the walk, attack and eat groups each list four directions in a row (UL,
		/// UR, DR, DL), because Update picks a clip as base state plus a direction index 0..3.
		/// Reordering a group or inserting a member inside one changes which clip plays for a
		/// heading.
		/// </summary>
		public enum AnimStates
		{
			ANIM_WALK_UL,
			ANIM_WALK_UR,			
			ANIM_WALK_DR,
			ANIM_WALK_DL,
			ANIM_DIE_LEFT,
			ANIM_DIE_RIGHT,
			ANIM_TAMAGO,
			ANIM_ATTACK_UL,
			ANIM_ATTACK_UR,			
			ANIM_ATTACK_DR,
			ANIM_ATTACK_DL,
			ANIM_EAT_UL,
			ANIM_EAT_UR,			
			ANIM_EAT_DR,
			ANIM_EAT_DL
		};

		/// <summary>
		/// Tells UpdateAnimation how to advance a clip: by frame time, by frame time scaled by
		/// movement speed, or held back so the clip plays only during the last part of an eat or
		/// attack timer.
		/// </summary>
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,
			ADVANCE_BY_CUSTOM,
			ADVANCE_BY_ONE_EATSPEED,
			ADVANCE_BY_ONE_ATKSPEED_G,
			ADVANCE_BY_ONE_ATKSPEED_A
		};				
		
		/// <summary>
		/// LoadAnimations must have run first, since pAnimTables and the shared lists are read here
		/// and are null until then; miUnitID must be a valid index into CharPara.mpParams.
		/// </summary>
		public CUnitGamou(int unitID, float posx, float posy)
		{
			miUnitKind = 34;			
			miUnitID = unitID;
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite (CharPara.mpParams[miUnitID].msSpriteName1);
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite (CharPara.mpParams[miUnitID].msSpriteName2);
			miEnumState = (int)AnimStates.ANIM_WALK_UL;
			mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
			mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
			mfPower = CharPara.mpParams[miUnitID].miPowerStart;
			mfSize = CharPara.mpParams[miUnitID].mfSizeInitial;
			miAliveCount = 0;
			miDestWidth = mpRefSprite[0].GetTileWidth (0);
			miDestHeight = mpRefSprite[0].GetTileHeight (0);
			mfPosX = posx;		
			mfPosY = posy;
			// The first wander target is offset from the spawn point by Rand%300-150 on each axis,
			// which spans -150..149 when Rand is non-negative.
			mfDestX = mfPosX+CUtil.Rand%300-150;
			mfDestY = mfPosY+CUtil.Rand%300-150;
			
			// These assign references, not copies, so every instance works on the same two lists
			// and a change made through one unit is seen by all.
			mpEatList = mpSharedEatList;
			mpTekiList = mpSharedTekiList;
		}
		
		/// <summary>
		/// Unit kinds this class eats and fights; LoadAnimations builds them and the constructor
		/// hands them to each instance.
		/// </summary>
		public static List<int> mpSharedEatList;
		public static List<int> mpSharedTekiList;

		/// <summary>
		/// Advance rule per clip, an AnimationTypes value for each AnimStates index.
		/// UpdateAnimation looks it up with the base state, so all four directional variants of a
		/// group must share one rule.
		/// </summary>
		public static int[] mirgAnimHacks;
	
		/// <summary>
		/// Builds the shared lists and every clip. Calling it again replaces the static arrays and
		/// lists, but units already built keep their references to the old lists.
		/// </summary>
		public static void LoadAnimations()
		{			
			mpSharedEatList = new List<int>();
			mpSharedEatList.Add (60);
			mpSharedEatList.Add (35);
			mpSharedEatList.Add (30);			
			mpSharedEatList.Add (31);			
			mpSharedEatList.Add (32);			
			
			mpSharedTekiList = new List<int>();
			mpSharedTekiList.Add (1000);
			
			// Counting the enum members sizes the arrays for any added state, but each new entry
			// stays null unless a clip is assigned below.
			miNumAnimations = Enum.GetNames (typeof(AnimStates)).Length;
			
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			mirgAnimHacks = new int[miNumAnimations];
			
			// Every clip defaults to plain time-based advance; entries not overwritten below, such
			// as ANIM_TAMAGO, keep this rule.
			for(int i=0; i<miNumAnimations; i++)
			{
				mirgAnimHacks[i] = (int)AnimationTypes.ADVANCE_BY_ONE;
			}
			
			
			float local_AnimSpeed = 4.0f;
			// Walk frames use a frame time of 1.0 because their advance is scaled by movement
			// speed (ADVANCE_BY_CUSTOM), so the walk cycle speeds up and slows with mfVV and
			// freezes when it is zero.
			local_AnimSpeed = 1.0f;
			Pyg_SpriteAnimation Anim = new Pyg_SpriteAnimation ();
			// Animation Sequence Up-Left
			Anim.SetSpriteIndex (0);
			// Each sequence steps the second argument 0..5 while the third stays fixed. The
			// mirrored direction of each pair repeats the same arguments through AddFrameFlipped.
			Anim.AddFrame (0, 0, 0, local_AnimSpeed);
			Anim.AddFrame (0, 1, 0, local_AnimSpeed);
			Anim.AddFrame (0, 2, 0, local_AnimSpeed);												
			Anim.AddFrame (0, 3, 0, local_AnimSpeed);												
			Anim.AddFrame (0, 4, 0, local_AnimSpeed);												
			Anim.AddFrame (0, 5, 0, local_AnimSpeed);												
			Anim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_UL] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
	
			// Animation Sequence Up-Right
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 0, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 0, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 0, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 3, 0, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 4, 0, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 5, 0, local_AnimSpeed);												
			Anim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_UR] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
			
			// Animation Sequence Down-Right
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 1, local_AnimSpeed);
			Anim.AddFrame (0, 1, 1, local_AnimSpeed);
			Anim.AddFrame (0, 2, 1, local_AnimSpeed);												
			Anim.AddFrame (0, 3, 1, local_AnimSpeed);												
			Anim.AddFrame (0, 4, 1, local_AnimSpeed);												
			Anim.AddFrame (0, 5, 1, local_AnimSpeed);												
			Anim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DR] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;

			// Animation Sequence Down-Left
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 1, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 1, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 1, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 3, 1, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 4, 1, local_AnimSpeed);												
			Anim.AddFrameFlipped (0, 5, 1, local_AnimSpeed);												
			Anim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DL] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;	
			
			// Death clips advance by plain time and set no loop flag, unlike the walk clips.
			local_AnimSpeed = 6.0f;
			
			// Animation Sequence Die Right
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 2, local_AnimSpeed);
			Anim.AddFrame (0, 1, 2, local_AnimSpeed);
			Anim.AddFrame (0, 2, 2, local_AnimSpeed);
			Anim.AddFrame (0, 3, 2, local_AnimSpeed);
			pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_DIE_RIGHT] = (int)AnimationTypes.ADVANCE_BY_ONE;
	
			local_AnimSpeed = 6.0f;
			
			// Animation Sequence Die Left
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 2, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 2, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 2, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 3, 2, local_AnimSpeed);
			pAnimTables[(int)AnimStates.ANIM_DIE_LEFT] = Anim;
			mirgAnimHacks[(int)AnimStates.ANIM_DIE_LEFT] = (int)AnimationTypes.ADVANCE_BY_ONE;		
			
			// Tamago Animation
			Anim = new Pyg_SpriteAnimation ();
			// A single frame used only for eggs; it gets no advance rule of its own and belongs to
			// none of the directional groups.
			Anim.SetSpriteIndex(0);
			Anim.AddFrame(0, 0, 3, local_AnimSpeed );
			pAnimTables[(int)AnimStates.ANIM_TAMAGO] = Anim;
			
			// Eat upleft
			local_AnimSpeed = 4;
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 4, local_AnimSpeed);
			Anim.AddFrame (0, 1, 4, local_AnimSpeed);
			Anim.AddFrame (0, 2, 4, local_AnimSpeed);
			Anim.AddFrame (0, 3, 4, local_AnimSpeed);
			Anim.AddFrame (0, 4, 4, local_AnimSpeed);
			Anim.AddFrame (0, 5, 4, local_AnimSpeed);
			// Ends back on frame 0 and does not loop, so once played the unit holds its first eat
			// frame until the eat timer expires.
			Anim.AddFrame (0, 0, 4, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_UL] = Anim;	
			// EATSPEED holds the clip back until near the end of the eat timer, as worked out in
			// UpdateAnimation.
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			// Eat upright
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 3, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 4, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 4, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 0, 4, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_UR] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 5, local_AnimSpeed);
			Anim.AddFrame (0, 1, 5, local_AnimSpeed);
			Anim.AddFrame (0, 2, 5, local_AnimSpeed);
			Anim.AddFrame (0, 3, 5, local_AnimSpeed);
			Anim.AddFrame (0, 4, 5, local_AnimSpeed);
			Anim.AddFrame (0, 5, 5, local_AnimSpeed);
			Anim.AddFrame (0, 0, 5, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_DR] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 3, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 4, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 5, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 0, 5, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_DL] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			// Kougeki groundup
			local_AnimSpeed = 4;
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 6, local_AnimSpeed);
			Anim.AddFrame (0, 1, 6, local_AnimSpeed);
			Anim.AddFrame (0, 2, 6, local_AnimSpeed);
			Anim.AddFrame (0, 3, 6, local_AnimSpeed);
			Anim.AddFrame (0, 4, 6, local_AnimSpeed);
			Anim.AddFrame (0, 5, 6, local_AnimSpeed);
			// The last frame is repeated and the clip does not loop, so it holds the final attack
			// pose.
			Anim.AddFrame (0, 5, 6, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = Anim;	
			// Attack clips are gated by the ground attack time in the same way eat clips are gated
			// by the eat speed.
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;	
			
			// Kougeki groundright
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 3, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 4, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 6, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 6, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;	
			
			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrame (0, 0, 7, local_AnimSpeed);
			Anim.AddFrame (0, 1, 7, local_AnimSpeed);
			Anim.AddFrame (0, 2, 7, local_AnimSpeed);
			Anim.AddFrame (0, 3, 7, local_AnimSpeed);
			Anim.AddFrame (0, 4, 7, local_AnimSpeed);
			Anim.AddFrame (0, 5, 7, local_AnimSpeed);
			Anim.AddFrame (0, 5, 7, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;	

			Anim = new Pyg_SpriteAnimation ();
			Anim.SetSpriteIndex (0);
			Anim.AddFrameFlipped (0, 0, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 1, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 2, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 3, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 4, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 7, local_AnimSpeed);
			Anim.AddFrameFlipped (0, 5, 7, local_AnimSpeed);
			Anim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = Anim;	
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;	
		}
	
		/// <summary>
		/// Runs one frame of behaviour: a random bonus, power drain and death, target scans, the
		/// wander or hungry logic, egg laying, then movement and clip selection. fTimeInterp scales
		/// movement and the hungry-state counter.
		/// </summary>
		public override void Update (float fTimeInterp)
		{
			// When the roll on miMoriUpChance comes up 0, CSaveData.MoriPow rises by one.
			if(CUtil.RandInterp (CharPara.mpParams[miUnitID].miMoriUpChance)==0)
			{
				CSaveData.MoriPow++;
			}
			
			// Reduce health over time.	
			
			if(AliveCountModulus (CharPara.mpParams[miUnitID].miPowerDownInterval))
			{
				// Power falls by one each time AliveCountModulus reports that the drain interval
				// has come round.
				mfPower -= 1;	
			}

			// Die.
		
			if(mfPower<0)
			{
				// Splits the facing heading into four sectors. 0.636942 is close to 2/π, so the
				// product counts quarter turns, and +2 mod 4 turns that count into a clip index.
				// Example: heading 0 gives (0+2)%4 = 2, and heading 4.0 gives (int)2.55 = 2, then
				// (2+2)%4 = 0. Sectors 1 and 2 use the unflipped death frames.
				int v = ((int)(mfQHArcTan_Radians*0.636942f)+2)%4;			
				if( v==1 || v==2 )
				{
					miEnumState = (int)AnimStates.ANIM_DIE_RIGHT;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
				}
				else
				{
					miEnumState = (int)AnimStates.ANIM_DIE_LEFT;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
				}				
				
				// The death clip is chosen before the corpse unit is built from this one. The
				// early return skips the clip lookup at the end, where base 4 or 5 plus a sector
				// would index attack clips.
				CUnitShitai shitai = new CUnitShitai (this);
				CUtil.mpShitaiListRef.Add (shitai);				
				
				miExistsFlag = 0;
				this.Destroy ();
				CUtil.mpGamouListRef.Remove (this);
				return;
			}

			// Scan for My Own Kind
			
			float f = 0;			
			
			// The friend scan runs only when RandInterp(100) returns 0 or mfAliveCount is zero, so
			// mpLockFriendRef can be out of date between scans.
			if(CUtil.RandInterp (100)==0 || mfAliveCount==0)
			{
				this.FriendScan_SameType (out mpLockFriendRef, out f);
			}

			// Scan for Food
			
			FoodScan_Type1 ();

			// Scan for Enemy
			
			TekiScan_Type1 ();

			// Start Behaviour Tree
			
			if (miUnitState == (int)UnitStates.UNIT_WANDER)
			{
				// Time to eat?
				if (mfPower < CharPara.mpParams[miUnitID].miHungerStartLimit)
				{
					// Start eating
					
					miUnitState = (int)UnitStates.UNIT_HUNGRY;
                    // The hungry block below is a separate if, not an else, so it also runs in
                    // this same Update right after the switch.
                    ResetUnitStateCount ();
					miAnimState = (int)AttackState.WANDERING;
					ResetAnimStateCount ();					
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
				}
				else
				{
					// Scan for enemies
					
					float found_distance = 9999;
					
					// This branch compares TekiDetect's result directly with miEnemySearchRange
					// and miEatDistance, while the hungry branch compares squared distances with
					// miEatDistance_Squared.
					found_distance = TekiDetect ();
						
					// Once an attack has started, this branch keeps running until the attack timer
					// ends, even if the enemy has left range or is gone.
					if(miAnimState == (int)AttackState.ATTACKING || (found_distance < CharPara.mpParams[miUnitID].miEnemySearchRange && TekiTargetExists()))
					{
						// Found a new Enemy, Check if we are already attacking an enemy	
						
						mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;
						
						// An attack starts only from the wandering action and only within
						// miEatDistance; further out, only the chase speed is set here.
						if(miAnimState == (int)AttackState.WANDERING && found_distance < CharPara.mpParams[miUnitID].miEatDistance)
						{
							
							miAnimState = (int)AttackState.ATTACKING;
							ResetAnimStateCount ();
							miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);								
						}
						
						if(miAnimState == (int)AttackState.ATTACKING)
						{
							// The unit stands still for the whole attack.
							mfVV = 0;
						}
						
						// Check if attack time is finished.
						
						if(miAnimState == (int)AttackState.ATTACKING && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
						{
							// Switch back to WANDERING and ATK Target lost.
							
							miAnimState = (int)AttackState.WANDERING;
							// The hit lands when the attack timer expires, not when it starts; if
							// the target is gone by then, only the first sound plays and no damage
							// is dealt.
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							
							// Attack target
							
							Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit09_sWAV,1.0f,true);
							
							if(TekiTargetExists())
							{
								mpLockTekiRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
								mpLockTekiRef.miTakingDamagedFlag = 1;
								mpLockTekiRef.miTakingDamagedCount = 0;
								Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV,1.0f,true);

								if(mfPower>mfPowerMax)
								{
									mfPower = mfPowerMax;
								}
	
								// Create Heart Effect
	
								for(int i=0; i<3; i++)
								{
									// Three effect units spawn at the target with random drift. If
									// Rand is non-negative, mfVelX runs from -2.5 to 2.45 and
									// mfVelY from -4.95 to 0.
									CUnitEffect effect = new CUnitEffect (291, 1);
									effect.miExistsFlag = 1;					
									effect.miUnitKind = 80;
									effect.miUnitKind2 = 291;
									effect.mfSize = 1.0f;
									effect.miAliveCount = 0;							
									effect.mfPosX = mpLockTekiRef.mfPosX;
									effect.mfPosY = mpLockTekiRef.mfPosY;
									effect.mfPosZ = 0;
									effect.mfQArcTan_Radians = 0;						
									effect.mfVelX = (CUtil.Rand%100-50)/20.0f;
									effect.mfVelY = -(CUtil.Rand%100)/20.0f;
									effect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;							
									CUtil.mpEffectListRef.Add (effect);									
								}									
							
							}
						}						
					}
					else
					{						
					
						// Also random walk if no food targets present and no enemies near
						
						float test3 = (mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY);
						// A new random destination is picked when the unit is within 32 units of
						// the old one (squared, 1024), when RandInterp(500) returns 0, or when it
						// is outside the box -20..820 by -20..570.
						if(test3<32*32 || CUtil.RandInterp (500)==0 || mfPosX<-20 || mfPosX >820 || mfPosY<-20 || mfPosY >570)
						{
							mfDestX = mfPosX+CUtil.Rand%300-150;
							mfDestY = mfPosY+CUtil.Rand%300-150;						
						}	

						// Both headings point at the destination: mfQArcTan_Radians steers
						// movement and mfQHArcTan_Radians chooses the clip direction.
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2 (mfDestY-mfPosY, mfDestX-mfPosX);	
						mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;				
					}
					
					// Separation code
					
					if(FriendTargetExists())
					{
						float test3 = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
						// 256 is 16 squared, so a friend closer than 16 units triggers separation,
						// but only for 8 of every 50 miAliveCount ticks (remainders 0..7).
						if(test3<256 && miAliveCount%50<8)
						{
							// Only the movement heading is turned away (+3.14 radians); the facing
							// heading is left alone, so the unit backs off without its sprite
							// turning round.
							mfQArcTan_Radians = (float)System.Math.Atan2 (mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX)+3.14f;
						}						
					}
				}												
			}
			
			// Hungry
			
			if(miUnitState == (int)UnitStates.UNIT_HUNGRY)
			{
				// Of the two states, only the hungry one advances the unit-state counter here.
				IncrementUnitStateCount (fTimeInterp);

				// Stop Eating
				
				if(mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
				{
					// Hunger ends only when power is strictly above miHungerEndLimit.
					miUnitState = (int)UnitStates.UNIT_WANDER;
                    ResetUnitStateCount ();
					miAnimState = (int)AttackState.WANDERING;
					ResetAnimStateCount ();					
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);					
				}
				else
				{	
					// If there is a target food object
					
					if(FoodTargetExists())
					{
						// Distance to target
						
						float test = (mfPosX-mpLockFoodRef.mfPosX)*(mfPosX-mpLockFoodRef.mfPosX)+(mfPosY-mpLockFoodRef.mfPosY)*(mfPosY-mpLockFoodRef.mfPosY);
						
						// Move towards the target
						
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2 (mpLockFoodRef.mfPosY-mfPosY, mpLockFoodRef.mfPosX-mfPosX);
						// Heading for food replaces the random walk, though separation can still
						// turn the movement heading for a few ticks.
						mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;

						// Separation code
						
						if(FriendTargetExists())
						{
							float test2 = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
							if(test2<256 && miAliveCount%50<8)
							{
								mfQArcTan_Radians = (float)System.Math.Atan2 (mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX)+3.14f;
							}						
						}
						
						// Stop Moving if Attack target reached					

						if(test < CharPara.mpParams[miUnitID].miEatDistance_Squared && FoodTargetExists ())	
						{	
							// Inside eat range the unit stops. Food kinds 40, 60, 42 and 41 start
							// the eat clip and any other kind starts an attack; both start only
							// from the wandering action, so a running timer is not restarted.
							mfVV = 0;
							
							// Attack based on target

							if(mpLockFoodRef.miUnitKind==40 || mpLockFoodRef.miUnitKind==60 || mpLockFoodRef.miUnitKind==42 || mpLockFoodRef.miUnitKind==41)
							{
								if(miAnimState == (int)AttackState.WANDERING)
								{
									miAnimState = (int)AttackState.EATING;
									ResetAnimStateCount ();
									miEnumState = (int)AnimStates.ANIM_EAT_UL;
									mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);								
								}
							}
							else if(test < CharPara.mpParams[miUnitID].miEatDistance_Squared && miAnimState == (int)AttackState.WANDERING)
							{
								miAnimState = (int)AttackState.ATTACKING;
								ResetAnimStateCount ();
								miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
								mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							}	
						}
						
						// Hack to see if eating count is finised, if so eat
						
						if(miAnimState == (int)AttackState.EATING && miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
						{
							// The bite resolves when the eat timer reaches miEatSpeed. The
							// distance is checked again, so no bite lands if the food is out of
							// reach at that moment.
							miAnimState = (int)AttackState.WANDERING;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							mfVV = 0;
							
							if(test < CharPara.mpParams[miUnitID].miEatDistance_Squared)
							{
								Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.eat02ex_sWAV,1.0f,true);							
								// Each bite heals by miEatHealAmt up to mfPowerMax, takes 0.1 from
								// the food's size, and grows this unit by mfSizeIncrement up to
								// 1.0.
								mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;
								mpLockFoodRef.mfSize -= 0.1f;
								mpLockFoodRef.miTakingDamagedFlag = 1;
								mpLockFoodRef.miTakingDamagedCount = 0;
							
								if(mfPower>mfPowerMax)
								{
									mfPower = mfPowerMax;
								}
														
								mfSize += CharPara.mpParams[miUnitID].mfSizeIncrement;
								
								if(mfSize>1.0)
								{
									mfSize = 1.0f;
								}
								
								
								for(int i=0; i<3; i++)
								{
									CUnitEffect effect = new CUnitEffect (291, 1);
									effect.miExistsFlag = 1;					
									effect.miUnitKind = 80;
									effect.miUnitKind2 = 291;
									effect.mfSize = 1.0f;
									effect.miAliveCount = 0;							
									effect.mfPosX = mpLockFoodRef.mfPosX;
									effect.mfPosY = mpLockFoodRef.mfPosY;
									effect.mfPosZ = 0;
									effect.mfQArcTan_Radians = 0;						
									effect.mfVelX = (CUtil.Rand%100-50)/20.0f;
									effect.mfVelY = -(CUtil.Rand%100)/20.0f;
									effect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;							
									CUtil.mpEffectListRef.Add (effect);									
								}
							}
							
							// Remove food if it is dead
							
							if(mpLockFoodRef.mfSize <= 0)
							{
								// Food whose size reaches zero or below is removed from its kind
								// list in CUtil.mpKindListLookup, destroyed and unlocked, and
								// miLockFoodID is set to 1501.
								mpLockFoodRef.miExistsFlag = 0;
								CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove (mpLockFoodRef);
								mpLockFoodRef.Destroy ();
								mpLockFoodRef = null;
								miLockFoodID = 1501;
							}			
						}
						
						// Check if attack time is finished.
						
						if(miAnimState == (int)AttackState.ATTACKING && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
						{
							// The attack path damages the target's power rather than its size.
							// mpLockFoodRef is still set here, because it is cleared above only on
							// the eating path, which has just set the action back to wandering.
							miAnimState = (int)AttackState.WANDERING;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							mfVV = 0;
							
							mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
							mpLockFoodRef.miTakingDamagedFlag = 1;
							mpLockFoodRef.miTakingDamagedCount = 0;
							Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV,1.0f,true);

							if(mfPower>mfPowerMax)
							{
								mfPower = mfPowerMax;
							}

							for(int i=0; i<3; i++)
							{
								CUnitEffect effect = new CUnitEffect (291, 1);
								effect.miExistsFlag = 1;					
								effect.miUnitKind = 80;
								effect.miUnitKind2 = 291;
								effect.mfSize = 1.0f;
								effect.miAliveCount = 0;							
								effect.mfPosX = mpLockFoodRef.mfPosX;
								effect.mfPosY = mpLockFoodRef.mfPosY;
								effect.mfPosZ = 0;
								effect.mfQArcTan_Radians = 0;						
								effect.mfVelX = (CUtil.Rand%100-50)/20.0f;
								effect.mfVelY = -(CUtil.Rand%100)/20.0f;
								effect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;							
								CUtil.mpEffectListRef.Add (effect);									
							}							
						}						
					}
					else
					{						
						// No target food object				
						
						// Random Walk
						
						float test3 = (mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY);
						// Same random-walk rule as in the wander state, used while hungry with no
						// food target.
						if(test3<32*32 || CUtil.RandInterp (500)==0 || mfPosX<-20 || mfPosX >820 || mfPosY<-20 || mfPosY >570)
						{
							mfDestX = mfPosX+CUtil.Rand%300-150;
							mfDestY = mfPosY+CUtil.Rand%300-150;
						}
						
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)System.Math.Atan2 (mfDestY-mfPosY, mfDestX-mfPosX);	
						mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;						
						
						// Separation code
						
						if(FriendTargetExists())
						{
							test3 = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
							if(test3<256 && miAliveCount%50<8)
							{
								mfQArcTan_Radians = (float)System.Math.Atan2 (mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX)+3.14f;
							}						
						}	
					}
				}
			}
			
			// Egg
			
			if(miAliveCount>1000 && CUtil.RandInterp (CharPara.mpParams[miUnitID].miBirthChance)==0 && mfPower > CharPara.mpParams[miUnitID].miBirthLimit)
			{
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV,1.0f,true);							
				
				// Laying an egg costs miBirthDamage power. It needs miAliveCount above 1000, a
				// roll of 0 on miBirthChance, and power above miBirthLimit.
				mfPower -= CharPara.mpParams[miUnitID].miBirthDamage;

				CUnitEgg egg = new CUnitEgg (miUnitID, 0, 0);
				egg.miExistsFlag = 1;					
				egg.miUnitKind = 21;
				egg.miUnitKind2 = CharPara.mpParams[miUnitID].miKindOfEgg;
				// The egg lands within miBirthFar of the parent on each axis; miBirthFar must be
				// positive, because Rand % 0 throws a DivideByZeroException.
				egg.mfPosX = mfPosX+CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;
				egg.mfPosY = mfPosY+CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;	
				egg.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite (CharPara.mpParams[egg.miUnitID].msSpriteName1);
				egg.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite (CharPara.mpParams[egg.miUnitID].msSpriteName2);			
				egg.miDestWidth = miDestWidth;
				egg.miDestHeight = miDestHeight;
				// The egg shows this class's single-frame Tamago clip and copies the parent's draw
				// size.
				egg.mpAnimState.ChangeAnimation (pAnimTables[(int)AnimStates.ANIM_TAMAGO]);	
				
				CUtil.mpTamagoListRef.Add (egg);							
			}

			// Atan2 returns values between -π and π, so one addition of 2*3.14 makes a negative
			// heading non-negative.
			if(mfQArcTan_Radians<0)			
				mfQArcTan_Radians += 2*3.14f;
			
			// Integer truncation rounds toward zero, so without this step a facing heading of -0.5
			// would land in the same sector as +0.5.
			if(mfQHArcTan_Radians<0)			
				mfQHArcTan_Radians += 2*3.14f;
				
			// Apply movement
			
			mfPosX += (float)System.Math.Cos(mfQArcTan_Radians)*mfVV * fTimeInterp;
			// The unit moves along the movement heading at mfVV per unit of fTimeInterp; mfVV is
			// zero while it eats or attacks.
			mfPosY += (float)System.Math.Sin(mfQArcTan_Radians)*mfVV * fTimeInterp;
			
			// Update anim state
			
			int animstate = ((int)(mfQHArcTan_Radians*0.636942f)+2)%4;
			// The clip index is the base state plus the sector; for example ANIM_ATTACK_UL (7)
			// with sector 2 plays index 9, ANIM_ATTACK_DR.
			mpAnimState.SwitchAnimation (pAnimTables[miEnumState+animstate]);
			mfAni +=mfVV;
			
			// Keep within bounds.

			WanderBoundsCheck ();

			// Common Routines
			
			UpdateCommon (fTimeInterp);
			CullQuad ();
		}		

		/// <summary>
		/// Advances the current clip by the rule stored for the base state in miEnumState, not for
		/// the directional index actually playing.
		/// </summary>
		public override void UpdateAnimation (float fTimeInterp)
		{
			if(miEnumState==-1)
			{
				mpAnimState.Update (fTimeInterp);
				return;
			}
			
			if(mirgAnimHacks[miEnumState]==(int)AnimationTypes.ADVANCE_BY_ONE)
			{
				mpAnimState.Update (fTimeInterp);
				return;
			}
			
			if(mirgAnimHacks[miEnumState]==(int)AnimationTypes.ADVANCE_BY_CUSTOM)
			{
				// Walk clips advance by distance instead of time: with mfVV 2 and fTimeInterp 1
				// the clip moves two frame-time units per update, and it stands still while mfVV
				// is 0.
				mpAnimState.Update (mfVV*fTimeInterp);
				return;
			}
			
			if(mirgAnimHacks[miEnumState]==(int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED)
			{
				// The clip is held until the counter passes miEatSpeed minus the clip's total
				// time, so it finishes as the eat timer runs out. With miEatSpeed 60 and a total
				// time of 28, playback starts once miAnimState_Count exceeds 32.
				if(miAnimState_Count> CharPara.mpParams[miUnitID].miEatSpeed-mpAnimState.GetTotalAnimationTime ())
				{
					mpAnimState.Update (fTimeInterp);
				}
				return;
			}	

			if(mirgAnimHacks[miEnumState]==(int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G)
			{
				// Same gating for attack clips against miAtkTime_Ground, which is also the count
				// at which Update lands the hit.
				if(miAnimState_Count> CharPara.mpParams[miUnitID].miAtkTime_Ground-mpAnimState.GetTotalAnimationTime ())
				{
					mpAnimState.Update (fTimeInterp);
				}
				return;
			}	
			
			if(mirgAnimHacks[miEnumState]==(int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_A)
			{
				// Same gating against miAtkTime_Air.
				if(miAnimState_Count> CharPara.mpParams[miUnitID].miAtkTime_Air-mpAnimState.GetTotalAnimationTime ())
				{
					mpAnimState.Update (fTimeInterp);
				}
				return;
			}				
		}
	}
}
