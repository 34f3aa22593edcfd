using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
	[CLSCompliant(true)]
    public class Pyg_ShaderManager: IDisposable
    {
        //Provides resource storage for our shaders so not every Pyg_Sprite has to manage all of it's own shaders
        //Also saves time considering we likely only have a few shaders, but dozens of sprites
        private Dictionary<string, Pyg_ShaderBase> mpShaderList;

        public Pyg_ShaderManager()
        {
            //Begin construction of our shader dictionary.
            mpShaderList = new Dictionary<string, Pyg_ShaderBase>();
        }

        public void Init()
        {
            //Create utility shaders
            //The remaining string arguments of Pyg_ShaderBase.Create() are the vertex attribute names used by the shader

            //Pyg_ShaderBasic
            Pyg_ShaderBase pSB = new Pyg_ShaderBasic();
            pSB.Create("PSM_Pygmy_Lib.shaders.PygShaderBasic.cgx", "a_Position", "a_TexCoord", "a_Color");
            // Entries are keyed by the short file name without the namespace prefix, so GetShader
            // must be given that short name. Calling Init twice throws, because Dictionary.Add
            // rejects a duplicate key.
            mpShaderList.Add("PygShaderBasic.cgx", pSB);

            //Pyg_ShaderAlphaStencil
            pSB = new Pyg_ShaderAlphaStencil();
            pSB.Create("PSM_Pygmy_Lib.shaders.PygShaderAlphaStencil.cgx", "a_Position", "a_TexCoord", "a_Color");
            mpShaderList.Add("PygShaderAlphaStencil.cgx", pSB);

			//Pyg_ShaderTileSprite
            pSB = new Pyg_ShaderTileSprite();
            pSB.Create("PSM_Pygmy_Lib.shaders.PygShaderTileSprite.cgx", "a_Position", "a_TexCoord", "a_Color", "a_ModelPos", "a_Data");
            mpShaderList.Add("PygShaderTileSprite.cgx", pSB);


            pSB = new Pyg_ShaderMask();
            pSB.Create("PSM_Pygmy_Lib.shaders.PygShaderMask.cgx", "a_Position", "a_TexCoord", "a_Color");
            mpShaderList.Add("PygShaderMask.cgx", pSB);
        }

        //Retrieve a Pyg_Shader to set for a Sprite that utilizes this specialized shader system to execute.
        //Note that the shader must have been created by the ShaderManager prior to calling this.
        public Pyg_ShaderBase GetShader(String fileName)
        {
            // Throws KeyNotFoundException for a name Init did not register, and
            // NullReferenceException once Dispose has run.
            return mpShaderList[fileName];
        }


        public void Dispose()
        {
          
            // The null check makes a second Dispose do nothing.
            if (mpShaderList != null)
            {
                foreach (KeyValuePair<string, Pyg_ShaderBase> keyValuePairPsb in mpShaderList)
                {
                  	keyValuePairPsb.Value.Dispose();
                }
                mpShaderList.Clear();
                mpShaderList = null;
            }
        }
    }
}
