/*
 * Declares the data types for mission event triggers and for bubble alignment. Each condition
 * class is a plain record whose constructor sets mEnumConditionType. Handlers switch on that tag
 * to downcast an entry back to its class, so the tag and the class must agree. The classes only
 * carry settings, plus a list of matched units for the in-zone check.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;


namespace PSM_Dorrevex							//名前空間
{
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
		/// <summary>
		/// Left places a bubble beside a unit; Centered is used for fixed or screen-centred
		/// bubbles.
		/// </summary>
		Left,
		Centered,
	};
	
	// ================================================================
	/// <summary>
	/// イベント発生のトリガー条件（条件が重なったらイベント発生）
	/// </summary>
	[System.SerializableAttribute] 	
	public class CEventCondition
	{
		/// <summary>
		/// A plain CEventCondition keeps the default tag NONE, which no handler's switch case
		/// matches.
		/// </summary>
		public ConditionTypes mEnumConditionType;
		
	}
	
	/// <summary>
	/// 時間範囲指定
	/// </summary>
	/// <remarks>開始フレームと終了フレームを与えます</remarks>
	[System.SerializableAttribute] 
	public class CConditionTimeRange : CEventCondition
	{
		public float	mfStartFrame;
		public float	mfLastFrame;
		
		public CConditionTimeRange()
		{
			mEnumConditionType = ConditionTypes.TimeRange;
		}
	}
	
	/// <summary>
	/// ユニットの種類とエリアの指定
	/// </summary>
	[System.SerializableAttribute] 
	public class CConditionUnittypeInZone : CEventCondition
	{
		public int							miUnitKind;
		public Pyg_RectF			mpZone;
		/// <summary>
		/// Created empty in the constructor, so handlers can iterate it without a null check when
		/// they look for units to mark.
		/// </summary>
		public List<CUnitBase>		mpListUnitsInZone;
		
		public CConditionUnittypeInZone()
		{
			mEnumConditionType = ConditionTypes.UnitTypeInZone;
			mpListUnitsInZone = new List<CUnitBase>();
		}
	}
	
	/// <summary>
	/// ユニットの種類とエリアの指定
	/// </summary>
	[System.SerializableAttribute] 
	public class CConditionUnittypeNotInZone : CEventCondition
	{
		public int							miUnitKind;
		public Pyg_RectF			mpZone;
		
		public CConditionUnittypeNotInZone()
		{
			mEnumConditionType = ConditionTypes.UnitTypeNotInZone;
		}
	}
	
	[System.SerializableAttribute]
	public class CConditionAlwaysTrue : CEventCondition
	{
		public CConditionAlwaysTrue()
		{
			mEnumConditionType = ConditionTypes.AlwaysTrue;
		} 
	}
	
	[System.SerializableAttribute]
	public class CConditionZoomedIn : CEventCondition
	{
		public CConditionZoomedIn()
		{
			mEnumConditionType = ConditionTypes.ZoomIn;
		}
	}
	
	[System.SerializableAttribute]
	public class CConditionBoolIsFalse : CEventCondition
	{
		/// <summary>
		/// Names a bool in CMissionEventManager's store; stage 3 sets it to ZoomInFinish.
		/// </summary>
		public string		mstrVarName;
		
		public CConditionBoolIsFalse()
		{
			mEnumConditionType = ConditionTypes.BoolIsFalse;
		}
	}
	
	[System.SerializableAttribute]
	public class CConditionBoolIsTrue : CEventCondition
	{
		public string		mstrVarName;
		
		public CConditionBoolIsTrue()
		{
			mEnumConditionType = ConditionTypes.BoolIsTrue;
		}
	}
	
	
	
}
