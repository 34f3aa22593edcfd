/*
 * Runs the title screen. Loading resolves the UI language from save data, loads language-specific
 * textures, and builds a background batch and four buttons, then either starts the scene or routes
 * to the error scene. Each update, Update_Running advances a step machine (fade in, wait, help or
 * credit overlay, fade out) that refills the background quads and refreshes buttons and banner
 * with one shared alpha. Render_Running draws those same objects. Button handlers only choose the
 * next scene and step. Two static fields carry a language switch into the next title scene
 * instance.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	//-------------------------------------------------------------------
	public class CTitleScene : CDorrevex_SceneBase
	//-------------------------------------------------------------------
	{
        /// <summary>
        /// Sub-steps of the running state. miStep selects one of them in both Update_Running and
        /// Render_Running.
        /// </summary>
        public const int        STEP_TITLE_FADEIN = 1;
        public const int        STEP_TITLE_WAIT = 2;
        public const int        STEP_TITLE_FADEOUT = 3;
        public const int        STEP_TITLE_SHOW_HELP = 4;
        public const int        STEP_TITLE_SHOW_CREDIT = 5;

		/// <summary>
		/// Aliases onto base-class states. The touch-wait and error-wait states are the same value,
		/// so reaching either one ends the scene in the same way.
		/// </summary>
		public const int		STATE_TOUCH_MESSAGE = STATE_LOADING;
		public const int		STATE_TOUCH_WAIT = STATE_FINISH;
		public const int		STATE_WAIT_ERROR = STATE_FINISH;
		
		
		// *****************************
		// Member variables
		// *****************************
        int miFadeTime = 20;
		/// <summary>
		/// Current step value, one of the STEP_TITLE_* constants.
		/// </summary>
		int 				miStep;
		Pyg_QuadBatch_PTC_424	mpBGBatch;
        CGUI_Button             mpBtnGameStart;
        CGUI_Button             mpBtnHelp;
        CGUI_Button             mpBtnCredit;
        CGUI_Button             mpBtnLanguage;
        CFloatingBanner         mpFloatingBanner;

        /// <summary>
        /// Shared fade level in the range 0 to 1. It is applied to the background, the buttons and
        /// the banner.
        /// </summary>
        float                   mfAlphaFade;

        CHelpOverlay            mpHelpOverlay;
        CCreditOverlay          mpCreditOverlay;

        Pyg_RectF               mpTitleRect;
        Pyg_RectF               mpObiRect;
        Pyg_RectF               mpObiTextureRect;

        /// <summary>
        /// Static, so it outlives this instance. It holds the language requested by the language
        /// button until the next title scene applies it in SetupLanguage.
        /// </summary>
        static DorrevexLocalize.UILanguage meNextLanguage = DorrevexLocalize.UILanguage.English;
        /// <summary>
        /// Static flag set by ButtonLanguage_Up. The next SetupLanguage consumes it once and then
        /// clears it.
        /// </summary>
        static bool             mbOverrideSavedLanguage = false;
        /// <summary>
        /// When true, Loading writes the language settings back to save data once. SetupLanguage
        /// sets it when the saved value was unset or was overridden.
        /// </summary>
        public bool             mbSaveLanguageSettings = false;

        /// <summary>
        /// Set once the corner sequence is entered wrongly. After that, Empty_TouchUp ignores
        /// corners for the rest of this instance.
        /// </summary>
        public bool             mbFailedEntry = false;

        /// <summary>
        /// Progress flags for the TL, BR, BL, TR corner sequence handled in Empty_TouchUp.
        /// </summary>
        public bool mbTLFlag = false;
        public bool mbBLFlag = false;
        public bool mbBRFlag = false;
        public bool mbTRFlag = false;

		// *****************************
		// Methods
		// *****************************
        public override void Initialize()
        {
            // Camera and matrices are set before bounds are computed and before Loading builds
            // geometry from them.
            InitCamera();
            InitMatrices();

            Pyg_Graphics.mpInstance.GContext.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);
            
            // CalcBounds must run before Loading, because CreateButtons positions the main buttons
            // from mpObiRect and mpTitleRect.
            CalcBounds();

            // Set up scene state
            miStep = STEP_TITLE_FADEIN;
            miState = STATE_TOUCH_MESSAGE;
        }

		// Load assets.
        public override void Loading()
        {
            // The state stays at the loading value until the end of this method. Update and Render
            // therefore do nothing while assets are still missing.
            miState = STATE_TOUCH_MESSAGE;
            miLoadPercent = 0;

            // The language must be resolved first, because every texture path below embeds
            // CLocalize.Ext.
            bool bSetupLanguageSucceed = SetupLanguage();
            bool bSaveLanguageFailed = false;
            if (bSetupLanguageSucceed && mbSaveLanguageSettings)
            {
                // The return value of SaveLanguageSettings is stored as the failure flag. When it
                // is true, the scene is routed to the no-space error further down.
                bSaveLanguageFailed = CSaveData.SaveLanguageSettings();
                mbSaveLanguageSettings = false;  // Only want to try this once.
            }

			LoadTextures();
            miLoadPercent = 50;

			CreateBatches();
            miLoadPercent = 70;

            CreateButtons();
            miLoadPercent = 100;

            // Help, credit and banner objects are created after the textures they draw have been
            // loaded.
            mpHelpOverlay = new CHelpOverlay();
            mpHelpOverlay.Init();

            mpCreditOverlay = new CCreditOverlay();
            mpCreditOverlay.Init();

            mpFloatingBanner = new CFloatingBanner();
            mpFloatingBanner.Init();

            // Touches that hit no button go to Empty_TouchUp, which drives the music toggle and
            // the corner sequence.
            Pyg_TouchInput.RegisterEmptyTouchUpDelegate(Empty_TouchUp);
            Pyg_TouchInput.EnableEmptyTouchHandling();

            // CUtil.bPlaySakamotoMusic survives scene changes, so a title scene reloaded by the
            // language button keeps whichever track the banner toggle last chose.
            if (CUtil.bPlaySakamotoMusic)
            {
                Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.sakamoto_kyoujuu_1);
            }
            else
            {
                Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.title_menu);
            }

            // The scene only runs if the language loaded and no save was reported as failed.
            // Otherwise CErrorScene.ErrorType is set and miNextScene points to the error scene.
            if (bSetupLanguageSucceed && !bSaveLanguageFailed)
            {
                miStep = STEP_TITLE_FADEIN;
                miState = STATE_RUNNING;
            }
            else
            {
                // A save failure takes priority over a load failure. If both flags are set, the
                // error reported is no space.
                if(bSaveLanguageFailed)
                {
                    CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
                }
                else
                {
                    // Normally this case the the save file STIL TAKES UP SPACE, but it's corrupted.
                    CErrorScene.ErrorType = DorrevexError.ERROR_DATA_CORRUPT;
                }

                miNextScene = CUtil.ERROR;
                // This state equals STATE_FINISH, so the scene ends right away and the error scene
                // follows.
                miState = STATE_WAIT_ERROR;
            }
        }

		public override void InputLoop()
        {
            base.InputLoop();
		}

		// Scene rendering
		public override bool Render() 
        { 
            bool bEndCurrentScene = false;

            switch (miState)
            {
            // Render draws both while running and after the fade-out has set the finished state.
            // Render_Running always returns false, so ending the scene is left to miState.
            case STATE_TOUCH_WAIT:
            case STATE_RUNNING:
                bEndCurrentScene = Render_Running();
                break;
            }

            return bEndCurrentScene; 
        }


		// All the game logic.
		public override void UpdateLoop()
		{
            // Loops until the base class sets mbStopUpdate. It pumps system events on every pass
            // and updates only while running.
            while (!mbStopUpdate)
            {
                SystemEvents.CheckEvents();

                switch (miState)
                {
                case STATE_RUNNING:
                    Update_Running();
                    break;
                }
            }

            if (Pyg_Debug.mbDebug_ThreadText)
            {
                Console.WriteLine("Update() thread terminated.");
            }
		}

        // All the game logic.
        public override void UpdateScene()
        {
            // Single-step form of UpdateLoop for callers that drive one update per frame.
            switch (miState)
            {
            case STATE_RUNNING:
                Update_Running();
                break;
            }
        }


        // Destroy assets.
        public override void Destroy()
        {
            // Touch delegates are removed first, so Empty_TouchUp cannot fire on the banner after
            // it has been destroyed.
            Pyg_TouchInput.DisableEmptyTouchHandling();
            Pyg_TouchInput.DeregisterAllEmptyTouchDelegates();

            if (mpBtnGameStart != null)
            {
                mpBtnGameStart.Destroy();
                mpBtnGameStart = null;
            }

            if (mpBtnCredit != null)
            {
                mpBtnCredit.Destroy();
                mpBtnCredit = null;
            }

            if (mpBtnHelp != null)
            {
                mpBtnHelp.Destroy();
                mpBtnHelp = null;
            }

            if (mpBtnLanguage != null)
            {
                mpBtnLanguage.Destroy();
                mpBtnLanguage = null;
            }

            // The overlays and banner are destroyed without null checks, so Destroy expects
            // Loading to have created them.
            mpHelpOverlay.Destroy();
            mpHelpOverlay = null;

            mpCreditOverlay.Destroy();
            mpCreditOverlay = null;

            mpFloatingBanner.Destroy();
            mpFloatingBanner = null;

            if (mpBGBatch != null)
            {
                Pyg_Graphics.BatchMgr.RemoveBatch(mpBGBatch);
                mpBGBatch = null;
            }

            // Textures are removed last, after every button and batch that references them is
            // gone.
            UnloadTextures();
        }

		//------------
        // Helpers
		//------------
		// Loading helper methods.
        private void LoadTextures()
        {
            // Title
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/title" + CLocalize.Ext + ".png", PixelFormat.Rgba);

            // Help pages
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/help01" + CLocalize.Ext + ".png", PixelFormat.Rgba);
            // Five help pages. All of them, like title and credit, are loaded from the folder
            // named by CLocalize.Ext.
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/help02" + CLocalize.Ext + ".png", PixelFormat.Rgba);
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/help03" + CLocalize.Ext + ".png", PixelFormat.Rgba);
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/help04" + CLocalize.Ext + ".png", PixelFormat.Rgba);
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/help05" + CLocalize.Ext + ".png", PixelFormat.Rgba);

            // The language-change icon is shared by all languages and is loaded from the root
            // image folder.
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/change_icon.png", PixelFormat.Rgba);

            // Credits
            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/credit" + CLocalize.Ext + ".png", PixelFormat.Rgba);

            Pyg_Graphics.TextureMgr.LoadTexture("Application/res/image/" + CLocalize.Ext + "/titlebanner" + CLocalize.Ext + ".png", PixelFormat.Rgba);
        }

        protected override void UnloadTextures()
        {
            // Textures are removed by file name only. The names must match those built in
            // LoadTextures, which relies on CLocalize.Ext being unchanged between Loading and
            // Destroy.
            Pyg_Graphics.TextureMgr.RemoveTexture("title" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("help01" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("help02" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("help03" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("help04" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("help05" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("credit" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("titlebanner" + CLocalize.Ext + ".png");
            Pyg_Graphics.TextureMgr.RemoveTexture("change_icon.png");
        }

        public void CalcBounds()
        {
            // The title art is laid out in a 960x544 space and fitted to the screen. Every other
            // rectangle here is derived from the fitted result.
            Pyg_RectF lTitleRect = new Pyg_RectF(0, 0, new Vector2(960.0f, 544.0f));
            mpTitleRect = CUtil.FitRectToScreen(lTitleRect);

            // A 4x4 pixel patch of the title texture, converted to 0..1 coordinates over a 1023
            // range. The obi banner quad stretches this patch.
            mpObiTextureRect = new Pyg_RectF(150.0f, 705.0f, new Vector2(4.0f, 4.0f));
            mpObiTextureRect.ConvertPixelToRelative(1023.0f, 1023.0f);
            // The obi band spans from 12.5% to 2% of the title height above its bottom edge.
            // Example with a 960x544 title rect at 0,0: top = 544 - 68 = 476, bottom = 544 - 10.88
            // = 533.12.
            mpObiRect = new Pyg_RectF(mpTitleRect.Left,
                mpTitleRect.Bottom - (mpTitleRect.Height * 0.125f),
                mpTitleRect.Right,
                mpTitleRect.Bottom - (mpTitleRect.Height * 0.02f));
        }


        private void CreateBatches()
        {
            Texture2D lpTexture = null;
            Pyg_ShaderBase lpShader = null;
            int liTextureID = -1;

            mpBGBatch = new Pyg_QuadBatch_PTC_424();
            // The batch holds the title texture and is registered with BatchMgr. Destroy removes
            // it from there.
            mpBGBatch.Init(20, true);
            lpShader = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");
            liTextureID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("title" + CLocalize.Ext + ".png");
            lpTexture = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(liTextureID);
            mpBGBatch.Create(lpShader, lpTexture, liTextureID);
            Pyg_Graphics.BatchMgr.Add(mpBGBatch);
        }
        private void CreateButtons()
        {
            float choiceBtnWidth = 422.0f;
            // Splits the spare screen width into four gaps around the three main buttons. Example
            // on a 960-wide screen: (960 - 422) / 4 = 134.5 per gap.
            float btnPadding = (Pyg_Graphics.mpInstance.GContext.Screen.Width - choiceBtnWidth) / 4.0f;

            float destLeft = 0.0f;
            destLeft += btnPadding;
            // All three main buttons are vertically centred on the obi band, each at its own
            // texture height.
            float destCenterY = mpObiRect.Top + (mpObiRect.Height * 0.5f);

            Pyg_RectF lTexRect;
            Pyg_RectF lDestRect;

            mpBtnGameStart = new CGUI_Button();
            // Texture edges are given as left, top, right and bottom, so this button is 217 wide.
            // With the example padding, Start spans 134.5 to 351.5, Credit starts at 486, and Help
            // starts at 732.5.
            lTexRect = new Pyg_RectF(1, 732, 218, 771);
            lDestRect = new Pyg_RectF(destLeft, destCenterY - (lTexRect.Height * 0.5f), destLeft + lTexRect.Width, destCenterY + (lTexRect.Height * 0.5f));
            mpBtnGameStart.Create("title" + CLocalize.Ext + ".png", lTexRect, lDestRect);
            mpBtnGameStart.SetCustomTouchUp(ButtonStart_Up);

            destLeft += lTexRect.Width;
            destLeft += btnPadding;
            mpBtnCredit = new CGUI_Button();
            lTexRect = new Pyg_RectF(0, 860, 112, 894);
            lDestRect = new Pyg_RectF(destLeft, destCenterY - (lTexRect.Height * 0.5f), destLeft + lTexRect.Width, destCenterY + (lTexRect.Height * 0.5f));
            mpBtnCredit.Create("title" + CLocalize.Ext + ".png", lTexRect, lDestRect);
            mpBtnCredit.SetCustomTouchUp(ButtonCredit_Up);

            destLeft += lTexRect.Width;
            destLeft += btnPadding;
            mpBtnHelp = new CGUI_Button();
            lTexRect = new Pyg_RectF(0, 796, 92, 831);
            lDestRect = new Pyg_RectF(destLeft, destCenterY - (lTexRect.Height * 0.5f), destLeft + lTexRect.Width, destCenterY + (lTexRect.Height * 0.5f));
            mpBtnHelp.Create("title" + CLocalize.Ext + ".png", lTexRect, lDestRect);
            mpBtnHelp.SetCustomTouchUp(ButtonHelp_Up);

            destLeft += lTexRect.Width;
            destLeft += btnPadding;

            float changeLanguageLeft = 703.0f;
            float changeLanguageTop = 26.0f;
            // The icon shows the language the button switches to. Japanese uses the top row, and
            // English or any other language uses the row at 64.
            switch (DorrevexLocalize.UIStringTable.UILanguage)
            {
            case DorrevexLocalize.UILanguage.Japanese:
                // Show "English"
                lTexRect.Left = 0;
                lTexRect.Top = 0;
                break;
            case DorrevexLocalize.UILanguage.English:
                // Show "Japanese"
                lTexRect.Left = 0;
                lTexRect.Top = 64;
                break;
            default:
                // Fail safe; show "Japanese"
                lTexRect.Left = 0;
                lTexRect.Top = 64;
                break;
            }
            // Width and height are set after Left and Top, so nothing from the Help button's
            // texture rect carries over.
            lTexRect.Width  = 198;
            lTexRect.Height = 64;

            // Scales the icon down on title rects narrower than 960, but never above 1. The lower
            // clamp keeps the size positive if the width is zero or negative.
            float invRatio = mpTitleRect.Width / 960.0f;
            if (invRatio > 1.0f)
            {
                invRatio = 1.0f;
            }
            else if (invRatio <= 0.0f)
            {
                invRatio = 0.1f;
            }

            // Maps the 703,26 design position into the fitted title rect. With a 960x544 rect at
            // 0,0, it stays at 703,26.
            changeLanguageLeft = (changeLanguageLeft / 960.0f) * mpTitleRect.Width + mpTitleRect.Left;
            changeLanguageTop  = (changeLanguageTop / 544.0f) * mpTitleRect.Height + mpTitleRect.Top;

            mpBtnLanguage = new CGUI_Button();
            lDestRect = new Pyg_RectF(changeLanguageLeft, changeLanguageTop,
                new Vector2(lTexRect.Width * invRatio, lTexRect.Height * invRatio));
            mpBtnLanguage.Create("change_icon.png", lTexRect, lDestRect);
            // Depth 0.9 of the far plane matches the obi banner, in front of the background quad
            // at 0.95.
            mpBtnLanguage.SetZDepth(Pyg_Graphics.mpInstance.FarPlane * 0.9f);
            mpBtnLanguage.SetMaxScale(1.3f);
            mpBtnLanguage.SetCustomTouchUp(ButtonLanguage_Up);
        }

        private bool SetupLanguage()
        {
            bool bLoadLangSettingssuccess = false;

            // Three outcomes. If the load fails, the language is auto-detected and false is
            // returned, which later reports corrupt data. If the saved value is -1, the language
            // is auto-detected and a re-save is flagged. Otherwise the saved value is applied,
            // replaced first by a pending button request.
            bLoadLangSettingssuccess = CSaveData.LoadLanguageSettings();
            if (!bLoadLangSettingssuccess)
            {
                CLocalize.AutoSetLanguage();
                CSaveData.miLanguageSetting = (int)DorrevexLocalize.UIStringTable.UILanguage;
                return false;
            }
            else
            {
                if (CSaveData.miLanguageSetting == -1)
                {
                    CLocalize.AutoSetLanguage();
                    CSaveData.miLanguageSetting = (int)DorrevexLocalize.UIStringTable.UILanguage;
                    // Keeps the static next-language field in line with the detected language.
                    meNextLanguage = (DorrevexLocalize.UILanguage)CSaveData.miLanguageSetting;
                    mbSaveLanguageSettings = true;  // Set the flag to indicate that we want to 
                                                    // re-save the settings.
                    bLoadLangSettingssuccess = true;
                }
                else
                {
                    // From a previous title scene? Override for one more time
                    if (mbOverrideSavedLanguage)
                    {
                        // Consumed once, so later title scenes use the saved value again unless
                        // the button is pressed again.
                        mbOverrideSavedLanguage = false;
                        mbSaveLanguageSettings = true;
                        CSaveData.miLanguageSetting = (int)meNextLanguage;
                    }

                    // Just set CLocalize
                    CLocalize.SetLanguage((DorrevexLocalize.UILanguage)CSaveData.miLanguageSetting);
                    bLoadLangSettingssuccess = true;
                }
            }

            return bLoadLangSettingssuccess;
        }

        private void ButtonStart_Up(Vector2 v2Start, Vector2 v2Final, int index)
        {
            // Acts only if the finger lifts inside the button, so dragging off cancels the press.
            Pyg_RectF lButtonArea = mpBtnGameStart.ListenRect;
            if (lButtonArea.Contains(v2Final))
            {
                // Buttons are disabled at once so that no second press can change the chosen scene
                // during the fade-out.
                DisableAllButtons();
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
                miNextScene = CUtil.CHALLENGE;
                // The fade-out ends by setting the finished state, and the scene then moves to the
                // challenge scene chosen here.
                miStep = STEP_TITLE_FADEOUT;
            }
        }

        private void ButtonHelp_Up(Vector2 v2Start, Vector2 v2Final, int index)
        {
            Pyg_RectF lButtonArea = mpBtnHelp.ListenRect;
            if (lButtonArea.Contains(v2Final))
            {
                DisableAllButtons();
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
                // Update_Running enables the help overlay's gestures on its next pass.
                miStep = STEP_TITLE_SHOW_HELP;
            }
        }

        private void ButtonCredit_Up(Vector2 v2Start, Vector2 v2Final, int index)
        {
            Pyg_RectF lButtonArea = mpBtnCredit.ListenRect;
            if (lButtonArea.Contains(v2Final))
            {
                DisableAllButtons();
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
                miStep = STEP_TITLE_SHOW_CREDIT;
            }
        }

        private void ButtonLanguage_Up(Vector2 v2Start, Vector2 v2Final, int index)
        {
            Pyg_RectF lButtonArea = mpBtnLanguage.ListenRect;
            if (lButtonArea.Contains(v2Final))
            {
                DisableAllButtons();
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);

                // Toggles between the two languages. With any other language, meNextLanguage keeps
                // its previous value.
                switch (DorrevexLocalize.UIStringTable.UILanguage)
                {
                case DorrevexLocalize.UILanguage.Japanese:
                    meNextLanguage = DorrevexLocalize.UILanguage.English;
                    break;
                case DorrevexLocalize.UILanguage.English:
                    meNextLanguage = DorrevexLocalize.UILanguage.Japanese;
                    break;
                }
                // Reloads the title scene itself. The new instance's SetupLanguage reads these
                // statics, applies the language, and saves it during its Loading.
                mbOverrideSavedLanguage = true;
                miNextScene = CUtil.TITLE;
                miStep = STEP_TITLE_FADEOUT;
            }
        }

        private void Empty_TouchUp(Vector2 v2Pos)
        {
            // The music toggle is checked before the failed-entry return, so it keeps working
            // after a wrong corner sequence.
            Pyg_RectF lSakamotoArea = mpFloatingBanner.GetSakamotoKyoujuMojiRectangle();

            if (lSakamotoArea.Contains(v2Pos))
            {
                // Swaps between the two title tracks and records the choice in CUtil, so reloaded
                // title scenes resume it.
                if (Pyg_MusicManager.mpInstance.GetCurrentSongID() != CMusicIDs.sakamoto_kyoujuu_1)
                {
                    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.sakamoto_kyoujuu_1);
                    CUtil.bPlaySakamotoMusic = true;
                }
                else
                {
                    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.title_menu);
                    CUtil.bPlaySakamotoMusic = false;
                }
            }

            if (mbFailedEntry)
            {
                return;
            }

            float screenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float screenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;

            // Each corner zone is a square whose side is 10% of the screen height. Example: 54.4
            // on a 544-high screen.
            float cornerHeight = screenHeight * 0.1f;
            Pyg_RectF TLRect = new Pyg_RectF(0, 0, cornerHeight, cornerHeight);
            // Corner rectangles use left, top, right and bottom edges, matching the other
            // four-float rectangles in this class.
            Pyg_RectF BLRect = new Pyg_RectF(0, screenHeight - cornerHeight, cornerHeight, screenHeight);
            Pyg_RectF BRRect = new Pyg_RectF(screenWidth - cornerHeight, screenHeight - cornerHeight, screenWidth, screenHeight);
            Pyg_RectF TRRect = new Pyg_RectF(screenWidth - cornerHeight, 0, screenWidth, cornerHeight);


            // The order must be top-left, bottom-right, bottom-left, then top-right. Before
            // top-left, misses are ignored. After it, any touch outside the expected corner sets
            // mbFailedEntry.
            if(!(mbTLFlag || mbBLFlag || mbBRFlag || mbTRFlag))
            {
                if (TLRect.Contains(v2Pos))
                {
                    mbTLFlag = true;
                    Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit58_c_sWAV, 1.0f, true);
                }
            }
            else if(mbTLFlag && !(mbBLFlag || mbBRFlag || mbTRFlag))
            {
                if (BRRect.Contains(v2Pos))
                {
                    mbBRFlag = true;
                    // Each step plays the same sound with a different second argument, and the
                    // final step plays a distinct sound.
                    Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit58_c_sWAV, 1.2f, true);
                }
                else
                {
                    mbFailedEntry = true;
                    return;
                }
            }
            else if(mbTLFlag && !mbBLFlag && mbBRFlag && !mbTRFlag)
            {
                if (BLRect.Contains(v2Pos))
                {
                    mbBLFlag = true;
                    Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit58_c_sWAV, 1.4f, true);
                }
                else
                {
                    mbFailedEntry = true;
                    return;
                }
            }
            else if(mbTLFlag && mbBLFlag && mbBRFlag && !mbTRFlag)
            {
                if (TRRect.Contains(v2Pos))
                {
                    mbTRFlag = true;
                    // Completing the sequence turns on the CDebugSekai editor flag. With all four
                    // flags set, no branch matches, so later touches have no effect here.
                    CDebugSekai.mbDebug_EditorEnabled = true;
                    Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.clear_sWAV, 1.0f, true);
                }
                else
                {
                    mbFailedEntry = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Both methods touch all four buttons, so they must not be called before CreateButtons has
        /// run.
        /// </summary>
        public void DisableAllButtons()
        {
            mpBtnGameStart.IsEnabled = false;
            mpBtnHelp.IsEnabled = false;
            mpBtnCredit.IsEnabled = false;
            mpBtnLanguage.IsEnabled = false;
        }
        public void EnableAllButtons()
        {
            mpBtnGameStart.IsEnabled = true;
            mpBtnHelp.IsEnabled = true;
            mpBtnCredit.IsEnabled = true;
            mpBtnLanguage.IsEnabled = true;
        }

        public void ProcessGestures()
        {
            Pyg_TouchInput.ProcessGestures();
        }

        private void AddBGQuad()
        {
            // The background quad fills the fitted title rect.
            float left = mpTitleRect.Left;
            float right = mpTitleRect.Right;
            float top = mpTitleRect.Top;
            float bottom = mpTitleRect.Bottom;

            float texLeft       = 0.0f;
            float texTop        = 0.0f;
            // The texture corner is fixed, so only part of the title texture is sampled for the
            // background.
            float texRight      = 0.9374389f;
            float texBottom     = 0.53079176f;

            // The background sits at 0.95 of the far plane, behind the obi and language icon at
            // 0.9.
            float depth         = Pyg_Graphics.mpInstance.FarPlane * 0.95f;
            
            // Three arrays per quad: positions as x, y, z, w; UVs as u, v; and colours as r, g, b,
            // a for the four corners in clockwise order from top-left.
            float[][] lfaVertexData = new float[][]
            {
                //---------
                // Panel
                new float[]{
                    left,  top,   depth,    1,
                    right, top,   depth,    1,
                    right, bottom,depth,    1,
                    left,  bottom,depth,    1},
                new float[]{
                    texLeft, texTop, 
                    texRight,texTop, 
                    texRight,texBottom, 
                    texLeft, texBottom},
                new float[]{
                    1,1,1,0,
                    1,1,1,0,
                    1,1,1,0,
                    1,1,1,0}
            };
            // Indices 3, 7, 11 and 15 are the alpha channels of the four corner colours, so the
            // whole background fades together.
            lfaVertexData[2][3] = mfAlphaFade;
            lfaVertexData[2][7] = mfAlphaFade;
            lfaVertexData[2][11] = mfAlphaFade;
            lfaVertexData[2][15] = mfAlphaFade;
            mpBGBatch.AddQuad(lfaVertexData);

            
            // Add obi banner
            depth = Pyg_Graphics.mpInstance.FarPlane * 0.9f;
            lfaVertexData = new float[][]
            {
                //---------
                // Panel
                new float[]{
                    mpObiRect.Left,  mpObiRect.Top,   depth,    1,
                    mpObiRect.Right, mpObiRect.Top,   depth,    1,
                    mpObiRect.Right, mpObiRect.Bottom,depth,    1,
                    mpObiRect.Left,  mpObiRect.Bottom,depth,    1},
                new float[]{
                    mpObiTextureRect.Left,  mpObiTextureRect.Top, 
                    mpObiTextureRect.Right, mpObiTextureRect.Top, 
                    mpObiTextureRect.Right, mpObiTextureRect.Bottom, 
                    mpObiTextureRect.Left,  mpObiTextureRect.Bottom},
                new float[]{
                    1,1,1,0.7f,
                    1,1,1,0.7f,
                    1,1,1,0.7f,
                    1,1,1,0.7f}
            };
            // The obi banner keeps a fixed 0.7 alpha and does not follow mfAlphaFade.
            mpBGBatch.AddQuad(lfaVertexData);
        }
        private void UpdateButtons()
        {
            // Each button takes the shared fade alpha before it updates with the base-class
            // mfInterp.
            mpBtnGameStart.SetAlphaFade(mfAlphaFade);
            mpBtnGameStart.Update(mfInterp);

            mpBtnCredit.SetAlphaFade(mfAlphaFade);
            mpBtnCredit.Update(mfInterp);

            mpBtnHelp.SetAlphaFade(mfAlphaFade);
            mpBtnHelp.Update(mfInterp);

            mpBtnLanguage.SetAlphaFade(mfAlphaFade);
            mpBtnLanguage.Update(mfInterp);
        }

        private void UpdateBanner()
        {
            mpFloatingBanner.SetAlphaFade(mfAlphaFade);
            mpFloatingBanner.Update();
        }

		public void Update_Running()
		{
            // Gestures are processed before the step switch, so touch handlers that change miStep
            // take effect in this same update.
            ProcessGestures();
            
            switch (miStep)
            {
            case STEP_TITLE_FADEIN:
                // With miFadeTime at 20, this adds 0.05 per update, so a full fade takes about 20
                // to 21 updates before the clamp.
                mfAlphaFade += (255.0f / miFadeTime) / 255.0f;

                if (mfAlphaFade > 1.0f)
                {
                    mfAlphaFade = 1.0f;
                    miStep = STEP_TITLE_WAIT;
                }

                UpdateBanner();
                // Each drawing step refills the background batch with both quads and then
                // refreshes the banner and buttons.
                AddBGQuad();
                UpdateButtons();
                break;

            case STEP_TITLE_WAIT:
                UpdateBanner();
                AddBGQuad();
                UpdateButtons();
                break;

            case STEP_TITLE_SHOW_HELP:
                // The mbGesturesEnabled guard makes the overlay enable its gestures only once. The
                // buttons stay disabled while the overlay is open.
                if (!mpHelpOverlay.mbGesturesEnabled)
                {
                    mpHelpOverlay.mbGesturesEnabled = true;
                    mpHelpOverlay.EnableGestures();
                    DisableAllButtons();
                }
                UpdateBanner();
                AddBGQuad();
                UpdateButtons();

                mpHelpOverlay.Update();

                // The overlay signals closing through mbFinish. Both flags are reset so it can be
                // opened again, and control returns to the waiting step.
                if (mpHelpOverlay.mbFinish)
                {
                    mpHelpOverlay.mbFinish = false;
                    mpHelpOverlay.mbGesturesEnabled = false;
                    mpHelpOverlay.DisableGestures();
                    EnableAllButtons();
                    miStep = STEP_TITLE_WAIT;
                }
                break;

            case STEP_TITLE_SHOW_CREDIT:
                if (!mpCreditOverlay.mbGesturesEnabled)
                {
                    mpCreditOverlay.mbGesturesEnabled = true;
                    mpCreditOverlay.EnableGestures();
                    DisableAllButtons();
                }
                UpdateBanner();
                AddBGQuad();
                UpdateButtons();

                mpCreditOverlay.Update();

                if (mpCreditOverlay.mbFinish)
                {
                    mpCreditOverlay.mbFinish = false;
                    mpCreditOverlay.mbGesturesEnabled = false;
                    mpCreditOverlay.DisableGestures();
                    EnableAllButtons();
                    miStep = STEP_TITLE_WAIT;
                }
                break;

            case STEP_TITLE_FADEOUT:
                // Same rate as the fade-in, counting down to 0.
                mfAlphaFade -= (255.0f / miFadeTime) / 255.0f;

                if (mfAlphaFade < 0.0f)
                {
                    mfAlphaFade = 0.0f;
                    // The step is reset to fade-in and the state set to STATE_TOUCH_WAIT, which
                    // equals STATE_FINISH. The base class then moves to the miNextScene chosen by
                    // the button handler.
                    miStep = STEP_TITLE_FADEIN;
                    miState = STATE_TOUCH_WAIT;
                }

                UpdateBanner();
                AddBGQuad();
                UpdateButtons();

                break;
            }
            
            // Manager cleanup runs once per update, after all quads for this step have been added.
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
		}

		private bool Render_Running() 
		{
			bool bRet = false;

            Pyg_Graphics.mpInstance.GContext.Clear();

			switch( miStep )
			{
			case STEP_TITLE_FADEIN:
			case STEP_TITLE_WAIT:
			case STEP_TITLE_FADEOUT:
            case STEP_TITLE_SHOW_HELP:
            case STEP_TITLE_SHOW_CREDIT:

                // The background batch is drawn with the shared projection-view matrix as its
                // transform.
                Pyg_UniformFormat_M4 lBatchUniformData = new Pyg_UniformFormat_M4();
                lBatchUniformData.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
                mpBGBatch.SetUniformData(lBatchUniformData);
                mpBGBatch.RenderQuads();
                // Draw order is background, buttons, banner, then the two overlays. All of them
                // are drawn in every step.
                mpBtnGameStart.Render();
                mpBtnCredit.Render();
                mpBtnHelp.Render();
                mpBtnLanguage.Render();

                mpFloatingBanner.Render();

                mpHelpOverlay.Render();
                mpCreditOverlay.Render();
				break;
			}

            // Buffers are swapped once per Render, even while the scene is in the touch-wait
            // state.
            Pyg_Graphics.mpInstance.GContext.SwapBuffers();

			return bRet;
		}
	}
}
