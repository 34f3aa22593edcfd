/*
 * Sets up a shader for the position/texture/colour vertex layout. Create loads the program, binds
 * up to three named attributes at the indices the program reports, and binds uniform 0 to
 * "WorldViewProj". For each draw, SetUniformValues uploads the matrix from an M4 uniform block and
 * SetFlags turns on standard alpha blending on the shared graphics context.
 */
using System;

namespace PSM_Pygmy_Lib
{
    public class Pyg_ShaderMask : Pyg_ShaderBase
    {      
        /// <summary>
        /// Decides which attributes Create binds; a component whose format is None is skipped even
        /// if a name is given.
        /// </summary>
        private Pyg_VertexFormat_PTC_424 mpVertexFormat;

        //Attributes
        private int miAttrIdxPos;
        private int miAttrIdxTex;
        private int miAttrIdxColor;

        public int AttributeIndexPosition
        {
            get { return miAttrIdxPos; }
        }

        public int AttributeIndexTex
        {
            get { return miAttrIdxTex; }
        }

        public int AttributeIndexColor
        {
            get { return miAttrIdxColor; }
        }

        /// <summary>
        /// -1 marks an attribute that Create has not bound, and it stays -1 when its name is empty
        /// or null.
        /// </summary>
        public Pyg_ShaderMask()
        {
            //unset values
            miAttrIdxPos = -1;
            miAttrIdxTex = -1;
            miAttrIdxColor = -1;
        }

        /// <summary>
        /// Requires at least three attribute names (position, texture, colour); a null name is
        /// treated as empty and that attribute is left unbound.
        /// </summary>
        public override void Create(string filePath, params string[] rgstrAttributeList)
        {
            //Match Proper Vertex Format for Shader
            mpVertexFormat = Pyg_Graphics.Common_VertForm_PTC_424;

            //Attribute Name Arguments
            string strPos = rgstrAttributeList[0];
            string strTex = rgstrAttributeList[1];
            string strColor = rgstrAttributeList[2];
   
            //loads the shader program file
            LoadShaderFile(filePath);

            if(strPos == null)
            {
                strPos = "";
            }
            if( strTex == null)
            {
                strTex = "";
            }
            if( strColor == null)
            {
                strColor = "";
            }
            //Position
            if (strPos.Length > 0 && 
                (mpVertexFormat.mePosFormat != Sce.PlayStation.Core.Graphics.VertexFormat.None))
            {
                // The index comes from the loaded program and is then bound back to the same name.
                miAttrIdxPos = mpShaderProgram.FindAttribute(strPos);
                mpShaderProgram.SetAttributeBinding(miAttrIdxPos, strPos);
            }

            //Texture
            if (strTex.Length > 0 &&
                (mpVertexFormat.meTexFormat != Sce.PlayStation.Core.Graphics.VertexFormat.None))
            {
                miAttrIdxTex = mpShaderProgram.FindAttribute(strTex);
                mpShaderProgram.SetAttributeBinding(miAttrIdxTex, strTex);
            }

            //Color
            if (strColor.Length > 0 &&
                (mpVertexFormat.meColorFormat != Sce.PlayStation.Core.Graphics.VertexFormat.None))
            {
                miAttrIdxColor = mpShaderProgram.FindAttribute(strColor);
                mpShaderProgram.SetAttributeBinding(miAttrIdxColor, strColor);
            }

            //set uniform bindings
            SetBindings();
        }

        public override void SetBindings()
        {
            mpShaderProgram.SetUniformBinding(0, "WorldViewProj");
        }

        public override void SetUniformValues(Pyg_UniformFormat_Base pUFBase)
        {
            // The cast throws if any uniform format other than Pyg_UniformFormat_M4 is passed.
            Pyg_UniformFormat_M4 pUF = (Pyg_UniformFormat_M4)pUFBase;

            mpShaderProgram.SetUniformValue(0, ref pUF.mpm4WVP);
        }

        public override void SetFlags()
        {
            Sce.PlayStation.Core.Graphics.GraphicsContext pGContext = Pyg_Graphics.mpInstance.GContext;

            pGContext.Enable(Sce.PlayStation.Core.Graphics.EnableMode.Blend);
            // Output = source × source alpha + destination × (1 − source alpha).
            pGContext.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add, Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha, Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
        }

        /// <summary>
        /// Declared with new, so it hides the base method: a call through a base-typed reference
        /// runs only the base Dispose and leaves mpVertexFormat set.
        /// </summary>
        public new void Dispose()
        {
            //call the parent class
            base.Dispose();

            mpVertexFormat = null;
        }
    }
}
