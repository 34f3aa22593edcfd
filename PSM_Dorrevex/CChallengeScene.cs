/*
 * Runs the challenge menu scene: it loads the unlocked-stage save data, textures, quad batches,
 * eight menu buttons, a stage selector and two story overlays, then drives a step machine (fade
 * in, wait, show opening, show ending, fade out) inside the running state. Each update tick
 * rebuilds the background, heading and text-box quads with the current fade alpha, updates the
 * selector and buttons, and picks the next scene and stage from what is selected. Render_Running
 * then draws the batches, selector, buttons, text and overlays for the current step. Initialize
 * must run before Loading, and Destroy expects everything Loading created.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CChallengeScene : CDorrevex_SceneBase
    {		
		/// <summary>
		/// Sub-steps of STATE_RUNNING, kept in miStep; Update_Running and Render_Running both
		/// switch on them.
		/// </summary>
		const int STEP_CHLG_FADEIN	 		= 1;
		const int STEP_CHLG_WAIT	 		= 2;
		const int STEP_CHLG_FADEOUT 		= 3;
		const int STEP_CHLG_SHOW_OPENNING	= 4;
		const int STEP_CHLG_SHOW_ENDING		= 5;
		
		/// <summary>
		/// Alias of the base finish state: once miState holds it, UpdateLoop stops calling
		/// Update_Running, but Render still draws the last frame.
		/// </summary>
		const int STATE_FADEOUT				= STATE_FINISH;
		
		const int NUM_CHALLENGE_BUTTONS 	= 10;
		/// <summary>
		/// Sizes mpBtnMenu and bounds every loop over it.
		/// </summary>
		const int NUM_MENU_BUTTONS			= 8;
		
		/// <summary>
		/// Fade length in interpolation units: each tick adds (255/20)/255 = 0.05 * mfInterp to the
		/// alpha, so with mfInterp 1 the fade takes about 20 ticks.
		/// </summary>
		int miFadeTime = 20;
		
		/// <summary>
		/// Indices into mpBtnMenu, matching the creation order in CreateButtons; UpdateWait also
		/// adds 50 to them to pick UI strings and stage numbers.
		/// </summary>
		const int BI_BOOK			= 0;
		const int BI_OPENING		= 1;
		const int BI_CAMPAIGN1		= 2;
		const int BI_CAMPAIGN2		= 3;
		const int BI_CAMPAIGN3		= 4;
		const int BI_ENDING			= 5;
		const int BI_FREE			= 6;
		const int BI_BACK			= 7;		
				
		/// <summary>
		/// Stage number handed to the mission scene; -1 until UpdateWait chooses a stage just
		/// before fading out.
		/// </summary>
		public int miNextStage = -1;		
		/// <summary>
		/// Fade alpha from 0 to 1, copied into the alpha channel of every background, heading and
		/// text-box quad.
		/// </summary>
		float mfAlphaFade = 0;
		
		/// <summary>
		/// Text drawn inside the mission text box; UpdateWait rewrites it on each wait tick from
		/// the current selection.
		/// </summary>
		string mstrGUIText = "";
		
		Pyg_RectF mpBGRect = null;
		Pyg_RectF mpInnerBounds = null;
		
		/// <summary>
		/// Layout rectangles filled by CalcBounds; the stage selector is laid out inside
		/// mpMissionBtnBounds.
		/// </summary>
		Pyg_RectF mpMissionBtnBounds = null;
		Pyg_RectF mpMenuBounds = null;
		Pyg_RectF mpMissionTextRect = null;
		Pyg_RectF mpChallengeHeading = null;
		
		CStageSelector mpStageSelector = null;
		
		COpeningOverlay mpOpenningOverlay = null;
		CEndingOverlay  mpEndingOverlay = null;
		
		/// <summary>
		/// The eight menu buttons, indexed by the BI_ constants.
		/// </summary>
		CGUI_GroupButton[] mpBtnMenu = null;		
		
		/// <summary>
		/// Each batch is bound to one texture; gamemenu.png backs both mpBGBatch and mpChlgBatch so
		/// each can be drawn at its own point in the render order.
		/// </summary>
		Pyg_QuadBatch_PTC_424	mpOverlayMenu	= null;
		Pyg_QuadBatch_PTC_424	mpBGBatch		= null;
		Pyg_QuadBatch_PTC_424	mpChlgBatch		= null;
		Pyg_QuadBatch_PTC_424	mpTextBoxBatch  = null;		
		
		/// <summary>
		/// Sets up camera, matrices and GL state, and leaves the scene in the loading state with
		/// the fade-in step queued.
		/// </summary>
		public override void Initialize()
        {
			InitCamera();
			InitMatrices();
			
			
            Pyg_Graphics.mpInstance.GContext.SetClearColor(0, 0, 0, 0);            
            Pyg_Graphics.mpInstance.GContext.Enable(EnableMode.Blend);
			
			
			Pyg_Text.SetTextColor(0, 0, 0);
			// Preloads the "no challenge" string at size 16, the same size AddMissionTextQuad
			// draws with.
			Pyg_Text.PreloadStaticText(
				16, 
				DorrevexLocalize.UIStringTable.Get (DorrevexLocalize.UIStringID.challenge_none )
				);
			
			miStep = STEP_CHLG_FADEIN;
			
			miState = STATE_LOADING;
        }

        /// <summary>
        /// Builds everything in dependency order: save data before CreateButtons (which reads the
        /// unlock flags), textures before CreateBatches (which fetches them), and CreateButtons
        /// before the stage selector, because CalcBounds inside CreateButtons sets
        /// mpMissionBtnBounds.
        /// </summary>
        public override void Loading()
        {	
			miState = STATE_LOADING;
			miLoadPercent = 0;
			
			// The load result is only acted on at the end, so every object still gets built and
			// Destroy can release it even on failure.
			bool bLoadOK = CSaveData.LoadUnlockedStages();
			
			LoadTextures();
			
			miLoadPercent = 50;
			
			CreateBatches();
			
			miLoadPercent = 70;

			CreateButtons();

			miLoadPercent = 100;
			
			mpStageSelector = new CStageSelector();
			mpStageSelector.Init(mpMissionBtnBounds);
			
			mpOpenningOverlay = new COpeningOverlay();
			mpOpenningOverlay.Init();
			
			mpEndingOverlay = new CEndingOverlay();
			mpEndingOverlay.Init();
			
			// Touch releases that hit no control go to EmptyTouch_Up, which clears all selections.
			Pyg_TouchInput.RegisterEmptyTouchUpDelegate( EmptyTouch_Up );
			Pyg_TouchInput.EnableEmptyTouchHandling();	
			
			if( CUtil.bPlaySakamotoMusic )
				Pyg_MusicManager.mpInstance.PlayMusic( CMusicIDs.sakamoto_kyoujuu_1 );
			else
				Pyg_MusicManager.mpInstance.PlayMusic( CMusicIDs.title_menu );
			
			// On bad save data the scene skips running and goes straight to the finish state,
			// heading for the error scene with a data-corrupt code.
			if( bLoadOK )
			{
				miStep = STEP_CHLG_FADEIN;
			    miState = STATE_RUNNING;
			}
			else
			{	
				CErrorScene.ErrorType = DorrevexError.ERROR_DATA_CORRUPT;

				miNextScene = CUtil.ERROR;
				miState = STATE_FADEOUT;
			}
        }

        public override void InputLoop()
        {
            base.InputLoop();
        }

        /// <summary>
        /// Fade-out and running both draw the same way so the screen keeps showing while the scene
        /// finishes; in other states nothing is drawn. The result is whatever Render_Running
        /// returns.
        /// </summary>
        public override bool Render()
        {
			bool bSceneExit = false;
			
            switch (miState)
            {
            case STATE_FADEOUT:
                bSceneExit = Render_Running();
                break;
            case STATE_RUNNING:
                bSceneExit = Render_Running();
                break;
            }

            return bSceneExit;
        }
		
		/// <summary>
		/// Threaded update: pumps system events and updates only while running, until mbStopUpdate
		/// is set.
		/// </summary>
		public override void UpdateLoop()
        {
            while (mbStopUpdate == false)
            {
                SystemEvents.CheckEvents();
				
                switch (miState)
                {
                    case STATE_RUNNING:
                        Update_Running();
                        break;
                }
            }
			
			if( Pyg_Debug.mbDebug_ThreadText )
				Console.WriteLine("Update() thread terminated.");
        }
		
		/// <summary>
		/// Single-tick variant of UpdateLoop for callers that drive updates themselves.
		/// </summary>
		public override void UpdateScene ()
		{
			switch (miState)
            {
                case STATE_RUNNING:
                    Update_Running();
                    break;
            }
		}

        /// <summary>
        /// Releases buttons, touch hooks, selector and overlays, then the batches, and only then
        /// the textures those batches used. Only the batches are null-checked, so this must follow
        /// a completed Loading.
        /// </summary>
        public override void Destroy()
        {			
			foreach( CGUI_GroupButton pBtn in mpBtnMenu )
				pBtn.Destroy();
			
			Pyg_TouchInput.DisableEmptyTouchHandling();
			Pyg_TouchInput.DeregisterAllEmptyTouchDelegates();
			
			mpStageSelector.Destroy();
			mpOpenningOverlay.Destroy();
			
			mpOpenningOverlay = null;
			mpEndingOverlay.Destroy();
			mpEndingOverlay = null;
			
			if( mpOverlayMenu != null )
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpOverlayMenu);
				mpOverlayMenu = null;
			}
			
			if( mpBGBatch != null )
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpBGBatch);
				mpBGBatch = null;
			}
			
			if( mpChlgBatch != null )
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpChlgBatch);
				mpChlgBatch = null;
			}
			
			if( mpTextBoxBatch != null )
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpTextBoxBatch);
				mpTextBoxBatch = null;
			}
			
			UnloadTextures();
		}
		
		/// <summary>
		/// Loads the three shared menu sheets plus the localized opening and ending images;
		/// CLocalize.Ext names both the folder and the file suffix.
		/// </summary>
		void LoadTextures()
		{
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/Combined1/gamemenu.png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/Combined1/gamemenu2.png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/Combined1/gamemenu3.png");
			
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/opening02"+ CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/opening03"+ CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/opening04"+ CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/opening05"+ CLocalize.Ext + ".png");
			
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/ending01"+ CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/ending02"+ CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/"+ CLocalize.Ext + "/ending03"+ CLocalize.Ext + ".png");
		}
		
		/// <summary>
		/// Removes by bare file name, the same key GetTexture and GetTextureID use, so these names
		/// must stay in step with LoadTextures.
		/// </summary>
		protected override void UnloadTextures()
		{	
			Pyg_Graphics.TextureMgr.RemoveTexture("gamemenu.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamemenu2.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamemenu3.png");
						
			Pyg_Graphics.TextureMgr.RemoveTexture("opening02" + CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.RemoveTexture("opening03" + CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.RemoveTexture("opening04" + CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.RemoveTexture("opening05" + CLocalize.Ext + ".png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("ending01" + CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.RemoveTexture("ending02" + CLocalize.Ext + ".png");
			Pyg_Graphics.TextureMgr.RemoveTexture("ending03" + CLocalize.Ext + ".png");
		}
		
		/// <summary>
		/// Creates four quad batches with one shared shader and registers each with the batch
		/// manager; the overlay batch is initialised with 32 rather than 4.
		/// </summary>
		void CreateBatches()
		{
			Pyg_ShaderBase		pShader 	= null;
			Texture2D			pTexture	= null;
			int 				iTextureID	= -1;

			mpBGBatch = new Pyg_QuadBatch_PTC_424();
			mpBGBatch.Init(4, true);

			pShader		= Pyg_Graphics.ShaderMgr.GetShader( "PygShaderBasic.cgx" );
			pTexture 	= Pyg_Graphics.TextureMgr.GetTexture( "gamemenu.png" );
			iTextureID = Pyg_Graphics.TextureMgr.GetTextureID("gamemenu.png");

			mpBGBatch.Create(pShader, pTexture, iTextureID);

			Pyg_Graphics.BatchMgr.Add(mpBGBatch);
			
			//Two separate batches to avoid texture swapping at runtime.


			mpChlgBatch = new Pyg_QuadBatch_PTC_424();
			// Reuses iTextureID from gamemenu.png above, which matches the texture fetched here.
			pTexture = Pyg_Graphics.TextureMgr.GetTexture("gamemenu.png");
			mpChlgBatch.Init(4, true);
			mpChlgBatch.Create(pShader, pTexture, iTextureID);

			Pyg_Graphics.BatchMgr.Add(mpChlgBatch);
			
			mpTextBoxBatch = new Pyg_QuadBatch_PTC_424();
			pTexture	= Pyg_Graphics.TextureMgr.GetTexture("gamemenu3.png");
			iTextureID = Pyg_Graphics.TextureMgr.GetTextureID("gamemenu3.png");

			mpTextBoxBatch.Init(4, true);
			mpTextBoxBatch.Create(pShader, pTexture, iTextureID);

			Pyg_Graphics.BatchMgr.Add(mpTextBoxBatch);
			
			mpOverlayMenu = new Pyg_QuadBatch_PTC_424();
			mpOverlayMenu.Init(32, true);

			pTexture	= Pyg_Graphics.TextureMgr.GetTexture("gamemenu2.png");
			iTextureID = Pyg_Graphics.TextureMgr.GetTextureID("gamemenu2.png");


			mpOverlayMenu.Create(pShader, pTexture, iTextureID);

			Pyg_Graphics.BatchMgr.Add(mpOverlayMenu);
		}
		
		/// <summary>
		/// Lays out the text box, menu column, stage area and heading; mpInnerBounds must already
		/// be set. For a 960x544 screen the text box starts at x = 480 - (400 - 74) = 154 and y =
		/// 544*0.96 - 100 = 422.24, 662 wide and 100 high.
		/// </summary>
		void CalcBounds()
		{
			float fw = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fh = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			float fScale = 1.25f;
			
			Pyg_RectF psm_title = new Pyg_RectF(
				74, 545-91, new Vector2(662, 121)
			);
			
			float fTitleX = 400;
			float fTitleY = fTitleX - psm_title.Left;
			float fTitleBottom = psm_title.Bottom;
			float fTitleTop = psm_title.Top;
			
			float fw2 = fw / 2;
			float fh2 = fh / 2;
			
			float fx = fw2 - fTitleY;
			float fy = fh * 0.96f - 100.0f;
			float fWidth = psm_title.Width;
			float fHeight = 100.0f;
			
			
			mpMissionTextRect = new Pyg_RectF(
				fx,
				fy,
				new Vector2(fWidth, fHeight)
			);
			
			// Right-hand menu column: 75% to 95% of the inner width, from 5% down its height to 2%
			// of the screen height above the text box.
			mpMenuBounds = new Pyg_RectF(
				mpInnerBounds.Left + mpInnerBounds.Width * 0.75f, //IPAD: 0.75
				mpInnerBounds.Top + mpInnerBounds.Height * 0.05f, //IPAD: 0.1
				mpInnerBounds.Left + mpInnerBounds.Width * 0.95f, //IPAD: 0.95
				mpMissionTextRect.Top - fh*0.02f //for IPAD: - 30 
				);
			
			// Stage selector area: 20% to 70% of the inner width, ending above the text box by 5%
			// of the inner width.
			mpMissionBtnBounds = new Pyg_RectF(
				mpInnerBounds.Left + mpInnerBounds.Width * 0.2f,
				mpInnerBounds.Top + mpInnerBounds.Height * 0.15f,  
				mpInnerBounds.Left + mpInnerBounds.Width * 0.7f,//0.65f FOR IPAD
				mpMissionTextRect.Top - mpInnerBounds.Width * 0.05f
				);
			
						
			
			// Heading sized from a 139x34 source scaled by 1.25, giving 173.75 by 42.5.
			mpChallengeHeading = new Pyg_RectF(
				mpInnerBounds.Left + mpInnerBounds.Width * 0.07f, //0.13f for ipad
				mpInnerBounds.Top + mpInnerBounds.Height * 0.05f, //IPAD: 0.13 
				mpInnerBounds.Left + mpInnerBounds.Width * 0.07f + 139*fScale, //IPAD: 0.13 
				mpInnerBounds.Top + mpInnerBounds.Height * 0.05f + 34*fScale //0.13
				);
		}
		
		/// <summary>
		/// Sets the screen and inner rectangles (inset 25 on each side), runs CalcBounds, then
		/// stacks the eight menu buttons down the menu column. Source rectangles sit on 48-pixel
		/// rows of gamemenu2.png; listen rectangles are the same sizes scaled by fSxUnits.
		/// </summary>
		void CreateButtons()
		{
			Pyg_RectF pListenRect = null;			
			string strTextureName = "gamemenu2.png";
			
			mpBGRect = new Pyg_RectF(
				0, 0,
				Pyg_Graphics.mpInstance.GContext.Screen.Width - 1.0f,
				Pyg_Graphics.mpInstance.GContext.Screen.Height - 1.0f
				);
			
			mpInnerBounds = new Pyg_RectF(
				25, 25,
				mpBGRect.Right - 25,
				mpBGRect.Bottom - 25
				);			
			
			CalcBounds();
			
			//------------------------------- Menu Buttons -------------------------------
			
			float        fGap     = 0;
			const float  fBaseGap = 19.0f;
			
			Pyg_RectF pMenuBounds   = null;
			
			pListenRect = new Pyg_RectF(0, 0, 0, 0);
			pMenuBounds = new Pyg_RectF(mpMenuBounds);
			
			Pyg_RectF rBook		= new Pyg_RectF(0, (48.0f * 0)	, 76,	34+48*0);
			Pyg_RectF rOpening	= new Pyg_RectF(0, (48.0f * 1)	, 125,	37+48*1);
			Pyg_RectF rCumpaign	= new Pyg_RectF(0, (48.0f * 2)	, 146,	37+48*2);
			Pyg_RectF rBesiegers= new Pyg_RectF(0, (48.0f * 3)	, 148,	37+48*3);
			Pyg_RectF rChanged	= new Pyg_RectF(0, (48.0f * 4)	, 148,	37+48*4);
			Pyg_RectF rEnding	= new Pyg_RectF(0, (48.0f * 5)	, 97,	36+48*5);
			Pyg_RectF rFree		= new Pyg_RectF(0, (48.0f * 6)	, 71,	38+48*6);
			Pyg_RectF rBack		= new Pyg_RectF(0, (48.0f * 7)	, 60,	33+48*7);

			// rBook is left out of the sum: 37*4 + 36 + 38 + 33 = 255, times 1.2 = 306. The
			// stacked column (34 + 255 + the 10-unit gap before Back = 299 units) therefore fits
			// in the menu height with a little spare.
			float fTotalHeight = rOpening.Height
							   + rCumpaign.Height
							   + rBesiegers.Height
							   + rChanged.Height
							   + rEnding.Height
							   + rFree.Height
							   + rBack.Height;
			
			fTotalHeight *= 1.2f;

			float fGapSpace = pMenuBounds.Height / NUM_MENU_BUTTONS;
			// Scale from source pixels to screen space; e.g. a 306-pixel-high menu column gives
			// 1.0.
			float fSxUnits = pMenuBounds.Height / fTotalHeight;
			
			mpBtnMenu = new CGUI_GroupButton[NUM_MENU_BUTTONS];

			//Redundant for now. Will come in handy later though.
			fGap = fBaseGap;
			
			pListenRect.Left	= pMenuBounds.Left;
			pListenRect.Top		= pMenuBounds.Top;
			
			float fInsetX = 0;
			float fInsetY = 0;

			pListenRect.Left	+= fInsetX;
			pListenRect.Top		+= fInsetY;
			// Each button is placed directly under the previous one by advancing Top by the
			// previous scaled height.
			pListenRect.Width	= rBook.Width  * fSxUnits;
			pListenRect.Height	= rBook.Height * fSxUnits;
			
			mpBtnMenu[0] = new CGUI_GroupButton();
			mpBtnMenu[0].SetCustomTouchUp( ButtonBook_Up );
			mpBtnMenu[0].Create(strTextureName, rBook, pListenRect);
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rBook.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rOpening.Width  * fSxUnits;
			pListenRect.Height	= rOpening.Height * fSxUnits;
			
			mpBtnMenu[1] = new CGUI_GroupButton();
			mpBtnMenu[1].SetCustomTouchUp( ButtonOpening_Up );
			mpBtnMenu[1].Create(strTextureName, rOpening, pListenRect);
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rOpening.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rCumpaign.Width  	  * fSxUnits;
			pListenRect.Height	= rCumpaign.Height * fSxUnits;
			
			mpBtnMenu[2] = new CGUI_GroupButton();
			mpBtnMenu[2].Create(strTextureName, rCumpaign, pListenRect);
			
			// Unlock flags 52 to 55 in the save data lock the Campaign 1-3 and Ending buttons
			// while they are 0.
			if( CSaveData.miUnlockedStages[52] == 0) //Campaign stuff
            	mpBtnMenu[2].mbLocked = true;
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rCumpaign.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rBesiegers.Width  * fSxUnits;
			pListenRect.Height	= rBesiegers.Height * fSxUnits;
			
			mpBtnMenu[3] = new CGUI_GroupButton();
			mpBtnMenu[3].Create(strTextureName, rBesiegers, pListenRect);
			
			if( CSaveData.miUnlockedStages[53] == 0)
            	mpBtnMenu[3].mbLocked = true;
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rBesiegers.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rChanged.Width  * fSxUnits;
			pListenRect.Height	= rChanged.Height * fSxUnits;
			
			mpBtnMenu[4] = new CGUI_GroupButton();
			mpBtnMenu[4].Create(strTextureName, rChanged, pListenRect);
			
			if( CSaveData.miUnlockedStages[54] == 0)
            	mpBtnMenu[4].mbLocked = true;
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rChanged.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rEnding.Width  * fSxUnits;
			pListenRect.Height	= rEnding.Height * fSxUnits;
			
			mpBtnMenu[5] = new CGUI_GroupButton();
			mpBtnMenu[5].Create(strTextureName, rEnding, pListenRect);			
			mpBtnMenu[5].SetCustomTouchUp( ButtonEnding_Up );
			
			if( CSaveData.miUnlockedStages[55] == 0)
            	mpBtnMenu[5].mbLocked = true;
			
			pListenRect.Left	+= 0;
			pListenRect.Top		+= rEnding.Height * fSxUnits + fInsetY;
			pListenRect.Width	= rFree.Width  * fSxUnits;
			pListenRect.Height	= rFree.Height * fSxUnits;
			
			mpBtnMenu[6] = new CGUI_GroupButton();
			mpBtnMenu[6].Create(strTextureName, rFree, pListenRect);
			
			pListenRect.Left	+= 0;
			// Extra 10 scaled units separate Back from the rest of the column.
			pListenRect.Top		+= rFree.Height * fSxUnits + fInsetY + 10.0f * fSxUnits;
			pListenRect.Width	= rBack.Width  * fSxUnits;
			pListenRect.Height	= rBack.Height * fSxUnits;
			
			mpBtnMenu[7] = new CGUI_GroupButton();
			mpBtnMenu[7].Create(strTextureName, rBack, pListenRect);
			mpBtnMenu[7].SetCustomTouchUp( ButtonBack_Up );
		}
		
		/// <summary>
		/// Acts only if the release point is still inside the button, so dragging off it cancels;
		/// then fades out toward the title scene.
		/// </summary>
		void ButtonBack_Up( Vector2 v2Start, Vector2 v2Final )
		{
			Pyg_RectF pRect = mpBtnMenu[7].ListenRect;
			
			if( pRect.Contains( v2Final ) )
			{
				miNextScene = CUtil.TITLE;
				miStep = STEP_CHLG_FADEOUT;
			}
		}
		
		/// <summary>
		/// Switches to the opening overlay step; Update_Running handles gesture hand-over on its
		/// first tick there.
		/// </summary>
		void ButtonOpening_Up( Vector2 v2Start, Vector2 v2Final )
		{
			Pyg_RectF pRect = mpBtnMenu[1].ListenRect;
			
			if( pRect.Contains( v2Final ) )
			{
				miStep = STEP_CHLG_SHOW_OPENNING;
			}
		}
		
		void ButtonEnding_Up( Vector2 v2Start, Vector2 v2Final )
		{
			Pyg_RectF pRect = mpBtnMenu[5].ListenRect;
			
			if( pRect.Contains( v2Final ) )
			{
				miStep = STEP_CHLG_SHOW_ENDING;
			}
		}
		
		/// <summary>
		/// Like Back, but fades out toward the book scene.
		/// </summary>
		void ButtonBook_Up( Vector2 v2Start, Vector2 v2Final )
		{
			Pyg_RectF pRect = mpBtnMenu[0].ListenRect;
			
			if( pRect.Contains( v2Final ) )
			{
				miNextScene = CUtil.BOOK;
				miStep = STEP_CHLG_FADEOUT;
			}
		}
		
		/// <summary>
		/// Clears both the stage selection and the menu selection, playing the deselect sound only
		/// when something was actually selected.
		/// </summary>
		void EmptyTouch_Up( Vector2 v2Pos )
		{	
			bool bDeselect = false;
			
			if( mpStageSelector != null )
			{
				if( mpStageSelector.SelectedItem != -1 )
					bDeselect = true;
				
				mpStageSelector.SetIdleAll();
			}
			
			if( mpBtnMenu != null )
			{
				if( GetSelectedMenuBtn() != -1 )
					bDeselect = true;
				
				SetIdleAllMenuButtons();
			}
			
			if( bDeselect )
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, CSoundEffects.DESELECT_PITCH_CHANGE, true);	
		}
		
		/// <summary>
		/// Used while an overlay is shown so the menu ignores touches.
		/// </summary>
		public void DisableAllButtons()
		{
			for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
				mpBtnMenu[ c ].IsEnabled = false;
			
		}
		
		public void EnableAllButtons()
		{
			for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
				mpBtnMenu[ c ].IsEnabled = true;
			
		}
		
		public void ProcessGestures()
		{
			Pyg_TouchInput.ProcessGestures();
		}	
		
		/// <summary>
		/// Queues the mission text-box quad from the top-left 661x952 of gamemenu3.png at depth
		/// NearPlane + 0.05. Vertices run top-left, top-right, bottom-right, bottom-left as x, y,
		/// z, w.
		/// </summary>
		void AddTextboxQuad()
		{	
			float fw = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fh = Pyg_Graphics.mpInstance.GContext.Screen.Height;

			float fx = 0;
			float fy = 0;
			float fTX1 = 0;
			float fTY1 = 0;
			float fTX2 = 661.0f / 1024.0f;
			float fTY2 = 952.0f / 1024.0f;
			fx = Pyg_Graphics.mpInstance.NearPlane + 0.05f;

			float[]   pPositions =
			{	mpMissionTextRect.Left,  mpMissionTextRect.Top   , fx   , 1,
				mpMissionTextRect.Right, mpMissionTextRect.Top   , fx   , 1,
				mpMissionTextRect.Right, mpMissionTextRect.Bottom, fx   , 1,
				mpMissionTextRect.Left,  mpMissionTextRect.Bottom, fx   , 1,
			};

			float[] pTexCoords =
			{
				fTX1, fTY1,
				fTX2, fTY1,
				fTX2, fTY2,				
				fTX1, fTY2,
			};

			float[] pColors = 
			{ 
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
			};
			
			// Alpha is the fourth value of each vertex colour, so indices 3, 7, 11 and 15 take the
			// fade.
			pColors[3] = mfAlphaFade;
			pColors[7] = mfAlphaFade;
			pColors[11] = mfAlphaFade;
			pColors[15] = mfAlphaFade;
			
			mpTextBoxBatch.AddQuad(pPositions, pTexCoords, pColors);
		}		

		/// <summary>
		/// Queues the heading quad over mpChallengeHeading; the fixed texture coordinates select
		/// its region of gamemenu.png.
		/// </summary>
		void AddChlgQuad()
		{	
			float fw = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float fh = Pyg_Graphics.mpInstance.GContext.Screen.Height;

			float fx = Pyg_Graphics.mpInstance.NearPlane + 0.05f;
			float fTX1 = 0.8445748f;
			float fTY1 = 0;
			float fTX2 = 0.9804497f;
			float fTY2 = 0.033235583f;

			float[]   pPositions =
			{	mpChallengeHeading.Left,  mpChallengeHeading.Top   , fx, 1,
				mpChallengeHeading.Right, mpChallengeHeading.Top   , fx, 1,
				mpChallengeHeading.Right, mpChallengeHeading.Bottom, fx, 1,
				mpChallengeHeading.Left,  mpChallengeHeading.Bottom, fx, 1,
			};

			float[] pTexCoords = 
			{
				fTX1, fTY1,
				fTX2, fTY1,
				fTX2, fTY2,				
				fTX1, fTY2,
			};
			
			float[] pColors = 
			{ 
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
			};
			
			pColors[3] = mfAlphaFade;
			pColors[7] = mfAlphaFade;
			pColors[11] = mfAlphaFade;
			pColors[15] = mfAlphaFade;
			
			mpChlgBatch.AddQuad(pPositions, pTexCoords, pColors);
		}
		
		/// <summary>
		/// Queues a full-screen background quad at 95% of the far plane so everything else draws in
		/// front of it.
		/// </summary>
		void AddBGQuad()
		{	
			
			
			float fx1 = 0;
			float fy1 = 0;
			
			float fx2 = Pyg_Graphics.mpInstance.GContext.Screen.Width - 1.0f;
			float fy2 = Pyg_Graphics.mpInstance.GContext.Screen.Height - 1.0f ;
			
			float fTX1 = 0;
			float fTY1 = 0;
			
			float fTX2 = 0.78125f;
			float fTY2 = 0.5859375f;

			float z = Pyg_Graphics.mpInstance.FarPlane * 0.95f;

			float[]   pPositions =
			{	fx1, fy1, z, 1,
				fx2, fy1, z, 1,
				fx2, fy2, z, 1,
				fx1, fy2, z, 1,
			};
	
			float[] pTexCoords =
			{
				fTX1, fTY1,
				fTX2, fTY1,
				fTX2, fTY2,				
				fTX1, fTY2,
			};			

			float[] pColors = 
			{ 
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
				1, 1, 1, 0,
			};
			
			pColors[3] = mfAlphaFade;
			pColors[7] = mfAlphaFade;
			pColors[11] = mfAlphaFade;
			pColors[15] = mfAlphaFade;
			
			mpBGBatch.AddQuad(pPositions, pTexCoords, pColors);
		}
		
		/// <summary>
		/// When a button reports a fresh selection, the flag is cleared, every other button goes to
		/// state 2 with its animation restarted, and the stage selector is unselected; then every
		/// button advances by mfInterp.
		/// </summary>
		void UpdateButtons()
		{
			for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
			{
				if( mpBtnMenu[c].mbJustSelected )
				{
					mpBtnMenu[c].mbJustSelected = false;
					
					for( int h = 0; h<NUM_MENU_BUTTONS; h++ )
					{	
						if( h != c )
						{
							mpBtnMenu[h].miState = 2;
							mpBtnMenu[h].mbAnimDone = false;
						}
					}
					
					mpStageSelector.UnselectAll();
				}
				
				mpBtnMenu[c].Update(mfInterp);
			}
		}
		
		/// <summary>
		/// Draws mstrGUIText at size 16, inset 10 units from the text box corner; it appears when
		/// Render_Running calls Pyg_Text.RenderAll.
		/// </summary>
		void AddMissionTextQuad()
		{
			float fFontX = 10;
			float fFontY = 10;

			Pyg_Text.DrawStaticText(
				mpMissionTextRect.Left + fFontX, 
			    mpMissionTextRect.Top + fFontY, 
				16, 
				mstrGUIText,
				1.0f
			);
		}
		
		/// <summary>
		/// State 2 on all buttons, the same value UpdateButtons gives to non-selected buttons.
		/// </summary>
		public void UnselectMenuButtons()
		{
			 for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
			{
				mpBtnMenu[c].miState = 2;
				mpBtnMenu[c].mbAnimDone = false;
			}
		}
		
		/// <summary>
		/// State 3 on all buttons with animations restarted; EmptyTouch_Up and UpdateWait use this
		/// to clear the menu.
		/// </summary>
		public void SetIdleAllMenuButtons()
		{
			 for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
			{
				mpBtnMenu[c].miState = 3;
				mpBtnMenu[c].mbAnimDone = false;
			}
		}
		
		/// <summary>
		/// Returns the first button in state 1, or -1 when none is.
		/// </summary>
		public int GetSelectedMenuBtn()
		{
			int iSelected = -1;
			
			 for( int c = 0; c<NUM_MENU_BUTTONS; c++ )
			{
				if( mpBtnMenu[c].miState == 1 )
				{
					iSelected = c;
					break;
				}
			}
			
			return iSelected;
		}

		/// <summary>
		/// Runs each wait tick: first honours a clear request from the stage selector, then shows
		/// text for the selected stage, else for the selected menu button, else the "none" string,
		/// and may start the fade to the mission scene.
		/// </summary>
		public void UpdateWait()
		{
			//Deslect all became the stage selector buttons send the signal to open a dialog.
			if( mpStageSelector.mbClearMenuSelection )
			{
				if( mpStageSelector.mbHackPlayDeselectSound || GetSelectedMenuBtn() != -1 )
				{
					//Ok herein lies my hack.
					Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, CSoundEffects.DESELECT_PITCH_CHANGE, true);	
				
					mpStageSelector.mbHackPlayDeselectSound = false;
				}
				
				SetIdleAllMenuButtons();
				
				mpStageSelector.mbClearMenuSelection = false;
			}
			
			//If the player has selected a stage, update the GUI with the text.
			if( mpStageSelector.SelectedItem != -1 )
			{
				// A selected stage takes priority, so menu buttons are pushed out of their
				// selected state.
				UnselectMenuButtons();
				mstrGUIText = CLocalize.GetChallengeUIString(mpStageSelector.SelectedItem);
				AddMissionTextQuad();
				
				if(mpStageSelector.mbMoveNextStage==true)
				{
					// Stage numbers are one-based: selector item 0 starts stage 1.
					miNextStage = mpStageSelector.SelectedItem + 1;
					miNextScene = CUtil.MISSION;
					miStep = STEP_CHLG_FADEOUT;
				}
			}
			else
			{
				int iButton = GetSelectedMenuBtn();
				
				if( iButton != -1 )
				{
					// Menu texts follow the stage texts at 50 + button index, e.g. Campaign 1
					// (index 2) uses string 52.
					mstrGUIText = CLocalize.GetChallengeUIString(50 + iButton);
					AddMissionTextQuad();
					
					if(mpBtnMenu[iButton].mbDoTransition)
					{
						mpBtnMenu[iButton].mbDoTransition = false;
					
						// Only the three campaigns and Free start a mission; here miNextStage is
						// 51 + index, so Campaign 1 gives 53 and Free gives 57. Other buttons act
						// through their touch-up handlers.
						if( (iButton == BI_CAMPAIGN1 || iButton == BI_CAMPAIGN2 || iButton == BI_CAMPAIGN3 || iButton == BI_FREE)==true)
						{
							miNextStage = 50 + iButton + 1;
							miNextScene = CUtil.MISSION;
							miStep = STEP_CHLG_FADEOUT;
						}
					}
				}
				else
				{
					mstrGUIText = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.challenge_none);
					AddMissionTextQuad();
					
				}
			}
		}

        /// <summary>
        /// Processes gestures, advances the current step, queues that step's quads, then cleans up
        /// the graphics managers. Every step re-adds its quads each tick.
        /// </summary>
        public void Update_Running()
        {			
			ProcessGestures();

            switch (miStep)
            {
                // Once alpha passes 1 it is clamped and the selector starts taking gestures; until
                // then touches reach only the buttons.
                case STEP_CHLG_FADEIN:
                    mfAlphaFade += (255.0f / miFadeTime) / 255 * mfInterp;
                    if (mfAlphaFade > 1)
                    {
                        mfAlphaFade = 1.0f;
                        miStep = STEP_CHLG_WAIT;
						
						mpStageSelector.EnableGestures();
                    }

                    AddBGQuad();
                    AddChlgQuad();
                    AddTextboxQuad();
                    break;

                case STEP_CHLG_WAIT:
					
					AddBGQuad();
					
					if( CDebugSekai.mbDebug_VerboseUpdate ) Console.WriteLine("U(): StageSelector.UD");
                    mpStageSelector.Update(mfInterp);
					
					if( CDebugSekai.mbDebug_VerboseUpdate ) Console.WriteLine("U(): Button.UD");
                    UpdateButtons();
            
                    AddChlgQuad();
                    AddTextboxQuad();

                    UpdateWait();
                    break;

				// On the first tick, mbGesturesEnabled guards a one-time hand-over of input from
				// the selector and buttons to the overlay. The menu keeps updating and drawing
				// underneath.
				case STEP_CHLG_SHOW_OPENNING:
					if( mpOpenningOverlay.mbGesturesEnabled == false )
					{
						mpOpenningOverlay.mbGesturesEnabled = true;
						
						mpOpenningOverlay.EnableGestures();
						mpStageSelector.DisableGestures();
						
						DisableAllButtons();
					}
					
					
					AddBGQuad();
                    mpStageSelector.Update(mfInterp);
                    UpdateButtons();
                    AddChlgQuad();
                    AddTextboxQuad();
					mpOpenningOverlay.Update();
					
					if( mpOpenningOverlay.mbFinish )
					{
						mpOpenningOverlay.mbFinish = false;						
						mpOpenningOverlay.mbGesturesEnabled = false;
						
						mpOpenningOverlay.DisableGestures();
						
						bool bWriteOK = true;
						bool bDataError = false;
						
						// Watching the opening unlocks Campaign 1: flag 52 is set and saved only
						// if disk space is available; if it is already set, the tick goes straight
						// back to waiting.
						if( CSaveData.miUnlockedStages[52] == 0 ) //Campaign stuff
						{
							CSaveData.miUnlockedStages[52] = 1;
							
							bWriteOK = CSaveData.DiskSpaceAvailable();
							
							if( bWriteOK )
								bDataError = CSaveData.SaveUnlockedStages();
						}
						
						// After a successful check the button is unlocked and input is returned to
						// the selector and buttons.
						if( bWriteOK )
						{
							mpBtnMenu[2].mbLocked = false;

							mpStageSelector.EnableGestures();
                        	EnableAllButtons();
							
							miStep = STEP_CHLG_WAIT;
						}
						else if( bWriteOK == false || bDataError )
						{
							// Not enough space sends the scene to the error screen with a no-space
							// code.
							CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;

							miNextScene = CUtil.ERROR;
							miState = STATE_FADEOUT;
						}
					}
					break;
					
				// Same hand-over as the opening step, but finishing simply returns input without
				// changing any save data.
				case STEP_CHLG_SHOW_ENDING:
					if( mpEndingOverlay.mbGesturesEnabled == false )
					{
						mpEndingOverlay.mbGesturesEnabled = true;
						
						mpEndingOverlay.EnableGestures();
						mpStageSelector.DisableGestures();
						
						DisableAllButtons();
					}
					
					AddBGQuad();
                    mpStageSelector.Update(mfInterp);
                    UpdateButtons();
                    AddChlgQuad();
                    AddTextboxQuad();
					mpEndingOverlay.Update();
					
					if(mpEndingOverlay.mbFinish)
					{
						mpEndingOverlay.mbFinish = false;						
						mpEndingOverlay.mbGesturesEnabled = false;
						
						mpEndingOverlay.DisableGestures();
						mpStageSelector.EnableGestures();
						EnableAllButtons();
						
						miStep = STEP_CHLG_WAIT;
					}
					break;
                case STEP_CHLG_FADEOUT:

                    // Alpha falls at the fade-in rate; below 0 it is clamped, the step resets for
                    // any reuse, and the state is set to finish so the next scene in miNextScene
                    // takes over.
                    mfAlphaFade -= (255.0f / miFadeTime) / 255 * mfInterp;
                    if (mfAlphaFade < 0)
                    {
                        mfAlphaFade = 0.0f;
                        miStep = STEP_CHLG_FADEIN;

                        miState = STATE_FADEOUT;
                    }

                    AddBGQuad();
                    AddChlgQuad();
                    AddTextboxQuad();
                    break;
            }

			if( CDebugSekai.mbDebug_VerboseUpdate ) Console.WriteLine("U(): Cleanup");
            // Runs after every step so the managers can discard work left over from this tick.
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			if( CDebugSekai.mbDebug_VerboseUpdate ) Console.WriteLine("U(): WorkProduced");
        }

        /// <summary>
        /// Clears the screen and draws back to front: background, stage selector, buttons, heading,
        /// text box, then queued text, and the overlays in the overlay steps. Always returns false;
        /// leaving the scene is driven by miState instead.
        /// </summary>
        private bool Render_Running()
        {
			Pyg_Graphics.mpInstance.GContext.Clear();
			
            switch (miStep)
            {
	            case STEP_CHLG_FADEIN:
	            case STEP_CHLG_WAIT:
	            case STEP_CHLG_FADEOUT:
					
					Pyg_UniformFormat_M4 pUniforms = new Pyg_UniformFormat_M4();
					
					// One projection-view matrix is shared by every batch drawn this frame.
					pUniforms.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
		            mpBGBatch.SetUniformData(pUniforms);
		            mpBGBatch.RenderQuads();
					
	                mpStageSelector.Render();
					
					//Stop the Alpha blending to get the colors on the map title and the buttons.
					Pyg_Graphics.mpInstance.GContext.Disable(EnableMode.Blend);
					
					if( CDebugSekai.mbDebug_VerboseRender ) Console.WriteLine("\t\t\t\t\tR(): Draw Buttons");
							
					foreach( CGUI_GroupButton pButton in mpBtnMenu )
						pButton.Render();
					
					if( CDebugSekai.mbDebug_VerboseRender ) Console.WriteLine("\t\t\t\t\tR(): End Draws");
					
					//BEGIN: CHALLENGE STUFF 
					
					//Continue the Alpha blending for the textures that need Transparency.
					Pyg_Graphics.mpInstance.GContext.Enable(EnableMode.Blend);
	            	
					mpChlgBatch.SetUniformData(pUniforms);
		            mpChlgBatch.RenderQuads();

					mpTextBoxBatch.SetUniformData(pUniforms);
		            mpTextBoxBatch.RenderQuads();
				
					Pyg_Text.RenderAll();
					
	                break;
				// In the overlay steps blending stays on while the buttons draw, and both overlays
				// are rendered last so they lie over the menu.
				case STEP_CHLG_SHOW_OPENNING:
				case STEP_CHLG_SHOW_ENDING:					
					Pyg_UniformFormat_M4 pUniform = new Pyg_UniformFormat_M4();
					
					pUniform.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
		            mpBGBatch.SetUniformData(pUniform);
		            mpBGBatch.RenderQuads();
					
	                mpStageSelector.Render();
					
					foreach( CGUI_GroupButton pButton in mpBtnMenu )
						pButton.Render();
					
					//BEGIN: CHALLENGE STUFF 
					
					mpChlgBatch.SetUniformData(pUniform);
		            mpChlgBatch.RenderQuads();

					mpTextBoxBatch.SetUniformData(pUniform);
		            mpTextBoxBatch.RenderQuads();
				
					Pyg_Text.RenderAll();
					
					mpOpenningOverlay.Render();
					mpEndingOverlay.Render();
					
					break;
            }
			
            if (CDebugSekai.mbDebug_VerboseRender)
                Console.WriteLine("\t\t\t\t\tR(): swap");
			
            // Presents the frame after all drawing for the step is done.
            Pyg_Graphics.mpInstance.GContext.SwapBuffers();

            return false;
        }
    }
}
