/*
 * Shows a 5 by 10 grid of animal buttons, marking those locked in the save data, with a text box
 * that shows the description and data of the selected animal. Loading loads the textures, reads
 * the unlock table, builds the quad batches and then the buttons, and only then leaves the idle
 * state. Each running update moves the fade in mfAlphaFade, re-adds the background quads and, once
 * fully faded in, updates the buttons and queues the text. Render draws the batches that the
 * update filled. The back button starts the fade-out, and at its end miState becomes
 * STEP_BOOK_WAIT: updates stop and rendering continues.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CBookScene : CDorrevex_SceneBase
	{
		/// <summary>
		/// These values drive miStep (fade in, wait, fade out). STEP_BOOK_FADEOUT and
		/// STEP_BOOK_WAIT are also stored in miState, where FADEOUT means loading is not done and
		/// WAIT means finished, with updates stopped but rendering kept.
		/// </summary>
		private const int STEP_BOOK_FADEIN = 1;
		private const int STEP_BOOK_WAIT = 2;
		private const int STEP_BOOK_FADEOUT = 3;
		
		/// <summary>
		/// The number of updates a full fade takes; each update moves mfAlphaFade by 255/20/255 =
		/// 0.05.
		/// </summary>
		int miFadeTime = 20;
		/// <summary>
		/// 50 = NUM_ROWS * NUM_COLS. The button array, every loop and the batch sizes assume the
		/// grid fills it exactly.
		/// </summary>
		private const int NUM_BOOK_BUTTONS = 50;
		private const int NUM_ROWS = 5;
		private const int NUM_COLS = 10;
		
		/// <summary>
		/// CreateButtons replaces these defaults with gaps that spread the grid across mpBounds.
		/// </summary>
		float mfSpacingHorzPx = 2f;
		float mfSpacingVertPx = 2f;
		string mstrAnimalDesc;
		string mstrAnimalData;
		
		private CGUI_AnimalButton[] mpBtnAnimals;
		private CGUI_Button mpBtnBack;

		private Pyg_QuadBatch_PTC_424 mpBGBatch;
		private Pyg_QuadBatch_PTC_424 mpButtonSharedBatch;
		private Pyg_QuadBatch_PTC_424 mpAnimalsSharedBatch;
		
		/// <summary>
		/// The screen region holding the grid, from 12% to 88% across and from 12% to 70% down once
		/// converted to pixels.
		/// </summary>
		private Pyg_RectF mpBounds;
		/// <summary>
		/// The texel rectangle of the text box art; mpTextBoxPos swaps its width and height because
		/// the art is drawn turned a quarter turn.
		/// </summary>
		private Pyg_RectF mpTextBoxTexture;
		private Pyg_RectF mpTextBoxPos;
		
		/// <summary>
		/// Starts at 0, so the background, title and text box fade in from transparent.
		/// </summary>
		private float mfAlphaFade;
		
		public override void Initialize ()
		{
			InitCamera();
			InitMatrices();
			
			Pyg_Graphics.mpInstance.GContext.SetClearColor(0, 0, 0, 0);
			// With depth testing off, overlapping quads resolve by the order they are drawn, not
			// by their z.
			Pyg_Graphics.mpInstance.GContext.Disable(EnableMode.DepthTest);
			
			// set default text color to black
			Pyg_Text.SetTextColor(0,0,0);
			
			// Keeps UpdateLoop idle until Loading has finished.
			miState = STEP_BOOK_FADEOUT;
		}
		
		public override void Loading ()
		{
			miState = STEP_BOOK_FADEOUT;
			miLoadPercent = 0;
			LoadTextures();
			
			miLoadPercent = NUM_BOOK_BUTTONS;
			// False means the unlock data could not be read; the buttons are still built before
			// that case is handled below.
			bool bSucceededDecrypting = CSaveData.LoadUnlockedSpecies();
			
			// CreateBatches looks up the textures loaded above, and CreateButtons needs both the
			// batches and the unlock table, so this order is required.
			CreateBatches();
			miLoadPercent = 70;
			
			CreateButtons();
	        miLoadPercent = 100;
			
			Pyg_TouchInput.RegisterEmptyTouchUpDelegate(EmptyTouch_Up);
			Pyg_TouchInput.EnableEmptyTouchHandling();

			if( bSucceededDecrypting ) {
				miStep = STEP_BOOK_FADEIN;
				miState = STATE_RUNNING;	
			} else {
				// On unreadable save data the scene goes straight to the finished state with the
				// error scene as the next scene, skipping the fade-in.
				CErrorScene.ErrorType = DorrevexError.ERROR_DATA_CORRUPT;
				miNextScene = CUtil.ERROR;
				miState = STEP_BOOK_WAIT;
			}
		}
		
		public override void InputLoop ()
		{
		    base.InputLoop();
		}
		
		public override bool Render ()
		{
			bool bShouldSwapBuffers = false;
			
			// Only the finished and running states draw; during loading nothing is cleared or
			// swapped.
			switch(miState)
			{
			case STEP_BOOK_WAIT:
				bShouldSwapBuffers = Render_Running();
				break;
			case STATE_RUNNING:
				bShouldSwapBuffers = Render_Running();
				break;
			}
			
			return bShouldSwapBuffers;
		}

		public override void UpdateLoop ()
		{
			// Loops until mbStopUpdate is set, pumping system events on every pass.
			while(!mbStopUpdate)
			{	
				SystemEvents.CheckEvents();
				
				switch(miState)
				{
				case STEP_BOOK_FADEOUT:
					// waiting for render thread
					break;
					
				// Only the running state advances the scene; once miState becomes STEP_BOOK_WAIT
				// this loop keeps spinning without updating.
				case STATE_RUNNING:
					Update_Running();
					break;
				}
			}
			
			if(Pyg_Debug.mbDebug_ThreadText)
	    		Console.WriteLine("Update() thread terminated.");
		}
		
		/// <summary>
		/// The same state dispatch as UpdateLoop, done once per call and without the event pump.
		/// </summary>
		public override void UpdateScene ()
		{
			switch (miState) 
			{
			case STATE_RUNNING:
				Update_Running ();
				break;
				
			case STEP_BOOK_FADEOUT:
				break;
			}
		}
		
		public override void Destroy ()
		{
			// Empty-touch callbacks are switched off before the buttons they touch are destroyed.
			Pyg_TouchInput.DisableEmptyTouchHandling();
			Pyg_TouchInput.DeregisterAllEmptyTouchDelegates();
				
			if(mpBtnAnimals != null)
				foreach(CGUI_AnimalButton btn in mpBtnAnimals)
					btn.Destroy();
			mpBtnAnimals = null;

			if(mpBtnBack != null) mpBtnBack.Destroy();
			mpBtnBack = null;
				
			if(mpBGBatch != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpBGBatch);
				mpBGBatch = null;
			}
			
			if(mpButtonSharedBatch != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpButtonSharedBatch);
				mpButtonSharedBatch = null;
			}
			
			if(mpAnimalsSharedBatch != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpAnimalsSharedBatch);
				mpAnimalsSharedBatch = null;
			}
			
			UnloadTextures();
		}
		
		private void LoadTextures()
		{
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/Combined1/book.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/Combined1/book2.png", PixelFormat.Rgba4444);
		}
		
		protected override void UnloadTextures()
		{	
			// Textures are removed by file name although they were loaded by full path;
			// CreateBatches looks them up by the same file names.
			Pyg_Graphics.TextureMgr.RemoveTexture("book.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("book2.png");
		}
		
		private void CalcBounds()
		{	
		}
		
		private void CreateBatches()
		{
			Pyg_ShaderBase shader = null;
			Texture2D texture = null;
			int texID = -1;
			
			// book
			mpBGBatch = new Pyg_QuadBatch_PTC_424();
			
			shader = Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
			texture = Pyg_Graphics.TextureMgr.GetTexture("book.png");
			texID = Pyg_Graphics.TextureMgr.GetTextureID("book.png");
			
			// Holds 12; each update adds three quads to this batch (background, title and text
			// box).
			mpBGBatch.Init(12);
			mpBGBatch.Create(shader, texture, texID);
			Pyg_Graphics.BatchMgr.Add(mpBGBatch);
			
			
			// creature buttons
			mpButtonSharedBatch = new Pyg_QuadBatch_PTC_424();
			
			texture = Pyg_Graphics.TextureMgr.GetTexture("book.png");
			texID = Pyg_Graphics.TextureMgr.GetTextureID("book.png");
			
			// 50*4*2 = 400 for the button frames, twice the 50*4 = 200 given to the animal images
			// below.
			mpButtonSharedBatch.Init(NUM_BOOK_BUTTONS*4*2);
			mpButtonSharedBatch.Create(shader, texture, texID);
			Pyg_Graphics.BatchMgr.Add(mpButtonSharedBatch);
			
			
			// creatures on the buttons
			mpAnimalsSharedBatch = new Pyg_QuadBatch_PTC_424();
			
			texture = Pyg_Graphics.TextureMgr.GetTexture("book2.png");
			texID = Pyg_Graphics.TextureMgr.GetTextureID("book2.png");
			
			mpAnimalsSharedBatch.Init(NUM_BOOK_BUTTONS*4);
			mpAnimalsSharedBatch.Create(shader, texture, texID);
			Pyg_Graphics.BatchMgr.Add(mpAnimalsSharedBatch);
		}
		
		private void CreateButtons()
		{
			Pyg_RectF listenRect = null, posRect = null;
			
			mpBounds = new Pyg_RectF(.12f,.12f,.88f,.7f);
			mpBounds.ConvertRelativeToPixel();
			
			mpTextBoxTexture = new Pyg_RectF(802, 129, 925, 793);
			// Centred horizontally, with its bottom edge at 96% of the screen height. For example,
			// a 960x544 screen with a 123x664 texel box gives left = 480 - 332 = 148 and top =
			// 522.24 - 123 = 399.24.
			mpTextBoxPos = new Pyg_RectF(	Pyg_Graphics.mpInstance.GContext.Screen.Width/2 - mpTextBoxTexture.Height/2, 
											Pyg_Graphics.mpInstance.GContext.Screen.Height*0.96f - mpTextBoxTexture.Width,
											new Vector2(mpTextBoxTexture.Height, mpTextBoxTexture.Width) );
			
			float fButtonWidth = 54f;
			float fButtonHeight = 72f;
			
			// starting at bottom left corner
			float fStartX = 0;
			// listenRect steps through 54x72 cells placed 68 px apart across and 75 px apart down
			// from (0,601). For example, row 1, column 2 gives (136,676,190,748).
			float fStartY = 601;
			
			// Eleven equal gaps around ten columns. These give only the first posRect values, and
			// the layout pass below moves every button.
			float fHorzSpacing = (mpBounds.Width - fButtonWidth*NUM_COLS)/(NUM_COLS+1f);
			float fVertSpacing = (mpBounds.Height - fButtonHeight*NUM_ROWS)/(NUM_ROWS+1f);
			
			mpBtnAnimals = new CGUI_AnimalButton[NUM_BOOK_BUTTONS];
			for(int iRow=0; iRow < NUM_ROWS; iRow++)
			{
				for(int iCol=0; iCol < NUM_COLS; iCol++)
				{
					listenRect = new Pyg_RectF(fStartX,fStartY,fStartX+fButtonWidth,fStartY+fButtonHeight);
					float fX1 = mpBounds.Left + fHorzSpacing + (fHorzSpacing+listenRect.Width)*iCol,
						  fY1 = mpBounds.Top + fVertSpacing + (fVertSpacing+listenRect.Height)*iRow,
						  fX2 = fX1+fButtonWidth,
						  fY2 = fY1+fButtonHeight;
					posRect = new Pyg_RectF(fX1,fY1,fX2,fY2);
					
					mpBtnAnimals[iRow*NUM_COLS+iCol] = new CGUI_AnimalButton();
					mpBtnAnimals[iRow*NUM_COLS+iCol].Create(mpButtonSharedBatch, mpAnimalsSharedBatch, listenRect, listenRect, posRect);
					mpBtnAnimals[iRow*NUM_COLS+iCol].SetZDepth( 0.7f );
					
					// miUnlockedAshu uses the same row-major index as the button array.
					if(CSaveData.miUnlockedAshu[iRow*NUM_COLS+iCol] == CSaveData.UNLOCK_STATUS_LOCKED)
						mpBtnAnimals[iRow*NUM_COLS+iCol].mbLocked = true;
					
					fStartX += (68);
				}
				fStartX = 0;
				fStartY += 75;
			}
			
			// The minimum gap is 2% of the bounds in each direction.
			float fHorzSpacingMinPx = mfSpacingHorzPx = mpBounds.Width*0.02f;
			float fVertSpacingMinPx = mfSpacingVertPx = mpBounds.Height*0.02f;
			
			float fTotalHorzSpacingMinPx = (NUM_COLS+1)*mfSpacingHorzPx;
			float fTotalVertSpacingMinPx = (NUM_ROWS+1)*mfSpacingVertPx;
			
			// compute total width of buttons including horizontal spacing
			float fTotalButtonWidth = NUM_COLS*fButtonWidth;
			float fTotalButtonHeight = NUM_ROWS*fButtonHeight;
			
			float fTotalButtonPlusHorzSpacingMinWidth = fTotalButtonWidth + fTotalHorzSpacingMinPx;
			float fTotalButtonPlusVertSpacingMinHeight = fTotalButtonHeight + fTotalVertSpacingMinPx;
			
			// does it exceed the width of the bounding region?
			if(fTotalButtonPlusHorzSpacingMinWidth > mpBounds.Width)
			{	
				// we need to shrink the button widths
				float fTotalButtonMinWidth = mpBounds.Width - fTotalHorzSpacingMinPx;
				float fNewMinButtonWidth = fTotalButtonMinWidth/NUM_COLS;
				float fNewButtonWidthScale = fNewMinButtonWidth/(fButtonWidth);
				
				for(int i=0; i < NUM_BOOK_BUTTONS; i++)
				{
					mpBtnAnimals[i].mpPosRect.Width = fNewMinButtonWidth;
					mpBtnAnimals[i].mpPosRect.Height *= fNewButtonWidthScale;
				}
				
				fTotalButtonWidth = NUM_COLS*mpBtnAnimals[0].mpPosRect.Width;
				fTotalButtonHeight = NUM_ROWS*mpBtnAnimals[0].mpPosRect.Height;
				
				mfSpacingVertPx = System.Math.Max(fVertSpacingMinPx, (mpBounds.Height-fTotalButtonHeight)/NUM_ROWS);
				fTotalVertSpacingMinPx = (NUM_ROWS+1)*mfSpacingVertPx;
				
				fTotalButtonPlusHorzSpacingMinWidth = fTotalButtonWidth + fTotalHorzSpacingMinPx;
				fTotalButtonPlusVertSpacingMinHeight = fTotalButtonHeight + fTotalVertSpacingMinPx;
			}
			
			// Runs after the width pass, so it can shrink the buttons again; the width is scaled
			// by the same factor to keep the aspect ratio.
			if(fTotalButtonPlusVertSpacingMinHeight > mpBounds.Height)
			{
				// we need to shrink the button heights
				float fTotalButtonMinHeight = mpBounds.Height - fTotalVertSpacingMinPx;
				float fNewMinButtonHeight = fTotalButtonMinHeight/NUM_ROWS;
				float fNewButtonHeightScale = fNewMinButtonHeight/(mpBtnAnimals[0].mpPosRect.Height);
				
				for(int i=0; i < NUM_BOOK_BUTTONS; i++)
				{
					mpBtnAnimals[i].mpPosRect.Width *= fNewButtonHeightScale;
					mpBtnAnimals[i].mpPosRect.Height = fNewMinButtonHeight;
				}
				
				fTotalButtonWidth = NUM_COLS*mpBtnAnimals[0].mpPosRect.Width;
				fTotalButtonHeight = NUM_ROWS*mpBtnAnimals[0].mpPosRect.Height;
				
				mfSpacingHorzPx = System.Math.Max(fHorzSpacingMinPx, (mpBounds.Width-fTotalButtonWidth)/NUM_COLS);
				fTotalHorzSpacingMinPx = (NUM_COLS+1)*mfSpacingHorzPx;
				
				fTotalButtonPlusHorzSpacingMinWidth = fTotalButtonWidth + fTotalHorzSpacingMinPx;
				fTotalButtonPlusVertSpacingMinHeight = fTotalButtonHeight + fTotalVertSpacingMinPx;
			}
			
			// space 'em horizontally and vertically
			mfSpacingHorzPx = (mpBounds.Width-fTotalButtonWidth)/NUM_COLS;
			fTotalHorzSpacingMinPx = (NUM_COLS+1)*mfSpacingHorzPx;
			
			mfSpacingVertPx = (mpBounds.Height-fTotalButtonHeight)/NUM_ROWS;
			fTotalVertSpacingMinPx = (NUM_ROWS+1)*mfSpacingVertPx;
			
			float fStartVertX = mfSpacingVertPx;
			for(int iRow=0; iRow < NUM_ROWS; iRow++)
			{
				float fStartHorzX = mfSpacingHorzPx;
				
				for(int iCol=0; iCol < NUM_COLS; iCol++)
				{
					int iArrIdx = iCol + iRow*NUM_COLS;
					
					mpBtnAnimals[iArrIdx].mpPosRect.Left = fStartHorzX + mpBounds.Left;
					mpBtnAnimals[iArrIdx].mpPosRect.Top = fStartVertX + mpBounds.Top;
					// The touch area follows the final drawn rect, replacing the rect given to
					// Create.
					mpBtnAnimals[iArrIdx].ListenRect = mpBtnAnimals[iArrIdx].mpPosRect;
					
					fStartHorzX += mpBtnAnimals[iArrIdx].mpPosRect.Width + mfSpacingHorzPx;
				}
				
				// Button 0's height serves every row because the resize passes give all buttons
				// the same size.
				fStartVertX += mpBtnAnimals[0].mpPosRect.Height + mfSpacingVertPx;
			}
			
			
			// back button in the bottom right corner of the screen
			float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width,
				  fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			listenRect = new Pyg_RectF(800, 0, 904, 47);
			// 150 px in from the right edge and 70 px up from the bottom, at the same 104x47 size
			// as the listen rect.
			posRect = new Pyg_RectF(fScreenWidth-150, fScreenHeight-70, new Vector2(104, 47));
			
			mpBtnBack = new CGUI_Button();
			mpBtnBack.SetCustomTouchUp(ButtonBack_Up, -1);
			mpBtnBack.Create("book.png", listenRect, posRect);
		}
		
		private void ButtonBack_Up(Vector2 v2Start, Vector2 v2Final, int index)
		{
			Pyg_RectF listenRect = mpBtnBack.ListenRect;
			// A release outside the button is ignored, so dragging off the button cancels it.
			if(listenRect.Contains(v2Final))
			{
				Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.cursor11_sWAV, 1f, true );
				// Returning to a mission restores white text, undoing the black set in Initialize;
				// any other previous scene leads to the challenge scene.
				if(miPrevScene == CUtil.MISSION) {
					miNextScene = miPrevScene;
					Pyg_Text.SetTextColor(255,255,255);
				}
				else
					miNextScene = CUtil.CHALLENGE;
				
				// Update_Running runs the fade-out and then ends the scene by changing miState.
				miStep = STEP_BOOK_FADEOUT;
			}
		}
		
		private void EmptyTouch_Up(Vector2 v2Pos)
		{
			// The buttons are null before CreateButtons and after Destroy.
			if(mpBtnAnimals != null)
			{
				// The deselect sound plays only when a button was actually selected.
				if(GetAnySelection() != -1)
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.puu76_sWAV, CSoundEffects.DESELECT_PITCH_CHANGE, true );
				SetAllButtonsIdle();
			}
		}

		public void ProcessGestures()
		{
			Pyg_TouchInput.ProcessGestures();
		}
		
		private bool Render_Running()
		{
			Pyg_Graphics.mpInstance.GContext.Clear();
			
			// The three steps draw alike; only the alpha baked into the quads differs. Any other
			// step just clears and swaps.
			switch(miStep)
			{
			case STEP_BOOK_FADEIN:
			case STEP_BOOK_WAIT:
			case STEP_BOOK_FADEOUT:
				Pyg_UniformFormat_M4 uniformData = new Pyg_UniformFormat_M4();
				// One view-projection uniform is shared by the three batches, drawn background
				// first, then the button frames, then the animals.
				uniformData.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
				
				mpBGBatch.SetUniformData(uniformData);
				mpBGBatch.RenderQuads();
				
				mpButtonSharedBatch.SetUniformData(uniformData);
				mpButtonSharedBatch.RenderQuads();
				
				mpAnimalsSharedBatch.SetUniformData(uniformData);
				mpAnimalsSharedBatch.RenderQuads();
				
				mpBtnBack.Render();
				
				Pyg_Text.RenderAll();
				break;
			}
			
			Pyg_Graphics.mpInstance.GContext.SwapBuffers();
			// Returns false because the buffers were already swapped here.
			return false;
		}
		
		private void AddBGQuad()
		{
			float fDeviceWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width-1,
				  fDeviceHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height-1;
			
			//
			// add the quad to the batch
			//
			float fL = 0.0f;
			float fT = 0.0f;
			float fR = fDeviceWidth;
			float fB = fDeviceHeight;
	
			// The deepest of the three background quads: title at 90% of the far plane, text box
			// at 85%.
			float fPosZ = Pyg_Graphics.mpInstance.FarPlane*0.95f;
			
			// background
			float tL = 0;		float tT = 0;	// u v
			// Samples the top-left 800x600 texels of a 1024-wide texture across the whole screen.
			float tR = 800/1024f;	float tB = 600/1024f;	// u v
			
			float[] afPosArray = new float[] {
				fL,	fT,	fPosZ, 1f,
				fR, fT,	fPosZ, 1f,
				fR, fB,	fPosZ, 1f,
				fL, fB,	fPosZ, 1f,
			};
	        float[] afTexArray = new float[] {
				tL, tT,
				tR, tT,
				tR, tB,
				tL, tB,
			};
			float[] afColorArray = new float[] {
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
			};
			
			mpBGBatch.AddQuad(afPosArray, afTexArray, afColorArray);
		}
		
		private void AddBookQuad()
		{
			float fDeviceWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fDeviceHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			// Placed at 7% across and 2% down the screen, 111x49 px to match the 111x49 texel
			// region (799 to 910, 51 to 100).
			float fStartX = fDeviceWidth*0.07f;
			float fStartY = fDeviceHeight*0.02f;
			
			float fL = fStartX;
			float fT = fStartY;
			float fR = fStartX+111; // add 111 for width
			float fB = fStartY+49; // add 49 for height
			
			float fPosZ = Pyg_Graphics.mpInstance.FarPlane*0.9f;
			
			// book title
			float tL = 799.0f/1023f;		float tT = 51f/1023f;	// u v
			float tR = 910.0f/1023f;	float tB = 100f/1023f;	// u v
			
			float[] afPosArray = new float[] {
				fL,	fT,	fPosZ, 1f,
				fR, fT,	fPosZ, 1f,
				fR, fB,	fPosZ, 1f,
				fL, fB,	fPosZ, 1f,
			};
	        float[] afTexArray = new float[] {
				tL, tT,
				tR, tT,
				tR, tB,
				tL, tB,
			};
			float[] afColorArray = new float[] {
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
			};
			
			mpBGBatch.AddQuad(afPosArray, afTexArray, afColorArray);
		}
		
		private void AddTextBoxQuad()
		{
			float fL = mpTextBoxPos.Left;
			float fT = mpTextBoxPos.Top;
			float fR = mpTextBoxPos.Right;
			float fB = mpTextBoxPos.Bottom;
			
			float ftL = mpTextBoxTexture.Left/1023f;
			float ftT = mpTextBoxTexture.Top/1023f;
			float ftR = mpTextBoxTexture.Right/1023f;
			float ftB = mpTextBoxTexture.Bottom/1023f;
			
			float fPosZ = Pyg_Graphics.mpInstance.FarPlane*0.85f;
			
			float[] afPosArray = new float[] {
				fL,	fT,	fPosZ, 1f,
				fR, fT,	fPosZ, 1f,
				fR, fB,	fPosZ, 1f,
				fL, fB,	fPosZ, 1f,
			};
	        // The screen corners top-left, top-right, bottom-right and bottom-left take the
	        // texture corners (R,T), (R,B), (L,B) and (L,T), so the art's vertical axis runs
	        // horizontally on screen.
	        float[] afTexArray = new float[] {
				ftR, ftT,
				ftR, ftB,
				ftL, ftB,
				ftL, ftT,
			};
			float[] afColorArray = new float[] {
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
				1, 1, 1, mfAlphaFade,
			};
			
			mpBGBatch.AddQuad(afPosArray, afTexArray, afColorArray);
		}
		
		private void AddAnimalText()
		{
			// The data column starts 10 px past 60% of the box width, and the description starts
			// 10 px from its left edge. Both sit 10 px below the top at size 16; empty strings are
			// skipped.
			if(mstrAnimalData.Length > 0)
				Pyg_Text.DrawStaticText(10f+mpTextBoxPos.Left+mpTextBoxPos.Width*0.6f, mpTextBoxPos.Top+10f, 16, mstrAnimalData, 1f);
			
			if(mstrAnimalDesc.Length > 0)
				Pyg_Text.DrawStaticText(10f+mpTextBoxPos.Left, mpTextBoxPos.Top+10f, 16, mstrAnimalDesc, 1f);
		}
		
		private void UpdateButtons()
		{
			// Selected buttons, and active buttons whose animation is not done, are updated after
			// all other buttons.
			List<CGUI_AnimalButton> buttonsToUpdateLast = new List<CGUI_AnimalButton>();
			foreach(CGUI_AnimalButton btn in mpBtnAnimals)
			{
				if(btn.miState == CGUI_AnimalButton.GUI_STATE_SELECTED)
					buttonsToUpdateLast.Add(btn);
				else if(btn.miState == CGUI_AnimalButton.GUI_STATE_ACTIVE && !btn.mbAnimDone)
					buttonsToUpdateLast.Add(btn);
				else
					btn.Update();
			}
			foreach(CGUI_AnimalButton btn in buttonsToUpdateLast)
				btn.Update();
			
			mpBtnBack.Update(mfInterp);
			
			int iSelIdx = GetNewlySelectedBtnIdx();
			// Runs only on a new selection: the flag is cleared so the texts are fetched once, by
			// the button index.
			if(iSelIdx != -1)
			{
				SetUnselectedAllButtonsExcept(iSelIdx);
				mpBtnAnimals[iSelIdx].mbJustSelected = false;
				mstrAnimalDesc = CLocalize.GetAshuDescription(iSelIdx);
				mstrAnimalData = CLocalize.GetAshuData(iSelIdx);
			}
			
			// With nothing selected, every button is reset to idle, the placeholder description is
			// shown and the data is blanked.
			if(GetAnySelection() == -1)
			{
				SetAllButtonsIdle();
				
				mstrAnimalDesc = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_animal_none);
				mstrAnimalData = "";
			}
		}
		
		private int GetNewlySelectedBtnIdx()
		{
			// Returns the lowest index flagged as just selected, or -1.
			for(int i=0; i < NUM_BOOK_BUTTONS; i++)
			{
				if(mpBtnAnimals[i].mbJustSelected)
					return i;
			}
			return -1;
		}
		
		private int GetAnySelection()
		{
			// Returns the lowest selected index, or -1 when none is selected.
			for(int i=0; i < NUM_BOOK_BUTTONS; i++)
			{
				if(mpBtnAnimals[i].miState == CGUI_AnimalButton.GUI_STATE_SELECTED)
					return i;
			}
			return -1;
		}
		
		private void SetAllButtonsIdle()
		{
			for(int i=0; i < NUM_BOOK_BUTTONS; i++)
			{	
				mpBtnAnimals[i].miState = CGUI_AnimalButton.GUI_STATE_IDLE;
				mpBtnAnimals[i].mbAnimDone = false;
				mpBtnAnimals[i].mbJustSelected = false;
			}
		}
		
		private void SetUnselectedAllButtonsExcept(int iExceptionIdx)
		{
			// -1 is a no-op. Every other button becomes active, including idle ones, and
			// previously selected ones also have mbAnimDone cleared.
			if(iExceptionIdx != -1)
			{
				for(int i=0; i < NUM_BOOK_BUTTONS; i++)
				{
					if(i != iExceptionIdx)
					{
						if(mpBtnAnimals[i].miState == CGUI_AnimalButton.GUI_STATE_SELECTED)
							mpBtnAnimals[i].mbAnimDone = false;
						mpBtnAnimals[i].miState = CGUI_AnimalButton.GUI_STATE_ACTIVE;
						mpBtnAnimals[i].mbJustSelected = false;
					}
				}
			}
		}
		
		public void Update_Running()
		{
			ProcessGestures();
			
			switch(miStep)
			{
			case STEP_BOOK_FADEIN:
				// At 0.05 per update, alpha passes 1 after about 20 to 21 updates. It is then
				// clamped and the wait step begins.
				mfAlphaFade += ((float)(255.0f/((float)miFadeTime))/255f);
				if(mfAlphaFade > 1f) {
					mfAlphaFade = 1f;
					miStep = STEP_BOOK_WAIT;
				}
				
				// The background quads are re-added on every update in each step.
				AddBGQuad();
				AddBookQuad();
				AddTextBoxQuad();
				break;
				
			case STEP_BOOK_WAIT:
				
				AddBGQuad();
				AddBookQuad();
				AddTextBoxQuad();
				
				// Buttons react and the animal text is drawn only once fully faded in.
				UpdateButtons();
				AddAnimalText();
				break;
				
			case STEP_BOOK_FADEOUT:
				
				mfAlphaFade -= ((float)(255.0f/((float)miFadeTime))/255f);
				if(mfAlphaFade < 0f) {
					mfAlphaFade = 0f;
					
					// Sets miState, not miStep, which stops the update dispatch while Render keeps
					// drawing. ButtonBack_Up has already chosen miNextScene.
					miState = STEP_BOOK_WAIT;
				}
				
				AddBGQuad();
				AddBookQuad();
				AddTextBoxQuad();
				break;
			}
		
			//
			// Cleanup any resources that are no longer in use.
			//
	        Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
	        Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
	        Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
		}
	}
}
