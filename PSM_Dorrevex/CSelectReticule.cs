/*
 * Draws a reticule quad over the selected unit, and copies it into the picture-in-picture region
 * when PiP is shown. Update reserves batch slots and records whether each succeeded; AddQuads then
 * draws only if that frame's reservation worked. mpCurSelection drives both: with no selection,
 * nothing is reserved or drawn.
 */
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;

namespace PSM_Dorrevex
{
  public class CSelectReticule
  {
    private Pyg_TileSprite mpReticule;

    public Pyg_RectF mpQuadRect;
    public Pyg_RectF mpSelectCollisionBox;
    public CUnitBase mpCurSelection;

    public bool mbDidDamageOnRelease;

    private bool mbAddQuadOkay;
    private bool mbAddQuadOkay_PiP;

    public void Update()
    {
      if (mpCurSelection != null)
      {
        // Both reservations happen only while PiP is shown, so with PiP off the reticule is never
        // reserved or drawn.
        if (CPiPFeature.mbShowPip)
        {
          mbAddQuadOkay = mpReticule.mpBatch.IncreaseQuadCount();

          if (mbAddQuadOkay)
          {
            mbAddQuadOkay_PiP = mpReticule.mpBatch.IncreaseQuadCount_PiP();
          }
        }
      }
    }

    public void AddQuads()
    {
      if (mpCurSelection != null && mbAddQuadOkay && CPiPFeature.mbShowPip)
      {
        mpReticule.AddQuad(mpCurSelection.mfPosX, mpCurSelection.mfPosY, mpCurSelection.miDestWidth, mpCurSelection.miDestHeight, 1.0f, 0.0f, 0, 1, 0, false, CUtil.mpv2Center, 0.2f, 0.5f);

        if (mbAddQuadOkay_PiP)
        {
          int primCount = mpReticule.mpBatch.miCurrentPrimativeCount[ Pyg_BatchManager.miQueueIdx ];
          int primStart = mpReticule.mpBatch.GetPrimativeStartIndex();
          // Last primitive added this frame; times four vertices gives the copy source.
          int primAdded = primStart + (primCount - 1);

          int primStart_PiP = mpReticule.mpBatch.GetPrimativeStartIndex_PiP();
          int currCount_PiP = mpReticule.mpBatch.miCurrentPrimativeCount_PiP[ Pyg_BatchManager.miQueueIdx ];

          CPiPFeature.CloneVertexData(primAdded * 4, (primStart_PiP + currCount_PiP) * 4);

          mpReticule.mpBatch.miCurrentPrimativeCount_PiP[ Pyg_BatchManager.miQueueIdx ]++;
        }
      }
    }

    public void InitReticule()
    {
      // Fetches an existing sprite rather than creating one, so effe.png must already be
      // registered with the sprite manager.
      mpReticule = Pyg_Graphics.SpriteMgr.GetTileSprite("effe.png");
      mpSelectCollisionBox = new Pyg_RectF(0, 0, 64, 64);
    }
  }
}
