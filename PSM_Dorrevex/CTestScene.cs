/*
 * Runs a test scene that loads two sprite sheets, scatters randomly animated entities, and lets
 * touch gestures pan and zoom the camera. Loading runs the setup steps in a fixed order, raises
 * miLoadPercent, and then sets miState so that UpdateLoop or UpdateScene start calling
 * Update_Running and Render starts drawing. Each update processes queued gestures, which fire the
 * handlers registered in GestureSetup. The drag and pinch handlers change the camera under
 * mpoInputMutex, the same lock Render_Running takes to read the view rect. Destroy deregisters the
 * listener and then releases the sprites and textures.
 */
using System;

using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;

using PSM_Dorrevex;


namespace PSM_Dorrevex
{
	public class CTestScene : CDorrevex_SceneBase
	{
		/// <summary>
		/// Local aliases for the base-class state codes, so that the switch statements below can
		/// use them as case labels.
		/// </summary>
		const int siLOADING = STATE_LOADING;
		const int siRUNNING = STATE_RUNNING;

		public CTestGamou[]			mpGamouTan;
		public Pyg_GestureListener	mpListener;

		public CTestScene()
		{
		}
		
//---------------------------------------CDorrevex_SceneBase Interface functions-------------------------
		public override void Initialize()
		{
			InitCamera();
			InitMatrices();
			
			Pyg_Graphics.mpInstance.GContext.SetClearColor( 0.0f, 0.0f, 0.0f, 0.0f );
			// The same code that Loading sets first, so a frame before loading ends takes no
			// running branch.
			miState				= 3;
		}

		public override void Loading()
		{
			miState			= 3;
			miLoadPercent	= 0;

			// Textures are loaded before CreateSprites because each sprite is created from a
			// texture file name that has already been loaded.
			GestureSetup();
			LoadTextures();

			miLoadPercent	= 50;
			LoadShaders();

			miLoadPercent	= 60;
			CreateBatches();

			miLoadPercent	= 70;
			CreateSprites();
			
			miLoadPercent	= 80;
			InitEntities();
			
			miLoadPercent	= 100;
			// Only after every step has run does the state move on, so update and render never see
			// half-built sprites or entities.
			miState			= 100;
		}
		
		//マルチスレッド環境でのUpdate-Render動機を行うためのメソッド
		public override void UpdateLoop()
		{
			// Events are still pumped while loading, so the loop keeps spinning without doing
			// scene work until miState changes or mbStopUpdate is set.
			while( mbStopUpdate == false )
			{
				SystemEvents.CheckEvents();
				
				
				switch( miState )
				{
					case	siLOADING:
						break;
					case	siRUNNING:
						Update_Running();
						break;
				}
			}
			if( Pyg_Debug.mbDebug_ThreadText == true )
				Console.WriteLine( "Update() thread terminated." );
		}
		
		//マルチスレッド環境でない時に呼ばれるUpdate
		public override void UpdateScene()
		{
			switch( miState )
			{
				case	siRUNNING:
					Update_Running();
					break;
				case	siLOADING:
					break;
			};
		}
		
		//戻り値はInputの解析を行うか
		public override bool Render()
		{
			// Any state other than running renders nothing and returns false.
			bool	result = false;
			switch( miState )
			{
				case	siRUNNING:
					result	= Render_Running();
					break;
			};
			
			return	result;
		}
//---------------------------------------CDorrevex_SceneBase Interface functions fin-------------------------

		public override void Destroy()
		{
			// The listener is removed first so no gesture handler can touch the camera or sprites
			// while they are being released.
			Pyg_TouchInput.DeregisterGestureListener( mpListener );
			Pyg_Graphics.mpInstance.mpSpriteMgr.RemoveAll();
			UnloadTextures();
		}
		
		public void CreateGamous()
		{
			int	NUM_GAMOU	= CTestGamou.miNumGamou;
			mpGamouTan	= new CTestGamou[NUM_GAMOU];
			Random	r		= new Random();
			for( int i = 0;i < NUM_GAMOU;i ++ )
			{
				// Next uses an exclusive upper bound, so anim is 0..12, x is 0..671 and y is
				// 0..471, and pAnimTables needs at least 13 entries.
				int		anim	= r.Next( 0, 13 );
				float	x		= r.Next( 0, 672 );
				float	y		= r.Next( 0, 472 );
				mpGamouTan[i]			= new CTestGamou();
				mpGamouTan[i].mPos		= new Vector2( x, y );
				mpGamouTan[i].mpAnimState.mpCurAnim	= CTestGamou.pAnimTables[anim];
			}
		}

