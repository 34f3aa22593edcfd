// C# CLoadingScreen
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex {
  /// <summary>
  /// Draws an animated loading indicator by cycling four frames cut from one texture, placed at
  /// screen width minus 200 and screen height minus 48. Init must run first: it loads the texture,
  /// builds and registers a quad batch, and prepares pixel and texture-relative rectangles for each
  /// frame. Each Update queues one quad for the current frame and steps to the next. Render draws
  /// the batch with the projection-view matrix, and Destroy releases the batch and texture.
  /// </summary>
  public class CLoadingScreen {

    /// <summary>
    /// Init sets frame widths of 148, 156, 164 and 174 pixels, and miCurFrame wraps back to 0 at
    /// this count.
    /// </summary>
    private const int NUM_LOADING_FRAMES = 4;

    private int miCurFrame; //each update, go through array from 0 to NUM_LOADING_FRAMES

    private PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424 mpLoadingBatch;

    private Texture2D mpTex;

    //since i need different widths and heights for each frame, top bottoms should be same for all, and 
    // lefts and rights for each of the 4 sizes i need
    private PSM_Pygmy_Lib.Pyg_RectF[] mpTexRects;
    /// <summary>
    /// Pixel-size copies of mpTexRects, used to size the on-screen quad so that it matches its
    /// slice of the texture.
    /// </summary>
    private PSM_Pygmy_Lib.Pyg_RectF[] mpOriginalTexRects;

    private PSM_Pygmy_Lib.Pyg_RectF mpPosRect;

    public bool mbInitFinished;

    public void Init() {
      PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/loading.png", PixelFormat.Rgba4444);

      mpLoadingBatch = new PSM_Pygmy_Lib.Pyg_QuadBatch_PTC_424();
      mpLoadingBatch.Init(4, true);

      Pyg_ShaderBase pShader = Pyg_Graphics.mpInstance.mpShaderMgr.GetShader("PygShaderBasic.cgx");
      int iTextureID = Pyg_Graphics.mpInstance.mpTextureMgr.GetTextureID("loading.png");
      mpTex = Pyg_Graphics.mpInstance.mpTextureMgr.GetTexture(iTextureID);

      mpLoadingBatch.Create(pShader, mpTex, iTextureID);

      Pyg_Graphics.BatchMgr.Add(mpLoadingBatch);

      miCurFrame = 0;
      mpTexRects = new Pyg_RectF[NUM_LOADING_FRAMES];
      mpOriginalTexRects = new Pyg_RectF[NUM_LOADING_FRAMES];
      // Every frame starts at the texture's left edge and spans its full height, so only the width
      // differs between frames.
      mpTexRects[0] = new Pyg_RectF(0f, 0f, new Vector2(148, mpTex.Height));
      mpTexRects[1] = new Pyg_RectF(0f, 0f, new Vector2(156f, mpTex.Height));
      mpTexRects[2] = new Pyg_RectF(0f, 0f, new Vector2(164f, mpTex.Height));
      mpTexRects[3] = new Pyg_RectF(0f, 0f, new Vector2(174f, mpTex.Height));

      for (int i = 0; i < NUM_LOADING_FRAMES; ++i) {
        // The copy is taken before the conversion so that the pixel sizes survive it.
        mpOriginalTexRects[i] = new Pyg_RectF(mpTexRects[i]);
        mpTexRects[i].ConvertPixelToRelative(mpTex.Width - 1f, mpTex.Height - 1f);
      }

      // The starting size is frame 0's pixel size, which is 148 wide by the texture height.
      mpPosRect = new Pyg_RectF(Pyg_Graphics.mpInstance.GContext.Screen.Width - 200f, Pyg_Graphics.mpInstance.GContext.Screen.Height - 48f, 
        new Vector2(mpOriginalTexRects[miCurFrame].Width, mpOriginalTexRects[miCurFrame].Height));

      mbInitFinished = true;
    }

    private void AddQuad() {
      float l = mpPosRect.Left;
      float r = mpPosRect.Right;
      float t = mpPosRect.Top;
      float b = mpPosRect.Bottom;

      float lt = mpTexRects[miCurFrame].Left;
      float tt = mpTexRects[miCurFrame].Top;
      float rt = mpTexRects[miCurFrame].Right;
      float bt = mpTexRects[miCurFrame].Bottom;

      // The frame advances only after both rectangles are read, so the texture coordinates and
      // size stay paired. For example, frame 3 draws 174 wide, then the index wraps to 0 and the
      // rectangle shrinks to 148 for the next call.
      miCurFrame++;
      if (miCurFrame >= NUM_LOADING_FRAMES) miCurFrame = 0;

      mpPosRect.Width  = mpOriginalTexRects[miCurFrame].Width;
      mpPosRect.Height = mpOriginalTexRects[miCurFrame].Height;

      float z = Pyg_Graphics.mpInstance.NearPlane;

      // Each vertex takes four floats, x, y, z and w, with w left at 1. The vertices are filled
      // top-left, top-right, bottom-right, bottom-left, matching the order of the texture
      // coordinates.
      float[] fPosCoords = {
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f,
        0f, 0f, 0f, 1f
      };

      fPosCoords[0] = l;
      fPosCoords[1] = t;
      fPosCoords[2] = z;

      fPosCoords[4] = r;
      fPosCoords[5] = t;
      fPosCoords[6] = z;

      fPosCoords[8] = r;
      fPosCoords[9] = b;
      fPosCoords[10] = z;

      fPosCoords[12] = l;
      fPosCoords[13] = b;
      fPosCoords[14] = z;

      //tex coords
      float[] fTexCoords = {
        lt, tt,
        rt, tt,
        rt, bt,
        lt, bt
      };

      //color
      float[] fColorCoords = {
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f
      };

      mpLoadingBatch.AddQuad(fPosCoords, fTexCoords, fColorCoords);
    }


    /// <summary>
    /// Each call moves the animation one frame, so its speed follows how often Update is called.
    /// </summary>
    public void Update() {
      AddQuad();
    }

    public void Render() {
      PSM_Pygmy_Lib.Pyg_UniformFormat_M4 uniform = new PSM_Pygmy_Lib.Pyg_UniformFormat_M4();
      uniform.mpm4WVP = PSM_Pygmy_Lib.Pyg_Graphics.mpInstance.mpm4PV; //not world, since we are setting verts to screen coords

      mpLoadingBatch.SetUniformData(uniform);
      mpLoadingBatch.RenderQuads();
    }

    /// <summary>
    /// Each release is guarded and its field is nulled, so a second call does nothing further.
    /// </summary>
    public void Destroy() {
      if (mpLoadingBatch != null) {
        Pyg_Graphics.BatchMgr.RemoveBatch(mpLoadingBatch);
        mpLoadingBatch = null;
      }

      if (mpTex != null) {
        PSM_Pygmy_Lib.Pyg_Graphics.TextureMgr.RemoveTexture("loading.png");
        mpTex = null;
      }
    }
  }
} //end namespace
