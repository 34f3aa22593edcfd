namespace PSM_Dorrevex
{
	public class CUnitKare : CUnitBase
	{
		public CUnitKare(CUnitBase pParent)
		{
			miExistsFlag = 1;
			mfPosX = pParent.mfPosX;
			mfPosY = pParent.mfPosY;
			miAliveCount = 0;
			miAnimState = pParent.miAnimState;
			
			miDestWidth = pParent.miDestWidth;
			miDestHeight = pParent.miDestHeight;
			
			// Hana and NGK have already turned themselves into kind 50 and keep their own kind in miUnitKind2
			miUnitKind2 = (pParent.miUnitKind == CDefines.KARE) ? pParent.miUnitKind2 : pParent.miUnitKind;
			miUnitKind = CDefines.KARE;
			miUnitID = pParent.miUnitID;
			miUnitState_Count = 0;
			mpAnimState = pParent.mpAnimState;
			mpRefSprite = pParent.mpRefSprite;
			
			mfSize = pParent.mfSize;
		}
		
		public override void Update(float fTimeInterp)
		{
			if (miAliveCount>300)
			{
				// withered plants give back their nutrients: blue (S) then red (N)
				for(int iColor = 0; iColor<2; iColor++)
				{
					int iNumItemsToProduce = (iColor==0) ? CharPara.mpParams[miUnitID].miYouBunS_DropAmt : CharPara.mpParams[miUnitID].miYouBunN_DropAmt;
					for(int i = 0; i<iNumItemsToProduce; i++)
					{
						float fThisItemX = mfPosX;
						float fThisItemY = mfPosY;
						
						if (iNumItemsToProduce>1)
						{
							fThisItemX += CUtil.Rand%20-10;
							fThisItemY += CUtil.Rand%20-10;
						}
						
						CUnitYoubun pMyItem = new CUnitYoubun(iColor==1, fThisItemX, fThisItemY);
						CUtil.mpYoubunListRef.Add(pMyItem);
					}
				}
				
				miExistsFlag = 0;
				CUtil.mpKareListRef.Remove(this);
				Destroy();
				return;
			}
			
			UpdateCommon(fTimeInterp);
			CullQuad();
		}
		
		public override void UpdateAnimation(float fTimeInterp)
		{
			mpAnimState.Update(fTimeInterp);
		}
	}
}
