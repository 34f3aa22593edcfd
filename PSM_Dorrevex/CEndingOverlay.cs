/*
 * Shows three full-screen ending slides in order and moves to the next one on each touch-up or
 * tap-up. Init creates one quad batch per slide, each with its own localized texture, plus a
 * gesture listener over a screen-fitted rectangle. EnableGestures must then register that listener
 * before any input arrives. TouchUp only raises mbMoveNextSlide. Update consumes the flag and
 * queues quads into the current slide's batch only, and after the last slide it sets mbFinish and
 * rewinds to slide 0. Render walks every batch, and Destroy deregisters input and removes the
 * batches from the batch manager.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    /// <summary>
    /// A class with data and logic to handle the ending slides.
    /// </summary>
    public class CEndingOverlay
    {
        /// <summary>
        /// Update's hard-coded end test (index greater than 2) matches this count, so the two must
        /// change together.
        /// </summary>
        public const int NUM_SLIDES = 3;

        // RENDERING
        private Pyg_QuadBatch_PTC_424[] mpBatches = null;

        // GESTURES
        private Pyg_RectF mpBounds = null;
        /// <summary>
        /// Created in Init over mpBounds, but it receives touches only between EnableGestures and
        /// DisableGestures or Destroy.
        /// </summary>
        private Pyg_GestureListener mpListener = null;

        // PHASES
        public bool mbMoveNextSlide = false;
        /// <summary>
        /// Index into mpBatches of the slide on show, kept between 0 and NUM_SLIDES - 1 because
        /// Update rewinds it as soon as it passes the last slide.
        /// </summary>
        private int miCurrentSlide = 0;
        /// <summary>
        /// This class sets it only to true and never clears it, so the owner must read it and reset
        /// it.
        /// </summary>
        public bool mbFinish = false;
        private int miState = 0;

        // TOUCH INPUT
        public bool mbGesturesEnabled = false;
        /// <summary>
        /// Both the touch-up and tap-up delegates land here. The slide change itself waits for the
        /// next Update.
        /// </summary>
        private void TouchUp(Vector2 v2StartPos, Vector2 v2FinalPos)
        {
            // Leaving the first slide plays two sounds together; leaving any later slide plays one
            // cursor sound.
            if (miCurrentSlide != (0))
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
            else
            {
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.kachi15_sWAV, 1.0f, true);
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
            }

            mbMoveNextSlide = true;
        }

        /// <summary>
        /// Every slide gets its own texture.
        /// </summary>
        public void Init()
        {
            // AddQuad feeds only the batch at miCurrentSlide, while Render draws all of them.
            mpBatches = new Pyg_QuadBatch_PTC_424[NUM_SLIDES];

            Pyg_ShaderBase mpShader = Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
            Texture2D tPic = null;
            int iTexID = -1;
            string strBuild;

            // With multiple background textures
            for (int i = 0; i < NUM_SLIDES; i++)
            {
                // For i = 0 to 2 this builds "ending01" to "ending03", followed by the
                // CLocalize.Ext suffix and ".png".
                strBuild = "ending0" + (i + 1) + CLocalize.Ext + ".png";
                tPic = Pyg_Graphics.TextureMgr.GetTexture(strBuild);
                iTexID = Pyg_Graphics.TextureMgr.GetTextureID(strBuild);

                mpBatches[i] = new Pyg_QuadBatch_PTC_424();
                // Each call to AddQuad puts two quads into a single batch.
                mpBatches[i].Init(8, true);
                mpBatches[i].Create(mpShader, tPic, iTexID);
                Pyg_Graphics.BatchMgr.Add(mpBatches[i]);
            }


            // A 960 by 544 design rectangle that FitRectToScreen maps onto the real screen. The
            // result is both the drawn slide area and the touch area.
            Pyg_RectF rectScreen = new Pyg_RectF(0, 0, 960, 544);
            mpBounds = CUtil.FitRectToScreen(rectScreen);

            mpListener = new Pyg_GestureListener();
            mpListener.Init(mpBounds);

            // Both gestures go to one handler, so either kind of release advances the slide.
            GestureEvent_TouchUp delegateTU = new GestureEvent_TouchUp(TouchUp);
            GestureEvent_TapUp delegateTapUp = new GestureEvent_TapUp(TouchUp);

            mpListener.RegisterDelegate(delegateTU);
            mpListener.RegisterDelegate(delegateTapUp);
            mpListener.EnableDetector(DetectorType.DOUBLETAP);
            mpListener.EnableDetector(DetectorType.TAP);

            miState = 0;
        }

        /// <summary>
        /// Queues two quads into the current slide's batch: the slide image over mpBounds, then a
        /// black quad covering the whole screen. Update calls it on every frame that the sequence
        /// is still running.
        /// </summary>
        public void AddQuad()
        {
            // The UVs run from 0 up to these limits rather than to 1, so each slide samples only
            // the top-left part of its texture.
            float texU0 = 0.0f;
            float texV0 = 0.0f;
            float texU1 = 0.9374389f;
            float texV1 = 0.53079176f;

            float fNear = Pyg_Graphics.mpInstance.NearPlane;
            // Four vertices of x, y, z, w. Only x, y and z are filled below, in the order
            // top-left, top-right, bottom-right, bottom-left, which matches the UV order.
            float[] fPosArray = new float[]{
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1};
            fPosArray[0] = mpBounds.Left;   fPosArray[1] = mpBounds.Top;        fPosArray[2] = fNear;
            fPosArray[4] = mpBounds.Right;  fPosArray[5] = mpBounds.Top;        fPosArray[6] = fNear;
            fPosArray[8] = mpBounds.Right;  fPosArray[9] = mpBounds.Bottom;     fPosArray[10] = fNear;
            fPosArray[12] = mpBounds.Left;  fPosArray[13] = mpBounds.Bottom;    fPosArray[14] = fNear;


            float[] fUVArray = new float[8];
            fUVArray[0] = texU0;    fUVArray[1] = texV0;
            fUVArray[2] = texU1;    fUVArray[3] = texV0;
            fUVArray[4] = texU1;    fUVArray[5] = texV1;
            fUVArray[6] = texU0;    fUVArray[7] = texV1;


            float[] fColorArray = new float[]{
                1, 1, 1, 1,
                1, 1, 1, 1,
                1, 1, 1, 1,
                1, 1, 1, 1};

            mpBatches[miCurrentSlide].AddQuad(new float[][] { fPosArray, fUVArray, fColorArray });

            // The backdrop sits 0.01 past the slide's depth and spans (0,0) to the screen size, so
            // it fills any area that the fitted bounds leave uncovered.
            fNear = Pyg_Graphics.mpInstance.NearPlane + 0.01f;
            fPosArray = new float[]{
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1};
            fPosArray[2] = fNear;
            fPosArray[4] = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            fPosArray[6] = fNear;
            fPosArray[8] = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            fPosArray[9] = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            fPosArray[10] = fNear;
            fPosArray[13] = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            fPosArray[14] = fNear;

            // Opaque black for the backdrop, which reuses the slide's UV array.
            fColorArray = new float[]{
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1};
            mpBatches[miCurrentSlide].AddQuad(new float[][] { fPosArray, fUVArray, fColorArray });

        }

        /// <summary>
        /// Structured to make gestures only active during state == 0 (begin end of gameplay.)
        /// </summary>
        public void EnableGestures()
        {
            // Requires Init to have created mpListener.
            Pyg_TouchInput.RegisterGestureListener(mpListener);
        }

        public void DisableGestures()
        {
            Pyg_TouchInput.DeregisterGestureListener(mpListener);
        }

        /// <summary>
        /// Advances at most one slide per call. For example, a tap on slide 2 sets the flag, and
        /// the next Update raises the index to 3, sets mbFinish, resets the index to 0 and returns
        /// without queuing any quad for that frame.
        /// </summary>
        public void Update()
        {
            if (mbMoveNextSlide)
            {
                mbMoveNextSlide = false;
                miCurrentSlide++;
                if (miCurrentSlide > 2)
                {
                    mbFinish = true;
                    miCurrentSlide = 0;
                    return;
                }
            }

            // Reached both on frames without a tap and right after a valid advance.
            AddQuad();
        }

        public void Render()
        {
            // Each batch takes the shared projection-view matrix as its world-view-projection,
            // because the quads are built directly in screen coordinates.
            for (int i = 0; i < NUM_SLIDES; i++)
            {
                Pyg_UniformFormat_M4 data = new Pyg_UniformFormat_M4();
                data.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
                mpBatches[i].SetUniformData(data);
                mpBatches[i].RenderQuads();
            }
        }

        /// <summary>
        /// The null checks let Destroy run after a partial Init, or a second time, without touching
        /// batches already removed.
        /// </summary>
        public void Destroy()
        {
            mbGesturesEnabled = false;
            Pyg_TouchInput.DeregisterGestureListener(mpListener);
            mpListener = null;

            if (mpBatches != null)
            {
                for (int i = 0; i < NUM_SLIDES; i++)
                {
                    if (mpBatches[i] != null)
                    {
                        Pyg_Graphics.BatchMgr.RemoveBatch(mpBatches[i]);
                        mpBatches[i] = null;
                    }
                }
            }
        }
    }
}
