/*
 * Shows a full-screen credits image as a sequence of slides and reports when the player has tapped
 * past the last one. Init builds one quad batch per slide from the localized credit texture, fits
 * the bounds to the screen, and wires touch-up and tap-up gestures to one handler that raises
 * mbMoveNextSlide. Each Update consumes that flag, either advancing the slide or setting mbFinish,
 * and otherwise queues the current slide's quad. Render then draws that quad with the
 * projection-view matrix. Init must run before Update, Render or EnableGestures, and Destroy
 * deregisters the listener and removes the batches from the batch manager.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CCreditOverlay
    {

        /// <summary>
        /// With a single slide, the first tap moves past the end and sets mbFinish.
        /// </summary>
        public const int NUM_SLIDES = 1;

        private Pyg_QuadBatch_PTC_424[] mpBatches;
        private Pyg_RectF mpBounds;
		private Pyg_GestureListener mpListener;
        
        int miCurrentSlide = 0;
        int miState = 0;

        /// <summary>
        /// Set by the gesture handler and cleared by Update, so several taps between two updates
        /// count as one advance.
        /// </summary>
        public bool mbMoveNextSlide = false;
        /// <summary>
        /// Raised once the player moves past the last slide; nothing in this class clears it again.
        /// </summary>
        public bool mbFinish = false;
		public bool mbGesturesEnabled = false;

        /// <summary>
        /// Both the touch-up and tap-up delegates call this handler, and the start and end
        /// positions are ignored, so a release or a tap anywhere the listener reports advances the
        /// slide.
        /// </summary>
        private void TouchUp( Vector2 v2StartPos, Vector2 v2FinalPos)
        {
            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
            mbMoveNextSlide = true;
        }
       
        public void Init()
        {
            mpBatches = new Pyg_QuadBatch_PTC_424[NUM_SLIDES];

            Pyg_ShaderBase shader = Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
            Texture2D tex = null;
            int iID = -1;

            for(int i=0;i<NUM_SLIDES;i++)
            {
                // Make and init the quad batch with the texture
                string str = "credit" +CLocalize.Ext+".png";
                tex = Pyg_Graphics.TextureMgr.GetTexture(str);
                iID = Pyg_Graphics.TextureMgr.GetTextureID(str);

                mpBatches[i] = new Pyg_QuadBatch_PTC_424();
                mpBatches[i].Init(4, true);
                mpBatches[i].Create(shader, tex, iID);
                Pyg_Graphics.BatchMgr.Add(mpBatches[i]);// Register the quad batch with manager 
            }

            // The 960x544 rect is adapted by FitRectToScreen; the result places the quad in
            // AddQuad and is also passed to the gesture listener.
            Pyg_RectF rect = new Pyg_RectF( 0,0, 960f, 544f);
            mpBounds = CUtil.FitRectToScreen(rect);


            mpListener = new Pyg_GestureListener();
            mpListener.Init(mpBounds);

            // The detectors must be enabled for these delegates to fire, and the listener is not
            // registered with touch input until EnableGestures is called.
            GestureEvent_TouchUp releaseevent = new GestureEvent_TouchUp(TouchUp);
            GestureEvent_TapUp tapevent = new GestureEvent_TapUp(TouchUp);

            mpListener.RegisterDelegate(releaseevent);
            mpListener.RegisterDelegate(tapevent);
            mpListener.EnableDetector(DetectorType.TOUCH_UP);
            mpListener.EnableDetector(DetectorType.TAP_UP);


            // Set the state
            miState = 0;
        }
     
        public void AddQuad()
        {
            float X = 0f;
            float Y = 0f;
            // The UV rectangle runs from (X,Y) to (W,H), so only that part of the texture is
            // stretched over the bounds.
            float W = 0.9374389f;
            float H = 0.53079176f;
            float fWorldZ = Pyg_Graphics.mpInstance.NearPlane;

            // Each vertex has four floats (x, y, z, w). The corners are filled top-left,
            // top-right, bottom-right, bottom-left, which is the same order as the UV pairs below.
            // z is the near-plane depth and w stays 1.
            float[] a_fXYZData = new float[16] {
			    0f, 0f, 0f, 1f,	// Vertex 0
			    0f, 0f, 0f, 1f,	// Vertex 1
			    0f, 0f, 0f, 1f,	// Vertex 2
			    0f, 0f, 0f, 1f	// Vertex 3
		    };

            // Set the size based on the current bounds
            a_fXYZData[0] = mpBounds.Left;
            a_fXYZData[1] = mpBounds.Top;
            a_fXYZData[2] = fWorldZ;

            a_fXYZData[4] = mpBounds.Right;
            a_fXYZData[5] = mpBounds.Top;
            a_fXYZData[6] = fWorldZ;

            a_fXYZData[8] = mpBounds.Right;
            a_fXYZData[9] = mpBounds.Bottom;
            a_fXYZData[10] = fWorldZ;

            a_fXYZData[12] = mpBounds.Left;
            a_fXYZData[13] = mpBounds.Bottom;
            a_fXYZData[14] = fWorldZ;

            float[] a_fUVData = new float[8];
            a_fUVData[0] = X; a_fUVData[1] = Y;
            a_fUVData[2] = W; a_fUVData[3] = Y;
            a_fUVData[4] = W; a_fUVData[5] = H;
            a_fUVData[6] = X; a_fUVData[7] = H;

            float[] a_fColorData = new float[16] {
			    1f, 1f, 1f, 1f,
			    1f, 1f, 1f, 1f,
			    1f, 1f, 1f, 1f,
			    1f, 1f, 1f, 1f
		    };

            // Prep the quad and add the quad
            mpBatches[miCurrentSlide].AddQuad(new float[][] {
				        a_fXYZData,
				        a_fUVData,
				        a_fColorData
			        });
        }

        public void EnableGestures()
        {
            Pyg_TouchInput.RegisterGestureListener(mpListener);
        }

        public void DisableGestures()
        {
            Pyg_TouchInput.DeregisterGestureListener(mpListener);
        }

        public void Update()
        {

            if (mbMoveNextSlide)
            {
                mbMoveNextSlide = false;
                miCurrentSlide++;

                // Example with NUM_SLIDES 1: miCurrentSlide goes from 0 to 1, and 1 > 0, so
                // mbFinish is set, the index is pulled back to 0 and no quad is queued this
                // update.
                if (miCurrentSlide > NUM_SLIDES - 1)
                {
                    mbFinish = true;
                    miCurrentSlide = NUM_SLIDES - 1;
                    return;
                }
            }
            
                // Runs on every update that does not finish and queues the current slide's quad
                // again.
                AddQuad();
        }

        public void Render()
        {
            // Every batch is rendered, not only the current slide's, and each uses the
            // projection-view matrix as its world-view-projection uniform.
            for (int i = 0; i < NUM_SLIDES; i++)
            {
                // Set the MVP
                Pyg_UniformFormat_M4 uniformdata = new Pyg_UniformFormat_M4();
                uniformdata.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
                mpBatches[i].SetUniformData(uniformdata);

                mpBatches[i].RenderQuads();
            }
        }

        public void Destroy()
        {
            mbGesturesEnabled = false;

            Pyg_TouchInput.DeregisterGestureListener(mpListener);
            mpListener = null;

            

            // The null checks let the batch loop cope with Init never having run or with a batch
            // already removed.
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
