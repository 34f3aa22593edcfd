/*
 * Draws one textured banner quad that bobs up and down. Init loads the localized banner texture
 * into a quad batch registered with the batch manager, and sizes the bounds to the fitted screen
 * rect. Each Update swings a velocity between -1 and 1, adds it to the vertical offset and queues
 * the quad, and Render then draws the batch. GetSakamotoKyoujuMojiRectangle applies the same scale
 * and offset, so its rectangle follows the drawn banner.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CFloatingBanner
	{
	
		Pyg_QuadBatch_PTC_424 mpBatch;
		Pyg_RectF mpBounds;
		float mfScale = 1.0f;
		float mfAlphaFade = 1.0f;
		int miState;
		/// <summary>
		/// Accumulated bob offset, added to every vertex and to the rectangle from
		/// GetSakamotoKyoujuMojiRectangle; only Update changes it, and only its Y.
		/// </summary>
		Vector2 mpv2Translate;
		float mfVelMin = -1.0f;
		float mfVelMax = 1.0f;
		/// <summary>
		/// Step added to mfCurVel on each Update; its sign flips whenever mfCurVel passes mfVelMin
		/// or mfVelMax.
		/// </summary>
		float mfVelDelta = -0.05f;
		float mfCurVel = 0.0f;

		public void Init()
		{
			mpBatch = new Pyg_QuadBatch_PTC_424();
			Pyg_ShaderBase pShader =  Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");

			Texture2D pTex = null;
			int iTexId = -1;
			// The file name varies with CLocalize.Ext, so the image that loads follows the current
			// localization.
			string sFilename = "titlebanner" + CLocalize.Ext + ".png";
			
			pTex = Pyg_Graphics.TextureMgr.GetTexture( sFilename );
			iTexId = Pyg_Graphics.TextureMgr.GetTextureID( sFilename );
			mpBatch = new Pyg_QuadBatch_PTC_424();
			
			mpBatch.Init(4, true);
			mpBatch.Create(pShader, pTex, iTexId);
			Pyg_Graphics.BatchMgr.Add(mpBatch);

			//----->
			
			Pyg_RectF rectSrc = new Pyg_RectF(21.0f, 21.0f, 673.0f, 166.0f);

			Pyg_RectF rectDest = new Pyg_RectF(0,0,960,544);
			Pyg_RectF rectDestAdjusted = CUtil.FitRectToScreen( rectDest);
			
			// Scale from the 960x544 design size to the fitted rect; e.g. a fitted width of 1920
			// gives mfScale 2, so the 22-unit offsets below become 44.
			mfScale = rectDestAdjusted.Width / rectDest.Width; 
			float fYOffsetAdjust = 22.0f;
			float fXOffsetAdjust = 22.0f;

			mpBounds = new Pyg_RectF();

			// Only the source rect's width and height are used, and both are scaled by the same
			// factor so the banner keeps its proportions.
			float fWidth = rectSrc.Width * mfScale;
			float fHeight = rectSrc.Height * mfScale;

			mpBounds.Left = (float)(fXOffsetAdjust * mfScale) + rectDestAdjusted.Left;
			mpBounds.Top = (float)(fYOffsetAdjust * mfScale) + rectDestAdjusted.Top;
			mpBounds.Width = fWidth;
			mpBounds.Height = fHeight;

			miState = 0;
		}
		
		public void AddQuad()
		{
		
			float src_l = 0.0f; float src_t = 0.0f;
			float src_r = 1.0f;
			float src_b = 1.0f;

			float[] aVertices0 = new float[4 * 4]
			{
			    0.0f, 0.0f, 0.0f, 1.0f,   //0 LT
			    0.0f, 0.0f, 0.0f, 1.0f,// 1RT
			    0.0f, 0.0f, 0.0f, 1.0f,// 2RB
				0.0f, 0.0f, 0.0f, 1.0f// 3LB
				};
			
				// All four corners share a depth of 80% of the far plane; each vertex is x, y, z,
				// w with w left at 1.
				float z = Pyg_Graphics.mpInstance.FarPlane * 0.8f;
			    aVertices0[0] = (float)mpBounds.Left + mpv2Translate.X; aVertices0[1] = (float)mpBounds.Top + mpv2Translate.Y; aVertices0[2] = z;                //0 LT
			    aVertices0[4] = (float)mpBounds.Right + mpv2Translate.X; aVertices0[5] = (float)mpBounds.Top + mpv2Translate.Y; aVertices0[6] = z;   // 1RT
			    aVertices0[8] = (float)mpBounds.Right + mpv2Translate.X; aVertices0[9] = (float)mpBounds.Bottom + mpv2Translate.Y; aVertices0[10] = z;// 2RB
		        aVertices0[12] = (float)mpBounds.Left + mpv2Translate.X; aVertices0[13] = (float)mpBounds.Bottom + mpv2Translate.Y; aVertices0[14] = z;//  3LB

			//----->
			
			float[] aUV = new float[4 * 2]
			{
			    src_l,src_t, //0 LT
			    src_r, src_t, // 1RT
			    src_r, src_b, // 2RB
			    src_l, src_b // 3LB
				};
			
			//----->

			float[] aColor = new float[4 * 4]
			{
			    1.0f, 1.0f, 1.0f, 1 * mfAlphaFade,
			    1.0f, 1.0f, 1.0f, 1 * mfAlphaFade,
			    1.0f, 1.0f, 1.0f, 1 * mfAlphaFade,
			    1.0f, 1.0f, 1.0f, 1 * mfAlphaFade
				};

			// The three arrays are positions, UVs covering the whole texture, and white with alpha
			// mfAlphaFade, so SetAlphaFade takes effect on the next AddQuad.
			mpBatch.AddQuad(new float[3][]{aVertices0,aUV, aColor});
		}		

		public void SetAlphaFade(float fAlpha)
		{
			mfAlphaFade = fAlpha;
		}
		
		public Pyg_RectF GetSakamotoKyoujuMojiRectangle()
		{
			Pyg_RectF rect;
			
			
			// The rectangle is chosen per UI language in unscaled banner coordinates; any other
			// language falls back to the bounds' size at the origin.
			if (DorrevexLocalize.UIStringTable.UILanguage == DorrevexLocalize.UILanguage.Japanese)
			{
				rect = new Pyg_RectF((float)(399.0f), ((float)(25.0f)), new Vector2((float)119.0f,(float)115.0f));
			}
			else if (DorrevexLocalize.UIStringTable.UILanguage == DorrevexLocalize.UILanguage.English )
			{
				rect = new Pyg_RectF((float)(5.0f), ((float)(11.0f)), new Vector2((float)102.0f,(float)128.0f));
			}
			else
			{
				rect = new Pyg_RectF(0.0f, 0.0f, mpBounds.v2WidthHeight);
			}

			
			// Maps banner space to screen: scale, offset by the bounds origin, then add the bob.
			// E.g. English with mfScale 1 and a bounds left of 22 gives Left 27 before the bob.
			rect.Left = rect.Left * mfScale + mpBounds.Left;
			rect.Top = rect.Top * mfScale + mpBounds.Top;
			rect.Width = rect.Width * mfScale;
			rect.Height = rect.Height * mfScale;
			
			rect.Left += mpv2Translate.X;
			rect.Top += mpv2Translate.Y;
			
			Console.WriteLine("Mojirect: " + rect.Left + ", " + rect.Top + ", " + rect.Width + ", " + rect.Height);
			
			return rect;
		}
		
		
		public void Update()
		{
			// Triangle-wave velocity: from 0 it falls by 0.05 per call until it drops below -1, is
			// clamped and reverses, then climbs until it passes 1.
			mfCurVel += mfVelDelta;
			
			
			if (mfVelDelta < 0)
			{
				if (mfCurVel < mfVelMin)
				{
					mfCurVel = mfVelMin;
					mfVelDelta *= -1;
				}
			}
			else if (mfVelDelta > 0)
			{
				if(	mfCurVel > mfVelMax )
				{
					mfCurVel = mfVelMax;
					mfVelDelta *= -1;
				}
			}
			
			mpv2Translate.Y += mfCurVel;
			
			// The quad is queued after the offset moves, so Update must run before Render on each
			// frame.
			AddQuad();
		}
		
		public void Render()
		{
			//----->
			
			Pyg_UniformFormat_M4 pM4 = new Pyg_UniformFormat_M4();
			pM4.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;
			mpBatch.SetUniformData(pM4);

			mpBatch.RenderQuads();

		}
		
		public void Destroy()
		{
			if (mpBatch != null)
			{
				// Nulling the batch makes a second Destroy do nothing.
				Pyg_Graphics.BatchMgr.RemoveBatch(mpBatch);
				mpBatch = null;
			}
		}
		
	}
}
