/*
 * Defines a hovering enemy of kind 113 that wanders the field and bobs up and down. When close to
 * a food unit, it releases a burst of five projectiles from its own position and height.
 * LoadAnimations must fill the static eat list and the two animation tables before any instance is
 * constructed. Each frame, Update recomputes the hover height, refreshes the friend and food locks
 * and runs the walk (0) and attack (2) states. It then moves the unit and queues a ground shadow;
 * UpdateAnimation and AddAnimQuad advance and draw the single-facing animation.
 */
using PSM_Dorrevex;
using PSM_Pygmy_Lib;
using System;
using System.Collections.Generic;

namespace PSM_Dorrevex
{
	public class CUnitTondabayashi : CUnitBase
	{
		/// <summary>
		/// Only one facing, so Update never adds a direction offset to miEnumState.
		/// </summary>
		public enum AnimStates
		{
			ANIM_WALK,
			ANIM_ATTACK
		};

		public enum AnimationTypes
		{
			ADVANCE_BY_ONE,
			ADVANCE_BY_CUSTOM
		};

		public static int miNumAnimations;
		public static Pyg_SpriteAnimation[] pAnimTables;
		public static List<int> mpSharedEatList;
		public static List<int> mpSharedTekiList;
		public static int[] mirgAnimHacks;

		/// <summary>
		/// Kind 113 takes the 5000 branch below, so mfPower starts at 2500. Needs LoadAnimations to
		/// have run first.
		/// </summary>
		public CUnitTondabayashi( float posx, float posy )
		{
			miExistsFlag = 1;
			miUnitKind = 113;
			miUnitKind2 = 0;
			miUnitState = 0;
			mfSize = 1;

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

			mfPower = (float)mfPowerMax / 2;

			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;

			miAliveCount = 0;

			mfPosX = mfDestX = posx;
			mfPosY = mfDestY = posy;
			mfPosZ = 0.0f;
			mfQArcTan_Radians = 0.0f;

			mpEatList = mpSharedEatList;

			// Both slots hold the same sheet, so animations on either index draw from it.
			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( "tondabayashi01.png" );
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( "tondabayashi01.png" );

			miDestWidth = 256;
			miDestHeight = 224;

			miEnumState = (int)AnimStates.ANIM_WALK;
			mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
		}

		public override void AddAnimQuad()
		{
			int isprite = mpAnimState.mpCurAnim.miSpriteIndex;
			int iframe = mpAnimState.miCurFrame;
			int icol = mpAnimState.mpCurAnim.GetCol( iframe );
			int irow = mpAnimState.mpCurAnim.GetRow( iframe );
			int ireg = mpAnimState.mpCurAnim.GetRegion( iframe );
			bool bflip = mpAnimState.mpCurAnim.GetFlip( iframe );

			// Once Update has run, mfPosZ stays between -140 and -60, at or below -5, so the quad
			// is drawn at the fixed depth 0.2 rather than a Y-based depth.
			float zdepth = mfPosZ > -5 ? CUtil.YPosToZDepth( mfPosY ) : 0.2f;
			float fdamaged = 0.5f + 0.5f * miTakingDamagedFlag;
			mpRefSprite[isprite].AddQuad( mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, mfSize, 0.0f, icol, irow, ireg, bflip, CUtil.mpv2HalfOffset, zdepth, fdamaged );
		}

		/// <summary>
		/// Builds the two-entry animation tables and this class's eat list, which includes kind 43.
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
			mpSharedEatList.Add( 43 );

			mpSharedTekiList = new List<int>();

			miNumAnimations = Enum.GetNames( typeof( AnimStates ) ).Length;
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];

			mirgAnimHacks = new int[miNumAnimations];
			for( int i = 0; i < miNumAnimations; ++i )
				mirgAnimHacks[i] = (int)AnimationTypes.ADVANCE_BY_ONE;

			float base_anim_speed = 1;

			Pyg_SpriteAnimation p;

		//ANIM_WALK
			mirgAnimHacks[ (int)AnimStates.ANIM_WALK ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			p.AddFrame( 0,	0, 0,	base_anim_speed );
			p.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_WALK ] = p;

		//ANIM_ATTACK
			mirgAnimHacks[ (int)AnimStates.ANIM_ATTACK ] = (int)AnimationTypes.ADVANCE_BY_ONE;
			base_anim_speed = 1.0f;

