/*
 * Defines the conditions that mission events test: each subclass tags itself with a ConditionTypes
 * value in its constructor and answers CheckCondition() from live game state. Time checks read
 * CMissionEventManager.mfStageCount, zone checks scan the unit list that CUtil.mpKindListLookup
 * holds for a unit kind, zoom checks compare the arena camera's view rectangle with its minimum
 * size or its bounds, and flag checks look up a named bool through CMissionEventManager.GetBool.
 * Parameters live in public fields, which must be set before the first check. CMissionEvent
 * combines a list of these and fires its handler when all of them pass.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;
namespace PSM_Dorrevex
{
	/// <summary>
	/// Kinds of condition; each CEventCondition subclass stores one of these in mEnumConditionType
	/// when it is constructed.
	/// </summary>
	public enum ConditionTypes
	{
		NONE,
		
		TimeRange,
		UnitTypeInZone,		// あるタイプのユニットがエリア内に存在
		UnitTypeNotInZone,
		
		AlwaysTrue,
		
		ZoomIn,
		BoolIsFalse,
		BoolIsTrue,
	};
	
	public enum FukidashiAlign
	{
		Left,
		Centered,
	};
	
    // CEventCondition abstract class
    public abstract class CEventCondition
    {
        #region Attributes
        /// <summary>
        /// Set by each subclass constructor, so code holding only the base type can tell which
        /// check it has.
        /// </summary>
        public ConditionTypes mEnumConditionType;
        #endregion
        #region Constructor/Destructor
        protected CEventCondition()
        {
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Evaluated against current game state on every call; no subclass keeps a result between
        /// calls except the unit list in the in-zone check.
        /// </summary>
        public abstract bool CheckCondition();
        #endregion
    }
    // CConditionTimeRange derived class
    public class CConditionTimeRange : CEventCondition
    {
        #region Attributes
        /// <summary>
        /// Both bounds are inclusive and are compared with CMissionEventManager.mfStageCount.
        /// </summary>
        public float mfStartFrame;
        public float mfLastFrame;
        #endregion
        #region Constructor/Destructor
        public CConditionTimeRange()
        {
            mEnumConditionType = ConditionTypes.TimeRange;
        }
        #endregion
        #region Public methods
        public override bool CheckCondition()
        {
            // With start 100 and last 200, a stage count of 100 or 200 passes while 200.5 fails;
            // if start exceeds last, the check never passes.
            if (CMissionEventManager.mfStageCount >= mfStartFrame && CMissionEventManager.mfStageCount <= mfLastFrame)
                return true;
            return false;
        }
        #endregion
    }
    // CConditionUnittypeInZone derived class
    public class CConditionUnittypeInZone : CEventCondition
    {
        #region Attributes
        /// <summary>
        /// Zone tested with Contains on each unit's position; miUnitKind selects which unit list
        /// from CUtil.mpKindListLookup is scanned.
        /// </summary>
        public Pyg_RectF mpZone;
        public int miUnitKind;
        /// <summary>
        /// Rebuilt on every check, so it holds only the units found inside during the last call; a
        /// handler that receives the condition list can read it.
        /// </summary>
        public List<CUnitBase> mpListUnitsInZone;
        #endregion
        #region Constructor/Destructor
        public CConditionUnittypeInZone()
        {
            mpListUnitsInZone = new List<CUnitBase>();
            mEnumConditionType = ConditionTypes.UnitTypeInZone;
        }
        #endregion
        #region Public methods
        public override bool CheckCondition()
        {
            // Cleared first so units from an earlier check do not linger in the list.
            mpListUnitsInZone.Clear();
            CUnitList pUnitList = CUtil.mpKindListLookup[miUnitKind];
            foreach (CUnitBase pUnit in pUnitList.mpUnits)
            {
                if (mpZone.Contains(pUnit.mfPosX, pUnit.mfPosY))
                   mpListUnitsInZone.Add(pUnit);
            }
            // Passes when at least one unit of the kind stands in the zone; an empty unit list
            // gives false.
            if(mpListUnitsInZone.Count > 0)
                return true;
            return false;
        }
        #endregion
    }
    // CConditionUnittypeNotInZone derived class
    public class CConditionUnittypeNotInZone : CEventCondition
    {
        #region Attributes
        public Pyg_RectF mpZone;
        public int miUnitKind;
        #endregion
        #region Constructor/Destructor
        public CConditionUnittypeNotInZone()
        {
            mEnumConditionType = ConditionTypes.UnitTypeNotInZone;
        }
        #endregion
        #region Public methods
        public override bool CheckCondition()
        {
            CUnitList pUnitList = CUtil.mpKindListLookup[miUnitKind];
            // Stops at the first unit found inside; with no units of this kind at all, the check
            // passes.
            foreach (CUnitBase pUnit in pUnitList.mpUnits)
            {
                if (mpZone.Contains(pUnit.mfPosX, pUnit.mfPosY))
                   return false;
            }
            return true;
        }
        #endregion
    }
    // CConditionZoomedIn derived class
    public class CConditionZoomedIn : CEventCondition
    {
        public CConditionZoomedIn()
        {
            mEnumConditionType = ConditionTypes.ZoomIn;
        }
        public override bool CheckCondition()
        {
            Pyg_RectF viewRect;
            CMissionEventManager.mprefArenaCamera.GetViewRect(out viewRect);
            
            Vector2 minVec = CMissionEventManager.mprefArenaCamera.GetMinWidthHeight();
            // Either side under 1.8 times the camera's minimum passes: with a minimum width of
            // 100, a view 170 wide passes, while one 190 wide fails unless the height test passes.
            if (viewRect.Width < minVec.X * 1.8f || viewRect.Height < minVec.Y * 1.8f)
                return true;
            return false;
        }
    }
    // CConditionZoomedOut derived class
    public class CConditionZoomedOut : CEventCondition
    {
        public CConditionZoomedOut()
        {
            mEnumConditionType = ConditionTypes.ZoomIn;
        }
        public override bool CheckCondition()
        {
            Pyg_RectF viewRect;
            Pyg_RectF viewBounds;
            CMissionEventManager.mprefArenaCamera.GetViewRect(out viewRect);
            CMissionEventManager.mprefArenaCamera.GetViewBounds(out viewBounds);

            Vector2 minVec = CMissionEventManager.mprefArenaCamera.GetMinWidthHeight();
            // Either side over 85% of the view bounds passes: with bounds 1000 wide, a view 900
            // wide passes, while one 800 wide fails unless the height test passes.
            if (viewRect.Width > viewBounds.Width * 0.85f || viewRect.Height > viewBounds.Height * 0.85f)
                return true;
            return false;
        }
    }
    // CConditionAlwaysTrue derived class
    public class CConditionAlwaysTrue : CEventCondition
    {
        public CConditionAlwaysTrue()
        {
            mEnumConditionType = ConditionTypes.AlwaysTrue;
        }
        public override bool CheckCondition()
        {
            return true;
        }
    }
    // CConditionBoolIsTrue derived class
    public class CConditionBoolIsTrue : CEventCondition
    {
        public string mstrVarName;
        public CConditionBoolIsTrue()
        {
            mEnumConditionType = ConditionTypes.BoolIsTrue;
            mstrVarName = "";
        }
        public override bool CheckCondition()
        {
            // The flag is looked up by name on each call rather than cached in this object.
            bool bBoolValue = CMissionEventManager.GetBool(mstrVarName);
            if (bBoolValue)
                return true;
            return false;
        }
    }
    // CConditionBoolIsFalse derived class
    public class CConditionBoolIsFalse : CEventCondition
    {
        public string mstrVarName;
        public CConditionBoolIsFalse()
        {
            mEnumConditionType = ConditionTypes.BoolIsFalse;
            mstrVarName = "";
        }
        public override bool CheckCondition()
        {
            bool bBoolValue = CMissionEventManager.GetBool(mstrVarName);
            // Passes whenever the named flag reads false.
            if (!bBoolValue)
                return true;
            return false;
        }
    }
}
