/*
 * Renders a magnified inset: a small world-space view window is drawn offscreen into a 256x256
 * texture, then drawn on screen as a larger masked quad, with a translucent cone running from an
 * arrow point to that quad. Init must run before RenderPiP, because it creates the offscreen
 * framebuffer, both cameras and the reusable quad vertices, and loads the mask and black textures;
 * Destroy releases them. Callers drive the effect through shared static state: the view window,
 * the screen quad rect and the arrow point. FitToWindow picks a screen rect for the quad that
 * keeps clear of a touch point, and CloneVertexData copies one four-vertex sprite within the
 * sprite batch's shared vertex data.
 */
using System;
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Dorrevex
{
	public static class CPiPFeature
	{
		/// <summary>
		/// With the defaults, the 100x100 view window fills the whole 256x256 texture, which is
		/// stretched onto a 200x200 quad, so the inset shows the world at 2x.
		/// </summary>
		public const int VIEW_WIDTH = 100;
		public const int VIEW_HEIGHT = 100;
		public const int FRAMEB_WIDTH = 256;
		public const int FRAMEB_HEIGHT = 256;
		public const int QUAD_WIDTH = 200;
		public const int QUAD_HEIGHT = 200;
		public const float WINDOW_OFFSET_Y = 160f;
		public const int TIME_TO_CLOSE = 30;	//1回30FPSと想定して、30カウントで1秒後

		//Public 変数
		public static		object					mpoPiPMutex;

		/// <summary>
		/// World-space rect that the PiP camera renders into the offscreen texture; it starts as
		/// 100x100 at the origin and is replaced through SetViewWindow.
		/// </summary>
		private static		Pyg_RectF				mpPiPViewWindow;
		/// <summary>
		/// Screen rect where the magnified image is drawn. RenderPiP also treats it as a circle,
		/// with its centre and half its width, when it builds the pointer cone.
		/// </summary>
		private static		Pyg_RectF				mpPiPQuadRect;
		public static		bool					mbShowPip = false;
		public static		bool					mbCancelPip = false;
		public static		float					mfCancelCount = 0f;
		/// <summary>
		/// Apex of the pointer cone in screen coordinates; it stays (0,0) until SetArrowPoint is
		/// called.
		/// </summary>
		private static		Vector2					mpv2ArrowPos;

		public static Pyg_OrthoCamera mpPiPCamera;
		public static Texture2D mpPiPTexture;
		public static DepthBuffer mpPiPDepthBuffer;
		public static FrameBuffer mpPiPFrameBuffer;
		/// <summary>
		/// Eight vertices: 0-3 form the visible image quad at depth 0.08, and 4-7 form a black quad
		/// near the far plane. RenderPiP rewrites only their X and Y each frame.
		/// </summary>
		public static Pyg_VertexFormat_PTC_424.VertexStruct[]	mpVertData_PiPQuad;
		public static VertexBuffer mpVB_PiPQuad;
		public static Texture2D mpLupeMaskTexture;
		public static Texture2D mpBlackTexture;
		
		//プライベート変数
		private static Pyg_OrthoCamera mpScreenCamera;
		
		/// <summary>
		/// InitMaskPiP must come first because it creates the mutex, the rects, the PiP camera and
		/// the render target. The screen camera covers the full screen in pixels, so the quad rect
		/// and arrow point are screen coordinates.
		/// </summary>
		public static void Init()
		{
			InitMaskPiP();
			InitVertices();
			
			mpScreenCamera = new Pyg_OrthoCamera();
			mpScreenCamera.SetViewRect(
				new Pyg_RectF(	0f, 0f,
								new Vector2((float)Pyg_Graphics.mpInstance.GContext.Screen.Width,
											(float)Pyg_Graphics.mpInstance.GContext.Screen.Height)));
			
			mpLupeMaskTexture	= Pyg_Graphics.TextureMgr.GetTexture("lupemask_256.png");
			// Nearest filtering keeps the mask's edges hard instead of blending them with
			// neighbouring texels.
			mpLupeMaskTexture.SetFilter(TextureFilterMode.Nearest);

			mpBlackTexture		= Pyg_Graphics.TextureMgr.GetTexture("black.png");
		}

		/// <summary>
		/// Only the depth and texture coordinates set here survive, since RenderPiP overwrites X
		/// and Y before each upload. Vertices 0-3 run V from 1 down to 0 as Y goes from 0 to 1, so
		/// the texture is flipped vertically relative to the quad.
		/// </summary>
		private static void InitVertices()
		{
			mpVertData_PiPQuad = new Pyg_VertexFormat_PTC_424.VertexStruct[8];
			
			mpVertData_PiPQuad[0].v4Pos	= new Vector4(0f, 0f, 0.08f, 1f);
			mpVertData_PiPQuad[0].v2Tex	= new Vector2(0f, 1f);
			mpVertData_PiPQuad[0].v4Col	= new Vector4(1f, 1f, 1f, 1f);
			
			mpVertData_PiPQuad[1].v4Pos	= new Vector4(1f, 0f, 0.08f, 1f);
			mpVertData_PiPQuad[1].v2Tex	= new Vector2(1f, 1f);
			mpVertData_PiPQuad[1].v4Col	= new Vector4(1f, 1f, 1f, 1f);
			
			mpVertData_PiPQuad[2].v4Pos	= new Vector4(1f, 1f, 0.08f, 1f);
			mpVertData_PiPQuad[2].v2Tex	= new Vector2(1f, 0f);
			mpVertData_PiPQuad[2].v4Col	= new Vector4(1f, 1f, 1f, 1f);
			
			mpVertData_PiPQuad[3].v4Pos	= new Vector4(0f, 1f, 0.08f, 1f);
			mpVertData_PiPQuad[3].v2Tex	= new Vector2(0f, 0f);
			mpVertData_PiPQuad[3].v4Col	= new Vector4(1f, 1f, 1f, 1f);
			
			// The buffer is sized for all eight vertices, but it receives no data until RenderPiP
			// calls SetVertices.
			mpVB_PiPQuad	= new VertexBuffer(mpVertData_PiPQuad.Length, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float4);
			
			// The depth-only quad sits at 99% of FarPlane, which is slightly nearer than the
			// FarPlane value RenderPiP uses to clear the offscreen depth.
			float	farPlane	= Pyg_Graphics.mpInstance.FarPlane * 0.99f;
			
			//深度値を書くだけです
			mpVertData_PiPQuad[4].v4Pos	= new Vector4(0f, 0f, farPlane, 1f);
			mpVertData_PiPQuad[4].v2Tex	= new Vector2(0f, 0f);
			mpVertData_PiPQuad[4].v4Col	= new Vector4(0f, 0f, 0f, 1f);
			
			mpVertData_PiPQuad[5].v4Pos	= new Vector4(1f, 0f, farPlane, 1f);
			mpVertData_PiPQuad[5].v2Tex	= new Vector2(1f, 0f);
			mpVertData_PiPQuad[5].v4Col	= new Vector4(0f, 0f, 0f, 1f);
			
			mpVertData_PiPQuad[6].v4Pos	= new Vector4(1f, 1f, farPlane, 1f);
			mpVertData_PiPQuad[6].v2Tex	= new Vector2(1f, 1f);
			mpVertData_PiPQuad[6].v4Col	= new Vector4(0f, 0f, 0f, 1f);
			
			mpVertData_PiPQuad[7].v4Pos	= new Vector4(0f, 1f, farPlane, 1f);
			mpVertData_PiPQuad[7].v2Tex	= new Vector2(0f, 1f);
			mpVertData_PiPQuad[7].v4Col	= new Vector4(0f, 0f, 0f, 1f);

		}
		
		private static void InitMaskPiP()
		{
			mpoPiPMutex		= new object();
			
			mpPiPViewWindow	= new Pyg_RectF(0f, 0f, new Vector2(VIEW_WIDTH, VIEW_HEIGHT));
			mpPiPQuadRect	= new Pyg_RectF(0f, 0f, new Vector2(QUAD_WIDTH, QUAD_HEIGHT));
			
			mpPiPCamera		= new Pyg_OrthoCamera();
			mpPiPCamera.SetViewRect(mpPiPViewWindow);
			
			mpPiPFrameBuffer	= new FrameBuffer();
			mpPiPTexture		= new Texture2D(	FRAMEB_WIDTH, FRAMEB_HEIGHT, false,
													PixelFormat.Rgba, PixelBufferOption.Renderable);
			
			// This depth/stencil buffer is held only by the framebuffer, as its depth target, and
			// is never stored in a field.
			DepthBuffer	depthStencil			= new DepthBuffer(FRAMEB_WIDTH, FRAMEB_HEIGHT, PixelFormat.Depth24Stencil8);
			
			mpPiPFrameBuffer.SetColorTarget	(mpPiPTexture, 0);
			mpPiPFrameBuffer.SetDepthTarget	(depthStencil);
		}
		
		/// <summary>
		/// Stores a new vector built from the point's components. It takes effect on the next
		/// RenderPiP.
		/// </summary>
		public static void SetArrowPoint(Vector2 v2ArrowPt)
		{
			mpv2ArrowPos	= new Vector2(v2ArrowPt.X, v2ArrowPt.Y);
		}

		/// <summary>
		/// The work runs in three passes. First, the PiP sprites are drawn into the offscreen
		/// texture through the view-window camera. Second, with the screen projection restored, a
		/// translucent cone is drawn from the arrow point to the quad's circle. Third, the texture
		/// is drawn onto the quad rect through the mask shader.
		/// </summary>
		public static void RenderPiP()
		{
			Pyg_RectF	maskRect;
			GetQuadRect	(out maskRect);
			
			//Maskの範囲を求める
			Matrix4	mat4Proj;
			mat4Proj	= new Matrix4();

			Pyg_RectF	sprViewWindow;
			GetViewWindow(out sprViewWindow);
			// The camera is re-aimed every frame, so a SetViewWindow call shows up in the next
			// render.
			mpPiPCamera.SetViewRect(sprViewWindow);
			mpPiPCamera.CalcOrthoPerspective(ref mat4Proj);
			Pyg_Graphics.mpInstance.SetProjectionMatrix(ref mat4Proj);

			Pyg_Graphics.mpInstance.GContext.SetFrameBuffer(mpPiPFrameBuffer);
			
			// The screen viewport is saved here and restored after the offscreen pass; otherwise
			// later screen drawing would stay limited to 256x256.
			ImageRect	oldRect	= Pyg_Graphics.mpInstance.GContext.GetViewport();

			Pyg_Graphics.mpInstance.GContext.SetViewport(0, 0, FRAMEB_WIDTH, FRAMEB_HEIGHT);

			//従来のクリア２はいらずにOK
			Pyg_Graphics.mpInstance.GContext.SetClearColor(0f, 0f, 0f, 1f);
			// Depth is cleared to FarPlane so that any sprite in front of the far value passes the
			// depth test.
			Pyg_Graphics.mpInstance.GContext.SetClearDepth(Pyg_Graphics.mpInstance.FarPlane);
			Pyg_Graphics.mpInstance.GContext.Clear();
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.DrawPiPSprites();
			Pyg_SpriteBatch.FinishSpriteDraw_PiP();

			Pyg_Graphics.mpInstance.GContext.SetFrameBuffer(Pyg_Graphics.mpInstance.GContext.Screen);
			// Screen clears go back to transparent black instead of the opaque black used for the
			// offscreen target.
			Pyg_Graphics.mpInstance.GContext.SetClearColor(0f, 0f, 0f, 0f);
			Pyg_Graphics.mpInstance.GContext.SetViewport(oldRect);

			Matrix4	matProj;
			matProj	= new Matrix4();

			mpScreenCamera.CalcOrthoPerspective(ref matProj);
			Pyg_Graphics.mpInstance.SetProjectionMatrix(ref matProj);
			
			//やはりquadが必要だなー
			Pyg_ShaderBase	shaderMasked	= Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx");
			shaderMasked.SetAsActiveShader();
			Pyg_UniformFormat_M4	unifMaskedM4	= new Pyg_UniformFormat_M4();
			unifMaskedM4.mpm4WVP	= Pyg_Graphics.mpInstance.mpm4PV;
			shaderMasked.SetUniformValues(unifMaskedM4);
			
			Vector2		v2TargetPt	= new Vector2(maskRect.MidPointX, maskRect.MidPointY);
			// Circle radius is half the quad width minus one pixel. Only the width is used, so a
			// non-square quad gets a circle sized by its width.
			float		fTargetRad	= maskRect.Width * 0.5f - 1f;
			
			float		fArrowDist	= mpv2ArrowPos.Distance(v2TargetPt);
			// The line from the arrow point to a tangent point is at right angles to the radius
			// there, so this is the squared tangent length. The arrow point must lie outside the
			// circle: if it is inside, the value is negative and Math.Sqrt returns NaN.
			float		fSqrLen		= (fArrowDist * fArrowDist) - (fTargetRad * fTargetRad);
			float		fTouchLen	= (float)Math.Sqrt(fSqrLen);
			// Angle at the arrow point between the line to the centre and each tangent line.
			// Example: arrow (0,0), centre (165,0), radius 99 gives length 132 and acos(0.8),
			// about 0.6435 rad.
			float		fAxisRad	= (float)(Math.Acos(fTouchLen / fArrowDist));
			
			Vector2		v2DirVec	= v2TargetPt - mpv2ArrowPos;
			
			Vector2		v2NormVec	= v2DirVec.Normalize();
			Vector2		v2InvVec;
			v2InvVec	= new Vector2();
			
			// Rotates the unit direction by +angle and scales it by the tangent length. In the
			// example, (1,0) becomes (0.8,0.6)*132, so this tangent point is (105.6,79.2), which
			// is 99 from the centre.
			v2InvVec.X	= (v2NormVec.X * (float)Math.Cos(fAxisRad)) - (v2NormVec.Y * (float)Math.Sin(fAxisRad));
			v2InvVec.Y	= (v2NormVec.X * (float)Math.Sin(fAxisRad)) + (v2NormVec.Y * (float)Math.Cos(fAxisRad));
			
			Vector2		v2ProdVec	= v2InvVec * fTouchLen;
			Vector2		v2Pos1;
			v2Pos1	= new Vector2();
			
			v2Pos1.X	= v2ProdVec.X + mpv2ArrowPos.X;
			v2Pos1.Y	= v2ProdVec.Y + mpv2ArrowPos.Y;
			
			// Same rotation by -angle, which gives the mirrored tangent point, (105.6,-79.2) in
			// the example.
			v2InvVec.X	= (v2NormVec.X * (float)Math.Cos(-fAxisRad)) - (v2NormVec.Y * (float)Math.Sin(-fAxisRad));
			v2InvVec.Y	= (v2NormVec.X * (float)Math.Sin(-fAxisRad)) + (v2NormVec.Y * (float)Math.Cos(-fAxisRad));
			
			v2ProdVec	= v2InvVec * fTouchLen;
			Vector2		v2Pos2;
			v2Pos2	= new Vector2();
			
			v2Pos2.X	= v2ProdVec.X + mpv2ArrowPos.X;
			v2Pos2.Y	= v2ProdVec.Y + mpv2ArrowPos.Y;
			
			Pyg_VertexFormat_PTC_424.VertexStruct[]	verts	= new Pyg_VertexFormat_PTC_424.VertexStruct[4];
			
			float	mbVal	= 0.7f;
			
			// Fan order is tangent 2, centre, tangent 1, arrow, which gives triangles (0,1,2) and
			// (0,2,3). Together they cover the kite from the arrow point to the circle centre.
			verts[0].v4Pos	= new Vector4(v2Pos2.X, v2Pos2.Y, 0.1f, 1f);
			verts[0].v2Tex	= new Vector2(0f, 0f);
			// All four channels, alpha included, are set to 0.7 so that the black-textured cone
			// blends over the scene.
			verts[0].v4Col	= new Vector4(mbVal, mbVal, mbVal, mbVal);
			
			verts[1].v4Pos	= new Vector4(maskRect.MidPointX, maskRect.MidPointY, 0.1f, 1f);
			verts[1].v2Tex	= new Vector2(1f, 0f);
			verts[1].v4Col	= new Vector4(mbVal, mbVal, mbVal, mbVal);

			verts[2].v4Pos	= new Vector4(v2Pos1.X, v2Pos1.Y, 0.1f, 1f);
			verts[2].v2Tex	= new Vector2(1f, 1f);
			verts[2].v4Col	= new Vector4(mbVal, mbVal, mbVal, mbVal);

			verts[3].v4Pos	= new Vector4(mpv2ArrowPos.X, mpv2ArrowPos.Y, 0.1f, 1f);
			verts[3].v2Tex	= new Vector2(0f, 1f);
			verts[3].v4Col	= new Vector4(mbVal, mbVal, mbVal, mbVal);
				
			// A temporary buffer is built for every call; it is disposed below, once the quad
			// buffer has replaced it in slot 0.
			VertexBuffer	vb	= new VertexBuffer(verts.Length, VertexFormat.Float4, VertexFormat.Float2, VertexFormat.Float4);
			vb.SetVertices(verts);
			Pyg_Graphics.mpInstance.GContext.SetVertexBuffer(0, vb);

			shaderMasked.SetTexture(mpBlackTexture);
			Pyg_Graphics.mpInstance.GContext.Enable(EnableMode.Blend);
			Pyg_Graphics.mpInstance.GContext.DrawArrays(DrawMode.TriangleFan, 0, 4);

			Pyg_ShaderBase	shaderMask	= Pyg_Graphics.ShaderMgr.GetShader("PygShaderMask.cgx");
			shaderMask.SetAsActiveShader();
			shaderMask.SetFlags();
			
			Pyg_UniformFormat_M4	unifShaderM4	= new Pyg_UniformFormat_M4();
			unifShaderM4.mpm4WVP	= Pyg_Graphics.mpInstance.mpm4PV;
			shaderMask.SetUniformValues(unifShaderM4);
			
			// Vertices 0-3 are moved to the quad rect corners. The fan below draws only these
			// four.
			mpVertData_PiPQuad[0].v4Pos.X	= maskRect.Left;
			mpVertData_PiPQuad[0].v4Pos.Y	= maskRect.Top;
			
			mpVertData_PiPQuad[1].v4Pos.X	= maskRect.Right;
			mpVertData_PiPQuad[1].v4Pos.Y	= maskRect.Top;
			
			mpVertData_PiPQuad[2].v4Pos.X	= maskRect.Right;
			mpVertData_PiPQuad[2].v4Pos.Y	= maskRect.Bottom;
			
			mpVertData_PiPQuad[3].v4Pos.X	= maskRect.Left;
			mpVertData_PiPQuad[3].v4Pos.Y	= maskRect.Bottom;
			
			// Vertices 4-7 follow the view-window corners and go up in the same SetVertices
			// upload.
			mpVertData_PiPQuad[4].v4Pos.X	= sprViewWindow.Left;
			mpVertData_PiPQuad[4].v4Pos.Y	= sprViewWindow.Top;
			
			mpVertData_PiPQuad[5].v4Pos.X	= sprViewWindow.Right;
			mpVertData_PiPQuad[5].v4Pos.Y	= sprViewWindow.Top;
			
			mpVertData_PiPQuad[6].v4Pos.X	= sprViewWindow.Right;
			mpVertData_PiPQuad[6].v4Pos.Y	= sprViewWindow.Bottom;
			
			mpVertData_PiPQuad[7].v4Pos.X	= sprViewWindow.Left;
			mpVertData_PiPQuad[7].v4Pos.Y	= sprViewWindow.Bottom;
			
			mpVB_PiPQuad.SetVertices(mpVertData_PiPQuad);

			Pyg_Graphics.mpInstance.GContext.SetVertexBuffer(0, mpVB_PiPQuad);
			vb.Dispose();
			// Unit 0 holds the offscreen render and unit 1 holds the mask, for the mask shader
			// activated above.
			Pyg_Graphics.mpInstance.GContext.SetTexture(0, mpPiPTexture);
			Pyg_Graphics.mpInstance.GContext.SetTexture(1, mpLupeMaskTexture);

			//アルファ抜きは出来てるかな？
			Pyg_Graphics.mpInstance.GContext.DrawArrays(DrawMode.TriangleFan, 0, 4);
			
			return;
		}

		/// <summary>
		/// Returns a new Pyg_RectF built from the stored one, not the stored instance. The matching
		/// setters below also store a new object.
		/// </summary>
		public static void GetViewWindow(out Pyg_RectF pViewWindow)
		{
			pViewWindow		= new Pyg_RectF(mpPiPViewWindow);
		}

		public static void SetViewWindow(Pyg_RectF pViewWindow)
		{
			mpPiPViewWindow	= new Pyg_RectF(pViewWindow);
		}

		public static void SetQuadRect(Pyg_RectF pQuadRect)
		{
			mpPiPQuadRect	= new Pyg_RectF(pQuadRect);
		}

		public static void GetQuadRect(out Pyg_RectF pQuadRect)
		{
			pQuadRect		= new Pyg_RectF(mpPiPQuadRect);
		}

		/// <summary>
		/// Copies one sprite's four consecutive vertices, field by field, inside the current
		/// queue's shared vertex array. The copy runs forward, so overlapping ranges with destIdx
		/// after srcIdx read values that were already overwritten. For example, with src 0 and dest
		/// 2, slot 4 receives the old slot 0.
		/// </summary>
		public static void CloneVertexData(int srcIdx, int destIdx)
		{
			for(int i = 0; i < 4; ++i)
			{
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Pos.X			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Pos.X;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Pos.Y			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Pos.Y;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Pos.Z			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Pos.Z;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Pos.W			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Pos.W;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Tex.X			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Tex.X;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Tex.Y			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Tex.Y;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Tex.Z			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Tex.Z;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Tex.W			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Tex.W;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Col.X			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Col.X;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Col.Y			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Col.Y;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Col.Z			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Col.Z;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Col.W			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Col.W;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Model.X		= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Model.X;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Model.Y		= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Model.Y;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Model.Z		= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Model.Z;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Model.W		= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Model.W;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Data.X			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Data.X;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Data.Y			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Data.Y;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Data.Z			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Data.Z;
				Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(destIdx + i)].v4Data.W			= Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][(srcIdx + i)].v4Data.W;
			}
		}

		/// <summary>
		/// Resets the flags and drops the rects and PiP camera, so RenderPiP needs a new Init
		/// afterwards. The mask and black textures are released by name through the texture manager
		/// rather than disposed.
		/// </summary>
		public static void Destroy()
		{
			mpPiPViewWindow		= null;
			mpPiPQuadRect		= null;
			mbShowPip			= false;
			mbCancelPip			= false;
			mfCancelCount		= 0f;
			mpPiPCamera			= null;
			
			if(mpVB_PiPQuad != null)
			{
				mpVB_PiPQuad.Dispose();
				mpVB_PiPQuad	= null;
			}
			
			if(mpLupeMaskTexture != null)
			{
				Pyg_Graphics.TextureMgr.Release("lupemask_256.png");
			}
			
			if(mpBlackTexture != null)
			{
				Pyg_Graphics.TextureMgr.Release("black.png");
			}
			
			if(mpPiPTexture != null)
			{
				mpPiPTexture.Dispose();
				mpPiPTexture	= null;
			}
			
			if(mpPiPDepthBuffer != null)
			{
				mpPiPDepthBuffer.Dispose();
				mpPiPDepthBuffer	= null;
			}
			
			if(mpPiPFrameBuffer != null)
			{
				// Both targets are detached before the framebuffer is disposed.
				mpPiPFrameBuffer.SetColorTarget(null, 0);
				mpPiPFrameBuffer.SetDepthTarget(null);
				mpPiPFrameBuffer.Dispose();
				mpPiPFrameBuffer		= null;
			}
		}

		/// <summary>
		/// Returns a screen rect of pRect's size for the inset, placed so that it avoids
		/// v2TouchPoint.
		/// </summary>
		public static Pyg_RectF FitToWindow(Vector2 v2TouchPoint, Pyg_RectF pRect)
		{
			float				fScreenWidth	= Pyg_Graphics.mpInstance.GContext.Screen.Width;
			Pyg_RectF			rRect;

			//コーナー位置決め版
			if(CDebugSekai.mbUseCornerPiP == true)
			{
				// In corner mode the inset goes top-left; if that would cover the touch, it moves
				// top-right. For example, on a 960-wide screen a 200-wide rect goes to x 760.
				rRect	= new Pyg_RectF(0f, 0f, new Vector2(pRect.Width, pRect.Height));	//topleft

				if(rRect.Contains(v2TouchPoint) == true)
				{
					//world side window
					rRect	= new Pyg_RectF(fScreenWidth - pRect.Width, 0f, new Vector2(pRect.Width, pRect.Height));
				}

				return rRect;
			}

			//どちらが画面内に収まるか、つまり評価を２段階で見る
			float				fXPos		= pRect.Left;
			float				fYPos;
			
				// The branch is chosen by whether pRect can be shifted 160 up and stay on screen.
				if(pRect.Top - WINDOW_OFFSET_Y < 0f)
				{
					fYPos		= 0f;
					// Near the top, the rect is placed at y 0 and shifted left of the touch by
					// half its width plus 160. If it still contains the touch, its Left is set to
					// 160 right of the touch. For example, touch x 100 and width 200 give -160,
					// clamped to 0; the rect still contains the touch, so Left becomes 260.
					fXPos		= v2TouchPoint.X - pRect.Width * 0.5f - WINDOW_OFFSET_Y;
					if(fXPos < 0f)
					{
						fXPos			= 0f;
					}
					
					rRect	= new Pyg_RectF(fXPos, fYPos, new Vector2(pRect.Width, pRect.Height));
					if(rRect.Contains(v2TouchPoint) == true)
					{
						fXPos			= v2TouchPoint.X + WINDOW_OFFSET_Y;
						rRect.Left		= fXPos;
					}
				}
				else
				{
					// Otherwise the rect is lifted by 160, so a Top of 300 becomes 140, and its
					// left edge is clamped at 0.
					fYPos		= pRect.Top - WINDOW_OFFSET_Y;
					if(fXPos < 0f)
					{
						fXPos			= 0f;
					}
					
					//Check outside of view window
					if(pRect.Right >= Pyg_Graphics.mpInstance.GContext.Screen.Width)
					{
						// The right-edge test uses pRect.Right, not the clamped X. For example,
						// Left 850 with width 200 on a 960-wide screen gives X 759.
						fXPos			= Pyg_Graphics.mpInstance.GContext.Screen.Width - 1f - pRect.Width;
					}

					rRect		= new Pyg_RectF(fXPos, fYPos, new Vector2(pRect.Width, pRect.Height));
				}

			return rRect;
		}
	}
}