		private void CreateSprites()
		{
			int	NUM_GAMOU	= CTestGamou.miNumGamou;
			{
				// Each sprite is registered under the same file name that UnloadTextures later
				// removes.
				Pyg_TileSprite	gamou	= new Pyg_TileSprite();
				gamou.Create( "gamou01a.png", "PygShaderTileSprite.cgx", NUM_GAMOU );
				// The first sheet gets two regions and the second sheet gets one, all cut into 128
				// by 128 tiles.
				gamou.CreateRegion( new Pyg_RectF( 0, 0, 768, 768 ), 128, 128, 12, null, null );
				gamou.CreateRegion( new Pyg_RectF( 0, 768, 128, 896 ), 128, 128, 12, null, null );
				Pyg_Graphics.mpInstance.mpSpriteMgr.Add( "gamou01a.png", gamou );
			}
			
			{
				Pyg_TileSprite	gamou	= new Pyg_TileSprite();
				gamou.Create( "gamou01b.png", "PygShaderTileSprite.cgx", NUM_GAMOU );
				gamou.CreateRegion( new Pyg_RectF( 0, 0, 768, 1024 ), 128, 128, 12, null, null );
				Pyg_Graphics.mpInstance.mpSpriteMgr.Add( "gamou01b.png", gamou );
			}
		}
		
		
		private void LoadShaders()
		{
		}

		private void InitEntities()
		{
			CTestGamou.Init();
			CTestZusi.Init();
			// Runs after both Init calls, because it reads miNumGamou and pAnimTables.
			CreateGamous();
		}

		private void LoadTextures()
		{
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture( "Application/res/image/gamou01a.png", PixelFormat.Rgba );
			Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture( "Application/res/image/gamou01b.png", PixelFormat.Rgba );
		}
		protected override void UnloadTextures()
		{
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture( "gamou01a.png" );
			Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture( "gamou01b.png" );
		}

		private void CreateBatches()
		{
		}

		public void TouchDownHandler( Vector2 v2Pos )
		{
			Console.WriteLine( "TouchDown" );
		}

