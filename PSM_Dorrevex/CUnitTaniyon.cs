/*
 * Defines an enemy unit of kind 112 that wanders the field, locks onto the nearest edible unit
 * and, while standing still, fires a fan of six projectiles toward it before resuming its walk.
 * LoadAnimations must run once before any instance is built, because the constructor reads the
 * static eat list and animation tables that it fills. Each frame, Update refreshes the friend and
 * food locks, runs a two-state machine (0 walking, 2 attacking) and moves the unit along its
 * heading. It then picks one of four facing variants by adding a direction offset to miEnumState.
 * UpdateAnimation advances the chosen animation, and AddAnimQuad draws its current frame.
 */
using PSM_Dorrevex;
using PSM_Pygmy_Lib;
using System;
using System.Collections.Generic;

namespace PSM_Dorrevex
{
	public class CUnitTaniyon : CUnitBase
	{
		/// <summary>
		/// Order matters: the four walk entries and the four attack entries are each laid out UL,
		/// UR, DR, DL. Update adds a 0 to 3 facing offset to the base state and relies on this
		/// order to land on the matching variant.
		/// </summary>
		public enum AnimStates
		{
			ANIM_WALK_UL,
			ANIM_WALK_UR,
			ANIM_WALK_DR,
			ANIM_WALK_DL,
			ANIM_ATTACK_UL,
			ANIM_ATTACK_UR,
			ANIM_ATTACK_DR,
			ANIM_ATTACK_DL
		};

		/// <summary>
		/// Per-state advance rule read by UpdateAnimation. ADVANCE_BY_ONE steps by elapsed time;
		/// ADVANCE_BY_CUSTOM steps by elapsed time scaled by mfVV / 8.
		/// </summary>
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,
			ADVANCE_BY_CUSTOM
		};

		public static int miNumAnimations;
		/// <summary>
		/// Shared by every instance and indexed by AnimStates values; filled by LoadAnimations.
		/// </summary>
		public static Pyg_SpriteAnimation[] pAnimTables;
		/// <summary>
		/// Unit kinds this unit may target. Each entry keys CUtil.mpKindListLookup during the food
		/// scan, and every instance holds a reference to this same list object.
		/// </summary>
		public static List<int> mpSharedEatList;
		public static List<int> mpSharedTekiList;
		/// <summary>
		/// One AnimationTypes value per AnimStates entry, indexed by miEnumState in
		/// UpdateAnimation.
		/// </summary>
		public static int[] mirgAnimHacks;

		/// <summary>
		/// The destination starts equal to the start position, so fDistToDest is 0 (below 32) and
		/// the first state-0 pass draws a fresh random destination. Needs LoadAnimations to have
		/// filled mpSharedEatList and pAnimTables first.
		/// </summary>
		public CUnitTaniyon( float posx, float posy )
		{
			miExistsFlag = 1;
			miUnitKind = 112;
			miUnitKind2 = 0;
			miUnitState = 0;
			mfSize = 1;

			// miUnitKind was just set to 112, so only the 5000 branch applies here.
			if( miUnitKind == 100 )
				mfPowerMax = 100;				//赤羽根
			if( miUnitKind == 101 )
				mfPowerMax = 300;				//坊門
			if( miUnitKind == 102 )
				mfPowerMax = 200;				//友引
			if( miUnitKind == 103 )
				mfPowerMax = 150;				//先負
			if( miUnitKind == 110 )
				mfPowerMax = 1600;				//クレタロム
			if( miUnitKind == 111 )
				mfPowerMax = 1300;				//幽樹鬼
			if( miUnitKind == 112 )
				mfPowerMax = 5000;				//谷ヨン
			if( miUnitKind == 113 )
				mfPowerMax = 5000;				//宇宙ダコ
			if( miUnitKind == 114 )
				mfPowerMax = 15000;				//ラムニカ
			if( miUnitKind == 115 )
				mfPowerMax = 6000;				//アロウナー
			if( miUnitKind == 116 )
				mfPowerMax = 12000;				//ヒアルき

			// Starts at half the maximum: 5000 / 2 = 2500. Update destroys the unit once mfPower
			// drops below zero.
			mfPower = (float)mfPowerMax / 2;

			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;

			miAliveCount = 0;

			mfPosX = mfDestX = posx;
			mfPosY = mfDestY = posy;
			mfPosZ = 0.0f;
			mfQArcTan_Radians = 0.0f;

			mpEatList = mpSharedEatList;

			// Slot 0 serves the UL and UR animations and slot 1 the DR and DL ones; each animation
			// picks its slot through SetSpriteIndex in LoadAnimations.
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( "taniyon01a.png" );
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( "taniyon01b.png" );

			miDestWidth = 256;
			miDestHeight = 224;

			// Base state only; Update adds the facing offset each frame.
			miEnumState = (int)AnimStates.ANIM_WALK_UL;
			mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
		}

