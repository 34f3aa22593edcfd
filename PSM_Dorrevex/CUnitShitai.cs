/*
 * Models the remains a dying unit leaves behind. The constructor copies the parent's position,
 * size, sprites and animation state. Once miAliveCount passes 300, Update scatters two batches of
 * CUnitYoubun items, then removes and destroys the remains; until then it only runs the common
 * update and culling.
 */
using System.Collections.Generic;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CUnitShitai : CUnitBase
	{
		public CUnitShitai(CUnitBase pParent)
		{
			miExistsFlag = 1;
			mfPosX = pParent.mfPosX;
			mfPosY = pParent.mfPosY;
			miAliveCount = 0;
			miAnimState = pParent.miAnimState;
			
			miDestWidth = pParent.miDestWidth;
			miDestHeight = pParent.miDestHeight;
			
			// miUnitKind becomes SHITAI, while miUnitKind2 keeps the parent's kind.
			miUnitKind = CDefines.SHITAI;
			miUnitKind2 = pParent.miUnitKind;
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
				// The first batch builds items with false as the first constructor argument, and
				// miYouBunS_DropAmt sets the count. A count of zero or less creates no items.
				int iNumFutsuItemsToProduce = CharPara.mpParams[miUnitID].miYouBunS_DropAmt;
				for(int i = 0; i<iNumFutsuItemsToProduce; i++)
				{
					float fThisItemX;
					float fThisItemY;
					
					// A single item lands exactly on the remains. With two or more, each item is
					// offset by Rand%20-10 on each axis, which is -10..9 when Rand is
					// non-negative.
					if (iNumFutsuItemsToProduce==1)
					{
						fThisItemX = mfPosX;
						fThisItemY = mfPosY;					
					}
					else 
					{
						fThisItemX = mfPosX+(CUtil.Rand%20-10);
						fThisItemY = mfPosY+(CUtil.Rand%20-10);
					}
					
					CUnitYoubun pMyFutsuItem = new CUnitYoubun(false, fThisItemX, fThisItemY);
					CUtil.mpYoubunListRef.Add(pMyFutsuItem);
				}
				
				// The second batch uses the count in miYouBunN_DropAmt and is otherwise the same,
				// except the items are built with true.
				iNumFutsuItemsToProduce = CharPara.mpParams[miUnitID].miYouBunN_DropAmt;
				for(int i = 0; i<iNumFutsuItemsToProduce; i++)
				{
					float fThisItemX;
					float fThisItemY;
					
					if (iNumFutsuItemsToProduce==1)
					{
						fThisItemX = mfPosX;
						fThisItemY = mfPosY;					
					}
					else 
					{
						fThisItemX = mfPosX+(CUtil.Rand%20-10);
						fThisItemY = mfPosY+(CUtil.Rand%20-10);
					}
					
					CUnitYoubun pMyFutsuItem = new CUnitYoubun(true, fThisItemX, fThisItemY);
					CUtil.mpYoubunListRef.Add(pMyFutsuItem);
				}

				// The remains leave their kind list before Destroy, and the return keeps
				// UpdateCommon from running on a destroyed unit.
				CUtil.mpKindListLookup[miUnitKind].Remove(this);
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
