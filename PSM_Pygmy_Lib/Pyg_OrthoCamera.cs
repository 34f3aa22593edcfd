using System;
using Sce.PlayStation.Core;

namespace PSM_Pygmy_Lib
{
	// A 2-D camera: the world rect (y down) shown on the whole screen, optionally kept inside a bounds window and above a minimum size.
	public class Pyg_OrthoCamera
	{
		private Pyg_RectF mpViewRect;
		private Pyg_RectF mpViewBounds;
		private Vector2 mv2MinWidthHeight;

		public Pyg_OrthoCamera()
		{
			mpViewRect = new Pyg_RectF(0.0f, 0.0f, new Vector2(Pyg_Graphics.mpInstance.GContext.Screen.Width, Pyg_Graphics.mpInstance.GContext.Screen.Height));
			mv2MinWidthHeight = new Vector2(0.0f, 0.0f);
		}

		public void SetViewRect(Pyg_RectF pRect)
		{
			// The rect is a reference type and is changed in place by Translate and KeepInBounds,
			// so the camera keeps its own copy.
			mpViewRect = new Pyg_RectF(pRect.Left, pRect.Top, pRect.v2WidthHeight);
		}

		public void GetViewRect(out Pyg_RectF pRect)
		{
			pRect = new Pyg_RectF(mpViewRect.Left, mpViewRect.Top, mpViewRect.v2WidthHeight);
		}

		public void SetViewBoundsWindow(Pyg_RectF pRect)
		{
			mpViewBounds = new Pyg_RectF(pRect.Left, pRect.Top, pRect.v2WidthHeight);
		}

		public void GetViewBounds(out Pyg_RectF pRect)
		{
			pRect = new Pyg_RectF(mpViewBounds.Left, mpViewBounds.Top, mpViewBounds.v2WidthHeight);
		}

		public void SetMinWidthHeight(float fMinWidth, float fMinHeight)
		{
			mv2MinWidthHeight = new Vector2(fMinWidth, fMinHeight);
		}

		public Vector2 GetMinWidthHeight()
		{
			return mv2MinWidthHeight;
		}

		// Scales the view by (1 + fAmount) about v2WorldPt (negative zooms in), keeping its aspect, the minimum size and the bounds.
		public void ZoomTo(Vector2 v2WorldPt, float fAmount)
		{
			// The larger ratio keeps both sides at or above the minimum with the aspect intact:
			// width 200, minimum 100 and fAmount -0.75 give max(0.25, 0.5) = 0.5.
			float fScale = Math.Max(1.0f + fAmount, Math.Max(mv2MinWidthHeight.X / mpViewRect.Width, mv2MinWidthHeight.Y / mpViewRect.Height));
			// The bounds stay null until SetViewBoundsWindow, and then no limit applies.
			if (mpViewBounds != null)
			{
				// This cap comes after the minimum, so when the two conflict the bounds win;
				// bounds 400 wide on a view 200 wide allow at most 2.
				fScale = Math.Min(fScale, Math.Min(mpViewBounds.Width / mpViewRect.Width, mpViewBounds.Height / mpViewRect.Height));
			}

			// The zoom point keeps its place: with left 0, x 100 and scale 0.5, the new left is
			// 50.
			mpViewRect = new Pyg_RectF(v2WorldPt.X - (v2WorldPt.X - mpViewRect.Left) * fScale,
										v2WorldPt.Y - (v2WorldPt.Y - mpViewRect.Top) * fScale,
										mpViewRect.v2WidthHeight * fScale);
			KeepInBounds();
		}

		// Moves the view by v2Delta world units.
		public void Translate(Vector2 v2Delta)
		{
			mpViewRect.Left += v2Delta.X;
			mpViewRect.Top += v2Delta.Y;
			KeepInBounds();
		}

		private void KeepInBounds()
		{
			if (mpViewBounds == null)
			{
				return;
			}
			// Min runs first, so a view wider than the bounds ends up aligned to the bounds' left
			// edge.
			mpViewRect.Left = Math.Max(mpViewBounds.Left, Math.Min(mpViewRect.Left, mpViewBounds.Left + mpViewBounds.Width - mpViewRect.Width));
			mpViewRect.Top = Math.Max(mpViewBounds.Top, Math.Min(mpViewRect.Top, mpViewBounds.Top + mpViewBounds.Height - mpViewRect.Height));
		}

		// The projection that shows the view rect on the screen, with the scenes' view matrix (eye at y = screen height, up -Y: view y = H - world y).
		public void CalcOrthoPerspective(ref Matrix4 m4Projection)
		{
			float fScreenH = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			// With screen height 544, Top 0 and height 544, this gives bottom 0 and top 544.
			m4Projection = Matrix4.Ortho(mpViewRect.Left, mpViewRect.Left + mpViewRect.Width,
										fScreenH - (mpViewRect.Top + mpViewRect.Height), fScreenH - mpViewRect.Top,
										Pyg_Graphics.mpInstance.NearPlane, Pyg_Graphics.mpInstance.FarPlane);
		}
	}
}
