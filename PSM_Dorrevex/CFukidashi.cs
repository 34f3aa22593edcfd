/*
 * Holds one speech bubble's text, font size, alignment, visibility flag and screen rectangle, and
 * optionally animates a scale factor that Update moves toward mfScaleEnd or mfScaleStart and
 * clamps there.
 */
using System;
using System.Collections.Generic;					// List<>等を使うために必要
using System.Linq;									// これを追加することでListに.Find()が使える
using Sce.PlayStation.Core;							// for EGL
using Sce.PlayStation.Core.Environment;				// for SystemEvents
using Sce.PlayStation.Core.Graphics;					// for GXM
using Sce.PlayStation.Core.Imaging;					// for ImageRect
using Sce.PlayStation.Core.Input;					// for ゲームパッドの入力

using PSM_Pygmy_Lib;


namespace PSM_Dorrevex
{
	/// ////////////////////////////////////////////////////////////////////////////////
	/// 吹き出しクラス
	/// ////////////////////////////////////////////////////////////////////////////////
	public class CFukidashi
	{
		public Vector2 mpv2TextImgSize;
		public Pyg_RectF mpFukiRect;
		private string mpstrFukiText;
		public bool mbShow;
		public FukidashiAlign mpenAlign;
		private int miFontSize;

		public string Text
		{ get { return mpstrFukiText; } }

		public int FontSize
		{ get { return miFontSize; } }


		/// <summary>
		/// Update leaves the scale untouched until this is set; mfScaleCurrent starts at 1.0, so a
		/// grow animation needs it reset to mfScaleStart first.
		/// </summary>
		public bool mbScaleAnimEnabled;
		public bool mbScaleUp = true;
		public float mfScaleStart = 0.01f;
		public float mfScaleEnd = 1.0f;
		public float mfScaleCurrent = 1.0f;
		public float mfScaleTimeCurrent;
		/// <summary>
		/// Time units, scaled by fTimeInterp, for a full sweep between start and end scale.
		/// </summary>
		public float mfScaleTimeMax = 25.0f;

		/// 公開用コンストラクタ
		public CFukidashi(float screenX, float screenY, string text, int iFontSize, Vector2 v2TextureWidthHeight, FukidashiAlign enAlign)
		{
			// The image size and the rectangle both take the passed width and height.
			mpv2TextImgSize = new Vector2(v2TextureWidthHeight.X, v2TextureWidthHeight.Y);
			mpFukiRect = new Pyg_RectF(screenX, screenY, v2TextureWidthHeight);
			mpstrFukiText = text;
			mpenAlign = enAlign;
			miFontSize = iFontSize;
		}

		public void SetPosition(float screenPosX, float screenPosY)
		{
			mpFukiRect.Left = screenPosX;
			mpFukiRect.Top = screenPosY;
		}

		public void Update(float fTimeInterp)
		{
			if(!mbScaleAnimEnabled)
				return;

			float	fRange = (mfScaleEnd - mfScaleStart);
			// With the defaults, (1.0 - 0.01) / 25 = 0.0396 per call at fTimeInterp 1, so a full
			// grow takes 25 calls.
			float	fScaleStep = fRange / mfScaleTimeMax;
			fScaleStep *= fTimeInterp;

			if(mbScaleUp) {
				mfScaleCurrent += fScaleStep;
				if(mfScaleCurrent > mfScaleEnd) {
					mfScaleCurrent = mfScaleEnd;
				}
			} else {
				mfScaleCurrent -= fScaleStep;
				if(mfScaleCurrent < mfScaleStart)
					mfScaleCurrent = mfScaleStart;
			}
		}
	}

}
