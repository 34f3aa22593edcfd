/*
 * Abstract batch base for quads. Init clamps the vertex budget and builds a shared index list that
 * splits each four-vertex quad into two triangles. Create then attaches the shader, texture and
 * texture ID. Derived classes must finish Init, and set mbInitFinished, before Create is called.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
    public abstract class Pyg_QuadBatch : Pyg_BatchBase
    {
		protected int miIndexCount;

        public abstract void AddQuad(params float[][] rgrgVertexData);

        public Pyg_QuadBatch()
            : base()
        {
        }

        #region Derived Batch Class Methods
        public override void Init(
            int maxVertices,
            bool bMultiThreaded)
        {
            // A false argument leaves the flag unchanged rather than clearing it.
            if (bMultiThreaded)
                mbMultiThreadEnabled = true;

            mpRefShaderProgram = null;
            mpRefTexture = null;

            // Requests above MAX_VERTICES are capped: 10000 becomes 8000. That keeps every index
            // below 8000, so it fits in a ushort.
            if (maxVertices > MAX_VERTICES)
                miMaxVertCount = (int)MAX_VERTICES;
            else
                miMaxVertCount = maxVertices;

            // Integer division drops any partial quad. With 8000 vertices this gives 2000 quads
            // and 12000 indices.
            int iMaxQuads = miMaxVertCount / 4; // 4 verts per quad.
            int iNumQuadVerts = 4;
            int iNumNewQuadIndices = 6;
            miIndexCount = iMaxQuads * iNumNewQuadIndices;
            mrgshIndices = new ushort[miIndexCount];
            for (int i = 0; i < iMaxQuads; i++)
            {
                // Quad i uses triangles (0,1,3) and (1,2,3) offset by 4*i. For i = 2 the indices
                // are 8,9,11,9,10,11.
                mrgshIndices[iNumNewQuadIndices * i] = (ushort)(iNumQuadVerts * i);
                mrgshIndices[iNumNewQuadIndices * i + 1] = (ushort)(iNumQuadVerts * i + 1);
                mrgshIndices[iNumNewQuadIndices * i + 2] = (ushort)(iNumQuadVerts * i + 3);
                mrgshIndices[iNumNewQuadIndices * i + 3] = (ushort)(iNumQuadVerts * i + 1);
                mrgshIndices[iNumNewQuadIndices * i + 4] = (ushort)(iNumQuadVerts * i + 2);
                mrgshIndices[iNumNewQuadIndices * i + 5] = (ushort)(iNumQuadVerts * i + 3);
            }
        }

        /// <summary>
        /// This is the ONLY function that should be from calling outside the derived class and not the manager.
        /// </summary>
        public override void Create(
            Pyg_ShaderBase pShader,
            Texture2D pTex,
			int texID)
        {
            // mbInitFinished is set only by a derived Init, after its own allocations.
            if (!mbInitFinished)
                throw new BatchException("You must call Init() before Create()!");

            mpRefShaderProgram = pShader;
            mpRefTexture = pTex;
            miTexID = texID;
        }
        #endregion    
    }
}
