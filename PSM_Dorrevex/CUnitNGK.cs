/*
 * Runs a unit (kind 43) that loses power over time, grows toward size 1.0, and locks onto the
 * nearest unit in the shared enemy list. At full size it may lay an egg near a target within
 * range, and after a long life it also scatters seeds. LoadAnimations must fill the static table
 * before any instance is built. When power drops below zero, Update swaps the unit for a withered
 * CUnitKare and destroys it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitNGK : CUnitBase
	{
		public enum AnimStates
		{
			ANIM_IDLE,
			ANIM_SEED,
			ANIM_DIE,
		};

		public static int miNumAnimations;
		public static Pyg_SpriteAnimation[] pAnimTables;
		
		/// <summary>
		/// Takes sprites and power limits from the CharPara row for unitID and starts at size 0.6;
		/// reading pAnimTables[0] throws if LoadAnimations has not run.
		/// </summary>
		public CUnitNGK ( int unitID, float posx, float posy )
		{
			miUnitKind = 43;
			miUnitID = unitID;
			this.mpRefSprite[ 0 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ miUnitID ].msSpriteName1 );
			this.mpRefSprite[ 1 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ miUnitID ].msSpriteName2 );
			mpAnimState.ChangeAnimation ( pAnimTables[ 0 ] );

			this.mfPowerMax = CharPara.mpParams[ miUnitID ].miPowerMax;
			this.mfPower    = CharPara.mpParams[ miUnitID ].miPowerStart;
			this.mfSize = 0.6f;
			
			miAliveCount			= 0;
	
			this.miDestWidth  = this.mpRefSprite[ 0 ].GetTileWidth ( 0 );
			this.miDestHeight = this.mpRefSprite[ 0 ].GetTileHeight ( 0 );
			
			this.mfPosX = posx;
			this.mfPosY = posy;
		}
		
		/// <summary>
		/// Table length follows AnimStates, so slot 0 is idle, 1 seed and 2 die; every frame lasts
		/// 6.
		/// </summary>
		public static void LoadAnimations ()
		{
			miNumAnimations = Enum.GetNames ( typeof( AnimStates ) ).Length;
			pAnimTables = new Pyg_SpriteAnimation[ miNumAnimations ];

			float fTime = 6f;
			
			//共通
			//待機
			Pyg_SpriteAnimation anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 0, 0, fTime );
			pAnimTables[ 0 ] = anim0;
			
			//かみかみ
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 6, 0, fTime );
			pAnimTables[ 1 ] = anim0;
			
			//死亡
			anim0 = new Pyg_SpriteAnimation ();
			anim0.SetSpriteIndex ( 0 );
			anim0.AddFrame ( 0, 1, 0, fTime );
			anim0.AddFrame ( 0, 2, 0, fTime );
			anim0.AddFrame ( 0, 3, 0, fTime );
			anim0.AddFrame ( 0, 4, 0, fTime );
			anim0.AddFrame ( 0, 5, 0, fTime );
			pAnimTables[ 2 ] = anim0;
		}

		//敵検索
		void TekiScan ()
		{
			// True only when a lock exists with a nonzero miExistsFlag; false forces the rescan
			// below, as does a random hit or an mfAliveCount of 0.
			bool 			bLocal_RescanTarget = true;
			if ( mpLockTekiRef == null ) {
				bLocal_RescanTarget = false;
			}
			else if ( mpLockTekiRef.miExistsFlag == 0 ) {
				bLocal_RescanTarget = false;
			}
			if ( CUtil.RandInterp ( 100 ) == 0 || mfAliveCount == 0 || !bLocal_RescanTarget ) {
				//リスト全部なめて一番近いヤツに寄る
				float fDistSq;
				// Squared radius of 500 px; if no unit is closer, the lock stays null after the
				// scan.
				float fMinDistSq = 500 * 500;
				mpLockTekiRef = null;

				foreach ( CUnitBase local_unit in CUtil.mpTekiListRef.mpUnits ) {
					// Kinds 113 and 102 are skipped; miExistsFlag is not checked here, so dead
					// units still in the list can be locked.
					if ( ( local_unit.miUnitKind != 113 ) && ( local_unit.miUnitKind != 102 ) ) {
						//テキの生存が確認できないケースは死体も見る
						fDistSq = ( mfPosX - local_unit.mfPosX ) * ( mfPosX - local_unit.mfPosX ) + ( mfPosY - local_unit.mfPosY ) * ( mfPosY - local_unit.mfPosY );	
						// Strict less-than keeps the first of equally near units; e.g. units at
						// 300 px then 200 px leave a squared minimum of 40000.
						if ( fDistSq < fMinDistSq ) {
							fMinDistSq = fDistSq;
							miLockEnemyID = -1;
							mpLockTekiRef = local_unit;	//おさえるだけ。コピーは制御が複雑になるので後でやる
						}
					}
				}
			}
		}
		void TekiDetecti ()
		{
			if ( mpLockTekiRef == null ) {
				return;
			}

			//タゲロックとかのチェック
			float fDistSq = ( mfPosX - mpLockTekiRef.mfPosX ) * ( mfPosX - mpLockTekiRef.mfPosX ) + ( mfPosY - mpLockTekiRef.mfPosY ) * ( mfPosY - mpLockTekiRef.mfPosY );
			// The facing angle updates even when the target is out of range or dead.
			mfQArcTan_Radians = (float)System.Math.Atan2 ( mpLockTekiRef.mfPosY - mfPosY, mpLockTekiRef.mfPosX - mfPosX );
			
			if ( ( fDistSq < 500 * 500 ) && mpLockTekiRef.miExistsFlag == 1 ) {
				// Only a unit at full size 1.0 lays; ID 43 passes 200 instead of 60 to the random
				// check.
				int iEggChance = 60;
				if ( miUnitID == 43 ) {
					iEggChance = 200;
				}
				
				//卵生みモードマン
				if ( ( this.mfSize >= 1f ) && ( CUtil.RandInterp ( iEggChance ) == 0 ) ) {	//最大サイズになったら卵を産む	
					Pyg_SoundManager.mpInstance.PlaySound ( CSoundEffects.puu41_sWAV, 1.0f, true );

					// Laying costs 10 power for ID 44 and 20 otherwise, and can push power below
					// zero so a later Update kills the unit.
					if ( miUnitID == 44 ) {
						mfPower -= 10;
					}
					else {
						mfPower -= 20;
					}
					
					
					// ID 43 lays eggs with seed unit ID 5, every other ID uses 4; sprites come
					// from that CharPara row.
					int iSeedUnitID = 4;
					if ( miUnitID == 43 ) {
						iSeedUnitID = 5;
					}
					
					CUnitEgg local_unit_egg = new CUnitEgg ( iSeedUnitID, 0, 0 );
					local_unit_egg.miExistsFlag	= 1;
					local_unit_egg.miUnitKind	= 21;
					local_unit_egg.miUnitKind2	= 35;
					// Scatters the egg near the parent: a remainder of 35 from Rand % 40 puts it
					// 15 px to the right.
					local_unit_egg.mfPosX	= this.mfPosX + CUtil.Rand % 40 - 20f; 
					local_unit_egg.mfPosY	= this.mfPosY + CUtil.Rand % 40 - 20f;
					local_unit_egg.mfQArcTan_Radians	= 0f;
					
					if ( iSeedUnitID == 5 ) {
						local_unit_egg.mpRefSprite[ 0 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_egg.miUnitID ].msSpriteName1 );
 						local_unit_egg.mpRefSprite[ 1 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_egg.miUnitID ].msSpriteName2 );
					}
					else {
						local_unit_egg.mpRefSprite[ 0 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_egg.miUnitID ].msSpriteName1 );
						local_unit_egg.mpRefSprite[ 1 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_egg.miUnitID ].msSpriteName2 );
					}

					local_unit_egg.miDestWidth  = local_unit_egg.mpRefSprite[ 0 ].GetTileWidth ( 0 );
					local_unit_egg.miDestHeight = local_unit_egg.mpRefSprite[ 0 ].GetTileHeight ( 0 );
					// Requires CUnitTenRed's table to be loaded with at least 19 entries.
					local_unit_egg.mpAnimState.ChangeAnimation ( CUnitTenRed.pAnimTables[ 18 ] );	//ヤキトリ卵
					
					CUtil.mpTamagoListRef.Add ( local_unit_egg );

				}
			}
		}

		/// <summary>
		/// Death returns before any targeting, and TekiScan runs before TekiDetecti so the egg
		/// check uses the fresh lock.
		/// </summary>
		public override void Update ( float fTimeInterp )
		{
			if ( CUtil.RandInterp ( CharPara.mpParams[ miUnitID ].miMoriUpChance ) == 0 ) {	//もりの敵勢力UP	
				CSaveData.MoriPow++;
			}
			
			if ( AliveCountModulus( CharPara.mpParams[ miUnitID ].miPowerDownInterval ) ) {
				mfPower--;
			}

			if ( AliveCountModulus ( 60 ) ) {
				// Capped at 1.0; e.g. from 0.6 an increment of 0.25 gives 0.85, then the cap.
				mfSize = System.Math.Min ( mfSize + CharPara.mpParams[ miUnitID ].mfSizeIncrement, 1.0f );	//サイズも上げていく
			}
			
			if ( mfPower < 0 ) {
				// The old kind moves to miUnitKind2 and the kind becomes 50 before the CUnitKare
				// is built from this unit.
				miUnitKind2 = miUnitKind;
				miUnitKind  = 50;
	
				miAliveCount	= 0;
				miExistsFlag    = 0;	//飼育箱へ格納
		
				CUtil.mpNGKListRef.Remove ( this );
			
				mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_DIE ] );
				
				CUnitKare local_kare = new CUnitKare ( this );
				CUtil.mpKareListRef.Add ( local_kare );

				Destroy();
				return;
			}

			TekiScan();
			TekiDetecti();

			//たまに子供をつくる
			if ( miAliveCount > 1000 ) {
				if ( CUtil.RandInterp ( CharPara.mpParams[ miUnitID ].miBirthChance ) == 0 ) {
					// Offsets fall within miBirthFar on each axis; with 50, a remainder of 80 from
					// Rand % 100 gives +30.
					float local_x = mfPosX + CUtil.Rand % ( CharPara.mpParams[ miUnitID ].miBirthFar * 2 ) - CharPara.mpParams[ miUnitID ].miBirthFar;
					float local_y = mfPosY + CUtil.Rand % ( CharPara.mpParams[ miUnitID ].miBirthFar * 2 ) - CharPara.mpParams[ miUnitID ].miBirthFar; 
				
					CUnitSeed local_unit_seed = new CUnitSeed ( this.miUnitID, local_x, local_y );
					local_unit_seed.mpRefSprite[ 0 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_seed.miUnitID ].msSpriteName1 );
					local_unit_seed.mpRefSprite[ 1 ] = Pyg_Graphics.SpriteMgr.GetTileSprite ( CharPara.mpParams[ local_unit_seed.miUnitID ].msSpriteName2 );
					local_unit_seed.miDestWidth = local_unit_seed.miDestHeight = 128;
					
					local_unit_seed.mpAnimState.ChangeAnimation ( pAnimTables[ (int)AnimStates.ANIM_SEED ] );

					CUtil.mpSeedListRef.Add ( local_unit_seed );
				}
			}

			UpdateCommon ( fTimeInterp );
			CullQuad();
		}


		public override void UpdateAnimation ( float fTimeInterp )
		{
			mpAnimState.Update ( fTimeInterp );
		}
	};
} 
