/*
 * Quad batch for vertices with position, texture coordinate and color. Init sizes one vertex array
 * and one uniform block per thread-data slot. Create then builds a GPU vertex buffer per slot,
 * each sharing the index list. AddQuad writes into the slot chosen by Pyg_BatchManager.miQueueIdx,
 * while SetUniformData and rendering read the slot chosen by miDrawIdx. When those indices differ,
 * filling and drawing use separate arrays. Each slot's quad count in miCurrentPrimativeCount is
 * the only link between adding and drawing, and RenderVerts resets it to zero.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
    public class Pyg_QuadBatch_PTC_424 : Pyg_QuadBatch
    {
        private Pyg_VertexFormat_PTC_424 mpVertexFormat;
        private Pyg_VertexFormat_PTC_424.VertexStruct[][] mpVertexData; // Has to match the streaming batch.
        private Pyg_UniformFormat_M4[] mpUniformFormat;                // Uniform data required for SetUniformValue call.

        #region Derived Batch Class Methods
        /// <summary>
        /// Relies on base.Init having set miMaxVertCount and the index list. mbInitFinished is set
        /// last, so Create refuses a batch whose allocations have not happened yet.
        /// </summary>
        public override void Init(int maxVertices,
                                    bool bMultithreaded = true)
        {
            base.Init(maxVertices, bMultithreaded);

            mpUniformFormat = new Pyg_UniformFormat_M4[Pyg_BatchManager.miThreadDataCount];
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; ++i)
                mpUniformFormat[i] = new Pyg_UniformFormat_M4();

            // The vertex format comes from a static on Pyg_Graphics, so it is the same object
            // every batch of this type uses.
            mpVertexFormat = Pyg_Graphics.Common_VertForm_PTC_424;

            // Each slot holds miMaxVertCount vertices, which is four per quad up to the clamp
            // applied in base.Init.
            mpVertexData = new Pyg_VertexFormat_PTC_424.VertexStruct[Pyg_BatchManager.miThreadDataCount][];
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; ++i)
                mpVertexData[i] = new Pyg_VertexFormat_PTC_424.VertexStruct[miMaxVertCount];

            mbInitFinished = true;
        }

        /// <summary>
        /// This is the ONLY function that should be from calling outside the derived class and not the manager.
        /// </summary>
        public override void Create(
            Pyg_ShaderBase pShader,
            Texture2D pTex,
			int texID)
        {
            // base.Create throws BatchException if Init has not run, before any buffer is
            // allocated here.
            base.Create(pShader, pTex, texID);
            mpVertexBuffer = new VertexBuffer[Pyg_BatchManager.miThreadDataCount];

            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; ++i)
            {
                // Each buffer gets the full vertex and index capacity, plus the format's attribute
                // list converted to a VertexFormat array. The same index array is then uploaded to
                // every slot.
                mpVertexBuffer[i] = new VertexBuffer(
                     miMaxVertCount,
                                miIndexCount,
                     mpVertexFormat.mrgAttributeTypes.ToArray(typeof(VertexFormat)) as VertexFormat[]
                     );
                mpVertexBuffer[i].SetIndices(mrgshIndices);
            }
        }
        #endregion

        #region Add
        private void CopyPositionData(float[] rgData)
        {
            int iVertsPerQuad = 4;
            // The next quad starts after the four vertices of every quad already queued. With 3
            // quads queued it fills vertices 12 to 15.
            int iOffset = miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ] * iVertsPerQuad;

            int iVSize = mpVertexFormat.muiPosSize;
            for (int i = 0; i < iVertsPerQuad; ++i)
            {
                // Source floats are read with a stride of muiPosSize per vertex, and four are
                // taken from each stride. rgData must therefore hold at least 3*muiPosSize+4
                // values.
                int iBase = i * iVSize;
                int idx = iOffset + i;

                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Pos.X = rgData[iBase];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Pos.Y = rgData[iBase + 1];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Pos.Z = rgData[iBase + 2];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Pos.W = rgData[iBase + 3];
            }
        }

        private void CopyTexCoordData(float[] rgData)
        {
            int iVertsPerQuad = 4;
            int iOffset = miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ] * iVertsPerQuad;

            // Two floats are taken per vertex at a stride of muiTexSize.
            int iVSize = mpVertexFormat.muiTexSize;
            for (int i = 0; i < iVertsPerQuad; ++i)
            {
                int iBase = i * iVSize;
                int idx = iOffset + i;

                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v2Tex.X = rgData[iBase];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v2Tex.Y = rgData[iBase + 1];
            }
        }

        private void CopyColorData(float[] rgData)
        {
            int iVertsPerQuad = 4;
            int iOffset = miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ] * iVertsPerQuad;

            // Four floats are taken per vertex at a stride of muiColorSize.
            int iVSize = mpVertexFormat.muiColorSize;
            for (int i = 0; i < iVertsPerQuad; ++i)
            {
                int iBase = i * iVSize;
                int idx = iOffset + i;

                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Col.X = rgData[iBase];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Col.Y = rgData[iBase + 1];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Col.Z = rgData[iBase + 2];
                mpVertexData[ Pyg_BatchManager.miQueueIdx ][idx].v4Col.W = rgData[iBase + 3];
            }
        }

        /// <summary>
        /// Nothing checks capacity. Once the queued count reaches miMaxVertCount/4, the next write
        /// indexes past the vertex array and throws IndexOutOfRangeException.
        /// </summary>
        public override void AddQuad(params float[][] rgrgVertexData)    // NOTE: For PTC_424, the order of arrays is NEW-POS-ST-COL!
        {
            CopyPositionData(rgrgVertexData[0]); // Pos
            CopyTexCoordData(rgrgVertexData[1]); // ST
            CopyColorData(rgrgVertexData[2]);    // Color
            // The count is raised only after all three copies, so they all use the same vertex
            // offset.
            miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ]++;
        }
        #endregion

        #region Rendering
        protected override void SetupVertBuffForRender()
        {
			// Uploads the whole vertex array of the draw slot, not just the queued quads, then
			// binds it to stream 0.
			mpVertexBuffer[ Pyg_BatchManager.miDrawIdx ].SetVertices(mpVertexData[ Pyg_BatchManager.miDrawIdx ]);
			Pyg_Graphics.mpInstance.GContext.SetVertexBuffer(0, mpVertexBuffer[ Pyg_BatchManager.miDrawIdx ]);
        }

        public override void SetUniformData(Pyg_UniformFormat_Base pUF)
        {
            // Only the matrix is copied into the draw slot's uniform block. If pUF is not a
            // Pyg_UniformFormat_M4, the as-cast yields null and this line throws
            // NullReferenceException.
            mpUniformFormat[ Pyg_BatchManager.miDrawIdx ].mpm4WVP = (pUF as Pyg_UniformFormat_M4).mpm4WVP;
        }

        protected override void RenderVerts()
        {
			mpRefShaderProgram.SetUniformValues(mpUniformFormat[ Pyg_BatchManager.miDrawIdx ]);
			// Six vertices per quad, matching the six indices Init writes per quad: 5 quads draw
			// 30.
			Pyg_Graphics.mpInstance.GContext.DrawArrays(mePrimativeType, 0, miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] * 6);
			
			// Resetting after drawing empties the slot, so the next fill of this slot starts at
			// vertex 0.
			miCurrentPrimativeCount[ Pyg_BatchManager.miDrawIdx ] = 0;
        }

        /// <summary>
        /// Same steps as RenderVerts, with the draw count also written to the console.
        /// </summary>
        protected void RenderVerts_DEBUG()
        {
			mpRefShaderProgram.SetUniformValues(mpUniformFormat[ Pyg_BatchManager.miDrawIdx ]);
            System.Console.WriteLine("\t\t\t\t\t\t\t\tGBRend(): DA: " + miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] * 6);
            Pyg_Graphics.mpInstance.GContext.DrawArrays(mePrimativeType, 0, miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] * 6);

			miCurrentPrimativeCount[ Pyg_BatchManager.miDrawIdx ] = 0;
        }

        /// <summary>
        /// Same steps as SetupVertBuffForRender, with console markers around each call.
        /// </summary>
        protected void SetupVertBuffForRender_DEBUG()
        {
            System.Console.WriteLine("\t\t\t\t\t\t\t\tGBRend(): SetVerts");
            mpVertexBuffer[Pyg_BatchManager.miDrawIdx].SetVertices(mpVertexData[Pyg_BatchManager.miDrawIdx]);
            System.Console.WriteLine("\t\t\t\t\t\t\t\tGBRend(): GC.SVB");
			Pyg_Graphics.mpInstance.GContext.SetVertexBuffer(0, mpVertexBuffer[ Pyg_BatchManager.miDrawIdx ]);
        }

        /// <summary>
        /// Here is the main loop for rendering quads.
        /// </summary>
        public virtual void RenderQuads_DEBUG()
        {
			// An empty draw slot skips all state changes and the draw call.
			if( miCurrentPrimativeCount[ Pyg_BatchManager.miDrawIdx ] <= 0 )
				return;

            System.Console.WriteLine("\t\t\t\t\t\t\tGBRend(): SetVB-START");
            SetupVertBuffForRender_DEBUG();
            System.Console.WriteLine("\t\t\t\t\t\t\tGBRend(): SetVB-END");
			SetShaderForRender( ); // To make sure we are drrawing in the corrrect colors.
			SetShaderModes( );
			SetTextureForRender( ); // Specific shader class.
            System.Console.WriteLine("\t\t\t\t\t\t\tGBRend(): RendVert");
			RenderVerts_DEBUG( ); // No class vars changed as a result of this.
        }
        #endregion

        #region Clean-up
        /// <summary>
        /// After base.Dispose releases the vertex buffers and the texture, this drops the
        /// references to the CPU-side arrays and the shared format.
        /// </summary>
        private void Dispose()
        {
            base.Dispose();
            mpVertexData = null;
            mpVertexFormat = null;
            mpUniformFormat = null;
        }
        #endregion
    }
}
