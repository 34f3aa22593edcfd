/*
 * Runs a large enemy unit that drops in from above, lands, locks onto nearby prey and then runs a
 * timed attack that either spawns new units or fires one projectile. LoadAnimations must run once
 * before any instance is built, because the constructor reads the static animation table and eat
 * list that it fills. Each frame, Update applies falling physics and landing effects, rescans for
 * the nearest prey, and drives a counter-based state machine (0 waiting, 2 countdown) that picks
 * animations and spawn moments. UpdateAnimation and AddAnimQuad then advance and draw the frame
 * that machine selected. When power falls below zero the unit bursts into effects, sets power to
 * -1 on each unit in CUtil.mpTekiListRef and removes itself.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using PSM_Pygmy_Lib;


namespace PSM_Dorrevex
{
	public class CUnitMarubiru : CUnitBase
	{
		public enum AnimationTypes
		{
			ADVANCE_BY_ONE = 0,
			ADVANCE_BY_CUSTOM
		}
		
		/// <summary>
		/// Each value is used directly as an index into pAnimTables and mirgAnimHacks, so the order
		/// must match the slots LoadAnimations fills (0 idle, 1 yellow blink, 2 red blink, 3
		/// launch).
		/// </summary>
		public enum AnimStates
		{
			ANIM_IDLE = 0,
			ANIM_BLINK_YELLOW,
			ANIM_BLINK_RED,
			ANIM_LAUNCH
		}


		public static int miNumAnimations;
		
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		/// <summary>
		/// Each entry is a unit kind used as a key into CUtil.mpKindListLookup when
		/// FoodScan_TekiMarubiru looks for prey.
		/// </summary>
		public static List< int > mpSharedEatList;
		public static List< int > mpSharedTekiList;
		/// <summary>
		/// A nonzero entry makes UpdateAnimation advance that state by mfVV/8 scaled time instead
		/// of plain frame time; LoadAnimations sets all four to 0.
		/// </summary>
		public static int[] mirgAnimHacks;
		
		
		public CUnitMarubiru( float posx, float posy ) : base()
		{
	
	
			//
			// Some overall stuff
			//
			miExistsFlag = 1;
			miUnitKind	 = 116;
			miUnitKind2	 = 0;
			miUnitState	 = 0;
			mfSize = 1.0f;
			// miUnitKind was just set to 116, so only the 116 branch of this chain runs, giving
			// mfPowerMax 12000.
			if ( miUnitKind == 100 )
			{
				mfPowerMax = 100.0f;
			}
			if ( miUnitKind == 101 )
			{
				mfPowerMax = 300.0f;
			}
			if ( miUnitKind == 102 )
			{
				mfPowerMax = 200.0f;
			}
			if ( miUnitKind == 103 )
			{
				mfPowerMax = 150.0f;
			}
			if ( miUnitKind == 110 )
			{
				mfPowerMax = 1600.0f;
			}
			if ( miUnitKind == 111 )
			{
				mfPowerMax = 1300.0f;
			}
			if ( miUnitKind == 112 )
			{
				mfPowerMax = 5000.0f;
			}
			if ( miUnitKind == 113 )
			{
				mfPowerMax = 5000.0f;
			}
			if ( miUnitKind == 114 )
			{
				mfPowerMax = 15000.0f;
			}
			if ( miUnitKind == 115 )
			{
				mfPowerMax = 6000.0f;
			}
			if ( miUnitKind == 116 )
			{
				mfPowerMax = 12000.0f;
			}
				
			// Starts at half of the maximum, so 12000 gives a starting power of 6000.
			mfPower = mfPowerMax / 2.0f;
			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;
		
			miAliveCount = 0;
		
			// Update's pre-spawn step overwrites this position for as long as miAliveCount is 0.
			mfPosX = mfDestX = posx;
			mfPosY = mfDestY = posy;
			mfPosZ = 0.0f;
		
			mfQArcTan_Radians = 0.0f;
			// The static list is shared by reference, so LoadAnimations must already have run, and
			// calling it again later leaves existing units on the old list.
			mpEatList = mpSharedEatList;
		
			//
			// Sprites
			//
			mpRefSprite[0]  = Pyg_Graphics.SpriteMgr.GetTileSprite( "marubiru01a.png" );
			// Sheet 1 is only used by the launch animation; the other animations select sheet 0.
			mpRefSprite[1]  = Pyg_Graphics.SpriteMgr.GetTileSprite( "marubiru01b.png" );
			miDestWidth  = 256;
			miDestHeight = 512;
		
			//
			// Anims
			//
			miEnumState = (int)AnimStates.ANIM_IDLE;
			mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
			
			
			
		}
		
		
		/// <summary>
		/// Rebuilds every static table this class uses; call it before constructing the first unit.
		/// </summary>
		public static void LoadAnimations( )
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
			// Kind 40 appears twice, so its list is scanned twice; the nearest result is the same
			// either way.
			mpSharedEatList.Add( 40 );
			mpSharedEatList.Add( 42 );
			mpSharedEatList.Add( 44 );
			mpSharedEatList.Add( 43 );
			
			
			mpSharedTekiList = new List<int>();
			
			//
			// Sprites
			//
			miNumAnimations = Enum.GetNames( typeof( AnimStates ) ).Length;
			pAnimTables     = new Pyg_SpriteAnimation[ miNumAnimations ];
			
			mirgAnimHacks = new int[ miNumAnimations ];
			for( int i = 0; i < miNumAnimations; i++ )
			{
				mirgAnimHacks[ i ] = 0;
			}
			
			float w = 0.25f * 16.0f;
			// The first value is overwritten, so the idle frame gets weight 1.0; the blink frames
			// get 4.0 and the launch frames 3.0.
			w = 1.0f * 1.0f;
			//
			// idle
			//
			Pyg_SpriteAnimation anim; 
			anim = new Pyg_SpriteAnimation( );
			anim.SetSpriteIndex( 0 );
			anim.AddFrame(  0, 0,0, w );	
			anim.mbLoopAnim = true;
			pAnimTables[ 0 ] = anim;
			mirgAnimHacks[ 0 ] = 0;
			
			//
			// idle + yellow
			//
			w = 0.25f * 16.0f;
			anim = new Pyg_SpriteAnimation( );
			anim.SetSpriteIndex( 0 );
			// Two looping frames with equal weight alternate, which produces the blink.
			anim.AddFrame(  0, 3,1, w );
			anim.AddFrame(  0, 0,0, w );	
			anim.mbLoopAnim = true;
			pAnimTables[ 1 ] = anim;
			mirgAnimHacks[ 1 ] = 0;
			
			//
			// idle + red
			//
			w = 0.25f * 16.0f;
			anim = new Pyg_SpriteAnimation( );
			anim.SetSpriteIndex( 0 );
			anim.AddFrame(  0, 1,1, w );
			anim.AddFrame(  0, 0,0, w );	
			anim.mbLoopAnim = true;
			pAnimTables[ 2 ] = anim;
			mirgAnimHacks[ 2 ] = 0;
			
			//
			// launch
			//
			w = 0.25f * 12.0f;
			anim = new Pyg_SpriteAnimation( );
			anim.SetSpriteIndex( 1 );
			// Seven non-looping frames with the last one repeated; the animation stays there until
			// the countdown switches back to idle.
			anim.AddFrame(  0, 1,1, w);
			anim.AddFrame(  0, 0,1, w);
			anim.AddFrame(  0, 3,0, w);
			anim.AddFrame(  0, 2,0, w);
			anim.AddFrame(  0, 1,0, w);
			anim.AddFrame(  0, 0,0, w);
			anim.AddFrame(  0, 0,0, w);
			anim.mbLoopAnim = false;
			pAnimTables[ 3 ] = anim;	
			mirgAnimHacks[ 3 ] = 0;		
			
			
		}
		
		/// <summary>
		/// Locks the nearest unit of any kind in mpEatList that is closer than 1500 units, stores
		/// it in mpLockFoodRef and reports the squared distance through the out parameter.
		/// </summary>
		protected void FoodScan_TekiMarubiru( out float fFoodDistSqrd )
		{
		 
			// bRescanFood stays true only while the current lock is a unit that still exists; a
			// false value forces the scan below.
			bool bRescanFood = true;
			if ( mpLockFoodRef == null )
			{
				bRescanFood = false;
			}
			else if ( mpLockFoodRef.miExistsFlag == 0 )
			{
				bRescanFood = false;
			}
			else if ( ( mpLockFoodRef.miUnitKind < 30 ) && ( mpLockFoodRef.miUnitKind >= 50 ) )
			{
				bRescanFood = false;
			}
			
			// The cutoff is 1500 squared, which is 2,250,000. When no scan happens the out value
			// keeps this maximum, not the distance to the kept lock.
			float fFoodDistSqrd_Max = 1500.00f * 1500.00f;
			fFoodDistSqrd = fFoodDistSqrd_Max;
			// A scan runs when CUtil.RandInterp(50) returns 0, when mfAliveCount is 0, or when the
			// lock is invalid; otherwise the existing lock is kept.
			if ( CUtil.RandInterp( 50 ) == 0 || mfAliveCount == 0 || !bRescanFood )
			{
				float fSmallest;
				fFoodDistSqrd = fSmallest = fFoodDistSqrd_Max;
				// The lock is cleared first, so if nothing lies inside the cutoff the unit ends up
				// with no target.
				mpLockFoodRef = null;
				
				foreach( int winKind in mpEatList )
				{
					CUnitList pTekiList = CUtil.mpKindListLookup[ winKind ];	
					
					foreach( CUnitBase pTekiRef in pTekiList.mpUnits )
					{
						float distsqrd;
						distsqrd  = ( mfPosX - pTekiRef.mfPosX ) * ( mfPosX - pTekiRef.mfPosX );
						distsqrd += ( mfPosY - pTekiRef.mfPosY ) * ( mfPosY - pTekiRef.mfPosY );
		
						// Strict less-than means that of two equally distant units, the first one
						// found keeps the lock.
						if ( distsqrd < fSmallest )
						{
							fFoodDistSqrd = fSmallest = distsqrd;
							// -1 marks that the target is held by reference rather than by ID.
							miLockFoodID = -1;
							mpLockFoodRef = pTekiRef;
						}
					}
				}
			}
		}
		
		public override void Update( float fTimeInterp )
		{			
			//
			// Estate
			//
			if ( mfPower < 0f )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom17_b_sWAV, 1.0f, true );
					
				int wmax = 30;
				for( int i = 0; i < wmax; i++ )
				{
					CUnitEffect pEffectRef = new CUnitEffect( 303, 11 );
					pEffectRef.miExistsFlag = 1;
					pEffectRef.miUnitKind	= 80;
					pEffectRef.miUnitKind2	= 303;
					pEffectRef.mfSize       = 1.0f;
				
					pEffectRef.miAliveCount = 0;
					pEffectRef.mfPosX = mfPosX;
					// Effects start at the drawn height, Y plus Z, because Z is negative while the
					// unit is above the ground.
					pEffectRef.mfPosY = mfPosY + mfPosZ;
					pEffectRef.mfQArcTan_Radians = 0.0f;
					// For example, a Rand % 100 of 73 gives a sideways velocity of (73-50)/10 =
					// 2.3 and an upward velocity of -7.3.
					pEffectRef.mfVelX = ( CUtil.Rand % 100 - 50 ) / 10.0f;
					pEffectRef.mfVelY = -( CUtil.Rand % 100 ) / 10.0f;
					pEffectRef.mfQVArcTan_Radians = ( CUtil.Rand % 50 - 20 ) / 10.0f;
				
					CUtil.mpEffectListRef.Add( pEffectRef );	
				}		
				
				miAliveCount = 0;
				miExistsFlag = 0;
				
				// Every unit in the enemy list, including this one if it is still listed, gets
				// power -1 before this unit removes itself.
				foreach( CUnitBase pTekiRef in CUtil.mpTekiListRef.mpUnits )
				{
					pTekiRef.mfPower = -1;
				}
				
				Destroy();
				
				CUtil.mpTekiListRef.Remove( this );
				// Returning here keeps the destroyed unit out of the physics and state logic
				// below.
				return ;
			}
			
			//
			// Pre-Spawn
			//
			if ( miAliveCount == 0 )
			{
				mfPosX = 400.0f;
				mfPosY = 350.0f;
				mfPosZ = -500.0f;
				mfVelZ = 0.0f;
				mfVelX = 0.0f;
				mfVelY = 0.0f;
				
				mfVV = 0.0f;
			}
			
			//
			// Physics
			//
			mfPosX += mfVelX * fTimeInterp;
			mfPosY += mfVelY * fTimeInterp;
			// Z only integrates while the unit is airborne (negative Z), but mfVelZ gains 0.1 per
			// time unit regardless; after 20 units of fall, for example, it reaches 2.0.
			if ( mfPosZ < 0.0f )
			{
				mfPosZ += mfVelZ * fTimeInterp;
			}
			mfVelZ += 0.1f	 * fTimeInterp;	
			
			// Clamps the ground position to the 0–800 by 0–550 play area.
			if ( mfPosX < 0.0f )
			{
				mfPosX = 0.0f;
			}
			if ( mfPosX > 800.0f )
			{
				mfPosX = 800.0f;
			}
			
			if ( mfPosY < 0.0f )
			{
				mfPosY = 0.0f;
			}
			if ( mfPosY > 550.0f )
			{
				mfPosY = 550.0f;
			}
			
			
			// On landing, only an impact faster than 1.0 plays the sound and throws debris; a
			// softer contact just stops. In both cases Z and all velocities are then zeroed.
			if ( mfPosZ > 0f )
			{
				if ( mfVelZ > 1.0f )
				{			
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom16_sWAV, 1.0f, true );
						
					CUnitEffect pEffectRef = null;
					for( int i = 0; i < 40; i++ )
					{
						pEffectRef = new CUnitEffect( 304, 12 );
						pEffectRef.miExistsFlag = 1;
						pEffectRef.miUnitKind	= 80;
						pEffectRef.miUnitKind2	= 304;
						pEffectRef.mfSize       = 1.0f;
					
						pEffectRef.miAliveCount = 0;
						// The 40 pieces come in four groups of ten, one at each corner 50 units
						// out from the centre, each raised by 16.
						if ( i < 10 )
						{
							pEffectRef.mfPosX = mfPosX - 50.0f;
							pEffectRef.mfPosY = mfPosY - 50.0f - 16.0f;							
						}
						else if ( i < 20 )
						{
							pEffectRef.mfPosX = mfPosX - 50.0f;
							pEffectRef.mfPosY = mfPosY + 50.0f - 16.0f;
						}
						else if ( i < 30 )
						{
							pEffectRef.mfPosX = mfPosX + 50.0f;
							pEffectRef.mfPosY = mfPosY + 50.0f - 16.0f;
						}
						else 
						{
							pEffectRef.mfPosX = mfPosX + 50.0f;
							pEffectRef.mfPosY = mfPosY - 50.0f - 16.0f;
						}
						
						pEffectRef.mfQArcTan_Radians = 0.0f;
						pEffectRef.mfVelX = ( CUtil.Rand % 100 - 50 ) / 20.0f;
						pEffectRef.mfVelY = ( CUtil.Rand % 100 - 50 ) / 20.0f;
						pEffectRef.mfVelZ = -( CUtil.Rand % 100 ) / 20.0f;
						pEffectRef.mfQVArcTan_Radians = ( CUtil.Rand % 50 - 20 ) / 10.0f;
					
						CUtil.mpEffectListRef.Add( pEffectRef );	
					}							
				}
				
				mfPosZ = 0f;
				
				
				mfVelZ = 0.0f;
				
				mfVelX = 0.0f;
				mfVelY = 0.0f;	
			}
			
			//
			// Update State
			//
			float fFoodDistSqrd;
			this.FoodScan_TekiMarubiru( out fFoodDistSqrd );

			//
			// Kugumari
			//
			if ( miUnitState == 0 )
			{
				//
				// Kugumari
				//	
					
				if (true == FoodTargetExists()) {
				
					float distance0 = (float) System.Math.Sqrt( ( mfPosX - mpLockFoodRef.mfPosX ) * ( mfPosX - mpLockFoodRef.mfPosX ) + ( mfPosY - mpLockFoodRef.mfPosY ) * ( mfPosY - mpLockFoodRef.mfPosY ) );
	
					int dice = CUtil.RandInterp( 200 );
					if ( mfPosZ >= 0 && dice == 0 && mpLockFoodRef.miUnitKind >= 30 && mpLockFoodRef.miUnitKind < 50 )
					{
						// Atan2 returns an angle between -π and π; negative values are wrapped
						// further down.
						this.mfQArcTan_Radians = (float) System.Math.Atan2( (double) ( mpLockFoodRef.mfPosY - this.mfPosY ), (double) ( mpLockFoodRef.mfPosX - this.mfPosX ) );
						miUnitState = 2;
						ResetUnitStateCount();
					}
				}
				
				// mfVV is zeroed while waiting, so the heading-based move below does not move the
				// unit in this state.
				mfVV = 0.0f;
			}
		
		
			//
			// Countdown
			//
			if ( miUnitState == 2 )
			{
				if ( miUnitState_Count > 300 )
				{
					miUnitState = 0;
					this.ResetUnitStateCount();
					
					miEnumState = (int)AnimStates.ANIM_IDLE;
			        mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
				}
				else
				{								
					if ( UnitStateCountEquals( 10 ) )
					{
						// The result decides both the blink colour and which attack branch runs
						// below.
						mfRoulette = CUtil.Rand % 2;
						
						if ( mfRoulette == 0 )
						{
							miEnumState = (int)AnimStates.ANIM_BLINK_YELLOW;
			        		mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
						}
						else
						{
							miEnumState = (int)AnimStates.ANIM_BLINK_RED;
			        		mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
						}
					}
				
				
				
					if ( mfRoulette == 0 )
					{
					
						if ( UnitStateCountEquals( 200 ) || 
							 UnitStateCountEquals( 210 ) || 
							 UnitStateCountEquals( 220 ) || 
							 UnitStateCountEquals( 230 ) || 
							 UnitStateCountEquals( 240 ) ||
							 UnitStateCountEquals( 250 ) ||
							 UnitStateCountEquals( 260 ) ) 
						{
							Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bosu15_sWAV, 1.0f, true );
							
							CUnitEffect pEffectRef = null;
							for( int i = 0; i < 10; i++ )
							{
								pEffectRef = new CUnitEffect( 304, 12 );
								pEffectRef.miExistsFlag = 1;
								pEffectRef.miUnitKind	= 80;
								pEffectRef.miUnitKind2	= 304;
								pEffectRef.mfSize       = 0.8f;
							
								pEffectRef.miAliveCount = 0;
								pEffectRef.mfPosX = mfPosX;
								pEffectRef.mfPosY = mfPosY;
								pEffectRef.mfPosZ = -250.0f;
								pEffectRef.mfQArcTan_Radians = 0.0f;
								pEffectRef.mfVelX = ( CUtil.Rand % 100 - 50 ) / 10.0f;
								pEffectRef.mfVelY = ( CUtil.Rand % 100 - 50 ) / 10.0f;
								pEffectRef.mfVelZ = -( CUtil.Rand % 100 ) / 10.0f;
								pEffectRef.mfQVArcTan_Radians = ( CUtil.Rand % 50 - 20 ) / 10.0f;
							
								CUtil.mpEffectListRef.Add( pEffectRef );	
							}						   
				
				
							// The spawned unit is kind 100 with power 50 of 100. It appears 30
							// units below this unit and 300 above the ground, and is tossed upward
							// at -4.
							CUnitSumi pSumiRef; 
							pSumiRef = new CUnitSumi( 0.0f, 0.0f );
							pSumiRef.miExistsFlag = 1;
							pSumiRef.miUnitKind	= 100;
							pSumiRef.miUnitKind2	= 0;
							pSumiRef.miUnitState = 0;
							pSumiRef.mfSize			= 1.0f;
							pSumiRef.mfPowerMax		= 100.0f;
							pSumiRef.mfPower			= pSumiRef.mfPowerMax / 2.0f;
							pSumiRef.miYoubunS_Eaten	= 0;
							pSumiRef.miYoubunN_Eaten	= 0;
		
							pSumiRef.miAliveCount = 0;
							pSumiRef.mfPosX = mfPosX;
							pSumiRef.mfPosY = mfPosY + 30.0f;
							pSumiRef.mfPosZ = -300.0f;
							pSumiRef.mfVelX = ( CUtil.Rand % 50 - 25 ) / 15.0f;
							pSumiRef.mfVelY = ( CUtil.Rand % 50 - 25 ) / 15.0f;
							pSumiRef.mfVelZ = -4.0f;
							pSumiRef.mfQArcTan_Radians = 0.0f;
							
							CUtil.mpTekiListRef.Add( pSumiRef );
						}
					}
					else if ( UnitStateCountEquals( 200 ) )
					{
						
						miEnumState = (int)AnimStates.ANIM_LAUNCH;
			        	mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
						
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bosu15_sWAV, 1.0f, true );
							
						CUnitEffect pEffectRef = null;
						for( int i = 0; i < 20; i++ )
						{
							pEffectRef = new CUnitEffect( 304, 12 );
							pEffectRef.miExistsFlag = 1;
							pEffectRef.miUnitKind	= 80;
							pEffectRef.miUnitKind2	= 304;
							pEffectRef.mfSize       = 1.2f;
						
							pEffectRef.miAliveCount = 0;
							pEffectRef.mfPosX = mfPosX;
							pEffectRef.mfPosY = mfPosY;
							pEffectRef.mfPosZ = -250.0f;
							pEffectRef.mfQArcTan_Radians = 0.0f;
							pEffectRef.mfVelX = ( CUtil.Rand % 100 - 50 ) / 10.0f;
							pEffectRef.mfVelY = ( CUtil.Rand % 100 - 50 ) / 10.0f;
							pEffectRef.mfVelZ = -( CUtil.Rand % 100 ) / 10.0f;
							pEffectRef.mfQVArcTan_Radians = ( CUtil.Rand % 50 - 20 ) / 10.0f;
						
							CUtil.mpEffectListRef.Add( pEffectRef );	
						}		
						
							// The projectile is added to the projectile list rather than the enemy
							// list, so the death handler's power reset does not reach it.
							CUnitTama pTamaRef; 
							pTamaRef = new CUnitTama( 132, 10 ); 
							pTamaRef.miExistsFlag = 1;
							pTamaRef.miUnitKind	= 120;
							pTamaRef.miUnitKind2	= 132;
							pTamaRef.mfSize			= 1.0f;
							
							pTamaRef.miAliveCount = 0;
							pTamaRef.mfPosX = mfPosX;
							pTamaRef.mfPosY = mfPosY;
							pTamaRef.mfQArcTan_Radians = -2.355f;
							pTamaRef.mfVelX = ( CUtil.Rand % 10 - 5 ) / 10.0f;
							pTamaRef.mfVelY = ( CUtil.Rand % 10 - 5 ) / 10.0f;
							pTamaRef.mfPosZ = -320.0f;
							pTamaRef.mfVelZ = -4.0f; //Velocity of the missile being fired
							pTamaRef.mfQVArcTan_Radians = 0.0f;
							
							CUtil.mpTamaListRef.Add( pTamaRef );

			
						
						 
					}
				
				}
				
				// The counter advances after the checks, so each threshold is tested against the
				// count reached at the end of the previous frame.
				IncrementUnitStateCount( fTimeInterp );
			}
			
			// 6.28 is added only once, which is enough to lift an Atan2 result (at least -π) into
			// roughly 0–6.28.
			if ( mfQArcTan_Radians < 0.0f )
			{
				mfQArcTan_Radians += 6.28f;
			}
			
			mfPosX += ((float) System.Math.Cos( mfQArcTan_Radians ) ) * mfVV * fTimeInterp;
			mfPosY += ((float) System.Math.Sin( mfQArcTan_Radians ) ) * mfVV * fTimeInterp;
			
			mfAni += mfVV / 8.0f;
			UpdateCommon( fTimeInterp );
			CullQuad();
			
			// The shadow has a fixed size and uses the ground position without Z, so it stays on
			// the floor while the unit falls.
			int xw = 384;
			int yw = 336;
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, xw, yw, CUtil.mpv2Center );
			
		}
		
	
		public override void UpdateAnimation( float fTimeInterp )
		{
			// A miEnumState of -1 skips the per-state table; any other value must be a valid
			// AnimStates index.
			if ( miEnumState != -1 )
			{
				
				if ( mirgAnimHacks[ miEnumState ] != 0 )
				{
					 mpAnimState.Update( ( mfVV / 8.0f ) * fTimeInterp);
				}
				else
				{
					mpAnimState.Update( fTimeInterp );
				}
			}
			else
			{
				mpAnimState.Update( fTimeInterp );
			}
		}
		
		public override void AddAnimQuad( ) 
		{		
			//
			// Quads
			//
			int isprindex  = mpAnimState.mpCurAnim.miSpriteIndex;
			int iframeindex= mpAnimState.miCurFrame;
			int col 	   = mpAnimState.mpCurAnim.GetCol(    iframeindex );
			int row 	   = mpAnimState.mpCurAnim.GetRow(    iframeindex );
			int region     = mpAnimState.mpCurAnim.GetRegion( iframeindex );
			bool flip 	   = mpAnimState.mpCurAnim.GetFlip(  iframeindex );
			
			int wdestw = miDestWidth;
			float wdestsize = mfSize;
			float fScaleX = mfSize;
			float fScaleY = mfSize;
			// gamma is 0.5 normally and 1.0 when miTakingDamagedFlag is 1.
			float gamma = 0.5f + 0.5f * miTakingDamagedFlag;
			
			// Drawing at Y+Z lifts the sprite while it is airborne, and the depth is taken from
			// the same lifted Y, so a falling unit sorts as if it were higher on screen.
			mpRefSprite[isprindex].AddQuad( mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, mfSize, 0f,
										   col, row, region, flip, CUtil.mpv2BigOffset, CUtil.YPosToZDepth( mfPosY + mfPosZ), gamma );
		}
	}
}
