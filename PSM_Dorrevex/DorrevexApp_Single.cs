/*
 * Runs the game on a single thread. Initialize sets up graphics, audio, save data, the first scene
 * and shared assets, and then Run loops until mbHalt is set. On each pass the loop reads the
 * current scene's miState. Normal frames call FrameStart, InputSingle, UpdateSingle and
 * RenderScene in that order. Other states load the scene, wait, or switch scenes. A switch either
 * replaces the scene (CreateNextScene) or lays a temporary scene over it and later brings the old
 * one back (StandByAndSwitchScene, then RestoreStandByScene). mpPrevScene being non-null is what
 * marks that an overlay is active.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class DorrevexApp_Single : DorrevexApp
	{
		private static long frameCount;
		
		public DorrevexApp_Single()
		{
		}
		
		public void Initialize()
		{
			// Pygmy Graphics.
			mpPygGraphics = new Pyg_Graphics();
			mpSoundMgr = new Pyg_SoundManager(64);
			mpMusicMgr = new Pyg_MusicManager();
			// Graphics must be initialized before any scene is built, because scenes and the later
			// asset loaders reach the renderer through Pyg_Graphics.
			mpPygGraphics.Init(PixelFormat.Rgba, PixelFormat.Depth24Stencil8);
			mpPygGraphics.GContext.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);

			// Saveデータまわりの初期化（ディスク容量とファイルセットアップの確認）
			bool hasDiskSpace = CSaveData.DiskSpaceAvailable();
			bool dataCorrupt = false;
			bool noSpace = false;
			// Picks the first scene from the save-data check. With no disk space,
			// InitializeSaveData is never called. If it reports both noSpace and dataCorrupt,
			// noSpace wins, because that branch is tested first. Only a clean result leads to the
			// splash scene.
			if (hasDiskSpace)
			{
				// This runs only after the disk-space check has passed. Its two out flags decide
				// which of the three branches below runs.
				CSaveData.InitializeSaveData(out dataCorrupt, out noSpace);
				if (!dataCorrupt && !noSpace)
				{
					// The chosen scene is built and initialized here, before character parameters,
					// animations and sounds are loaded further down.
					CSplashScene splashScene = new CSplashScene();
					splashScene.Initialize();
					mpCurrentScene = splashScene;
				}
				else if (noSpace)
				{
					CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
					CErrorScene errorScene = new CErrorScene();
					errorScene.Initialize();
					mpCurrentScene = errorScene;
				}
				else
				{
					CErrorScene.ErrorType = DorrevexError.ERROR_DATA_CORRUPT;
					CErrorScene errorScene = new CErrorScene();
					errorScene.Initialize();
					mpCurrentScene = errorScene;
				}
			}
			else
			{
				CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
				CErrorScene errorScene = new CErrorScene();
				errorScene.Initialize();
				mpCurrentScene = errorScene;
			}
			
			// 使用するキャラクターのパラメータのロード
			LoadCharacterParameters();
			
			// アニメーションのクリエイト
			CreateCharacterAnimations();
			
			// サウンドをすべてロード
			LoadSounds();
			
			// Set the icon data for the font
			Dictionary<int, Pyg_RectF> iconMap = new Dictionary<int, Pyg_RectF>();
			// Each key maps to a rectangle on font_icons.png. Pyg_Text receives the whole map at
			// once, together with that image.
			iconMap.Add(0, new Pyg_RectF(8, 3, new Vector2(14, 26)));
			iconMap.Add(34, new Pyg_RectF(37, 7, new Vector2(22, 17)));
			iconMap.Add(2040, new Pyg_RectF(12, 40, new Vector2(12, 17)));
			iconMap.Add(70, new Pyg_RectF(36, 38, new Vector2(25, 19)));
			Pyg_Text.SetFontIcons("Application/res/image/font_icons.png", iconMap);
			
			// デバッグ必須の場合に実行
			if (CDebugSekai.mbDebug_MeasureUpdateEnabled || CDebugSekai.mbDebug_MeasureRenderEnabled)
			{
				// The profiling objects are created only if the matching debug flags are set when
				// Initialize runs. FrameStart, UpdateSingle and RenderScene read these objects
				// only behind the same flags, so they expect those flags to keep their values.
				Pyg_Debug.mpMTPerf = new CMTPerformance();
			}
			if (CDebugSekai.mbDebug_ProfilingSingleThreadEnabled)
			{
				mPerf = new MeasurePerformance.CPerformance();
				mPerf.Init(Pyg_Graphics.mpInstance.GContext);
			}
		}

		public void UpdateSingle()
		{
			if (Pyg_Debug.mbDebug_ThreadText)
			{
				Console.WriteLine("Update() START.");
			}
			
			if (CDebugSekai.mbDebug_MeasureUpdateEnabled)
			{
				// Records the timestamp at the start of the update in miTemp1 while update
				// measuring is on.
				Pyg_Debug.mpMTPerf.miTemp1 = Pyg_Debug.mpMTPerf.GetTimeStamp();
			}
			
			if (CDebugSekai.mbDebug_VerboseUpdate){ Console.WriteLine("U(): Pre-CheckEvents");}
			// System events are checked before the scene updates, so the scene sees this frame's
			// events.
			SystemEvents.CheckEvents();
			if (mpCurrentScene != null)
			{
				mpCurrentScene.UpdateScene();
			}
			
			if (Pyg_Debug.mbDebug_ThreadText)
			{
				Console.WriteLine("Update() finish.");
			}
		}

		public void FrameStart()
		{
			if (CDebugSekai.mbDebug_ProfilingSingleThreadEnabled)
			{
				mpInstance.mPerf.Start("FrameStart", false);
			}
			// Copies the current scene's interpolation factor into the shared CUtil.mfInterp,
			// where the rest of this frame reads it. Run computes that factor earlier in the same
			// pass.
			CUtil.mfInterp = mpCurrentScene.mfInterp;
			
			if (CDebugSekai.mbDebug_ProfilingSingleThreadEnabled)
			{
				// 60フレームごとに合計時間と1フレームあたりの平均を表示してリセット
				CDebugSekai.miDebug_SingleThreadFrameCount += 1;
				CDebugSekai.miDebug_SingleThreadTickCount += mpCurrentScene.mlUpdateTime;
				// Adds up the scene's mlUpdateTime ticks over 60 frames and divides by
				// Stopwatch.Frequency to get seconds. For example, with Frequency = 10,000,000 and
				// a 60-frame total of 10,000,000 ticks, this prints 1000.0 ms in total and about
				// 16.7 ms per frame (166,666 ticks on average). Both counters then return to 0.
				if (CDebugSekai.miDebug_SingleThreadFrameCount >= 60)
				{
					float timeTotal1 = (float)((double)(CDebugSekai.miDebug_SingleThreadTickCount) / (double)Stopwatch.Frequency);
					float timeTotalF1 = timeTotal1 * 1000;
					int avarageTick1 = (int)(CDebugSekai.miDebug_SingleThreadTickCount / 60);
					float avaF1 = (float)((double)(avarageTick1)/(double)Stopwatch.Frequency);
					float avaA1 = avaF1 * 1000;
					Console.WriteLine("I,U,R: 60 frames in "+string.Format("{0:00.0}",timeTotalF1)+ "ms ("+string.Format("{0:00.0}",avaA1)+" ms/f)");
					CDebugSekai.miDebug_SingleThreadFrameCount = 0;
					CDebugSekai.miDebug_SingleThreadTickCount = 0;
				}
			}
		}
		
		public void InputSingle()
		{
			if (CDebugSekai.mbDebug_VerboseInput){ Console.WriteLine("\t\t\t\t\t\t\t\t\t\tI(): Start"); }

			if (mpCurrentScene != null)
			{
				mpCurrentScene.InputScene();
			}
			
			if (Pyg_Debug.mbDebug_ThreadText){ Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT FINISH -----"); }
		}
		
		public void RenderScene()
		{
			if (CDebugSekai.mbDebug_MeasureRenderEnabled)
			{
				Pyg_Debug.mpMTPerf.miTemp1R = Pyg_Debug.mpMTPerf.GetTimeStamp();
			}
			
			// Calc camera view matrix.
			Matrix4 projMatrix = new Matrix4();
			// The scene's camera fills in the projection matrix, and it is handed to the renderer
			// before the scene draws.
			mpCurrentScene.mpCamera.CalcOrthoPerspective(ref projMatrix);
			Pyg_Graphics.mpInstance.SetProjectionMatrix(ref projMatrix);

			// Render scene with Z-axis order.
			mbHalt = mpCurrentScene.Render();
			
			if (CDebugSekai.mbDebug_MeasureRenderEnabled)
			{
				// Adds this frame's render time to miTemp2R. miTemp3R counts frames and is
				// incremented after the comparison. When it passes 60, the total is converted to
				// ms, printed along with that total divided by 60, and both counters are reset.
				Pyg_Debug.mpMTPerf.miTemp2R += (Pyg_Debug.mpMTPerf.GetTimeStamp() - Pyg_Debug.mpMTPerf.miTemp1R);
				
				// Output info every 60 frame.
				if (Pyg_Debug.mpMTPerf.miTemp3R++ > 60)
				{
					Pyg_Debug.mpMTPerf.miTemp3R = 0;
					float timeTotal = (float)Pyg_Debug.mpMTPerf.miTemp2R / Stopwatch.Frequency;
					Pyg_Debug.mpMTPerf.miTemp2R = 0;
					float timeTotalMs = timeTotal * 1000;
					Console.WriteLine("\t\t\t\t\tRnd: 60 Frames in " + string.Format("{0:00.0}", timeTotalMs) + "ms (" + string.Format("{0:00.0}", timeTotalMs / 60) + "ms/f)");
				}
			}
		}
		
		public void StandByAndSwitchScene()
		{
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DO STANDBY -----"); }

			// ここでフレームバッファのクリアをすれば、現在の画像と次の画像が切り替わった瞬間に一瞬消えるのを回避できる。
			// しかしそうすると、アイキャッチのスクロールが一画面分行われてから次のシーンに切り替わることになるので
			// やはりゲーム起動時のスプラッシュ以外ではなしということにしてみる。スプラッシュから切り替わるときは一瞬スクロールする。
			
			// すべての描画命令終了を待つ（これはクリアしたほうがシーン切り替え直後のパフォーマンスがよくなるからそうしているだけ）
			Pyg_Graphics.BatchMgr.FlushAllUpdateAndRender();
			
			// 前のシーンの描画命令をクリア（上記とこれがないと、次のシーンに反映された一瞬あとに前のシーンの残りが表示されてしまう）
			Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();
			
			// Sceneの切り替え保存＆生成
			mpPrevScene = mpCurrentScene;
			// Only BOOK builds a new overlay scene, and its back target is always MISSION. For
			// TITLE, CHALLENGE, MISSION and TEST, mpCurrentScene stays the same object as
			// mpPrevScene, so that scene is initialized again below.
			switch (mpCurrentScene.miNextScene)
			{
			case CUtil.TITLE:// タイトルもキャンペーンダイアログによって削除
				break;
			case CUtil.CHALLENGE:// ふたばモードによって削除
				break;
		 	case CUtil.BOOK:
				// 図鑑(TEST)
				mpCurrentScene = new CBookScene();
				mpCurrentScene.miPrevScene = CUtil.MISSION ;// 戻るは固定とする
				break;
			case CUtil.MISSION:
				break;
			case CUtil.TEST:
				break;
			default:
				mpCurrentScene = null;
				break;
			}
			mpCurrentScene.Initialize();
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DO STANDBY FINISHED-----"); }
		}
		
		public void RestoreStandByScene()
		{
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DESTROY CURRENT SCENE-----"); }

			// その前のバッチマネージャー、スプライトマネージャーを片付ける（ゴミがたまるので）	
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			// Scene自身を破棄
			mpCurrentScene.Destroy();
			
			// 以前のシーンに復帰
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- PREV SCENE RECOVER FROM STANDBY -----"); }
			// Brings the suspended scene back and sets its miState to 100. Then the batch queue is
			// reset and mpPrevScene is cleared, so the next standby finish goes through
			// CreateNextScene again.
			mpCurrentScene = mpPrevScene;
			mpCurrentScene.miState = 100;
			// 切り替え用のメソッド追加
			Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();
			mpPrevScene = null;
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- PREV SCENE RECOVER FINISHED-----"); }
		}
		
		public void CreateNextScene()
		{
			if (Pyg_Debug.mbDebug_SceneSwitchText){ Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DESTROY START-----"); }
			// その前のバッチマネージャー、スプライトマネージャーを片付ける（ゴミがたまるので）	
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			// Scene自身を破棄
			mpCurrentScene.Destroy();
			
			// Pygmyで提供するクリアメソッドを使用
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			// 切り替え用のメソッド追加
			Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();

			// Sceneの切り替え生成
			switch (mpCurrentScene.miNextScene)
			{
			case CUtil.TEST:
				mpCurrentScene = new CTestScene();
				break;
			case CUtil.TITLE:
				mpCurrentScene = new CTitleScene();
				break;
			case CUtil.CHALLENGE:
				mpCurrentScene = new CChallengeScene();
				break;
		 	case CUtil.BOOK:
				mpCurrentScene = new CBookScene();
				break;
			case CUtil.MISSION:
				// The outgoing scene must be a CChallengeScene here, or the cast throws. Its
				// miNextStage is copied into the new mission scene's miStageNum.
				int miNextStage = ((CChallengeScene)mpCurrentScene).miNextStage;
				mpCurrentScene = new CMissionScene();
				((CMissionScene)mpCurrentScene).miStageNum = miNextStage;
				break;
			case CUtil.ERROR:
				mpCurrentScene = new CErrorScene();
				break;
			default:
				mpCurrentScene = null;
				break;
			}
			// Deferred graphics work is forced to complete before the new scene initializes.
			Pyg_Graphics.mpInstance.ForceDeferredProcessing();
			mpCurrentScene.Initialize();
		}

		public override void Run()
		{
			Initialize();
			
			while (mbHalt == false)
			{
				if (mpCurrentScene != null)
				{
					// Interpolation is computed on every pass, before the state check, including
					// passes that then take one of the continue branches.
					mpCurrentScene.CalcInterpolation_SingleThread();

					switch (mpCurrentScene.miState)
					{
					// These four states each skip the normal frame with continue. WAIT does
					// nothing for this pass, LOADING lets the scene load step by step, and
					// DOSTANDBY sets up an overlay scene.
					case CUtil.SCENE_WAIT:
						continue;
					case CUtil.SCENE_LOADING:
						mpCurrentScene.Loading();
						continue;
					case CUtil.SCENE_DOSTANDBY:
						StandByAndSwitchScene();
						continue;
					case CUtil.SCENE_STANDBYFINISH:
						// Render上等に書き込む
						RenderScene();
						if (mpPrevScene == null)
						{
							CreateNextScene();
						}
						else
						{
							RestoreStandByScene();
						}
						continue;
					}
					// A normal frame: profiling and the shared interpolation first, then input,
					// then update, then render.
					FrameStart();
					InputSingle();
					UpdateSingle();
					RenderScene();
				}
			}
		}
		
		public void LoadSounds()
		{
			string path = "/Application/res/sound/";

			// Each handle from LoadSound goes into a static field of CSoundEffects, so scenes can
			// play effects without access to mpSoundMgr.
			CSoundEffects.beep11_sWAV = mpSoundMgr.LoadSound(path + "beep11.wav");
			CSoundEffects.beep12_sWAV = mpSoundMgr.LoadSound(path + "beep12.wav");
			CSoundEffects.bom16_sWAV = mpSoundMgr.LoadSound(path + "bom16.wav");
			CSoundEffects.bom17_b_sWAV = mpSoundMgr.LoadSound(path + "bom17_b.wav");
			CSoundEffects.bom29_sWAV = mpSoundMgr.LoadSound(path + "bom29.wav");
			CSoundEffects.bosu15_sWAV = mpSoundMgr.LoadSound(path + "bosu15.wav");
			CSoundEffects.cursor11_sWAV = mpSoundMgr.LoadSound(path + "cursor11.wav");
			CSoundEffects.eat02ex_sWAV = mpSoundMgr.LoadSound(path + "eat02ex.wav");
			CSoundEffects.gun006ex_sWAV = mpSoundMgr.LoadSound(path + "gun006ex.wav");
			CSoundEffects.gun006ex_a_sWAV = mpSoundMgr.LoadSound(path + "gun006ex_a.wav");
			CSoundEffects.hit09_sWAV = mpSoundMgr.LoadSound(path + "hit09.wav");
			CSoundEffects.hit27_sWAV = mpSoundMgr.LoadSound(path + "hit27.wav");
			CSoundEffects.hit40_b_sWAV = mpSoundMgr.LoadSound(path + "hit40_b.wav");
			CSoundEffects.hit44_sWAV = mpSoundMgr.LoadSound(path + "hit44.wav");
			CSoundEffects.hit58_c_sWAV = mpSoundMgr.LoadSound(path + "hit58_c.wav");
			CSoundEffects.hit61_b_sWAV = mpSoundMgr.LoadSound(path + "hit61_b.wav");
			CSoundEffects.insect02_sWAV = mpSoundMgr.LoadSound(path + "insect02.wav");
			CSoundEffects.insect04_sWAV = mpSoundMgr.LoadSound(path + "insect04.wav");
			CSoundEffects.insect05_sWAV = mpSoundMgr.LoadSound(path + "insect05.wav");
			CSoundEffects.kachi03_sWAV = mpSoundMgr.LoadSound(path + "kachi03.wav");
			CSoundEffects.kachi10_sWAV = mpSoundMgr.LoadSound(path + "kachi10.wav");
			CSoundEffects.kachi15_sWAV = mpSoundMgr.LoadSound(path + "kachi15.wav");
			CSoundEffects.puu41_sWAV = mpSoundMgr.LoadSound(path + "puu41.wav");
			CSoundEffects.puu76_sWAV = mpSoundMgr.LoadSound(path + "puu76.wav");
			CSoundEffects.pyoro16_sWAV = mpSoundMgr.LoadSound(path + "pyoro16.wav");
			CSoundEffects.saku04_sWAV = mpSoundMgr.LoadSound(path + "saku04.wav");
			CSoundEffects.tm2_gun001ex_sWAV = mpSoundMgr.LoadSound(path + "tm2_gun001ex.wav");
			CSoundEffects.tm2_laser002_sWAV = mpSoundMgr.LoadSound(path + "tm2_laser002.wav");
			CSoundEffects.tm2_slash002_sWAV = mpSoundMgr.LoadSound(path + "tm2_slash002.wav");
			CSoundEffects.clear_sWAV = mpSoundMgr.LoadSound(path + "clear.wav");
			CSoundEffects.gameover_sWAV = mpSoundMgr.LoadSound(path + "gameover.wav");
			
			path = "/Application/res/music/mp3/";
			// The IDs returned by AddToPlaylist are stored in CMusicIDs, and scenes select tracks
			// by those IDs.
			CMusicIDs.title_menu = mpMusicMgr.AddToPlaylist(path + "title_menu.mp3");
			CMusicIDs.campain1 = mpMusicMgr.AddToPlaylist(path + "campain1.mp3");
			CMusicIDs.campain2 = mpMusicMgr.AddToPlaylist(path + "campain2.mp3");
			CMusicIDs.campain3 = mpMusicMgr.AddToPlaylist(path + "campain3.mp3");
			CMusicIDs.chall_battle = mpMusicMgr.AddToPlaylist(path + "chall_battle.mp3");
			CMusicIDs.chall_finish = mpMusicMgr.AddToPlaylist(path + "chall_finish.mp3");
			CMusicIDs.chall_grow_start = mpMusicMgr.AddToPlaylist(path + "chall_grow_start.mp3");
			CMusicIDs.chall_grow_up = mpMusicMgr.AddToPlaylist(path + "chall_grow_up.mp3");
			CMusicIDs.sakamoto_kyoujuu_1 = mpMusicMgr.AddToPlaylist(path + "20130407_PYGMY_PSKMT_1loop.mp3");
		}
		
		public void LoadCharacterParameters()
		{
			// 各キャラクターにPara二次元配列をセット
			CharPara.LoadParams();
		}
		
		public void CreateCharacterAnimations()
		{
			// Each unit class builds its own animations through a static loader. This runs once,
			// from Initialize, after the character parameters are loaded.
			CUnitEffect.LoadAnimations();
			CUnitTama.LoadAnimations();
			CUnitYoubun.LoadAnimations();
			CUnitHana.LoadAnimations();
			CUnitKonohana.LoadAnimations();
			CUnitNGK.LoadAnimations();
			CUnitNawate.LoadAnimations();
			CUnitKoboreguchi.LoadAnimations();
			CUnitTen.LoadAnimations();
			CUnitTenRed.LoadAnimations();
			CUnitThirteen.LoadAnimations();
			CUnitGamou.LoadAnimations();
			CUnitTamatukuri.LoadAnimations();
			CUnitZusi.LoadAnimations();
			CUnitSumi.LoadAnimations();
			CUnitSumiyoshi.LoadAnimations();
			CUnitSuminoe.LoadAnimations();
			CUnitMarubiru.LoadAnimations();
			CUnitTutenkaku.LoadAnimations();
			CUnitDainichi.LoadAnimations();
			CUnitGuransyato.LoadAnimations();
			CUnitNakamozu.LoadAnimations();
			CUnitSuita.LoadAnimations();
			CUnitTaniyon.LoadAnimations();
			CUnitTondabayashi.LoadAnimations();
		}
		
		//オーバーライドしているアプリケーションの終了メソッド
		public override void Term()
		{
			// 各Sceneの終了処理
			if (mpCurrentScene != null)
			{
				// The scene is destroyed first. Pyg_Text and graphics are torn down next, then
				// audio.
				mpCurrentScene.Destroy();
				mpCurrentScene = null;
			}
			
			Pyg_Text.Destroy();
			
			if (mpPygGraphics != null)
			{
				mpPygGraphics.Dispose();
				mpPygGraphics = null;
			}
			// The sound and music managers are destroyed without a null check, so Term assumes
			// Initialize has already created them.
			mpSoundMgr.Destroy();
			mpSoundMgr = null;
			mpMusicMgr.Destroy();
			mpMusicMgr = null;
			// Clearing mpInstance releases the static app reference once everything else has been
			// torn down.
			mpInstance = null;
		}
	}
}
