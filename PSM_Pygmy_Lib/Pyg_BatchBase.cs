using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
    public abstract class Pyg_BatchBase : IDisposable
    {
        /// <summary>
        /// Init clamps requests to this, so the highest quad index, 7999, fits in a ushort.
        /// </summary>
        public const int MAX_VERTICES = 8000;
        public const int MAX_VERTICES_PIP = 800;

        protected bool mbMultiThreadEnabled
            ;
        protected VertexBuffer[] mpVertexBuffer; // Used by each derived class differently.

        protected Pyg_ShaderBase mpRefShaderProgram;
        protected Texture2D mpRefTexture;
        protected int miTexID;

        protected ushort[] mrgshIndices;

        protected int miMaxVertCount;

        protected bool mbInitFinished;

        /// <summary>
        /// One primitive count per thread data slot, indexed by Pyg_BatchManager.miDrawIdx when
        /// drawing.
        /// </summary>
        public int[] miCurrentPrimativeCount;

        protected DrawMode mePrimativeType = DrawMode.Triangles; // For Quads, this gets replaced by triangles.

        #region Derived Batch Class Methods
        /// <summary>
        /// Allocate resources and pass in information that depends on the particchular derived class.
        /// </summary>
        public abstract void Init(
            int maxVertices,
            bool bMultiThreaded);

        public abstract void Create(
            Pyg_ShaderBase pShader,
            Texture2D pTex,
			int texID);

        protected abstract void SetupVertBuffForRender();

        public abstract void SetUniformData(
            Pyg_UniformFormat_Base pUF);
        #endregion

        #region Getters/Setters
        public bool MultiThreadEnabled
        {
            get { return mbMultiThreadEnabled; }
        }

        public int TextureWidth
        {
            get { return mpRefTexture.Width; }
        }

        public int TextureHeight
        {
            get { return mpRefTexture.Height; }
        }
        #endregion

        #region Constructors
        public Pyg_BatchBase()
            : base()
        {
            miMaxVertCount = 0;
            // Sized once here, so Pyg_BatchManager.miThreadDataCount must be set before any batch
            // is constructed.
            miCurrentPrimativeCount = new int[Pyg_BatchManager.miThreadDataCount];
        }
        #endregion

        #region Rendering
        /// <summary>
        /// This method will call the other renedering funcctions as well as reset the number of primatives drawn in even FPS cases.
        /// </summary>
        public virtual void FlushUpdateAndRender()
        {
            // Clears every slot, not just the draw slot, so no stale counts carry into the next
            // frame.
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; ++i)
                miCurrentPrimativeCount[i] = 0;
        }

        protected void SetShaderForRender()
        {
            mpRefShaderProgram.SetAsActiveShader();
        }

        protected void SetShaderModes()
        {
			mpRefShaderProgram.SetFlags();
        }

        protected void SetTextureForRender()
        {
            mpRefShaderProgram.SetTexture(mpRefTexture);
        }

        /// <summary>
        /// Nothing is bound or drawn when the current draw slot holds no primitives.
        /// </summary>
        public virtual void RenderQuads()
        {
			if( miCurrentPrimativeCount[ Pyg_BatchManager.miDrawIdx ] <= 0 )
				return;

			// The vertex buffer is prepared first, then the shader is activated before its flags
			// and texture are applied to it.
			SetupVertBuffForRender( );
			SetShaderForRender( ); // To make sure we are drrawing in the corrrect colors.
			SetShaderModes( );
			SetTextureForRender( ); // Specific shader class.
			RenderVerts( ); // No class vars changed as a result of this.
        }

        protected virtual void RenderVerts()
        {
            Pyg_UniformFormat_Base uniformData = new Pyg_UniformFormat_M4();
            mpRefShaderProgram.SetUniformValues(uniformData);
            // Each primitive is a triangle, so 10 primitives draw 30 vertices.
            Pyg_Graphics.mpInstance.GContext.DrawArrays(mePrimativeType, 0, miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] * 3);
			
			// Only the draw slot is reset, leaving other threads' counts untouched.
			miCurrentPrimativeCount[ Pyg_BatchManager.miDrawIdx ] = 0;
        }
        #endregion

        #region Clean-up
        public void Dispose()
        {
            // Buffers are released before the texture check, so they are freed even when this
            // throws.
            if (mpVertexBuffer != null)
            {
				for( int i = 0; i < Pyg_BatchManager.miThreadDataCount; ++i )
				{
					if (mpVertexBuffer[i] != null)
					{
						mpVertexBuffer[i].Dispose();
						mpVertexBuffer[i] = null;
					}
				}
            }

            // The shader should be handled separately, since all batches using
            // the same shader have to point to the same object to prevent
            // multiple duplicate shaders from taking up memory.
            mpRefShaderProgram = null;

            // The texture should also not be altered in case we're recreating the batch.
            if (mpRefTexture != null)
                Pyg_Graphics.mpInstance.mpTextureMgr.Release(miTexID);
            else
                throw new BatchException("Trying to dispose of null-ref texture!");
        }
        #endregion
    }
}
