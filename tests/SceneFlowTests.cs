using System;
using PSM_Dorrevex;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core.Graphics;
using Xunit;

namespace Dorrevex.Tests
{
	[Collection("PSM touch")]	// the PSM statics (graphics, touch) are shared with LibraryTests
	public class SceneFlowTests
	{
		// The menu the player leaves; never loaded here, so there is nothing of it to destroy.
		class UnloadedChallengeScene : CChallengeScene
		{
			public override void Destroy()
			{
			}
		}

		[Theory]
		[InlineData(CUtil.TITLE, typeof(CTitleScene))]
		[InlineData(CUtil.CHALLENGE, typeof(CChallengeScene))]
		[InlineData(CUtil.MISSION, typeof(CMissionScene))]
		[InlineData(CUtil.BOOK, typeof(CBookScene))]
		[InlineData(CUtil.ERROR, typeof(CErrorScene))]
		public void CreateNextScene_CreatesTheSceneTheIdNames(int iNextScene, Type pExpected)
		{
			DorrevexApp_Single pApp = new DorrevexApp_Single();
			// The graphics instance is static and shared across the collection, so it is set up
			// only by the first test that finds it missing.
			if (Pyg_Graphics.mpInstance == null)
			{
				new Pyg_Graphics().Init(PixelFormat.Rgba, PixelFormat.Depth24Stencil8);
			}
			UnloadedChallengeScene pChallenge = new UnloadedChallengeScene();
			// Only a mission takes this stage number; the check below expects the 12 to reach it.
			pChallenge.miNextStage = 12;
			pChallenge.miNextScene = iNextScene;
			pApp.mpCurrentScene = pChallenge;

			pApp.CreateNextScene();

			Assert.IsType(pExpected, pApp.mpCurrentScene);
			// Initialized, so the app's loop loads it next
			Assert.Equal(CUtil.SCENE_LOADING, pApp.mpCurrentScene.miState);
			if (iNextScene == CUtil.MISSION)
			{
				Assert.Equal(12, ((CMissionScene)pApp.mpCurrentScene).miStageNum);
			}
		}
	}
}
