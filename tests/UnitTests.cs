using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PSM_Dorrevex;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core.Graphics;
using Xunit;

namespace Dorrevex.Tests
{
	// The units as a mission joins them: stage 7 loaded by CMissionScene (its eggs and seeds, the Sumi textures),
	// new units from CMissionScene.CreateUnit, frames run through the unit lists' Update.
	[Collection("PSM touch")]	// the PSM statics (graphics) are shared with LibraryTests and SceneFlowTests
	public class UnitTests : IDisposable
	{
		// The app's own setup, as DorrevexApp_Single.Initialize does it, without the save data.
		class UnitTestApp : DorrevexApp_Single
		{
			public UnitTestApp()
			{
				mpSoundMgr = new Pyg_SoundManager(64);
				mpMusicMgr = new Pyg_MusicManager();
			}
		}

		static UnitTests()
		{
			// /Application is the package content, as stubs/start.sh maps it (an empty folder a game run left gives way)
			Process.Start("sh", new string[] { "-c", "[ -L /Application ] || rmdir /Application 2>/dev/null; ln -sfnT \"$0\" /Application", AppContext.BaseDirectory }).WaitForExit();
			if (Pyg_Graphics.mpInstance == null)
			{
				new Pyg_Graphics().Init(PixelFormat.Rgba, PixelFormat.Depth24Stencil8);
			}
			UnitTestApp pApp = new UnitTestApp();
			pApp.LoadCharacterParameters();
			pApp.CreateCharacterAnimations();
			pApp.LoadSounds();
			CLocalize.AutoSetLanguage();
		}

		readonly CMissionScene mpMission;
		readonly int miBatchesBeforeLoading;
		bool mbDestroyed;

		// Stage 7: 4 Hana seeds, 4 Ten eggs and, later, a Sumi (so its textures are loaded)
		public UnitTests()
		{
			CUtil.mpKindListLookup.Clear();		// a scene that was never destroyed (SceneFlowTests) left its lists
			mpMission = new CMissionScene();
			mpMission.miStageNum = 7;
			mpMission.Initialize();
			miBatchesBeforeLoading = Pyg_Graphics.BatchMgr.mpBatchList.Count;
			mpMission.Loading();
		}

		public void Dispose()
		{
			if (mbDestroyed)
			{
				return;		// the test did it
			}
			mbDestroyed = true;
			mpMission.Destroy();
			// its sprites, batches and textures go at the next clean-up, as the next scene (CChallengeScene) does it
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
		}

		// One arena frame at the app's interp: every list's Update, then the draw lists are cleared.
		static void RunFrames(int iFrames)
		{
			List<CUnitList> pLists = CUtil.mpKindListLookup.Values.Distinct().ToList();
			for (int i = 0; i < iFrames; i++)
			{
				foreach (CUnitList pList in pLists)
				{
					pList.Update(1.0f);
				}
				CUtil.mpDrawListRef.mpUnits.Clear();
				CUtil.mpPiPDrawListRef.mpUnits.Clear();
			}
		}

		static CUnitBase Create(int iKind, int iAshu, float fX, float fY)
		{
			CUnitBase pUnit = CMissionScene.CreateUnit(iKind, iAshu, fX, fY);
			CUtil.mpKindListLookup[pUnit.miUnitKind].Add(pUnit);
			return pUnit;
		}

		[Fact]
		public void EggsAndSeeds_EatNutrients_AndHatchIntoTheSpeciesTheMissionTextsName()
		{
			Assert.Equal(4, CUtil.mpTamagoListRef.mpUnits.Count);
			Assert.Equal(4, CUtil.mpSeedListRef.mpUnits.Count);
			CUnitBase pEgg = CUtil.mpTamagoListRef.mpUnits[0];
			CUnitBase pSeed = CUtil.mpSeedListRef.mpUnits[0];
			// "Ellypses: give Dot eggs red food, lots of it"; "Orchards: give Shrubs some blue food"
			CUtil.mpYoubunListRef.Add(new CUnitYoubun(true, pEgg.mfPosX, pEgg.mfPosY));
			CUtil.mpYoubunListRef.Add(new CUnitYoubun(true, pEgg.mfPosX, pEgg.mfPosY));
			CUtil.mpYoubunListRef.Add(new CUnitYoubun(false, pSeed.mfPosX, pSeed.mfPosY));

			RunFrames(2);	// eaten, then counted
			Assert.Empty(CUtil.mpYoubunListRef.mpUnits);
			Assert.Equal(CUtil.KIND_THIRTEEN, pEgg.miUnitKind2);
			Assert.Equal(CUtil.KIND_KONOHANA, pSeed.miUnitKind2);

			RunFrames(1000);
			Assert.Empty(CUtil.mpTamagoListRef.mpUnits);
			Assert.Empty(CUtil.mpSeedListRef.mpUnits);
			Assert.IsType<CUnitThirteen>(Assert.Single(CUtil.mpThirteenListRef.mpUnits));
			Assert.IsType<CUnitKonohana>(Assert.Single(CUtil.mpKonohanaListRef.mpUnits));
			Assert.Equal(3, CUtil.mpTenListRef.mpUnits.Count(p => p is CUnitTen));
			Assert.Equal(3, CUtil.mpHanaListRef.mpUnits.Count(p => p is CUnitHana));
		}

