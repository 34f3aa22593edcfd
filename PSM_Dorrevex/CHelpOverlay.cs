// C# CHelpOverlay
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex {
  /// <summary>
  /// Full-screen help slideshow of NUM_SLIDES pages. Each touch release advances one page, and
  /// passing the last page sets mbFinish.
  /// </summary>
  public class CHelpOverlay {
    public const int NUM_SLIDES = 5;
  
    /// <summary>
    /// One batch per slide, each with its own localized texture; AddQuad only fills the batch of
    /// the current slide.
    /// </summary>
    private Pyg_QuadBatch_PTC_424[] mpBatches;

    private Pyg_RectF mpBounds;

    /// <summary>
    /// Set by the gesture callback and consumed by Update, so the slide changes on the next frame
    /// rather than inside input handling.
    /// </summary>
    public bool mbMoveNextSlide; //wait till release to change
    public bool mbFinish;

    private int miCurrentSlide;
    private int miState;

    public bool mbGesturesEnabled = false;

    private PSM_Pygmy_Lib.Pyg_GestureListener mpListener;

    /// <summary>
    /// Registered for both touch-up and tap-up events.
    /// </summary>
    private void TouchUp(Vector2 v2StartPos, Vector2 v2FinalPos) {
      PSM_Pygmy_Lib.Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1f, true);
      mbMoveNextSlide = true;
    }

    /// <summary>
    /// Builds file names help01 to help05 with CLocalize.Ext inserted before the extension. The
    /// listener covers the 960x544 rect fitted to the screen but is not registered here, so
    /// EnableGestures must be called before touches reach TouchUp.
    /// </summary>
    public void Init() {
      mpBatches = new PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424[NUM_SLIDES];

      PSM_Pygmy_Lib.Pyg_ShaderBase pShader = PSM_Pygmy_Lib.Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
      Sce.PlayStation.Core.Graphics.Texture2D pTex = null;
      int iTextureID = -1;
      for (int ii = 0; ii < NUM_SLIDES; ++ii) {

        string strTexFileName = "help0" + (ii + 1) + CLocalize.Ext + ".png";
        pTex = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTexture(strTexFileName);
        iTextureID = PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.GetTextureID(strTexFileName);

        mpBatches[ii] = new PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424();
        mpBatches[ii].Init(4, true);
        mpBatches[ii].Create(pShader, pTex, iTextureID);

        PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.Add(mpBatches[ii]);
      }

      Pyg_RectF limits = new Pyg_RectF(0f, 0f, 960f, 544f);
      mpBounds = CUtil.FitRectToScreen(limits);

      mpListener = new PSM_Pygmy_Lib.Pyg_GestureListener();
      mpListener.Init(mpBounds);

      PSM_Pygmy_Lib.GestureEvent_TouchUp delTU = TouchUp;
      PSM_Pygmy_Lib.GestureEvent_TapUp delTapUp = TouchUp;

      mpListener.RegisterDelegate(delTU);
      mpListener.RegisterDelegate(delTapUp);
      mpListener.EnableDetector(DetectorType.TAP);
      mpListener.EnableDetector(DetectorType.FLICK);

      miState = 0;
    }

    /// <summary>
    /// Covers mpBounds at the near plane in plain white, sampling the texture from its origin out
    /// to fixed fractions of its width and height.
    /// </summary>
    public void AddQuad() {
      float l = 0f; float t = 0f;
      float r = 0.9374389f; float b = 0.53079176f;

      float z = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.NearPlane;

      float[] fPosCoords = {
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f
      };

      fPosCoords[0] = mpBounds.Left;
      fPosCoords[1] = mpBounds.Top;
      fPosCoords[2] = z;

      fPosCoords[4] = mpBounds.Right;
      fPosCoords[5] = mpBounds.Top;
      fPosCoords[6] = z;

      fPosCoords[8] = mpBounds.Right;
      fPosCoords[9] = mpBounds.Bottom;
      fPosCoords[10] = z;

      fPosCoords[12] = mpBounds.Left;
      fPosCoords[13] = mpBounds.Bottom;
      fPosCoords[14] = z;


      //tex coords
      float[] fTexCoords = {
        l, t,
        r, t,
        r, b,
        l, b
      };

      //color
      float[] fColorCoords = {
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f
      };

      mpBatches[miCurrentSlide].AddQuad(fPosCoords, fTexCoords, fColorCoords);
    }

    public void EnableGestures() {
      PSM_Pygmy_Lib.Pyg_TouchInput.RegisterGestureListener(mpListener);
    }

    public void DisableGestures() {
      PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpListener);
    }

    /// <summary>
    /// A pending advance moves to the next slide. Stepping past index 4 sets mbFinish, rewinds to 0
    /// and returns without adding a quad, so nothing from this class is drawn that frame. For
    /// example, a release on slide 4 gives 5, which ends the overlay.
    /// </summary>
    public void Update() {
      if (mbMoveNextSlide == true) {
        mbMoveNextSlide = false;
        miCurrentSlide++;
        if (miCurrentSlide > 4) {
          mbFinish = true;
          miCurrentSlide = 0;
          return;
        }
          
      }
      AddQuad();
    }

    /// <summary>
    /// Renders all five batches, but only the one AddQuad filled this frame holds a quad from this
    /// class.
    /// </summary>
    public void Render() {
      for (int ii = 0; ii < NUM_SLIDES; ++ii) {
        PSM_Pygmy_Lib.Pyg_UniformFormat_M4 uniform = new PSM_Pygmy_Lib.Pyg_UniformFormat_M4();
        uniform.mpm4WVP = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.mpm4PV; //not world, since we are setting verts to screen coords

        mpBatches[ii].SetUniformData(uniform);
        mpBatches[ii].RenderQuads();
      }
    }

    /// <summary>
    /// Deregisters and drops the listener, then removes each remaining batch from BatchMgr. The
    /// null checks let it skip batches that were never created or were already removed.
    /// </summary>
    public void Destroy() {
      mbGesturesEnabled = false;
      PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpListener);
      mpListener = null;

      if (mpBatches != null) {
        for (int ii = 0; ii < NUM_SLIDES; ++ii) {
          if (mpBatches[ii] != null) {
            PSM_Pygmy_Lib.Pyg_Graphics.BatchMgr.RemoveBatch(mpBatches[ii]);
            mpBatches[ii] = null;
          } 
        }
      }
    }
  }
} //end namespace
