// C# CGUI_AnimalButton
using System;
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex {

  public class CGUI_AnimalButton {
    /// <summary>
    /// miState holds GUI_STATE_SELECTED (1), GUI_STATE_ACTIVE (2) or GUI_STATE_IDLE (3). Create
    /// starts it at 3, and TouchUp switches it between 1 and 2.
    /// </summary>
    public int State {
      get {
        return miState;
      }
    }

    /// <summary>
    /// Forwards to the gesture listener that InitGestures builds, so it can only be used after
    /// Create has run.
    /// </summary>
    public PSM_Pygmy_Lib.Pyg_RectF ListenRect {
      get {
        return mpListener.ListenRect;
      }
      set {
        mpListener.ListenRect = value;
      }
    }

    public bool IsShown {
      get {
        return mbShowing;
      }
      set {
        mbShowing = value;
      }
    }

    public bool IsEnabled {
      get {
        return mbEnabled;
      }
      // Registration only changes on a real transition. False to true registers the listener, and
      // true to false deregisters it. Setting the value it already has returns early, so the
      // listener is never registered or removed twice. mbEnabled starts true because InitGestures
      // has already registered the listener.
      set {
        if (!mbEnabled && value == true) {
          PSM_Pygmy_Lib.Pyg_TouchInput.RegisterGestureListener(mpListener);
        }else if (mbEnabled && value == true) {
          return;
        }else if (mbEnabled && value == false) {
          PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpListener);
        }else if (!mbEnabled && value == false) {
          return;
        }

        mbEnabled = value;
      }
    }

    /// <summary>
    /// Unscaled screen-space rectangle. AddQuad scales the drawn quad around its midpoint, and the
    /// gesture listener is initialised from it.
    /// </summary>
    public PSM_Pygmy_Lib.Pyg_RectF mpPosRect;

    /// <summary>
    /// Rects in relative texture units: the background and lock rects use the first batch's texture
    /// size, and the animal rect uses the second's.
    /// </summary>
    private PSM_Pygmy_Lib.Pyg_RectF mpTexRect;
    private PSM_Pygmy_Lib.Pyg_RectF mpAnimalTexRect;
    private PSM_Pygmy_Lib.Pyg_RectF mpLockTexRect;

    private PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 mpBGBatch;
    private PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 mpFGBatch;

    //1 = touched, anim starting
    //2 = touched, anim finished, animal pet playing?
    //3 = untouched
    public int     miState;
	public const int GUI_STATE_SELECTED = 1;
	public const int GUI_STATE_ACTIVE = 2;
	public const int GUI_STATE_IDLE = 3;

    private PSM_Pygmy_Lib.Pyg_GestureListener mpListener;
    private bool mbShowing = true;
    private bool mbEnabled = true;
    public  bool mbLocked = false; //makes it render differently and not respond to touch
    public  bool mbJustSelected;

    /// <summary>
    /// mfScale moves between 1 and mfMaxScale in steps of (mfMaxScale - 1) / miScaleTime, here (2 -
    /// 1) / 10 = 0.1 per Update.
    /// </summary>
    private float mfScale = 1.0f;
    private float mfMaxScale = 2.0f;
    private int miScaleTime = 10; //how many frames to get to max scale

    /// <summary>
    /// The alpha step is (1 - mfAlphaFade_Dest) / miScaleTime = (1 - 0.6) / 10 = 0.04 per Update.
    /// State 2 lowers it to 0.6, and states 1 and 3 raise it back to 1.
    /// </summary>
    private float mfAlphaFade = 1.0f; //this is for if the user is choosing this one, id like all the other buttons to fade, so they are less obtrusive.
    private float mfAlphaFade_Dest = 0.6f;
    /// <summary>
    /// True once the current grow or shrink has reached its limit. TouchUp reads it to decide
    /// whether a release deselects or reselects.
    /// </summary>
    public  bool mbAnimDone = true;

    private PSM_Pygmy_Lib.GestureEvent_TouchDown mpdelTD;
    private PSM_Pygmy_Lib.GestureEvent_TouchUp mpdelTU;
    private PSM_Pygmy_Lib.GestureEvent_TapUp mpdelTapUp;

    private AnimalButtonEvent_TouchUp mpCustomTouchUp;

    /// <summary>
    /// Base depth for the background quad only; the overlay quad in AddQuad uses a fixed depth
    /// instead.
    /// </summary>
    private float mfZDepth = 0.1f;

    public CGUI_AnimalButton() {
      mpCustomTouchUp = null;
    }

    void TouchDown(Vector2 v2StartPos) {
      if (mbShowing == false || mbEnabled == false) {
        return;
      }
    }

    /// <summary>
    /// Hidden, disabled or locked buttons ignore the release. A release while selected and fully
    /// grown plays the changed-pitch sound and moves to state 2. Any other release, including one
    /// mid-growth or while shrinking, plays the normal sound, fires the custom callback if one is
    /// set, raises mbJustSelected and enters state 1 again.
    /// </summary>
    void TouchUp(Vector2 v2StartPos, Vector2 v2FinalPos) {
      if (mbShowing == false || mbEnabled == false || mbLocked == true) {
        return;
      }

      if (miState == 1 && mbAnimDone == true) {
        //was animating up and just finished
        PSM_Pygmy_Lib.Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, CSoundEffects.DESELECT_PITCH_CHANGE, true);
        miState = 2;
      }else {
        //play sound
        PSM_Pygmy_Lib.Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);

        //animal touch action
        if (mpCustomTouchUp != null) {
          mpCustomTouchUp(v2StartPos, v2FinalPos);
        }
        // Set here and not cleared anywhere in this class.
        mbJustSelected = true;
        miState = 1;

      }
    }

    /// <summary>
    /// Wires TouchDown, TouchUp and TapUp into one listener over mpPosRect, with TapUp routed to
    /// the same TouchUp handler, then registers the listener. Create must set mpPosRect before
    /// calling this.
    /// </summary>
    void InitGestures() {
      //listeners
      mpListener = new PSM_Pygmy_Lib.Pyg_GestureListener();
      mpListener.Init(mpPosRect);

      //delegates that the listener will call
      mpdelTD = new GestureEvent_TouchDown(TouchDown);
      mpdelTU = new GestureEvent_TouchUp(TouchUp);
      mpdelTapUp = new GestureEvent_TapUp(TouchUp);

      mpListener.RegisterDelegate(mpdelTD);
      mpListener.RegisterDelegate(mpdelTU);
      mpListener.RegisterDelegate(mpdelTapUp);
      mpListener.EnableDetector(DetectorType.TAP);
      mpListener.EnableDetector(DetectorType.FLICK);

      //register listener
      Pyg_TouchInput.RegisterGestureListener(mpListener);
    }

    /// <summary>
    /// Must run before Update, Render or ListenRect are used. Each texture rect is converted with
    /// the size of the batch that will draw it, so its UVs match that batch's texture.
    /// </summary>
    public void Create(PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 pSharedBatch_One, PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 pSharedBatch_Two, 
      PSM_Pygmy_Lib.Pyg_RectF texRectInPixels, PSM_Pygmy_Lib.Pyg_RectF texRectAnimalInPixels, PSM_Pygmy_Lib.Pyg_RectF posRect) {

      mpBGBatch = pSharedBatch_One;
      mpFGBatch = pSharedBatch_Two;

      //copy over
      mpPosRect = new PSM_Pygmy_Lib.Pyg_RectF(posRect);
      float fTexWidth = mpBGBatch.TextureWidth;
      float fTexHeight = mpBGBatch.TextureHeight;

      mpTexRect = new PSM_Pygmy_Lib.Pyg_RectF(texRectInPixels);
      mpTexRect.ConvertPixelToRelative(fTexWidth, fTexHeight);
      mpLockTexRect = new PSM_Pygmy_Lib.Pyg_RectF(928f, 0f, 953f, 39f);
      mpLockTexRect.ConvertPixelToRelative(fTexWidth, fTexHeight);

      fTexWidth = mpFGBatch.TextureWidth;
      fTexHeight = mpFGBatch.TextureHeight;

      mpAnimalTexRect = new PSM_Pygmy_Lib.Pyg_RectF(texRectAnimalInPixels);
      mpAnimalTexRect.ConvertPixelToRelative(fTexWidth, fTexHeight);

      InitGestures();

      miState = 3; //start untouched
    }

    public void SetCustomTouchUp(AnimalButtonEvent_TouchUp pDelegate) {
      mpCustomTouchUp = pDelegate;
    }

    public void SetZDepth(float fZ) {
      mfZDepth = fZ;
    }

    /// <summary>
    /// Builds one quad centred on the midpoint of mpPosRect and scaled by mfScale, and adds it to
    /// the background batch. For example, a 100x60 rect at scale 1.5 spans 150x90 around the same
    /// centre. It then reuses the same corners and colours for an overlay: the lock icon on the
    /// background batch when locked, otherwise the animal on the foreground batch.
    /// </summary>
    private void AddQuad() {
      float fL = mpPosRect.MidPointX - mpPosRect.Width * mfScale / 2f;
      float fT = mpPosRect.MidPointY - mpPosRect.Height * mfScale / 2f;
      float fR = mpPosRect.MidPointX + mpPosRect.Width * mfScale / 2f;
      float fB = mpPosRect.MidPointY + mpPosRect.Height * mfScale / 2f;

      float fLTex = mpTexRect.Left;
      float fTTex = mpTexRect.Top;
      float fRTex = mpTexRect.Right;
      float fBTex = mpTexRect.Bottom;

      // While selected, the depth is multiplied by 0.95 (e.g. 0.1 becomes 0.095), which gives the
      // selected button's quads a different depth from the others.
      float fZAddition = miState == 1 ? 0.95f : 1f;
      //positions
      float[] fPosCoords = {
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f
      };

      fPosCoords[0] = fL;
      fPosCoords[1] = fT;
      fPosCoords[2] = mfZDepth * fZAddition;

      fPosCoords[4] = fR;
      fPosCoords[5] = fT;
      fPosCoords[6] = mfZDepth * fZAddition;

      fPosCoords[8] = fR;
      fPosCoords[9] = fB;
      fPosCoords[10] = mfZDepth * fZAddition;

      fPosCoords[12] = fL;
      fPosCoords[13] = fB;
      fPosCoords[14] = mfZDepth * fZAddition;


      //tex coords
      float[] fTexCoords = {
        fLTex, fTTex,
        fRTex, fTTex,
        fRTex, fBTex,
        fLTex, fBTex
      };

      // The fade is written into the RGB channels of every vertex, while the fourth channel stays
      // 1.
      float fAlpha = 1f * mfAlphaFade;
      //color
      float[] fColorCoords = {
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f
      };
      fColorCoords[0] = fAlpha;
      fColorCoords[1] = fAlpha;
      fColorCoords[2] = fAlpha;

      fColorCoords[4] = fAlpha;
      fColorCoords[5] = fAlpha;
      fColorCoords[6] = fAlpha;

      fColorCoords[8] = fAlpha;
      fColorCoords[9] = fAlpha;
      fColorCoords[10] = fAlpha;

      fColorCoords[12] = fAlpha;
      fColorCoords[13] = fAlpha;
      fColorCoords[14] = fAlpha;

      mpBGBatch.AddQuad(fPosCoords, fTexCoords, fColorCoords);

      if (mbLocked == true) {
        // The overlay depth is 0.6 times the same selection factor, independent of mfZDepth.
        fPosCoords[2] = fPosCoords[6] = fPosCoords[10] = fPosCoords[14] = 0.6f * fZAddition;
        fTexCoords = new float[8] { 
          mpLockTexRect.Left, mpLockTexRect.Top, 
          mpLockTexRect.Right, mpLockTexRect.Top, 
          mpLockTexRect.Right, mpLockTexRect.Bottom, 
          mpLockTexRect.Left, mpLockTexRect.Bottom 
        };

        mpBGBatch.AddQuad(fPosCoords, fTexCoords, fColorCoords);
      }else {
        fPosCoords[2] = fPosCoords[6] = fPosCoords[10] = fPosCoords[14] = 0.6f * fZAddition;
        fTexCoords = new float[8] { 
          mpAnimalTexRect.Left, mpAnimalTexRect.Top, 
          mpAnimalTexRect.Right, mpAnimalTexRect.Top, 
          mpAnimalTexRect.Right, mpAnimalTexRect.Bottom, 
          mpAnimalTexRect.Left, mpAnimalTexRect.Bottom 
        };

        mpFGBatch.AddQuad(fPosCoords, fTexCoords, fColorCoords);
      }
    }

    /// <summary>
    /// Hidden buttons add no quads. States 1 to 3 each add one quad per call; any other value of
    /// miState draws nothing.
    /// </summary>
    public void Update() {
      if (mbShowing == false) {
        return;
      }

      switch(miState) {
        default:
          //not shown for some reason?
          break;

        // Idle state: shrinks the scale and restores alpha by one step each frame, clamped at 1. A
        // button leaving another state therefore eases back to its normal size instead of
        // snapping.
        case 3: //untouched and locked dont animate
          mbAnimDone = true;
          AddQuad();

          //inch everything to normal size
          mfScale -= (mfMaxScale - 1f) / (float)miScaleTime;
          mfScale = System.Math.Max(mfScale, 1f);
          mfAlphaFade += (1f - mfAlphaFade_Dest) / (float)miScaleTime;
          mfAlphaFade = System.Math.Min(1f, mfAlphaFade);
          break;

        // Grows by 0.1 per frame. Starting from 1, it passes 2 after about ten frames, is clamped
        // to 2 and marks the animation done, which lets the next TouchUp deselect.
        case 1: //animating up
          mfScale += (mfMaxScale - 1f) / (float)miScaleTime;
          mfAlphaFade += (1f - mfAlphaFade_Dest) / (float)miScaleTime;
          mfAlphaFade = System.Math.Min(1f, mfAlphaFade);

          if (mfScale > mfMaxScale) {
            mfScale = mfMaxScale;
            mbAnimDone = true;
          }else {
            mbAnimDone = false;
          }

          AddQuad();
          break;

        // Shrinks and dims toward 0.6. Once the scale drops below 1, it is clamped to 1 and marked
        // done.
        case 2: //animate down
          mfScale -= (mfMaxScale - 1f) / (float)miScaleTime;
          mfAlphaFade -= (1f - mfAlphaFade_Dest) / (float)miScaleTime;
          mfAlphaFade = System.Math.Max(mfAlphaFade_Dest, mfAlphaFade);

          if (mfScale < 1f) {
            mfScale = 1f;
            mbAnimDone = true;
          }else {
            mbAnimDone = false;
          }

          AddQuad();
          break;
      }
    }

    /// <summary>
    /// Draws both batches with only the projection-view matrix, because AddQuad already wrote
    /// screen coordinates. Update must have added this frame's quads first.
    /// </summary>
    public void Render() {
      //first batch
      PSM_Pygmy_Lib.Pyg_UniformFormat_M4 uniform = new PSM_Pygmy_Lib.Pyg_UniformFormat_M4();
      uniform.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV; //not world, since we are setting verts to screen coords

      mpBGBatch.SetUniformData(uniform);
      mpBGBatch.RenderQuads();

      mpFGBatch.SetUniformData(uniform);
      mpFGBatch.RenderQuads();
    }

    /// <summary>
    /// Removes the listener whatever IsEnabled currently holds.
    /// </summary>
    public void Destroy() {
      PSM_Pygmy_Lib.Pyg_TouchInput.DeregisterGestureListener(mpListener);
    }

  }
} //end namespace
