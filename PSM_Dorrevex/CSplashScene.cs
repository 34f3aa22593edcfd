/*
 * Runs the splash scene: it shows five full-screen logo images one after another, each fading in,
 * holding, fading out and pausing, and then hands over to the title scene. Loading registers a
 * full-screen touch listener, loads the five textures and wraps each in its own quad batch. On
 * each update, Update_Running advances a step machine held in miStep and queues one quad for the
 * current logo, using mfAlphaFade as its fade level, and once loading is over Render draws all
 * five batches and swaps buffers. Every step shares mfFrameCount and mfAlphaFade, so each step
 * inherits the values the previous one left behind, and a touch jumps the counter forward to cut
 * the current hold or pause short. Destroy undoes Loading by unregistering the listener, removing
 * the batches and unloading the textures.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	/// <summary>
	/// スプラッシュシーン
	/// </summary>
	public class CSplashScene : CDorrevex_SceneBase
	{
#region Constants
		// ステップ異なるテクスチャごとに状況フラグを用意する
		private const int STEP_LOGO_RENNEREL_FADEIN = 1;	// ブラックアウト状態からフェードアウト開始
		private const int STEP_LOGO_RENNEREL_SHOW = 2;
		private const int STEP_LOGO_RENNEREL_FADEOUT = 3;
		private const int STEP_LOGO_RENNEREL_WAIT = 4;

		/// <summary>
		/// Each logo passes through four steps in the order FADEIN, SHOW, FADEOUT, WAIT. The
		/// numbers only need to be distinct. The transitions in Update_Running set the display
		/// order (Pygmy, SDK, RENNEREL, PELMENIX, ZALMEVO), not these values.
		/// </summary>
		private const int STEP_LOGO_SDK_FADEIN = 10;	// ブラックアウト状態からフェードアウト開始
		private const int STEP_LOGO_SDK_SHOW = 11;
		private const int STEP_LOGO_SDK_FADEOUT = 12;
		private const int STEP_LOGO_SDK_WAIT = 13;

		private const int STEP_LOGO_PYGMY_FADEIN = 14;	// ブラックアウト状態からフェードアウト開始
		private const int STEP_LOGO_PYGMY_SHOW = 15;
		private const int STEP_LOGO_PYGMY_FADEOUT = 16;
		private const int STEP_LOGO_PYGMY_WAIT = 17;

		private const int STEP_LOGO_PELMENIX_FADEIN = 18;	// ブラックアウト状態からフェードアウト開始
		private const int STEP_LOGO_PELMENIX_SHOW = 19;
		private const int STEP_LOGO_PELMENIX_FADEOUT = 20;
		private const int STEP_LOGO_PELMENIX_WAIT = 21;

		private const int STEP_LOGO_ZALMEVO_FADEIN = 22;	// ブラックアウト状態からフェードアウト開始
		private const int STEP_LOGO_ZALMEVO_SHOW = 23;
		private const int STEP_LOGO_ZALMEVO_FADEOUT = 24;
		private const int STEP_LOGO_ZALMEVO_WAIT = 25;
		/// <summary>
		/// Step used after the last logo when looping is off. Update_Running has no case for it, so
		/// from then on an update only processes gestures and runs the CleanUp calls.
		/// </summary>
		private const int STEP_IDLE = 0;

		/// <summary>
		/// Local names for base class states. STATE_IDLE_INIT is set when the sequence ends: Render
		/// keeps drawing in it, but UpdateLoop and UpdateScene have no case for it, so the step
		/// machine stops advancing.
		/// </summary>
		private const int STATE_INIT = STATE_START;
		private const int STATE_IDLE_INIT = STATE_FINISH;
		private const int STATE_IDLE_LOADING = STATE_LOADING;
#endregion


#region Fields
		//---------------------------------------
		// インプットリスナー
		public Pyg_GestureListener mpListener = null;

		//---------------------------------------
		// Quad矩形構築時に必要になってくる
		// バッチ管理オブジェクトに
		// 必要なデータを渡していくために必要になる
		public Pyg_QuadBatch_PTC_424 mpQuadLogo2Dk = null;
		/// <summary>
		/// Each of these batches draws one logo texture. CreateBatches builds all five, the
		/// matching Add*Quad method feeds each one quad per update, and Destroy removes them again.
		/// </summary>
		public Pyg_QuadBatch_PTC_424 mpQuadLogoSDK = null;
		public Pyg_QuadBatch_PTC_424 mpQuadLogoPygmy = null;
		public Pyg_QuadBatch_PTC_424 mpQuadLogoPELMENIX = null;
		public Pyg_QuadBatch_PTC_424 mpQuadLogoZalmevo = null;

		/// <summary>
		/// Screen rectangles for the logos, filled by CalcPositionRects. All five come from the
		/// same 960×544 rectangle, so every logo covers the same area.
		/// </summary>
		public Pyg_RectF mpRectLogo2Dk;
		public Pyg_RectF mpRectLogoSDK;
		public Pyg_RectF mpRectLogoPygmy;
		public Pyg_RectF mpRectLogoPELMENIX;
		public Pyg_RectF mpRectLogoZalmevo;

		// スプラッシュを何回でもループするか
		public bool mbDebug_SplashLoop = false;
		/// <summary>
		/// Step timer for the SHOW and WAIT steps, advanced by mfInterp per update.
		/// TouchDownHandler overwrites it. FADEIN and FADEOUT steps leave it alone, so whatever
		/// value it holds carries over into the following SHOW or WAIT step.
		/// </summary>
		private float mfFrameCount = 0.0f;
		/// <summary>
		/// Fade level from 0 to 1. Fade-in raises it, fade-out lowers it, and it is clamped at both
		/// ends. The Add*Quad methods copy it into the vertex RGB for the RENNEREL and SDK batches
		/// and into the vertex alpha for the other three.
		/// </summary>
		private float mfAlphaFade = 0.0f;


		// フェードアウトまでの時間(2秒)
		private int miShowTime = 2 * 60;
		// フェードインの時間 = 20
		private int miFadeTime = 20;
		// ロゴ非表示時間 = 20
		private int miWaitTime = 20;

#endregion

#region Constructor
		public CSplashScene()
			: base()
		{
		}
#endregion
		
		/// <summary>
		/// Builds each logo's on-screen rectangle by passing a 960×544 rectangle at the origin
		/// through CUtil.FitRectToScreen. Initialize calls this, and the Add*Quad methods read the
		/// results on every update.
		/// </summary>
		private void	CalcPositionRects()
		{
			// 画像フルを想定
			Pyg_RectF rect = new Pyg_RectF(0.0f, 0.0f, new Vector2(960.0f, 544.0f));
			mpRectLogo2Dk = CUtil.FitRectToScreen(rect);
			// 画像フルを想定
			rect = new Pyg_RectF(0.0f, 0.0f, new Vector2(960.0f, 544.0f));
			mpRectLogoSDK = CUtil.FitRectToScreen(rect);
			// 画像フルを想定
			rect = new Pyg_RectF(0.0f, 0.0f, new Vector2(960.0f, 544.0f));
			mpRectLogoPygmy = CUtil.FitRectToScreen(rect);
			// 画像フルを想定
			rect = new Pyg_RectF(0.0f, 0.0f, new Vector2(960.0f, 544.0f));
			mpRectLogoPELMENIX = CUtil.FitRectToScreen(rect);
			// 画像フルを想定
			rect = new Pyg_RectF(0.0f, 0.0f, new Vector2(960.0f, 544.0f));
			mpRectLogoZalmevo = CUtil.FitRectToScreen(rect);
		}


#region Function
		/// <summary>
		/// 初期化(Update,Render可能な状態)
		/// Render,Update以外をする。
		/// DestroyはDestructorへ移行
		/// </summary>
		public override void Initialize()
		{
			InitCamera();
			InitMatrices();

			// Clears to black. This matches the black end point of the RGB fade used by the
			// RENNEREL and SDK quads.
			Pyg_Graphics.mpInstance.GContext.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);
			
			// 矩形の計算
			CalcPositionRects();

			// In STATE_IDLE_LOADING, Render draws nothing and neither update switch has a case, so
			// the scene stays idle until Loading sets STATE_RUNNING.
			miState = STATE_IDLE_LOADING;
		}

		/// <summary>
		/// データ読み込みを行う
		/// Updare,Renderに使うオブジェクトの確保を行う
		/// </summary>
		public override void Loading()
		{
			miState = STATE_IDLE_LOADING;
			// miLoadPercent reports 0, 50, 70 and 100 as each loading stage finishes.
			miLoadPercent = 0;

			// LoadTextures must run before CreateBatches, because CreateBatches looks every
			// texture up by file name to get its ID and Texture2D.
			GestureSetup();
			// テクスチャのロード
			LoadTextures();
			miLoadPercent = 50;

			// バッチとかVBOとか
			CreateBatches();
			miLoadPercent = 70;
 
			InitEntities();
			miLoadPercent = 100;

			// With the debug skip flag set, the sequence starts at the last logo, ZALMEVO.
			// Otherwise it starts at the first, Pygmy.
			if(CDebugSekai.mbDebug_SkipSplash == true)
			{
				miStep = STEP_LOGO_ZALMEVO_FADEIN;
			}
			else
			{
				miStep = STEP_LOGO_PYGMY_FADEIN;
			}

			// From here on, UpdateLoop or UpdateScene calls Update_Running and Render starts
			// drawing.
			miState = STATE_RUNNING;
		}
		
		public override void InputLoop()
		{
			base.InputLoop();
		}

		public override bool Render()
		{
			bool		result = false;

			// STATE_IDLE_INIT and STATE_RUNNING both draw, so frames keep being presented after
			// the sequence ends, while STATE_IDLE_LOADING draws nothing. The result is false in
			// every case, because Render_Running always returns false.
			switch (miState)
			{
			case STATE_IDLE_INIT:
				result = Render_Running();
				break;

			case STATE_IDLE_LOADING:
			break;

			case STATE_RUNNING:
				result = Render_Running();
				break;
			}
			return result;
		}

		/// <summary>
		/// Thread-style update that loops until mbStopUpdate becomes true. It checks system events
		/// on every pass and calls Update_Running only while the state is STATE_RUNNING.
		/// </summary>
		public override void UpdateLoop()
		{
			// デバッグ表示
			if(Pyg_Debug.mbDebug_ThreadText)
			{
				System.Console.WriteLine("Update() thread START.");
			}

			// メッセージ確認とUpdateスレッド処理
			while (mbStopUpdate == false)
			{
				Sce.PlayStation.Core.Environment.SystemEvents.CheckEvents();

				// 動作状況判定
				switch (miState)
				{
				// STATE_INIT only prints a debug line. In any state other than STATE_RUNNING, a
				// pass does nothing beyond the event check.
				case STATE_INIT:
					// 初期化直後の正体不明・今のところしようしない

					// デバッグ表示
					if (Pyg_Debug.mbDebug_ThreadText)
					{
						System.Console.WriteLine("Update() thread START MODE.");
					}

					break;

				case STATE_RUNNING:
					Update_Running();
					break;
				}
			}

			// デバッグ表示
			if (Pyg_Debug.mbDebug_ThreadText)
			{
				System.Console.WriteLine("Update() thread terminated.");
			}
		}

		/// <summary>
		/// Runs one pass of the same state switch as UpdateLoop, without the loop or the system
		/// event check.
		/// </summary>
		public override void UpdateScene()
		{
			// 動作状況判定
			switch(miState)
			{
			case STATE_INIT:
				// 初期化直後の正体不明・今のところしようしない

				// デバッグ表示
				if (Pyg_Debug.mbDebug_ThreadText) { 
					System.Console.WriteLine("Update() thread START MODE.");
				}
                
				break;

			case STATE_RUNNING:
				Update_Running();
				break;
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Destroy()
		{
			// ジェスチャー解除
			Pyg_TouchInput.DeregisterGestureListener(mpListener);
			mpListener = null;
			
			// バッチ解除
			if (mpQuadLogoPygmy != null)
			{
				// Each batch is removed from the batch manager and cleared only if it exists, so
				// uncreated batches are skipped. Textures are unloaded only after all five batches
				// have been handled.
				Pyg_Graphics.BatchMgr.RemoveBatch(mpQuadLogoPygmy);
				mpQuadLogoPygmy = null;
			}
			if (mpQuadLogo2Dk != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpQuadLogo2Dk);
				mpQuadLogo2Dk = null;
			}
			if (mpQuadLogoSDK != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpQuadLogoSDK);
				mpQuadLogoSDK = null;
			}
			if (mpQuadLogoPELMENIX != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpQuadLogoPELMENIX);
				mpQuadLogoPELMENIX = null;
			}
			if (mpQuadLogoZalmevo != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpQuadLogoZalmevo);
				mpQuadLogoZalmevo = null;
			}

			// テクスチャの削除
			UnloadTextures();
		}
#endregion

		/// <summary>
		/// テクスチャのロード
		/// </summary>
		private void LoadTextures()
		{
			// テクスチャ
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("Application/res/image/logo_rennerel_black.png", PixelFormat.Rgb565);
			// Textures are loaded from their full path under Application/res/image, but
			// CreateBatches and UnloadTextures refer to them by bare file name, so a renamed image
			// must change in all three methods.
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("Application/res/image/logo_shin_black.png", PixelFormat.Rgb565);
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("Application/res/image/Logo_Pygmy.png", PixelFormat.Rgb565);
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("Application/res/image/Logo_PELMENIX.png", PixelFormat.Rgba);
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("Application/res/image/Logo_Zalmevo.png", PixelFormat.Rgba);

		}
		
		/// <summary>
		/// テクスチャ削除
		/// </summary>
		protected override void UnloadTextures()
		{
			// テクスチャ削除
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("logo_rennerel_black.png");
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("logo_shin_black.png");
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("Logo_Pygmy.png");
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("Logo_PELMENIX.png");
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("Logo_Zalmevo.png");

		}

		/// <summary>
		/// バッチ作成時にシェーダーのアクセスポイントをローカルに渡す形式に変えて
		/// バッチ管理からの解放を楽にしている箇所がある
		/// </summary>
		private void CreateBatches()
		{
			
			// シェーダーなどの描画リソースにアクセスするオブジェクトを渡すと
			// バッチ管理ではなく各エンティティにバッチのアクセスポインタを渡すようになる

			// スプラッシュロゴ(RENNEREL)
			mpQuadLogo2Dk = new Pyg_QuadBatch_PTC_424();
			// Each batch gets the same four steps: it is initialised, bound to the shared shader
			// and to its texture and ID, then added to Pyg_Graphics.BatchMgr, from which Destroy
			// removes it.
			mpQuadLogo2Dk.Init(4, true);
			// The shader is fetched once here and shared by all five batches.
			Pyg_ShaderBase shaderBasic = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");
			// Lookup by bare file name, which only works after LoadTextures has run.
			int iTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("logo_rennerel_black.png");
			Texture2D texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTexID);
			mpQuadLogo2Dk.Create(shaderBasic, texture, iTexID);
			Pyg_Graphics.BatchMgr.Add(mpQuadLogo2Dk);

			// スプラッシュロゴ(SDK)
			mpQuadLogoSDK = new Pyg_QuadBatch_PTC_424();
			mpQuadLogoSDK.Init(4, true);
			iTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("logo_shin_black.png");
			texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTexID);
			mpQuadLogoSDK.Create(shaderBasic, texture, iTexID);
			Pyg_Graphics.BatchMgr.Add(mpQuadLogoSDK);


			// スプラッシュロゴ(Pygmy)
			mpQuadLogoPygmy = new Pyg_QuadBatch_PTC_424();
			mpQuadLogoPygmy.Init(4, true);
			iTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("Logo_Pygmy.png");
			texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTexID);
			mpQuadLogoPygmy.Create(shaderBasic, texture, iTexID);
			Pyg_Graphics.BatchMgr.Add(mpQuadLogoPygmy);

			// スプラッシュロゴ(PELMENIX)
			mpQuadLogoPELMENIX = new Pyg_QuadBatch_PTC_424();
			mpQuadLogoPELMENIX.Init(4, true);
			iTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("Logo_PELMENIX.png");
			texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTexID);
			mpQuadLogoPELMENIX.Create(shaderBasic, texture, iTexID);
			Pyg_Graphics.BatchMgr.Add(mpQuadLogoPELMENIX);

			// スプラッシュロゴ(Zalmevo)
			mpQuadLogoZalmevo = new Pyg_QuadBatch_PTC_424();
			mpQuadLogoZalmevo.Init(4, true);
			iTexID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("Logo_Zalmevo.png");
			texture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTexID);
			mpQuadLogoZalmevo.Create(shaderBasic, texture, iTexID);
			Pyg_Graphics.BatchMgr.Add(mpQuadLogoZalmevo);




		}

		/// <summary>
		/// エンティティ関連初期化
		/// </summary>
		private void InitEntities()
		{
		}

		/// <summary>
		/// ジェスチャー処理実行
		/// </summary>
		public void ProcessGestures()
		{
			// Update_Running calls this at the start of every update, before its step switch.
			Pyg_TouchInput.ProcessGestures();
		}

		/// <summary>
		/// ジェスチャー初期化
		/// </summary>
		public void GestureSetup()
		{
			// The listener's area is the full screen size, and only its touch-down detector is
			// enabled.
			mpListener = new Pyg_GestureListener();
			// タッチ領域範囲指定
			mpListener.Init(new Pyg_RectF(0.0f, 0.0f,
				Pyg_Graphics.mpInstance.GContext.Screen.Width, Pyg_Graphics.mpInstance.GContext.Screen.Height));
			// タッチダウン
			GestureEvent_TouchDown evnt = new GestureEvent_TouchDown(TouchDownHandler);
			// TouchDownHandler sets mfFrameCount to 60 * 5 + 1 = 301, which is above both
			// miShowTime (120) and miWaitTime (20). In a SHOW or WAIT step, the next check ends
			// the step at once. A tap during a fade takes effect at the first check of the
			// following SHOW or WAIT step.
			mpListener.RegisterDelegate(evnt);
			mpListener.EnableDetector(DetectorType.TouchDown);
			// 登録
			Pyg_TouchInput.RegisterGestureListener(mpListener);
		}

		/// <summary>
		/// タッチイベントハンドラ
		/// </summary>
		/// <param name="v2Pos"></param>
		public void TouchDownHandler(Vector2 v2Pos)
		{
			// 途中でスタートさせる
			mfFrameCount = 60 * 5 + 1;
		}



		// 描画更新部分(シーンによって異なる)
		private bool Render_Running()
		{
			// Clears colour, depth and stencil, gives every batch the same view-projection matrix
			// as its WVP uniform, renders all five batches in a fixed order and presents the
			// frame.
			bool		result = false;
			// 描画更新
			Pyg_Graphics.mpInstance.GContext.Clear(ClearMask.Color | ClearMask.Depth | ClearMask.Stencil);

			Pyg_UniformFormat_M4 uniformM4 = new Pyg_UniformFormat_M4();
			uniformM4.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;

			mpQuadLogoPygmy.SetUniformData(uniformM4);
			mpQuadLogoPygmy.RenderQuads();	
			mpQuadLogo2Dk.SetUniformData(uniformM4);
			mpQuadLogo2Dk.RenderQuads();	
			mpQuadLogoSDK.SetUniformData(uniformM4);
			mpQuadLogoSDK.RenderQuads();
			mpQuadLogoPELMENIX.SetUniformData(uniformM4);
			mpQuadLogoPELMENIX.RenderQuads();	
			mpQuadLogoZalmevo.SetUniformData(uniformM4);
			mpQuadLogoZalmevo.RenderQuads();	


			// 描画
			Pyg_Graphics.mpInstance.GContext.SwapBuffers();
			// Always false here.
			return result;
		}
		
		/// <summary>
		/// RENNERELFade
		/// </summary>
		private void Add2DKQuad()
		{
			// Four vertices of four floats each (x, y, z, w), with z at 0 and w at 1. Only x and y
			// are overwritten below.
			float[] posQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float[] uvQuad = new float[4 * 2];
			// Four RGBA colours. Alpha stays 1 and RGB is set to mfAlphaFade, so this logo fades
			// by darkening toward black rather than by transparency. For example, mfAlphaFade 0.5
			// gives vertex colour (0.5, 0.5, 0.5, 1).
			float[] colQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float left = mpRectLogo2Dk.Left;
			float top = mpRectLogo2Dk.Top;
			float right = mpRectLogo2Dk.Right;
			float bottom = mpRectLogo2Dk.Bottom;
			float uvLeft = 0;
			float uvTop = 0;
			// 959/1023 and 543/1023 (about 0.937 and 0.531) stop sampling short of the right and
			// bottom texture edges. The Pygmy, PELMENIX and Zalmevo quads use the full 0 to 1
			// range instead.
			float uvRight = 959.0f/1023.0f;
			float uvBottom = 543.0f/1023.0f;
			// 左上
			posQuad[0 + 0 * 4] = left;
			posQuad[1 + 0 * 4] = top;
			// 右上
			posQuad[0 + 1 * 4] = right;
			posQuad[1 + 1 * 4] = top;
			// 右下
			posQuad[0 + 2 * 4] = right;
			posQuad[1 + 2 * 4] = bottom;
			// 左下
			posQuad[0 + 3 * 4] = left;
			posQuad[1 + 3 * 4] = bottom;
			// 左上
			uvQuad[0 + 0 * 2] = uvLeft;
			uvQuad[1 + 0 * 2] = uvTop;
			// 右上
			uvQuad[0 + 1 * 2] = uvRight;
			uvQuad[1 + 1 * 2] = uvTop;
			// 右下
			uvQuad[0 + 2 * 2] = uvRight;
			uvQuad[1 + 2 * 2] = uvBottom;
			// 左下
			uvQuad[0 + 3 * 2] = uvLeft;
			uvQuad[1 + 3 * 2] = uvBottom;
			// 左上
			colQuad[0 + 0 * 4] = mfAlphaFade;
			colQuad[1 + 0 * 4] = mfAlphaFade;
			colQuad[2 + 0 * 4] = mfAlphaFade;
			// 右上
			colQuad[0 + 1 * 4] = mfAlphaFade;
			colQuad[1 + 1 * 4] = mfAlphaFade;
			colQuad[2 + 1 * 4] = mfAlphaFade;
			// 右下
			colQuad[0 + 2 * 4] = mfAlphaFade;
			colQuad[1 + 2 * 4] = mfAlphaFade;
			colQuad[2 + 2 * 4] = mfAlphaFade;
			// 左下
			colQuad[0 + 3 * 4] = mfAlphaFade;
			colQuad[1 + 3 * 4] = mfAlphaFade;
			colQuad[2 + 3 * 4] = mfAlphaFade;
			// バッチへ依頼
			mpQuadLogo2Dk.AddQuad(posQuad, uvQuad, colQuad);
		}
		
		/// <summary>
		/// SDKFade
		/// </summary>
		private void AddSDKQuad()
		{
			// Same layout and UV limits as Add2DKQuad, using the SDK rectangle and batch. RGB
			// carries the fade and alpha stays 1.
			float[] posQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float[] uvQuad = new float[4 * 2];
			float[] colQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float left = mpRectLogoSDK.Left;
			float top = mpRectLogoSDK.Top;
			float right = mpRectLogoSDK.Right;
			float bottom = mpRectLogoSDK.Bottom;
			float uvLeft = 0;
			float uvTop = 0;
			float uvRight = 959.0f/1023.0f;
			float uvBottom = 543.0f/1023.0f;
			// 左上
			posQuad[0 + 0 * 4] = left;
			posQuad[1 + 0 * 4] = top;
			// 右上
			posQuad[0 + 1 * 4] = right;
			posQuad[1 + 1 * 4] = top;
			// 右下
			posQuad[0 + 2 * 4] = right;
			posQuad[1 + 2 * 4] = bottom;
			// 左下
			posQuad[0 + 3 * 4] = left;
			posQuad[1 + 3 * 4] = bottom;
			// 左上
			uvQuad[0 + 0 * 2] = uvLeft;
			uvQuad[1 + 0 * 2] = uvTop;
			// 右上
			uvQuad[0 + 1 * 2] = uvRight;
			uvQuad[1 + 1 * 2] = uvTop;
			// 右下
			uvQuad[0 + 2 * 2] = uvRight;
			uvQuad[1 + 2 * 2] = uvBottom;
			// 左下
			uvQuad[0 + 3 * 2] = uvLeft;
			uvQuad[1 + 3 * 2] = uvBottom;
			// 左上
			colQuad[0 + 0 * 4] = mfAlphaFade;
			colQuad[1 + 0 * 4] = mfAlphaFade;
			colQuad[2 + 0 * 4] = mfAlphaFade;
			// 右上
			colQuad[0 + 1 * 4] = mfAlphaFade;
			colQuad[1 + 1 * 4] = mfAlphaFade;
			colQuad[2 + 1 * 4] = mfAlphaFade;
			// 右下
			colQuad[0 + 2 * 4] = mfAlphaFade;
			colQuad[1 + 2 * 4] = mfAlphaFade;
			colQuad[2 + 2 * 4] = mfAlphaFade;
			// 左下
			colQuad[0 + 3 * 4] = mfAlphaFade;
			colQuad[1 + 3 * 4] = mfAlphaFade;
			colQuad[2 + 3 * 4] = mfAlphaFade;
			// バッチへ依頼
			mpQuadLogoSDK.AddQuad(posQuad, uvQuad, colQuad);
		}

		/// <summary>
		/// AddPygmyQuad()
		/// </summary>
		private void AddPygmyQuad()
		{
			// Same vertex layout as Add2DKQuad, but the quad samples the whole texture (UV 0 to 1)
			// and the fade goes into alpha.
			float[] posQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float[] uvQuad = new float[4 * 2];
			// Starts at all zeros, and every channel is written below. RGB is set to 1 and alpha
			// to mfAlphaFade, so mfAlphaFade 0.25 gives (1, 1, 1, 0.25).
			float[] colQuad = new float[4 * 4];
			float left = mpRectLogoPygmy.Left;
			float top = mpRectLogoPygmy.Top;
			float right = mpRectLogoPygmy.Right;
			float bottom = mpRectLogoPygmy.Bottom;
			float uvLeft = 0;
			float uvTop = 0;
			float uvRight = 1.0f;
			float uvBottom = 1.0f;
			// 左上
			posQuad[0 + 0 * 4] = left;
			posQuad[1 + 0 * 4] = top;
			// 右上
			posQuad[0 + 1 * 4] = right;
			posQuad[1 + 1 * 4] = top;
			// 右下
			posQuad[0 + 2 * 4] = right;
			posQuad[1 + 2 * 4] = bottom;
			// 左下
			posQuad[0 + 3 * 4] = left;
			posQuad[1 + 3 * 4] = bottom;
			// 左上
			uvQuad[0 + 0 * 2] = uvLeft;
			uvQuad[1 + 0 * 2] = uvTop;
			// 右上
			uvQuad[0 + 1 * 2] = uvRight;
			uvQuad[1 + 1 * 2] = uvTop;
			// 右下
			uvQuad[0 + 2 * 2] = uvRight;
			uvQuad[1 + 2 * 2] = uvBottom;
			// 左下
			uvQuad[0 + 3 * 2] = uvLeft;
			uvQuad[1 + 3 * 2] = uvBottom;
			// 左上
			colQuad[0 + 0 * 4] = 1.0f;
			colQuad[1 + 0 * 4] = 1.0f;
			colQuad[2 + 0 * 4] = 1.0f;
			colQuad[3 + 0 * 4] = mfAlphaFade;
			// 右上
			colQuad[0 + 1 * 4] = 1.0f;
			colQuad[1 + 1 * 4] = 1.0f;
			colQuad[2 + 1 * 4] = 1.0f;
			colQuad[3 + 1 * 4] = mfAlphaFade;
			// 右下
			colQuad[0 + 2 * 4] = 1.0f;
			colQuad[1 + 2 * 4] = 1.0f;
			colQuad[2 + 2 * 4] = 1.0f;
			colQuad[3 + 2 * 4] = mfAlphaFade;
			// 左下
			colQuad[0 + 3 * 4] = 1.0f;
			colQuad[1 + 3 * 4] = 1.0f;
			colQuad[2 + 3 * 4] = 1.0f;
			colQuad[3 + 3 * 4] = mfAlphaFade;
			// バッチへ依頼
			mpQuadLogoPygmy.AddQuad(posQuad, uvQuad, colQuad);
		}

		/// <summary>
		/// AddPELMENIXQuad()
		/// </summary>
		private void AddPELMENIXQuad()
		{
			// Same as AddPygmyQuad, for the PELMENIX rectangle and batch.
			float[] posQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float[] uvQuad = new float[4 * 2];
			float[] colQuad = new float[4 * 4];
			float left = mpRectLogoPELMENIX.Left;
			float top = mpRectLogoPELMENIX.Top;
			float right = mpRectLogoPELMENIX.Right;
			float bottom = mpRectLogoPELMENIX.Bottom;
			float uvLeft = 0;
			float uvTop = 0;
			float uvRight = 1.0f;
			float uvBottom = 1.0f;
			// 左上
			posQuad[0 + 0 * 4] = left;
			posQuad[1 + 0 * 4] = top;
			// 右上
			posQuad[0 + 1 * 4] = right;
			posQuad[1 + 1 * 4] = top;
			// 右下
			posQuad[0 + 2 * 4] = right;
			posQuad[1 + 2 * 4] = bottom;
			// 左下
			posQuad[0 + 3 * 4] = left;
			posQuad[1 + 3 * 4] = bottom;
			// 左上
			uvQuad[0 + 0 * 2] = uvLeft;
			uvQuad[1 + 0 * 2] = uvTop;
			// 右上
			uvQuad[0 + 1 * 2] = uvRight;
			uvQuad[1 + 1 * 2] = uvTop;
			// 右下
			uvQuad[0 + 2 * 2] = uvRight;
			uvQuad[1 + 2 * 2] = uvBottom;
			// 左下
			uvQuad[0 + 3 * 2] = uvLeft;
			uvQuad[1 + 3 * 2] = uvBottom;
			// 左上
			colQuad[0 + 0 * 4] = 1.0f;
			colQuad[1 + 0 * 4] = 1.0f;
			colQuad[2 + 0 * 4] = 1.0f;
			colQuad[3 + 0 * 4] = mfAlphaFade;
			// 右上
			colQuad[0 + 1 * 4] = 1.0f;
			colQuad[1 + 1 * 4] = 1.0f;
			colQuad[2 + 1 * 4] = 1.0f;
			colQuad[3 + 1 * 4] = mfAlphaFade;
			// 右下
			colQuad[0 + 2 * 4] = 1.0f;
			colQuad[1 + 2 * 4] = 1.0f;
			colQuad[2 + 2 * 4] = 1.0f;
			colQuad[3 + 2 * 4] = mfAlphaFade;
			// 左下
			colQuad[0 + 3 * 4] = 1.0f;
			colQuad[1 + 3 * 4] = 1.0f;
			colQuad[2 + 3 * 4] = 1.0f;
			colQuad[3 + 3 * 4] = mfAlphaFade;
			// バッチへ依頼
			mpQuadLogoPELMENIX.AddQuad(posQuad, uvQuad, colQuad);
		}

		/// <summary>
		/// AddZalmevoQuad()
		/// </summary>
		private void AddZalmevoQuad()
		{
			// Same as AddPygmyQuad, for the Zalmevo rectangle and batch.
			float[] posQuad = new float[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };
			float[] uvQuad = new float[4 * 2];
			float[] colQuad = new float[4 * 4];
			float left = mpRectLogoZalmevo.Left;
			float top = mpRectLogoZalmevo.Top;
			float right = mpRectLogoZalmevo.Right;
			float bottom = mpRectLogoZalmevo.Bottom;
			float uvLeft = 0;
			float uvTop = 0;
			float uvRight = 1.0f;
			float uvBottom = 1.0f;
			// 左上
			posQuad[0 + 0 * 4] = left;
			posQuad[1 + 0 * 4] = top;
			// 右上
			posQuad[0 + 1 * 4] = right;
			posQuad[1 + 1 * 4] = top;
			// 右下
			posQuad[0 + 2 * 4] = right;
			posQuad[1 + 2 * 4] = bottom;
			// 左下
			posQuad[0 + 3 * 4] = left;
			posQuad[1 + 3 * 4] = bottom;
			// 左上
			uvQuad[0 + 0 * 2] = uvLeft;
			uvQuad[1 + 0 * 2] = uvTop;
			// 右上
			uvQuad[0 + 1 * 2] = uvRight;
			uvQuad[1 + 1 * 2] = uvTop;
			// 右下
			uvQuad[0 + 2 * 2] = uvRight;
			uvQuad[1 + 2 * 2] = uvBottom;
			// 左下
			uvQuad[0 + 3 * 2] = uvLeft;
			uvQuad[1 + 3 * 2] = uvBottom;
			// 左上
			colQuad[0 + 0 * 4] = 1.0f;
			colQuad[1 + 0 * 4] = 1.0f;
			colQuad[2 + 0 * 4] = 1.0f;
			colQuad[3 + 0 * 4] = mfAlphaFade;
			// 右上
			colQuad[0 + 1 * 4] = 1.0f;
			colQuad[1 + 1 * 4] = 1.0f;
			colQuad[2 + 1 * 4] = 1.0f;
			colQuad[3 + 1 * 4] = mfAlphaFade;
			// 右下
			colQuad[0 + 2 * 4] = 1.0f;
			colQuad[1 + 2 * 4] = 1.0f;
			colQuad[2 + 2 * 4] = 1.0f;
			colQuad[3 + 2 * 4] = mfAlphaFade;
			// 左下
			colQuad[0 + 3 * 4] = 1.0f;
			colQuad[1 + 3 * 4] = 1.0f;
			colQuad[2 + 3 * 4] = 1.0f;
			colQuad[3 + 3 * 4] = mfAlphaFade;
			// バッチへ依頼
			mpQuadLogoZalmevo.AddQuad(posQuad, uvQuad, colQuad);
		}


		/// <summary>
		/// Advances the splash by one update. FADEIN and FADEOUT steps move mfAlphaFade by mfInterp
		/// / miFadeTime, and SHOW and WAIT steps count mfFrameCount up by mfInterp. Every step
		/// queues the current logo's quad, except a WAIT step on the update it moves on, and
		/// STEP_IDLE, which queues nothing.
		/// </summary>
		private void Update_Running()
		{
			ProcessGestures();

			
			// ロゴ表示
			switch (miStep)
			{
			case STEP_LOGO_PYGMY_FADEIN:
				// (255 / miFadeTime) / 255 reduces to 1 / miFadeTime. With miFadeTime 20 and
				// mfInterp 1, the level rises by 0.05 per update and passes 1.0 after about 20
				// updates, where it is clamped.
				mfAlphaFade += ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade > 1.0f)
				{
					mfAlphaFade = 1.0f;
					miStep = STEP_LOGO_PYGMY_SHOW;
				}
				AddPygmyQuad();
				break;

			case STEP_LOGO_PYGMY_SHOW:
				AddPygmyQuad();

				// 一定時間が経過したら次へ
				if (mfFrameCount > miShowTime)
				{
					// The counter is reset here, but the increment below still runs, so the next
					// step starts with mfFrameCount equal to mfInterp rather than 0.
					mfFrameCount = 0.0f;
					miStep = STEP_LOGO_PYGMY_FADEOUT;
				}
				// The counter is advanced after the check. Starting from 0 with mfInterp 1, the
				// check sees 0, 1, 2 and so on, and first passes when it reads 121, on the 122nd
				// update of the step.
				mfFrameCount += mfInterp;
				break;

			case STEP_LOGO_PYGMY_FADEOUT:
				// Falls by the same 0.05 per update at mfInterp 1, then is clamped to 0 before the
				// WAIT step.
				mfAlphaFade -= ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade < 0.0f)
				{
					mfAlphaFade = 0.0f;
					miStep = STEP_LOGO_PYGMY_WAIT;
				}
				AddPygmyQuad();
				break;

			case STEP_LOGO_PYGMY_WAIT:
				// ちらつき対策でワンテンポ遅らせる
				if (mfFrameCount > miWaitTime)
				{
					mfFrameCount = 0.0f;
					// SDKロゴ
					miStep = STEP_LOGO_SDK_FADEIN;
				}
				else
				{
					// While waiting, the quad is still queued with mfAlphaFade at 0. On the update
					// that moves on, no quad is queued for this logo.
					AddPygmyQuad();
				}
				mfFrameCount += mfInterp;
				break;
			// SDKフェードイン
			case STEP_LOGO_SDK_FADEIN:
				mfAlphaFade += ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade > 1.0f)
				{
					mfAlphaFade = 1.0f;
					miStep = STEP_LOGO_SDK_SHOW;
				}
				AddSDKQuad();
				break;

			case STEP_LOGO_SDK_SHOW:
				AddSDKQuad();

				// 一定時間が経過したら次へ
				if (mfFrameCount > miShowTime)
				{
					mfFrameCount = 0.0f;
					miStep = STEP_LOGO_SDK_FADEOUT;
				}
				mfFrameCount += mfInterp;
				break;

			case STEP_LOGO_SDK_FADEOUT:
				mfAlphaFade -= ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade < 0.0f)
				{
					mfAlphaFade = 0.0f;
					miStep = STEP_LOGO_SDK_WAIT;
				}
				AddSDKQuad();
				break;

			case STEP_LOGO_SDK_WAIT:
				// ちらつき対策でワンテンポ遅らせる
				if (mfFrameCount > miWaitTime)
				{
					// RENNEREL comes after SDK, even though its step numbers are the lowest.
					mfFrameCount = 0.0f;
					// 2DKロゴ
					miStep = STEP_LOGO_RENNEREL_FADEIN;
				}
				else
				{
					AddSDKQuad();
				}
				mfFrameCount += mfInterp;
				break;
				// フェードイン
			case STEP_LOGO_RENNEREL_FADEIN:
				mfAlphaFade += ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade > 1.0f)
				{
					mfAlphaFade = 1.0f;
					miStep = STEP_LOGO_RENNEREL_SHOW;
				}
				Add2DKQuad();
				break;

			case STEP_LOGO_RENNEREL_SHOW:
				Add2DKQuad();

				// 一定時間が経過したら次へ
				if (mfFrameCount > miShowTime)
				{
					mfFrameCount = 0.0f;
					miStep = STEP_LOGO_RENNEREL_FADEOUT;
				}
				mfFrameCount += mfInterp;
				break;

			case STEP_LOGO_RENNEREL_FADEOUT:
				mfAlphaFade -= ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade < 0.0f)
				{
					mfAlphaFade = 0.0f;
					miStep = STEP_LOGO_RENNEREL_WAIT;
				}
				Add2DKQuad();
				break;

			case STEP_LOGO_RENNEREL_WAIT:
				// ちらつき対策でワンテンポ遅らせる
				if (mfFrameCount > miWaitTime)
				{
					// PELMENIX comes after RENNEREL.
					mfFrameCount = 0.0f;
					// AGMロゴ
					miStep = STEP_LOGO_PELMENIX_FADEIN;
				}
				else
				{
					Add2DKQuad();
				}
				mfFrameCount += mfInterp;
				break;
			// AGMフェードイン
			case STEP_LOGO_PELMENIX_FADEIN:
				mfAlphaFade += ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade > 1.0f)
				{
					mfAlphaFade = 1.0f;
					miStep = STEP_LOGO_PELMENIX_SHOW;
				}
				AddPELMENIXQuad();
				break;

			case STEP_LOGO_PELMENIX_SHOW:
				AddPELMENIXQuad();

				// 一定時間が経過したら次へ
				if (mfFrameCount > miShowTime)
				{
					mfFrameCount = 0.0f;
					miStep = STEP_LOGO_PELMENIX_FADEOUT;
				}
				mfFrameCount += mfInterp;
				break;

			case STEP_LOGO_PELMENIX_FADEOUT:
				mfAlphaFade -= ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade < 0.0f)
				{
					mfAlphaFade = 0.0f;
					miStep = STEP_LOGO_PELMENIX_WAIT;
				}
				AddPELMENIXQuad();
				break;

			case STEP_LOGO_PELMENIX_WAIT:
				// ちらつき対策でワンテンポ遅らせる
				if (mfFrameCount > miWaitTime)
				{
					// ZALMEVO is the last logo in the sequence.
					mfFrameCount = 0.0f;
					// Zalmevoロゴ
					miStep = STEP_LOGO_ZALMEVO_FADEIN;
				}
				else
				{
					AddPELMENIXQuad();
				}
				mfFrameCount += mfInterp;
				break;
			// Zalmevoフェードイン
			case STEP_LOGO_ZALMEVO_FADEIN:
				mfAlphaFade += ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade > 1.0f)
				{
					mfAlphaFade = 1.0f;
					miStep = STEP_LOGO_ZALMEVO_SHOW;
				}
				AddZalmevoQuad();
				break;

			case STEP_LOGO_ZALMEVO_SHOW:
				AddZalmevoQuad();

				// 一定時間が経過したら次へ
				if (mfFrameCount > miShowTime)
				{
					mfFrameCount = 0.0f;
					miStep = STEP_LOGO_ZALMEVO_FADEOUT;
				}
				mfFrameCount += mfInterp;
				break;

			case STEP_LOGO_ZALMEVO_FADEOUT:
				mfAlphaFade -= ((float)255 / miFadeTime) / 255.0f * mfInterp;
				if (mfAlphaFade < 0.0f)
				{
					mfAlphaFade = 0.0f;
					miStep = STEP_LOGO_ZALMEVO_WAIT;
				}
				AddZalmevoQuad();
				break;

			case STEP_LOGO_ZALMEVO_WAIT:
				// 一定時間が経過したらタイトルに移動
				// ちらつき対策でワンテンポ遅らせる
				if (mfFrameCount > miWaitTime)
				{
					// When mbDebug_SplashLoop is set, the sequence restarts from Pygmy with
					// mfAlphaFade already back at 0 from the fade-out.
					if (mbDebug_SplashLoop)
					{
						// ループに戻る
						mfFrameCount = 0.0f;
						miStep = STEP_LOGO_PYGMY_FADEIN;
					}
					else
					{
						// スプラッシュループを解除した
						// 音楽ボリュームを上げる
						Pyg_SoundManager.mpInstance.Volume = 1.0f;
						mfFrameCount = 0.0f;
						miStep = STEP_IDLE;
						// When looping is off, the music volume is set to full, the step machine
						// parks at STEP_IDLE, and CUtil.TITLE is left in miNextScene.
						// STATE_IDLE_INIT keeps Render drawing but stops Update_Running from being
						// called.
						miNextScene = CUtil.TITLE;
						miState = STATE_IDLE_INIT;
					}
				}
				else
				{
					AddZalmevoQuad();
				}
				mfFrameCount += mfInterp;
				break;
			}
			// These three CleanUp calls run at the end of every update, whatever the step,
			// including STEP_IDLE.
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
		}
	}
}
