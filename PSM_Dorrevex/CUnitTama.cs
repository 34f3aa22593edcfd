/*
 * Moves and resolves projectile units of five kinds (rocket, bomb, nuclear, spit and anti-air),
 * with Update choosing a per-kind routine from miUnitKind2. PreLoadSprites fills a shared table of
 * seven tile sprites and LoadAnimations builds one single-frame animation per AnimStates value.
 * Both must run before any instance is built, because the constructor copies the sprite slots and
 * indexes the animation table. Each kind ends on a timer or on landing: it lowers mfPower on
 * nearby units, adds CUnitEffect particles to CUtil.mpEffectListRef, marks itself DEAD and removes
 * itself from CUtil.mpTamaListRef. AddAnimQuad draws the current frame with the unit's height
 * added to its screen Y.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using PSM_Dorrevex;

namespace PSM_Dorrevex
{
	/// <summary>
	/// All instances share the static sprite and animation tables. The constructor sets only draw
	/// size, sprites and the starting animation, so position, velocity, heading, unit kind and
	/// miUnitID must be set on the instance after it is built.
	/// </summary>
	public class CUnitTama : CUnitBase
	{
		/// <summary>
		/// Size of the shared sprite table. Slots 0–6 are the values passed to SetSpriteIndex in
		/// LoadAnimations and are read back as indices into mpRefSprite in AddAnimQuad.
		/// </summary>
		public const int NUM_SPRITES_USED = 7;
		
		/// <summary>
		/// There are fourteen states. LoadAnimations sizes pAnimTables from this count and stores
		/// each animation at its member's integer value, so a new member needs a matching entry
		/// there or its slot stays null.
		/// </summary>
		public enum AnimStates
		{
			ANIM_ROCKET_UL,
			ANIM_ROCKET_UR,
			ANIM_ROCKET_DR,
			ANIM_ROCKET_DL,
			ANIM_BOMB,
			ANIM_TAIKU_1,
			ANIM_TAIKU_2,
			ANIM_TAIKU_3,
			ANIM_TAIKU_4,
			ANIM_SPIT,
			ANIM_NUCLEAR_UP,
			ANIM_NUCLEAR_DOWN_1,
			ANIM_NUCLEAR_DOWN_2,
			ANIM_NUCLEAR_DOWN_3,
		};
		
		/// <summary>
		/// Filled by LoadAnimations and indexed by AnimStates values, both in the constructor and
		/// in UpdateNuclear.
		/// </summary>
		public static Pyg_SpriteAnimation[] pAnimTables;
		public static int		miNumAnimations;
		
		/// <summary>
		/// Loaded once by PreLoadSprites and shared by all instances; each instance copies these
		/// references into its own mpRefSprite.
		/// </summary>
		private static Pyg_TileSprite[] mpSpriteRefArray;
		
		/// <summary>
		/// Preconditions: animState must be a valid AnimStates index (0 to 13), and PreLoadSprites
		/// and LoadAnimations must already have run, or the array reads below fail.
		/// </summary>
		public CUnitTama( int iUnitKind2, int animState )
		{
			// Set destination width/height
			if( iUnitKind2 == CUnitAgent.UNIT2_TEKI_NUCLEAR )
			{
				// Nuclear shells use a 256 by 256 destination size, four times the 64 by 64 used
				// for every other kind.
				miDestWidth = miDestHeight = 256;
			}
			else
			{
				miDestWidth = miDestHeight = 64;
			}
			
			// Initialize gfx
			mpRefSprite = new Pyg_TileSprite[NUM_SPRITES_USED];
			// Copies the shared sprite table slot for slot, so AddAnimQuad can index mpRefSprite
			// by the current animation's sprite index.
			for( int i=0; i<NUM_SPRITES_USED; i++ )
			{
				mpRefSprite[i] = mpSpriteRefArray[i];
			}
			
			// Set animation
			mpAnimState.ChangeAnimation( pAnimTables[animState] );
		}
		
		/// <summary>
		/// Slot order matters because LoadAnimations refers to slots by number: 0 for the rocket
		/// and bomb states, 1 for spit, 2 to 5 for TAIKU_1 to TAIKU_4, and 6 for the nuclear
		/// states. Slots 2 and 3 load the same image, as do slots 4 and 5.
		/// </summary>
		public static void PreLoadSprites()
		{
			mpSpriteRefArray = new Pyg_TileSprite[NUM_SPRITES_USED];
			int i=0;
			
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( "effe.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"tamatukuri01a.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"nawate01.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"nawate01.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"nawate03.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"nawate03.png" );
			mpSpriteRefArray[i++] = Pyg_Graphics.SpriteMgr.GetTileSprite( @"marubiru01a.png" );
		}
		
		/// <summary>
		/// Each animation has one frame: a (column, row) cell of the sprite slot named by
		/// SetSpriteIndex, with a frame wait of 8. Entries are stored by enum value, so build order
		/// does not have to follow enum order. For example, SPIT is built before the TAIKU states
		/// but stored after them.
		/// </summary>
		public static void LoadAnimations()
		{
			// Counting the enum names keeps the table size in step with AnimStates. With the
			// current members the count is 14.
			miNumAnimations = Enum.GetNames( typeof(AnimStates) ).Length;
	
			pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
			
			float fFrameWait = 8;
						
			//---------------------------------------------- Player
			fFrameWait = 8;
			int iCol, iRow;
			
			iCol = 2;
			iRow = 5;
			#region ANIM_ROCKET_UL
			Pyg_SpriteAnimation spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 0 );

			// AddFrame's first argument is 0 for every state up to TAIKU_4 and 1 for the four
			// nuclear states.
			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_ROCKET_UL] = spr_anim;
			#endregion		
			iCol = 3;
			iRow = 5;
			#region ANIM_ROCKET_UR
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 0 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_ROCKET_UR] = spr_anim;
			#endregion			
			iCol = 3;
			iRow = 6;
			#region ANIM_ROCKET_DR
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 0 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_ROCKET_DR] = spr_anim;
			#endregion	
			iCol = 2;
			iRow = 6;
			#region ANIM_ROCKET_DL
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 0 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_ROCKET_DL] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 0;
			iRow = 6;
			#region ANIM_BOMB
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 0 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_BOMB] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 6;  //fireballs		
			iRow = 4;
			#region ANIM_SPIT
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 1 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_SPIT] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 4; //orderly fan shot		
			iRow = 2;
			#region ANIM_TAIKU_1
			// TAIKU_1 and TAIKU_3 both use cell (4,2), and TAIKU_2 and TAIKU_4 both use cell
			// (4,6), but each reads a different sprite slot (2, 3, 4 and 5).
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 2 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_TAIKU_1] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 4; //disorderly fan shot		
			iRow = 6;
			#region ANIM_TAIKU_2
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 3 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_TAIKU_2] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 4; //exploding fan shot		
			iRow = 2;
			#region ANIM_TAIKU_3
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 4 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_TAIKU_3] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 4; //orderly fan shot		
			iRow = 6;
			#region ANIM_TAIKU_4
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 5 );

			spr_anim.AddFrame( 0, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_TAIKU_4] = spr_anim;
			#endregion			
			fFrameWait = 8;
			iCol = 1;
			iRow = 0;
			#region ANIM_NUCLEAR_UP
			// The four nuclear frames share slot 6. UpdateNuclear switches among them according to
			// vertical speed.
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 6 );

			spr_anim.AddFrame( 1, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_NUCLEAR_UP] = spr_anim;
			#endregion	
			
			iCol = 2;
			iRow = 0;
			#region ANIM_NUCLEAR_DOWN_1
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 6 );

			spr_anim.AddFrame( 1, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_NUCLEAR_DOWN_1] = spr_anim;
			#endregion	
			
			iCol = 2;
			iRow = 1;
			#region ANIM_NUCLEAR_DOWN_2
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 6 );

			spr_anim.AddFrame( 1, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_NUCLEAR_DOWN_2] = spr_anim;
			#endregion	
			
			iCol = 3;
			iRow = 0;
			#region ANIM_NUCLEAR_DOWN_3
			spr_anim = new Pyg_SpriteAnimation();
			spr_anim.SetSpriteIndex( 6 );

			spr_anim.AddFrame( 1, iCol, iRow, fFrameWait );
			
			pAnimTables[(int)AnimStates.ANIM_NUCLEAR_DOWN_3] = spr_anim;
			#endregion
		}

		/// <summary>
		/// Reads the sprite slot, column, row, region and flip of the current frame from the active
		/// animation and queues one quad on the matching shared sprite.
		/// </summary>
		public override void AddAnimQuad()
		{
			int spriteIndex = mpAnimState.mpCurAnim.miSpriteIndex;
			
			// Get our frame
			int frame = mpAnimState.miCurFrame;
			int iCol = mpAnimState.mpCurAnim.GetCol( frame );
			int iRow = mpAnimState.mpCurAnim.GetRow( frame );
			int iRegion = mpAnimState.mpCurAnim.GetRegion( frame );
			bool bFlip = mpAnimState.mpCurAnim.GetFlip( frame );

			// mfPosZ is added to screen Y, so a negative Z shifts the sprite toward smaller Y. The
			// destination size is the width and height set in the constructor, passed along with
			// mfSize.
			mpRefSprite[spriteIndex].AddQuad( mfPosX, mfPosY+mfPosZ, miDestWidth , miDestHeight, mfSize, 0, 
				   iCol, iRow, iRegion, bFlip, CUtil.mpv2HalfOffset, 0.18f, 0.5f );
		}
		
		
		/// <summary>
		/// Uses flat distance on X and Y only, so target height is ignored. Within 64, the target
		/// loses 25 mfPower, its damage flag is set to TAKING_DAMAGED_ON1, its damage counter is
		/// reset to 0, a hit sound plays and three hit particles start at the target.
		/// </summary>
		private void CheckRocketHit(CUnitBase pTarget)
		{
			float fDist = (float)Math.Sqrt((pTarget.mfPosX-mfPosX)*(pTarget.mfPosX-mfPosX) + (pTarget.mfPosY-mfPosY)*(pTarget.mfPosY-mfPosY));
			if( fDist < 64.0f )
			{
				pTarget.mfPower -= 25;
				pTarget.miTakingDamagedFlag = CUnitBase.TAKING_DAMAGED_ON1;
				pTarget.miTakingDamagedCount = 0;
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true );
				
				//Hit Effect
				CUnitEffect pEffect;
				for( int i=0; i<3; i++ )
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_HIT1, 1 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_HIT1;
					pEffect.mfSize = 1.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = pTarget.mfPosX;
					pEffect.mfPosY = pTarget.mfPosY;
					pEffect.mfPosZ = 0;
					pEffect.mfQArcTan_Radians = 0;
					// For non-negative Rand, the X speed falls in -2.5..2.45 and the Y speed in
					// -4.95..0, so the particles scatter sideways and toward smaller Y.
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
			}
		}
		
		/// <summary>
		/// Speed grows by 5% per unit of fTimeInterp. At fTimeInterp 1, twenty updates multiply it
		/// by about 2.65 (1.05^20). The heading turns at mfQVArcTan_Radians and sets the direction
		/// of the smoke trail.
		/// </summary>
		private void UpdateRocket( float fTimeInterp )
		{
			//加速?
			mfVelX *= (1+0.05f*fTimeInterp);
			mfVelY *= (1+0.05f*fTimeInterp);
			mfPosX += mfVelX*fTimeInterp;
			mfPosY += mfVelY*fTimeInterp;
			mfQArcTan_Radians += mfQVArcTan_Radians*fTimeInterp;
			
			//煙出す
			CUnitEffect pEffect;
			// Whenever AliveCountModulus(10) is true, a small smoke puff is spawned 16 below the
			// rocket in Y. It moves at speed 2 opposite the current heading (heading plus 3.14
			// radians).
			if( AliveCountModulus(10) == true )
			{
				pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_SMOKE, 12 );
				pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
				pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
				pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_SMOKE;
				pEffect.mfSize = 0.3f;
				pEffect.miAliveCount = 0;
				pEffect.mfPosX = mfPosX;
				pEffect.mfPosY = mfPosY+16;
				pEffect.mfQArcTan_Radians = 0;
				pEffect.mfVelX = (float)Math.Cos(mfQArcTan_Radians+3.14f)*2;
				pEffect.mfVelY = (float)Math.Sin(mfQArcTan_Radians+3.14f)*2;
				pEffect.mfQVArcTan_Radians = (mfQArcTan_Radians+3.14f);
				CUtil.mpEffectListRef.Add( pEffect );	
			}
			
			//生存時間か障害物
			if( miAliveCount >= 60 || CUtil.RandInterp(20) == 0 )
			{
				//爆発
				if( miAliveCount >= 40 )
				{
					// The outer test passes at alive count 60, or earlier when RandInterp(20)
					// returns 0, but this branch runs only from 40 on. A random pass below 40 does
					// nothing, so a rocket explodes at some alive count from 40 up to 60.
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.bom29_sWAV, 1.0f, true );
					
					//それぞれのキャラクターにぶつかったか探す
				
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[30].mpUnits )
					{
						// The bomb and nuclear blasts scan the same eleven kind lists (30–35 and
						// 40–44). Every unit in them gets one hit check against this unit's
						// current position.
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[31].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[32].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[33].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[34].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[35].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[40].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[41].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[42].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[44].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					foreach( CUnitBase pUnit in CUtil.mpKindListLookup[43].mpUnits )
					{
						CheckRocketHit( pUnit );
					}
					
					// Eight blast effects are scattered around the explosion. Rand%60-30 gives an
					// offset of -30..29 on each axis for non-negative Rand.
					for( int i=0; i<8; i++ ) //Effects
					{
						pEffect = new CUnitEffect( 290, 0 );
						pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
						pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
						pEffect.miUnitKind2 = 290;
						pEffect.mfSize = 0.1f;
						pEffect.miAliveCount = 0;
						pEffect.mfPosX = mfPosX+CUtil.Rand%60-30;
						pEffect.mfPosY = mfPosY+CUtil.Rand%60-30;
						pEffect.mfQArcTan_Radians = 0;
						CUtil.mpEffectListRef.Add( pEffect );
					}
					
					// Six larger dust puffs start at the explosion point with random X and Y
					// speeds of up to about 2.5 and a negative Z speed of up to 4.9.
					for( int i=0; i<6; i++ ) //Dust Effects
					{
						pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_SMOKE, 12 );
						pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
						pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
						pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_SMOKE;
						pEffect.mfSize = 0.7f;
						pEffect.miAliveCount = 0;
						pEffect.mfPosX = mfPosX;
						pEffect.mfPosY = mfPosY;
						pEffect.mfQArcTan_Radians = 0;
						pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
						pEffect.mfVelY = (CUtil.Rand%100-50)/20.0f;
						pEffect.mfVelZ = -(CUtil.Rand%50)/10.0f;
						pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/10.0f;
						CUtil.mpEffectListRef.Add( pEffect );
					}
					
					// Every kind ends the same way: the DEAD flag is set, Destroy is called and
					// the unit is removed from CUtil.mpTamaListRef.
					miExistsFlag = CUnitBase.DEAD;
					Destroy();
					CUtil.mpTamaListRef.Remove( this );
				}
			}
		}
		
		/// <summary>
		/// Same test as CheckRocketHit, but with a radius of 100 and 30 damage.
		/// </summary>
		private void CheckBombHit(CUnitBase pTarget)
		{
			float fDist = (float)Math.Sqrt((pTarget.mfPosX-mfPosX)*(pTarget.mfPosX-mfPosX) + (pTarget.mfPosY-mfPosY)*(pTarget.mfPosY-mfPosY));
			if( fDist < 100.0f )
			{
				pTarget.mfPower -= 30;
				pTarget.miTakingDamagedFlag = CUnitBase.TAKING_DAMAGED_ON1;
				pTarget.miTakingDamagedCount = 0;
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true );
				
				//Hit Effect
				CUnitEffect pEffect;
				for( int i=0; i<3; i++ )
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_HIT1, 1 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_HIT1;
					pEffect.mfSize = 1.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = pTarget.mfPosX;
					pEffect.mfPosY = pTarget.mfPosY;
					pEffect.mfPosZ = 0;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
			}
		}
		
		/// <summary>
		/// Ballistic flight: 0.02 per unit of fTimeInterp is added to the Z speed, and landing is
		/// the test mfPosZ &gt; 0, so positive Z points down. Launched at Z 0 with Z speed -1 at
		/// fTimeInterp 1, a bomb passes back through 0 after about 100 updates.
		/// </summary>
		private void UpdateBomb( float fTimeInterp )
		{
			mfPosX += mfVelX*fTimeInterp;
			mfPosY += mfVelY*fTimeInterp;
			mfPosZ += mfVelZ*fTimeInterp;
			mfVelZ += 0.02f*fTimeInterp;
			mfQArcTan_Radians += mfQVArcTan_Radians*fTimeInterp;
			
			//着弾
			if( mfPosZ > 0 )
			{
				// On landing, the impact sound plays, then hit checks over the shared kind lists,
				// then the blast and dust effects.
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit44_sWAV, 1.0f, true );
				
				//それぞれのキャラクターにぶつかったか探す
			
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[30].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[31].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[32].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[33].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[34].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[35].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[40].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[41].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[42].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[44].mpUnits )
				{
					CheckBombHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[43].mpUnits )
				{
					CheckBombHit( pUnit );
				}

				CUnitEffect pEffect;
				// Blast effects spread wider than the rocket's: Rand%100-50 gives -50..49 per
				// axis.
				for( int i=0; i<8; i++ ) //Effects
				{
					pEffect = new CUnitEffect( 290, 0 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = 290;
					pEffect.mfSize = 0.1f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX+CUtil.Rand%100-50;
					pEffect.mfPosY = mfPosY+CUtil.Rand%100-50;
					pEffect.mfQArcTan_Radians = 0;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				for( int i=0; i<6; i++ ) //Dust Effects
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_SMOKE, 12 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_SMOKE;
					pEffect.mfSize = 0.7f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX;
					pEffect.mfPosY = mfPosY;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelZ = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/10.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				miExistsFlag = CUnitBase.DEAD;
				Destroy();
				CUtil.mpTamaListRef.Remove( this );
				// Returning here skips the shadow below, because the unit has just been removed.
				// While airborne, a 16 by 14 shadow is queued at the ground position every update.
				return;
			}

			
			//---------------- Update shadow
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, 16, 14, CUtil.mpv2Center );
		}
		
		/// <summary>
		/// Same flat test as the other blasts, but with a radius of 200 and 300 damage.
		/// </summary>
		private void CheckNuclearHit(CUnitBase pTarget)
		{
			float fDist = (float)Math.Sqrt((pTarget.mfPosX-mfPosX)*(pTarget.mfPosX-mfPosX) + (pTarget.mfPosY-mfPosY)*(pTarget.mfPosY-mfPosY));
			if( fDist < 200.0f )
			{
				pTarget.mfPower -= 300;
				pTarget.miTakingDamagedFlag = CUnitBase.TAKING_DAMAGED_ON1;
				pTarget.miTakingDamagedCount = 0;
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true );
				
				//Hit Effect
				CUnitEffect pEffect;
				for( int i=0; i<3; i++ )
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_HIT1, 1 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_HIT1;
					pEffect.mfSize = 1.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = pTarget.mfPosX;
					pEffect.mfPosY = pTarget.mfPosY;
					pEffect.mfPosZ = 0;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
			}
		}
		
		/// <summary>
		/// Same motion and gravity as UpdateBomb. The Z speed chooses the frame, and landing at
		/// mfPosZ &gt; 0 sets off the blast.
		/// </summary>
		private void UpdateNuclear( float fTimeInterp )
		{
			mfPosX += mfVelX*fTimeInterp;
			mfPosY += mfVelY*fTimeInterp;
			mfPosZ += mfVelZ*fTimeInterp;
			mfVelZ += 0.02f*fTimeInterp;
			mfQArcTan_Radians += mfQVArcTan_Radians*fTimeInterp;
			
			
			//Update direction
			if( mfVelZ < 0 )
			{
				// The frame follows the Z speed. A negative speed (rising) shows NUCLEAR_UP.
				// Falling shows DOWN_1 below 1, DOWN_2 from 1 up to 2, and DOWN_3 at 2 or more; a
				// speed of 1.5 gives DOWN_2. With gravity 0.02 at fTimeInterp 1, each down band
				// lasts about 50 updates. ChangeAnimation is called every update, even when the
				// state has not changed.
				miEnumState = (int)AnimStates.ANIM_NUCLEAR_UP;
				mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
			}
			else if( mfVelZ >= 2.0f )
			{
				miEnumState = (int)AnimStates.ANIM_NUCLEAR_DOWN_3;
				mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
			}
			else if( mfVelZ >= 1.0f )
			{
				miEnumState = (int)AnimStates.ANIM_NUCLEAR_DOWN_2;
				mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
			}
			else
			{
				miEnumState = (int)AnimStates.ANIM_NUCLEAR_DOWN_1;
				mpAnimState.ChangeAnimation( pAnimTables[miEnumState] );
			}
			

			
			//着弾
			if( mfPosZ > 0 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit44_sWAV, 1.0f, true );
				
				//それぞれのキャラクターにぶつかったか探す
			
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[30].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[31].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[32].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[33].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[34].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[35].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[40].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[41].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[42].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[44].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}
				foreach( CUnitBase pUnit in CUtil.mpKindListLookup[43].mpUnits )
				{
					CheckNuclearHit( pUnit );
				}

				CUnitEffect pEffect;
				for( int i=0; i<8; i++ ) //Effects
				{
					pEffect = new CUnitEffect( 290, 0 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = 290;
					pEffect.mfSize = 0.1f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX+CUtil.Rand%100-50;
					pEffect.mfPosY = mfPosY+CUtil.Rand%100-50;
					pEffect.mfQArcTan_Radians = 0;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				float fRoPolar;
				float fTheta;
				// One hundred dust puffs are placed at polar radius r = Rand%200 and angle
				// Rand%360 degrees (converted with 3.14/180) around the impact. Size is 1.5·r/200,
				// so a puff at r 100 has size 0.75 and puffs get larger toward the rim.
				for( int i=0; i<100; i++ ) //Dust Effects
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_SMOKE, 12 );
					
					fRoPolar = CUtil.Rand%200;
					fTheta = CUtil.Rand%360 * 3.14f/180.0f;
					
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_SMOKE;
					pEffect.mfSize = 1.5f*fRoPolar/200.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX+(float)Math.Cos(fTheta)*fRoPolar;
					pEffect.mfPosY = mfPosY+(float)Math.Sin(fTheta)*fRoPolar;
					pEffect.mfPosZ = 0;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelZ = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/10.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				miExistsFlag = CUnitBase.DEAD;
				Destroy();
				CUtil.mpTamaListRef.Remove( this );
				// Returning here skips the 128 by 128 shadow that is queued on every airborne
				// update.
				return;
			}

			
			//---------------- Update shadow
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, 128, 128, CUtil.mpv2Center );
		}
		
		/// <summary>
		/// Within 50 on X and Y, the target loses the miAtkPow_Ground value that CharPara.mpParams
		/// holds for this unit's miUnitID. miUnitID must therefore be a valid index there.
		/// </summary>
		private void CheckSpitHit(CUnitBase pTarget)
		{
			float fDist = (float)Math.Sqrt((pTarget.mfPosX-mfPosX)*(pTarget.mfPosX-mfPosX) + (pTarget.mfPosY-mfPosY)*(pTarget.mfPosY-mfPosY));
			if( fDist < 50.0f )
			{
				pTarget.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
				pTarget.miTakingDamagedFlag = CUnitBase.TAKING_DAMAGED_ON1;
				pTarget.miTakingDamagedCount = 0;
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true );
				
				//Hit Effect
				CUnitEffect pEffect;
				for( int i=0; i<3; i++ )
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_HIT1, 1 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_HIT1;
					pEffect.mfSize = 1.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = pTarget.mfPosX;
					pEffect.mfPosY = pTarget.mfPosY;
					pEffect.mfPosZ = 0;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
			}
		}
		
		/// <summary>
		/// Speed shrinks by 3% per unit of fTimeInterp. At fTimeInterp 1, after 80 updates it is
		/// about 9% of its starting value (0.97^80 ≈ 0.087). Spit does no hit tests while it flies;
		/// it resolves only when its alive count reaches 80.
		/// </summary>
		private void UpdateSpit( float fTimeInterp )
		{
			//失速
			mfVelX *= (1f-0.03f*fTimeInterp);
			mfVelY *= (1f-0.03f*fTimeInterp);
			mfPosX += mfVelX*fTimeInterp;
			mfPosY += mfVelY*fTimeInterp;
			mfQArcTan_Radians += mfQVArcTan_Radians;
			
			//生存時間
			if( miAliveCount >= 80 )
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.tm2_slash002_sWAV, 1.0f, true );
				
				//それぞれのキャラクターにぶつかったか探す

				foreach( CUnitBase pUnit in CUtil.mpTekiListRef.mpUnits )
				{
					// Every unit in the mpTekiListRef list is a candidate except those whose
					// miUnitKind is 102 or 113.
					if( pUnit.miUnitKind != 102 && pUnit.miUnitKind != 113 )
						CheckSpitHit( pUnit );
				}
				
				//消える時あるエフェクト
				CUnitEffect pEffect;
				for( int i=0; i<4; i++ ) //Effects
				{
					// Four spit effects carry this unit's miUnitID and are scattered -20..19 on
					// each axis for non-negative Rand.
					pEffect = new CUnitEffect( 295, CUnitAgent.EFFECT1_SPIT );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = 295;
					pEffect.miUnitID = miUnitID;
					pEffect.mfSize = 0.1f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX+CUtil.Rand%40-20;
					pEffect.mfPosY = mfPosY+CUtil.Rand%40-20;
					pEffect.mfQArcTan_Radians = 0;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				miExistsFlag = CUnitBase.DEAD;
				Destroy();
				CUtil.mpTamaListRef.Remove( this );
			}
		}
		
		/// <summary>
		/// Uses 3D distance, with the target's Z shifted by -64. Within 150, the target loses the
		/// miAtkPow_Air value CharPara holds for miUnitID. The slash sound at the top plays once
		/// for each candidate, before the distance test.
		/// </summary>
		private void CheckAntiAirHit(CUnitBase pTarget)
		{
			Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.tm2_slash002_sWAV, 1.0f, true );
			
			float fDist = (float)Math.Sqrt((pTarget.mfPosX-mfPosX)*(pTarget.mfPosX-mfPosX) + (pTarget.mfPosY-mfPosY)*(pTarget.mfPosY-mfPosY) + (pTarget.mfPosZ-64-mfPosZ)*(pTarget.mfPosZ-64-mfPosZ));
			if( fDist < 150.0f )  //当たり判定
			{
				pTarget.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Air;
				pTarget.miTakingDamagedFlag = CUnitBase.TAKING_DAMAGED_ON1;
				pTarget.miTakingDamagedCount = 0;
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.hit40_b_sWAV, 1.0f, true );
				
				//Hit Effect
				CUnitEffect pEffect;
				for( int i=0; i<3; i++ )
				{
					pEffect = new CUnitEffect( CUnitAgent.UNIT2_TEKI_HIT1, 1 );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = CUnitAgent.UNIT2_TEKI_HIT1;
					pEffect.mfSize = 1.0f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = pTarget.mfPosX;
					pEffect.mfPosY = pTarget.mfPosY+5;
					pEffect.mfPosZ = pTarget.mfPosZ;
					pEffect.mfQArcTan_Radians = 0;
					pEffect.mfVelX = (CUtil.Rand%100-50)/20.0f;
					pEffect.mfVelY = -(CUtil.Rand%100)/20.0f;
					pEffect.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
					CUtil.mpEffectListRef.Add( pEffect );
				}
			}
		}
		
		/// <summary>
		/// Each axis is damped by 3%. If TekiTargetExists is true, each axis is also pushed 0.06
		/// toward the locked target, aiming at the target's Z minus 64, per unit of fTimeInterp. At
		/// fTimeInterp 1 these balance at a speed of 2 per axis (0.06/0.03). Without a target the
		/// shot only slows down.
		/// </summary>
		private void UpdateAntiAir( float fTimeInterp )
		{
			//失速
			mfVelX *= (1f-0.03f*fTimeInterp);
			mfVelY *= (1f-0.03f*fTimeInterp);
			mfVelZ *= (1f-0.03f*fTimeInterp);
			
			//角度
			if( TekiTargetExists() )
			{
				if( mfPosX < mpLockTekiRef.mfPosX )
					mfVelX += 0.06f*fTimeInterp;
				else
					mfVelX -= 0.06f*fTimeInterp;
				
				if( mfPosY < mpLockTekiRef.mfPosY )
					mfVelY += 0.06f*fTimeInterp;
				else
					mfVelY -= 0.06f*fTimeInterp;
				
				if( mfPosZ < (mpLockTekiRef.mfPosZ-64) )
					mfVelZ += 0.06f*fTimeInterp;
				else
					mfVelZ -= 0.06f*fTimeInterp;
			}
			
			mfPosX += mfVelX*fTimeInterp;
			mfPosY += mfVelY*fTimeInterp;
			mfPosZ += mfVelZ*fTimeInterp;
			mfQArcTan_Radians += mfQVArcTan_Radians*fTimeInterp;
			
			//生存時間か障害物
			if( miAliveCount >= 120 )
			{
				//それぞれのキャラクターにぶつかったか探す

				foreach( CUnitBase pUnit in CUtil.mpTekiListRef.mpUnits )
				{
					// Only units with mfPosZ below -5 are tested, that is, those above ground
					// under the negative-up convention used by the landing tests.
					if( pUnit.mfPosZ < -5 )
						CheckAntiAirHit( pUnit );
				}
				
				//消える時あるエフェクト
				CUnitEffect pEffect;
				// The effect type starts at 0 and is replaced when miUnitID equals one of four
				// CharPara ids; any other id keeps 0.
				int iEffectType = 0;
				if( miUnitID == CharPara.SaltMountainGrass )
					iEffectType = CUnitAgent.EFFECT1_ANTIAIR0;
				if( miUnitID == CharPara.CoronaGrass )
					iEffectType = CUnitAgent.EFFECT1_ANTIAIR1;
				if( miUnitID == CharPara.AdonisGrass )
					iEffectType = CUnitAgent.EFFECT1_ANTIAIR2;
				if( miUnitID == CharPara.MaleGlassGrass )
					iEffectType = CUnitAgent.EFFECT1_ANTIAIR3;
				for( int i=0; i<4; i++ ) //Effects
				{
					pEffect = new CUnitEffect( 297, iEffectType );
					pEffect.miExistsFlag = CUnitBase.EXITS_ALIVE;
					pEffect.miUnitKind = CUnitAgent.UNIT_TAMA;
					pEffect.miUnitKind2 = 297;
					pEffect.miUnitID = miUnitID;
					pEffect.mfSize = 0.1f;
					pEffect.miAliveCount = 0;
					pEffect.mfPosX = mfPosX+CUtil.Rand%40-20;
					pEffect.mfPosY = mfPosY+CUtil.Rand%20+20;
					// For non-negative Rand, the Z offset Rand%40-60 gives -60..-21, which places
					// the burst above the shot. The Y offset is +20..+39.
					pEffect.mfPosZ = mfPosZ+CUtil.Rand%40-20-20-20;
					pEffect.mfQArcTan_Radians = 0;
					CUtil.mpEffectListRef.Add( pEffect );
				}
				
				miExistsFlag = CUnitBase.DEAD;
				Destroy();
				CUtil.mpTamaListRef.Remove( this );
				return;
			}
			
			//---------------- Update shadow
			CUtil.mpShadowMgrRef.AddShadow( mfPosX, mfPosY, 16, 14, CUtil.mpv2Center );
		}
		
		

		/// <summary>
		/// Dispatches on miUnitKind2. A kind matching none of the five branches is not moved, but
		/// UpdateCommon and CullQuad still run after the type branch on every call.
		/// </summary>
		public override void Update( float fTimeInterp )
		{
			if( miUnitKind2 == CUnitAgent.UNIT2_TEKI_ROCKET )
				UpdateRocket( fTimeInterp );
			if( miUnitKind2 == CUnitAgent.UNIT2_TEKI_BOMB )
				UpdateBomb( fTimeInterp );
			if( miUnitKind2 == CUnitAgent.UNIT2_TEKI_NUCLEAR )
				UpdateNuclear( fTimeInterp );
			if( miUnitKind2 == CUnitAgent.UNIT2_TEKI_SPIT )
				UpdateSpit( fTimeInterp );
			if( miUnitKind2 == CUnitAgent.UNIT2_TEKI_ANTI_AIR )
				UpdateAntiAir( fTimeInterp );
			
			
			// Update animation
			UpdateCommon( fTimeInterp );
			
			// Cull
			CullQuad();
		}
		
		/// <summary>
		/// Only advances the animation state. AddAnimQuad reads the resulting current frame.
		/// </summary>
		public override void UpdateAnimation( float fTimeInterp )
		{
			mpAnimState.Update( fTimeInterp );
		}
	};
};
