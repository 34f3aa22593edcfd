/*
 * Runs a roaming creature unit whose Update drives a small state machine. It wanders to random
 * points, turns hungry when power drops, closes on locked food to eat or attack it, fires a
 * projectile at some nearby enemies, lays eggs when well fed, and turns into a corpse once power
 * goes negative. LoadAnimations must run once before any unit is built: it creates the static
 * animation tables, the per-state advance rules and the eat and enemy lists that every instance
 * then shares by reference. Update chooses a base animation state and adds a 0 to 3 facing offset
 * taken from the heading, and UpdateAnimation then advances that animation by a rule looked up per
 * state.
 */
using System;
using PSM_Pygmy_Lib;
using System.Collections.Generic;

namespace PSM_Dorrevex
{
	public class CUnitTamatukuri : CUnitBase
	{
		// These would normally be private, they're accessible as public because they might be useful to other AI that derive from CUnitBase
		public enum AnimStates
		{
			/// <summary>
			/// Order matters here: Update indexes pAnimTables with miEnumState plus a facing offset
			/// of 0 to 3. Each four-entry block must keep the UL, UR, DR, DL order, and only a
			/// block's UL entry is stored in miEnumState before that offset is added. The die and
			/// egg entries sit outside that scheme and are used without an offset.
			/// </summary>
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
		}	
		
		/// <summary>
		/// Stored as ints in mirgAnimHacks and checked by UpdateAnimation; ADVANCE_BY_ONE is 0, so
		/// any state whose entry is never assigned falls back to plain time-based advance.
		/// </summary>
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,				// Advance 1/second times multiplier
			ADVANCE_BY_CUSTOM,			// Advance x/second times multiplier
			ADVANCE_BY_ONE_EATSPEED,	// Advance 1/second times multiplier, make sure animation ends when eat speed is met
			ADVANCE_BY_ONE_ATKSPEED_G,	// Advance 1/second times multiplier, make sure animation ends when attack speed is met
			ADVANCE_BY_ONE_ATKSPEED_A	// Advance 1/second times multiplier, make sure animation ends when attack speed is met
		};
		
		/// <summary>
		/// Count of AnimStates members, set by LoadAnimations; it sizes both pAnimTables and
		/// mirgAnimHacks so the two index by the same state value.
		/// </summary>
		public static	int				miNumAnimations;
		/// <summary>
		/// One animation per AnimStates value; null until LoadAnimations runs, so constructing a
		/// unit before that call fails when the constructor reads it.
		/// </summary>
		public static	Pyg_SpriteAnimation[]	pAnimTables;
		
		/// <summary>
		/// Created in LoadAnimations and handed by reference to every unit, so a change to either
		/// list is seen by all instances holding it.
		/// </summary>
		public static List<int> 	mpSharedEatList;
		/// <summary>
		/// Kinds this unit treats as enemies; LoadAnimations fills it with a single entry.
		/// </summary>
		public static List<int> 	mpSharedTekiList;
		
		/// <summary>
		/// Per-state AnimationTypes value, indexed by miEnumState in UpdateAnimation to choose how
		/// the current animation advances.
		/// </summary>
		public static int[]		mirgAnimHacks;
		
