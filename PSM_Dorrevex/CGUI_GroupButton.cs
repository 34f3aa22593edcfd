/*
 * A selectable menu button that draws one textured quad, with a lock image on top when locked, and
 * animates its scale and brightness by state. Create must run first. It builds a batch from the
 * named texture, converts pixel texture rectangles to relative UVs, picks a lock image region and
 * registers a gesture listener on the position rectangle. A tap on a button that is not yet fully
 * grown in state 1 selects it. A tap once the grow animation is finished confirms it: it runs the
 * optional custom handler and sets mbDoTransition. Update animates and queues the quad each frame,
 * Render draws the batch, and Destroy undoes the registrations.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	/// <summary>
	/// Button on a group menu.
	/// </summary>
	public class CGUI_GroupButton
	{
		// Texture and batch.
		private static int miLockTextureDirection = 0;
		/// <summary>
		/// Texture region in relative UVs, converted from pixels in Create.
		/// </summary>
		private Pyg_RectF mpTexRect = null;
		/// <summary>
		/// On-screen rectangle at scale 1. AddQuad scales it about its centre, while the listener
		/// uses it unscaled.
		/// </summary>
		private Pyg_RectF mpPosRect = null;
		/// <summary>
		/// Lock image UVs, taken from one of two texture regions chosen alternately as buttons are
		/// created.
		/// </summary>
		private Pyg_RectF mpLockTexRect = null;
		private Pyg_QuadBatch_PTC_424 mpBatch = null;
		
		// States: 1 == on, 2 == animating off, 3 == off.
		public int miState = 0;
		/// <summary>
		/// Within this class, only Create (which sets 3) and TouchUp (which sets 1) assign miState.
		/// State 2 has to come from outside through the public field.
		/// </summary>
		public int State { get { return this.miState; } }

		// Used for enable/disable states.
		private bool mbShowing = true;
		
		private bool mbEnabled = true;
		/// <summary>
		/// Hiding stops Update from queuing quads and makes TouchUp ignore releases, but it leaves
		/// the listener registered.
		/// </summary>
		public bool IsShown { get { return mbShowing; } set { this.mbShowing = value; } }
		/// <summary>
		/// The setter changes registration only when the value actually changes, so this property
		/// never registers or deregisters the listener twice. Setting the same value again returns
		/// before mbEnabled is written.
		/// </summary>
		public bool IsEnabled	{
            set {
                if (!mbEnabled && value == true) Pyg_TouchInput.RegisterGestureListener(mpListener);
                else if (mbEnabled && value == false) Pyg_TouchInput.DeregisterGestureListener(mpListener);
                else if (!mbEnabled && value == false) return;
                else if (mbEnabled && value == true) return;
    
                mbEnabled = value;
            }
            get { return mbEnabled; }
        }
		
		// Transitions.
		private float mfScale = 1.0f;
		/// <summary>
		/// Peak scale in state 1. For example, 1.2 draws the quad 20% larger than mpPosRect, about
		/// its centre.
		/// </summary>
		public float mfMaxScale = 1.2f;
		/// <summary>
		/// Divisor for the per-step changes. With the defaults and fTimeInterp at 1, scale moves by
		/// (1.2 - 1) / 10 = 0.02 per step and brightness by (1 - 0.3) / 10 = 0.07 per step.
		/// </summary>
		private int miScaleTime = 10;	// 10 steps at default speed.
		/// <summary>
		/// Brightness multiplier applied to the RGB vertex colour.
		/// </summary>
		private float mfAlphaFade = 1f;
		/// <summary>
		/// Lowest brightness that state 2 fades down to.
		/// </summary>
		private float mfAlphaFade_Dest = 0.3f;
		/// <summary>
		/// True once the current scale animation has reached its end. TouchUp confirms a selection
		/// only while this is true.
		/// </summary>
		public bool mbAnimDone = true;
		
		/// <summary>
		/// Depth of the button's vertices. The lock quad is placed at 95% of this value.
		/// </summary>
		private float mfZDepth = 0.100f;
		
		// Touch Input.
		public Pyg_RectF ListenRect { get { return mpListener.ListenRect; } }
		private Pyg_GestureListener mpListener = null;
		/// <summary>
		/// A locked button ignores releases and draws the lock image over itself.
		/// </summary>
		public bool mbLocked = false;

		/// <summary>
		/// This class sets mbJustSelected and mbDoTransition only to true and never clears them, so
		/// the owner must read and reset both.
		/// </summary>
		public bool mbJustSelected = false;
		public bool mbDoTransition = false;

		GestureEvent_TouchDown mpdelTD = null;
		GestureEvent_TouchUp mpdelTU = null;
		GestureEvent_TapUp mpdelTapUp = null;
		
		/// <summary>
		/// Optional extra action for a confirming tap, set through SetCustomTouchUp. While it is
		/// null, nothing extra runs.
		/// </summary>
		GroupButtonEvent_TouchUp mpCustomTouchUp = null;
		
		/// <summary>
		/// Create a button with default parameters, so custom parameters must be Set...
		/// </summary>
		public CGUI_GroupButton ()
		{
			this.mpCustomTouchUp = null;
		}

		/// <summary>
		/// Touch down on this button.
		/// </summary>
		/// <param name='v2StartPos'>
		/// V2 start position.
		/// </param>
		private void TouchDown( Vector2 v2StartPos)
		{
			if ( mbShowing && mbEnabled && !mbLocked)
			{
			}
		}
		
		// touch up
		private void TouchUp( Vector2 v2StartPos, Vector2 v2FinalPos)
		{
			// A hidden, disabled or locked button ignores the release completely: no sound and no
			// state change.
			if ( !mbShowing || !mbEnabled || mbLocked) return;
			
			// Two-tap selection. A tap while the button is off, or while it is still growing, only
			// selects it. A tap on a fully grown button in state 1 confirms it.
			if ( miState == 1 && mbAnimDone)
			{
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);

				// The custom handler runs before mbDoTransition is set, and it receives both touch
				// positions.
				if ( mpCustomTouchUp != null) mpCustomTouchUp( v2StartPos, v2FinalPos);
				mbDoTransition = true;
			}
			else
			{
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);
				mbJustSelected = true;		// used to differentiate first selection from double selection.
				miState = 1;
			}
		}

		/// <summary>
		/// Initialize the gesture listener.
		/// </summary>
		private void InitGestures()
		{
            // Build the gesture listener.
            mpListener = new Pyg_GestureListener();
            // The listener area is the unscaled mpPosRect, so the extra area the button gains when
            // grown does not receive touches.
            mpListener.Init(mpPosRect);
			
			// Register touch down / up.
			mpdelTD = new GestureEvent_TouchDown(TouchDown);
			mpdelTU = new GestureEvent_TouchUp(TouchUp);
			mpdelTapUp = new GestureEvent_TapUp(TouchUp);

			mpListener.RegisterDelegate(mpdelTD);
			mpListener.RegisterDelegate(mpdelTU);
			mpListener.RegisterDelegate(mpdelTapUp);
			
			// Register detectors.
			mpListener.EnableDetector(DetectorType.DOUBLETAP);
			mpListener.EnableDetector(DetectorType.TAP);
			
            // Registering here matches mbEnabled's initial value of true, so the IsEnabled
            // setter's change checks start in step with the real registration.
            Pyg_TouchInput.RegisterGestureListener(mpListener);
		}


		/// <summary>
		/// Texture and screen data.
		/// </summary>
		public void Create( string texName, Pyg_RectF texRectInPixels, Pyg_RectF posRect)
		{
			// Create must run before Update, Render or Destroy, since those use the batch,
			// rectangles and listener built here.
			mpPosRect = new Pyg_RectF(posRect);
			mpBatch = new Pyg_QuadBatch_PTC_424();

            Pyg_ShaderBase sBase = Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
            Texture2D tex = Pyg_Graphics.TextureMgr.GetTexture(texName);
            int iTexID = Pyg_Graphics.TextureMgr.GetTextureID(texName);
            int iPolys = 8;
            mpBatch.Init(iPolys, true);
            mpBatch.Create(sBase, tex, iTexID);
            Pyg_Graphics.BatchMgr.Add(mpBatch);

            float fTexWidth = mpBatch.TextureWidth;
            float fTexHeight = mpBatch.TextureHeight;
			mpTexRect = new Pyg_RectF(texRectInPixels);
			mpTexRect.ConvertPixelToRelative(fTexWidth - 1.0f, fTexHeight - 1.0f);
			
			
			// The static counter alternates across every button created. The 1st, 3rd, 5th and so
			// on use the pixel region at y 0 to 45, the others use y 48 to 93, and both regions
			// span x 160 to 319 of the same texture.
			if ( miLockTextureDirection++ % 2 == 0)
			{
				mpLockTexRect = new Pyg_RectF( 160, 00, 319, 45);
			}
			else
			{
				mpLockTexRect = new Pyg_RectF( 160, 48, 319, 93);
			}
			mpLockTexRect.ConvertPixelToRelative(fTexWidth - 1.0f, fTexHeight - 1.0f);
			
			
			// set up my gestures...
			InitGestures();
			
			// Buttons start off, in state 3, at scale 1 and full brightness.
			miState = 3;
		}
		
		// OPTIONAL: add a command to execute on component touch up.
		public void SetCustomTouchUp( GroupButtonEvent_TouchUp pDelegate)
		{
			mpCustomTouchUp = pDelegate;
		}
		
		// OPTIONAL: set my z depth.
		public void SetZDepth( float fZ)
		{
			this.mfZDepth = fZ;
		}
        
		/// <summary>
		/// Add my current quad to the batch based on my state.
		/// </summary>
		private void AddQuad()
		{
            // Scales the rectangle about its centre. For example, a rectangle 100 wide centred at
            // x = 200 with mfScale 1.2 gives left 140 and right 260.
            float left = mpPosRect.MidPointX - ((mpPosRect.Width / 2.0f) * mfScale);
			float top = mpPosRect.MidPointY - (mpPosRect.Height / 2.0f) * mfScale;
			float right = mpPosRect.MidPointX + (mpPosRect.Width / 2.0f) * mfScale;
			float bottom = mpPosRect.MidPointY + (mpPosRect.Height / 2.0f) * mfScale;

			float u0 = mpTexRect.Left;
			float v0 = mpTexRect.Top;
			float u1 = mpTexRect.Right;
			float v1 = mpTexRect.Bottom;

            float[] fVerts = new float[]{
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1 };

            fVerts[0] = left; fVerts[1] = top; fVerts[2] = mfZDepth;
            fVerts[4] = right; fVerts[5] = top; fVerts[6] = mfZDepth;
            fVerts[8] = right; fVerts[9] = bottom; fVerts[10] = mfZDepth;
            fVerts[12] = left; fVerts[13] = bottom; fVerts[14] = mfZDepth;
            
            float[] fUVs = new float[8];
            fUVs[0] = u0; fUVs[1] = v0;
            fUVs[2] = u1; fUVs[3] = v0;
            fUVs[4] = u1; fUVs[5] = v1;
            fUVs[6] = u0; fUVs[7] = v1;

            // Only RGB takes the brightness factor and alpha stays 1, so the button darkens
            // instead of turning see-through.
            float fColVal = 1.0f * mfAlphaFade;
            float[] fCols = new float[]{
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1,
                0, 0, 0, 1};

            fCols[0] = fColVal; fCols[1] = fColVal; fCols[2] = fColVal;
            fCols[4] = fColVal; fCols[5] = fColVal; fCols[6] = fColVal;
            fCols[8] = fColVal; fCols[9] = fColVal; fCols[10] = fColVal;
            fCols[12] = fColVal; fCols[13] = fColVal; fCols[14] = fColVal;
            
            float[][] fComplete = new float[][] { fVerts, fUVs, fCols };

            mpBatch.AddQuad(fComplete);

            // post quad addition adjustments...
            if (mbLocked)
			{
				// fucking depth test in a scrolling bg on top of my centered things...
                // needed to re-order render...
                fVerts[2] = fVerts[6] = fVerts[10] = fVerts[14] = mfZDepth * 0.95f;
				
				// Same vertices as the button quad, now sampling the lock image.
				u0 = mpLockTexRect.Left;
				v0 = mpLockTexRect.Top;
				u1 = mpLockTexRect.Right;
				v1 = mpLockTexRect.Bottom;

                fUVs = new float[8];
                fUVs[0] = u0; fUVs[1] = v0;
                fUVs[2] = u1; fUVs[3] = v0;
                fUVs[4] = u1; fUVs[5] = v1;
                fUVs[6] = u0; fUVs[7] = v1;

                // Reuses fCols, so the lock image dims along with the button.
                mpBatch.AddQuad(new float[][] { fVerts, fUVs, fCols });
            }
		
		
		}


		/// <summary>
		/// Animate scale and fade according to my state, then add my quad.
		/// </summary>
		public void Update( float fTimeInterp)
		{
			// Hidden buttons neither animate nor queue quads, so nothing is drawn for them.
			if (!mbShowing) return;

			switch ( miState)
			{
			// Queues the quad before adjusting, so each frame shows the previous step's values
			// while scale eases back to 1 and brightness back to 1.
			case 3:		// off
				{
					mbAnimDone = true;
					AddQuad();
					
					mfScale -= ((mfMaxScale - 1.0f) / miScaleTime) * fTimeInterp;
					mfScale = System.Math.Max( mfScale, 1.0f);
					
					mfAlphaFade += ((1.0f - mfAlphaFade_Dest) / miScaleTime) * fTimeInterp;
					mfAlphaFade = System.Math.Min( 1.0f, mfAlphaFade);
				} break;
			// From scale 1 with the defaults and fTimeInterp at 1, scale rises 0.02 per step and
			// passes 1.2 after about ten steps. It is then clamped, and mbAnimDone turns true.
			case 1:		// on
				{
					mfScale += ((mfMaxScale - 1.0f) / miScaleTime) * fTimeInterp;
					mfAlphaFade += ((1.0f - mfAlphaFade_Dest) / miScaleTime) * fTimeInterp;
					mfAlphaFade = System.Math.Min( 1.0f, mfAlphaFade);
					
					if ( mfScale > mfMaxScale)
					{
						mfScale = mfMaxScale;
						mbAnimDone = true;
					}
					else
					{
						mbAnimDone = false;
					}
					AddQuad();
				} break;
			// Shrinks back to scale 1 and dims by 0.07 per step with the defaults, stopping at
			// mfAlphaFade_Dest.
			case 2:		// animating off
				{
					mfScale -= ((mfMaxScale - 1.0f) / miScaleTime) * fTimeInterp;
					mfAlphaFade -= ((1.0f - mfAlphaFade_Dest) / miScaleTime);
					mfAlphaFade = System.Math.Max( this.mfAlphaFade_Dest, mfAlphaFade);
					
					if ( mfScale < 1.0f)
					{
						mfScale = 1.0f;
						mbAnimDone = true;
					}
					else
					{
						mbAnimDone = false;
					}
					AddQuad();
					
				} break;
			}
			
			// touch up event handled in TouchUp.
		}


		/// <summary>
		/// Render using the batch module.
		/// </summary>
		public void Render()
		{
            // The shared projection-view matrix serves as world-view-projection, because the
            // vertices are in screen coordinates.
            Pyg_UniformFormat_M4 data = new Pyg_UniformFormat_M4();
            data.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
            mpBatch.SetUniformData(data);

            // A global debug flag switches to the batch's debug render path.
            if (CDebugSekai.mbDebug_SpecialProcessing)
                mpBatch.RenderQuads_DEBUG();
            else
                mpBatch.RenderQuads();
		}


		/// <summary>
		/// Remove me from touch input and our batch mgr.
		/// </summary>
		public void Destroy()
		{
            Pyg_TouchInput.DeregisterGestureListener(mpListener);

			// Nulling mpBatch means a second Destroy skips the batch removal.
			if ( mpBatch != null)
			{
                Pyg_Graphics.BatchMgr.RemoveBatch(mpBatch);
                mpBatch = null;
            }
		}


	}

}