		public override void AddAnimQuad()
		{
			// Sprite slot, cell, region and flip all come from the active animation's current
			// frame, and one quad is queued on the matching sheet.
			int isprite = mpAnimState.mpCurAnim.miSpriteIndex;
			int iframe = mpAnimState.miCurFrame;
			int icol = mpAnimState.mpCurAnim.GetCol( iframe );
			int irow = mpAnimState.mpCurAnim.GetRow( iframe );
			int ireg = mpAnimState.mpCurAnim.GetRegion( iframe );
			bool bflip = mpAnimState.mpCurAnim.GetFlip( iframe );

			// Depth follows screen Y while mfPosZ is above -5; otherwise the fixed depth 0.2 is
			// used. This unit keeps mfPosZ at 0, so the Y-based depth applies.
			float zdepth = mfPosZ > -5 ? CUtil.YPosToZDepth( mfPosY ) : 0.2f;
			// Evaluates to 0.5 normally and to 1.0 when miTakingDamagedFlag is 1.
			float fdamaged = 0.5f + 0.5f * miTakingDamagedFlag;
			// Z is added to Y, so a negative mfPosZ draws the sprite higher on screen.
			mpRefSprite[isprite].AddQuad( mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, mfSize, 0.0f, icol, irow, ireg, bflip, CUtil.mpv2HalfOffset, zdepth, fdamaged );
		}

		/// <summary>
		/// Builds every static table the class uses. Calling it again replaces the lists that later
		/// instances will share.
		/// </summary>
		public static void LoadAnimations()
		{
			mpSharedEatList = new List<int>();
			mpSharedEatList.Add( 30 );
			mpSharedEatList.Add( 31 );
			mpSharedEatList.Add( 32 );
			mpSharedEatList.Add( 33 );
			mpSharedEatList.Add( 34 );
			mpSharedEatList.Add( 35 );
			mpSharedEatList.Add( 40 );
			mpSharedEatList.Add( 41 );
			mpSharedEatList.Add( 40 );
			mpSharedEatList.Add( 42 );
			mpSharedEatList.Add( 44 );

			mpSharedTekiList = new List<int>();

			// Sizes all tables from the enum, here 8 entries. A new AnimStates member grows them
			// automatically but stays null in pAnimTables until it gets its own block below.
			miNumAnimations = Enum.GetNames( typeof( AnimStates ) ).Length;
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

			mirgAnimHacks = new int[miNumAnimations];
			// Defaults every state to time-based advance; each block below also sets its entry
			// explicitly.
			for( int i = 0; i < miNumAnimations; ++i )
				mirgAnimHacks[i] = (int)AnimationTypes.ADVANCE_BY_ONE;

			float base_anim_speed = 1;

			Pyg_SpriteAnimation p;

		//ANIM_WALK_UL
			mirgAnimHacks[ (int)AnimStates.ANIM_WALK_UL ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			// Walk animations are a single looping frame, so the sprite does not change while the
			// unit moves.
			p.AddFrame( 0,	0, 1,	base_anim_speed );
			p.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_WALK_UL ] = p;

		//ANIM_WALK_UR
			mirgAnimHacks[ (int)AnimStates.ANIM_WALK_UR ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			p.AddFrame( 0,	1, 1,	base_anim_speed );
			p.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_WALK_UR ] = p;

		//ANIM_WALK_DR
			mirgAnimHacks[ (int)AnimStates.ANIM_WALK_DR ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 1 );
			p.AddFrame( 0,	0, 0,	base_anim_speed );
			p.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_WALK_DR ] = p;

