/*
 * A plant seed that counts the blue (S) and red (N) nutrients it has eaten and, on each update,
 * may turn into the seed of another species. It leaves the seed list when it goes off screen, or
 * when it hatches after more than 1000 frames. The species chain is: Hana to Konohana (1 S) or
 * Nawate (2 N), Konohana to NGK (2 S), and Nawate to Koboreguchi (4 N). NGK (4 S) or Koboreguchi
 * (4 N) turns back into Hana and scatters 12 new seeds.
 */
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	// 植物のタネ：タマゴと同じく1000フレームで芽が出て、養分で別の植物のタネに変わる
	public class CUnitSeed : CUnitEgg
	{
		public CUnitSeed( int unitID, float posx, float posy ) : base( unitID, posx, posy )
		{
			miUnitKind = CDefines.TANE;
		}

		// 養分を食べて別の植物のタネに変わる
		void ChangeSpecies( int iKind2, int iUnitID, Pyg_SpriteAnimation pAnim )
		{
			// Both nutrient counts return to 0 on every switch, so each step needs freshly eaten
			// nutrients; the new character ID picks the sprite names from that character's params.
			miUnitKind2 = iKind2;
			miYoubunS_Eaten = 0;
			miYoubunN_Eaten = 0;
			miUnitID = iUnitID;

			mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName1 );
			mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite( CharPara.mpParams[miUnitID].msSpriteName2 );
			// Square draw size, taken from the width of tile 0 of the first sprite.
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
				Hatch();

				// kie
				miExistsFlag = 0;
				CUtil.mpSeedListRef.Remove( this );
				Destroy();
				return;
			}

			// ハナ：青い養分が少しでコノハナ、赤い養分でナワテ
			if ( miUnitKind2 == CDefines.HANA )
			{
				// The checks run in order within one update, and the counter reset stops later
				// ones from firing: a Hana seed with S = 1 and N = 2 becomes Konohana, not Nawate.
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
				PlayEvolutionEffect();

				// spawn 12 seeds.
				for ( int i2 = 0; i2 < 12; i2++ )
				{
					// Each new seed takes this seed's new character ID (Hana's), its sprites and
					// its size, and lands within about 30 px of it.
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
	}
}
