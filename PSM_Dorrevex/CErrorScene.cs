/*
 * Displays an error screen: an image cut from the gamou01a texture, with a localized message below
 * it that depends on the static ErrorType, which must be set before the scene is entered.
 * Initialize sets up the camera and matrices, a black clear color and white text, and measures the
 * layout rects. Loading then applies the saved or automatic language, loads the texture, builds
 * the quad batch and switches to the running state. While running, each update processes gestures,
 * queues the image quad and message text and cleans up the graphics managers; each render draws
 * them and swaps buffers. Render always reports no transition, so the scene never asks to leave on
 * its own.
 */
using System;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CErrorScene : CDorrevex_SceneBase
    {
        /// <summary>
        /// This is the only step used, and Update_Running and Render_Running act only while miStep
        /// holds it.
        /// </summary>
        private const int STEP_SHOW_ERROR = 1;

        /// <summary>
        /// Initialize and Loading both set STATE_SCENE_LOADING, in which neither update nor render
        /// does anything. STATE_SCENE_START only prints debug text.
        /// </summary>
        private const int STATE_SCENE_START = 1;
        private const int STATE_SCENE_LOADING = 3;

        private Pyg_QuadBatch_PTC_424 mpDeadGamouBatch;

        private Pyg_RectF mpGamouPos;
        private Pyg_RectF mpTextRect_NoSpace;
        private Pyg_RectF mpTextRect_DataCorrupt;

        /// <summary>
        /// Static, so the error can be set without an instance of the scene; it picks the message
        /// in AddErrorText and is logged in Loading.
        /// </summary>
        private static DorrevexError meErrorType;
        public static DorrevexError ErrorType
        {
            get { return meErrorType; }
            set { meErrorType = value; }
        }

        /// <summary>
        /// Example on a 960x544 screen: the image is 224x150 and is first centered at left 368, top
        /// 197. It is then moved up by its own height to top 47, so its bottom edge sits 75 above
        /// the vertical center, where both message rects start. Each text rect is centered
        /// horizontally using its measured width.
        /// </summary>
        private void CalcPositionRects()
        {
            float fScale = 2.0f;

            float fImageWidth = 112f * fScale;
            float fImageHeight = 75f * fScale;

            mpGamouPos = new Pyg_RectF();
            mpGamouPos.Left = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f - fImageWidth / 2f;
            mpGamouPos.Top = Pyg_Graphics.mpInstance.GContext.Screen.Height / 2f - fImageHeight / 2f;
            mpGamouPos.Width = fImageWidth;
            mpGamouPos.Height = fImageHeight;

            mpGamouPos.Top -= fImageHeight;

            // The same 22-point system font is used for measuring that AddErrorText draws with. It
            // serves only this measurement and is disposed before the method returns.
            Font font = new Font(FontAlias.System, 22, FontStyle.Regular);

            int iWidth, iHeight;
            Pyg_Text.CalcImageDimensions(DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.error_no_space), font, out iWidth, out iHeight);
            mpTextRect_NoSpace = new Pyg_RectF();
            mpTextRect_NoSpace.Left = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f - iWidth / 2f;
            mpTextRect_NoSpace.Top = Pyg_Graphics.mpInstance.GContext.Screen.Height / 2f;
            mpTextRect_NoSpace.Width = iWidth;
            mpTextRect_NoSpace.Height = iHeight;

            Pyg_Text.CalcImageDimensions(DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.error_data_corrupt), font, out iWidth, out iHeight);
            mpTextRect_DataCorrupt = new Pyg_RectF();
            mpTextRect_DataCorrupt.Left = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f - iWidth / 2f;
            mpTextRect_DataCorrupt.Top = Pyg_Graphics.mpInstance.GContext.Screen.Height / 2f;
            mpTextRect_DataCorrupt.Width = iWidth;
            mpTextRect_DataCorrupt.Height = iHeight;

            font.Dispose();
            font = null;
        }

        /// <summary>
        /// Leaves the state at loading, so update and render do nothing until Loading completes.
        /// </summary>
        public override void Initialize()
        {
            InitCamera();
            InitMatrices();



            Pyg_Graphics.mpInstance.GContext.SetClearColor(0, 0, 0, 0);

            Pyg_Text.SetTextColor(255, 255, 255);

            CalcPositionRects();

            miState = STATE_SCENE_LOADING;
        }

        public override void Loading()
        {
            miState = STATE_SCENE_LOADING;

            // A saved value of -1 selects automatic language detection; any other value is cast to
            // UILanguage and applied. This runs before anything reads the localized strings here.
            if (CSaveData.miLanguageSetting == -1)
            {
                CLocalize.AutoSetLanguage();
            }
            else
            {
                CLocalize.SetLanguage((DorrevexLocalize.UILanguage)CSaveData.miLanguageSetting);
            }
            Console.WriteLine("Error scene: " + meErrorType);

            // The texture must be loaded before CreateBatches, which looks it up by its file name.
            LoadTextures();

            CreateBatches();

            // The step and batch are ready before the state turns running, because update and
            // render start using them as soon as it does.
            miStep = STEP_SHOW_ERROR;

            miState = STATE_RUNNING;
        }

        public override bool Render()
        {
            bool bTransition = false;

            // Outside the running state nothing is cleared, drawn or swapped, and no transition is
            // reported.
            switch (miState)
            {
                case STATE_RUNNING:
                    bTransition = Render_Running();
                    break;
            }

            return bTransition;
        }

        /// <summary>
        /// Loops until mbStopUpdate is set and checks system events on each pass. In the running
        /// state, every pass queues a fresh quad and a fresh copy of the message.
        /// </summary>
        public override void UpdateLoop()
        {
            if (Pyg_Debug.mbDebug_ThreadText)
                Console.WriteLine("Update() thread START.");

            while (!mbStopUpdate)
            {
                SystemEvents.CheckEvents();

                switch (miState)
                {
                    case STATE_SCENE_START:
                        if (Pyg_Debug.mbDebug_ThreadText)
                            Console.WriteLine("Update() thread START MODE.");
                        break;

                    case STATE_RUNNING:
                        Update_Running();
                        break;
                }
            }

            if (Pyg_Debug.mbDebug_ThreadText)
                Console.WriteLine("Update() thread terminated.");
        }

        /// <summary>
        /// Single-pass form of UpdateLoop, for callers that drive updates themselves; unlike the
        /// loop, it does not check system events.
        /// </summary>
        public override void UpdateScene()
        {
            switch (miState)
            {
                case STATE_SCENE_START:
                    if (Pyg_Debug.mbDebug_ThreadText)
                        Console.WriteLine("Update() thread START MODE.");
                    break;

                case STATE_RUNNING:
                    Update_Running();
                    break;
            }

        }
        
        public override void Destroy()
        {
            // The guard lets Destroy run even when Loading never created the batch. The batch is
            // removed before the texture it uses is unloaded.
            if (mpDeadGamouBatch != null)
            {
                Pyg_Graphics.BatchMgr.RemoveBatch(mpDeadGamouBatch);
                mpDeadGamouBatch = null;
            }
            
            UnloadTextures();
        }

        private void LoadTextures()
        {
            // Loaded by its full path, but CreateBatches and UnloadTextures refer to it by the
            // bare file name.
            Pyg_Graphics.mpInstance.mpTextureMgr.LoadTexture("/Application/res/image/Combined1/gamou01a.png", PixelFormat.Rgba);
        }

        protected override void UnloadTextures()
        {
            Pyg_Graphics.mpInstance.mpTextureMgr.RemoveTexture("gamou01a.png");
        }

        private void CreateBatches()
        {
            Texture2D tColor = null;
            Pyg_ShaderBase shShader = null;
            int iColorID = -1;

            mpDeadGamouBatch = new Pyg_QuadBatch_PTC_424();
            mpDeadGamouBatch.Init(4, true);

            shShader = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");

            iColorID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("gamou01a.png");
            tColor = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iColorID);

            mpDeadGamouBatch.Create(shShader, tColor, iColorID);
            Pyg_Graphics.BatchMgr.Add(mpDeadGamouBatch);
        }

        public void ProcessGestures()
        {
            Pyg_TouchInput.ProcessGestures();
        }

        /// <summary>
        /// The UV constants select a sub-rectangle of the texture, which is stretched over
        /// mpGamouPos with the same corner order as the positions. z stays 0 and w stays 1 for
        /// every vertex.
        /// </summary>
        private void AddGamouQuad()
        {
            float start_U = 0.38514173f;
            float start_V = 0.2922776f;
            float end_U = 0.49462366f;
            float end_V = 0.3655914f;

            float[] a_fXYZData = new float[16] {
			0f, 0f, 0f, 1f,	// Vertex 0
			0f, 0f, 0f, 1f,	// Vertex 1
			0f, 0f, 0f, 1f,	// Vertex 2
			0f, 0f, 0f, 1f	// Vertex 3
		};

            a_fXYZData[0] = mpGamouPos.Left;
            a_fXYZData[1] = mpGamouPos.Top;
            a_fXYZData[4] = mpGamouPos.Right;
            a_fXYZData[5] = mpGamouPos.Top;
            a_fXYZData[8] = mpGamouPos.Right;
            a_fXYZData[9] = mpGamouPos.Bottom;
            a_fXYZData[12] = mpGamouPos.Left;
            a_fXYZData[13] = mpGamouPos.Bottom;

            float[] a_fUVData = new float[8];
            a_fUVData[0] = start_U; a_fUVData[1] = start_V;
            a_fUVData[2] = end_U; a_fUVData[3] = start_V;
            a_fUVData[4] = end_U; a_fUVData[5] = end_V;
            a_fUVData[6] = start_U; a_fUVData[7] = end_V;

            float[] a_fColorData = new float[16] {
			1f, 1f, 1f, 1f,
			1f, 1f, 1f, 1f,
			1f, 1f, 1f, 1f,
			1f, 1f, 1f, 1f
                };


            // Prep the quad and add the quad
            mpDeadGamouBatch.AddQuad(new float[][] {
				a_fXYZData,
				a_fUVData,
				a_fColorData
			});
        }

        private void AddErrorText()
        {
            // Each known error draws its own string at the rect measured for that string. Any
            // other value draws a fixed placeholder at the data-corrupt position.
            switch (meErrorType)
            {
                case DorrevexError.ERROR_NO_SPACE:
                    Pyg_Text.DrawStaticText(mpTextRect_NoSpace.Left, mpTextRect_NoSpace.Top, 22, DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.error_no_space), 1f);
                    break;

                case DorrevexError.ERROR_DATA_CORRUPT:
                    Pyg_Text.DrawStaticText(mpTextRect_DataCorrupt.Left, mpTextRect_DataCorrupt.Top, 22, DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.error_data_corrupt), 1f);
                    break;

                default:
                    Pyg_Text.DrawStaticText(mpTextRect_DataCorrupt.Left, mpTextRect_DataCorrupt.Top, 22, "Error Text no set!", 1f);
                    break;
            }
        }

        /// <summary>
        /// Called on every update pass, so the quad and text are queued again each time, followed
        /// in the same pass by the manager CleanUp calls.
        /// </summary>
        private void Update_Running()
        {
            ProcessGestures();

            switch (miStep)
            {
                case STEP_SHOW_ERROR:
                    AddGamouQuad();
                    AddErrorText();
                    break;
            }

            // Clean anything up that needs it
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
        }

        private bool Render_Running()
        {
            // ClearMask.All clears color, depth and stencil before anything is drawn.
            Pyg_Graphics.mpInstance.GContext.Clear(ClearMask.All);

            Pyg_UniformFormat_M4 uniformdata = new Pyg_UniformFormat_M4();
            // No world transform is applied: vertex positions go through the projection-view
            // matrix alone.
            uniformdata.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;

            switch (miStep)
            {
                case STEP_SHOW_ERROR:
                    mpDeadGamouBatch.SetUniformData(uniformdata);
                    mpDeadGamouBatch.RenderQuads();

                    Pyg_Text.RenderAll();

                    break;
            }


            // End graphics
            Pyg_Graphics.mpInstance.GContext.SwapBuffers();

            return false;
        }

    }
}