		[Fact]
		public void StarvingAnimalAndPlant_LeaveCorpseAndWitheredPlant_WhichDropTheirNutrients()
		{
			// far (> 100) from the stage's eggs and seeds, which would take the nutrients
			CUnitBase pTen = Create(CUtil.KIND_TEN, CUtil.CHARAE_TEN, 100, 100);
			CUnitBase pNawate = Create(CUtil.KIND_NAWATE, CUtil.CHARAE_NAWATE, 700, 100);
			pTen.mfPower = 0;
			pNawate.mfPower = 0;

			RunFrames(40);		// power down every 20 (Ten) and 30 (Nawate) frames
			Assert.Empty(CUtil.mpTenListRef.mpUnits);
			Assert.Empty(CUtil.mpNawateListRef.mpUnits);
			CUnitBase pShitai = Assert.IsType<CUnitShitai>(Assert.Single(CUtil.mpShitaiListRef.mpUnits));
			Assert.Equal(CUtil.KIND_SHITAI, pShitai.miUnitKind);
			Assert.Equal(CUtil.KIND_TEN, pShitai.miUnitKind2);
			CUnitBase pKare = Assert.IsType<CUnitKare>(Assert.Single(CUtil.mpKareListRef.mpUnits));
			Assert.Equal(CUtil.KIND_YOUBUN_KARE, pKare.miUnitKind);
			Assert.Equal(CUtil.KIND_NAWATE, pKare.miUnitKind2);
			Assert.Empty(CUtil.mpYoubunListRef.mpUnits);

			RunFrames(300);
			Assert.Empty(CUtil.mpShitaiListRef.mpUnits);
			Assert.Empty(CUtil.mpKareListRef.mpUnits);
			// char_para: a Ten leaves one red (N), a Nawate one blue (S)
			Assert.Equal(new int[] { CDefines.YOUBUN_S, CDefines.YOUBUN_N }, CUtil.mpYoubunListRef.mpUnits.Select(p => p.miUnitKind).OrderBy(i => i));
		}

		[Fact]
		public void ScheduledEnemy_SpawnsOnce_WhenTheStageCountReachesIt()
		{
			// stage 7's Sumi is due at count 18000; the mission's wait step at the app's interp of 1, a whole count a frame
			mpMission.miStep = 2;	// STEP_MISN_WAIT
			CMissionScene.mfStageCount = 17995.0f;
			for (int i = 0; i < 10; i++)
			{
				mpMission.Update_Running();
				mpMission.Render();
			}
			Assert.IsType<CUnitSumi>(Assert.Single(CUtil.mpTekiListRef.mpUnits));
		}

		[Fact]
		public void EnemyAttack_TakesPowerFromAFriend()
		{
			CUnitBase pHana = Create(CUtil.KIND_HANA, CUtil.CHARAE_HANA, 100, 100);
			Create(CUtil.KIND_TEKI_SUMI, 0, 105, 100);
			float fPower = pHana.mfPower;

			RunFrames(25);
			// a bite is 5; the Hana itself loses at most 1 in 25 frames
			Assert.True(pHana.mfPower <= fPower - 5, "power " + fPower + " -> " + pHana.mfPower);
		}

		[Fact]
		public void EnemyWithNothingToEat_WandersWithinTheField()
		{
			CUtil.mpTamagoListRef.mpUnits.Clear();
			CUtil.mpSeedListRef.mpUnits.Clear();
			CUnitBase pSumi = Create(CUtil.KIND_TEKI_SUMI, 0, 400, 300);

			RunFrames(10000);
			Assert.InRange(pSumi.mfPosX, -50.0f, 850.0f);
			Assert.InRange(pSumi.mfPosY, -50.0f, 600.0f);
		}

		[Fact]
		public void DestroyedMission_LeavesNoBatchInTheManager()
		{
			Dispose();	// the mission destroyed, then the next scene's clean-up
			Assert.Equal(miBatchesBeforeLoading, Pyg_Graphics.BatchMgr.mpBatchList.Count);	// the loading screen's too
		}

		[Fact]
		public void Mission43_WithNoEnemiesLeft_ClearsOnlyAfterTwelveMinutes()
		{
			MissionClearCheck pClearCheck = new CMissionEnd().GetClearDelegate(43);
			CMissionScene.miStageCount = 30 * 60;	// a minute, at 30 counts a second
			Assert.False(pClearCheck());
			CMissionScene.miStageCount = 30 * 12 * 60 + 11;
			Assert.True(pClearCheck());
		}
	}
}
