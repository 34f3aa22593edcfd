/*
 * Batches textured quads from many sprites into one vertex buffer per thread slot, and every
 * instance shares those buffers. InitSpriteBatchClass must run first to build the static buffers,
 * a fixed two-triangles-per-quad index list and the per-slot vertex arrays; Init and Create throw
 * if it has not. On the queue slot (miQueueIdx), a batch counts its quads with IncreaseQuadCount,
 * is given a start quad through SetPrimativeStartIndex, and then writes vertex data through
 * AddQuad. On the draw slot (miDrawIdx), StartSpriteDraw uploads and binds that slot's vertices,
 * and RenderQuads draws each batch's range and then resets it. A second PiP region, placed after
 * the main quads, is tracked the same way.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
	/// <summary>
	/// Each instance holds only its own quad ranges, counters and uniforms per thread slot; its
	/// vertex buffers are references to the static shared ones.
	/// </summary>
	[CLSCompliant(true)]
    public class Pyg_SpriteBatch : Pyg_QuadBatch
    {
        //Static so we can init shared resources
        static bool mbSpriteClassInitialized = false;

        //Data shared across all batches (per thread)
        private static VertexBuffer[] mpSharedVertBuff;
        /// <summary>
        /// Main-region vertex capacity per thread slot, after capping by MAX_VERTICES;
        /// IncreaseQuadCount allows at most a quarter of this many quads.
        /// </summary>
        private static int miSharedMaxVertCount;
        /// <summary>
        /// Index count covering main and PiP quads together, six per quad.
        /// </summary>
        private static int miSharedIdxCount;

        //Static to allow it to be accessed on a per thread basis in Pyg_Global_Functions
        private static int[] mirgSharedCurrentPrimCount;

        //Data shared across all SpriteBatches for performance reasons
        public static Pyg_VertexFormat_PTC_44444.VertexStruct[][] mpSharedVertexData;
        /// <summary>
        /// Supplies the vertex attribute layout used to build the buffers and the per-attribute
        /// strides that the Copy methods use to read their source arrays.
        /// </summary>
        private static Pyg_VertexFormat_PTC_44444 mpSharedVertexFormat;

        //Back-ported Data
        private Pyg_UniformFormat_M4F8F4F4[] mpUniformFormat;

        //Additional info needed to send primitives to the graphics core after SetVertices gets called
        public int[] miStartQuadIdx;
        /// <summary>
        /// Quads counted by IncreaseQuadCount per thread slot; this count, not
        /// miCurrentPrimativeCount, sets how many quads RenderVerts draws and how far
        /// CalculateAllQuadStartIndices advances.
        /// </summary>
        private int[] miQuadCount;

        //Pyg_DLC
        public static int miSharedMaxVertCount_PiP = 800;
        /// <summary>
        /// Start quad of this batch's PiP range per thread slot; -1 when no range is assigned or
        /// once it has been drawn.
        /// </summary>
        private int[] miStartQuadIdx_PiP;
        /// <summary>
        /// PiP quads counted by IncreaseQuadCount_PiP; sets the draw length in RenderVerts_PiP.
        /// </summary>
        private int[] miQuadCount_PiP;
        public int[] miCurrentPrimativeCount_PiP;


        //Pyg_DLC
        //Thread specific render optimizations
        public static bool mbDoneOnce_SetShader = false;
        /// <summary>
        /// Both flags are static, so once any batch sets the shader or modes after StartSpriteDraw,
        /// every other batch skips that step in RenderQuads until the next StartSpriteDraw.
        /// </summary>
        public static bool mbDoneOnce_SetModes = false;
        /// <summary>
        /// Total PiP quads counted across all batches per thread slot, capped at
        /// miSharedMaxVertCount_PiP / 4.
        /// </summary>
        private static int[] mirgSharedCurrentPrimCount_PiP;


        /// <summary>
        /// Builds the shared data only once: until ClearSharedData resets the flag, later calls
        /// return early and ignore any new maxCommonVertices.
        /// </summary>
        public static void InitSpriteBatchClass(int maxCommonVertices)
        {
            if (mbSpriteClassInitialized)
                return;

            // Example: maxCommonVertices 4000 stays 4000 unless MAX_VERTICES is smaller.
            miSharedMaxVertCount = Math.Min(maxCommonVertices, Pyg_SpriteBatch.MAX_VERTICES);

            mpSharedVertexFormat = Pyg_Graphics.Common_VertForm_PTC_44444;

            // The index space covers main and PiP quads together: 4000 + 800 vertices gives 1200
            // quads and 7200 indices. A leftover vertex count that is not divisible by four is
            // dropped by the integer division.
            int iNumQuads = (miSharedMaxVertCount + Pyg_SpriteBatch.miSharedMaxVertCount_PiP) / 4;
            int iNumVertPerPrim = 4;
            int iNumIdxPerPrim = 6;
            miSharedIdxCount = iNumQuads * iNumIdxPerPrim;
            ushort[] rgusIdxs = new ushort[miSharedIdxCount];

            // Each quad's four vertices become two triangles that share the edge from corner 1 to
            // corner 3. Quad 2 uses vertices 8 to 11 and writes indices 12 to 17 as 8, 9, 11, 9,
            // 10, 11. Values are cast to ushort, so they stay correct only while the total vertex
            // count stays within 65536.
            for (int i = 0; i < iNumQuads; i++)
            {
                rgusIdxs[(iNumIdxPerPrim * i) + 0] = (ushort)((iNumVertPerPrim * i) + 0);
                rgusIdxs[(iNumIdxPerPrim * i) + 1] = (ushort)((iNumVertPerPrim * i) + 1);
                rgusIdxs[(iNumIdxPerPrim * i) + 2] = (ushort)((iNumVertPerPrim * i) + 3);

                rgusIdxs[(iNumIdxPerPrim * i) + 3] = (ushort)((iNumVertPerPrim * i) + 1);
                rgusIdxs[(iNumIdxPerPrim * i) + 4] = (ushort)((iNumVertPerPrim * i) + 2);
                rgusIdxs[(iNumIdxPerPrim * i) + 5] = (ushort)((iNumVertPerPrim * i) + 3);
            }

            // One buffer per thread slot, all given the same index list, so the queue slot and the
            // draw slot refer to separate buffers.
            mpSharedVertBuff = new VertexBuffer[Pyg_BatchManager.miThreadDataCount];
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
            {
                mpSharedVertBuff[i] = new VertexBuffer(miSharedMaxVertCount + Pyg_SpriteBatch.miSharedMaxVertCount_PiP,
                                                        miSharedIdxCount,
                                                        (VertexFormat[])mpSharedVertexFormat.mrgAttributeTypes.ToArray(
                                                        typeof(VertexFormat)));

                mpSharedVertBuff[i].SetIndices(rgusIdxs);
            }


            // CPU-side vertex arrays, one per slot and sized like the buffers; AddQuad writes into
            // them and StartSpriteDraw uploads them.
            mpSharedVertexData = new Pyg_VertexFormat_PTC_44444.VertexStruct[Pyg_BatchManager.miThreadDataCount][];
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
                mpSharedVertexData[i] = new Pyg_VertexFormat_PTC_44444.VertexStruct[miSharedMaxVertCount + Pyg_SpriteBatch.miSharedMaxVertCount_PiP];


            mirgSharedCurrentPrimCount = new int[Pyg_BatchManager.miThreadDataCount];
            mirgSharedCurrentPrimCount_PiP = new int[Pyg_BatchManager.miThreadDataCount];

            mbSpriteClassInitialized = true;
        }

        /// <summary>
        /// Disposes each slot's buffer and resets the static sizes and flag so InitSpriteBatchClass
        /// can build everything again. Batches made earlier must be created again afterwards, since
        /// their mpVertexBuffer entries point at the old buffers.
        /// </summary>
        public static void ClearSharedData()
        {
            if (mpSharedVertBuff != null)
            {
                for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
                {
                    mpSharedVertBuff[i].Dispose();
                    mpSharedVertBuff[i] = null;
                }
            }

            Pyg_SpriteBatch.miSharedMaxVertCount = 0;
            Pyg_SpriteBatch.miSharedIdxCount = 0;
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount = null;
            Pyg_SpriteBatch.mpSharedVertexData = null;
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount_PiP = null;
            Pyg_SpriteBatch.mpSharedVertexFormat = null;
            Pyg_SpriteBatch.mbSpriteClassInitialized = false;
        }

        /// <summary>
        /// Uploads the draw slot's whole vertex array, unused tail entries included, and binds that
        /// buffer at stream 0; this must run before any RenderQuads call for the slot.
        /// </summary>
        public static void StartSpriteDraw()
        {
            Pyg_SpriteBatch.mpSharedVertBuff[Pyg_BatchManager.miDrawIdx].SetVertices(
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miDrawIdx]);

            Pyg_Graphics.mpInstance.GContext.SetVertexBuffer(
                0,
                Pyg_SpriteBatch.mpSharedVertBuff[Pyg_BatchManager.miDrawIdx]);


            //Reset these so we do shader and mode sets at least once. 
            Pyg_SpriteBatch.mbDoneOnce_SetShader = false;
            Pyg_SpriteBatch.mbDoneOnce_SetModes = false;
        }


        /// <summary>
        /// Clears this batch's counters and start indices for every slot, so queued quads are
        /// dropped without being drawn.
        /// </summary>
        public override void FlushUpdateAndRender()
        {
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
            {
                this.miCurrentPrimativeCount[i] = 0;
                this.miCurrentPrimativeCount_PiP[i] = 0;
                this.miStartQuadIdx[i] = -1;
                this.miQuadCount[i] = 0;
                this.miCurrentPrimativeCount[i] = 0;


                // Pyg_DLC
                this.miStartQuadIdx_PiP[i] = -1;
                this.miQuadCount_PiP[i] = 0;
                this.miCurrentPrimativeCount_PiP[i] = 0;
            }
        }

        /// <summary>
        /// Resets the shared quad total of the draw slot, the counter that IncreaseQuadCount checks
        /// against capacity when that slot is queued again.
        /// </summary>
        public static void FinishSpriteDraw()
        {
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount[Pyg_BatchManager.miDrawIdx] = 0;
        }

        /// <summary>
        /// Same reset for the PiP total.
        /// </summary>
        public static void FinishSpriteDraw_PiP()
        {
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount_PiP[Pyg_BatchManager.miDrawIdx] = 0;
        }

        /// <summary>
        /// Requires InitSpriteBatchClass. Builds one uniform block per thread slot, so
        /// SetUniformData for one slot does not overwrite another slot's values.
        /// </summary>
        public override void Init(int maxVertices, bool bMultiThreaded)
        {
            if (!mbSpriteClassInitialized)
                throw new BatchException("You must call Pyg_SpriteBatch.InitSpriteBatchClass() BEFORE creating any sprite batches!");

            base.Init(maxVertices, bMultiThreaded);

            //setup data for each thread/batch
            mpUniformFormat = new Pyg_UniformFormat_M4F8F4F4[Pyg_BatchManager.miThreadDataCount];

            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
            {
                mpUniformFormat[i] = new Pyg_UniformFormat_M4F8F4F4();
            }

            mbInitFinished = true;
        }

        /// <summary>
        /// Allocates the per-slot counters and points each slot's vertex buffer at the shared one.
        /// Every start is set to -1, meaning no range is assigned yet.
        /// </summary>
        public override void Create(Pyg_ShaderBase pShader, Texture2D pTex, int texID)
        {
            if (!mbSpriteClassInitialized)
                throw new BatchException("You must call Pyg_SpriteBatch.InitSpriteBatchClass() BEFORE creating any sprite batches!");

            base.Create(pShader, pTex, texID);

            mpVertexBuffer = new VertexBuffer[Pyg_BatchManager.miThreadDataCount];
            miStartQuadIdx = new int[Pyg_BatchManager.miThreadDataCount];
            miQuadCount = new int[Pyg_BatchManager.miThreadDataCount];
            miCurrentPrimativeCount = new int[Pyg_BatchManager.miThreadDataCount];

            //Pyg_PiP
            miStartQuadIdx_PiP = new int[Pyg_BatchManager.miThreadDataCount];
            miQuadCount_PiP = new int[Pyg_BatchManager.miThreadDataCount];
            miCurrentPrimativeCount_PiP = new int[Pyg_BatchManager.miThreadDataCount];
            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
            {
                this.miStartQuadIdx_PiP[i] = -1;
                this.miQuadCount_PiP[i] = 0;
                this.miCurrentPrimativeCount_PiP[i] = 0;
            }

            for (int i = 0; i < Pyg_BatchManager.miThreadDataCount; i++)
            {
                mpVertexBuffer[i] = Pyg_SpriteBatch.mpSharedVertBuff[i];
                miStartQuadIdx[i] = -1;
                miQuadCount[i] = 0;
                miCurrentPrimativeCount[i] = 0;
            }
        }

        /// <summary>
        /// Writes four vertex positions for this batch's next quad. The destination vertex is
        /// (start quad + quads already added) * 4, so with start 10 and 2 quads added, vertices 48
        /// to 51 are written. Vertex i reads four floats at rgData[i * stride], so rgData needs at
        /// least 3 * stride + 4 entries.
        /// </summary>
        private void CopyPositionData(float[] rgData)
        {

            const int iNumVertsPerPrim = 4;

            int iDestDataIdx = (this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                              + this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]) * iNumVertsPerPrim;

            int iSrcStride = Pyg_SpriteBatch.mpSharedVertexFormat.muiPosSize;

            for (int i = 0; i < iNumVertsPerPrim; i++)
            {
                int iSrcIdx = i * iSrcStride;
                int iDstIdx = iDestDataIdx + i;
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Pos.X = rgData[iSrcIdx + 0];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Pos.Y = rgData[iSrcIdx + 1];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Pos.Z = rgData[iSrcIdx + 2];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Pos.W = rgData[iSrcIdx + 3];
            }
        }

        /// <summary>
        /// Same placement as CopyPositionData, but fills texture coordinates using the texture
        /// stride.
        /// </summary>
        private void CopyTexCoordData(float[] rgData)
        {

            const int iNumVertsPerPrim = 4;

            int iDestDataIdx = (this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                                + this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]) * iNumVertsPerPrim;

            int iSrcStride = Pyg_SpriteBatch.mpSharedVertexFormat.muiTexSize;

            for (int i = 0; i < iNumVertsPerPrim; i++)
            {
                int iSrcIdx = i * iSrcStride;
                int iDstIdx = iDestDataIdx + i;
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Tex.X = rgData[iSrcIdx + 0];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Tex.Y = rgData[iSrcIdx + 1];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Tex.Z = rgData[iSrcIdx + 2];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Tex.W = rgData[iSrcIdx + 3];
            }
        }

        /// <summary>
        /// Same placement as CopyPositionData, but fills colors using the color stride.
        /// </summary>
        private void CopyColorData(float[] rgData)
        {

            const int iNumVertsPerPrim = 4;

            int iDestDataIdx = (this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                              + this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]) * iNumVertsPerPrim;

            int iSrcStride = Pyg_SpriteBatch.mpSharedVertexFormat.muiColorSize;

            for (int i = 0; i < iNumVertsPerPrim; i++)
            {
                int iSrcIdx = i * iSrcStride;
                int iDstIdx = iDestDataIdx + i;
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Col.X = rgData[iSrcIdx + 0];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Col.Y = rgData[iSrcIdx + 1];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Col.Z = rgData[iSrcIdx + 2];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Col.W = rgData[iSrcIdx + 3];
            }
        }

        /// <summary>
        /// Same placement as CopyPositionData, but fills the model attribute using its stride.
        /// </summary>
        private void CopyModelData(float[] rgData)
        {
            const int iNumVertsPerPrim = 4;

            int iDestDataIdx = (this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                              + this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]) * iNumVertsPerPrim;

            int iSrcStride = Pyg_SpriteBatch.mpSharedVertexFormat.muiModelPosSize;

            for (int i = 0; i < iNumVertsPerPrim; i++)
            {
                int iSrcIdx = i * iSrcStride;
                int iDstIdx = iDestDataIdx + i;
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Model.X =
                    rgData[iSrcIdx + 0];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Model.Y =
                    rgData[iSrcIdx + 1];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Model.Z =
                    rgData[iSrcIdx + 2];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Model.W =
                    rgData[iSrcIdx + 3];
            }
        }

        /// <summary>
        /// Same placement as CopyPositionData, but fills the data attribute using its stride.
        /// </summary>
        private void CopyXFormData(float[] rgData)
        {
            const int iNumVertsPerPrim = 4;

            int iDestDataIdx = (this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                              + this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]) * iNumVertsPerPrim;

            int iSrcStride = Pyg_SpriteBatch.mpSharedVertexFormat.muiDataSize;


            for (int i = 0; i < iNumVertsPerPrim; i++)
            {
                int iSrcIdx = i * iSrcStride;
                int iDstIdx = iDestDataIdx + i;
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Data.X = rgData[iSrcIdx + 0];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Data.Y = rgData[iSrcIdx + 1];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Data.Z = rgData[iSrcIdx + 2];
                Pyg_SpriteBatch.mpSharedVertexData[Pyg_BatchManager.miQueueIdx][iDstIdx].v4Data.W = rgData[iSrcIdx + 3];
            }
        }

        /// <summary>
        /// Counts one quad for this batch on the queue slot and adds it to that slot's total across
        /// all batches. If the total would pass capacity, the batch count is rolled back, the total
        /// is pinned at capacity and false is returned. Example: 4000 main vertices allow 1000
        /// quads, so the 1001st call returns false and the total stays at 1000.
        /// </summary>
        public bool IncreaseQuadCount()
        {
            //Friend class!!!!
            this.miQuadCount[Pyg_BatchManager.miQueueIdx]++;
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount[Pyg_BatchManager.miQueueIdx]++;

            // Note: SharedVertCount = iNumVertsPerPrim * the number of total quads in the batch. 
            if (Pyg_SpriteBatch.mirgSharedCurrentPrimCount[Pyg_BatchManager.miQueueIdx] * 4 > Pyg_SpriteBatch.miSharedMaxVertCount)
            {
                this.miQuadCount[Pyg_BatchManager.miQueueIdx]--;
                Pyg_SpriteBatch.mirgSharedCurrentPrimCount[Pyg_BatchManager.miQueueIdx] = Pyg_SpriteBatch.miSharedMaxVertCount / 4;
                // Not Rendering! We already rendered, so if we are trying to render more than the batch can hold
                // in a single frame there is nothing we can do. 
                return false;
            }

            return true;
        }

        /// <summary>
        /// PiP version, capped by miSharedMaxVertCount_PiP: with 800 vertices, the 201st quad is
        /// refused.
        /// </summary>
        public bool IncreaseQuadCount_PiP()
        {
            //Friend class!!!!
            this.miQuadCount_PiP[Pyg_BatchManager.miQueueIdx]++;
            Pyg_SpriteBatch.mirgSharedCurrentPrimCount_PiP[Pyg_BatchManager.miQueueIdx]++;
            // Note: SharedVertCount = iNumVertsPerPrim * the number of total quads in the batch. 
            if (Pyg_SpriteBatch.mirgSharedCurrentPrimCount_PiP[Pyg_BatchManager.miQueueIdx] * 4 > Pyg_SpriteBatch.miSharedMaxVertCount_PiP)
            {
                this.miQuadCount_PiP[Pyg_BatchManager.miQueueIdx]--;
                Pyg_SpriteBatch.mirgSharedCurrentPrimCount_PiP[Pyg_BatchManager.miQueueIdx] = Pyg_SpriteBatch.miSharedMaxVertCount_PiP / 4;
                // Not Rendering! We already rendered, so if we are trying to render more than the batch can hold
                // in a single frame there is nothing we can do. 
                return false;
            }

            return true;
        }

        /// <summary>
        /// Draws the draw slot's PiP range with this batch's uniforms, then marks it drawn by
        /// setting the start to -1 and the counts to 0. A range with no start assigned is skipped.
        /// </summary>
        protected void RenderVerts_PiP()
        {
            if (this.miStartQuadIdx_PiP[Pyg_BatchManager.miDrawIdx] == -1)
                return;


            this.mpRefShaderProgram.SetUniformValues(mpUniformFormat[Pyg_BatchManager.miDrawIdx]);

            // Start and length are given in indices, six per quad, matching the shared index list;
            // start quad 5 with 3 quads draws indices 30 to 47.
            Pyg_Graphics.mpInstance.GContext.DrawArrays(mePrimativeType,
                                                        miStartQuadIdx_PiP[Pyg_BatchManager.miDrawIdx] * 6,
                                                        miQuadCount_PiP[Pyg_BatchManager.miDrawIdx] * 6);
            this.miStartQuadIdx_PiP[Pyg_BatchManager.miDrawIdx] = -1;
            this.miQuadCount_PiP[Pyg_BatchManager.miDrawIdx] = 0;
            this.miCurrentPrimativeCount_PiP[Pyg_BatchManager.miDrawIdx] = 0;
        }

        /// <summary>
        /// Skips batches that added no quads on the draw slot. The shader and modes are set only by
        /// the first batch to render after StartSpriteDraw, while the texture is set for every
        /// batch.
        /// </summary>
        public override void RenderQuads()
        {
            if (this.miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] <= 0)
                return;

            this.SetupVertBuffForRender();

            if (!Pyg_SpriteBatch.mbDoneOnce_SetShader)
            {
                this.SetShaderForRender();
                Pyg_SpriteBatch.mbDoneOnce_SetShader = true;
            }
            if (!Pyg_SpriteBatch.mbDoneOnce_SetModes)
            {
                this.SetShaderModes();
                Pyg_SpriteBatch.mbDoneOnce_SetModes = true;
            }
            this.SetTextureForRender();
            this.RenderVerts();
        }


        /// <summary>
        /// Sets the shader, modes and texture every time, even when there is no PiP range;
        /// RenderVerts_PiP then skips the draw if no start is assigned.
        /// </summary>
        public void RenderQuads_PiP()
        {
            //Render regardless of primitive count! 
            this.SetupVertBuffForRender();
            this.SetShaderForRender();
            this.SetShaderModes();
            this.SetTextureForRender();
            this.RenderVerts_PiP();
        }

        /// <summary>
        /// These getters and setters act on the queue slot, the one being filled, not on the draw
        /// slot.
        /// </summary>
        public int GetQuadCount_PiP()
        {
            return this.miQuadCount_PiP[Pyg_BatchManager.miQueueIdx];
        }

        public int GetPrimativeStartIndex_PiP()
        {
            return this.miStartQuadIdx_PiP[Pyg_BatchManager.miQueueIdx];
        }

        public void SetPrimativeStartIndex_PiP(int iStartIdx)
        {
            this.miStartQuadIdx_PiP[Pyg_BatchManager.miQueueIdx]
                = iStartIdx;
        }

        public int GetQuadCount()
        {
            return this.miQuadCount[Pyg_BatchManager.miQueueIdx];
        }

        public int GetPrimativeStartIndex()
        {
            return this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx];
        }

        //Can't just set data to null due to how rendering works, so these functions exist. 
        public void SetPrimativeStartIndex(int iStartIdx)
        {
            this.miStartQuadIdx[Pyg_BatchManager.miQueueIdx]
                = iStartIdx;
        }


        /// <summary>
        /// Expects at least five arrays, in order: position, texture coordinate, color, model and
        /// data, each holding four floats per vertex at its attribute stride. The start index must
        /// be assigned before the first call, because the write offset is built from it.
        /// </summary>
        public override void AddQuad(params float[][] rgrgVertexData)
        {
            this.CopyPositionData(rgrgVertexData[0]);
            this.CopyTexCoordData(rgrgVertexData[1]);
            this.CopyColorData(rgrgVertexData[2]);
            this.CopyModelData(rgrgVertexData[3]);
            this.CopyXFormData(rgrgVertexData[4]);


            // Advancing the count after the copies places the next quad four vertices further on.
            this.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx]++;
        }

        /// <summary>
        /// Left empty because StartSpriteDraw uploads the vertices for all batches at once.
        /// </summary>
        protected override void SetupVertBuffForRender()
        {

        }

        /// <summary>
        /// Accepts only Pyg_UniformFormat_M4F8F4F4; any other type makes the cast throw
        /// InvalidCastException. Copies the matrix and the first four entries of each region array
        /// into this batch's uniform for the draw slot, so each source array needs at least four
        /// entries.
        /// </summary>
        public override void SetUniformData(Pyg_UniformFormat_Base pUF)
        {
            Pyg_UniformFormat_M4F8F4F4 pBUF = (Pyg_UniformFormat_M4F8F4F4)pUF;

            mpUniformFormat[Pyg_BatchManager.miDrawIdx].mpm4WVP = pBUF.mpm4WVP;

            for (int i = 0; i < 4; i++)
            {
                mpUniformFormat[Pyg_BatchManager.miDrawIdx].mrgfRegionTopLeft[i]
                    = pBUF.mrgfRegionTopLeft[i];

                mpUniformFormat[Pyg_BatchManager.miDrawIdx].mrgfRegionTileWidth[i]
                    = pBUF.mrgfRegionTileWidth[i];

                mpUniformFormat[Pyg_BatchManager.miDrawIdx].mrgfRegionTileHeight[i]
                    = pBUF.mrgfRegionTileHeight[i];
            }
        }


        /// <summary>
        /// Same as RenderVerts_PiP, but for the main range; RenderQuads has already skipped it if
        /// nothing was added.
        /// </summary>
        protected override void RenderVerts()
        {
            if (this.miStartQuadIdx[Pyg_BatchManager.miDrawIdx] == -1)
                return;

            this.mpRefShaderProgram.SetUniformValues(mpUniformFormat[Pyg_BatchManager.miDrawIdx]);

            Pyg_Graphics.mpInstance.GContext.DrawArrays(mePrimativeType,
                                                        miStartQuadIdx[Pyg_BatchManager.miDrawIdx] * 6,
                                                        miQuadCount[Pyg_BatchManager.miDrawIdx] * 6);
            this.miStartQuadIdx[Pyg_BatchManager.miDrawIdx] = -1;
            this.miQuadCount[Pyg_BatchManager.miDrawIdx] = 0;
            this.miCurrentPrimativeCount[Pyg_BatchManager.miDrawIdx] = 0;
        }


        /// <summary>
        /// Besides the base cleanup, nulls the static vertex data and format that every batch
        /// shares, not only this batch's uniforms.
        /// </summary>
        private void Dispose()
        {
            base.Dispose();
            mpSharedVertexData = null;
            mpSharedVertexFormat = null;
            mpUniformFormat = null;
        }
    }
}
