using System;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitSeed : CUnitBase
	{
		public CUnitSeed( int unitID, float posx, float posy )
		{
			miExistsFlag = 1;
			miUnitKind = CDefines.TANE;

			miUnitKind2 = CharPara.mpParams[unitID].miKindOfEgg;	// 生える植物
			miUnitID = unitID;		// 生みの親のID

			mfPowerMax = 30.0f;
			mfPower = mfPowerMax/2.0f;		// 半分からスタート

			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;

			miAliveCount = 0;
			mfPosX = posx;
			mfPosY = posy;
			mfQArcTan_Radians = 0.0f;
			mfSize = 1.0f;
		}

		// 養分を食べて別の植物のタネに変わる
		void ChangeSpecies( int iKind2, int iUnitID, Pyg_SpriteAnimation pAnim )
		{
			miUnitKind2 = iKind2;
			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;
			miUnitID = iUnitID;

			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
			miDestWidth = miDestHeight = mpRefSprite[0].GetTileWidth( 0 );
			mpAnimState.ChangeAnimation( pAnim );
		}

		public override void Update( float fTimeInterp )
		{
			if ( mfPosX < 0 || mfPosX > 800.0f ||
				 mfPosY < 0 || mfPosY > 540.0f )
			{	// 画面外に出たら、消滅
				miExistsFlag = 0;
				CUtil.mpSeedListRef.Remove( this );
				Destroy();
				return;
			}

			if ( miAliveCount > 1000 )
			{	// 1000以上経過したら、芽が出ます。
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.puu76_sWAV, 1.0f, true );

				int		nowHour = CUtil.mpCurTime.TimeOfDay.Hours;
				int		nowDayOfWeek = (int)CUtil.mpCurTime.DayOfWeek;	//日（0） ～ 土（6）
				int		i = ( nowHour >= 18 || nowHour < 6 ) ? 2 : 1;		// 夜 : 昼

				int	kindToUseFromCharParam = miUnitID;
				for ( int paramNum = 0; paramNum < CharPara.NUM_PARAMS; paramNum++ )
				{
					if ( miUnitID == CharPara.mpParams[paramNum].miOriginalID &&		// mutant type
						 ( i == CharPara.mpParams[paramNum].miAshuTime || CharPara.mpParams[paramNum].miAshuTime == 0 ) &&
						 ( nowDayOfWeek + 1 == CharPara.mpParams[paramNum].miAshuDay || CharPara.mpParams[paramNum].miAshuDay == 0 ) &&
						 CSaveData.MoriPow > CharPara.mpParams[paramNum].miAshuMoriPowerReq &&
						 CUtil.Rand%CharPara.mpParams[paramNum].miAshuChance == 0 )
					{
						kindToUseFromCharParam = paramNum;
					}
				}

				CUnitBase	newUnit = CMissionScene.CreateUnit( miUnitKind2, kindToUseFromCharParam, mfPosX, mfPosY );
				CUtil.mpKindListLookup[newUnit.miUnitKind].Add( newUnit );

				// 芽が出る時のエフェクト
				CUnitEffect		egge2 = new CUnitEffect( 290, 0 );			// pop!
				egge2.miExistsFlag = 1;
				egge2.miUnitKind = 80;
				egge2.miUnitKind2 = 290;
				egge2.mfSize = 0.1f;
				egge2.miAliveCount = 0;
				egge2.mfPosX = mfPosX;
				egge2.mfPosY = mfPosY+3;
				egge2.mfQArcTan_Radians = 0.0f;

				CUtil.mpEffectListRef.Add( egge2 );

				// kie
				miExistsFlag = 0;
				CUtil.mpSeedListRef.Remove( this );
				Destroy();
				return;
			}

			// ハナ：青い養分が少しでコノハナ、赤い養分でナワテ
			if ( miUnitKind2 == CDefines.HANA )
			{
				if ( miYoubunS_Eaten >= 1 )
				{
					ChangeSpecies( CDefines.KONOHANA, CUtil.CHARAE_KONOHANA, CUnitKonohana.pAnimTables[1] );
				}
				if ( miYoubunN_Eaten >= 2 )
				{
					ChangeSpecies( CDefines.NAWATE, CUtil.CHARAE_NAWATE, CUnitNawate.pAnimTables[3] );
				}
			}

			// コノハナ：青い養分が多くでモリノミヤ
			if ( miUnitKind2 == CDefines.KONOHANA )
			{
				if ( miYoubunS_Eaten >= 2 )
				{
					ChangeSpecies( CDefines.NGK, CUtil.CHARAE_NGK, CUnitNGK.pAnimTables[1] );
				}
			}
			// ナワテ：赤い養分が多くでコボレグチ
			if ( miUnitKind2 == CDefines.NAWATE )
			{
				if ( miYoubunN_Eaten >= 4 )
				{
					ChangeSpecies( CDefines.KOBOREGUCHI, CUtil.CHARAE_KOBOREGUCHI, CUnitKoboreguchi.pAnimTables[3] );
				}
			}

			bool	thisIsEvo = false;

			// モリノミヤは大量の青い養分、コボレグチは大量の赤い養分でハナに戻る
			if ( ( miUnitKind2 == CDefines.NGK && miYoubunS_Eaten >= 4 ) ||
				 ( miUnitKind2 == CDefines.KOBOREGUCHI && miYoubunN_Eaten >= 4 ) )
			{	// ハナ覚醒!
				ChangeSpecies( CDefines.HANA, CUtil.CHARAE_HANA, CUnitHana.pAnimTables[1] );
				thisIsEvo = true;
			}
			if ( thisIsEvo )
			{	// 進化するときはエフェクトがついていて欲しいものだ。
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.puu76_sWAV, 1.0f, true );
				// star
				for ( int i2 = 0; i2 < 10; i2++ )
				{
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

				// spawn 12 seeds.
				for ( int i2 = 0; i2 < 12; i2++ )
				{
					CUnitSeed		newSeed = new CUnitSeed( miUnitID, mfPosX + CUtil.Rand%60 - 30, mfPosY + CUtil.Rand%60 - 30 );
					newSeed.miDestWidth = miDestWidth;
					newSeed.miDestHeight = miDestHeight;

					newSeed.mpRefSprite[0] = mpRefSprite[0];
					newSeed.mpRefSprite[1] = mpRefSprite[1];
					newSeed.mpAnimState.ChangeAnimation( CUnitHana.pAnimTables[1] );

					CUtil.mpSeedListRef.Add( newSeed );
				}
			}

			UpdateCommon( fTimeInterp );
			CullQuad();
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
			int		oneTileRgn = CharPara.mpParams[miUnitID].miRegionNum;
			bool	flip = mpAnimState.mpCurAnim.GetFlip( frameIdx );
			float	dmgCol = 0.5f+miTakingDamagedFlag*0.5f;

			mpRefSprite[spriteIdx].SUPER_OPT_AddQuad_EGG_Inline(
				mfPosX, mfPosY+mfPosZ, miDestWidth, miDestHeight,
				1.0f, 0.0f, col, row, oneTileRgn, flip,
				CUtil.mrgf16_OffsetHalf, CUtil.YPosToZDepth(mfPosY), dmgCol );
		}
	}
}
