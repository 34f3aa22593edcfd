/*
 * Wraps a list of units and runs the per-frame passes over it. Update refills CUnitBase's shared
 * friend list, then updates each unit from last to first. CullSpriteQuads, AddQuads and
 * AddQuads_PiP cull, emit and copy sprite quads in that order, with AddQuads recording each unit's
 * quad index for the PiP copy. The list also hit-tests zaps and the selection reticule, counts
 * units by kind, and unlocks species on Add.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	//*********************************************
	// CUnitList Class
	//*********************************************

	public class CUnitList
	{
		public List<CUnitBase> mpUnits;
		
		public CUnitList()
		{
			mpUnits = new List<CUnitBase>();
		}
		
		/// <summary>
		/// Calls Destroy on each unit, then sets mpUnits to null, so any later call on this list
		/// that touches mpUnits throws.
		/// </summary>
		public void Destroy()
		{
			if(mpUnits != null)
			{
				int nLen = mpUnits.Count;
				
				for(int i = 0; i < nLen; i++)
				{
					mpUnits[i].Destroy();
				}
				mpUnits.Clear();
				mpUnits = null;
			}
		}
		
		/// <summary>
		/// Tests each zap point against a 32×32 box around every unit. A hit raises the zap's
		/// mfTargetYVal, so among the units it hits the one with the greatest Y wins: hits at Y 100
		/// and 150 target the 150 unit in either order.
		/// </summary>
		public void CheckGodZaps(List<CGodZap> pZapList)
		{
			Pyg_RectF tempRect;
			
			float cullingMod = 16.0f;
			
			foreach( CUnitBase temp in mpUnits)
			{
				tempRect = new Pyg_RectF( temp.mfPosX - cullingMod, temp.mfPosY - cullingMod,
				  					temp.mfPosX + cullingMod, temp.mfPosY + cullingMod);

				for(int z = pZapList.Count - 1; z >=0; z--)
				{
					if(tempRect.Contains(pZapList[z].mpv2ZapPos) && temp.mfPosY > pZapList[z].mfTargetYVal)
					{
						pZapList[z].mbHit = true;
						pZapList[z].mfTargetYVal = temp.mfPosY;
						pZapList[z].mpTargetRef = temp;
					}


				}
			}
			
			
		}
		
		/// <summary>
		/// Keeps, among the units inside the box, the one closest to the box midpoint. An existing
		/// selection from an earlier call is only replaced by a closer unit.
		/// </summary>
		public void CheckSelected(CSelectReticule pReticule )
		{
			foreach( CUnitBase temp in mpUnits)
			{
				if(pReticule.mpSelectCollisionBox.Contains( temp.mfPosX, temp.mfPosY) )
				{
					// sloppy
					if(pReticule.mpCurSelection != null)
					{
						Vector2 tempReticulePos = new Vector2(pReticule.mpSelectCollisionBox.MidPointX, pReticule.mpSelectCollisionBox.MidPointY);
						Vector2 tempCurrentChoicePos = new Vector2(pReticule.mpCurSelection.mfPosX, pReticule.mpCurSelection.mfPosY);
						Vector2 tempNewChoicePos = new Vector2(temp.mfPosX, temp.mfPosY);
						float fDist1 = Vector2.Distance(ref tempCurrentChoicePos, ref tempReticulePos);
						float fDist2 = Vector2.Distance(ref tempNewChoicePos, ref tempReticulePos);

						if(fDist2 < fDist1)
						{
							pReticule.mpCurSelection = temp;
						}
					}
					else
					{
						pReticule.mpCurSelection = temp;
					}
				}
			}
		}
		
		public int CountKindOne(int iKind1)
		{
			int count = 0;
			
			foreach( CUnitBase temp in mpUnits)
			{
				if(temp.miUnitKind == iKind1)
				{
					count++;
				}
			}
			
			return count;
				
		}
		
		public int CountKindTwo(int iKind2)
		{
			int count = 0;
			
			foreach( CUnitBase temp in mpUnits)
			{
				if(temp.miUnitKind2 == iKind2)
				{
					count++;
				}
			}
			return count;
		}
		
		
		/// <summary>
		/// Kinds 30–44 (inclusive) mark their unit ID as unlocked when the ID is 0–49, or log a
		/// warning otherwise; the unit is added either way.
		/// </summary>
		public void Add(CUnitBase pUnit)
		{
			if(pUnit.miUnitKind >= 30 && pUnit.miUnitKind <= 44)
			{
				if(pUnit.miUnitID >= 0 && pUnit.miUnitID <= 49)
				{
					CSaveData.miUnlockedAshu[pUnit.miUnitID] = 1;
				}
				else
				{
					Console.WriteLine("!!!!WARNING! TRIED TO UNLOCK AN INVALID SPECIES!!!!");
				}
			}
			
			
			mpUnits.Add(pUnit);
		}
		
		public void Remove(CUnitBase pUnit)
		{
			mpUnits.Remove(pUnit);
		}
		
		public void AddQuads()
		{
			// AddAnimQuad has just raised the batch's count, so the new quad is at start + count −
			// 1; for example start 100 and count 5 give index 104. CullSpriteQuads should run
			// before this pass.
			for(int i = mpUnits.Count - 1; i >= 0; i--)
			{
				mpUnits[i].AddAnimQuad();
				
				int vCount = mpUnits[i].mpRefSprite[mpUnits[i].mpAnimState.mpCurAnim.miSpriteIndex].mpBatch.miCurrentPrimativeCount[Pyg_BatchManager.miQueueIdx];
				int pStart = mpUnits[i].mpRefSprite[mpUnits[i].mpAnimState.mpCurAnim.miSpriteIndex].mpBatch.GetPrimativeStartIndex();
				
				mpUnits[i].miQuadIndex = pStart + (vCount-1);
			}
		}

		public void UpdateAnimations(float fTimeInterp)
		{
			for(int i = mpUnits.Count - 1; i >= 0; i--)
			{
				mpUnits[i].UpdateAnimation(fTimeInterp);
			}
		}
		
		public void AddQuads_PiP()
		{
			for(int i = mpUnits.Count - 1; i >= 0; i--)
			{
				int pStart = mpUnits[i].mpRefSprite[mpUnits[i].mpAnimState.mpCurAnim.miSpriteIndex].mpBatch.GetPrimativeStartIndex_PiP();
				int vCount = mpUnits[i].mpRefSprite[mpUnits[i].mpAnimState.mpCurAnim.miSpriteIndex].mpBatch.miCurrentPrimativeCount_PiP[Pyg_BatchManager.miQueueIdx];
				
				// Each quad has four vertices, so the unit's vertices are copied to the next free
				// PiP slot and the PiP count is then bumped to claim it.
				CPiPFeature.CloneVertexData( mpUnits[i].miQuadIndex*4, (pStart+vCount) *4);
				
				mpUnits[i].mpRefSprite[mpUnits[i].mpAnimState.mpCurAnim.miSpriteIndex].mpBatch.miCurrentPrimativeCount_PiP[Pyg_BatchManager.miQueueIdx]++;
			}
		}
		
		public void CullSpriteQuads()
		{
			for(int i = mpUnits.Count - 1; i >= 0; i--)
			{
				mpUnits[i].CullQuad();
			}
		}
		
		public void Update(float fTimeInterp)
		{
			// The shared friend list then holds only this list's units, so friend scans during
			// these updates see no units from other lists.
			CUnitBase.mpListFriendsList.Clear();
			
			if(mpUnits.Count > 0)
			{
				CUnitBase.mpListFriendsList.AddRange( mpUnits);
			}
			
			
			
			// The loop runs backwards so that a unit removing itself during Update does not shift
			// units that have not yet been updated.
			for(int i = mpUnits.Count - 1; i >= 0; i--)
			{
				mpUnits[i].Update(fTimeInterp);
			}
		}
	}
}
