/*
 * Runs scripted hints for the challenge stages. A static manager holds the current stage's list of
 * CMissionEvent objects plus named bool and float variables, and CMissionEventData builds those
 * lists and supplies the handlers they fire. Init must run first because it creates the list and
 * both dictionaries. LoadEvents then swaps in a stage's event list, and CheckAllEvents asks each
 * event in turn to check its conditions and fire. Handlers read the conditions they receive, draw
 * cursors and speech bubbles through mrefHUD, and coordinate by writing variables such as
 * ZoomInFinish that other conditions and handlers read back.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;


namespace PSM_Dorrevex
{
	/// <summary>
	/// Handlers receive a list of conditions and downcast entries by mEnumConditionType to read
	/// fields such as mpListUnitsInZone.
	/// </summary>
	public delegate void MissionEvent_Handler( List<CEventCondition> pConditionList );
	
	public static class CMissionEventManager
	{
		/// <summary>
		/// The value 22 is both the bubble text size and, in the arena handlers, the x offset from
		/// the picked unit to its bubble.
		/// </summary>
		public const int		FUKI_TEXT_SIZE		 	= 22;
		public const int		FUKI_BIG_TEXT_SIZE 	= 44;
		
		// miStageLoaded（ステージ番号）
		public enum MissionStageStates
		{
			/// <summary>
			/// Values 1 and 2 line up with the stage numbers that LoadEvents switches on.
			/// </summary>
			MSTAGE_ZOKUICHALLENGE1	= 1,
			MSTAGE_ERAINCHALLENGE1	= 2,
		}
		
		// -------------------------------------------------- public
	
		public static float		mfStageCount			= 0f;		///<ステージごとのフレーム数をカウント。ステージ終了時に0に
		
		// -------------------------------------------------- private
		
		static CMissionEventData						mpEventData;
		/// <summary>
		/// These are the events that CheckAllEvents visits; LoadEvents replaces the list with the
		/// one a builder returns.
		/// </summary>
		static List<CMissionEvent>			mpListCurrentEvent;
		/// <summary>
		/// Init sets this to null, and every drawing handler uses it without a check, so it must be
		/// assigned before CheckAllEvents can fire such a handler.
		/// </summary>
		public static CHUD								mrefHUD;
		public static Pyg_OrthoCamera			mprefArenaCamera;
		public static int								miHack_HanaZapCount	= 0;
		public static int								miHack_TenZapCount = 0;
		/// <summary>
		/// LoadEvents stores any stage number here, including ones it has no events for.
		/// </summary>
		public static int								miStageLoaded		= 0;
		
		
		/// <summary>
		/// Named variables shared by handlers. Init replaces both dictionaries, but LoadEvents
		/// leaves them alone, so flags such as PlaySound1 survive a stage change until the next
		/// Init.
		/// </summary>
		static Dictionary<string,bool>		mpDictBoolVars;
		static Dictionary<string,float>		mpDictFloatVars;
		
		/// <summary>
		/// Must run before any other method here, because SetBool, GetBool, LoadEvents and
		/// CheckAllEvents all use the collections created below, which are null until the first
		/// call.
		/// </summary>
		public static void Init()
		{
			mpListCurrentEvent 	= new List<CMissionEvent>();
			mfStageCount				= 0f;
			mpEventData					= new CMissionEventData();
			mrefHUD							= null;
			
			mpDictBoolVars			= new Dictionary<string, bool>();
			mpDictFloatVars 		= new Dictionary<string, float>();
			
			miHack_HanaZapCount = 0;
			miHack_TenZapCount = 0;
			miStageLoaded		= 0;
		}
		
		/// <summary>
		/// Clears the current list, then replaces it with a fresh list from the matching builder.
		/// For any number other than 1, 2 or 3, the cleared list stays, so CheckAllEvents fires
		/// nothing.
		/// </summary>
		public static void LoadEvents( int miStageNum )
		{
			mpListCurrentEvent.Clear();
			miStageLoaded = miStageNum;
			
			switch( miStageNum )
			{
			case 1:
				mpListCurrentEvent = mpEventData.Stage1_CreateAllEvents();
				break;
		
			case 2:
				mpListCurrentEvent = mpEventData.Stage2_CreateAllEvents();
				break;
				
			case 3:
				mpListCurrentEvent = mpEventData.Stage3_CreateAllEvents();
				break;
			}

		}		
		
		/// <summary>
		/// Inserts or overwrites, so a name can be set any number of times.
		/// </summary>
		public static void SetBool( string strVarName, bool bValue )
		{
			if( mpDictBoolVars.ContainsKey( strVarName ) )
			{
				mpDictBoolVars[strVarName] = bValue;
				return;
			}
			
			mpDictBoolVars.Add( strVarName, bValue );
		}
		
		/// <summary>
		/// A name that was never set reads as false, the same as one set to false.
		/// </summary>
		public static bool GetBool( string strVarname )
		{
			if( mpDictBoolVars.ContainsKey( strVarname ) )
			{
				return mpDictBoolVars[strVarname];
			}
			
			return false;
		}
		
		public static void SetFloat( string strVarName, float fValue )
		{
			if( mpDictFloatVars.ContainsKey( strVarName ) )
			{
				mpDictFloatVars[strVarName] = fValue;
				return;
			}
			
			mpDictFloatVars.Add( strVarName, fValue );
		}
		
		/// <summary>
		/// Returns NaN for a name that was never set; handlers test float.IsNaN to spot their first
		/// call and start a counter at 0.
		/// </summary>
		public static float GetFloat( string strVarname )
		{
			if( mpDictFloatVars.ContainsKey( strVarname ) )
			{
				return mpDictFloatVars[strVarname];
			}
			
			return float.NaN;
		}
		
		/// <summary>
		/// Visits events in list order. This is a foreach over the list, so a handler that called
		/// LoadEvents during the loop would clear the list being enumerated, and the next step
		/// would throw.
		/// </summary>
		public static void CheckAllEvents()
		{
			foreach( CMissionEvent pEvent in mpListCurrentEvent )
			{
				pEvent.CheckAndFire();
			}
		}
	}
	
	
	/// <summary>
	/// Builds each stage's event list and holds the handlers those events call. The handlers are
	/// instance methods, so each registered delegate keeps a reference to the CMissionEventData
	/// that built it.
	/// </summary>
	public class CMissionEventData
	{
		public CMissionEventData()
		{
		}
		
		/// <summary>
		/// Stage 1 registers three events: a TAMAGO-in-arena check limited to frames 1 to 1020, an
		/// always-true event for the first hint bar, and a TEN-in-arena check for frames 1020 to
		/// 2700. The two time windows meet at frame 1020.
		/// </summary>
		public List<CMissionEvent> Stage1_CreateAllEvents()
		{
			CMissionEvent pHintEvent0								= new CMissionEvent();
			CConditionUnittypeInZone pHintEventCond0	= new CConditionUnittypeInZone();
			pHintEventCond0.miUnitKind = CDefines.TAMAGO;
			pHintEventCond0.mpZone = new Pyg_RectF( CUtil.mpArenaRect );

			CConditionTimeRange pHintEventCond1				= new CConditionTimeRange();
			pHintEventCond1.mfStartFrame							= 1f;
			pHintEventCond1.mfLastFrame 							= 1020f;
			
			pHintEvent0.RegisterCondition( pHintEventCond0 );
			pHintEvent0.RegisterCondition( pHintEventCond1 );
			pHintEvent0.RegisterEventHandler( Stage1_EventHandler1 );
		
			CMissionEvent pHintEvent1					= new CMissionEvent();
			CConditionAlwaysTrue pHintEventCond1_1 = new CConditionAlwaysTrue();
			pHintEvent1.RegisterCondition( pHintEventCond1_1 );
			pHintEvent1.RegisterEventHandler( Stage1_EventHandler2_ShowObiHint1 );
			
			CMissionEvent pHintEvent2					= new CMissionEvent();
			CConditionUnittypeInZone pHintEventCond2	= new CConditionUnittypeInZone();
			pHintEventCond2.miUnitKind = CDefines.TEN;
			pHintEventCond2.mpZone = new Pyg_RectF( CUtil.mpArenaRect );
			
			CConditionTimeRange pHintEventCond3		= new CConditionTimeRange();
			pHintEventCond3.mfStartFrame					= 1020f;
			pHintEventCond3.mfLastFrame						= 2700f;
			
			pHintEvent2.RegisterCondition( pHintEventCond2 );
			pHintEvent2.RegisterCondition( pHintEventCond3 );
			pHintEvent2.RegisterEventHandler( Stage1_EventHandler3 );
			
			System.Collections.Generic.List<CMissionEvent> pList = new System.Collections.Generic.List<CMissionEvent>();
			pList.Add( pHintEvent0 );
			pList.Add( pHintEvent1 );
			pList.Add( pHintEvent2 );
			return pList;
		}
		
		public void Stage1_EventHandler1( List<CEventCondition> pConditionList )
		{
			// Only the last UnitTypeInZone entry is kept. The handler needs one, since pUnitCond
			// is read below without a null check.
			CConditionUnittypeInZone pUnitCond = null;
			foreach( CEventCondition pCond in pConditionList )
			{
				switch( pCond.mEnumConditionType )
				{
				case ConditionTypes.UnitTypeInZone:
					pUnitCond = (CConditionUnittypeInZone) pCond;
					break;
					
				case ConditionTypes.TimeRange:
					CConditionTimeRange pRangeCond = (CConditionTimeRange)pCond;
					break;
				}
			}
				
			
			// Picks the unit with the largest mfPosY, keeping the earlier one on ties, while
			// putting a cursor on every unit. For units at y 40, 90 and 90, the first one at 90 is
			// picked. With an empty list pPickOne stays null, so the handler expects at least one
			// unit.
			CUnitBase pPickOne = null; 
			foreach( CUnitBase pUnit in pUnitCond.mpListUnitsInZone )
			{
				if( pPickOne == null )
				{
					pPickOne = pUnit;
				}
				
				if( pUnit.mfPosY > pPickOne.mfPosY )
				{
					pPickOne = pUnit;
				}
				
				CMissionEventManager.mrefHUD.AddMouseCursor( pUnit.mfPosX, pUnit.mfPosY );
			}
			
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_1 );
			// The bubble sits FUKI_TEXT_SIZE to the right of and 2 below the picked unit, so a
			// unit at (100, 50) gives a bubble at (122, 52).
			CMissionEventManager.mrefHUD.AddFukidashiToArena( pPickOne.mfPosX + CMissionEventManager.FUKI_TEXT_SIZE, pPickOne.mfPosY + 2f, strFukidashi, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Left ); 
		}
		
		public void Stage1_EventHandler2_ShowObiHint1( List<CEventCondition> pConditionList )
		{
			string strHint = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_bar_1 );
			CMissionEventManager.mrefHUD.ShowHintObi( strHint );
		}
		
		/// <summary>
		/// Works like Stage1_EventHandler1, except it picks the unit with the smallest mfPosY and
		/// shows the second bubble text.
		/// </summary>
		public void Stage1_EventHandler3( List<CEventCondition> pConditionList )
		{
			CConditionUnittypeInZone pUnitCond = null;
			foreach( CEventCondition pCond in pConditionList )
			{
				switch( pCond.mEnumConditionType )
				{
				case ConditionTypes.UnitTypeInZone:
					pUnitCond = (CConditionUnittypeInZone) pCond;
					break;
					
				case ConditionTypes.TimeRange:
					CConditionTimeRange pRangeCond = (CConditionTimeRange)pCond;
					break;
				}
			}
				
			
			CUnitBase pPickOne = null; 
			foreach( CUnitBase pUnit in pUnitCond.mpListUnitsInZone )
			{
				if( pPickOne == null )
				{
					pPickOne = pUnit;
				}
				
				if( pUnit.mfPosY < pPickOne.mfPosY )
				{
					pPickOne = pUnit;
				}
				
				CMissionEventManager.mrefHUD.AddMouseCursor( pUnit.mfPosX, pUnit.mfPosY );
			}
			
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_2 );
			CMissionEventManager.mrefHUD.AddFukidashiToArena( pPickOne.mfPosX+ CMissionEventManager.FUKI_TEXT_SIZE, pPickOne.mfPosY + 2f, strFukidashi, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Left ); 
		}
		
		/// <summary>
		/// Places its bubble at fixed arena coordinates rather than next to a unit.
		/// </summary>
		public void Stage1_EventHandler4_ZoomHint( List<CEventCondition> pConditionList )
		{
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_3 );
			CMissionEventManager.mrefHUD.AddFukidashiToArena( 216f, 245f, strFukidashi, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Centered ); 
		}
		
		/// <summary>
		/// Sets ZoomInFinish, the same key that Stage3_EH3_DetectZoomIn sets and that stage 3's
		/// bool conditions name.
		/// </summary>
		public void Stage1_EventHandler5_ZoomGreatFire( List<CEventCondition> pConditionList )
		{
			CMissionEventManager.SetBool( "ZoomInFinish", true );
		}
		
		/// <summary>
		/// Counts its own calls in GreatDisplayCount_Zoom and shows the big centred bubble only
		/// while the count is above 60 and below 240. The first call finds NaN, preloads the text
		/// at size 44 and counts 1, so the bubble appears on call 61 and is last shown on call 239.
		/// Stage3_EH4_ShowZoomGreat uses the same count and PlaySound1 keys, so the two handlers
		/// share one timer and one sound.
		/// </summary>
		public void Stage1_EventHandler6_ZoomGreatShow( List<CEventCondition> pConditionList )
		{
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_4 );
			
			float fCount = CMissionEventManager.GetFloat( "GreatDisplayCount_Zoom" );
			if( float.IsNaN( fCount ) )
			{
				fCount = 0f;
				Pyg_Text.PreloadStaticText( 44, strFukidashi );
			}
			fCount ++;
			CMissionEventManager.SetFloat( "GreatDisplayCount_Zoom", fCount );
			
			// The bubble goes at the horizontal centre of the screen and, vertically, at half of
			// the screen height minus 91.5.
			float fScrX = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f;
			float fScrY = ( Pyg_Graphics.mpInstance.GContext.Screen.Height - 91.5f  ) / 2f;
			
			float fDelayFrame = 60f;
			float fShowDuration = 3 * fDelayFrame;
			float fEnd = fDelayFrame + fShowDuration;
			
			if( fCount  > fDelayFrame && fCount < fEnd )
			{
				// PlaySound1 makes the sound play once even though the bubble is re-added on every
				// call in the window, and it stays set until Init.
				if( !CMissionEventManager.GetBool( "PlaySound1" ) )
				{
					CMissionEventManager.SetBool( "PlaySound1", true );
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.clear_sWAV, 1f, false );
				}
				CMissionEventManager.mrefHUD.AddFukidashiToScreen( fScrX, fScrY, strFukidashi, CMissionEventManager.FUKI_BIG_TEXT_SIZE, FukidashiAlign.Centered, true );
			}
		}
		
		/// <summary>
		/// Sets OneOrLessTen only when exactly one unit is in the zone; zero or several units leave
		/// it unchanged. The handler needs a UnitTypeInZone entry in its list.
		/// </summary>
		public void Stage1_EventHandler7_TriggerOneTenLeft( List<CEventCondition> pConditionList )
		{
			CConditionUnittypeInZone pUnitCond = null;
			foreach( CEventCondition pCond in pConditionList )
			{
				switch( pCond.mEnumConditionType )
				{
				case ConditionTypes.UnitTypeInZone:
					pUnitCond = (CConditionUnittypeInZone) pCond;
					break;
				}
			}
			
			if( pUnitCond.mpListUnitsInZone.Count == 1 )
			{
				CMissionEventManager.SetBool( "OneOrLessTen", true );
			}
		}

		/// <summary>
		/// Clears OneTenLeft and sets OneOrLessTen regardless of the conditions passed in.
		/// </summary>
		public void Stage1_EventHandler8_TriggerNoTenLeft( List<CEventCondition> pConditionList )
		{
			CMissionEventManager.SetBool( "OneTenLeft", false );
			CMissionEventManager.SetBool( "OneOrLessTen", true );
		}

		/// <summary>
		/// Uses the same timing as Stage1_EventHandler6_ZoomGreatShow, but its GreatDisplayCount
		/// and PlaySound2 keys keep its timer and sound separate from the zoom version.
		/// </summary>
		public void Stage1_EventHandler9_KillGreatShow( List<CEventCondition> pConditionList )
		{		
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_4 );
			
			float fCount = CMissionEventManager.GetFloat( "GreatDisplayCount" );
			if( float.IsNaN( fCount ) )
			{
				fCount = 0f;
				Pyg_Text.PreloadStaticText( 44, strFukidashi );
			}
			fCount ++;
			CMissionEventManager.SetFloat( "GreatDisplayCount", fCount );
			
			float fScrX = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f;
			float fScrY = ( Pyg_Graphics.mpInstance.GContext.Screen.Height - 91.5f  ) / 2f;
			
			float fDelayFrame = 60f;
			float fShowDuration = 3 * fDelayFrame;
			float fEnd = fDelayFrame + fShowDuration;
			
			if( fCount  > fDelayFrame && fCount < fEnd )
			{
				if( !CMissionEventManager.GetBool( "PlaySound2" ) )
				{
					CMissionEventManager.SetBool( "PlaySound2", true );
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.clear_sWAV, 1f, false );
				}
				CMissionEventManager.mrefHUD.AddFukidashiToScreen( fScrX, fScrY, strFukidashi, CMissionEventManager.FUKI_BIG_TEXT_SIZE, FukidashiAlign.Centered, true );
			}
		}
		
		public void Stage1_EventHandler12_ShowObiHint2( List<CEventCondition> pConditionList )
		{
			string strHint = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_bar_2 );
			CMissionEventManager.mrefHUD.ShowHintObi( strHint );
		}
		
		public void Stage1_EventHandler14_TriggerZoomGreatShow( List<CEventCondition> pConditionList )
		{
			CMissionEventManager.SetBool( "ZoomOutFinish", true );
		}
		
		/// <summary>
		/// Stage 2 registers an always-true hint-bar event, a TANE-in-arena check for frames 1 to
		/// 1020, and a HANA-in-arena check for frames 1020 to 1440.
		/// </summary>
		public List<CMissionEvent> Stage2_CreateAllEvents()
		{
			CMissionEvent pHintEvent0 = new CMissionEvent();		
			CConditionAlwaysTrue pHintEventCond0 = new CConditionAlwaysTrue();
			pHintEvent0.RegisterCondition( pHintEventCond0 );
			pHintEvent0.RegisterEventHandler( Stage2_EventHandler1 );
			
			CMissionEvent pHintEvent1					= new CMissionEvent();
			CConditionUnittypeInZone pHintEventCond1	= new CConditionUnittypeInZone();
			pHintEventCond1.miUnitKind = CDefines.TANE;
			pHintEventCond1.mpZone = new Pyg_RectF( CUtil.mpArenaRect );

			CConditionTimeRange pHintEventCond1_1				= new CConditionTimeRange();
			pHintEventCond1_1.mfStartFrame							= 1f;
			pHintEventCond1_1.mfLastFrame 							= 1020f;
			
			pHintEvent1.RegisterCondition( pHintEventCond1 );
			pHintEvent1.RegisterCondition( pHintEventCond1_1 );
			pHintEvent1.RegisterEventHandler( Stage2_EventHandler2_CursorSeeds );
		
			CMissionEvent pHintEvent2					= new CMissionEvent();
			CConditionUnittypeInZone pHintEventCond2	= new CConditionUnittypeInZone();
			pHintEventCond2.miUnitKind = CDefines.HANA;
			pHintEventCond2.mpZone = new Pyg_RectF( CUtil.mpArenaRect );
			
			CConditionTimeRange pHintEventCond2_1		= new CConditionTimeRange();
			pHintEventCond2_1.mfStartFrame					= 1020f;
			pHintEventCond2_1.mfLastFrame						= 1440f;
			
			pHintEvent2.RegisterCondition( pHintEventCond2 );
			pHintEvent2.RegisterCondition( pHintEventCond2_1 );
			pHintEvent2.RegisterEventHandler( Stage2_EventHandler3_CursorHanas );
			 
			List<CMissionEvent> pList = new List<CMissionEvent>();
			pList.Add( pHintEvent0 );
			pList.Add( pHintEvent1 );
			pList.Add( pHintEvent2 );
			return pList;
		}
		
		public void Stage2_EventHandler1( List<CEventCondition> pConditionList )
		{
			string strHint = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_2_bar_1 );
			CMissionEventManager.mrefHUD.ShowHintObi( strHint );					
		}
		
		/// <summary>
		/// Like Stage1_EventHandler3, marks every unit with a cursor and anchors the bubble to the
		/// unit with the smallest mfPosY, so it also needs a UnitTypeInZone entry holding at least
		/// one unit.
		/// </summary>
		public void Stage2_EventHandler2_CursorSeeds( List<CEventCondition> pConditionList )
		{
			CConditionUnittypeInZone pUnitCond = null;
			foreach( CEventCondition pCond in pConditionList )
			{
				switch( pCond.mEnumConditionType )
				{
				case ConditionTypes.UnitTypeInZone:
					pUnitCond = (CConditionUnittypeInZone) pCond;
					break;
					
				case ConditionTypes.TimeRange:
					CConditionTimeRange pRangeCond = (CConditionTimeRange)pCond;
					break;
				}
			}
				
			
			CUnitBase pPickOne = null; 
			foreach( CUnitBase pUnit in pUnitCond.mpListUnitsInZone )
			{
				if( pPickOne == null )
				{
					pPickOne = pUnit;
				}
				
				if( pUnit.mfPosY < pPickOne.mfPosY )
				{
					pPickOne = pUnit;
				}
				
				CMissionEventManager.mrefHUD.AddMouseCursor( pUnit.mfPosX, pUnit.mfPosY );
			}
			
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_2_fukidashi_1 );
			CMissionEventManager.mrefHUD.AddFukidashiToArena( pPickOne.mfPosX + CMissionEventManager.FUKI_TEXT_SIZE, pPickOne.mfPosY + 2f, strFukidashi, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Left ); 
		}
		
		/// <summary>
		/// Follows the same steps as Stage2_EventHandler2_CursorSeeds, with the second stage 2
		/// bubble text.
		/// </summary>
		public void Stage2_EventHandler3_CursorHanas( List<CEventCondition> pConditionList )
		{
			CConditionUnittypeInZone pUnitCond = null;
			foreach( CEventCondition pCond in pConditionList )
			{
				switch( pCond.mEnumConditionType )
				{
				case ConditionTypes.UnitTypeInZone:
					pUnitCond = (CConditionUnittypeInZone) pCond;
					break;
					
				case ConditionTypes.TimeRange:
					CConditionTimeRange pRangeCond = (CConditionTimeRange)pCond;
					break;
				}
			}
				
			
			CUnitBase pPickOne = null; 
			foreach( CUnitBase pUnit in pUnitCond.mpListUnitsInZone )
			{
				if( pPickOne == null )
				{
					pPickOne = pUnit;
				}
				
				if( pUnit.mfPosY < pPickOne.mfPosY )
				{
					pPickOne = pUnit;
				}
				
				CMissionEventManager.mrefHUD.AddMouseCursor( pUnit.mfPosX, pUnit.mfPosY );
			}
			
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_2_fukidashi_2 );
			CMissionEventManager.mrefHUD.AddFukidashiToArena( pPickOne.mfPosX + CMissionEventManager.FUKI_TEXT_SIZE, pPickOne.mfPosY + 2f, strFukidashi, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Left ); 
		}
		
		
		
		
		// ------------------------------------------------------------------------------------------
		public List<CMissionEvent>  Stage3_CreateAllEvents()
		{			
			// Stage 3 links its events through ZoomInFinish. pHint1 shows the pinch bubble in
			// frames 600 to 1800 under a BoolIsFalse condition on that key. pHint2 sets the key in
			// frames 600 to 3600 when its zoom condition holds. pHint3 shows the great bubble in
			// frames 120 to 3600 under a BoolIsTrue condition on the same key. The zoom condition
			// is named pHint1_Cond3 but is registered on pHint2.
			CMissionEvent pEventShowHintObi		= new CMissionEvent();
			CConditionAlwaysTrue pCondAlwaysTrue 	= new CConditionAlwaysTrue();
			pEventShowHintObi.RegisterCondition( pCondAlwaysTrue );
			pEventShowHintObi.RegisterEventHandler( Stage3_EH1_ShowHint );
				
			
			CMissionEvent pHint1					= new CMissionEvent();
			CConditionTimeRange pHint1_Cond1 = new CConditionTimeRange();
			pHint1_Cond1.mfStartFrame = 600f;
			pHint1_Cond1.mfLastFrame = 1800f;

			CConditionBoolIsFalse pHint1_Cond2 = new CConditionBoolIsFalse();
			pHint1_Cond2.mstrVarName = "ZoomInFinish";
			
			pHint1.RegisterCondition( pHint1_Cond1 );
			pHint1.RegisterCondition( pHint1_Cond2 );
			pHint1.RegisterEventHandler( Stage3_EH2_ShowPinchFuki );
						
				
			CMissionEvent pHint2					= new CMissionEvent();
			CConditionTimeRange pHint2_Cond1 = new CConditionTimeRange();
			pHint2_Cond1.mfStartFrame = 600f;
			pHint2_Cond1.mfLastFrame = 3600f;

			CConditionZoomedIn pHint1_Cond3 = new CConditionZoomedIn();
			
			pHint2.RegisterCondition( pHint2_Cond1 );
			pHint2.RegisterCondition( pHint1_Cond3 );
			pHint2.RegisterEventHandler( Stage3_EH3_DetectZoomIn );
			
			
			
			CMissionEvent pHint3					= new CMissionEvent();
			CConditionTimeRange pHint3_Cond1 = new CConditionTimeRange();
			pHint3_Cond1.mfStartFrame = 120f;
			pHint3_Cond1.mfLastFrame = 3600f;

			CConditionBoolIsTrue pHint3_Cond2 = new CConditionBoolIsTrue();
			pHint3_Cond2.mstrVarName = "ZoomInFinish";
						
			pHint3.RegisterCondition( pHint3_Cond1 );
			pHint3.RegisterCondition( pHint3_Cond2 );
			pHint3.RegisterEventHandler( Stage3_EH4_ShowZoomGreat );
						
			
			List<CMissionEvent> pList = new List<CMissionEvent>();
			pList.Add( pEventShowHintObi );
			pList.Add( pHint1 );
			pList.Add( pHint2 );
			pList.Add( pHint3 );
			
			return pList;
		}
		
		public void Stage3_EH1_ShowHint( List<CEventCondition> pConditionList )
		{
			string strHint = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_3_bar_1 );
			CMissionEventManager.mrefHUD.ShowHintObi( strHint );
		}
		
		/// <summary>
		/// Uses the normal text size and passes false as the last argument, unlike the big great
		/// bubbles, which pass true.
		/// </summary>
		public void Stage3_EH2_ShowPinchFuki( List<CEventCondition> pConditionList )
		{
			string strHint = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_3_fukidashi_1 );

			float fScrX = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f;
			float fScrY = ( Pyg_Graphics.mpInstance.GContext.Screen.Height - 91.5f  ) / 2f;
			CMissionEventManager.mrefHUD.AddFukidashiToScreen( fScrX, fScrY, strHint, CMissionEventManager.FUKI_TEXT_SIZE, FukidashiAlign.Centered, false );
		}
		
		/// <summary>
		/// pHint1 and pHint3 both name this key in their bool conditions, so setting it here is
		/// what separates the pinch hint from the great bubble.
		/// </summary>
		public void Stage3_EH3_DetectZoomIn( List<CEventCondition> pConditionList )
		{
			CMissionEventManager.SetBool( "ZoomInFinish", true );
		}
		
		/// <summary>
		/// Uses the same count-then-show logic as Stage1_EventHandler6_ZoomGreatShow and shares its
		/// GreatDisplayCount_Zoom and PlaySound1 keys. The bubble shows from call 61 to call 239,
		/// and the sound plays at most once until Init.
		/// </summary>
		public void Stage3_EH4_ShowZoomGreat( List<CEventCondition> pConditionList )
		{
			string strFukidashi = DorrevexLocalize.UIStringTable.Get( DorrevexLocalize.UIStringID.challenge_hint_1_fukidashi_4 );
			
			float fCount = CMissionEventManager.GetFloat( "GreatDisplayCount_Zoom" );
			if( float.IsNaN( fCount ) )
			{
				fCount = 0f;
				Pyg_Text.PreloadStaticText( CMissionEventManager.FUKI_BIG_TEXT_SIZE, strFukidashi );
			}
			fCount ++;
			CMissionEventManager.SetFloat( "GreatDisplayCount_Zoom", fCount );
			
			float fScrX = Pyg_Graphics.mpInstance.GContext.Screen.Width / 2f;
			float fScrY = ( Pyg_Graphics.mpInstance.GContext.Screen.Height - 91.5f  ) / 2f;
			
			float fDelayFrame = 60f;
			float fShowDuration = 3 * fDelayFrame;
			float fEnd = fDelayFrame + fShowDuration;
			
			if( fCount  > fDelayFrame && fCount < fEnd )
			{
				if( !CMissionEventManager.GetBool( "PlaySound1" ) )
				{
					CMissionEventManager.SetBool( "PlaySound1", true );
					Pyg_SoundManager.mpInstance.PlaySound( CSoundEffects.clear_sWAV, 1f, false );
				}
				CMissionEventManager.mrefHUD.AddFukidashiToScreen( fScrX, fScrY, strFukidashi, CMissionEventManager.FUKI_BIG_TEXT_SIZE, FukidashiAlign.Centered, true );
			}			
		}

	}
	
	// ================================================================
	// end
	// ================================================================
}
