/*
 * Abstract scene base that supplies shared image folder paths, an orthographic camera and the view
 * and projection matrices set on the shared graphics instance. InitMatrices builds its projection
 * from mpCamera, so InitCamera must run first. Subclasses implement UnloadTextures.
 */
using System;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;

namespace PSM_Dorrevex
{
    public abstract class CDorrevex_SceneBase : Pyg_Scene
    {
        //===== MEMBER FIELDS =====
        public const String IMAGE_PATH = "/Application/res/image/";
        public const String IMAGE_PATH_COMBINED = "/Application/res/image/Combined1/";

        //===== METHODS =====

        abstract protected void UnloadTextures();


        protected void InitCamera()
        {
            mpCamera = new Pyg_OrthoCamera();
        }


        protected void InitMatrices()
        {
            // View
            Vector3 eye = new Vector3(0.0f, (float)Pyg_Graphics.mpInstance.GContext.Screen.Height, 0.0f);
            Vector3 center = new Vector3(0.0f, (float)Pyg_Graphics.mpInstance.GContext.Screen.Height, 1.0f);
            // Eye and target both sit at x 0 and y equal to the screen height, so the view looks
            // along +Z; the -Y up vector makes screen Y grow downward.
            Vector3 up = new Vector3(0.0f, -1.0f, 0.0f);
            Matrix4 lView = Matrix4.LookAt(eye, center, up);
            Pyg_Graphics.mpInstance.SetViewMatrix(ref lView);

            // Projection
            Matrix4 lProjection = default(Matrix4);
            mpCamera.CalcOrthoPerspective(ref lProjection);
            Pyg_Graphics.mpInstance.SetProjectionMatrix(ref lProjection);
        }


        //===== RUNTIME =====
        //---------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected CDorrevex_SceneBase() 
        {
        }
    }
}
