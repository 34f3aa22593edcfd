using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace PSM_Pygmy_Lib
{
    /// <summary>
    /// SetUniformValues takes this type, and each shader casts it to the concrete format it reads.
    /// </summary>
    public abstract class Pyg_UniformFormat_Base
    {
        protected Pyg_UniformFormat_Base()
        {
        }
    }

    //Most Basic Format of Uniforms.. just WVP Matrix
    public class Pyg_UniformFormat_M4: Pyg_UniformFormat_Base
    {
        /// <summary>
        /// This is a field rather than a property so it can be passed by ref to SetUniformValue.
        /// </summary>
        public Matrix4 mpm4WVP;
       
        public Pyg_UniformFormat_M4()
        {
            mpm4WVP = new Matrix4();
        }
    }

    //WVP + Blending Channels (2 Extra Floats)
    public class Pyg_UniformFormat_M4FF : Pyg_UniformFormat_Base
    {
        public Matrix4 mpm4WVP;
        public float mfUniform1;
        public float mfUniform2;
   
        public Pyg_UniformFormat_M4FF()
        {
            mpm4WVP = new Matrix4();
            mfUniform1 = mfUniform2 = 0.0f;
        }
    }

    //WVP + Region Top Left, Tile Width and Tile Height per Region
    public class Pyg_UniformFormat_M4F8F4F4 : Pyg_UniformFormat_Base
    {
        public Matrix4 mpm4WVP;
        public Vector2 [] mrgfRegionTopLeft;
        public float [] mrgfRegionTileWidth;
        public float [] mrgfRegionTileHeight;
     
        public Pyg_UniformFormat_M4F8F4F4()
        {
            mpm4WVP = new Matrix4();

            //max 4 per batch
            mrgfRegionTopLeft = new Vector2[4];
            mrgfRegionTileWidth = new float[4];
            mrgfRegionTileHeight = new float[4];
      
        }
    }
}