		//ANIM_WALK_DL
			mirgAnimHacks[ (int)AnimStates.ANIM_WALK_DL ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 1 );
			p.AddFrame( 0,	0, 2,	base_anim_speed );
			p.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_WALK_DL ] = p;

		//ANIM_ATTACK_UL
			mirgAnimHacks[ (int)AnimStates.ANIM_ATTACK_UL ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			// Attack animations have seven non-looping frames whose last AddFrame argument runs
			// 10, 10, 10, 40, 10, 10, 1. The up-facing pair repeats one cell for all seven.
			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	0, 1,	40 );
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	0, 1,	1 );
			p.mbLoopAnim = false;
			pAnimTables[ (int)AnimStates.ANIM_ATTACK_UL ] = p;

		//ANIM_ATTACK_UR
			mirgAnimHacks[ (int)AnimStates.ANIM_ATTACK_UR ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	1, 1,	40 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	1, 1,	1 );
			p.mbLoopAnim = false;
			pAnimTables[ (int)AnimStates.ANIM_ATTACK_UR ] = p;

		//ANIM_ATTACK_DR
			mirgAnimHacks[ (int)AnimStates.ANIM_ATTACK_DR ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 1 );
			// The down-facing attacks step the second argument 0, 1, 2, 3 and back to 0. The third
			// argument is 0 for DR and 2 for DL.
			p.AddFrame( 0,	0, 0,	10 );
			p.AddFrame( 0,	1, 0,	10 );
			p.AddFrame( 0,	2, 0,	10 );
			p.AddFrame( 0,	3, 0,	40 );
			p.AddFrame( 0,	2, 0,	10 );
			p.AddFrame( 0,	1, 0,	10 );
			p.AddFrame( 0,	0, 0,	1 );
			p.mbLoopAnim = false;
			pAnimTables[ (int)AnimStates.ANIM_ATTACK_DR ] = p;

		//ANIM_ATTACK_DL
			mirgAnimHacks[ (int)AnimStates.ANIM_ATTACK_DL ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 1 );
			p.AddFrame( 0,	0, 2,	10 );
			p.AddFrame( 0,	1, 2,	10 );
			p.AddFrame( 0,	2, 2,	10 );
			p.AddFrame( 0,	3, 2,	40 );
			p.AddFrame( 0,	2, 2,	10 );
			p.AddFrame( 0,	1, 2,	10 );
			p.AddFrame( 0,	0, 2,	1 );
			p.mbLoopAnim = false;
			pAnimTables[ (int)AnimStates.ANIM_ATTACK_DL ] = p;
		}

		/// <summary>
		/// Keeps mpLockFoodRef pointing at a food unit. It rescans when the lock is null or its
		/// unit no longer exists, when mfAliveCount is not positive, or when CUtil.RandInterp(100)
		/// returns 0.
		/// </summary>
		private void FoodScan_TekiTaniyon()
		{
			// Ending up false means the current lock cannot be kept and a scan is forced.
			bool bcheck4newfood = true;
			if( mpLockFoodRef == null )
				bcheck4newfood = false;
			else if( mpLockFoodRef.miExistsFlag == 0 )
				bcheck4newfood = false;
			else if( mpLockFoodRef.miUnitKind < 30 && mpLockFoodRef.miUnitKind >= 50 )
				bcheck4newfood = false;

			if( CUtil.RandInterp( 100 ) == 0 || mfAliveCount <= 0 || bcheck4newfood == false )
			{
			//-- perform scan
				float fDistSqrd = 250000;
				mpLockFoodRef = null;
				foreach( int i in mpEatList )
				{
					CUnitList p = CUtil.mpKindListLookup[i];
					foreach( CUnitBase q in p.mpUnits )
					{
						float d = (mfPosX - q.mfPosX) * (mfPosX - q.mfPosX) + (mfPosY - q.mfPosY) * (mfPosY - q.mfPosY);
						// Units closer than 50 (2500 squared) are skipped, so food right beside
						// this unit is never chosen. On equal distances, the first unit found in
						// mpEatList order is kept.
						if( d < fDistSqrd && d > 50 * 50 )
						{
							fDistSqrd = d;
							miLockFoodID = -1;
							mpLockFoodRef = q;
						}
					}
				}
			}
		}

		public override void Update( float fTimeInterp )
		{
			// Death branch: plays a sound, scatters 30 effect particles from the unit's position
			// and removes the unit from the enemy list. It returns before any movement.
			if( mfPower < 0 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom17_b_sWAV, 1, true );

				CUnitEffect obj = null;
				for( int iGe = 0; iGe < 30; ++iGe )
				{
					obj = new CUnitEffect( 303, 11 );
					obj.miExistsFlag = 1;
					obj.miUnitKind = 80;
					obj.miUnitKind2 = 303;
					obj.mfSize = 1;
					obj.miAliveCount = 0;
					obj.mfPosX = mfPosX;
					obj.mfPosY = mfPosY;
					obj.mfQArcTan_Radians = 0;
					// For remainders 0..99, X speed spans -5.0 to 4.9 and Y speed 0 to -9.9. Spin
					// uses a 0..49 remainder, giving -2.0 to 2.9.
					obj.mfVelX = ( ( CUtil.Rand % 100 ) - 50 ) / 10.0f;
					obj.mfVelY = -( ( CUtil.Rand % 100 ) ) / 10.0f;
					obj.mfQVArcTan_Radians = ( ( CUtil.Rand % 50 ) - 20 ) / 10.0f;
					CUtil.mpEffectListRef.Add( obj );
				}
			
				miAliveCount = 0;
				miExistsFlag = 0;
				// Destroy and the list removal come after the particles have copied this unit's
				// position.
				Destroy();
				CUtil.mpTekiListRef.Remove( this );
				return;
			}

			float fDistSqrd = 0;
			// Refreshes mpLockFriendRef for kind 112 before the food lock is refreshed.
			FriendScan_SameTekiType( 112, out mpLockFriendRef, out fDistSqrd );
			FoodScan_TekiTaniyon();

			if( miUnitState == 0 )
			{
				float fDistToDest = (float)Math.Sqrt( (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY) );

				// For a non-negative Rand, a new destination is drawn from 0..799 by 0..549. This
				// happens once within 32 pixels of the old one or when mfAliveCount is 0.
				if( fDistToDest < 32 || mfAliveCount == 0 )
				{
					mfDestX = CUtil.Rand % 800;
					mfDestY = CUtil.Rand % 550;
				}

				// Both the movement heading and the facing heading point at the destination. Atan2
				// returns -π..π, which is wrapped further down.
				mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2( (double)( mfDestY - mfPosY ), (double)( mfDestX - mfPosX ) );
				mfVV = 0.2f;

				if( FoodTargetExists() )
				{
					float fDistToDest2 = (float)Math.Sqrt( (mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY) );
					// Food must be between 40 and 300 away and the random roll must hit, so the
					// unit usually keeps walking even with food in range. Example: food 120 away
					// passes the distance test, then waits for RandInterp(60) to return 0.
					if( fDistToDest2 > 40 && fDistToDest2 < 300 && CUtil.RandInterp(60) == 0 )
					{
						mfQHArcTan_Radians = mfQArcTan_Radians = (float)Math.Atan2( (double)( mpLockFoodRef.mfPosY - mfPosY ), (double)( mpLockFoodRef.mfPosX - mfPosX ) );
						
						// Entering state 2 zeroes the speed. The state-2 block below runs in this
						// same frame, so the counter is incremented immediately.
						miUnitState = 2;
						ResetUnitStateCount();
						mfVV = 0;
						miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
						mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
					}
				}
			}

		//-- you've found food
			if( miUnitState == 2 )
			{
				// The counter grows by fTimeInterp. Once it passes 100, the unit returns to state
				// 0 with the walk animation.
				IncrementUnitStateCount( fTimeInterp );

				if( miUnitState_Count > 100 )
				{
					miUnitState = 0;
					ResetUnitStateCount();
					miEnumState = (int)AnimStates.ANIM_WALK_UL;
					mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
				}

				if( FoodTargetExists() )
				{
					mfVV = 0;
					// Six shots per attack, at counts 40, 45, 50, 55, 60 and 65, each with its own
					// angle offset.
					if( UnitStateCountEquals(40) || UnitStateCountEquals(50) || UnitStateCountEquals(60) ||
						UnitStateCountEquals(45) || UnitStateCountEquals(55) || UnitStateCountEquals(65) )
					{
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bosu15_sWAV, 1, true );
						
						// Offsets are the listed factors times 1.9625 radians. Count 40 gives
						// -0.3925, 45 gives -0.58875, 50 gives 0, 55 gives -0.19625, 60 gives
						// 0.3925 and 65 gives 0.19625, fanning the volley around the base
						// direction.
						float fMul = 0;
						if( UnitStateCountEquals(40) )
							fMul = -0.2f * 1.9625f;
						if( UnitStateCountEquals(50) )
							fMul = 0.0f * 1.9625f;
						if( UnitStateCountEquals(60) )
							fMul = 0.2f * 1.9625f;
						if( UnitStateCountEquals(45) )
							fMul = -0.3f * 1.9625f;
						if( UnitStateCountEquals(55) )
							fMul = -0.1f * 1.9625f;
						if( UnitStateCountEquals(65) )
							fMul = 0.1f * 1.9625f;

						CUnitTama obj = new CUnitTama( 130, 0 );
						obj.miExistsFlag = 1;
						obj.miUnitKind = 120;
						obj.miUnitKind2 = 130;
						obj.mfSize = 1;
						obj.miAliveCount = 0;

						// Maps the facing heading to a quadrant: θ·2/3.14, truncated, gives 0..3
						// for a wrapped angle, and +2 mod 4 reorders it to UL, UR, DR, DL.
						// Example: θ = 0.785 gives 0.5, truncated to 0, plus 2 gives 2, a DR shot.
						int iShotDir = ( (int)( mfQHArcTan_Radians * 2 / 3.14f ) + 2 ) % 4;
						if( iShotDir == 0 )
						{
							// Each direction spawns the shot at a fixed offset from the unit. The
							// up-facing pair starts higher (-108) than the down-facing pair (-76).
							// Each shot moves at speed 1 along its angle and uses the matching
							// CUnitTama animation.
							obj.mfPosX = mfPosX - 64;
							obj.mfPosY = mfPosY - 108;
							obj.mfQArcTan_Radians = -0.75f * 3.14f + fMul;
							obj.mfVelX = (float)Math.Cos( obj.mfQArcTan_Radians ) * 1;
							obj.mfVelY = (float)Math.Sin( obj.mfQArcTan_Radians ) * 1;
							obj.mfQVArcTan_Radians = 0;
							obj.mpAnimState.ChangeAnimation( CUnitTama.pAnimTables[ 0 ] );
						}
						if( iShotDir == 1 )
						{
							obj.mfPosX = mfPosX + 64;
							obj.mfPosY = mfPosY - 108;
							obj.mfQArcTan_Radians = -0.25f * 3.14f + fMul;
							obj.mfVelX = (float)Math.Cos( obj.mfQArcTan_Radians ) * 1;
							obj.mfVelY = (float)Math.Sin( obj.mfQArcTan_Radians ) * 1;
							obj.mfQVArcTan_Radians = 0;
							obj.mpAnimState.ChangeAnimation( CUnitTama.pAnimTables[ 1 ] );
						}
						if( iShotDir == 2 )
						{
							obj.mfPosX = mfPosX + 64;
							obj.mfPosY = mfPosY - 76;
							obj.mfQArcTan_Radians = 0.25f * 3.14f + fMul;
							obj.mfVelX = (float)Math.Cos( obj.mfQArcTan_Radians ) * 1;
							obj.mfVelY = (float)Math.Sin( obj.mfQArcTan_Radians ) * 1;
							obj.mfQVArcTan_Radians = 0;
							obj.mpAnimState.ChangeAnimation( CUnitTama.pAnimTables[ 2 ] );
						}
						if( iShotDir == 3 )
						{
							obj.mfPosX = mfPosX - 64;
							obj.mfPosY = mfPosY - 76;
							obj.mfQArcTan_Radians = 0.75f * 3.14f + fMul;
							obj.mfVelX = (float)Math.Cos( obj.mfQArcTan_Radians ) * 1;
							obj.mfVelY = (float)Math.Sin( obj.mfQArcTan_Radians ) * 1;
							obj.mfQVArcTan_Radians = 0;
							obj.mpAnimState.ChangeAnimation( CUnitTama.pAnimTables[ 3 ] );
						}
						CUtil.mpTamaListRef.Add( obj );
					}
				}
			}

			// Wraps negative angles into 0..6.28, using 3.14 as the half turn, so the quadrant
			// calculation below sees a non-negative value.
			if( mfQArcTan_Radians < 0 )
				mfQArcTan_Radians += 2 * 3.14f;
			if( mfQHArcTan_Radians < 0 )
				mfQHArcTan_Radians += 2 * 3.14f;
			
			mfPosX += (float)Math.Cos( mfQArcTan_Radians ) * mfVV * fTimeInterp;
			mfPosY += (float)Math.Sin( mfQArcTan_Radians ) * mfVV * fTimeInterp;

			// Base state plus 0..3 picks among the four walk or four attack entries, relying on
			// the enum order.
			int iDir = ( (int)( mfQHArcTan_Radians * 2 / 3.14f ) + 2 ) % 4;
			mpAnimState.SwitchAnimation( pAnimTables[ miEnumState + iDir ] );

			// At the walking speed 0.2, mfAni grows by 0.025 per update.
			mfAni += mfVV / 8;

			UpdateCommon( fTimeInterp );

			CullQuad();
		}

		public override void UpdateAnimation( float fTimeInterp )
		{
			// A value of -1 skips the table lookup and advances by plain time.
			if( miEnumState == -1 )
			{
				mpAnimState.Update( fTimeInterp );
				return;
			}

			// ADVANCE_BY_ONE advances by elapsed time. ADVANCE_BY_CUSTOM advances by elapsed time
			// times mfVV / 8, e.g. 0.025 per unit time at speed 0.2.
			int ianimhack = mirgAnimHacks[ miEnumState ];
			if( ianimhack == (int)AnimationTypes.ADVANCE_BY_ONE )
				mpAnimState.Update( fTimeInterp );
			else
				mpAnimState.Update( mfVV / 8 * fTimeInterp ); 
		}
	}
}
