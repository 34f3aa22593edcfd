/*
 * Draws the arena background as one quad per frame and, when picture-in-picture is on, copies that
 * quad's vertices into the PiP part of the same batch. Update must run first each frame, because
 * it reserves the quad slots and stores whether each reservation succeeded; AddBGQuads then reads
 * those flags.
 */
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
  public class CArena
  {
    private Pyg_TileSprite mpArenaBG;
    private bool mbAddQuadOkay;
    private bool mbAddQuadOkay_PiP;

    public void Update()
    {
      mbAddQuadOkay = mpArenaBG.mpBatch.IncreaseQuadCount();

      if (CPiPFeature.mbShowPip && mbAddQuadOkay)
      {
        mbAddQuadOkay_PiP = mpArenaBG.mpBatch.IncreaseQuadCount_PiP();
      }
    }
    public void AddBGQuads()
    {
      if (!mbAddQuadOkay)
      {
        return;
      }

      mpArenaBG.AddQuad(CUtil.mpArenaRect.MidPointX, CUtil.mpArenaRect.MidPointY, 800, 600, 1.0f, 0.0f, 0, 0, 0, false, CUtil.mpv2Center, 0.95f, 0.5f);

      if (CPiPFeature.mbShowPip && mbAddQuadOkay_PiP)
      {
        int primCount = mpArenaBG.mpBatch.miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ];
        int primStart = mpArenaBG.mpBatch.GetPrimativeStartIndex();
        // Index of the quad just added, which is the last of this frame's primitives. Four
        // vertices per quad turn it into a vertex offset: start 10 and count 3 copy from vertex
        // 48.
        int primAdded = primStart + (primCount - 1);

        int primStart_PiP = mpArenaBG.mpBatch.GetPrimativeStartIndex_PiP();
        int currCount_PiP = mpArenaBG.mpBatch.miCurrentPrimativeCount_PiP[ Pyg_BatchManager.miQueueIdx ];

        CPiPFeature.CloneVertexData(primAdded * 4, (primStart_PiP + currCount_PiP) * 4);

        // Counts the copied quad so the next PiP copy lands after it.
        mpArenaBG.mpBatch.miCurrentPrimativeCount_PiP[ Pyg_BatchManager.miQueueIdx ]++;
      }
    }

    public void Render()
    {

    }

    public void InitSprite(string texName)
    {
      //load the texture
      string fxName = "PygShaderTileSprite.cgx";

      mpArenaBG = new Pyg_TileSprite();
      mpArenaBG.Create(texName, fxName, 1);
      mpArenaBG.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), 800, 600, 1);
      Pyg_Graphics.mpInstance.mpSpriteMgr.Add(texName, mpArenaBG);
    }


  }
}
