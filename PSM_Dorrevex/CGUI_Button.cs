/*
 * A touch button that queues one textured quad per frame, scaled around the midpoint of its
 * position rect. Either Create overload builds the quad batch and a gesture listener. The shared
 * overload uses a batch the caller renders; the texture-name overload builds and owns a batch
 * registered with the batch manager. Touch callbacks move miState between 1 (pressed), 2
 * (released) and 3 (idle). Update animates the scale for that state and adds the quad, Render
 * draws only an owned batch, and Destroy deregisters the listener and removes an owned batch.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CGUI_Button
	{
		private Pyg_RectF mpTexRect;
		private Pyg_RectF mpPosRect;
		private Pyg_QuadBatch_PTC_424 mpBatch;
		private bool mbSharedBatch;
		private int miState;
		private Pyg_GestureListener mpListener;
		private GestureEvent_TouchDown mpdelTD;
		private GestureEvent_TouchUp mpdelTU;
		private GestureEvent_TapUp mpdelTapUp;
		private ButtonEvent_TouchUp mpCustomTouchUp;
		private bool mbShowing = true;
		private bool mbEnabled = true;
		/// <summary>
		/// Scale runs from 1.0 up to mfMaxScale while pressed; miScaleTime sets how many units of
		/// fTimeInterp each grow or shrink takes.
		/// </summary>
		private float mfScale = 1.0f, mfMaxScale = 1.6f, miScaleTime = 5;
		private bool mbAnimDone = true;
		private float mfZDepth = 0.5f;
		private float mfAlphaFade = 1.0f;
		private int miThisButtonIndex = -1;

		//--------------------------------------------------------------------------------

		public int State
		{
			get{ return miState;}
		}

		public Pyg_RectF ListenRect
		{
			get{ return mpListener.ListenRect;}
		}

		public bool IsShown
		{
			get{ return mbShowing;}
			set{ mbShowing = value;}
		}

		public bool IsEnabled
		{
			get{ return mbEnabled;}
			set 
			{ 
				// The listener is registered or deregistered only when the value actually flips;
				// same-value sets return before mbEnabled is written.
				if(!mbEnabled && value)
					Pyg_TouchInput.RegisterGestureListener(mpListener);
				else if((mbEnabled && value) || (!mbEnabled && !value)) //Do nothing if setting off->off or on->on!
					return;
				else if(mbEnabled && !value)
					Pyg_TouchInput.DeregisterGestureListener(mpListener);
				mbEnabled = value;
			}
		}

		//--------------------------------------------------------------------------------

		public CGUI_Button ()
		{
			mpCustomTouchUp = null;
		}

		private void TouchDown( Vector2 v2StartPos )
		{
			if(!mbShowing || !mbEnabled)
				return;
			// State 1 makes Update grow the quad until release.
			miState = 1;
		}

		private void TouchUp( Vector2 v2StartPos, Vector2 v2FinalPos )
		{
			if(!mbShowing || !mbEnabled)
				return;
				
			// State 2 makes Update shrink back to idle; the custom callback also gets the index
			// passed to SetCustomTouchUp.
			miState = 2;
			
			if(mpCustomTouchUp != null)
				mpCustomTouchUp(v2StartPos, v2FinalPos, miThisButtonIndex);
		}

		private void InitGestures( Pyg_RectF touchRect = null )
		{
			// Without a separate touch rect, the touch area is the drawn position rect.
			if(touchRect == null)
				touchRect = mpPosRect;
			
			mpListener = new Pyg_GestureListener();
			mpListener.Init(touchRect);
			// The delegates are kept in fields so the listener's registrations stay referenced by
			// this button.
			mpdelTD = TouchDown;
			mpdelTU = TouchUp;
			// Touch-up and tap-up both map to TouchUp, so a tap releases the button the same way.
			mpdelTapUp = TouchUp;
			mpListener.RegisterDelegate(mpdelTD);
			mpListener.RegisterDelegate(mpdelTU);
			mpListener.RegisterDelegate(mpdelTapUp);
			mpListener.EnableDetector(DetectorType.TouchDown);
			mpListener.EnableDetector(DetectorType.Tap);
			Pyg_TouchInput.RegisterGestureListener(mpListener);
		}

		public void Create( Pyg_QuadBatch_PTC_424 pSharedBatch, Pyg_RectF texRectInPixels, Pyg_RectF posRect, Pyg_RectF touchRect = null )
		{
			// With a shared batch, Render only warns; the owner of the batch must render it.
			mbSharedBatch = true;
			mpBatch = pSharedBatch;
			mpPosRect = new Pyg_RectF(posRect);
			
			float w, h;
			w = mpBatch.TextureWidth;
			h = mpBatch.TextureHeight;
			
			mpTexRect = new Pyg_RectF(texRectInPixels);
			mpTexRect.ConvertPixelToRelative(w, h);
			InitGestures(touchRect);
			miState = 3;
		}
		
		public void SetMaxScale( float fMaxScale )
		{
			mfMaxScale = fMaxScale;
		}

		public void Create( string texName, Pyg_RectF texRectInPixels, Pyg_RectF posRect )
		{
			mpPosRect = new Pyg_RectF(posRect);
			mpBatch = new Pyg_QuadBatch_PTC_424();
			Pyg_ShaderBase shader = Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
			Texture2D spriteSheet = Pyg_Graphics.TextureMgr.GetTexture(texName);
			int texID = Pyg_Graphics.TextureMgr.GetTextureID(texName);
			mpBatch.Init(4,true);
			mpBatch.Create(shader, spriteSheet, texID);
			Pyg_Graphics.BatchMgr.Add(mpBatch);

			float w, h;
			w = mpBatch.TextureWidth - 1;
			h = mpBatch.TextureHeight - 1;
			
			mpTexRect = new Pyg_RectF(texRectInPixels);
			mpTexRect.ConvertPixelToRelative(w, h);
			InitGestures();
			miState = 3; 	//Idle!
		}

		public void SetCustomTouchUp( ButtonEvent_TouchUp pDelegate, int iBtnIndex = -1 )
		{
			mpCustomTouchUp = pDelegate;
			miThisButtonIndex = iBtnIndex;
		}

		public void SetZDepth( float fZ )
		{
			mfZDepth = fZ;
		}

		public void SetAlphaFade( float fAlpha )
		{
			mfAlphaFade = fAlpha;
		}

		private void AddQuad()
		{
			// Corners come from scaling the width and height about the midpoint: a 100-wide rect
			// at scale 1.6 spans 80 either side of its midpoint.
			float fMinX = mpPosRect.MidPointX - (mpPosRect.Width*mfScale)/2;
			float fMinY = mpPosRect.MidPointY - (mpPosRect.Height*mfScale)/2;
			float fMaxX = mpPosRect.MidPointX + (mpPosRect.Width*mfScale)/2;
			float fMaxY = mpPosRect.MidPointY + (mpPosRect.Height*mfScale)/2;
			
			float fTexMinX = mpTexRect.Left;
			float fTexMinY = mpTexRect.Top;
			float fTexMaxX = mpTexRect.Right;
			float fTexMaxY = mpTexRect.Bottom;

			// Corner order (min,min), (max,min), (max,max), (min,max) is matched by the texture
			// coordinates and colours below.
			float[] fVertex = new float[]{
				fMinX, fMinY, mfZDepth, 1.0f, 
				fMaxX, fMinY, mfZDepth, 1.0f, 
				fMaxX, fMaxY, mfZDepth, 1.0f, 
				fMinX, fMaxY, mfZDepth, 1.0f
			};

			float[] fTexCoord = new float[]{
				fTexMinX, fTexMinY, 
				fTexMaxX, fTexMinY, 
				fTexMaxX, fTexMaxY, 
				fTexMinX, fTexMaxY, 
			};
			
			// White tint, so the texture shows unchanged apart from the alpha fade.
			float[] fColor = new float[]{
				1.0f, 1.0f, 1.0f, mfAlphaFade, 
				1.0f, 1.0f, 1.0f, mfAlphaFade, 
				1.0f, 1.0f, 1.0f, mfAlphaFade, 
				1.0f, 1.0f, 1.0f, mfAlphaFade, 
			};

			mpBatch.AddQuad( fVertex, fTexCoord, fColor );
		}

		public void Update( float fTimeInterp )
		{
			if(!mbShowing)
				return;

			switch(miState)
			{
				case 1: 	//Bigger! (Button down)
					// Default step is (1.6-1)/5 = 0.12 per unit of fTimeInterp; the scale clamps
					// at the maximum but the state stays 1 until TouchUp.
					mfScale += ((mfMaxScale-1.0f)/miScaleTime) * fTimeInterp;
					if(mfScale > mfMaxScale)
					{
						mfScale = mfMaxScale;
						mbAnimDone = true;
					}
					else
						mbAnimDone = false;
					AddQuad();
					break;
				case 2: 	//Smaller! (Button released)
					// Shrinks at the same rate; on dropping below 1.0 it snaps to 1.0 and returns
					// to idle.
					mfScale -= ((mfMaxScale-1.0f)/miScaleTime) * fTimeInterp;
					if(mfScale < 1.0f)
					{
						mfScale = 1.0f;
						mbAnimDone = true;
						miState = 3;
					}
					else
						mbAnimDone = false;
					AddQuad();
					break;
				case 3: 	//Idle
					mbAnimDone = true;
					AddQuad();
					break;
			}
		}

		public void Render()
		{
			if(!mbSharedBatch)
			{
				Pyg_UniformFormat_M4 pPerFrameConsts = new Pyg_UniformFormat_M4();
				// Vertices are already in position space, so the projection-view matrix serves as
				// the world-view-projection.
				pPerFrameConsts.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
				mpBatch.SetUniformData(pPerFrameConsts);
				mpBatch.RenderQuads();
			}
			else
				System.Console.WriteLine("WARNING: Render call on button with shared batch instance. Call batch render manually!");
		}

		public void Destroy()
		{
			Pyg_TouchInput.DeregisterGestureListener(mpListener);
			if(!mbSharedBatch)
				Pyg_Graphics.BatchMgr.RemoveBatch(mpBatch);
		}
	}
}
