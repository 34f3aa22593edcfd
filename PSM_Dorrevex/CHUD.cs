/*
 * Draws and animates the in-game heads-up display. Update appends this frame's textured quads to a
 * HUD batch and a chart batch and queues static text, and Render then draws them under a
 * screen-sized orthographic projection. Update dispatches on miCurState. STATE_IDLE draws the
 * bottom bar, its buttons, the power counter, the timer, the warning, the banners, the speech
 * boxes and the queued cursors. The overlay states step miStep through in, wait and out, fading an
 * overlay and scaling a panel until a tap or a Yes/No choice closes it. Callers queue per-frame
 * items before Update and read public flags such as mbExitScene afterwards, and Create must run
 * first.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex {
    /// <summary>
    /// Owns both quad batches and the six buttons built on the HUD batch. Create registers the
    /// batches with the batch manager and Destroy removes them again, so the two calls bracket the
    /// lifetime of this object's drawing.
    /// </summary>
    public class CHUD {
        private const int NUM_HUD_QUADS = 128;

        /// <summary>
        /// Mission text is both measured and drawn at MISSION_FONT_SIZE. SetHintText also measures
        /// with it, while AddHintTextQuad and the hint bar draw at HINT_OBI_FONT_SIZE, so the
        /// centring math relies on the two sizes staying equal.
        /// </summary>
        public const int    MISSION_FONT_SIZE = 22;
        public const int    HINT_OBI_FONT_SIZE = 22;
        public const int    FUKIDASHI_FONT_SIZE = 22;

        /// <summary>
        /// Side length in screen pixels of each blinking cursor quad. AddBlinkingCursor shifts the
        /// point left by 12, half of this value, to centre the quad horizontally.
        /// </summary>
        private const float mfCursorWidthHeight = 24.0f;

        /// <summary>
        /// Takes every HUD quad except the chart: bar, overlay, banners, digits, cursors, speech
        /// boxes and the buttons, which CreateButtons builds on this batch. It uses the
        /// system_gra.png atlas, so the pixel source rectangles in the Add methods refer to that
        /// texture.
        /// </summary>
        private PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 mpHUDBatch;
        /// <summary>
        /// Holds only the chart panel, whose texture name carries CLocalize.Ext; AddChartQuad adds
        /// one quad per call while a chart state runs.
        /// </summary>
        private PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 mpChartBatch;
        /// <summary>
        /// View rectangle spans 0,0 to the screen size, so HUD vertices are plain screen pixels;
        /// Create computes mpm4ScreenProjection from it once.
        /// </summary>
        public PSM_Pygmy_Lib.Pyg_OrthoCamera mpCamera;
        private Matrix4 mpm4ScreenProjection;
        /// <summary>
        /// Never assigned in this class. It must be set before AddBlinkingCursor, AddMouseCursor or
        /// AddFukidashiToArena, whose view rectangle maps arena coordinates to screen pixels.
        /// </summary>
        public PSM_Pygmy_Lib.Pyg_OrthoCamera mpArenaCamera;

        public CGUI_Button mpBtnMission;
        public CGUI_Button mpBtnChart;
        public CGUI_Button mpBtnBook;
        public CGUI_Button mpBtnGiveUp;

        public CGUI_Button mpBtnYes;
        public CGUI_Button mpBtnNo;

        /// <summary>
        /// Read in the give-up wait step to start closing the dialog, and both are reset to false
        /// once the panel has shrunk; this class never sets them true itself.
        /// </summary>
        public bool mbGiveUpYesSelected;
        public bool mbGiveUpNoSelected;

        // when true, inGame must exit game scene within inGame::Update
        // Order of operations:
        // inGame sets mbExitScene=true
        // Update() : exits with value of corresponding mbExitScene
        // inGame: on receive exit values, do exit
        public bool mbExitScene;

        // when true, inGame must exit game scene within inGame::Update
        // Order of operations:
        // inGame sets mbOpenBookScene=true
        // Update() : exits with value of corresponding mbOpenBookScene
        // inGame: on receive exit values, do exit
        public bool mbOpenBookScene;


        // when false, touch controls(erase line, undo, retry...etc) that are in 
        // inGame are disabled/not responsive 
        public bool mbEnableTouchControls;

        /// <summary>
        /// Calls for a full overlay fade. Each step adds (255/20)/255 = 0.05 times the time factor
        /// to mfMakuAlpha, so at a factor of 1.0 the overlay goes from 0 to 1 in 20 calls.
        /// </summary>
        private int miMakuFadeTime = 20;
        private bool mbMakuEnabled;
        public bool IsMakuShown { 
            get { 
                return mbMakuEnabled;
            } 
            set { 
                mbMakuEnabled = value;
            }
        }
        /// <summary>
        /// Overlay opacity, kept in 0..1 by clamps in every state that changes it. It carries over
        /// between states, so a new overlay fades from whatever value the last one left.
        /// </summary>
        private float mfMakuAlpha;


        /// <summary>
        /// Once set, the matching banner grows and draws on every idle frame; nothing in this class
        /// clears these flags.
        /// </summary>
        public bool mbShowWin;
        public bool mbShowLose;

        // current process state
        public int miCurState;

        // next process state
        public int miNextState;
        
        // current step within a state
        public int miStep;

        /// <summary>
        /// Current scale of whichever panel is animating (give-up, chart, mission, win, lose); all
        /// of them share this one field. The give-up, chart, mission and hint closing steps reset
        /// it to mfTexMinScale, 0.1, while StateShowBook leaves it at mfTexMaxScale.
        /// </summary>
        public float mfTexScale = 0.1f;
        private float mfTexMaxScale = 1.0f;
        /// <summary>
        /// Target scales: the give-up panel grows to 2.0, the mission panel to 1.6, and the banners
        /// to mfTexMaxScale 1.0; panels shrink back to mfTexMinScale.
        /// </summary>
        private float mfGiveUpMaxScale = 2.00f;
        private float mfMissionMaxScale = 1.6f;
        private float mfTexMinScale = 0.1f;
        /// <summary>
        /// Number of calls to grow or shrink a panel: each call changes the scale by (target −
        /// mfTexMinScale)/15 times the time factor. For the give-up panel that is (2.0 − 0.1)/15 ≈
        /// 0.127, reaching 2.0 from 0.1 in 15 calls at factor 1.0.
        /// </summary>
        private int miTexScaleTime = 15;

        /// <summary>
        /// Values for miCurState and miNextState, dispatched in Update. STATE_NONE does nothing
        /// there, and it is the value that STATE_SHOW_MAKU and STATE_HIDE_MAKU leave in miNextState
        /// after they hand over.
        /// </summary>
        public const int STATE_IDLE = 1;
        public const int STATE_SHOW_GIVEUP = 2;
        public const int STATE_SHOW_BOOK = 3;
        public const int STATE_SHOW_MISSION = 4;
        public const int STATE_SHOW_CHART = 5;
        public const int STATE_NONE = 7;
        public const int STATE_SHOW_MAKU = 8;
        public const int STATE_HIDE_MAKU = 9;
        public const int STATE_SHOW_HINT = 10;

        /// <summary>
        /// Values for miStep inside the overlay states. STEP_IN grows and fades in, STEP_WAIT holds
        /// for input, and STEP_OUT reverses. STEP_NONE matches no case, so the state then only
        /// draws the bar, buttons, power and timer.
        /// </summary>
        public const int STEP_IN = 1;
        public const int STEP_WAIT = 2;
        public const int STEP_OUT = 3;
        public const int STEP_NONE = 4;

		// ミッションシーンでの呼び名
		public const int STATE_NORMAL = STATE_IDLE;
		/// <summary>
		/// Aliases with the same values, so code using either name reaches the same case in Update;
		/// STEP_1_GROW is STEP_IN.
		/// </summary>
		public const int STATE_GIVE_UP = STATE_SHOW_GIVEUP;
		public const int STATE_BOOK = STATE_SHOW_BOOK;
		public const int STATE_MISSION = STATE_SHOW_MISSION;
		public const int STATE_CHART = STATE_SHOW_CHART;
		public const int STEP_1_GROW = STEP_IN;

        /// <summary>
        /// Height in pixels of the bottom bar. The bar, its buttons, the timer and power rows, the
        /// hint strip and the speech-box text cut-off are all placed relative to the screen height
        /// minus this value.
        /// </summary>
        public const float OBI_HEIGHT = 61.0f;
        
        /// <summary>
        /// Full-screen touch-down listener. It is registered only while a chart, mission or hint
        /// panel waits for a tap, and it is deregistered as soon as the tap is consumed.
        /// </summary>
        private PSM_Pygmy_Lib.Pyg_GestureListener mpScreenTapListener;
        /// <summary>
        /// Set by ScreenTapped_Down and cleared by whichever wait step consumes it.
        /// </summary>
        private bool mbScreenTapped;

        /// <summary>
        /// Set false on every opening frame of an overlay state and set true only when one of them
        /// returns to STATE_IDLE; it is public and not read in this class.
        /// </summary>
        public bool mbUnpauseOkay;

        /// <summary>
        /// Mission text and its top-left corner, recomputed together by SetMissionText so the text
        /// stays centred.
        /// </summary>
        private string mstrMissionText;
        private float mfTextLeft;
        private float mfTextTop;

        public const string DEFAULT_MISSION_TEXT = "Default Misison Text";

        /// <summary>
        /// Set by SetHintText. While it is true, closing the mission panel leads into
        /// STATE_SHOW_HINT instead of idle, and that closing step clears it so the hint shows only
        /// once.
        /// </summary>
        private bool mbShowHintOnce;
        private string mstrHintText;
        private float mfHintLeft;
        private float mfHintTop;

        /// <summary>
        /// Hint bar state: whether it should be shown, its text, the centred text x, and the
        /// current and target y positions that UpdateHintObi moves between.
        /// </summary>
        private bool mbShowHintObi;
        private string mstrHintObiText;
        private float mfHintObiX;
        private float mfHintObiY;
        /// <summary>
        /// Target y while shown, set in Create to the screen height minus 91.5; the resting y is
        /// the screen height minus OBI_HEIGHT, 30.5 pixels lower.
        /// </summary>
        private float mfHintObiDestY;
        /// <summary>
        /// Pixels per call at time factor 1.0. The negative value moves the bar up while it is
        /// shown, and UpdateHintObi subtracts it to move the bar down while hidden. From rest to
        /// target, 30.5 / 2 gives 16 calls, the last one clamped.
        /// </summary>
        private float mfHintObiSpeed = -2.0f;

        /// <summary>
        /// Warning slide: mpWarningPos starts just off the right edge, the two texture rectangles
        /// alternate as it blinks, and mpv2WarningTrans holds the leftward offset accumulated so
        /// far.
        /// </summary>
        private PSM_Pygmy_Lib.Pyg_RectF mpWarningPos;
        private PSM_Pygmy_Lib.Pyg_RectF mpWarningTexYellow;
        private PSM_Pygmy_Lib.Pyg_RectF mpWarningTexRed;
        private Vector2 mpv2WarningTrans;
        private bool mbShowWarning;
        /// <summary>
        /// Calls since CreateWarning; AddWarningQuad uses this count mod 20 to pick yellow for 10
        /// calls, then red for 10.
        /// </summary>
        private int miWarningCount;

        /// <summary>
        /// Screen positions queued by AddBlinkingCursor for the next idle frame. They are drawn and
        /// cleared in UpdateBlinkingCursors, and capped at miMaxCursors so the queue stops growing
        /// while no idle frame runs.
        /// </summary>
        private List<Vector2> mpv2ListCursorCoords;
        private bool mbBlinkWhite;
        /// <summary>
        /// Accumulated time factor since the last colour flip; the colour flips when it passes
        /// mfBlinkMaxCount.
        /// </summary>
        private float mfBlinkCount;
        private float mfBlinkMaxCount = 20.0f;
        private int miMaxCursors = 20;

        /// <summary>
        /// Same queue pattern as the blinking cursors, used for the mouse cursor graphic, with its
        /// own 30-unit blink period.
        /// </summary>
        private List<Vector2> mpv2ListMouseCoords;
        private bool mbBlinkMouse;
        private float mfBlinkMouseCount;
        private float mfBlinkMouseMaxCount = 30.0f;
        private int miMaxMouseCursors = 20;

        /// <summary>
        /// Speech boxes keyed by their text, so the same string always reuses one CFukidashi.
        /// Entries are never removed; a box is drawn only on frames when it has been added again or
        /// is still animating.
        /// </summary>
        private Dictionary<String, CFukidashi> mpDictFukiText;
        /// <summary>
        /// Boxes added since the last UpdateFukidashiText. Each add counts, repeats of the same
        /// text included, and adds beyond miMaxFukiDashiCnt within one frame are ignored.
        /// </summary>
        private int miCurFukiDashiCnt;
        private int miMaxFukiDashiCnt = 3;

        /// <summary>
        /// Time factor from the latest Update call. All per-call steps in the state methods scale
        /// by it, so at 1.0 every count in these comments is a number of calls.
        /// </summary>
        private float mfTimeInterp = 1.0f;

        /// <summary>
        /// Leaves everything unset. Create must run before Update, Render or any Add call, since
        /// those use the batches, lists and dictionary that Create builds.
        /// </summary>
        public CHUD() 
        { }


        // Adds the quad used as the bar along the bottom of the screen
        private void AddObiQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float fScreenLeft = 0.0f;
            // The bar spans the full screen width and the bottom OBI_HEIGHT pixels; on a
            // 544-pixel-high screen its top is at 483.
            float fScreenTop = fScreenHeight - OBI_HEIGHT;
            float fScreenRight = fScreenWidth;
            float fScreenBottom = fScreenHeight;
            float fSurfaceLeft = 0.0f;
            float fSurfaceTop = 0.0f;
            // These UVs are written directly as fractions of the atlas rather than through
            // ConvertPixelToRelative; the same 1023 and 511 divisors appear there for other quads.
            float fSurfaceRight = 799.0f/1023.0f;
            float fSurfaceBottom = 60.0f/511.0f;
            float fSurfaceZDepth = 0.12f;
            
            float[] pfQuadVertices = {
                    fScreenLeft          , fScreenTop   , fSurfaceZDepth, 1.0f,
                    fScreenRight         , fScreenTop   , fSurfaceZDepth, 1.0f,
                    fScreenRight         , fScreenBottom, fSurfaceZDepth, 1.0f,
                    fScreenLeft          , fScreenBottom, fSurfaceZDepth, 1.0f
                    };

            float[] pfQuadUVs = {
                fSurfaceLeft       , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceBottom,
                fSurfaceLeft       , fSurfaceBottom
            };

            float[] pfQuadColors = {
                1.0f,  1.0f,  1.0f, 1.0f,
                1.0f,  1.0f,  1.0f, 1.0f,
                1.0f,  1.0f,  1.0f, 1.0f,
                1.0f,  1.0f,  1.0f, 1.0f
        };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }


        // draws a black overlay used fo darken the game behind when game paused
        private void AddMakuQuad()
        {

            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float fScreenLeft = 0.0f;
            float fScreenTop = 0.0f;
            float fScreenRight = fScreenWidth;
            // Ends one pixel short of the screen height.
            float fScreenBottom = fScreenHeight - 1.0f;
            // Left equals right and top equals bottom, so all four corners sample one atlas point.
            // The whole screen takes that texel's colour, with opacity from mfMakuAlpha.
            float fSurfaceLeft = 40.0f/1023.0f;
            float fSurfaceTop = 72.0f/511.0f;
            float fSurfaceRight = 40.0f/1023.0f;
            float fSurfaceBottom = 72.0f/511.0f;
            float fSurfaceZDepth = 0.14f;
            
            float[] pfQuadVertices = {
                    fScreenLeft          , fScreenTop   , fSurfaceZDepth, 1.0f,
                    fScreenRight         , fScreenTop   , fSurfaceZDepth, 1.0f,
                    fScreenRight         , fScreenBottom, fSurfaceZDepth, 1.0f,
                    fScreenLeft          , fScreenBottom, fSurfaceZDepth, 1.0f
                    };

            float[] pfQuadUVs = {
                fSurfaceLeft       , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceBottom,
                fSurfaceLeft       , fSurfaceBottom
            };

            float[] pfQuadColors = {
                1.0f,  1.0f,  1.0f,  mfMakuAlpha,
                1.0f,  1.0f,  1.0f,  mfMakuAlpha,
                1.0f,  1.0f,  1.0f,  mfMakuAlpha,
                1.0f,  1.0f,  1.0f,  mfMakuAlpha
            };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the give-up panel, centred horizontally, at the current mfTexScale.
        /// </summary>
        private void AddGiveUpQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float verticalOffset = fScreenHeight*0.15f; // move banner up by this amount
            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(240, 63, 330, 92);
            // Width and height scale, but the top uses the unscaled source height, so the panel
            // grows down and outward from a fixed top edge. On a 960x544 screen at scale 2.0, the
            // 90x29 source becomes 180x58 with its top-left at (390, 161.4).
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenWidth/2.0f - (float)recFrom.Width*mfTexScale/2.0f,
                fScreenHeight/2.0f - (float)recFrom.Height - verticalOffset, 
                new Vector2((float)recFrom.Width * mfTexScale, (float)recFrom.Height * mfTexScale) );
            // Converted only after recTo has used the pixel width and height; from here on recFrom
            // is used only for the UV array.
            recFrom.ConvertPixelToRelative(1023.0f, 511.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the chart panel into the chart batch, centred on screen in both axes at
        /// mfTexScale.
        /// </summary>
        private void AddChartQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            // The chart source is 960x544 pixels of its texture; recTo uses that size times the
            // scale.
            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(0, 0, 960f, 544f);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenWidth/2.0f - (float)recFrom.Width*mfTexScale/2.0f,
                fScreenHeight/2.0f - (float)recFrom.Height*mfTexScale/2.0f, 
                new Vector2((float)recFrom.Width * mfTexScale, (float)recFrom.Height * mfTexScale) );
            float fTempScale;
            // If the scaled panel overhangs the bottom, it is rebuilt at the screen height divided
            // by its bottom edge. At 544 high and scale 1.2 the panel is 652.8 tall with its
            // bottom at 598.4, so the new scale is 544/598.4 ≈ 0.909, giving a 494.5-tall panel
            // that fits.
            if ( recTo.Bottom > fScreenHeight ) {
                fTempScale = fScreenHeight / recTo.Bottom;
                recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                    fScreenWidth/2.0f - (float)recFrom.Width*fTempScale/2.0f,
                    fScreenHeight/2.0f - (float)recFrom.Height*fTempScale/2.0f, 
                    new Vector2((float)recFrom.Width * fTempScale, (float)recFrom.Height * fTempScale) );
            }




            // This texture is converted with 1024 by 1024, unlike the 1023 by 511 and the 1024 by
            // 512 used for the atlas quads.
            recFrom.ConvertPixelToRelative(1024.0f, 1024.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpChartBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the mission panel the same way as the give-up panel: centred horizontally, with a
        /// fixed top at mid-screen minus the source height minus 15% of the screen height.
        /// </summary>
        private void AddMissionQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            float verticalOffset = fScreenHeight*0.15f; // move banner up by this amount

            // Same source rectangle as the mission button in CreateButtons.
            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(64, 63, 158, 90);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenWidth/2.0f - (float)recFrom.Width*mfTexScale/2.0f,
                fScreenHeight/2.0f - (float)recFrom.Height - verticalOffset, 
                new Vector2((float)recFrom.Width * mfTexScale, (float)recFrom.Height * mfTexScale));
            recFrom.ConvertPixelToRelative(1023.0f, 511.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            
            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues no quad; it hands the mission text, positioned by SetMissionText, to Pyg_Text at
        /// scale 1.0.
        /// </summary>
        private void AddMissionTextQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            Pyg_Text.DrawStaticText(mfTextLeft, mfTextTop, MISSION_FONT_SIZE, mstrMissionText, 1.0f);
        }

        private void AddHintTextQuad()
        {

            // Draws at the position SetHintText computed. Text is only queued here; Render draws
            // it with Pyg_Text.RenderAll after both batches.
            Pyg_Text.DrawStaticText(mfHintLeft, mfHintTop, HINT_OBI_FONT_SIZE, mstrHintText, 1.0f);
        }

        /// <summary>
        /// Queues a translucent strip above the bottom bar, reaching from just above mfHintObiY
        /// down to the bar's top. It also queues the hint text once the strip has arrived.
        /// </summary>
        private void AddHintObiQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            float fObiScreenLeft = 0.0f;
            // Math.Min keeps the top from dropping below the bar's top. On a 544-high screen with
            // y at its target of 452.5, the top is 452.5 − 5.44 = 447.06 and the strip is about
            // 35.9 pixels tall.
            float fObiScreenTop = Math.Min( fScreenHeight - OBI_HEIGHT, mfHintObiY - fScreenHeight*0.01f );
            float fObiScreenRight = fScreenWidth;
            float fObiScreenBottom = fScreenHeight - OBI_HEIGHT;
            float fObiSurfaceZDepth = 0.14f;
            // Single-point UVs, as in the overlay quad, with a fixed alpha of 0.7 instead of
            // mfMakuAlpha.
            float fSurfaceLeft = 40.0f/1023.0f;
            float fSurfaceTop = 72.0f/511.0f;
            float fSurfaceRight = 40.0f/1023.0f;
            float fSurfaceBottom = 72.0f/511.0f;
                
            float[] pfQuadVertices = {
                    fObiScreenLeft          , fObiScreenTop   , fObiSurfaceZDepth, 1.0f,
                    fObiScreenRight         , fObiScreenTop   , fObiSurfaceZDepth, 1.0f,
                    fObiScreenRight         , fObiScreenBottom, fObiSurfaceZDepth, 1.0f,
                    fObiScreenLeft          , fObiScreenBottom, fObiSurfaceZDepth, 1.0f
                    };

            float[] pfQuadUVs = {
                fSurfaceLeft       , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceTop   ,
                fSurfaceRight      , fSurfaceBottom,
                fSurfaceLeft       , fSurfaceBottom
            };

            float[] pfQuadColors = {
                1.0f,  1.0f,  1.0f,  0.7f,
                1.0f,  1.0f,  1.0f,  0.7f,
                1.0f,  1.0f,  1.0f,  0.7f,
                1.0f,  1.0f,  1.0f,  0.7f
        };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );


            // Exact equality works because UpdateHintObi clamps mfHintObiY to mfHintObiDestY on
            // arrival, so the text appears only once the strip has stopped moving.
            if ( mfHintObiY == mfHintObiDestY ) {
                Pyg_Text.DrawStaticText(mfHintObiX,mfHintObiY,HINT_OBI_FONT_SIZE,mstrHintObiText,1.0f);
            }
        }
        

        /// <summary>
        /// Queues a speech box as nine pieces around the text rectangle, then its text if the box
        /// lies wholly above the bottom bar.
        /// </summary>
        private void AddFukidashiQuad(CFukidashi pFukiDashi)
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            
            // recToSave is the text area itself; recTo is padded by 3 pixels per side and then
            // used to place the border pieces.
            PSM_Pygmy_Lib.Pyg_RectF recToSave = new PSM_Pygmy_Lib.Pyg_RectF(pFukiDashi.mpFukiRect);

            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(pFukiDashi.mpFukiRect);
            // Ratio of the 3-pixel border to the unpadded width, taken before padding. With a
            // 100-wide text area the ratio is 0.03. The padded width of 106 then gives a border of
            // 3.18, and at animation scale 0.5 the scaled 53 gives 1.59, so the border shrinks
            // with the box.
            float fOneOverScale = 3.0f/recTo.Width;

            recTo.Left -= 3.0f;
            recTo.Top -= 3.0f;
            recTo.Width += 6.0f;
            recTo.Height += 6.0f;

            // Both rectangles shrink or grow about their centres by the current animation scale,
            // which keeps the border and the text aligned.
            if ( pFukiDashi.mbScaleAnimEnabled ) {
                recTo.ScaleAboutCenter(pFukiDashi.mfScaleCurrent);
                recToSave.ScaleAboutCenter(pFukiDashi.mfScaleCurrent);
            }

            // shadow dist from left edge
            float fShadowDistX = fOneOverScale*recTo.Width;
            
            
            // Top Left
            PSM_Pygmy_Lib.Pyg_RectF recFukiTopLeft = new PSM_Pygmy_Lib.Pyg_RectF(
                    recTo.Left                , 
                    recTo.Top                   ,
                    new Vector2(fShadowDistX,fShadowDistX));
            // Top Middle
            PSM_Pygmy_Lib.Pyg_RectF recFukiTopMid = new PSM_Pygmy_Lib.Pyg_RectF(
                recFukiTopLeft.Right  ,
                recFukiTopLeft.Top              ,
                new Vector2(recToSave.Width,fShadowDistX)

            );

            // Top Right
            PSM_Pygmy_Lib.Pyg_RectF recFukiTopRight = new PSM_Pygmy_Lib.Pyg_RectF(
                    recFukiTopMid.Right     ,
                    recFukiTopMid.Top   ,
                    new Vector2(fShadowDistX,fShadowDistX)
                );
            // Left
            PSM_Pygmy_Lib.Pyg_RectF recFukiLeft = new PSM_Pygmy_Lib.Pyg_RectF( 
                    recFukiTopLeft.Left,
                    recFukiTopLeft.Bottom, 
                    new Vector2(fShadowDistX, recToSave.Height)
                );
            
            // middle
            PSM_Pygmy_Lib.Pyg_RectF recFukiMiddle = new PSM_Pygmy_Lib.Pyg_RectF(
                    recFukiLeft.Right  , 
                    recFukiLeft.Top    , 
                    new Vector2(recToSave.Width, recToSave.Height)
                );

            // right
            PSM_Pygmy_Lib.Pyg_RectF recFukiRight = new PSM_Pygmy_Lib.Pyg_RectF( 
                recFukiMiddle.Right, 
                recFukiMiddle.Top,
                new Vector2(fShadowDistX, recToSave.Height)
                );

            // bottom left 
            PSM_Pygmy_Lib.Pyg_RectF recFukiBottomLeft = new PSM_Pygmy_Lib.Pyg_RectF(
                recFukiLeft.Left,
                recFukiLeft.Bottom,
                new Vector2(fShadowDistX,fShadowDistX)
                );

            // bottom middle
            PSM_Pygmy_Lib.Pyg_RectF recFukiBottomMid = new PSM_Pygmy_Lib.Pyg_RectF(
                recFukiBottomLeft.Right ,
                recFukiBottomLeft.Top   ,
                new Vector2(recToSave.Width,fShadowDistX)
                );

            // bottom right
            PSM_Pygmy_Lib.Pyg_RectF recFukiBottomRight = new PSM_Pygmy_Lib.Pyg_RectF(
                recFukiBottomMid.Right  ,
                recFukiBottomMid.Top    ,
                new Vector2(fShadowDistX,fShadowDistX)
                );

            // The nine rectangles tile a 3x3 grid from recTo's top-left. Corners are squares of
            // side fShadowDistX, the top and bottom edges are as wide as the text area, the left
            // and right edges are as tall as it, and the middle is exactly the text area.
            float fZDepth = 0.14f;


            
            
            // top left
            float[] pfQuadVertices = {
                                                recFukiTopLeft.Left , recFukiTopLeft.Top   , fZDepth, 1.0f,
                                                recFukiTopLeft.Right, recFukiTopLeft.Top   , fZDepth, 1.0f,
                                                recFukiTopLeft.Right, recFukiTopLeft.Bottom, fZDepth, 1.0f,
                                                recFukiTopLeft.Left , recFukiTopLeft.Bottom, fZDepth, 1.0f
                                                };

            // Fixed atlas UVs for each piece; corner and edge pieces share their U and V bounds
            // with their neighbours, so the nine UV boxes meet edge to edge just as the
            // destination pieces do.
            float[] pfQuadUVs = {
                                    0.375366568914956f,0.250489236790607f,
                                    0.378299120234604f, 0.250489236790607f,
                                    0.378299120234604f, 0.2563600782778865f,
                                    0.375366568914956f, 0.2563600782778865f
                                    };

            // All nine pieces use alpha 0.7, and this colour array is reused unchanged for every
            // piece.
            float[] pfQuadColors = {
                                        1.0f,  1.0f,  1.0f,  0.7f,
                                        1.0f,  1.0f,  1.0f,  0.7f,
                                        1.0f,  1.0f,  1.0f,  0.7f,
                                        1.0f,  1.0f,  1.0f,  0.7f
                                      };
            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // top middle

            pfQuadVertices[0]  = recFukiTopMid.Left ;
            // For each further piece only the x and y slots (0, 1, 4, 5, 8, 9, 12, 13) are
            // overwritten; z stays at fZDepth and w at 1.0 from the first initialiser.
            pfQuadVertices[1]  = recFukiTopMid.Top   ;
            pfQuadVertices[4] = recFukiTopMid.Right;
            pfQuadVertices[5] =  recFukiTopMid.Top   ;
            pfQuadVertices[8] =  recFukiTopMid.Right;
            pfQuadVertices[9] = recFukiTopMid.Bottom;
            pfQuadVertices[12] =  recFukiTopMid.Left ;
            pfQuadVertices[13] = recFukiTopMid.Bottom;

            // Even slots hold U and odd slots hold V for the four corners, in top-left, top-right,
            // bottom-right, bottom-left order, matching the vertex order.
            pfQuadUVs[0] = 0.378299120234604f;
            pfQuadUVs[2] = 0.403714565004887f;
            pfQuadUVs[4] = 0.403714565004887f;
            pfQuadUVs[6] = 0.378299120234604f;

            pfQuadUVs[1] = 0.250489236790607f;
            pfQuadUVs[3] = 0.250489236790607f;
            pfQuadUVs[5] = 0.307240704500978f;
            pfQuadUVs[7] = 0.307240704500978f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // top right

            pfQuadVertices[0]  = recFukiTopRight.Left ;
            pfQuadVertices[1]  = recFukiTopRight.Top   ;
            pfQuadVertices[4] = recFukiTopRight.Right;
            pfQuadVertices[5] =  recFukiTopRight.Top   ;
            pfQuadVertices[8] =  recFukiTopRight.Right;
            pfQuadVertices[9] = recFukiTopRight.Bottom;
            pfQuadVertices[12] =  recFukiTopRight.Left ;
            pfQuadVertices[13] = recFukiTopRight.Bottom;

            pfQuadUVs[0] = 0.403714565004887f;
            pfQuadUVs[2] = 0.406647116324535f;
            pfQuadUVs[4] = 0.406647116324535f;
            pfQuadUVs[6] = 0.403714565004887f;

            pfQuadUVs[1] = 0.250489236790607f;
            pfQuadUVs[3] = 0.250489236790607f;
            pfQuadUVs[5] = 0.2563600782778865f;
            pfQuadUVs[7] = 0.2563600782778865f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // left

            pfQuadVertices[0]  = recFukiLeft.Left ;
            pfQuadVertices[1]  = recFukiLeft.Top   ;
            pfQuadVertices[4] = recFukiLeft.Right;
            pfQuadVertices[5] =  recFukiLeft.Top   ;
            pfQuadVertices[8] =  recFukiLeft.Right;
            pfQuadVertices[9] = recFukiLeft.Bottom;
            pfQuadVertices[12] =  recFukiLeft.Left ;
            pfQuadVertices[13] = recFukiLeft.Bottom;

            pfQuadUVs[0] = 0.375366568914956f;
            pfQuadUVs[2] = 0.378299120234604f;
            pfQuadUVs[4] = 0.378299120234604f;
            pfQuadUVs[6] = 0.375366568914956f;

            pfQuadUVs[1] = 0.2563600782778865f;
            pfQuadUVs[3] = 0.2563600782778865f;
            pfQuadUVs[5] = 0.307240704500978f;
            pfQuadUVs[7] = 0.307240704500978f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );


            // middle

            pfQuadVertices[0]  = recFukiMiddle.Left ;
            pfQuadVertices[1]  = recFukiMiddle.Top   ;
            pfQuadVertices[4] = recFukiMiddle.Right;
            pfQuadVertices[5] =  recFukiMiddle.Top   ;
            pfQuadVertices[8] =  recFukiMiddle.Right;
            pfQuadVertices[9] = recFukiMiddle.Bottom;
            pfQuadVertices[12] =  recFukiMiddle.Left ;
            pfQuadVertices[13] = recFukiMiddle.Bottom;

            pfQuadUVs[0] = 0.378299120234604f;
            pfQuadUVs[2] = 0.403714565004887f;
            pfQuadUVs[4] = 0.403714565004887f;
            pfQuadUVs[6] = 0.378299120234604f;

            pfQuadUVs[1] = 0.2563600782778865f;
            pfQuadUVs[3] = 0.2563600782778865f;
            pfQuadUVs[5] = 0.30724070450097844f;
            pfQuadUVs[7] = 0.30724070450097844f;


            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // right 
            pfQuadVertices[0]  = recFukiRight.Left ;
            pfQuadVertices[1]  = recFukiRight.Top   ;
            pfQuadVertices[4] = recFukiRight.Right;
            pfQuadVertices[5] =  recFukiRight.Top   ;
            pfQuadVertices[8] =  recFukiRight.Right;
            pfQuadVertices[9] = recFukiRight.Bottom;
            pfQuadVertices[12] =  recFukiRight.Left ;
            pfQuadVertices[13] = recFukiRight.Bottom;

            pfQuadUVs[0] = 0.403714565004887f;
            pfQuadUVs[2] = 0.406647116324535f;
            pfQuadUVs[4] = 0.406647116324535f;
            pfQuadUVs[6] = 0.403714565004887f;
            pfQuadUVs[1] = 0.2563600782778865f;
            pfQuadUVs[3] = 0.2563600782778865f;
            pfQuadUVs[5] = 0.307240704500978f;
            pfQuadUVs[7] = 0.307240704500978f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // bottom left
            pfQuadVertices[0]  = recFukiBottomLeft.Left ;
            pfQuadVertices[1]  = recFukiBottomLeft.Top   ;
            pfQuadVertices[4] = recFukiBottomLeft.Right;
            pfQuadVertices[5] =  recFukiBottomLeft.Top   ;
            pfQuadVertices[8] =  recFukiBottomLeft.Right;
            pfQuadVertices[9] = recFukiBottomLeft.Bottom;
            pfQuadVertices[12] =  recFukiBottomLeft.Left ;
            pfQuadVertices[13] = recFukiBottomLeft.Bottom;

            pfQuadUVs[0] = 0.375366568914956f;
            pfQuadUVs[2] = 0.378299120234604f;
            pfQuadUVs[4] = 0.378299120234604f;
            pfQuadUVs[6] = 0.375366568914956f;
            pfQuadUVs[1] = 0.30724070450097844f;
            pfQuadUVs[3] = 0.30724070450097844f;
            pfQuadUVs[5] = 0.31311154598825827f;
            pfQuadUVs[7] = 0.31311154598825827f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
            
            // bottom mid
            pfQuadVertices[0]  = recFukiBottomMid.Left ;
            pfQuadVertices[1]  = recFukiBottomMid.Top   ;
            pfQuadVertices[4] = recFukiBottomMid.Right;
            pfQuadVertices[5] =  recFukiBottomMid.Top   ;
            pfQuadVertices[8] =  recFukiBottomMid.Right;
            pfQuadVertices[9] = recFukiBottomMid.Bottom;
            pfQuadVertices[12] =  recFukiBottomMid.Left ;
            pfQuadVertices[13] = recFukiBottomMid.Bottom;

            pfQuadUVs[0] = 0.378299120234604f;
            pfQuadUVs[2] = 0.403714565004887f;
            pfQuadUVs[4] = 0.403714565004887f;
            pfQuadUVs[6] = 0.378299120234604f;
            pfQuadUVs[1] = 0.30724070450097844f;
            pfQuadUVs[3] = 0.30724070450097844f;
            pfQuadUVs[5] = 0.31311154598825827f;
            pfQuadUVs[7] = 0.31311154598825827f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            // bottom right
            pfQuadVertices[0]  = recFukiBottomRight.Left ;
            pfQuadVertices[1]  = recFukiBottomRight.Top   ;
            pfQuadVertices[4] = recFukiBottomRight.Right;
            pfQuadVertices[5] =  recFukiBottomRight.Top   ;
            pfQuadVertices[8] =  recFukiBottomRight.Right;
            pfQuadVertices[9] = recFukiBottomRight.Bottom;
            pfQuadVertices[12] =  recFukiBottomRight.Left ;
            pfQuadVertices[13] = recFukiBottomRight.Bottom;

            pfQuadUVs[0] = 0.403714565004887f;
            pfQuadUVs[2] = 0.406647116324535f;
            pfQuadUVs[4] = 0.406647116324535f;
            pfQuadUVs[6] = 0.403714565004887f;
            pfQuadUVs[1] = 0.30724070450097844f;
            pfQuadUVs[3] = 0.30724070450097844f;
            pfQuadUVs[5] = 0.31311154598825827f;
            pfQuadUVs[7] = 0.31311154598825827f;

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        		
            // The text is skipped, while the frame still draws, when the box bottom lies below the
            // bar's top at the screen height minus OBI_HEIGHT. The text is drawn at the box's
            // mfScaleCurrent.
            if ( recToSave.Bottom <= (fScreenHeight - OBI_HEIGHT) ) {
                Pyg_Text.DrawStaticText(recToSave.Left,recToSave.Top,
                    pFukiDashi.FontSize,pFukiDashi.Text,pFukiDashi.mfScaleCurrent);
            }
        }

        /// <summary>
        /// Queues the power icon just left of the right-aligned digits. numDigits must match the
        /// count given to AddMoriPowerDigitQuad so that the icon and digits line up.
        /// </summary>
        private void AddMoriPowerIconQuad(int numDigits) {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            // Used only for its 34-pixel width and height; recSrc repeats the same coordinates for
            // conversion to UVs.
            PSM_Pygmy_Lib.Pyg_RectF recIcon = new PSM_Pygmy_Lib.Pyg_RectF(0x80,0x80,0xA2,0xA2);

            float fNumDigits = (float)numDigits;
            // The digits end at 98% of the screen width at 16 pixels each, so the icon's left is
            // that edge minus 34 minus 16 per digit. At 960 wide with three digits: 940.8 − 34 −
            // 48 = 858.8.
            float power_icon_left = fScreenWidth*0.98f - (recIcon.Width + fNumDigits*16.0f);
            float power_icon_top =  fScreenHeight - OBI_HEIGHT + (float)(27.0f);
            PSM_Pygmy_Lib.Pyg_RectF recDest = new PSM_Pygmy_Lib.Pyg_RectF(power_icon_left, 
                                                            power_icon_top, 
                                                            new Vector2( (float)recIcon.Width, 
                                                                         (float)recIcon.Height));
        
            PSM_Pygmy_Lib.Pyg_RectF recSrc = new PSM_Pygmy_Lib.Pyg_RectF(  (float)(0x80), 
                                                            (float)(0x80), 
                                                            (float)(0xA2), 
                                                            (float)(0xA2));
            // Only recSrc is converted; recDest keeps pixel sizes.
            recSrc.ConvertPixelToRelative(1024.0f, 512.0f);

            float fZDepth = 0.1f;

            float[] pfQuadVertices = {
                                        recDest.Left , recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Bottom, fZDepth, 1.0f,
                                        recDest.Left , recDest.Bottom, fZDepth, 1.0f
                                        };

            float[] pfQuadUVs = {
                                        recSrc.Left  , recSrc.Top   ,
                                        recSrc.Right , recSrc.Top   ,
                                        recSrc.Right , recSrc.Bottom,
                                        recSrc.Left  , recSrc.Bottom
                                        };

            float[] pfQuadColors = {
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f
                                    };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues one digit of the power value; digitPlaceFromLeft is zero-based and counts from
        /// the left of a run totalNumDigits long.
        /// </summary>
        private void AddMoriPowerDigitQuad( int totalNumDigits,
                                            int digitPlaceFromLeft,
                                            int digitValue ) {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            // Digits sit in 32-pixel cells along one atlas row starting at y 96. The glyph is the
            // 16-pixel span from 8 to 24 within its cell and is 32 pixels tall; digit 3 uses x 104
            // to 120.
            PSM_Pygmy_Lib.Pyg_RectF recDigit = new PSM_Pygmy_Lib.Pyg_RectF(digitValue*32+0x08,96,digitValue*32+24,128);

            float fTotalDigits = (float)totalNumDigits;
            float fDigitPlacement = (float)digitPlaceFromLeft;
            // Right-aligned at 98% of the width. At 960 wide with three digits, places 0, 1 and 2
            // start at 892.8, 908.8 and 924.8, and the last one ends at 940.8.
            float power_num_left = fScreenWidth*0.98f - (fTotalDigits*16.0f) + (fDigitPlacement*16.0f);
             float power_num_top =  fScreenHeight - OBI_HEIGHT + (float)(27.0f);
            PSM_Pygmy_Lib.Pyg_RectF recDest = new PSM_Pygmy_Lib.Pyg_RectF(power_num_left, power_num_top, 
                                                            new Vector2( (float)recDigit.Width, (float)recDigit.Height));
        
            recDigit.ConvertPixelToRelative(1024.0f, 512.0f);

            float fZDepth = 0.1f;

            float[] pfQuadVertices = {
                                        recDest.Left , recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Bottom, fZDepth, 1.0f,
                                        recDest.Left , recDest.Bottom, fZDepth, 1.0f
                                        };

            float[] pfQuadUVs = {
                                        recDigit.Left  , recDigit.Top   ,
                                        recDigit.Right , recDigit.Top   ,
                                        recDigit.Right , recDigit.Bottom,
                                        recDigit.Left  , recDigit.Bottom
                                        };

            float[] pfQuadColors = {
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f
                                    };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the timer label at the left of the bar and two separator glyphs. The digits come
        /// from AddTimeDigitQuads, and these positions assume its spacing.
        /// </summary>
        private void AddTimeQuad() {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            // The label is 61 pixels wide, equal to OBI_HEIGHT, which AddTimeDigitQuads adds so
            // the hours start right after the label.
            PSM_Pygmy_Lib.Pyg_RectF recSrc = new PSM_Pygmy_Lib.Pyg_RectF(0, 62, 61, 88);
            float timeLeft = fScreenWidth*0.02f;
            // Same row as the power digits, 27 pixels below the bar's top.
            float timeTop = fScreenHeight - OBI_HEIGHT + (float)(27.0f);
            PSM_Pygmy_Lib.Pyg_RectF recDest = new PSM_Pygmy_Lib.Pyg_RectF(timeLeft, 
                                                            timeTop, 
                                                            new Vector2( (float)recSrc.Width, 
                                                                         (float)recSrc.Height));
        
            recSrc.ConvertPixelToRelative(1024.0f, 512.0f);

            float fZDepth = 0.1f;

            float[] pfQuadVertices = {
                                                    recDest.Left , recDest.Top   , fZDepth, 1.0f,
                                                    recDest.Right, recDest.Top   , fZDepth, 1.0f,
                                                    recDest.Right, recDest.Bottom, fZDepth, 1.0f,
                                                    recDest.Left , recDest.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recSrc.Left  , recSrc.Top   ,
                                                    recSrc.Right , recSrc.Top   ,
                                                    recSrc.Right , recSrc.Bottom,
                                                    recSrc.Left  , recSrc.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                    };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );

            PSM_Pygmy_Lib.Pyg_RectF recSlash = new PSM_Pygmy_Lib.Pyg_RectF(328, 96, 344, 128);
            // timeLeft + OBI_HEIGHT is where the hour digits start, and adding two 16-pixel digits
            // (32) puts the first separator right after the hours. At 960 wide: 19.2 + 61 + 32 =
            // 112.2.
            float slashLeft = timeLeft +  OBI_HEIGHT + 32.0f;
            PSM_Pygmy_Lib.Pyg_RectF recDestSlash = new PSM_Pygmy_Lib.Pyg_RectF(slashLeft,timeTop,
                    new Vector2( recSlash.Width, recSlash.Height));
        
            recSlash.ConvertPixelToRelative(1024.0f, 512.0f);

            float[] pfQuadSlashVertices = {
                                                    recDestSlash.Left , recDestSlash.Top   , fZDepth, 1.0f,
                                                    recDestSlash.Right, recDestSlash.Top   , fZDepth, 1.0f,
                                                    recDestSlash.Right, recDestSlash.Bottom, fZDepth, 1.0f,
                                                    recDestSlash.Left , recDestSlash.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadSlashUVs = {
                                                    recSlash.Left  , recSlash.Top   ,
                                                    recSlash.Right , recSlash.Top   ,
                                                    recSlash.Right , recSlash.Bottom,
                                                    recSlash.Left  , recSlash.Bottom
                                                    };

            mpHUDBatch.AddQuad( pfQuadSlashVertices, pfQuadSlashUVs, pfQuadColors );

            // Second slash
            recDestSlash.Left = recDestSlash.Left + recDestSlash.Width + 32.0f;
            // Moved past itself plus two minute digits, so at 960 wide this second separator
            // starts at 112.2 + 16 + 32 = 160.2. That matches the 16-pixel gap AddTimeDigitQuads
            // leaves before the seconds.
            float[] pfQuadSlashVertices2 = {
                                                    recDestSlash.Left , recDestSlash.Top   , fZDepth, 1.0f,
                                                    recDestSlash.Right, recDestSlash.Top   , fZDepth, 1.0f,
                                                    recDestSlash.Right, recDestSlash.Bottom, fZDepth, 1.0f,
                                                    recDestSlash.Left , recDestSlash.Bottom, fZDepth, 1.0f
                                                    };
            mpHUDBatch.AddQuad( pfQuadSlashVertices2, pfQuadSlashUVs, pfQuadColors );

        }




        /// <summary>
        /// Queues six digits, HH MM SS, on the bar; each value is first clamped to 99 so that it
        /// fits in two digits.
        /// </summary>
        private void AddTimeDigitQuads( int iHours, int iMins, int iSecs ) {
            // no digit greater than 99
            if ( iHours > 99 ) {
                iHours = 99;
            }
            if ( iMins > 99 ) {
                iMins = 99;
            }
            if ( iSecs > 99 ) {
                iSecs = 99;
            }

            // HOURS
            int iHoursOnes = iHours % 10;
            // Subtracting the ones before dividing gives the tens: for 47, the ones digit is 7 and
            // the tens digit is (47 − 7)/10 = 4.
            int iHoursTens = (iHours - iHoursOnes)/10;

            // tens hours
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            PSM_Pygmy_Lib.Pyg_RectF recDigitTensHours = new PSM_Pygmy_Lib.Pyg_RectF(iHoursTens*32+0x08,96,iHoursTens*32+24,128);

            // The hours start right after the 61-pixel label from AddTimeQuad; at 960 wide that is
            // 19.2 + 61 = 80.2.
            float timeLeft = fScreenWidth*0.02f + (float)(OBI_HEIGHT);
            float timeTop = fScreenHeight - OBI_HEIGHT + (float)(27.0f);
            PSM_Pygmy_Lib.Pyg_RectF recDest = new PSM_Pygmy_Lib.Pyg_RectF(timeLeft, 
                                                            timeTop, 
                                                            new Vector2( (float)recDigitTensHours.Width, 
                                                                         (float)recDigitTensHours.Height));
        
            recDigitTensHours.ConvertPixelToRelative(1024.0f, 512.0f);

            float fZDepth = 0.1f;

            float[] pfQuadVertices = {
                                        recDest.Left , recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Top   , fZDepth, 1.0f,
                                        recDest.Right, recDest.Bottom, fZDepth, 1.0f,
                                        recDest.Left , recDest.Bottom, fZDepth, 1.0f
                                        };

            float[] pfQuadUVs = {
                                        recDigitTensHours.Left  , recDigitTensHours.Top   ,
                                        recDigitTensHours.Right , recDigitTensHours.Top   ,
                                        recDigitTensHours.Right , recDigitTensHours.Bottom,
                                        recDigitTensHours.Left  , recDigitTensHours.Bottom
                                        };

            float[] pfQuadColors = {
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f,
                                        1.0f,  1.0f,  1.0f,  1.0f
                                    };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
            
            // ones column 
            PSM_Pygmy_Lib.Pyg_RectF recDigitOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(iHoursOnes*32+0x08,96,iHoursOnes*32+24,128);
            
            // Each next digit starts at the previous destination's right edge, so the two digits
            // of a pair touch.
            float timeLeftOnes = recDest.Right;
            PSM_Pygmy_Lib.Pyg_RectF recDestOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(timeLeftOnes,timeTop,
                new Vector2( (float)recDigitOnesHours.Width, (float)recDigitOnesHours.Height));
        
            recDigitOnesHours.ConvertPixelToRelative(1024.0f, 512.0f);

            float[] pfQuadOnesHoursVertices = {
                                                        recDestOnesHours.Left , recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Bottom, fZDepth, 1.0f,
                                                        recDestOnesHours.Left , recDestOnesHours.Bottom, fZDepth, 1.0f
                                                        };

            float[] pfQuadHoursUVs = {
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Bottom,
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Bottom
                                                        };

            mpHUDBatch.AddQuad( pfQuadOnesHoursVertices, pfQuadHoursUVs, pfQuadColors );

            // UPDATE RECTS
            recDigitOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(iMins/10*32+0x08,96,iMins/10*32+24,128);
            // The extra 16 pixels leave the gap where AddTimeQuad draws a separator. Minutes use
            // iMins/10 and iMins%10 rather than the subtract-and-divide form used for hours, which
            // gives the same result for non-negative values.
            timeLeftOnes = recDestOnesHours.Right+16.0f;
            recDestOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(timeLeftOnes,timeTop,
                new Vector2( (float)recDigitOnesHours.Width, (float)recDigitOnesHours.Height));
        
            recDigitOnesHours.ConvertPixelToRelative(1024.0f, 512.0f);

            pfQuadOnesHoursVertices = new float[] {
                                                        recDestOnesHours.Left , recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Bottom, fZDepth, 1.0f,
                                                        recDestOnesHours.Left , recDestOnesHours.Bottom, fZDepth, 1.0f
                                                        };

            pfQuadHoursUVs = new float[] {
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Bottom,
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Bottom
                                                        };

            mpHUDBatch.AddQuad( pfQuadOnesHoursVertices, pfQuadHoursUVs, pfQuadColors );
            
            recDigitOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(iMins%10*32+0x08,96,iMins%10*32+24,128);
            timeLeftOnes = recDestOnesHours.Right;
            recDestOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(timeLeftOnes,timeTop,
                new Vector2( (float)recDigitOnesHours.Width, (float)recDigitOnesHours.Height));
        
            recDigitOnesHours.ConvertPixelToRelative(1024.0f, 512.0f);

            pfQuadOnesHoursVertices = new float[] {
                                                        recDestOnesHours.Left , recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Bottom, fZDepth, 1.0f,
                                                        recDestOnesHours.Left , recDestOnesHours.Bottom, fZDepth, 1.0f
                                                        };

            pfQuadHoursUVs = new float[] {
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Bottom,
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Bottom
                                                        };

            mpHUDBatch.AddQuad( pfQuadOnesHoursVertices, pfQuadHoursUVs, pfQuadColors );
            
            recDigitOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(iSecs/10*32+0x08,96,iSecs/10*32+24,128);
            // Same 16-pixel gap before the seconds; at 960 wide the two seconds digits start at
            // 176.2 and 192.2.
            timeLeftOnes = recDestOnesHours.Right+16.0f;
            recDestOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(timeLeftOnes,timeTop,
                new Vector2( (float)recDigitOnesHours.Width, (float)recDigitOnesHours.Height));
        
            recDigitOnesHours.ConvertPixelToRelative(1024.0f, 512.0f);

            pfQuadOnesHoursVertices = new float[] {
                                                        recDestOnesHours.Left , recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Bottom, fZDepth, 1.0f,
                                                        recDestOnesHours.Left , recDestOnesHours.Bottom, fZDepth, 1.0f
                                                        };

            pfQuadHoursUVs = new float[] {
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Bottom,
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Bottom
                                                        };

            mpHUDBatch.AddQuad( pfQuadOnesHoursVertices, pfQuadHoursUVs, pfQuadColors );

         
            recDigitOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(iSecs%10*32+0x08,96,iSecs%10*32+24,128);
            timeLeftOnes = recDestOnesHours.Right;
            recDestOnesHours = new PSM_Pygmy_Lib.Pyg_RectF(timeLeftOnes,timeTop,
                new Vector2( (float)recDigitOnesHours.Width, (float)recDigitOnesHours.Height));
        
            recDigitOnesHours.ConvertPixelToRelative(1024.0f, 512.0f);

            pfQuadOnesHoursVertices = new float[] {
                                                        recDestOnesHours.Left , recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Top   , fZDepth, 1.0f,
                                                        recDestOnesHours.Right, recDestOnesHours.Bottom, fZDepth, 1.0f,
                                                        recDestOnesHours.Left , recDestOnesHours.Bottom, fZDepth, 1.0f
                                                        };

            pfQuadHoursUVs = new float[] {
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Top   ,
                                                        recDigitOnesHours.Right , recDigitOnesHours.Bottom,
                                                        recDigitOnesHours.Left  , recDigitOnesHours.Bottom
                                                        };

            mpHUDBatch.AddQuad( pfQuadOnesHoursVertices, pfQuadHoursUVs, pfQuadColors );
        }




        /// <summary>
        /// Builds the four bar buttons in one row on the HUD batch, plus the hidden Yes/No pair for
        /// the give-up dialog; mpHUDBatch must already exist.
        /// </summary>
        private void CreateButtons() {
            float fBtnScale = 1.0f;
            float fWndScale = 2.0f;
            float fInButtonOffsetFromTop = (float)30.0f;
            float fXButtonOffset = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width*0.05f;

            float fScreenWidth = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height;
            // The buttons are laid out inside a band from 22% to 85% of the screen width, starting
            // 18 pixels below the bar's top and reaching the screen bottom.
            float fObiButtonLeft    = fScreenWidth*0.22f;
            float fObiButtonTop     = fScreenHeight - OBI_HEIGHT + 18.0f;
            float fObiButtonRight   = fScreenWidth - (fScreenWidth*0.15f);
            float fObiButtonBottom  = fScreenHeight;
            PSM_Pygmy_Lib.Pyg_RectF recBoundSquare   = new PSM_Pygmy_Lib.Pyg_RectF(fObiButtonLeft,fObiButtonTop,fObiButtonRight,fObiButtonBottom);

            PSM_Pygmy_Lib.Pyg_RectF recDest, recBound;
            
            PSM_Pygmy_Lib.Pyg_RectF recSrcMission = new PSM_Pygmy_Lib.Pyg_RectF(64, 63, 158, 90);
            PSM_Pygmy_Lib.Pyg_RectF recSrcChart   = new PSM_Pygmy_Lib.Pyg_RectF(160, 63, 231, 87);
            PSM_Pygmy_Lib.Pyg_RectF recSrcBook    = new PSM_Pygmy_Lib.Pyg_RectF(420, 63, 478, 88);
            PSM_Pygmy_Lib.Pyg_RectF recSrcEnd     = new PSM_Pygmy_Lib.Pyg_RectF(240, 63, 330, 93);
            PSM_Pygmy_Lib.Pyg_RectF recSrcYes     = new PSM_Pygmy_Lib.Pyg_RectF(0, 128, 38, 154);
            PSM_Pygmy_Lib.Pyg_RectF recSrcNo      = new PSM_Pygmy_Lib.Pyg_RectF(61, 128, 90, 153);
            // Sum of the four button widths: 94 + 71 + 58 + 90 = 313 pixels at scale 1.
            float fTotalWidth     = recSrcMission.Width + recSrcChart.Width + recSrcBook.Width + recSrcEnd.Width;
            float fNumButtonGaps  = 4.0f;
            // Free space is split into five equal gaps, one before each button and one after the
            // last. At 960 wide the band is 604.8 pixels, so each gap is (604.8 − 313)/5 ≈ 58.36
            // and the first button starts at 211.2 + 58.36 = 269.56.
            float fButtonMargin   = (recBoundSquare.Width - fTotalWidth)/(fNumButtonGaps + 1.0f);
            // When the buttons do not fit, a 1-pixel gap is used and the row runs past the band
            // instead of overlapping.
            if ( fButtonMargin <= 0.0f ) {
                fButtonMargin = 1.0f;
            }


            // These initial values are placeholders; Left, Top, Width and Height are all
            // overwritten below.
            recDest = new PSM_Pygmy_Lib.Pyg_RectF(0,0,128,64);
            recDest.Left = recBoundSquare.Left + fButtonMargin;
            recDest.Top = recBoundSquare.Top;
            recDest.Width = recSrcMission.Width*fBtnScale;
            recDest.Height = recSrcMission.Height*fBtnScale;
            // Each bar button also gets a rectangle running from its own top-left down to the
            // screen bottom.
            recBound = new PSM_Pygmy_Lib.Pyg_RectF(recDest.Left,recDest.Top,recDest.Right,fScreenHeight);
            mpBtnMission = new CGUI_Button();
            mpBtnMission.Create( mpHUDBatch, recSrcMission, recDest, recBound );
            mpBtnMission.SetZDepth(0.1f);

            // Each button starts one gap after the previous button's right edge, so the order of
            // creation here is the left-to-right order on screen.
            recDest.Left = recDest.Right + fButtonMargin;
            recDest.Top = recBoundSquare.Top;
            recDest.Width = recSrcChart.Width*fBtnScale;
            recDest.Height = recSrcChart.Height*fBtnScale;
            recBound = new PSM_Pygmy_Lib.Pyg_RectF(recDest.Left,recDest.Top,recDest.Right,fScreenHeight);
            mpBtnChart = new CGUI_Button();
            mpBtnChart.Create( mpHUDBatch, recSrcChart, recDest, recBound );
            mpBtnChart.SetZDepth(0.1f);

            recDest.Left = recDest.Right + fButtonMargin;
            recDest.Top = recBoundSquare.Top;
            recDest.Width = recSrcBook.Width*fBtnScale;
            recDest.Height = recSrcBook.Height*fBtnScale;
            recBound = new PSM_Pygmy_Lib.Pyg_RectF(recDest.Left,recDest.Top,recDest.Right,fScreenHeight);
            mpBtnBook = new CGUI_Button();
            mpBtnBook.Create( mpHUDBatch, recSrcBook, recDest, recBound );
            mpBtnBook.SetZDepth(0.1f);

            recDest.Left = recDest.Right + fButtonMargin;
            recDest.Top = recBoundSquare.Top;
            recDest.Width = recSrcEnd.Width*fBtnScale;
            recDest.Height = recSrcEnd.Height*fBtnScale;
            recBound = new PSM_Pygmy_Lib.Pyg_RectF(recDest.Left,recDest.Top,recDest.Right,fScreenHeight);
            mpBtnGiveUp = new CGUI_Button();
            mpBtnGiveUp.Create( mpHUDBatch, recSrcEnd, recDest, recBound );
            mpBtnGiveUp.SetZDepth(0.1f);

            
            // window yes button
            recDest = new PSM_Pygmy_Lib.Pyg_RectF( 
                fScreenWidth/2.0f - recSrcYes.Width*fWndScale,
                fScreenHeight/2.0f - recSrcYes.Height*fWndScale + fInButtonOffsetFromTop,
                new Vector2(recSrcYes.Width*fWndScale, recSrcYes.Height*fWndScale)
                );
            // Yes sits left of centre. At 960x544 with scale 2, its 38x26 source becomes 76x52,
            // its left is 480 − 76 − 48 = 356 and its top is 272 − 52 + 30 = 250.
            recDest.Left -= fXButtonOffset;
            mpBtnYes = new CGUI_Button(); 
            // The dialog buttons get no extra rectangle, and they start disabled and hidden until
            // the wait step of StateGiveUp shows them.
            mpBtnYes.Create(mpHUDBatch, recSrcYes, recDest, null);
            mpBtnYes.IsEnabled = false;
            mpBtnYes.IsShown = false;
            mpBtnYes.SetZDepth(0.08f);

            // window no button
            recDest = new PSM_Pygmy_Lib.Pyg_RectF( 
                fScreenWidth/2.0f,
                fScreenHeight/2.0f - recSrcNo.Height*fWndScale + fInButtonOffsetFromTop,
                new Vector2(recSrcNo.Width*fWndScale, recSrcNo.Height*fWndScale)
                );
            // No mirrors Yes to the right of centre: at 960x544 its left is 480 + 48 = 528 and its
            // size is 58x50.
            recDest.Left += fXButtonOffset;
            mpBtnNo = new CGUI_Button(); 
            mpBtnNo.Create(mpHUDBatch, recSrcNo, recDest, null);
            mpBtnNo.IsEnabled = false;
            mpBtnNo.IsShown = false;
            mpBtnNo.SetZDepth(0.08f);
        }

        /// <summary>
        /// Only sets the flag; the banner grows and draws in later idle frames through
        /// UpdateWinLoseBanners.
        /// </summary>
        public void EnableWinBanner() {
            mbShowWin = true;
        }

        public void EnableLoseBanner() {
            mbShowLose = true;
        }

        /// <summary>
        /// Converts an arena point to screen pixels using mpArenaCamera's view rectangle and queues
        /// it as a blinking cursor for the next idle frame.
        /// </summary>
        public void AddBlinkingCursor(float fArenaCoordX, float fArenaCoordY) {
            Pyg_RectF rectArenaViewRegion;
            mpArenaCamera.GetViewRect(out rectArenaViewRegion);

            // A linear map: the fraction across the view times the screen size. With a view left
            // of 100 and a width of 480 on a 960-wide screen, arena x 340 gives (340 − 100)/480 =
            // 0.5 and maps to 480.
            float fPercentageOfScreenWidthX = (fArenaCoordX - rectArenaViewRegion.Left)/rectArenaViewRegion.Width;
            float fScreenCoordX = fPercentageOfScreenWidthX*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width;

            float fPercentageOfScreenWidthY = (fArenaCoordY - rectArenaViewRegion.Top)/rectArenaViewRegion.Height;
            float fScreenCoordY = fPercentageOfScreenWidthY*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height;
            
            // Points beyond miMaxCursors are dropped silently until the list is cleared.
            if ( mpv2ListCursorCoords.Count < miMaxCursors ) {
                // The 24-pixel quad is drawn from this top-left, so subtracting 12 centres it on
                // x, and subtracting 36 puts its bottom 12 pixels above the point.
                mpv2ListCursorCoords.Add( new Vector2( fScreenCoordX - 12.0f, fScreenCoordY - 36.0f ) );
            }
        }

        /// <summary>
        /// Same arena-to-screen mapping as AddBlinkingCursor, queuing the mouse cursor graphic with
        /// no offset.
        /// </summary>
        public void AddMouseCursor(float fArenaCoordX, float fArenaCoordY) {
            Pyg_RectF rectArenaViewRegion;
            mpArenaCamera.GetViewRect(out rectArenaViewRegion);

            float fPercentageOfScreenWidthX = (fArenaCoordX - rectArenaViewRegion.Left)/rectArenaViewRegion.Width;
            float fScreenCoordX = fPercentageOfScreenWidthX*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width;

            float fPercentageOfScreenWidthY = (fArenaCoordY - rectArenaViewRegion.Top)/rectArenaViewRegion.Height;
            float fScreenCoordY = fPercentageOfScreenWidthY*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height;
            
            if ( mpv2ListMouseCoords.Count < miMaxMouseCursors ) {
                mpv2ListMouseCoords.Add( new Vector2( fScreenCoordX, fScreenCoordY ) ); // mouse cursor hot spot is center of graphic, not top left
            }
        }

        /// <summary>
        /// Shows a speech box at an arena point for the next idle frame; at most miMaxFukiDashiCnt
        /// adds per frame are accepted.
        /// </summary>
        public void AddFukidashiToArena(float fArenaCoordX, 
                                        float fArenaCoordY, 
                                        string strText,
                                        int iFontSize,
                                        FukidashiAlign enAlign ) {
            
            Pyg_RectF rectArenaViewRegion;
            mpArenaCamera.GetViewRect(out rectArenaViewRegion);

            float fPercentageOfScreenWidthX = (fArenaCoordX - rectArenaViewRegion.Left)/rectArenaViewRegion.Width;
            float fScreenCoordX = fPercentageOfScreenWidthX*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width;

            float fPercentageOfScreenWidthY = (fArenaCoordY - rectArenaViewRegion.Top)/rectArenaViewRegion.Height;
            float fScreenCoordY = fPercentageOfScreenWidthY*PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height;
            
            // Adds past the limit do nothing; the counter is reset only in UpdateFukidashiText.
            if ( miCurFukiDashiCnt < miMaxFukiDashiCnt ) {
                // can't exist more than once
                if ( mpDictFukiText.ContainsKey( strText ) ) {
                    // A box with this text already exists, so only its position and show flag
                    // change. The font size passed now is ignored, and centring uses the stored
                    // text size.
                    CFukidashi pFukiDashi = mpDictFukiText[strText];
                    // Centred alignment shifts the point by half the text size so the text area's
                    // centre lands on it; otherwise the point is the top-left.
                    if ( enAlign == FukidashiAlign.Centered ) {
                        fScreenCoordX = fScreenCoordX - pFukiDashi.mpv2TextImgSize.X/2.0f;
                        fScreenCoordY = fScreenCoordY - pFukiDashi.mpv2TextImgSize.Y/2.0f;
                    }
                    pFukiDashi.SetPosition( fScreenCoordX, fScreenCoordY );
                    pFukiDashi.mbShow = true;
                }
                else {
                    Vector2 v2TextImgSize;
                    // The text is measured with a temporary system font of the given size, which
                    // is disposed right after.
                    Font ftTextFont = new Font( FontAlias.System, iFontSize, FontStyle.Regular );
                    int iWidth, iHeight;
                    Pyg_Text.CalcImageDimensions(strText, ftTextFont, out iWidth,out iHeight);
                    v2TextImgSize = new Vector2(iWidth,iHeight);
                    ftTextFont.Dispose();
                    ftTextFont = null;
                    if ( enAlign == FukidashiAlign.Centered ) {
                        fScreenCoordX = fScreenCoordX - v2TextImgSize.X/2.0f;
                        fScreenCoordY = fScreenCoordY - v2TextImgSize.Y/2.0f;
                    }
                    CFukidashi pFukiDashi = new CFukidashi( fScreenCoordX, 
                                                            fScreenCoordY, 
                                                            strText, 
                                                            iFontSize, 
                                                            v2TextImgSize, 
                                                            enAlign);
                    pFukiDashi.mbShow = true;
                    mpDictFukiText.Add( strText, pFukiDashi );
                }
                // Counted for reused and new boxes alike.
                miCurFukiDashiCnt++;
            }

        }

        /// <summary>
        /// Screen-pixel version of AddFukidashiToArena, with optional scale animation.
        /// </summary>
        public void AddFukidashiToScreen(float fScreenX, 
                                         float fScreenY, 
                                         string strText,
                                         int iFontSize,
                                         FukidashiAlign enAlign,
                                         bool bEnableAnimation = false ) {
            if ( miCurFukiDashiCnt < miMaxFukiDashiCnt ) {
                // can't exist more than once
                if ( mpDictFukiText.ContainsKey( strText ) ) {
                    CFukidashi pFukiDashi = mpDictFukiText[strText];
                    if ( enAlign == FukidashiAlign.Centered ) {
                        fScreenX = fScreenX - pFukiDashi.mpv2TextImgSize.X/2.0f;
                        fScreenY = fScreenY - pFukiDashi.mpv2TextImgSize.Y/2.0f;
                    }
                    pFukiDashi.SetPosition( fScreenX, fScreenY );
                    pFukiDashi.mbShow = true;
                    // For an existing box this only sets mbScaleUp; mbScaleAnimEnabled keeps the
                    // value it had when the box was first created.
                    if ( bEnableAnimation ) {
                        pFukiDashi.mbScaleUp = true;
                    }
                }
                else {
                    Vector2 v2TextImgSize;
                    Font ftTextFont = new Font( FontAlias.System, iFontSize, FontStyle.Regular );
                    int iWidth, iHeight;
                    Pyg_Text.CalcImageDimensions(strText, ftTextFont, out iWidth,out iHeight);
                    v2TextImgSize = new Vector2(iWidth,iHeight);
                    ftTextFont.Dispose();
                    ftTextFont = null;
                    if ( enAlign == FukidashiAlign.Centered ) {
                        fScreenX = fScreenX - v2TextImgSize.X/2.0f;
                        fScreenY = fScreenY - v2TextImgSize.Y/2.0f;
                    }
                    CFukidashi pFukiDashi = new CFukidashi( fScreenX, 
                                                            fScreenY, 
                                                            strText, 
                                                            iFontSize, 
                                                            v2TextImgSize, 
                                                            enAlign);
                    pFukiDashi.mbShow = true;
                    // Animation is fixed when the box is created, and later adds of the same text
                    // cannot change it.
                    pFukiDashi.mbScaleAnimEnabled = bEnableAnimation;
                    if ( bEnableAnimation ) {
                        pFukiDashi.mbScaleUp = true;
                        // A new animated box starts from mfScaleStart rather than from full size.
                        pFukiDashi.mfScaleCurrent = pFukiDashi.mfScaleStart;
                    }
                    mpDictFukiText.Add( strText, pFukiDashi );
                }
                miCurFukiDashiCnt++;
            }
        }

        /// <summary>
        /// Marks the bar to slide up. Measuring and recentring happen only when the text differs,
        /// by value, from the current text.
        /// </summary>
        public void ShowHintObi(string strHintText) {
            mbShowHintObi = true;
            if ( mstrHintObiText != strHintText ) {
                mstrHintObiText = strHintText;
                Font ftTextFont = new Font( FontAlias.System, HINT_OBI_FONT_SIZE, FontStyle.Regular );
                int iWidth, iHeight;
                Pyg_Text.CalcImageDimensions(mstrHintObiText, ftTextFont, out iWidth,out iHeight);
                // The text x is centred on the screen; the y comes from mfHintObiY on each call.
                mfHintObiX = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width/2.0f - (float)iWidth/2.0f;
                ftTextFont.Dispose();
                ftTextFont = null;
            }
        }

        /// <summary>
        /// Clearing the text also means AddHintObiQuad is not called while the bar slides back
        /// down, because UpdateHintObi checks the text for null.
        /// </summary>
        public void HideHintObi( ) {
            mbShowHintObi = false;
            mstrHintObiText = null;
        }


        /// <summary>
        /// Queues the win banner, centred horizontally and growing downward from a fixed top at
        /// mid-screen minus its 57-pixel source height.
        /// </summary>
        private void AddWinQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            float verticalOffset = 0.0f; // move banner up by this amount

            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(0, 256, 263, 313);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenWidth/2.0f - (float)recFrom.Width*mfTexScale/2.0f,
                fScreenHeight/2.0f - (float)recFrom.Height - verticalOffset, 
                new Vector2((float)recFrom.Width * mfTexScale, (float)recFrom.Height * mfTexScale));
            recFrom.ConvertPixelToRelative(1024.0f, 512.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues one cursor, scaling the 40x40 source down to mfCursorWidthHeight.
        /// </summary>
        private void AddBlinkingCursorQuad(float fScreenX, float fScreenY)
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(256, 128, 296, 168);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenX, 
                fScreenY, 
                new Vector2(mfCursorWidthHeight, mfCursorWidthHeight));
            recFrom.ConvertPixelToRelative(1024.0f, 512.0f);
            float fZDepth = 0.14f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            // The red channel stays 1 while green and blue switch between 1 and 0, so the vertex
            // colour alternates between plain and a red-only tint.
            float fVal;
            if ( mbBlinkWhite ) {
                fVal = 1.0f;
            } else {
                fVal = 0.0f;
            }

            float[] pfQuadColors = {
                                                    1.0f,  fVal,  fVal, 1.0f,
                                                    1.0f,  fVal,  fVal, 1.0f,
                                                    1.0f,  fVal,  fVal, 1.0f,
                                                    1.0f,  fVal,  fVal, 1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the 22x30 mouse cursor graphic at its source size, with its top-left at the given
        /// point.
        /// </summary>
        private void AddMouseCursorQuad(float fScreenX, float fScreenY)
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(320, 128, 342, 158);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenX, 
                fScreenY, 
                new Vector2(22.0f, 30.0f));
            recFrom.ConvertPixelToRelative(1024.0f, 512.0f);
            float fZDepth = 0.14f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            // Blinks by alpha: fully visible, then fully transparent while mbBlinkMouse is true.
            float fVal  = 1.0f;
            if ( mbBlinkMouse ) {
                fVal = 0.0f;
            }

            float[] pfQuadColors = { 1.0f,  1.0f,  1.0f,  fVal,
                                     1.0f,  1.0f,  1.0f,  fVal,
                                     1.0f,  1.0f,  1.0f,  fVal,
                                     1.0f,  1.0f,  1.0f,  fVal };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }


        /// <summary>
        /// Same layout as AddWinQuad, used for the lose banner with a 198x49 source.
        /// </summary>
        private void AddLoseQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            float verticalOffset = 0.0f; // move banner up by this amount

            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF( 288, 256, 486, 305);
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                fScreenWidth/2.0f - (float)recFrom.Width*mfTexScale/2.0f,
                fScreenHeight/2.0f - (float)recFrom.Height - verticalOffset, 
                new Vector2((float)recFrom.Width * mfTexScale, (float)recFrom.Height * mfTexScale));
            
            recFrom.ConvertPixelToRelative(1024.0f, 512.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Queues the sliding warning at its start position plus the accumulated offset, in its
        /// current blink colour.
        /// </summary>
        private void AddWarningQuad()
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            PSM_Pygmy_Lib.Pyg_RectF recFrom;
            // Counts 0–9 of every 20 use yellow, and counts 10–19 use red.
            if ( miWarningCount % 20 < 10 ) {
                recFrom = new PSM_Pygmy_Lib.Pyg_RectF(mpWarningTexYellow);
            } else {
                recFrom = new PSM_Pygmy_Lib.Pyg_RectF(mpWarningTexRed);
            }
            PSM_Pygmy_Lib.Pyg_RectF recTo = new PSM_Pygmy_Lib.Pyg_RectF(
                mpWarningPos.Left + mpv2WarningTrans.X, mpWarningPos.Top + mpv2WarningTrans.Y, mpWarningPos.v2WidthHeight);
            recFrom.ConvertPixelToRelative(1024.0f, 512.0f);
            float fZDepth = 0.08f;

            float[] pfQuadVertices = {
                                                    recTo.Left , recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Top   , fZDepth, 1.0f,
                                                    recTo.Right, recTo.Bottom, fZDepth, 1.0f,
                                                    recTo.Left , recTo.Bottom, fZDepth, 1.0f
                                                    };

            float[] pfQuadUVs = {
                                                    recFrom.Left   , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Top   ,
                                                    recFrom.Right  , recFrom.Bottom,
                                                    recFrom.Left   , recFrom.Bottom
                                                    };

            float[] pfQuadColors = {
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f,
                                                    1.0f,  1.0f,  1.0f,  1.0f
                                                          };

            mpHUDBatch.AddQuad( pfQuadVertices, pfQuadUVs, pfQuadColors );
        }

        /// <summary>
        /// Grows each shown banner by (1.0 − 0.1)/15 = 0.06 times the time factor, clamped at 1.0,
        /// then draws it; from 0.1 this takes 15 calls at factor 1.0. Both banners share
        /// mfTexScale, so with both flags set it advances twice per call.
        /// </summary>
        private void UpdateWinLoseBanners()
        {
            if ( mbShowWin ) {
                mfTexScale += ((mfTexMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                if ( mfTexScale >= mfTexMaxScale ) {
                    mfTexScale = mfTexMaxScale;
                }
                AddWinQuad();
            }

            if ( mbShowLose ) {
                mfTexScale += ((mfTexMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                if ( mfTexScale >= mfTexMaxScale ) {
                    mfTexScale = mfTexMaxScale;
                }
                AddLoseQuad();
            }
        }

        /// <summary>
        /// Sets the warning's texture rectangles and a start position whose left edge is at the
        /// screen's right edge, centred vertically using the 61-pixel texture height.
        /// </summary>
        private void InitWarnings()
        {
            mbShowWarning = false;
            mpWarningTexYellow = new PSM_Pygmy_Lib.Pyg_RectF(0,192,240,253);
            mpWarningTexRed = new PSM_Pygmy_Lib.Pyg_RectF(256,192,496,253);
            mpv2WarningTrans = new Vector2(0.0f,0.0f);
            mpWarningPos = new PSM_Pygmy_Lib.Pyg_RectF( PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width,
                PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height/2.0f - mpWarningTexYellow.Height/2.0f,
                mpWarningTexYellow.v2WidthHeight );

            miWarningCount = 0;
        }

        /// <summary>
        /// Restarts the slide from off-screen right, resets the blink count, and plays the warning
        /// sound.
        /// </summary>
        public void CreateWarning() {
            mbShowWarning = true;
            mpv2WarningTrans = new Vector2(0.0f,0.0f);
            miWarningCount = 0;
            PSM_Pygmy_Lib.Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.beep12_sWAV, 1.0f, true);
        }

        private void UpdateWarning()
        {
            if ( mbShowWarning ) {
                miWarningCount++;
                // Moves 12 pixels left per call at factor 1.0.
                mpv2WarningTrans.X -= 12.0f*mfTimeInterp;
                // Stops once the right edge passes the screen's left edge. The start right edge is
                // the screen width plus 240, so at 960 wide this takes 1200/12 = 100 calls.
                if ( mpv2WarningTrans.X + mpWarningPos.Right <= 0.0f ) {
                    mpv2WarningTrans.X = 0.0f;
                    mbShowWarning = false;
                } else {
                    AddWarningQuad();
                }
            }
        }

        /// <summary>
        /// Advances every stored box and queues the ones to draw, then resets the per-frame add
        /// counter.
        /// </summary>
        private void UpdateFukidashiText(float fTimeInterp) {
            Dictionary<String, CFukidashi>.Enumerator pEnumText;
            pEnumText = mpDictFukiText.GetEnumerator();

            while( pEnumText.MoveNext() ) {
                pEnumText.Current.Value.Update(fTimeInterp);
                // Animated boxes draw while their scale is above zero, even when not added again.
                // mbScaleUp is cleared after each draw, so it is set again only by a later
                // AddFukidashiToScreen call.
                if ( pEnumText.Current.Value.mbScaleAnimEnabled && pEnumText.Current.Value.mfScaleCurrent > 0.0f ) {
                    AddFukidashiQuad(pEnumText.Current.Value);
                    pEnumText.Current.Value.mbScaleUp = false;
                }
                else if ( pEnumText.Current.Value.mbShow ) {
                    // Non-animated boxes draw only on frames when they were added. Clearing mbShow
                    // means a caller must add them again on every frame to keep them visible.
                    AddFukidashiQuad(pEnumText.Current.Value);
                    pEnumText.Current.Value.mbShow = false;
                }
            }

            // Reset only here, so the limit counts the adds made between two idle frames.
            miCurFukiDashiCnt = 0;
        }



        /// <summary>
        /// Toggles the cursor colour when the accumulated time passes 20, then draws and clears the
        /// queued points.
        /// </summary>
        private void UpdateBlinkingCursors( float fTimeInterp )
        {
            mfBlinkCount += fTimeInterp;
            if ( mfBlinkCount > mfBlinkMaxCount ) {
                mbBlinkWhite = !mbBlinkWhite;
                // Reset to zero, dropping any excess, so at factor 1.0 the colour flips every 21
                // calls.
                mfBlinkCount = 0;
            }

            for (int i = 0; i < mpv2ListCursorCoords.Count;i++) {
                AddBlinkingCursorQuad( mpv2ListCursorCoords[i].X, mpv2ListCursorCoords[i].Y );
            }
            // Cleared on every call, so AddBlinkingCursor must be called again each frame for a
            // cursor to stay on screen.
            mpv2ListCursorCoords.Clear();
        }


        /// <summary>
        /// Same as UpdateBlinkingCursors but with a 30-unit period, so at factor 1.0 it flips every
        /// 31 calls.
        /// </summary>
        private void UpdateMouseCursors( float fTimeInterp )
        {
            mfBlinkMouseCount += fTimeInterp;
            if ( mfBlinkMouseCount > mfBlinkMouseMaxCount ) {
                mbBlinkMouse = !mbBlinkMouse;
                mfBlinkMouseCount = 0;
            }

            for (int i = 0; i < mpv2ListMouseCoords.Count;i++) {
                AddMouseCursorQuad( mpv2ListMouseCoords[i].X, mpv2ListMouseCoords[i].Y );
            }
            mpv2ListMouseCoords.Clear();
        }

        /// <summary>
        /// Moves the hint bar toward its target while shown, or back to rest while hidden, and
        /// queues it while it is away from rest and has text.
        /// </summary>
        private void UpdateHintObi( float fTimeInterp ) {
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            if ( mbShowHintObi ) {
                // Moves up 2 pixels per call at factor 1.0 and clamps at the target.
                mfHintObiY = mfHintObiY + fTimeInterp*mfHintObiSpeed;
                if ( mfHintObiY < mfHintObiDestY ) {
                    mfHintObiY = mfHintObiDestY;
                }
            }
            else {
                // Uses the field mfTimeInterp instead of the parameter; Update sets the field to
                // the same value before this method runs.
                mfHintObiY =  mfHintObiY - mfTimeInterp*mfHintObiSpeed;
                if ( mfHintObiY > fScreenHeight - OBI_HEIGHT ) {
                    mfHintObiY = fScreenHeight - OBI_HEIGHT;
                }
            }


            // At rest the value is exactly the bar's top because of the clamp, so nothing is
            // drawn.
            if ( mfHintObiY != fScreenHeight - OBI_HEIGHT ) {
                if ( mstrHintObiText != null ) {
                    AddHintObiQuad();
                }
            }
        }



        /// <summary>
        /// Sets up the screen camera and projection, both batches, the default mission text, the
        /// tap listener, the buttons, the warning data, the cursor lists, the hint bar positions
        /// and the speech-box dictionary. It needs the graphics context, because nearly every value
        /// is derived from the screen size.
        /// </summary>
        public void Create() {
            mpCamera = new PSM_Pygmy_Lib.Pyg_OrthoCamera();
            mpCamera.SetViewRect(new PSM_Pygmy_Lib.Pyg_RectF(
                0.0f,
                0.0f,
                new Vector2(
                    (float)PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width,
                    (float)PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height)));
            mpm4ScreenProjection = new Matrix4();
            // Computed once here and reused by every Render.
            mpCamera.CalcOrthoPerspective(ref mpm4ScreenProjection);

            mpHUDBatch = new PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424();
            // Both batches share the basic shader; the HUD batch uses system_gra.png and the chart
            // batch uses a localized chart texture.
            PSM_Pygmy_Lib.Pyg_ShaderBase pShader = PSM_Pygmy_Lib.Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
            Texture2D pTexture = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTexture("system_gra.png");
            int iTextureID = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTextureID("system_gra.png");
            mpHUDBatch.Init(512, true);
            mpHUDBatch.Create(pShader, pTexture, iTextureID);
            // Registered with the batch manager; Destroy removes it again.
            PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.Add(mpHUDBatch);

            mpChartBatch = new PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424();
            pTexture = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTexture("chart"+CLocalize.Ext+".png");
            iTextureID = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTextureID("chart"+CLocalize.Ext+".png");
            mpChartBatch.Init(4, true);
            mpChartBatch.Create(pShader, pTexture, iTextureID);
            PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.Add(mpChartBatch);

            // Gives the text and its centred position a value, so a mission panel shown before any
            // SetMissionText call still has text to draw.
            SetMissionText(DEFAULT_MISSION_TEXT);

            mpScreenTapListener = new PSM_Pygmy_Lib.Pyg_GestureListener();
            // Covers the whole screen, so any touch-down counts as a tap once the listener is
            // registered.
            mpScreenTapListener.Init(new PSM_Pygmy_Lib.Pyg_RectF(0.0f,0.0f,
                PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width - 1.0f, 
                PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height - 1.0f));
            mpScreenTapListener.EnableDetector(PSM_Pygmy_Lib.DetectorType.DOWN);
            // Only touch-down is detected, and ScreenTapped_Down handles it.
            mpScreenTapListener.RegisterDelegate(new PSM_Pygmy_Lib.GestureEvent_TouchDown(ScreenTapped_Down));

            // Must come after the HUD batch is created, because the buttons are created on it.
            CreateButtons();
            InitWarnings();

            mpv2ListCursorCoords = new List<Vector2>();
            mpv2ListMouseCoords = new List<Vector2>();
            mfHintObiY = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height - OBI_HEIGHT;
            // The hint bar starts at rest at the bar's top, with its target 30.5 pixels higher.
            mfHintObiDestY = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height - 91.5f; // center point
            mpDictFukiText = new Dictionary<string, CFukidashi>();

        }


        /// <summary>
        /// Releases the buttons and batches and sets them to null; each is guarded by a null check,
        /// so a second call skips it.
        /// </summary>
        public void Destroy() {
            mstrMissionText = null;
            mstrHintText = null;

            if ( mpBtnMission != null ) {
                mpBtnMission.Destroy();
                mpBtnMission = null;
            }
            if ( mpBtnChart != null ) {
                mpBtnChart.Destroy();
                mpBtnChart = null;
            }
            if ( mpBtnBook != null ) {
                mpBtnBook.Destroy();
                mpBtnBook = null;
            }
            if ( mpBtnGiveUp != null ) {
                mpBtnGiveUp.Destroy();
                mpBtnGiveUp = null;       
            }
        
            if ( mpBtnYes != null ) {
                mpBtnYes.Destroy();
                mpBtnYes = null;
            }
            if ( mpBtnNo != null ) {
                mpBtnNo.Destroy();
                mpBtnNo = null;
            }
            if ( mpChartBatch != null ) {
                PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.RemoveBatch(mpChartBatch);
                mpChartBatch = null;
            }
            if ( mpHUDBatch != null ) {
                PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.RemoveBatch(mpHUDBatch);
                mpHUDBatch = null;
            }
        }

        /// <summary>
        /// Plays a sound and flags the tap for whichever wait step is polling mbScreenTapped.
        /// </summary>
        private void ScreenTapped_Down( Vector2 v2start )
        {
            PSM_Pygmy_Lib.Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
            mbScreenTapped = true;
        }

        /// <summary>
        /// Splits CMissionScene.miStageCount into hours, minutes and seconds and queues the timer
        /// graphics.
        /// </summary>
        private void UpdateTimer()
        {
            int iTotalStageCount = CMissionScene.miStageCount;
            // Divisors of 216000, 3600 and 60 treat the count as sixtieths of a second. For
            // 223260: hours 1, remainder 7260; minutes 2, remainder 60; seconds 1.
            int iTotalHours = iTotalStageCount/(60*60*60);
            iTotalStageCount = iTotalStageCount - iTotalHours*(60*60*60);
            int iTotalMinutes = iTotalStageCount/(60*60);
            iTotalStageCount = iTotalStageCount - iTotalMinutes*(60*60);
            int iTotalSeconds = iTotalStageCount/60;

            AddTimeQuad();
            AddTimeDigitQuads( iTotalHours, iTotalMinutes, iTotalSeconds );
        }

        /// <summary>
        /// Queues the power icon and one quad per decimal digit of CSaveData.MoriPow.
        /// </summary>
        private void UpdateMoriPower() {
            string moriPower = CSaveData.MoriPow.ToString();

            AddMoriPowerIconQuad(moriPower.Length);
            int ii;
            // Each character is parsed back to a digit, and a minus sign would not parse, so the
            // value is expected to be non-negative.
            for (ii = 0; ii < moriPower.Length; ii++ ) {
                string digitStr = moriPower[ii].ToString();
                AddMoriPowerDigitQuad( moriPower.Length, ii, System.Convert.ToInt32(digitStr) );
            }

        }

        /// <summary>
        /// Updates only the buttons that exist and are shown; whether a button is enabled is left
        /// to CGUI_Button.
        /// </summary>
        private void UpdateObiButtons()
        {
            if ( mpBtnMission != null && mpBtnMission.IsShown) {
                mpBtnMission.Update(mfTimeInterp);
            }

            if ( mpBtnChart != null && mpBtnChart.IsShown) {
                mpBtnChart.Update(mfTimeInterp);
            }
            
            if ( mpBtnBook != null && mpBtnBook.IsShown) {
                mpBtnBook.Update(mfTimeInterp);
            } 
        
            if ( mpBtnGiveUp != null && mpBtnGiveUp.IsShown) {
                mpBtnGiveUp.Update(mfTimeInterp);
            }
        }

        /// <summary>
        /// Normal play frame: cursors and speech boxes first, then the bar and its contents, then
        /// the warning, banners and hint bar. The cursor queues and the speech-box counter are
        /// reset only in this state.
        /// </summary>
        private void StateIdle(float fTimeInterp) {
            UpdateBlinkingCursors(fTimeInterp);
            UpdateMouseCursors(fTimeInterp);
            UpdateFukidashiText(fTimeInterp);
            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();
            UpdateTimer();
            UpdateWarning();
            UpdateWinLoseBanners();
            UpdateHintObi(fTimeInterp);
        }




        /// <summary>
        /// Assumes CreateButtons has run, since the buttons are not null-checked.
        /// </summary>
        public void DisableObiButtons() {
            mpBtnMission.IsEnabled = false;
            mpBtnGiveUp.IsEnabled = false;
            mpBtnChart.IsEnabled = false;
            mpBtnBook.IsEnabled = false;
        }

        public void EnableObiButtons() {
            mpBtnMission.IsEnabled = true;
            mpBtnGiveUp.IsEnabled = true;
            mpBtnChart.IsEnabled = true;
            mpBtnBook.IsEnabled = true;
        }

        public void EnableExternalTouchControls() {
            mbEnableTouchControls = true;
        }

        /// <summary>
        /// Give-up dialog: fade in and grow to 2.0, wait for Yes or No, then fade and shrink. No
        /// returns to idle, while Yes sets mbExitScene and stays in this state with STEP_NONE.
        /// </summary>
        private void StateGiveUp()
        {
            switch( miStep ) {
                case( STEP_IN ):
                    // At factor 1.0 the panel reaches 2.0 after 15 calls, when the alpha is only
                    // 0.75, so the wait step finishes the fade.
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();

                    mfTexScale += ((mfGiveUpMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale >= mfGiveUpMaxScale ) {
                        mfTexScale = mfGiveUpMaxScale;
                        miStep = STEP_WAIT;
                    }
                    AddGiveUpQuad();
                    // Set on every opening frame of each overlay state.
                    mbUnpauseOkay = false;
                    break;
                case( STEP_WAIT ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();

                    // Shown and enabled on every waiting frame; only the No path hides them again.
                    mpBtnYes.IsShown = mpBtnYes.IsEnabled = true;
                    mpBtnNo.IsShown = mpBtnNo.IsEnabled = true;
                    mpBtnYes.Update(mfTimeInterp);
                    mpBtnNo.Update(mfTimeInterp);
                    AddGiveUpQuad();

                    // Closing starts on the first frame that either flag is seen. miNextState is
                    // recorded now but applied only if No was chosen.
                    if ( mbGiveUpYesSelected || mbGiveUpNoSelected ) {
                        miStep = STEP_OUT;
                        miNextState = STATE_IDLE;
                    }
                    break;
                case( STEP_OUT ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                    }
                    AddMakuQuad();

                    mfTexScale -= ((mfGiveUpMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale <= mfTexMinScale ) {
                        mfTexScale = mfTexMinScale;
                        miStep = STEP_NONE;
                        // Yes leaves miCurState unchanged, so Update keeps calling this method
                        // with STEP_NONE while the outside code acts on mbExitScene.
                        if ( mbGiveUpYesSelected ) {
                            mbExitScene = true;
                        }
                        // No returns to idle, hides the dialog buttons, and re-enables the bar
                        // buttons and the outside touch controls.
                        if ( mbGiveUpNoSelected ) {
                            mbExitScene = false;
                            miCurState = miNextState;
                            miStep = STEP_NONE;
                            mpBtnNo.IsEnabled = mpBtnNo.IsShown = false;
                            mpBtnYes.IsEnabled = mpBtnYes.IsShown = false;
                            EnableObiButtons();
                            EnableExternalTouchControls();
                            mbUnpauseOkay = true;
                        }
                        // Cleared after use so that a later dialog waits for a fresh choice.
                        mbGiveUpYesSelected = mbGiveUpNoSelected = false;
                    }
                    AddGiveUpQuad();
                    break;
            }

            // The bar, its buttons, the power and the timer keep drawing under every step.
            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();

            UpdateTimer();
        }

        /// <summary>
        /// Chart panel: fade in while growing to the size that fits the screen, wait for a tap,
        /// then shrink and return to idle.
        /// </summary>
        private void StateShowChart()
        {

            PSM_Pygmy_Lib.Pyg_RectF recFrom = new PSM_Pygmy_Lib.Pyg_RectF(0, 0, 960f, 544f);
            PSM_Pygmy_Lib.Pyg_RectF recBounds = CUtil.FitRectToScreen(recFrom);
            // The target scale is the fitted height over the 544-pixel source height, recomputed
            // on every call.
            float fChartScaleToFit = (float)recBounds.Height/(float)recFrom.Height;

            switch( miStep ) {
                case( STEP_IN ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();

                    mfTexScale += ((fChartScaleToFit - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale >= fChartScaleToFit ) {
                        mfTexScale = fChartScaleToFit;
                        miStep = STEP_WAIT;
                        // The tap listener is registered only once the panel is full size, so taps
                        // during the growth are not recorded.
                        PSM_Pygmy_Lib.Pyg_TouchInput.RegisterGestureListener(mpScreenTapListener);
                    }
                    AddChartQuad();
                    mbUnpauseOkay = false;
                    break;
                case( STEP_WAIT ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();
                    AddChartQuad();
                    // One tap closes the panel, and the listener is removed at once so no further
                    // taps are recorded.
                    if ( mbScreenTapped ) {
                        miNextState = STATE_IDLE;
                        miStep = STEP_OUT;
                        mbScreenTapped = false;
                        PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpScreenTapListener);
                    }
                    break;
                case( STEP_OUT ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                    }
                    AddMakuQuad();

                    // Shrinks at the same rate it grew, so closing also takes 15 calls at factor
                    // 1.0.
                    mfTexScale -= ((fChartScaleToFit - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale <= mfTexMinScale ) {
                        mfTexScale = mfTexMinScale;
                        miStep = STEP_NONE;
                        miCurState = miNextState;
                        EnableObiButtons();
                        EnableExternalTouchControls();
                        mbUnpauseOkay = true;
                    }
                    AddChartQuad();
                    break;
            }

            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();
            UpdateTimer();
        }

        /// <summary>
        /// Mission panel: grow to 1.6 with the overlay, show the mission text and wait for a tap,
        /// then shrink. It goes on to the hint state once if a hint is pending, and otherwise to
        /// idle.
        /// </summary>
        private void StateShowMission()
        {
            switch( miStep ) {
                case( STEP_IN ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();
                    // The growth rate is (1.6 − 0.1)/15 = 0.1 per call, reaching 1.6 in 15 calls
                    // at factor 1.0.
                    mfTexScale += ((mfMissionMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale >= mfMissionMaxScale ) {
                        mfTexScale = mfMissionMaxScale;
                        miStep = STEP_WAIT;
                        PSM_Pygmy_Lib.Pyg_TouchInput.RegisterGestureListener(mpScreenTapListener);
                    }
                    AddMissionQuad();
                    mbUnpauseOkay = false;
                    break;
                case( STEP_WAIT ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();
                    AddMissionQuad();
                    // The mission text appears only while waiting, not while the panel grows or
                    // shrinks.
                    AddMissionTextQuad();
                    if ( mbScreenTapped ) {
                        // Whether the hint follows is decided at tap time from mbShowHintOnce.
                        if ( mbShowHintOnce ) {
                            miNextState = STATE_SHOW_HINT;
                            miStep = STEP_OUT;
                            mbScreenTapped = false;
                        }
                        else {
                            miNextState = STATE_IDLE;
                            miStep = STEP_OUT;
                            mbScreenTapped = false;
                        }
                        PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpScreenTapListener);
                    }
                    break;
                case( STEP_OUT ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                    }
                    AddMakuQuad();
                    // Shrinks by (1.0 − 0.1)/15 = 0.06 per call, slower than it grew, so from 1.6
                    // it takes 25 calls at factor 1.0.
                    mfTexScale -= ((mfTexMaxScale - mfTexMinScale)/miTexScaleTime)*mfTimeInterp;
                    if ( mfTexScale <= mfTexMinScale ) {
                        mfTexScale = mfTexMinScale;
                        // Leaves miStep at STEP_IN, which is the step StateShowHint starts from
                        // when the hint follows.
                        miStep = STEP_IN;
                        miCurState = miNextState;
                        // When going on to the hint, the controls stay disabled and mbUnpauseOkay
                        // stays false until StateShowHint closes.
                        if ( mbShowHintOnce ) {
                            mbShowHintOnce = false;
                        }
                        else {
                            EnableObiButtons();
                            EnableExternalTouchControls();
                            mbUnpauseOkay = true;
                        }
                    }
                    AddMissionQuad();
                    break;
            }
            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();
            UpdateTimer();
        } // end StateShowMission()

        /// <summary>
        /// Hint text over the overlay: fade in, wait for a tap, then fade out to idle; no panel is
        /// scaled.
        /// </summary>
        private void StateShowHint() {
            switch( miStep ) {
                case( STEP_IN ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();
                    // The exact comparison works because the fade clamps the alpha to exactly 1.0.
                    if ( mfMakuAlpha == 1.0f ) {
                        miStep = STEP_WAIT;
                        PSM_Pygmy_Lib.Pyg_TouchInput.RegisterGestureListener(mpScreenTapListener);
                    }
                    mbUnpauseOkay = false;
                    break;
                case( STEP_WAIT ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                    }
                    AddMakuQuad();
                    AddHintTextQuad();
                    if ( mbScreenTapped ) {
                        miNextState = STATE_IDLE;
                        miStep = STEP_OUT;
                        mbScreenTapped = false;
                        PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpScreenTapListener);
                    }
                    break;
                case( STEP_OUT ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                    }
                    AddMakuQuad();
                    // The alpha is clamped to exactly 0.0, so this runs on the frame the fade
                    // completes; it also resets mfTexScale for the next panel.
                    if ( mfMakuAlpha == 0.0f ) {
                        mfTexScale = mfTexMinScale;
                        miStep = STEP_NONE;
                        miCurState = miNextState;
                        EnableObiButtons();
                        EnableExternalTouchControls();
                        mbUnpauseOkay = true;
                    }
                    break;
            }
            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();
            UpdateTimer();
        }

        /// <summary>
        /// Book request: fade the overlay in, raise mbOpenBookScene once, then fade out and return
        /// to idle.
        /// </summary>
        private void StateShowBook()
        {
            switch( miStep ) {
                case( STEP_IN ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        // mfTexScale is set to full scale here and is not reset when this state
                        // closes.
                        mfMakuAlpha = 1.0f;
                        mfTexScale = mfTexMaxScale;
                        miStep = STEP_WAIT;
                    }
                    AddMakuQuad();
                    break;
                case( STEP_WAIT ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    // The alpha is already 1.0 on entry, so this fires on the first waiting call
                    // and mbOpenBookScene is set once.
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                        miNextState = STATE_IDLE;
                        miStep = STEP_OUT;
                        mbOpenBookScene = true;
                    }
                    AddMakuQuad();
                    break;
                case( STEP_OUT ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    // Closing takes 20 calls at factor 1.0 before the controls are re-enabled.
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                        miStep = STEP_NONE;
                        miCurState = miNextState;
                        EnableObiButtons();
                        EnableExternalTouchControls();
                        mbUnpauseOkay = true;
                    }
                    AddMakuQuad();
                    break;
            }
            AddObiQuad();
            UpdateObiButtons();
            UpdateMoriPower();
            UpdateTimer();
        }

       /// <summary>
       /// Stores the time factor for the state methods, then runs exactly one state per call. Items
       /// queued by callers are drawn by the next call that reaches STATE_IDLE.
       /// </summary>
       public void Update(float fTimeInterp) {
            mfTimeInterp = fTimeInterp;

            switch( miCurState ) {
                // Fades the overlay in, then switches to whatever miNextState held and sets
                // miNextState to STATE_NONE. miStep is not touched, so it must already hold the
                // step the next state should start from.
                case( STATE_SHOW_MAKU ):
                    mfMakuAlpha += ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha >= 1.0f ) {
                        mfMakuAlpha = 1.0f;
                        miCurState = miNextState;
                        miNextState = STATE_NONE;
                    }
                    AddMakuQuad();
                    break;
                // Mirror of STATE_SHOW_MAKU: fades the overlay out over 20 calls at factor 1.0,
                // then hands over the same way.
                case( STATE_HIDE_MAKU ):
                    mfMakuAlpha -= ((255.0f/miMakuFadeTime)/255.0f)*mfTimeInterp;
                    if ( mfMakuAlpha <= 0.0f ) {
                        mfMakuAlpha = 0.0f;
                        miCurState = miNextState;
                        miNextState = STATE_NONE;
                    }
                    AddMakuQuad();
                    break;
                case( STATE_IDLE ):
                    StateIdle(fTimeInterp);
                    break;
                case( STATE_SHOW_GIVEUP ):
                    StateGiveUp();
                    break;
                case( STATE_SHOW_BOOK ):
                    StateShowBook();
                    break;
                // Queues nothing at all for this frame.
                case( STATE_NONE ):
                    break;
                case( STATE_SHOW_CHART ):
                    StateShowChart();
                    break;
                case( STATE_SHOW_MISSION ):
                    StateShowMission();
                    break;
                case( STATE_SHOW_HINT ):
                    StateShowHint();
                    break;
            }
        }

        /// <summary>
        /// Draws the HUD batch, then the chart batch, then all queued text, under the screen
        /// projection, and restores the previous projection afterwards.
        /// </summary>
        public void Render() {
            Matrix4 m4ProjSave;

            // The projection in use before this call is saved here and set back at the end.
            m4ProjSave = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.mpm4Projection;
            PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.SetProjectionMatrix(ref mpm4ScreenProjection);
            PSM_Pygmy_Lib.Pyg_UniformFormat_M4 pUniformMatrix4 = new PSM_Pygmy_Lib.Pyg_UniformFormat_M4();
            // mpm4PV is read only after the screen projection has been set, so these two lines
            // must keep this order.
            pUniformMatrix4.mpm4WVP = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.mpm4PV;
            // Depth testing is off while the HUD batch draws and is turned back on for the chart
            // batch.
            PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Disable(EnableMode.DepthTest);
            mpHUDBatch.SetUniformData(pUniformMatrix4);
            mpHUDBatch.RenderQuads();
            PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Enable(EnableMode.DepthTest);
            mpChartBatch.SetUniformData(pUniformMatrix4);
            mpChartBatch.RenderQuads();
            // Text is drawn after both batches.
            PSM_Pygmy_Lib.Pyg_Text.RenderAll();
            PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.SetProjectionMatrix(ref m4ProjSave);
        }

        /// <summary>
        /// Stores the mission text and centres it, then moves it 5% of the screen height below
        /// centre; AddMissionQuad places the panel itself above centre.
        /// </summary>
        public void SetMissionText( string text ) {
            mstrMissionText = text;
            Font ftTextFont = new Font( FontAlias.System, MISSION_FONT_SIZE, FontStyle.Regular );
            int iWidth, iHeight;
            Pyg_Text.CalcImageDimensions(mstrMissionText, ftTextFont, out iWidth,out iHeight);
            mfTextLeft = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width/2.0f - (float)iWidth/2.0f;
            mfTextTop = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height/2.0f - (float)iHeight/2.0f;
            mfTextTop += PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height*0.05f;
            ftTextFont.Dispose();
            ftTextFont = null;
        }

        /// <summary>
        /// Stores the hint text centred on screen and sets mbShowHintOnce, so the next mission
        /// panel close leads into STATE_SHOW_HINT.
        /// </summary>
        public void SetHintText( string text ) {
            mbShowHintOnce = true;
            mstrHintText = text;
            Font ftTextFont = new Font( FontAlias.System, MISSION_FONT_SIZE, FontStyle.Regular );
            int iWidth, iHeight;
            Pyg_Text.CalcImageDimensions(mstrHintText, ftTextFont, out iWidth,out iHeight);
            mfHintLeft = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Width/2.0f - (float)iWidth/2.0f;
            mfHintTop = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.GContext.Screen.Height/2.0f - (float)iHeight/2.0f;
            ftTextFont.Dispose();
            ftTextFont = null;
        }
    } // end class CHUD
} // end namespace
