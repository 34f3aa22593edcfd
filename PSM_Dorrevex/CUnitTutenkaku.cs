/*
 * The last-boss tower: on its first update it drops from 500 above screen point (400, 300), kicks
 * up dust on landing, and then watches for units of the kinds in its shared eat list. Once
 * grounded and holding a target, a random roll starts an attack countdown. At count 10 the
 * countdown picks either three fans of rockets or five bombs, and it ends at 300 counts or when
 * the target is lost. When its power drops below 0 it bursts into debris, sets every enemy's power
 * to -1 and removes itself from the enemy list.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;


namespace PSM_Dorrevex
{
	// ラスボス「ツウデンカク」：動かない塔。近くの動植物をねらってロケットと爆弾を撃つ
	public class CUnitTutenkaku : CUnitBase
	{
		public enum AnimStates
		{
			ANIM_IDLE = 0,
		}


		public static int miNumAnimations;
		
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		public static List< int > mpSharedEatList;
		
		
		public CUnitTutenkaku( float posx, float posy ) : base()
		{
			miExistsFlag = 1;
			miUnitKind	 = 114;
			miUnitKind2	 = 0;
			miUnitState	 = 0;
			mfSize = 1.0f;
			mfPowerMax = 15000.0f;
			// Starts at half of its maximum power: 7500 of 15000.
			mfPower = mfPowerMax / 2.0f;
		
			miAliveCount = 0;
		
			mfPosX = mfDestX = posx;
			mfPosY = mfDestY = posy;
			mfPosZ = 0.0f;
		
			mfQArcTan_Radians = 0.0f;
			// Every tower shares the one list built by LoadAnimations, which must run before the
			// first tower is created; pAnimTables comes from the same call.
			mpEatList = mpSharedEatList;
		
			//
			// Sprites
			//
			mpRefSprite[0]  = Pyg_Graphics.SpriteMgr.GetTileSprite( "tutenkaku01.png" );
			mpRefSprite[1]  = mpRefSprite[0];
			miDestWidth  = 256;
			miDestHeight = 512;
		
			//
			// Anims
			//
			miEnumState = (int)AnimStates.ANIM_IDLE;
			mpAnimState.ChangeAnimation( pAnimTables[ miEnumState ] );
		}
		
		
		public static void LoadAnimations( )
		{
			// Unit kinds the tower picks targets from; each call builds a fresh list.
			mpSharedEatList = new List<int>();
			mpSharedEatList.Add( 30 );
			mpSharedEatList.Add( 31 );
			mpSharedEatList.Add( 32 );
			mpSharedEatList.Add( 33 );
			mpSharedEatList.Add( 34 );
			mpSharedEatList.Add( 35 );
			mpSharedEatList.Add( 40 );
			mpSharedEatList.Add( 41 );
			mpSharedEatList.Add( 42 );
			mpSharedEatList.Add( 44 );
			mpSharedEatList.Add( 43 );
			
			miNumAnimations = Enum.GetNames( typeof( AnimStates ) ).Length;
			pAnimTables     = new Pyg_SpriteAnimation[ miNumAnimations ];
			
			//
			// idle (the sheet holds one 256x512 tile)
			//
			Pyg_SpriteAnimation anim; 
			anim = new Pyg_SpriteAnimation( );
			anim.SetSpriteIndex( 0 );
			anim.AddFrame(  0, 0,0, 1.0f );	
			anim.mbLoopAnim = true;
			pAnimTables[ (int)AnimStates.ANIM_IDLE ] = anim;
		}
		
		void FireRocket( float fAngle )
		{
			// the rocket sprite of the quadrant it flies to (UL, UR, DR, DL)
			int iQuadrant = ( ( (int)Math.Floor( fAngle * 0.636942f ) + 2 ) % 4 + 4 ) % 4;
			
			CUnitTama pTamaRef = new CUnitTama( 130, iQuadrant );
			pTamaRef.miExistsFlag = 1;
			pTamaRef.miUnitKind	= 120;
			pTamaRef.miUnitKind2	= 130;
			pTamaRef.mfSize			= 1.0f;
			pTamaRef.miAliveCount = 0;
			pTamaRef.mfPosX = mfPosX;
			// Launches 64 px above the base, the same point Update aims from; the velocity is a
			// unit vector along fAngle.
			pTamaRef.mfPosY = mfPosY - 64.0f;
			pTamaRef.mfQArcTan_Radians = fAngle;
			pTamaRef.mfVelX = (float)Math.Cos( fAngle );
			pTamaRef.mfVelY = (float)Math.Sin( fAngle );
			pTamaRef.mfQVArcTan_Radians = 0.0f;
			
			CUtil.mpTamaListRef.Add( pTamaRef );
		}
		
		void DropBomb( )
		{
			// from the top of the tower, landing near the target after about 180 frames
			CUnitTama pTamaRef = new CUnitTama( 131, (int)CUnitTama.AnimStates.ANIM_BOMB );
			pTamaRef.miExistsFlag = 1;
			pTamaRef.miUnitKind	= 120;
			pTamaRef.miUnitKind2	= 131;
			pTamaRef.mfSize			= 1.0f;
			pTamaRef.miAliveCount = 0;
			pTamaRef.mfPosX = mfPosX;
			pTamaRef.mfPosY = mfPosY;
			pTamaRef.mfPosZ = -320.0f;
			pTamaRef.mfQArcTan_Radians = 0.0f;
			// Needs a locked target. Dividing the offset by 180 gives a per-frame step that covers
			// it in 180 frames: a target 300 px to the right gives a VelX of about 1.67, plus or
			// minus the scatter.
			pTamaRef.mfVelX = ( mpLockFoodRef.mfPosX + CUtil.Rand % 60 - 30 - mfPosX ) / 180.0f;
			pTamaRef.mfVelY = ( mpLockFoodRef.mfPosY + CUtil.Rand % 60 - 30 - mfPosY ) / 180.0f;
			pTamaRef.mfVelZ = 0.0f;
			pTamaRef.mfQVArcTan_Radians = 0.0f;
			
			CUtil.mpTamaListRef.Add( pTamaRef );
		}
		
		public override void Update( float fTimeInterp )
		{			
			//
			// Estate
			//
			if ( mfPower < 0f )
			{
				// Death: 30 debris effects fly from the drawn position (y + z), and the tower
				// takes every enemy with it before leaving the list.
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom17_b_sWAV, 1.0f, true );
					
				for( int i = 0; i < 30; i++ )
				{
					CUnitEffect pEffectRef = new CUnitEffect( 303, 11 );
					pEffectRef.miExistsFlag = 1;
					pEffectRef.miUnitKind	= 80;
					pEffectRef.miUnitKind2	= 303;
					pEffectRef.mfSize       = 1.0f;
				
					pEffectRef.miAliveCount = 0;
					pEffectRef.mfPosX = mfPosX;
					pEffectRef.mfPosY = mfPosY + mfPosZ;
					pEffectRef.mfQArcTan_Radians = 0.0f;
					pEffectRef.mfVelX = ( CUtil.Rand % 100 - 50 ) / 10.0f;
					pEffectRef.mfVelY = -( CUtil.Rand % 100 ) / 10.0f;
					pEffectRef.mfQVArcTan_Radians = ( CUtil.Rand % 50 - 20 ) / 10.0f;
				
					CUtil.mpEffectListRef.Add( pEffectRef );	
				}		
				
				miAliveCount = 0;
				miExistsFlag = 0;
				
				// the last boss takes every enemy with it
				foreach( CUnitBase pTekiRef in CUtil.mpTekiListRef.mpUnits )
				{
					// -1 is below the 0 that this update treats as death.
					pTekiRef.mfPower = -1;
				}
				
				Destroy();
				
				CUtil.mpTekiListRef.Remove( this );
				return ;
			}
			
			//
			// Pre-Spawn: drops in from above
			//
			if ( miAliveCount == 0 )
			{
				// The constructor's position is replaced on the first update, so the tower always
				// drops from 500 above (400, 300).
				mfPosX = 400.0f;
				mfPosY = 300.0f;
				mfPosZ = -500.0f;
				mfVelZ = 0.0f;
				mfVelX = 0.0f;
				mfVelY = 0.0f;
				
				mfVV = 0.0f;
			}
			
			//
			// Physics
			//
			if ( mfPosZ < 0.0f )
			{
				// Gravity adds 0.1 per frame. A 500 fall takes about 100 frames (0.05 t² = 500)
				// and lands at a speed near 10, well over the 1.0 that triggers the dust.
				mfPosZ += mfVelZ * fTimeInterp;
			}
			mfVelZ += 0.1f	 * fTimeInterp;	
			
			// After the clamp to z = 0, neither z branch runs again, so the landing burst plays
			// once.
			if ( mfPosZ > 0f )
			{
				if ( mfVelZ > 1.0f )
				{			
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom16_sWAV, 1.0f, true );
						
					for( int i = 0; i < 40; i++ )
					{
						CUnitEffect pEffectRef = new CUnitEffect( 304, 12 );
						pEffectRef.miExistsFlag = 1;
						pEffectRef.miUnitKind	= 80;
						pEffectRef.miUnitKind2	= 304;
						pEffectRef.mfSize       = 1.0f;
					
						pEffectRef.miAliveCount = 0;
						// 40 puffs are split over four corners ±50 px around the base: even or odd
						// i picks left or right, and the first 20 take the top. All are lifted 16
						// px.
						pEffectRef.mfPosX = mfPosX + ( ( i % 2 == 0 ) ? -50.0f : 50.0f );
						pEffectRef.mfPosY = mfPosY + ( ( i < 20 ) ? -50.0f : 50.0f ) - 16.0f;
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
			}
			
			//
			// Update State
			//
			FoodScan_Teki();

			//
			// Watching
			//
			if ( miUnitState == 0 )
			{
				// Attacks only on the ground, with a target, and when the random roll hits.
				if ( mfPosZ >= 0 && FoodTargetExists() && CUtil.RandInterp( 200 ) == 0 )
				{
					miUnitState = 2;
					ResetUnitStateCount();
				}
			}
		
			//
			// Countdown: a fan of rockets, or a rain of bombs
			//
			if ( miUnitState == 2 )
			{
				// Also keeps DropBomb and the aim below from reading a lost target.
				if ( miUnitState_Count > 300 || !FoodTargetExists() )
				{
					miUnitState = 0;
					this.ResetUnitStateCount();
				}
				else
				{
					if ( UnitStateCountEquals( 10 ) )
					{
						// Chosen at count 10, well before the first shot at 100, so each attack
						// uses one pattern: 0 for rockets, 1 for bombs.
						mfRoulette = CUtil.Rand % 2;
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.beep11_sWAV, 1.0f, true );
					}
					
					// Aimed from the launch point 64 px above the base, so the middle rocket flies
					// straight at the target.
					float fAngle = (float)Math.Atan2( mpLockFoodRef.mfPosY - ( mfPosY - 64.0f ), mpLockFoodRef.mfPosX - mfPosX );
					
					if ( mfRoulette == 0 )
					{
						// Three volleys of three rockets, 0.4 rad apart, at counts 100, 130 and
						// 160.
						if ( UnitStateCountEquals( 100 ) || UnitStateCountEquals( 130 ) || UnitStateCountEquals( 160 ) )
						{
							Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bosu15_sWAV, 1.0f, true );
							
							FireRocket( fAngle - 0.4f );
							FireRocket( fAngle );
							FireRocket( fAngle + 0.4f );
						}
					}
					else if ( UnitStateCountEquals( 200 ) || UnitStateCountEquals( 210 ) || UnitStateCountEquals( 220 ) || 
							  UnitStateCountEquals( 230 ) || UnitStateCountEquals( 240 ) )
					{
						// Five bombs, one every 10 counts from 200 to 240.
						Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bosu15_sWAV, 1.0f, true );
						
						DropBomb();
					}
				}
				
				IncrementUnitStateCount( fTimeInterp );
			}
			
			UpdateCommon( fTimeInterp );
			CullQuad();
			
			// The shadow stays at the base position, whatever the height.
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, 384, 336, CUtil.mpv2Center );
		}
		
	
		public override void UpdateAnimation( float fTimeInterp )
		{
			mpAnimState.Update( fTimeInterp );
		}
		
		public override void AddAnimQuad( ) 
		{		
			int isprindex  = mpAnimState.mpCurAnim.miSpriteIndex;
			int iframeindex= mpAnimState.miCurFrame;
			int col 	   = mpAnimState.mpCurAnim.GetCol(    iframeindex );
			int row 	   = mpAnimState.mpCurAnim.GetRow(    iframeindex );
			int region     = mpAnimState.mpCurAnim.GetRegion( iframeindex );
			bool flip 	   = mpAnimState.mpCurAnim.GetFlip(  iframeindex );
			// Brightness is 0.5 normally and 1.0 while the damage flag is 1.
			float gamma = 0.5f + 0.5f * miTakingDamagedFlag;
			
			// Drawn at y + z so the falling tower shows above its landing spot; the depth follows
			// the drawn y.
			mpRefSprite[isprindex].AddQuad( mfPosX, mfPosY + mfPosZ, miDestWidth, miDestHeight, mfSize, 0f,
										   col, row, region, flip, CUtil.mpv2BigOffset, CUtil.YPosToZDepth( mfPosY + mfPosZ), gamma );
		}
	}
}
