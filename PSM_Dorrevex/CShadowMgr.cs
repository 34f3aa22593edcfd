/*
 * Collects shadow requests each frame and turns them into sprite quads drawn from one shared tile
 * sprite, with optional copies for the picture-in-picture view. Callers queue shadows with
 * AddShadow, then Update reserves batch space for each queued shadow, then AddAllShadowQuads emits
 * quads only for shadows whose reservation succeeded. The list is emptied after emitting, so each
 * shadow must be re-added every frame.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CShadowItem
    {
        /// <summary>
        /// Position is the shadow's center: Update places the bound rect's corner half the width
        /// and height away from it.
        /// </summary>
        public float            mfPosX;
        public float            mfPosY; 
        public float            mfDestWidth;
        public float            mfDestHeight;

        public Vector2          mpv2CenterOffset;

        public bool             mbDrawInPiP;

        /// <summary>
        /// Set by Update from the batch's quad reservation; AddAllShadowQuads adds the quad only
        /// when this is true.
        /// </summary>
        public bool             mbAddQuadOkay;          
        public bool             mbAddQuadOkay_PiP;
    }


	public class CShadowMgr
	{




        private List<CShadowItem>   mpListShadows;

        private Pyg_TileSprite      mpRefSprite;




        //----- Methods -----

	    public void Init()
        {
            mpListShadows   = new List<CShadowItem>();
            
            mpRefSprite     = Pyg_Graphics.SpriteMgr.GetTileSprite( "kage.png" );
	    }




        public void AddAllShadowQuads()
        {
            float       pfScale;
            int         iStartVertexCount_Main;
            int         iCurVertexCount_PiP;
            int         iDestVertexCount_PiP;

            foreach( CShadowItem it in mpListShadows )
            {
                if( it.mbAddQuadOkay )
                {
                    // Scale is the destination width over 256, so a 128-wide shadow is drawn at
                    // 0.5.
                    pfScale = it.mfDestWidth / 256f;
                    
                    mpRefSprite.AddQuad
                    ( 
                        it.mfPosX,
                        it.mfPosY,
                        (int)it.mfDestWidth,
                        (int)it.mfDestHeight,
                        pfScale,
                        0f,
                        0,
                        0,
                        0,
                        false,
                        it.mpv2CenterOffset,
                        0.79f,
                        0.5f 
                    );



	                // PiP copies need both the culling hit and a successful PiP reservation from
	                // Update.
	                if( it.mbDrawInPiP && it.mbAddQuadOkay_PiP )
	                {
		                iCurVertexCount_PiP   = mpRefSprite.mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx];
		                // Shifting left by two gives four vertices per quad, so a start index of
		                // 10 with a count of 3 gives (10+2)<<2 = 48.
		                iStartVertexCount_Main = (mpRefSprite.mpBatch.GetPrimativeStartIndex() + (iCurVertexCount_PiP-1))<<2;
		
		                iDestVertexCount_PiP  =(mpRefSprite.mpBatch.GetPrimativeStartIndex_PiP() + mpRefSprite.mpBatch.miCurrentPrimativeCount_PiP[Pyg_BatchManager.miQueueIdx]) <<2; 


	                    // Copies the main batch vertices at the last counted primitive into the
	                    // next free PiP slot, then counts that slot.
	                    PSM_Dorrevex.CPiPFeature.CloneVertexData( iStartVertexCount_Main, iDestVertexCount_PiP );	

		                mpRefSprite.mpBatch.miCurrentPrimativeCount_PiP[Pyg_BatchManager.miQueueIdx]++; 
	                }
                }
            }

            mpListShadows.Clear();

        }




	    public void AddShadow
        ( 
            float       posX,
            float       posY,
            int         destWidth,
            int         destHeight,
            Vector2     pCenterOffset
        )
	    {
            // A fresh item per call means the PiP flags start false each frame.
            CShadowItem     pShadowChar     = new CShadowItem();

		    pShadowChar.mfPosX               = posX;
            pShadowChar.mfPosY               = posY;
		    pShadowChar.mfDestWidth          = destWidth;
		    pShadowChar.mfDestHeight         = destHeight;

            pShadowChar.mpv2CenterOffset     = pCenterOffset;

            mpListShadows.Add( pShadowChar );


	    }


        public void Update()
        {
            foreach( CShadowItem it in mpListShadows )
            {
                // The main quad is reserved for every shadow, before any PiP check.
                it.mbAddQuadOkay  = mpRefSprite.mpBatch.IncreaseQuadCount();

                if( CPiPFeature.mbShowPip && it.mbAddQuadOkay )

                {
                    
                    Pyg_RectF   rectBound  = new Pyg_RectF
                    (
                        it.mfPosX - (it.mfDestWidth  * 0.5f),
                        it.mfPosY - (it.mfDestHeight * 0.5f),
                        new Vector2( it.mfDestWidth, it.mfDestHeight )
                    );



                    // Only shadows whose bounds overlap the shared culling rect take PiP space.
                    if( CUtil.mpCullingRect.InteresectsRect( rectBound ) )
                    {                

	                    it.mbDrawInPiP 		= true;
	                    it.mbAddQuadOkay_PiP  = mpRefSprite.mpBatch.IncreaseQuadCount_PiP();
                    }
                }
            }

        }

	}
}