			p = new Pyg_SpriteAnimation();
			p.SetSpriteIndex( 0 );
			// Attack frame values step 0, 1, 2, 3 and back on the third argument 1, with 40 in the
			// last argument on the peak frame. The animation does not loop.
			p.AddFrame( 0,	0, 1,	10 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	2, 1,	10 );
			p.AddFrame( 0,	3, 1,	40 );
			p.AddFrame( 0,	2, 1,	10 );
			p.AddFrame( 0,	1, 1,	10 );
			p.AddFrame( 0,	0, 1,	1 );
			p.mbLoopAnim = false;
			pAnimTables[ (int)AnimStates.ANIM_ATTACK ] = p;
		}

		/// <summary>
		/// Refreshes mpLockFoodRef under the same rescan rules and reports a squared distance
		/// through fFoodDistSqrd.
		/// </summary>
		private void FoodScan_TekiTondabayashi( out float fFoodDistSqrd )
		{
			bool bcheck4newfood = true;
			if( mpLockFoodRef == null )
				bcheck4newfood = false;
			else if( mpLockFoodRef.miExistsFlag == 0 )
				bcheck4newfood = false;
			else if( mpLockFoodRef.miUnitKind < 30 && mpLockFoodRef.miUnitKind >= 50 )
				bcheck4newfood = false;

			// When no rescan happens, the out value stays 250000 rather than the distance to the
			// kept lock. After a rescan, it holds the nearest squared distance, or 250000 if
			// nothing lay within 500.
			fFoodDistSqrd = 250000;
			if( CUtil.RandInterp( 100 ) == 0 || mfAliveCount == 0 || bcheck4newfood == false )
			{
			//-- perform scan
				fFoodDistSqrd = 250000;
				mpLockFoodRef = null;
				foreach( int i in mpEatList )
				{
					CUnitList p = CUtil.mpKindListLookup[i];
					foreach( CUnitBase q in p.mpUnits )
					{
						float d = (mfPosX - q.mfPosX) * (mfPosX - q.mfPosX) + (mfPosY - q.mfPosY) * (mfPosY - q.mfPosY);
						// There is no lower distance bound, so food directly beneath the unit can
						// be chosen.
						if( d < fFoodDistSqrd )
						{
							fFoodDistSqrd = d;
							miLockFoodID = -1;
							mpLockFoodRef = q;
						}
					}
				}
			}
		}

		public override void Update( float fTimeInterp )
		{
			// Hover height is sin(mfAliveCount / 50) × 40 - 100, which swings between -140 and -60
			// and repeats every 2π × 50 ≈ 314 counts.
			mfPosZ = (float)Math.Sin( mfAliveCount / 50.0f ) * 40 - 100;

			// Death branch: 25 particles start at the drawn position (Y plus hover height), then
			// the unit is destroyed and removed from the enemy list.
			if( mfPower < 0 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom17_b_sWAV, 1, true );

				CUnitEffect obj = null;
				for( int iGe = 0; iGe < 25; ++iGe )
				{
					obj = new CUnitEffect( 303, 11 );
					obj.miExistsFlag = 1;
					obj.miUnitKind = 80;
					obj.miUnitKind2 = 303;
					obj.mfSize = 1;
					obj.miAliveCount = 0;
					obj.mfPosX = mfPosX;
					obj.mfPosY = mfPosY + mfPosZ;
					obj.mfQArcTan_Radians = 0;
					obj.mfVelX = ( ( CUtil.Rand % 100 ) - 50 ) / 10.0f;
					obj.mfVelY = -( ( CUtil.Rand % 100 ) ) / 10.0f;
					obj.mfQVArcTan_Radians = ( ( CUtil.Rand % 50 ) - 20 ) / 10.0f;
					CUtil.mpEffectListRef.Add( obj );
				}
			
				miAliveCount = 0;
				miExistsFlag = 0;
				Destroy();
				CUtil.mpTekiListRef.Remove( this );
				return;
			}

			float fDistSqrd = 0;
			FriendScan_SameTekiType( 113, out mpLockFriendRef, out fDistSqrd );
			FoodScan_TekiTondabayashi( out fDistSqrd );

			if( miUnitState == 0 )
			{
				float fDistToDest = (float)Math.Sqrt( (mfPosX - mfDestX) * (mfPosX - mfDestX) + (mfPosY - mfDestY) * (mfPosY - mfDestY) );

				// For a non-negative Rand, a random destination in 0..799 by 0..549 is drawn when
				// within 32 pixels or when mfAliveCount is 0.
				if( fDistToDest < 32 || mfAliveCount == 0 )
				{
					mfDestX = CUtil.Rand % 800;
					mfDestY = CUtil.Rand % 550;
				}

				mfQArcTan_Radians = (float)Math.Atan2( (double)( mfDestY - mfPosY ), (double)( mfDestX - mfPosX ) );

				if( FoodTargetExists() )
				{
					float fDistToDest2 = (float)Math.Sqrt( (mfPosX - mpLockFoodRef.mfPosX) * (mfPosX - mpLockFoodRef.mfPosX) + (mfPosY - mpLockFoodRef.mfPosY) * (mfPosY - mpLockFoodRef.mfPosY) );
					// An attack needs food within 60 and RandInterp(150) returning 0.
					if( fDistToDest2 < 60 && CUtil.RandInterp(150) == 0 )
					{
						mfQArcTan_Radians = (float)Math.Atan2( (double)( mpLockFoodRef.mfPosY - mfPosY ), (double)( mpLockFoodRef.mfPosX - mfPosX ) );
						
						miUnitState = 2;
						ResetUnitStateCount();
						miEnumState = (int)AnimStates.ANIM_ATTACK;
						mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
					}
				}

				// This is set after the check, so speed stays 0.2 on the frame the attack starts.
				// State 2 does not zero it, so the unit drifts along the heading toward the food
				// while firing.
				mfVV = 0.2f;
			}

		//-- you've found food
			if( miUnitState == 2 )
			{
				IncrementUnitStateCount( fTimeInterp );

				// After the count passes 100, the unit returns to walking.
				if( miUnitState_Count > 100 )
				{
					miUnitState = 0;
					ResetUnitStateCount();
					miEnumState = (int)AnimStates.ANIM_WALK;
					mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
				}

				if( FoodTargetExists() )
				{
					// Beeps at counts 10 and 70 bracket the volley.
					if( UnitStateCountEquals(10) )
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.beep11_sWAV, 1, true );
					if( UnitStateCountEquals(70) )
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.beep11_sWAV, 1, true );

					// Five shots, at counts 40, 43, 46, 53 and 56.
					if( UnitStateCountEquals(40) || UnitStateCountEquals(43) || UnitStateCountEquals(46) ||
						UnitStateCountEquals(53) || UnitStateCountEquals(56) )
					{
						CUnitTama obj = new CUnitTama( 131, 4 );
						obj.miExistsFlag = 1;
						obj.miUnitKind = 120;
						obj.miUnitKind2 = 131;
						obj.mfSize = 1;
						obj.miAliveCount = 0;
						// Shots start at the unit's position and current hover height. Each axis
						// gets a small random drift of -0.5 to 0.4 for remainders 0..9.
						obj.mfPosX = mfPosX;
						obj.mfPosY = mfPosY;
						obj.mfQArcTan_Radians = -2.355f + fDistSqrd;
						obj.mfVelX = (float)( CUtil.Rand % 10 - 5 ) / 10.0f;
						obj.mfVelY = (float)( CUtil.Rand % 10 - 5 ) / 10.0f;
						obj.mfPosZ = mfPosZ;
						obj.mfVelZ = 0;
						obj.mfQVArcTan_Radians = 0;
						CUtil.mpTamaListRef.Add( obj );
					}
				}
			}

			// Wraps a negative heading into 0..6.28, using 3.14 as the half turn.
			if( mfQArcTan_Radians < 0 )
				mfQArcTan_Radians += 2 * 3.14f;

			mfPosX += (float)Math.Cos( mfQArcTan_Radians ) * mfVV * fTimeInterp;
			mfPosY += (float)Math.Sin( mfQArcTan_Radians ) * mfVV * fTimeInterp;

			mfAni += mfVV / 8;

			UpdateCommon( fTimeInterp );

			CullQuad();

			// The shadow uses the ground position without Z, so it stays on the floor while the
			// sprite bobs above it.
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, 256, 256, CUtil.mpv2Center );
		}

		public override void UpdateAnimation( float fTimeInterp )
		{
			// A value of -1 advances by plain time without a table lookup; otherwise the per-state
			// rule chooses between plain time and mfVV / 8 scaling.
			if( miEnumState == -1 )
			{
				mpAnimState.Update( fTimeInterp );
				return;
			}

			int ianimhack = mirgAnimHacks[ miEnumState ];
			if( ianimhack == (int)AnimationTypes.ADVANCE_BY_ONE )
				mpAnimState.Update( fTimeInterp );
			else
				mpAnimState.Update( mfVV / 8 * fTimeInterp ); 
		}
	}
};
