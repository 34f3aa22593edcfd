/*
 * A menu tile that eases its scale between 1 and mfScaleDest and its brightness between 1 and
 * mfFadeDest as time steps are fed in. It then emits itself as textured quads into a shared batch.
 * Each frame the caller picks GrowScale or ShrinkScale, calls Update after setting FadeOut, sets
 * mpv2Trans, and then calls AddQuads. That emits a base quad, an "open" overlay and, when mbLocked
 * is set, a lock overlay, each at a slightly smaller depth than the one before.
 */
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	class CSelectorItem
	{
		/// <summary>
		/// Together these make the fade go from 1 down to 0.3 over 10 time units.
		/// </summary>
		static int miFadeTime = 10;
		static float mfFadeDest = 0.3f;
		float mfFadeCount = 0;
		
		public Pyg_RectF		mpPosRect;
		public Pyg_RectF		mpTexRect;
		public Pyg_RectF		mpTexLockOverlayRect;
		public Pyg_RectF		mpTexOpenOverlayRect;

		public float			mfScaleDest = 1.2f;
		public int				miScaleTime = 10;

		public bool				mbLocked;

		private bool			mbFadeOut = false;
		public bool				FadeOut
		{
			get { return mbFadeOut; }
			// Restarting the counter means every switch of direction runs for at least miFadeTime
			// units.
			set { mbFadeOut = value; mfFadeCount = 0; }
		}

		public Sce.PlayStation.Core.Vector2	mpv2Trans;
		public float			mfScale;
		public float			mfColorModfier = 1;

		public float			mfZDepth;

		public CSelectorItem()
		{
			float fScale = 10;

			mpPosRect = new Pyg_RectF(
				0, 0, new Sce.PlayStation.Core.Vector2(47 * fScale, 77 * fScale));
			mpTexRect = new Pyg_RectF(
				47, 677, new Sce.PlayStation.Core.Vector2(47 - 3, 77 - 0));
			mpTexRect.ConvertPixelToRelative(1023, 1023);

			mpTexLockOverlayRect = new Pyg_RectF(800, 0, new Sce.PlayStation.Core.Vector2(48-6, 71-2));
			mpTexLockOverlayRect.ConvertPixelToRelative(1023, 1023);

			int iOffset = 0;
			mpTexOpenOverlayRect = new Pyg_RectF(480 + 47 * iOffset, 600, 480 + 47 * iOffset + 47, 677);
			mpTexOpenOverlayRect.ConvertPixelToRelative(1023, 1023);
			
			mfScale = 1;
			mfZDepth = 0.5f;
		}

		public void GrowScale(float fTimeInterp)
		{
			// The step is (1.2 - 1) / 10 = 0.02 per time unit, so with fTimeInterp of 1 the scale
			// reaches 1.2 after 10 calls. The clamps keep it within [1, mfScaleDest].
			mfScale += (mfScaleDest - 1) / (float)miScaleTime * fTimeInterp;

			if (mfScale > mfScaleDest)
			{
				mfScale = mfScaleDest;
			}
			else if (mfScale < 1)
			{
				mfScale = 1;
			}
		}

		public void ShrinkScale(float fTimeInterp)
		{
			// This mirrors GrowScale, with the same step size and clamps.
			mfScale -= (mfScaleDest - 1) / (float)miScaleTime * fTimeInterp;

			if (mfScale > mfScaleDest)
			{
				mfScale = mfScaleDest;
			}
			else if (mfScale < 1)
			{
				mfScale = 1;
			}
		}

		public void Update(float fTimeInterp)
		{
			if (this.mbFadeOut)
			{
				// Stepping continues while either the timer is short of miFadeTime or the target
				// has not been reached. The step is (1 - 0.3) / 10 = 0.07 per unit, so brightness
				// goes from 1 to 0.3 in 10 units.
				if (mfFadeCount < miFadeTime
					|| mfColorModfier > CSelectorItem.mfFadeDest)
				{
					mfColorModfier -= (1 - CSelectorItem.mfFadeDest) / (float)CSelectorItem.miFadeTime * fTimeInterp;
					mfFadeCount += fTimeInterp;

					if (mfColorModfier > 1)
					{
						mfColorModfier = 1;
					}
					else if (mfColorModfier < CSelectorItem.mfFadeDest)
					{
						mfColorModfier = CSelectorItem.mfFadeDest;
					}
				}
			}
			else
			{
				// This is the reverse of the fade-out, and the clamp stops the value at 1.
				if (mfFadeCount < miFadeTime || mfColorModfier < 1)
				{
					mfColorModfier += (1 - CSelectorItem.mfFadeDest) / (float)CSelectorItem.miFadeTime * fTimeInterp;
					mfFadeCount += fTimeInterp;

					if (mfColorModfier > 1)
					{
						mfColorModfier = 1;
					}
					else if (mfColorModfier < CSelectorItem.mfFadeDest)
					{
						mfColorModfier = CSelectorItem.mfFadeDest;
					}
				}
			}
		}

		public void AddQuads(Pyg_QuadBatch_PTC_424 pBatch)
		{
			float		left, top, right, bottom;

			// Scaling is about the rect's midpoint before the offset is added. For example, at
			// scale 1.2 the 470-wide tile spans 564 units.
			left	= mpPosRect.MidPointX	- mpPosRect.Width * mfScale / 2 + mpv2Trans.X;
			top		= mpPosRect.MidPointY	- mpPosRect.Height * mfScale / 2 + mpv2Trans.Y;
			right	= mpPosRect.MidPointX	+ mpPosRect.Width * mfScale / 2 + mpv2Trans.X;
			bottom	= mpPosRect.MidPointY	+ mpPosRect.Height * mfScale / 2 + mpv2Trans.Y;

			float		lTU, tTV, rTU, bTV;
			lTU = mpTexRect.Left;
			tTV = mpTexRect.Top;
			rTU = mpTexRect.Right;
			bTV = mpTexRect.Bottom;

			float[]		vertices;
			float[]		texCoords;
			float		flColorModifier;
			float[]		colorArray;

			vertices = (new float[]
			{
				left,	top,	mfZDepth, 1,
				right,	top,	mfZDepth, 1,
				right,	bottom, mfZDepth, 1,
				left,	bottom, mfZDepth, 1,
			});

			texCoords = (new float[]
			{
				lTU,	tTV,
				rTU,	tTV,
				rTU,	bTV,
				lTU,	bTV
			});

			// Only RGB is scaled and alpha stays 1, so fading darkens the tile instead of making
			// it transparent.
			flColorModifier = 1 * mfColorModfier;

			colorArray = (new float[]
			{
				flColorModifier,	flColorModifier,	flColorModifier,	1,
				flColorModifier,	flColorModifier,	flColorModifier,	1,
				flColorModifier,	flColorModifier,	flColorModifier,	1,
				flColorModifier,	flColorModifier,	flColorModifier,	1,
			});

			pBatch.AddQuad(new float[3][] {vertices, texCoords, colorArray});

			// The same positions are reused for the overlay with depth times 0.95, so 0.5 becomes
			// 0.475.
			vertices[2] = vertices[6] = vertices[10] = vertices[14] = mfZDepth * 0.95f;

			//Add Open Overlay Plate
			texCoords = (new float[]
			{
				mpTexOpenOverlayRect.Left,	mpTexOpenOverlayRect.Top,
				mpTexOpenOverlayRect.Right,	mpTexOpenOverlayRect.Top,
				mpTexOpenOverlayRect.Right,	mpTexOpenOverlayRect.Bottom,
				mpTexOpenOverlayRect.Left,	mpTexOpenOverlayRect.Bottom
			});
			
			pBatch.AddQuad(new float[3][] {vertices, texCoords, colorArray});

			//Add Lock Overlay Plate
			if(mbLocked)
			{
				// The lock plate goes one step further, to 0.45 at the default depth, and shares
				// the same colours.
				vertices[2] = vertices[6] = vertices[10] = vertices[14] = mfZDepth * 0.9f;
				texCoords = (new float[]
				{
					mpTexLockOverlayRect.Left,	mpTexLockOverlayRect.Top,
					mpTexLockOverlayRect.Right,	mpTexLockOverlayRect.Top,
					mpTexLockOverlayRect.Right,	mpTexLockOverlayRect.Bottom,
					mpTexLockOverlayRect.Left,	mpTexLockOverlayRect.Bottom
				});

				pBatch.AddQuad(new float[3][] { vertices, texCoords, colorArray });
			}
		}
	}
}
