/*
 * Previews and spawns creatures of a chosen type for a debug editor. miSpawnTypeIdx picks an entry
 * of CharPara.mpParams, and that entry's sprite is loaded into mpAnimalSprite by Init,
 * SwitchToSpawnMode and CycleTypeUp; SwitchToKillMode loads an effect sprite instead. While the
 * debug editor is enabled, each Update pins the preview rect to the camera view's top-left corner
 * and reserves a quad slot, and AddQuads draws the preview only if that reservation succeeded.
 * SpawnType maps the type index to a unit kind through groups that mirror
 * GetAnimalAnimFromAnimalIndex, and SpawnCreature creates and registers the unit under a
 * population cap.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CSecretEditor
	{
		/// <summary>
		/// Chooses which tile AddQuads draws; the Switch methods change the sprite but not this
		/// flag, so callers must keep the two in step.
		/// </summary>
		public bool mbSpawnMode = true;
		
		Pyg_TileSprite mpAnimalSprite;
		
		public Pyg_RectF mpDestRect;
		/// <summary>
		/// Index into CharPara.mpParams; set it before Init, which loads that entry's sprite.
		/// CycleTypeUp keeps it between 0 and 49.
		/// </summary>
		public int miSpawnTypeIdx;
		
		/// <summary>
		/// Result of the last quad-slot reservation in Update; it keeps its last value while the
		/// editor is disabled.
		/// </summary>
		bool mbAddQuadOkay = false;
		
		public void Init()
		{
			mpDestRect = new Pyg_RectF ( 0.0f, 0.0f, 128.0f, 128.0f );

			mpAnimalSprite = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[(int)miSpawnTypeIdx].msSpriteName1);
		}
		
		public void Update(Pyg_OrthoCamera pCam)
		{
			Pyg_RectF mapRect;
			
			pCam.GetViewRect(out mapRect);
			
			if(CDebugSekai.mbDebug_EditorEnabled ){
				
				
				mpDestRect.Left = mapRect.Left;
				mpDestRect.Top = mapRect.Top;
				// Width and height both come from the view height, which gives a square 22% of it;
				// e.g. a view 544 high gives a 119.68 square.
				mpDestRect.Width = mapRect.Height * 0.22f;
				mpDestRect.Height = mapRect.Height * 0.22f;
				
				// The reservation must succeed before AddQuads may add a quad to the sprite's
				// batch.
				mbAddQuadOkay = mpAnimalSprite.mpBatch.IncreaseQuadCount();		
			}
		}
		

		public Pyg_SpriteAnimation GetAnimalAnimFromAnimalIndex( int idx )
		{
			// Several types share one unit class, so each group maps to that class's idle
			// animation. These groups must match the ones in SpawnType so that the preview shows
			// the unit that will spawn.
			if( idx == (int)CharPara.SwampTurtle || 
				idx == (int)CharPara.DesertTurtle || 
				idx == (int)CharPara.RiverTurtle || 
				idx == (int)CharPara.MountainTurtle
			)		
			{
				return CUnitTen.pAnimTables[(int)UnitAnim.Idle];
			}			
			else if (
				idx == (int)CharPara.RedDesertTurtle || 
				idx == (int)CharPara.RedMountainTurtle
			)		
			{
				return CUnitTenRed.pAnimTables[(int)UnitAnim.Idle];
			}			
			else if (
				idx == (int)CharPara.BlockTurtle || 
				idx == (int)CharPara.ShellTurtle || 
				idx == (int)CharPara.SwampTerrapin || 
				idx == (int)CharPara.RiverTerrapin 
			)		
			{
				return CUnitTamatukuri.pAnimTables[(int)UnitAnim.Idle];
			}	
			else if (
				idx == (int)CharPara.WhiteAnt ||
				idx == (int)CharPara.Tiger ||
				idx == (int)CharPara.Tatiana ||
				idx == (int)CharPara.Platypus
			)		
			{
				return CUnitThirteen.pAnimTables[(int)UnitAnim.Idle];
			}					
			else if (
				idx == (int)CharPara.YakShark ||
				idx == (int)CharPara.YakSnake ||
				idx == (int)CharPara.YakScoprion ||
				idx == (int)CharPara.DesertSandworm ||
				idx == (int)CharPara.MountainSandworm ||
				idx == (int)CharPara.SwampSandworm ||
				idx == (int)CharPara.BlockSnake ||
				idx == (int)CharPara.RiverSnake 
			)		
			{
				return CUnitZusi.pAnimTables[(int)UnitAnim.Idle];
			}	
			else if (
				idx == (int)CharPara.LavaToad ||
				idx == (int)CharPara.DesertGrassTree ||
				idx == (int)CharPara.SwampToad ||
				idx == (int)CharPara.SaltForestToad ||
				idx == (int)CharPara.MountainToad ||
				idx == (int)CharPara.DarkBrownToad ||
				idx == (int)CharPara.DesertToad ||
				idx == (int)CharPara.RedDesertToad 
			)		
			{
				return CUnitGamou.pAnimTables[(int)UnitAnim.Idle];
			}	

			else if (
				idx == (int)CharPara.PropellaFlower ||
				idx == (int)CharPara.RedFlower ||
				idx == (int)CharPara.ArnicaFlower ||
				idx == (int)CharPara.Diebus2Flower 
			)		
			{
				// From here on, the classes' tables are read at index 0 rather than through
				// UnitAnim.Idle.
				return CUnitHana.pAnimTables[0];
			}	
			else if (
				idx == (int)CharPara.SaltMountainGrass ||
				idx == (int)CharPara.CoronaGrass ||
				idx == (int)CharPara.AdonisGrass ||
				idx == (int)CharPara.MaleGlassGrass 
			)		
			{
				return CUnitNawate.pAnimTables[0];
			}			
			else if (
				idx == (int)CharPara.SaltMountainShrubForest ||
				idx == (int)CharPara.InkiShrubForest ||
				idx == (int)CharPara.DarkBrownShrubForest ||
				idx == (int)CharPara.AngyoShrubForest 
			)		
			{
				return CUnitKonohana.pAnimTables[0];
			}
			else if (
				idx == (int)CharPara.CactusFlower ||
				idx == (int)CharPara.OrchidCactus ||
				idx == (int)CharPara.RedCactus ||
				idx == (int)CharPara.UmbrellaGrasslandCactus 
			)		
			{
				return CUnitNGK.pAnimTables[0];
			}				
			else if (
				idx == (int)CharPara.TailorplantFly ||
				idx == (int)CharPara.ArnicaFly ||
				idx == (int)CharPara.ShabonBug ||
				idx == (int)CharPara.WoodBug 
			)		
			{
				return CUnitKoboreguchi.pAnimTables[0];
			}			
			
			
			
			// An index that is in no group gets null here, and SpawnType spawns nothing for the
			// same indices.
			return null;
		}
		
		public void SpawnCreature( int unitKind, float posx, float posy )
		{
			// The test is <=, so a spawn still happens at exactly 1000 friends, which allows up to
			// 1001. Past that, nothing is created and the deselect sound plays at a changed pitch.
			if( CUtil.GetFriendCount() <= 1000 ){
				// The type index is passed along with the unit kind, and the new unit joins the
				// lookup list for its own miUnitKind.
				CUnitBase unit = CMissionScene.CreateUnit(unitKind, miSpawnTypeIdx, posx, posy);
				CUtil.mpKindListLookup[unit.miUnitKind].Add(unit);
				
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV,1.0f, true );
				return;
			}
			
			Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, CSoundEffects.DESELECT_PITCH_CHANGE, true );
		}
		
		public void SpawnType(float posx, float posy)
		{
			// Uses the same groups as GetAnimalAnimFromAnimalIndex, each mapped to one unit kind;
			// every matched branch returns straight after spawning.
			if( 
				miSpawnTypeIdx == (int)CharPara.SwampTurtle || 
				miSpawnTypeIdx == (int)CharPara.DesertTurtle || 
				miSpawnTypeIdx == (int)CharPara.RiverTurtle || 
				miSpawnTypeIdx == (int)CharPara.MountainTurtle

			)
			{
				SpawnCreature(CDefines.TEN, posx, posy);
				return;
			}		
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.RedDesertTurtle || 
				miSpawnTypeIdx == (int)CharPara.RedMountainTurtle

			)
			{
				SpawnCreature(CDefines.TEN_RED, posx, posy);
				return;
			}		
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.BlockTurtle || 
				miSpawnTypeIdx == (int)CharPara.ShellTurtle || 
				miSpawnTypeIdx == (int)CharPara.SwampTerrapin || 
				miSpawnTypeIdx == (int)CharPara.RiverTerrapin

			)
			{
				SpawnCreature(CDefines.TAMATUKURI, posx, posy);
				return;
			}
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.WhiteAnt ||
				miSpawnTypeIdx == (int)CharPara.Tiger ||
				miSpawnTypeIdx == (int)CharPara.Tatiana ||
				miSpawnTypeIdx == (int)CharPara.Platypus

			)
			{
				SpawnCreature(CDefines.THIRTEEN, posx, posy);
				return;
			}					
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.YakShark ||
				miSpawnTypeIdx == (int)CharPara.YakSnake ||
				miSpawnTypeIdx == (int)CharPara.YakScoprion ||
				miSpawnTypeIdx == (int)CharPara.DesertSandworm ||
				miSpawnTypeIdx == (int)CharPara.MountainSandworm ||
				miSpawnTypeIdx == (int)CharPara.SwampSandworm ||
				miSpawnTypeIdx == (int)CharPara.BlockSnake ||
				miSpawnTypeIdx == (int)CharPara.RiverSnake 


			)
			{
				SpawnCreature(CDefines.ZUSI, posx, posy);
				return;
			}					
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.LavaToad ||
				miSpawnTypeIdx == (int)CharPara.DesertGrassTree ||
				miSpawnTypeIdx == (int)CharPara.SwampToad ||
				miSpawnTypeIdx == (int)CharPara.SaltForestToad ||
				miSpawnTypeIdx == (int)CharPara.MountainToad ||
				miSpawnTypeIdx == (int)CharPara.DarkBrownToad ||
				miSpawnTypeIdx == (int)CharPara.DesertToad ||
				miSpawnTypeIdx == (int)CharPara.RedDesertToad 

			)
			{
				SpawnCreature(CDefines.GAMOU, posx, posy);
				return;
			}					
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.PropellaFlower ||
				miSpawnTypeIdx == (int)CharPara.RedFlower ||
				miSpawnTypeIdx == (int)CharPara.ArnicaFlower ||
				miSpawnTypeIdx == (int)CharPara.Diebus2Flower

			)
			{
				SpawnCreature(CDefines.HANA, posx, posy);
				return;
			}				
			
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.SaltMountainGrass ||
				miSpawnTypeIdx == (int)CharPara.CoronaGrass ||
				miSpawnTypeIdx == (int)CharPara.AdonisGrass ||
				miSpawnTypeIdx == (int)CharPara.MaleGlassGrass

			)
			{
				SpawnCreature(CDefines.NAWATE, posx, posy);
				return;
			}				
									
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.SaltMountainShrubForest ||
				miSpawnTypeIdx == (int)CharPara.InkiShrubForest ||
				miSpawnTypeIdx == (int)CharPara.DarkBrownShrubForest ||
				miSpawnTypeIdx == (int)CharPara.AngyoShrubForest

			)
			{
				SpawnCreature(CDefines.KONOHANA, posx, posy);
				return;
			}					
			else if( 
				miSpawnTypeIdx == (int)CharPara.CactusFlower ||
				miSpawnTypeIdx == (int)CharPara.OrchidCactus ||
				miSpawnTypeIdx == (int)CharPara.RedCactus ||
				miSpawnTypeIdx == (int)CharPara.UmbrellaGrasslandCactus

			)
			{
				SpawnCreature(CDefines.NGK, posx, posy);
				return;
			}				
			
			
			else if( 
				miSpawnTypeIdx == (int)CharPara.TailorplantFly ||
				miSpawnTypeIdx == (int)CharPara.ArnicaFly ||
				miSpawnTypeIdx == (int)CharPara.ShabonBug ||
				miSpawnTypeIdx == (int)CharPara.WoodBug

			)
			{
				SpawnCreature(CDefines.KOBOREGUCHI, posx, posy);
				return;
			}				
			

		}
		
		
		public void AddQuads()
		{
			if( mbAddQuadOkay ){
				
				int iFrame = 0;
				
				
				// Only frame 0 of the idle animation is used, so the preview is a still image.
				Pyg_SpriteAnimation pAnimalAnim = GetAnimalAnimFromAnimalIndex( miSpawnTypeIdx );
				
				int iCol = pAnimalAnim.GetCol(iFrame);
				int iRow = pAnimalAnim.GetRow(iFrame);
				int iRegion = CharPara.mpParams[miSpawnTypeIdx].miRegionNum;
				bool bFlip = pAnimalAnim.GetFlip(iFrame);
				// Spawn mode draws the type's animation tile, region and flip. Kill mode draws a
				// fixed tile of the effect sprite, with a centred pivot in place of the half
				// offset.
				if( mbSpawnMode ){
					mpAnimalSprite.AddQuad( mpDestRect.MidPointX, mpDestRect.MidPointY, 
					                                   (int)mpDestRect.Width, (int)mpDestRect.Height, 1.0f, 0.0f, 
					                                   iCol, iRow, iRegion, bFlip,CUtil.mpv2HalfOffset, 0.12f, 0.5f );
				}
				else{
					mpAnimalSprite.AddQuad( mpDestRect.MidPointX, mpDestRect.MidPointY, 
					                                   (int)mpDestRect.Width, (int)mpDestRect.Height, 1.0f, 0.0f, 
					                                   0, 1, 0, false, CUtil.mpv2Center, 0.12f, 0.5f );
			    }
			}
		}
		
		public void SwitchToKillMode()
		{
			// Kill mode has no sprite per type, so this one stays until SwitchToSpawnMode reloads
			// the type's sprite.
			mpAnimalSprite = Pyg_Graphics.SpriteMgr.GetTileSprite("effe.png");
		}

		public void SwitchToSpawnMode()
		{
			mpAnimalSprite = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[(int)miSpawnTypeIdx].msSpriteName1);
		}
		
		public void CycleTypeUp()
		{
			miSpawnTypeIdx += 1;
			// Wraps after index 49, e.g. 49 goes to 0. The sprite is then reloaded so the preview
			// shows the new type at once.
			if( miSpawnTypeIdx >= 50 ){
				miSpawnTypeIdx = 0;
			}
			
			mpAnimalSprite = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[(int)miSpawnTypeIdx].msSpriteName1);
			Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true );
		}
		
		
		
	}
}
