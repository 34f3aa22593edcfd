/*
 * Runs one egg unit that either hatches into a creature after a wait or disappears when it leaves
 * the screen area. While it waits, sweet and normal treats eaten push its miUnitKind2 along a
 * chain of states from 30 to 31 or 32 and then to 33 or 34. Each step swaps the parent ID, the
 * sprites and the animation. Finishing either chain returns the egg to state 30, plays stars and
 * spawns 12 more eggs. Hatch picks a mutant variant by hour, weekday, forest power and a random
 * roll, then creates the creature and a pop effect.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Pyg_Graphics = PSM_Pygmy_Lib.Pyg_Graphics;

namespace PSM_Dorrevex
{
	public class CUnitEgg : CUnitBase
	{
		public CUnitEgg( int unitID, float posx, float posy )
		{
			miExistsFlag = 1;
			miUnitKind = 21;		// EGg
			
			// The egg kind comes from the parent's params and is later passed to CreateUnit as the
			// kind of creature to hatch.
			miUnitKind2 = CharPara.mpParams[unitID].miKindOfEgg;

			// Parent 19 is stored as 14, so sprites, region and the mutant search in Hatch all use
			// entry 14.
			if ( unitID == 19 )
			{
				miUnitID = 14;
			}
			else
			{
				miUnitID = unitID;		// 生みの親のID
			}

			mfPowerMax = 30.0f;
			// Power starts at 15 out of 30.
			mfPower = mfPowerMax/2.0f;		// 半分からスタート

			// おやつとしてどのくらい食べられたか
			// スイート
			miYoubunS_Eaten = 0;
			// ノーマル
			miYoubunN_Eaten = 0;

			miAliveCount = 0;
			mfPosX = posx;
			mfPosY = posy;
			mfQArcTan_Radians = 0.0f;
			mfSize = 1.0f;
		}

		public override void Update(float fTimeInterp )
		{
			// Leaving the 800 by 540 area is checked first, so an egg pushed off screen is removed
			// and never hatches.
			if ( mfPosX < 0 || mfPosX > 800.0f ||
				 mfPosY < 0 || mfPosY > 540.0f )
			{	// 画面外に出たら、消滅
				miExistsFlag = 0;
				CUtil.mpTamagoListRef.Remove( this );
				Destroy();
				return;
			}

			if ( miAliveCount > 1000 )
			{	// 1000以上経過したら、かえます。

				// These bounds are strict, so an egg exactly on an edge (for example X of 0)
				// passes the first check but dies here without hatching.
				if ( mfPosX > 0 && mfPosX < 800.0f && 
					 mfPosY > 0 && mfPosY < 540.0f )
				{	// 生まれる動物を、時間によって変化させます。

					Hatch();

					// kie
					miExistsFlag = 0;
					CUtil.mpTamagoListRef.Remove( this );
					Destroy();
					return;
				}
				else
				{	// 画面外の座標であれば、死亡。
					miExistsFlag = 0;
					CUtil.mpTamagoListRef.Remove( this );
					Destroy();
					return;
				}
			}

			// Both tests below run in the same frame, so an egg with 1 sweet and 2 normal treats
			// ends in state 32, with both counters cleared.
			if ( miUnitKind2 == 30 )
			{
				if ( miYoubunS_Eaten >= 1 )
				{
					miUnitKind2 = 31;

					miYoubunS_Eaten = 0;

					miUnitID = 6;

					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );

					mpAnimState.ChangeAnimation( CUnitTamatukuri.pAnimTables[6] );
				}
				if ( miYoubunN_Eaten >= 2 )
				{
					miUnitKind2 = 32;
					miYoubunN_Eaten = 0;
					miUnitID = 10;

					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
					mpAnimState.ChangeAnimation( CUnitThirteen.pAnimTables[6] );
				}
			}

			// Counters were cleared on each transition, so a state entered this frame cannot
			// advance again in the same frame.
			if ( miUnitKind2 == 31 )
			{
				if ( miYoubunS_Eaten >= 2 )
				{
					miUnitKind2 = 33;
					miYoubunS_Eaten = 0;
					miYoubunN_Eaten = 0;
					miUnitID = 14;
					miDestWidth = miDestHeight = 128;
					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
					mpAnimState.ChangeAnimation( CUnitZusi.pAnimTables[6] );

				}
			}
			if ( miUnitKind2 == 32 )
			{
				if ( miYoubunN_Eaten >= 4 )
				{
					miUnitKind2 = 34;
					miYoubunS_Eaten = 0;
					miYoubunN_Eaten = 0;

					miUnitID = 22;

					miDestWidth = miDestHeight = 128;
					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
					mpAnimState.ChangeAnimation( CUnitGamou.pAnimTables[6] );
				}
			}

			// Set only when a chain completes, to trigger the star burst and the 12 new eggs
			// below.
			bool	thisIsEvo = false;

			// Four normal treats in state 34, or four sweet ones in state 33, return the egg to
			// state 30 as parent 0 at 64 by 64.
			if ( miUnitKind2 == 34 )
			{
				if ( miYoubunN_Eaten >= 4 )
				{	// テン覚醒!
					miUnitKind2 = 30;
					miYoubunS_Eaten = 0;
					miYoubunN_Eaten = 0;
					miUnitID = 0;
					thisIsEvo = true;
					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
					mpAnimState.ChangeAnimation( CUnitTen.pAnimTables[18] );
					miDestHeight = miDestWidth = 64;
				}
			}
			if ( miUnitKind2 == 33 )
			{
				if ( miYoubunS_Eaten >= 4 )
				{	// テン覚醒!
					miUnitKind2 = 30;
					miYoubunS_Eaten = 0;
					miYoubunN_Eaten = 0;

					miUnitID = 0;

					thisIsEvo = true;
					mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
					mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
					mpAnimState.ChangeAnimation( CUnitTen.pAnimTables[18] );
					miDestHeight = miDestWidth = 64;
				}
			}
			// Each new egg is offset by CUtil.Rand%60 - 30; a roll of 45 gives +15 pixels. It
			// copies this egg's drawing size and joins the tamago list.
			if ( thisIsEvo )
			{	// 進化するときはエフェクトがついていて欲しいものだ。
				PlayEvolutionEffect();

				// spawn 12 eggs.
				for ( int i2 = 0; i2 < 12; i2++ )
				{
					// The constructor reads params[0] for the egg kind, but that kind is
					// overwritten with 30 just below.
					CUnitEgg		newEgg = new CUnitEgg( 0, 0, 0 );
					newEgg.miExistsFlag = 1;
					newEgg.miUnitKind = 21;
					newEgg.miUnitKind2 = 30;
					newEgg.miUnitID = 0;

					newEgg.mfPowerMax = 30.0f;
					newEgg.mfPower = newEgg.mfPowerMax/2.0f;


					// おやつとしてどのくらい食べられたか
					// スイート
					newEgg.miYoubunS_Eaten = 0;
					// ノーマル
					newEgg.miYoubunN_Eaten = 0;

					newEgg.miAliveCount = 0;
					newEgg.mfPosX = mfPosX + CUtil.Rand%60 - 30;
					newEgg.mfPosY = mfPosY + CUtil.Rand%60 - 30;
					newEgg.mfQArcTan_Radians = 0.0f;
					newEgg.miDestWidth = miDestWidth;
					newEgg.miDestHeight = miDestHeight;

					newEgg.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[newEgg.miUnitID].msSpriteName1 );
					newEgg.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[newEgg.miUnitID].msSpriteName2 );
					newEgg.mpAnimState.ChangeAnimation( CUnitTen.pAnimTables[18] );

					CUtil.mpTamagoListRef.Add( newEgg );
				}
				
			}

			// Reached only while the egg still exists, because every removal path returns first.
			UpdateCommon( fTimeInterp );
			CullQuad();
		}

		// 時間・曜日・森パワーで突然変異を選んで生まれ、ポンと出る
		protected void Hatch()
		{
			Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.puu76_sWAV, 1.0f, true );

			int		i = 0;
			int		nowHour = CUtil.mpCurTime.TimeOfDay.Hours;
			int		nowDayOfWeek = (int)CUtil.mpCurTime.DayOfWeek;	//日（0） ～ 土（6）


			// Hours 18 to 5 count as night (2) and the rest as day (1); at 17:00 i is 1.
			if ( nowHour >= 18 || nowHour < 6 )
			{	// 夜
				i = 2;
			}
			else
			{	// 昼
				i = 1;
			}
			int	kindToUseFromCharParam = miUnitID;
			// Each of the 50 entries whose miOriginalID equals the parent ID is a mutant
			// candidate. Its time and day must match or be 0, where the day is DayOfWeek+1 so
			// Sunday is 1. Forest power must exceed the requirement, and the random roll must hit.
			// A later passing entry overwrites an earlier one, and if none pass, the parent ID is
			// used.
			for ( int paramNum = 0; paramNum < 50; paramNum++ )
			{
				if ( miUnitID == CharPara.mpParams[paramNum].miOriginalID )		// mutant type
				{
					if ( i == CharPara.mpParams[paramNum].miAshuTime || 
						 CharPara.mpParams[paramNum].miAshuTime == 0 )
					{	
						if ( nowDayOfWeek + 1 == CharPara.mpParams[paramNum].miAshuDay ||
							 CharPara.mpParams[paramNum].miAshuDay == 0 )
						{
							if ( CSaveData.MoriPow > CharPara.mpParams[paramNum].miAshuMoriPowerReq &&
								 CUtil.Rand%CharPara.mpParams[paramNum].miAshuChance == 0 )
							{
								kindToUseFromCharParam = paramNum;
							}
						}
					}
				}
			}

			CUnitBase	newUnit = CMissionScene.CreateUnit( miUnitKind2, kindToUseFromCharParam, mfPosX, mfPosY );
			// The hatched unit is registered in the list for its own unit kind.
			CUtil.mpKindListLookup[newUnit.miUnitKind].Add( newUnit );

			// 孵化の時のエフェクト
			CUnitEffect		egge2 = new CUnitEffect( 290, 0 );			// pop!
			egge2.miExistsFlag = 1;
			egge2.miUnitKind = 80;
			egge2.miUnitKind2 = 290;
			egge2.mfSize = 0.1f;
			egge2.miAliveCount = 0;
			egge2.mfPosX = mfPosX;
			// The pop effect starts 3 pixels below the egg at size 0.1.
			egge2.mfPosY = mfPosY+3;
			egge2.mfQArcTan_Radians = 0.0f;
		
			CUtil.mpEffectListRef.Add( egge2 );
		}

		// 進化するときの音と星
		protected void PlayEvolutionEffect()
		{
			Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.puu76_sWAV, 1.0f, true );
			// star
			for ( int i2 = 0; i2 < 10; i2++ )
			{
				// Ten small stars burst from the egg's position.
				CUnitEffect		thisEffect = new CUnitEffect( 304, 12 );		// star
				thisEffect.miExistsFlag = 1;
				thisEffect.miUnitKind = 80;
				thisEffect.miUnitKind2 = 304;
				thisEffect.mfSize = 0.8f;							// ちっさめ
				thisEffect.miAliveCount = 0;
				thisEffect.mfPosX = mfPosX;
				thisEffect.mfPosY = mfPosY;
				thisEffect.mfQArcTan_Radians = 0.0f;

				// +- 5
				thisEffect.mfVelX = ( CUtil.Rand%100-50 )/10.0f;
				thisEffect.mfVelY = ( CUtil.Rand%100-50 )/10.0f;
				thisEffect.mfVelZ = -(CUtil.Rand%100)/5.0f;
				thisEffect.mfQVArcTan_Radians = ( CUtil.Rand%50-20 )/10.0f;

				CUtil.mpEffectListRef.Add( thisEffect );
			}
		}

		public override void UpdateAnimation( float fTimeInterp )
		{
			mpAnimState.Update(fTimeInterp);
		}
		public override void AddAnimQuad()
		{
			int		spriteIdx = mpAnimState.mpCurAnim.miSpriteIndex;
			int		frameIdx = mpAnimState.miCurFrame;
			int		col = mpAnimState.mpCurAnim.GetCol( frameIdx );
			int		row = mpAnimState.mpCurAnim.GetRow( frameIdx );
			// The region follows the current miUnitID, so it changes when the egg changes state.
			int		oneTileRgn = CharPara.mpParams[miUnitID].miRegionNum;
			bool	flip = mpAnimState.mpCurAnim.GetFlip( frameIdx );
			// The tint is 0.5 normally and 1.0 when miTakingDamagedFlag is 1.
			float	dmgCol = 0.5f+miTakingDamagedFlag*0.5f;

			// Height is drawn by adding mfPosZ to Y, while depth sorting uses only Y.
			mpRefSprite[spriteIdx].SUPER_OPT_AddQuad_EGG_Inline(
				mfPosX, mfPosY+mfPosZ, miDestWidth, miDestHeight,
				1.0f, 0.0f, col, row, oneTileRgn, flip,
				CUtil.mrgf16_OffsetHalf, CUtil.YPosToZDepth(mfPosY), dmgCol );
		}
	}
}