		public void TouchUpHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "TouchUp" );
		}

		public void DragStartHandler( Vector2 v2 )
		{
			Console.WriteLine( "DragStart" );
		}

		public void DragEndHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "DragEnd" );
		}

		public void LongStartHandler( Vector2 v2 )
		{
			Console.WriteLine( "LongStart" );
		}

		public void LongMoveHandler( Vector2 v2 )
		{
			Console.WriteLine( "LongMove" );
		}

		public void LongEndHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "LongEnd" );
		}

		/// <summary>
		/// Static fields, so the pinch state is shared by every instance of the scene.
		/// </summary>
		static Vector2		v2PinchA;
		static Vector2		v2PinchB;
		static Vector2		v2PinchMP;
		public void PinchStartHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "PinchStart" );
			v2PinchA	= v2a;
			v2PinchB	= v2b;
			// The midpoint is taken only at pinch start, so every later zoom step is anchored
			// there.
			v2PinchMP	= new Vector2( ( v2a.X + v2b.X ) / 2.0f, ( v2a.Y + v2b.Y ) / 2.0f );
		}

		public void PinchMoveHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "PinchMove" );
			
			float	fOldDist	= Vector2.Distance( v2PinchA, v2PinchB );
			float	fNewDist	= Vector2.Distance( v2a, v2b );
			float	fDist		= 0.0f;
			// Fingers spreading gives -1 and fingers closing gives +1; this sign is applied to the
			// zoom amount.
			if( fNewDist > fOldDist )
				fDist	= -1.0f;
			else
				fDist	= 1.0f;
			
			float	fDist1		= Vector2.Distance( v2a, v2PinchA );
			float	fDist2		= Vector2.Distance( v2b, v2PinchB );
			// The average distance each finger moved since the last event; if both moved 50, the
			// amount is 50 / 250 = 0.2, sent as -0.2 when spreading.
			float	fZoomVal	= (fDist1 + fDist2 ) / 2;
			
			lock( mpoInputMutex )
			{
				Pyg_RectF	r;
				mpCamera.GetViewRect( out r );
				
				Vector2		v2Tmp	= new Vector2( 0.0f, 0.0f );
				// Maps the screen midpoint into the current view; with x 480 on a 960-wide screen
				// and a view 2000 wide starting at 100, the result is 0.5 * 2000 + 100 = 1100.
				v2Tmp.X		= v2PinchMP.X / Pyg_Graphics.mpInstance.GContext.Screen.Width * r.Width + r.Left;
				v2Tmp.Y		= v2PinchMP.Y / Pyg_Graphics.mpInstance.GContext.Screen.Height * r.Height + r.Top;
				mpCamera.ZoomTo( v2Tmp, fZoomVal / 250.0f * fDist );
			}
			// Storing the new positions makes the next move event measure only its own change, not
			// the total since the pinch began.
			v2PinchA	= v2a;
			v2PinchB	= v2b;
		}

		public void PinchEndHandler( Vector2 v2a, Vector2 v2b )
		{
			Console.WriteLine( "PinchEnd" );
		}

		public void DragMoveHandler( Vector2 v2Delta )
		{
			Console.WriteLine( "DragMove" );
			// Translation happens under the input lock because Render_Running reads the camera
			// view under the same lock.
			lock( mpoInputMutex )
				mpCamera.Translate( v2Delta );
		}

		public void GestureSetup()
		{
			mpListener	= new Pyg_GestureListener();
			mpListener.Init( new Pyg_RectF( 0, 0, Pyg_Graphics.mpInstance.GContext.Screen.Width, Pyg_Graphics.mpInstance.GContext.Screen.Height ) );
			GestureEvent_TouchDown	TDEvent			= new GestureEvent_TouchDown( TouchDownHandler );
			GestureEvent_TouchUp	TUEvent			= new GestureEvent_TouchUp( TouchUpHandler );
			GestureEvent_DragStart	DSEvent			= new GestureEvent_DragStart( DragStartHandler );
			GestureEvent_DragMove	DMEvent			= new GestureEvent_DragMove( DragMoveHandler );
			GestureEvent_DragEnd	DEEvent			= new GestureEvent_DragEnd( DragEndHandler );
			GestureEvent_LongPStart	LPSEvent		= new GestureEvent_LongPStart( LongStartHandler );
			GestureEvent_LongPMove	LPMEvent		= new GestureEvent_LongPMove( LongMoveHandler );
			GestureEvent_LongPEnd	LPEEvent		= new GestureEvent_LongPEnd( LongEndHandler );
			GestureEvent_PinchStart	PSEvent			= new GestureEvent_PinchStart( PinchStartHandler );
			GestureEvent_PinchMove	PMEvent			= new GestureEvent_PinchMove( PinchMoveHandler );
			GestureEvent_PinchEnd	PEEvent			= new GestureEvent_PinchEnd( PinchEndHandler );
			mpListener.RegisterDelegate( TDEvent );
			mpListener.RegisterDelegate( TUEvent );
			mpListener.RegisterDelegate( DSEvent );
			mpListener.RegisterDelegate( DMEvent );
			mpListener.RegisterDelegate( DEEvent );
			mpListener.RegisterDelegate( LPSEvent );
			mpListener.RegisterDelegate( LPMEvent );
			mpListener.RegisterDelegate( LPEEvent );
			mpListener.RegisterDelegate( PSEvent );
			mpListener.RegisterDelegate( PMEvent );
			mpListener.RegisterDelegate( PEEvent );
			// Handlers are registered for every event, but only these four detectors are switched
			// on.
			mpListener.EnableDetector( DetectorType.TOUCH_DOWN );
			mpListener.EnableDetector( DetectorType.DRAG );
			mpListener.EnableDetector( DetectorType.LONG_PRESS );
			mpListener.EnableDetector( DetectorType.PINCH );
			Pyg_TouchInput.RegisterGestureListener( mpListener );
		}
		public void ProcessTouch()
		{
			Pyg_TouchInput.ProcessGestures();
		}
		private bool Render_Running()
		{
			Pyg_Graphics.mpInstance.GContext.Clear( ClearMask.Color | ClearMask.Depth | ClearMask.Stencil );
			Pyg_RectF	rect;
			lock( mpoInputMutex )
				 mpCamera.GetViewRect( out rect );
			// The projection is rebuilt every frame from the camera, so pans and zooms from
			// gestures show up on the next render.
			Matrix4	v4Projection = new Matrix4();
			mpCamera.CalcOrthoPerspective( ref v4Projection );
			Pyg_Graphics.mpInstance.SetProjectionMatrix( ref v4Projection );
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.DrawAll();
			Pyg_Text.RenderAll();
			
			Pyg_Graphics.mpInstance.GContext.SwapBuffers();
			
			// Always false, so this scene never asks the caller to analyze input after rendering.
			return	false;
		}

		public void GamouTest( float fTime )
		{
			// Only the first half of the array is advanced each update.
			int	NUM_GAMOU	= CTestGamou.miNumGamou / 2;
			for( int i = 0;i < NUM_GAMOU;i ++ )
			{
				mpGamouTan[i].Update( fTime ); 
			}
		}

		static	int		iNumber	= 0;
		public void Update_Running()
		{
			if( Pyg_Debug.mbDebug_ThreadText == true )
				Console.WriteLine( "----- UPDATE START -----" );
			
			ProcessTouch();
			GamouTest( 0.005f );
			
			Random	r	= new Random();
			// Picks a row from 0 to 11; for 3 the text is drawn at y 148, ends in "3", and iNumber
			// then becomes 4.
			iNumber = r.Next( 0, 12 );
			Pyg_Text.DrawStaticText( 100, 100 + iNumber * 16, 16, "TestStaticText\nTestStaticText" + iNumber++, 1.0f );
			if( iNumber > 5 )
				iNumber = 0;
			
			// Clean-up runs after this update's work has been queued, once per running update.
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();

			if( Pyg_Debug.mbDebug_ThreadText == true )
				Console.WriteLine( "----- UPDATE FINISH -----" );
			
			// Called last, after every step of this update has finished.
			WorkProduced();
		}
	};
}
