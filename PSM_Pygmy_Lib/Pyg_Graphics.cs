/*
 * Owns the platform GraphicsContext and the texture, shader, batch and sprite managers, and keeps
 * the projection and view matrices together with their cached product. The constructor registers
 * the object as the static mpInstance and builds the shared vertex formats. Init must then run
 * before GContext or the static manager accessors return anything but null. Callers set matrices
 * through the setters so mpm4PV stays in step, and Dispose tears the managers down before the
 * context.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace PSM_Pygmy_Lib
{
	public class Pyg_Graphics : IDisposable
	{
		/// <summary>
		/// Every constructor call overwrites this and the three shared vertex formats, so a second
		/// Pyg_Graphics becomes the target of all static accessors.
		/// </summary>
		public static Pyg_Graphics mpInstance;
		public GraphicsContext		                GContext                    { get {return mpGraphicsContext; } }
		static public Pyg_VertexFormat_PTC_424        Common_VertForm_PTC_424;
		static public Pyg_VertexFormat_PTC_444        Common_VertForm_PTC_444;
		static public Pyg_VertexFormat_PTC_44444        Common_VertForm_PTC_44444;
		
		private GraphicsContext			mpGraphicsContext;
		public Matrix4			mpm4Projection;
		public Matrix4			mpm4View;
		/// <summary>
		/// Cached projection * view product; assigning mpm4Projection or mpm4View directly leaves
		/// it stale, while both setters recompute it.
		/// </summary>
		public Matrix4                      mpm4PV;
		
		private float mfNearPlane;
		private float mfFarPlane;
		public float NearPlane { get {return mfNearPlane; } }
		public float FarPlane { get { return mfFarPlane; } }

				public Pyg_ShaderManager		    mpShaderMgr;
				public Pyg_TextureManager		    mpTextureMgr;
		public Pyg_BatchManager   mpBatchMgr;
		public Pyg_SpriteManager  mpSpriteMgr;
		
		/// <summary>
		/// These read through mpInstance, so they throw if no Pyg_Graphics was ever constructed and
		/// return null before Init has run.
		/// </summary>
		public static Pyg_BatchManager BatchMgr { get{ return mpInstance.mpBatchMgr;} }
		public static Pyg_TextureManager TextureMgr { get{ return mpInstance.mpTextureMgr;} }
		public static Pyg_ShaderManager ShaderMgr { get{ return mpInstance.mpShaderMgr;} }
		public static Pyg_SpriteManager SpriteMgr { get{ return mpInstance.mpSpriteMgr;} }
		
		public Pyg_Graphics ()
		{
			Common_VertForm_PTC_424 = new Pyg_VertexFormat_PTC_424();
			Common_VertForm_PTC_444 = new Pyg_VertexFormat_PTC_444();
			Common_VertForm_PTC_44444 = new Pyg_VertexFormat_PTC_44444();
			
			mpInstance = this;
			mpm4Projection = Matrix4.Identity;
			mpm4View = Matrix4.Identity;
			mpm4PV = Matrix4.Identity;
			
			mfNearPlane = 0.0f;
			mfFarPlane = 1.0f;
		}
		
		public void Init()
		{
			Init( PixelFormat.Rgb565, PixelFormat.None );
		}
		
		public void SetProjectionMatrix(ref Matrix4 projMatrix)
		{
			mpm4Projection = projMatrix;
			mpm4PV = mpm4Projection * mpm4View;
		}
		public Matrix4 GetCurrentProjectionMatrix()
		{
			return mpm4Projection;
		}
		
		/// <summary>
		/// Activates the basic shader, then presents ten cleared frames with texture unit 0
		/// unbound; it relies on Init having built the shader manager and on GetShader finding that
		/// name.
		/// </summary>
		public void ForceDeferredProcessing()
		{
			//Rebuild Deferred cache.
			Pyg_ShaderBase s = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");
			s.SetAsActiveShader();
			for (int i = 0; i < 10; i++){
				GContext.Clear();
				GContext.SetTexture(0, null);
				GContext.SwapBuffers();
			}
		}
		
		public void SetViewMatrix(ref Matrix4 viewMat)
		{
			mpm4View = viewMat;
			mpm4PV = mpm4Projection * mpm4View;
		}
		
		
		/// <summary>
		/// Creates the context first, then each manager followed by its own Init, in texture,
		/// shader, batch, sprite order.
		/// </summary>
		public void Init( PixelFormat colorFormat, PixelFormat depthFormat )
		{
			mpGraphicsContext = new GraphicsContext();
			
			mpTextureMgr = new Pyg_TextureManager();
			mpTextureMgr.Init();
			
			mpShaderMgr = new Pyg_ShaderManager();
			mpShaderMgr.Init();
			
			mpBatchMgr = new Pyg_BatchManager();
			mpBatchMgr.Init();
			
			mpSpriteMgr = new Pyg_SpriteManager();
			mpSpriteMgr.Init();
			
		}
		
		/// <summary>
		/// Terminate.
		/// </summary>
		public void Dispose()
		{
			// Each member is released and then nulled, so a repeated Dispose skips it; the sprite
			// manager is ended with Term, and the context is disposed last, after everything built
			// on it.
			if (mpSpriteMgr != null)
			{
				mpSpriteMgr.Term();
				mpSpriteMgr = null;
			}
			if (mpBatchMgr != null)
			{
				mpBatchMgr.Dispose();
				mpBatchMgr = null;
			}
			if (mpTextureMgr != null)
			{
				mpTextureMgr.Dispose();
				mpTextureMgr = null;
			}
			if (mpShaderMgr != null)
			{
				mpShaderMgr.Dispose();
				mpShaderMgr = null;
			}
			
			if( mpGraphicsContext != null )
			{
				mpGraphicsContext.Dispose();
				mpGraphicsContext = null;
			}
		}
	}
}