		/// <summary>
		/// Reads sprite names, power and size from CharPara.mpParams at unitID, so unitID must be a
		/// valid index there. The unit starts walking in the UL facing, sized from tile 0 of its
		/// first sprite, with a random first destination near the spawn point.
		/// </summary>
		public CUnitTamatukuri (int unitID, float posx, float posy)
		{
			miUnitKind = (int)EUnitKind.KIND_TAMATUKURI;
			miUnitID = unitID;
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);
			miEnumState = (int)AnimStates.ANIM_WALK_UL;
			mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
			mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
			mfPower = CharPara.mpParams[miUnitID].miPowerStart;
			mfSize = CharPara.mpParams[miUnitID].mfSizeInitial;
			miAliveCount = 0;
			miDestWidth = mpRefSprite[0].GetTileWidth(0);
			miDestHeight = mpRefSprite[0].GetTileHeight(0);
			mfPosX = posx;
			mfPosY = posy;
			// With a non-negative Rand, Rand%300-150 yields -150 to 149; for example 310 gives
			// 10-150 = -140.
			mfDestX = mfPosX+CUtil.Rand%300-150; // Note rand % 300 is ok
			mfDestY = mfPosY+CUtil.Rand%300-150; // Note rand % 300 is ok
			// Assigns the shared lists rather than new ones, so all units built after the same
			// LoadAnimations call see one eat list and one enemy list.
			mpEatList = mpSharedEatList;
			mpTekiList = mpSharedTekiList;
		}
		
		/// <summary>
		/// Builds every table once for the whole class. Calling it again gives new shared lists
		/// only to units built afterwards, while earlier units keep the old ones in mpEatList and
		/// mpTekiList.
		/// </summary>
		public static void LoadAnimations ()
		{
			mpSharedEatList = new List<int>();
			mpSharedEatList.Add(40);
			mpSharedTekiList = new List<int>();
			mpSharedTekiList.Add(1000);	// frog
			
			// Counts enum names, so adding a state grows both arrays; a new state still needs a
			// table assigned below, or its pAnimTables entry stays null.
			miNumAnimations = Enum.GetNames (typeof(AnimStates)).Length;
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			
			mirgAnimHacks = new int[miNumAnimations];
			// 0 is ADVANCE_BY_ONE, which the die and egg states keep because nothing below
			// overrides them.
			for (int i=0; i<miNumAnimations; i++)
			{
				mirgAnimHacks[i] = 0;
			}
			
			float fAnimSpeed = 4;
			// Walk frames use a duration of 1; their pace comes from UpdateAnimation feeding mfVV
			// times the frame time as the step, so a faster unit cycles faster and a stopped one
			// freezes.
			fAnimSpeed = 1;
			
			Pyg_SpriteAnimation	newAnim;
			// The second argument steps 0 to 5 across the six frames while the third stays fixed,
			// 0 for the up-facing walk pair and 1 for the down-facing pair; the right-facing
			// variants reuse the same frames through AddFrameFlipped.
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame (0,0,0,fAnimSpeed);
			newAnim.AddFrame (0,1,0,fAnimSpeed);
			newAnim.AddFrame (0,2,0,fAnimSpeed);
			newAnim.AddFrame (0,3,0,fAnimSpeed);
			newAnim.AddFrame (0,4,0,fAnimSpeed);
			newAnim.AddFrame (0,5,0,fAnimSpeed);
			newAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_UL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped (0,0,0,fAnimSpeed);
			newAnim.AddFrameFlipped (0,1,0,fAnimSpeed);
			newAnim.AddFrameFlipped (0,2,0,fAnimSpeed);
			newAnim.AddFrameFlipped (0,3,0,fAnimSpeed);
			newAnim.AddFrameFlipped (0,4,0,fAnimSpeed);
			newAnim.AddFrameFlipped (0,5,0,fAnimSpeed);
			newAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_UR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame (0,0,1,fAnimSpeed);
			newAnim.AddFrame (0,1,1,fAnimSpeed);
			newAnim.AddFrame (0,2,1,fAnimSpeed);
			newAnim.AddFrame (0,3,1,fAnimSpeed);
			newAnim.AddFrame (0,4,1,fAnimSpeed);
			newAnim.AddFrame (0,5,1,fAnimSpeed);
			newAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped (0,0,1,fAnimSpeed);
			newAnim.AddFrameFlipped (0,1,1,fAnimSpeed);
			newAnim.AddFrameFlipped (0,2,1,fAnimSpeed);
			newAnim.AddFrameFlipped (0,3,1,fAnimSpeed);
			newAnim.AddFrameFlipped (0,4,1,fAnimSpeed);
			newAnim.AddFrameFlipped (0,5,1,fAnimSpeed);
			newAnim.mbLoopAnim = true;
			pAnimTables[(int)AnimStates.ANIM_WALK_DL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
	
			// The die pair uses four frames at third argument 2 with duration 6 and no loop flag
			// set; the right version is unflipped and the left is flipped.
			fAnimSpeed= 6;
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame (0,0,2,fAnimSpeed);
			newAnim.AddFrame (0,1,2,fAnimSpeed);
			newAnim.AddFrame (0,2,2,fAnimSpeed);
			newAnim.AddFrame (0,3,2,fAnimSpeed);
			pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT] = newAnim;
			
			fAnimSpeed= 6;
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped (0,0,2,fAnimSpeed);
			newAnim.AddFrameFlipped (0,1,2,fAnimSpeed);
			newAnim.AddFrameFlipped (0,2,2,fAnimSpeed);
			newAnim.AddFrameFlipped (0,3,2,fAnimSpeed);
			pAnimTables[(int)AnimStates.ANIM_DIE_LEFT] = newAnim;
			
			// Single-frame egg table; Update passes this table to each new CUnitEgg.
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame(0, 0, 3, fAnimSpeed);
			pAnimTables[(int)AnimStates.ANIM_TAMAGO] = newAnim;
			
			// Eat
			fAnimSpeed= 4;
			// Each eat animation has seven frames, the last repeating the first so it ends back on
			// the opening pose, and it does not loop; UpdateAnimation holds it until the tail of
			// the eat time.
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame(0, 0, 4, fAnimSpeed);
			newAnim.AddFrame(0, 1, 4, fAnimSpeed);
			newAnim.AddFrame(0, 2, 4, fAnimSpeed);
			newAnim.AddFrame(0, 3, 4, fAnimSpeed);
			newAnim.AddFrame(0, 4, 4, fAnimSpeed);
			newAnim.AddFrame(0, 5, 4, fAnimSpeed);
			newAnim.AddFrame (0,0,4,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_UL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped(0, 0, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 1, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 2, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 3, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 4, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 5, 4, fAnimSpeed);
			newAnim.AddFrameFlipped (0,0,4,fAnimSpeed);			
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_UR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame(0, 0, 5, fAnimSpeed);
			newAnim.AddFrame(0, 1, 5, fAnimSpeed);
			newAnim.AddFrame(0, 2, 5, fAnimSpeed);
			newAnim.AddFrame(0, 3, 5, fAnimSpeed);
			newAnim.AddFrame(0, 4, 5, fAnimSpeed);
			newAnim.AddFrame(0, 5, 5, fAnimSpeed);
			newAnim.AddFrame (0,0,5,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_DR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(1);
			newAnim.AddFrameFlipped(0, 0, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 1, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 2, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 3, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 4, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 5, 5, fAnimSpeed);
			newAnim.AddFrameFlipped (0,0,5,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_EAT_DL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;	
			
			// Attack
			fAnimSpeed= 4;
			// The attack tables reuse the eat frames and durations; only their advance rule
			// differs, timed against miAtkTime_Ground instead of miEatSpeed.
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame(0, 0, 4, fAnimSpeed);
			newAnim.AddFrame(0, 1, 4, fAnimSpeed);
			newAnim.AddFrame(0, 2, 4, fAnimSpeed);
			newAnim.AddFrame(0, 3, 4, fAnimSpeed);
			newAnim.AddFrame(0, 4, 4, fAnimSpeed);
			newAnim.AddFrame(0, 5, 4, fAnimSpeed);
			newAnim.AddFrame (0,0,4,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped(0, 0, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 1, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 2, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 3, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 4, 4, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 5, 4, fAnimSpeed);
			newAnim.AddFrameFlipped (0,0,4,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrame(0, 0, 5, fAnimSpeed);
			newAnim.AddFrame(0, 1, 5, fAnimSpeed);
			newAnim.AddFrame(0, 2, 5, fAnimSpeed);
			newAnim.AddFrame(0, 3, 5, fAnimSpeed);
			newAnim.AddFrame(0, 4, 5, fAnimSpeed);
			newAnim.AddFrame(0, 5, 5, fAnimSpeed);
			newAnim.AddFrame (0,0,5,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
			
			newAnim = new Pyg_SpriteAnimation();
			newAnim.SetSpriteIndex(0);
			newAnim.AddFrameFlipped(0, 0, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 1, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 2, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 3, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 4, 5, fAnimSpeed);
			newAnim.AddFrameFlipped(0, 5, 5, fAnimSpeed);
			newAnim.AddFrameFlipped (0,0,5,fAnimSpeed);
			newAnim.mbLoopAnim = false;
			pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = newAnim;
			mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
		}
		
		/// <summary>
		/// Runs one frame in a fixed order: decay, death check, target scans, wander or hungry
		/// logic, egg laying, angle wrap, movement, facing selection, then UpdateCommon and
		/// CullQuad. The state blocks only set heading, mfVV and miEnumState; position changes
		/// once, near the end.
		/// </summary>
		public override void Update ( float fTimeInterp )
		{			
			// Slow decay
			if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
				CSaveData.MoriPow++;			
			// Power falls by one on each miPowerDownInterval tick of the alive count, independent
			// of the random MoriPow bump above.
			if (AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
				mfPower--;

			// Die when health too low
			if (mfPower < 0)
			{
				// mfQHArcTan_Radians has not been changed yet this frame. 0.636942 is about 2/pi,
				// so this gives the quarter-turn index. Example: 0.5 rad gives 0, plus 2 is 2, so
				// DIE_RIGHT; 2.0 rad gives 1, plus 2 is 3, so DIE_LEFT.
				int rotation = (int)(mfQHArcTan_Radians * 0.636942f); // 1.273 is 45 deg rotation, 2.546 is 90 deg
				rotation +=2;
				rotation = rotation%4;
				if (rotation ==1 || rotation == 2)
				{
					miEnumState = (int)AnimStates.ANIM_DIE_RIGHT;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
				else
				{			
					miEnumState = (int)AnimStates.ANIM_DIE_LEFT;
					mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
				}
				// The die animation is set before the corpse is built from this unit. The unit is
				// then flagged gone, destroyed and removed from the unit list, and the early
				// return keeps the rest of Update from running on it.
				CUnitShitai shitai = new CUnitShitai(this);
				CUtil.mpShitaiListRef.Add (shitai);
				miExistsFlag = 0;
				Destroy();
				CUtil.mpTamatukuriListRef.Remove (this);
				return;
			}
				
			float fDist;
			
			// Pick up results of search every now and again
			if (CUtil.Rand%100 == 0 || mfAliveCount == 0)
			{
				// The friend lock is refreshed only when Rand%100 is 0 or the alive count is zero,
				// while food and enemy scans run every frame, so congestion checks below may use
				// an older friend reference.
				FriendScan_SameType (out mpLockFriendRef, out fDist);				
			}
			FoodScan_Type1 ();
			TekiScan_Type1 ();

			// If too hungry, search for food. YES, WE'RE SEARCHING. But do take time to dodge
			if (miUnitState == (int)UnitStates.UNIT_WANDER)
			{
				// Dropping below miHungerStartLimit switches to hungry, resets both counters and
				// restores the walk animation, so any attack in progress is dropped.
				if (mfPower < CharPara.mpParams[miUnitID].miHungerStartLimit)
				{
					miUnitState = (int)UnitStates.UNIT_HUNGRY;
					ResetUnitStateCount();
					miAnimState = (int)AIAnimStates.ANIM_STATE_WALK;
					ResetAnimStateCount();
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
				}
				else
				{
					// Scan for attack targets more rapidly.
					float fTekiDist = 9999;
					// The chase branch stays entered while floating, even if the target has left
					// range, so a started attack is not cut short that way; otherwise it needs a
					// live target inside miEnemySearchRange.
					fTekiDist = TekiDetect ();
					if (miAnimState == (int)AIAnimStates.ANIM_STATE_FLOATING || (fTekiDist < CharPara.mpParams[miUnitID].miEnemySearchRange && TekiTargetExists()))
					{
						mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;
						// A new attack starts only from walking, within 120 of the enemy, and on a
						// miAtkTime_Ground tick of the alive count.
						if (miAnimState == (int)AIAnimStates.ANIM_STATE_WALK && fTekiDist < 120 && AliveCountModulus (CharPara.mpParams[miUnitID].miAtkTime_Ground))
						{
							miAnimState = (int)AIAnimStates.ANIM_STATE_FLOATING;
							ResetAnimStateCount();
							miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
						}
						// While floating the unit backs off at a third of the chase speed, since a
						// negative mfVV moves it against its heading (chase speed 1.5 gives -0.5),
						// and it returns to walking once miAnimState_Count passes 40.
						if (miAnimState == (int)AIAnimStates.ANIM_STATE_FLOATING)
						{
							// Retreat a little
							mfVV = -CharPara.mpParams[miUnitID].mfChaseEnemyVV / 3;
							if (miAnimState_Count > 40)
							{
								miAnimState = (int)AIAnimStates.ANIM_STATE_WALK;
								ResetAnimStateCount();
								miEnumState = (int)AnimStates.ANIM_WALK_UL;
								mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							}
							
							// Testing projectile-firing code
							if (TekiTargetExists() && mpLockTekiRef.miUnitKind>=100 && mpLockTekiRef.miUnitKind<120 && mpLockTekiRef.mfPosZ>-5 && mfPrevAnimState_Count <= 23 && mfAnimState_Count >= 23)
							{
								// A shot spawns on the frame where the animation count reaches or
								// passes 23 from at or below it. It only fires at targets whose
								// kind is 100 to 119 and whose height is above -5.
								const int WAVEHANDSTONE = 140;
								CUnitTama tama = new CUnitTama(WAVEHANDSTONE, 9);
								Pyg_SoundManager.mpInstance.PlaySound (CSoundEffects.pyoro16_sWAV, 1.0f, true);
								tama.miUnitID = miUnitID;
								tama.miExistsFlag = 1;
								tama.miUnitKind = (int)EUnitKind.KIND_PSITAMA;
								tama.miUnitKind2 = WAVEHANDSTONE;
								tama.mfSize = 1.0f;
								tama.miAliveCount = 0;
								tama.mfPosX = mfPosX;
								// Launched 20 above the unit along the movement heading at speed
								// 3; heading 0 gives velocity (3, 0).
								tama.mfPosY = mfPosY-20;
								tama.mfQArcTan_Radians = mfQArcTan_Radians;
								tama.mfVelX = (float)Math.Cos ((double)mfQArcTan_Radians) * 3;
								tama.mfVelY = (float)Math.Sin ((double)mfQArcTan_Radians) * 3;
								tama.mfQVArcTan_Radians = 0;								
								CUtil.mpTamaListRef.Add (tama);
							}
						}
					}
					else
					{
						// Look for new destination
						fDist = (mfPosX-mfDestX)*(mfPosX-mfDestX) + (mfPosY-mfDestY)*(mfPosY-mfDestY);
						// A new destination is picked when within 32 (squared values compared,
						// 1024), on a random roll against 500, or once outside the -20..820 by
						// -20..570 box.
						if (fDist < 32*32 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570)
						{
							mfDestX = mfPosX+CUtil.Rand%300-150; // Note rand % 300 is ok
							mfDestY = mfPosY+CUtil.Rand%300-150; // Note rand % 300 is ok
						}
						// Both headings point at the destination; only mfQArcTan_Radians is later
						// bent by congestion, so the sprite keeps facing the destination while it
						// sidesteps.
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2 ((double)(mfDestY-mfPosY), (double)(mfDestX-mfPosX));
						mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
					}

					// Avoid congestion
					if (FriendTargetExists())
					{
						fDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX) + (mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
						// Within 16 of the locked friend (256 squared), and only during 8 of every
						// 50 alive ticks, the movement heading is turned away from the friend by
						// adding 3.14; otherwise the normal heading stands.
						if (fDist < 16*16 && miAliveCount%50<8)
						{
							mfQArcTan_Radians = (float)Math.Atan2 ((double)(mpLockFriendRef.mfPosY-mfPosY), (double)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;
						}
					}
				}
			}
			// If too hungry, search for food.
			if (miUnitState == (int)UnitStates.UNIT_HUNGRY)
			{
				IncrementUnitStateCount (fTimeInterp);
				// Hunger ends once power rises above miHungerEndLimit, going back to wandering
				// with fresh counters and the walk animation.
				if (mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
				{
					miUnitState = (int)UnitStates.UNIT_WANDER;
					ResetUnitStateCount();
					miAnimState = (int)AIAnimStates.ANIM_STATE_WALK;
					ResetAnimStateCount();
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
				}
				else if (FoodTargetExists())
				{
						// fDist is the squared distance to the food. Stopping and starting an eat
						// need it below miEatDistance; starting an attack and being healed by a
						// finished eat also need it below miEatDistance_Squared.
						fDist = (mfPosX-mpLockFoodRef.mfPosX)*(mfPosX-mpLockFoodRef.mfPosX) + (mfPosY-mpLockFoodRef.mfPosY)*(mfPosY-mpLockFoodRef.mfPosY);
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2 ((double)(mpLockFoodRef.mfPosY-mfPosY), (double)(mpLockFoodRef.mfPosX-mfPosX));
						mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;
						// Avoid congestion
						if (FriendTargetExists())
						{
							float fFriendDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX) + (mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
							if (fFriendDist < 16*16 && miAliveCount%50<8)
							{
								mfQArcTan_Radians = (float)Math.Atan2 ((double)(mpLockFriendRef.mfPosY-mfPosY), (double)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;
							}
						}
						if (fDist < CharPara.mpParams[miUnitID].miEatDistance && FoodTargetExists()) // Technically these are supposed to be squared
						{
							mfVV = 0;
							// The four food kinds are eaten, and any other locked target is
							// attacked instead. Either change happens only from walking, so a
							// running eat or attack is not restarted.
							if (mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_FOOD || mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_FOOD_WOOD ||
								mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_FOOD_IRON || mpLockFoodRef.miUnitKind == (int)EUnitKind.KIND_FOOD_STONE)
							{
								if (miAnimState == (int)AIAnimStates.ANIM_STATE_WALK)
								{
									miAnimState = (int)AIAnimStates.ANIM_STATE_EAT;
									ResetAnimStateCount();
									miEnumState = (int)AnimStates.ANIM_EAT_UL;
									mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
								}
							}
							else if (fDist < CharPara.mpParams[miUnitID].miEatDistance_Squared && miAnimState == (int)AIAnimStates.ANIM_STATE_WALK)
							{
								miAnimState = (int)AIAnimStates.ANIM_STATE_FLOATING;
								ResetAnimStateCount();
								miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
								mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							}
						}
						// An eat finishes when miAnimState_Count reaches miEatSpeed; the bite pays
						// out only if the food is still within the squared range.
						if (miAnimState == (int)AIAnimStates.ANIM_STATE_EAT && miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
						{
							miAnimState = (int)AIAnimStates.ANIM_STATE_WALK;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							
							mfVV = 0;
							
							if (fDist < CharPara.mpParams[miUnitID].miEatDistance_Squared) // Technically these are supposed to be squared
							{
								Pyg_SoundManager.mpInstance.PlaySound (CSoundEffects.insect02_sWAV, 1.0f, true);
								
								// Healing is capped at mfPowerMax and growth at size 1. The food
								// shrinks by 0.1 per finished bite, so food of size 1 lasts about
								// ten bites.
								mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;
								mpLockFoodRef.mfSize -= 0.1f;
								mpLockFoodRef.miTakingDamagedFlag = 1;
								mpLockFoodRef.miTakingDamagedCount = 0;
								if (mfPower > mfPowerMax)
								{
									mfPower = mfPowerMax;
								}
								mfSize +=CharPara.mpParams[miUnitID].mfSizeIncrement;
								if (mfSize > 1)
								{
									mfSize = 1;
								}
								// Three particles burst at the food: x speed (Rand%100-50)/20
								// spans -2.5 to 2.45, y speed 0 to -4.95, spin -1 to 1.45; Rand 70
								// gives x speed 1.0.
								for (int j=0; j<3; j++)
								{
									CUnitEffect effect = new CUnitEffect((int)EEffectKind.EFFECT_MORI_MORI, 1);
									effect.miExistsFlag = 1;
									effect.miUnitKind = (int)EUnitKind.KIND_EFFECT_PANEL;
									effect.miUnitKind2 = (int)EEffectKind.EFFECT_MORI_MORI;
									effect.mfSize = 1f;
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
							// Food shrunk to zero is flagged gone, removed from its kind list,
							// destroyed and unlocked, with 1501 written to miLockFoodID next to
							// the null reference.
							if (mpLockFoodRef.mfSize <= 0)
							{
								mpLockFoodRef.miExistsFlag = 0;
								CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove(mpLockFoodRef);
								mpLockFoodRef.Destroy();
								mpLockFoodRef = null;
								miLockFoodID = 1501;
							}							
						}
						
						// An attack lands once its count reaches miAtkTime_Ground: the power
						// damage goes to the locked target, not to this unit, and the same three
						// particles burst at the target.
						if (miAnimState == (int)AIAnimStates.ANIM_STATE_FLOATING && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
						{
							miAnimState = (int)AIAnimStates.ANIM_STATE_WALK;
							miEnumState = (int)AnimStates.ANIM_WALK_UL;
							mpAnimState.ChangeAnimation (pAnimTables[miEnumState]);
							
							mfVV = 0;
							
							mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
							mpLockFoodRef.miTakingDamagedFlag = 1;
							mpLockFoodRef.miTakingDamagedCount = 0;
							
							Pyg_SoundManager.mpInstance.PlaySound (CSoundEffects.hit40_b_sWAV, 1.0f, true);
							
							if (mfPower > mfPowerMax)
							{
								mfPower = mfPowerMax;
							}
							for (int j=0; j<3; j++)
							{
								CUnitEffect effect = new CUnitEffect((int)EEffectKind.EFFECT_MORI_MORI, 1);
								effect.miExistsFlag = 1;
								effect.miUnitKind = (int)EUnitKind.KIND_EFFECT_PANEL;
								effect.miUnitKind2 = (int)EEffectKind.EFFECT_MORI_MORI;
								effect.mfSize = 1f;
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
					// Look for new destination
					fDist = (mfPosX-mfDestX)*(mfPosX-mfDestX) + (mfPosY-mfDestY)*(mfPosY-mfDestY);
					// Hungry with no food locked: the same random walk and congestion rules as
					// wandering apply, so the unit roams while FoodScan_Type1 searches.
					if (fDist < 32*32 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 820 || mfPosY < -20 || mfPosY > 570)
					{
						mfDestX = mfPosX+CUtil.Rand%300-150; // Note rand % 300 is ok
						mfDestY = mfPosY+CUtil.Rand%300-150; // Note rand % 300 is ok
					}
					mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2 ((double)(mfDestY-mfPosY), (double)(mfDestX-mfPosX));
					mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
					// Avoid congestion
					if (FriendTargetExists())
					{
						fDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX) + (mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
						if (fDist < 16*16 && miAliveCount%50<8)
						{
							mfQArcTan_Radians = (float)Math.Atan2 ((double)(mpLockFriendRef.mfPosY-mfPosY), (double)(mpLockFriendRef.mfPosX-mfPosX))+3.14f;
						}
					}
				}				
			}
			
			// If the alive count is just right, lay an egg
			if (miAliveCount > 1000 && CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance) == 0 && mfPower > CharPara.mpParams[miUnitID].miBirthLimit)
			{
				// Egg laying needs more than 1000 alive ticks, a random roll against miBirthChance
				// and power above miBirthLimit, and it costs miBirthDamage power.
				Pyg_SoundManager.mpInstance.PlaySound (CSoundEffects.puu41_sWAV, 1.0f, true);					
				
				mfPower -= CharPara.mpParams[miUnitID].miBirthDamage;
				// The egg is built with this unit's ID and takes its draw size and egg animation
				// from this unit. Its position is offset up to miBirthFar each way: miBirthFar 20
				// gives Rand%40-20, -20 to 19.
				CUnitEgg egg = new CUnitEgg(miUnitID, 0, 0);
				egg.miExistsFlag = 1;
				egg.miUnitKind = (int)EUnitKind.KIND_TAMAGO;
				egg.miUnitKind2 = CharPara.mpParams[miUnitID].miKindOfEgg;
				egg.mfPosX = mfPosX + CUtil.Rand % (CharPara.mpParams[miUnitID].miBirthFar*2) - CharPara.mpParams[miUnitID].miBirthFar;
				egg.mfPosY = mfPosY + CUtil.Rand % (CharPara.mpParams[miUnitID].miBirthFar*2) - CharPara.mpParams[miUnitID].miBirthFar;
				egg.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[egg.miUnitID].msSpriteName1);
				egg.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[egg.miUnitID].msSpriteName2);
				egg.miDestWidth = miDestWidth;
				egg.miDestHeight = miDestHeight;
				egg.mpAnimState.ChangeAnimation (CUnitTamatukuri.pAnimTables[(int)AnimStates.ANIM_TAMAGO]);
				CUtil.mpTamagoListRef.Add(egg);
			}
			
			// Wrap negative angles
			if (mfQArcTan_Radians < 0)
			{
				// Atan2 returns -pi..pi, so adding 6.28 moves headings into 0..6.28, which keeps
				// the facing index below non-negative.
				mfQArcTan_Radians += 6.28f;
			}
			if (mfQHArcTan_Radians < 0)
			{
				mfQHArcTan_Radians += 6.28f;
			}
			// Movement uses mfQArcTan_Radians, which may be the congestion-bent heading, scaled by
			// mfVV and fTimeInterp.
			mfPosX += (float)Math.Cos ((double)mfQArcTan_Radians) * mfVV * fTimeInterp;
			mfPosY += (float)Math.Sin ((double)mfQArcTan_Radians) * mfVV * fTimeInterp;
				
			// Oriented towards lookup
			int rotation2 = (int)(mfQHArcTan_Radians * 0.636942f); // 1.273 is 45 deg rotation, 2.546 is 90 deg
			// After the wrap the heading is below 6.28, and 6.28*0.636942 is just under 4, so the
			// index is 0 to 3 before the +2. Heading 0 gives 2 (DR); 3.0 gives 1+2=3 (DL); 4.0
			// gives 2+2=0 (UL).
			rotation2 +=2;
			rotation2 = rotation2%4;
			// miEnumState stays the block's UL base; only the table swapped in carries the facing
			// offset.
			mpAnimState.SwitchAnimation (pAnimTables[miEnumState+rotation2]);
			
			// Increment "orbiting" position
			mfAni += mfVV;
			
			// Out of bounds check
			WanderBoundsCheck ();
			
			// Shared per-unit work and culling run last, after this frame's position change.
			UpdateCommon(fTimeInterp);
			CullQuad ();
		}

		/// <summary>
		/// Picks the rule from mirgAnimHacks at miEnumState, which holds the UL base, so all four
		/// facings of a block share one rule.
		/// </summary>
		public override void UpdateAnimation (float fTimeInterp)
		{
			// -1 would index outside mirgAnimHacks, so this case simply advances by frame time and
			// returns.
			if (miEnumState == -1) // shouldn't happen.
			{
				mpAnimState.Update (fTimeInterp);
				return;
			}
			if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE)
			{
				mpAnimState.Update (fTimeInterp);
			}
			else if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_CUSTOM)
			{
				// Walk frames advance by speed times time: at mfVV 2 they run twice as fast, at 0
				// they hold still.
				mpAnimState.Update (mfVV*fTimeInterp);
			}
			else if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED)
			{
				// Holds the eat animation until only its total length is left before miEatSpeed,
				// then plays it in real time so it ends as Update completes the eat. With
				// miEatSpeed 60 and a total time of 28, it starts once the count passes 32.
				if (miAnimState_Count > CharPara.mpParams[miUnitID].miEatSpeed - mpAnimState.GetTotalAnimationTime())
				{
					mpAnimState.Update (fTimeInterp);
				}
			}
			else if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G)
			{
				// Same hold-then-play timing, against miAtkTime_Ground.
				if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Ground - mpAnimState.GetTotalAnimationTime())
				{
					mpAnimState.Update (fTimeInterp);
				}
			}
			else if (mirgAnimHacks[miEnumState] == (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_A)
			{
				// Same hold-then-play timing, against miAtkTime_Air.
				if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Air - mpAnimState.GetTotalAnimationTime())
				{
					mpAnimState.Update (fTimeInterp);
				}
			}
		}
	}
}
