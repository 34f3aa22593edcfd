/*
 * Runs a paged stage-select grid of 50 stages shown eight at a time in 4 columns by 2 rows,
 * scrolled vertically by touch. The gesture handlers only record input: the latest tap position
 * and an accumulated drag delta, written under mpoInputMutex. Update consumes that input once per
 * frame, in order: it handles taps, then runs either a slide-off to another page or a plain nudge,
 * then a rubberband spring back to rest, then positions the neighbouring page and adds quads for
 * both pages to one shared batch that Render draws. Init must run before Update or Render,
 * EnableGestures attaches the listener to touch input, and Destroy releases the batch and
 * listener.
 */
using System;
using Sce.PlayStation.Core;
using System.Threading;

using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
	public class CStageSelector
	{
		/// <summary>
		/// Gap between the current page and the incoming page; Init replaces this default with 55%
		/// of the screen height, e.g. 299.2 for a 544-pixel-high screen.
		/// </summary>
		float DIST_TO_NEXT_PAGE = 300f;

		//
		int miSelectedItemIdx = -1;
		/// <summary>
		/// Slide-off length in the units Update accumulates from fTimeInterp; the lerp fraction is
		/// count / 20.
		/// </summary>
		int miSlideOff_Time = 20;
		/// <summary>
		/// Rubberband length in the same units; the lerp fraction is count / 30.
		/// </summary>
		int miRubberBand_Time = 30;
		/// <summary>
		/// Page whose tiles sit just above or below the current page; Update wraps it into 0..6.
		/// </summary>
		int miIncomingPage = 1;

		bool mbRubberBand = true;
		/// <summary>
		/// 50 stages at 8 per page give pages 0..6; page 6 holds only stages 48 and 49.
		/// </summary>
		private const int NUM_TOTAL_ITEMS = 50;

		/// <summary>
		/// Eight slots laid out as 2 rows by 4 columns; a slot's index is col + row * NUM_COLS.
		/// </summary>
		private const int NUM_ITEMS_PER_PAGE = 8;
		private const int NUM_ROWS = 2;
		private const int NUM_COLS = 4;

		/// <summary>
		/// Starting spacing as a fraction of the bounds; Init recomputes the final pixel spacing
		/// from the space left over after sizing the tiles.
		/// </summary>
		private const float SPACING_HORZ_PERCENT = 0.02f;
		private const float SPACING_VERT_PERCENT = 0.02f;

		//
		private object mpoInputMutex;
		private float mfSpacingHorzPx, mfSpacingVertPx;
		/// <summary>
		/// One batch holds the quads of both the current and the incoming page.
		/// </summary>
		private Pyg_QuadBatch_PTC_424 mpBatch; //selector only

		/// <summary>
		/// Slots of the current page; which stage a slot shows comes from miCurrentPage, not from
		/// the slot.
		/// </summary>
		private CSelectorItem[] mprgItems;
		/// <summary>
		/// Slots of the neighbouring page; each frame they share the current tiles' translation, so
		/// both pages move as one strip.
		/// </summary>
		private CSelectorItem[] mprgIncomingItems; //only kept bound for slide on.

		private Pyg_RectF mpBounds;

		private Pyg_GestureListener mpListener;
		private bool mbGesturesEnabled;

		//
		private Vector2 mpv2TapPos;

		//
		private float mfNudgeDelta;

		//
		private float mfSlideOff_Count;
		/// <summary>
		/// Start and end of the slide-off translation; the destination set here in Init is replaced
		/// when a slide-off begins.
		/// </summary>
		private Vector2 mpv2SlideOff_LerpDest;
		private Vector2 mpv2SlideOff_LerpStart;

		//
		private float mfRubberBand_Count;
		/// <summary>
		/// The rubberband end stays (0,0), so every rubberband eases the tiles back to their rest
		/// layout.
		/// </summary>
		private Vector2 mpv2RubberBand_LerpStart;
		private Vector2 mpv2RubberBand_LerpEnd;

		//
		private bool mbIgnoreTaps;
		/// <summary>
		/// Set by the gesture handlers; both are cleared only when a rubberband brings the tiles
		/// back to zero Y translation.
		/// </summary>
		private bool mbIgnoreDrags;

		/// <summary>
		/// A drag delta is waiting to be applied in Update.
		/// </summary>
		private bool mbNudge;
		/// <summary>
		/// A page change is animating; Update gives it priority over a plain nudge.
		/// </summary>
		private bool mbScrollOffScreen;

		/// <summary>
		/// Set when a tap lands outside the tiles or a page change starts; this class never clears
		/// it.
		/// </summary>
		public bool mbClearMenuSelection;

		//
		private bool mbItemSelected;

		/// <summary>
		/// Stage index across all pages, e.g. page 2, slot 3 gives 2 * 8 + 3 = 19; -1 when nothing
		/// is selected.
		/// </summary>
		public int SelectedItem
		{
			get {
				if (!mbItemSelected) {
					return -1;
				}
				return (miCurrentPage * NUM_ITEMS_PER_PAGE) + miSelectedItemIdx;
			}
		}

		/// <summary>
		/// Shown page, 0..6.
		/// </summary>
		private int miCurrentPage;

		/// <summary>
		/// Set by a second tap on the already selected tile; this class never clears it.
		/// </summary>
		public Boolean mbMoveNextStage;

		//these variables are to create the sound that
		//occurs when rubberbanding an item. Essentially
		//when an item has rubberbanded and moved by its
		//decided amount, play the sound.
		public int miTouchSoundCount;
		/// <summary>
		/// True when an outside tap clears a selection that existed, false when nothing was
		/// selected.
		/// </summary>
		public Boolean mbHackPlayDeselectSound;
		public float mfRubberbandSoundCount;

		/// <summary>
		/// Needs the graphics instance and CSaveData.miUnlockedStages (at least 50 entries) to be
		/// ready. Sizes tiles to fit pBounds while keeping their aspect ratio, lays them out,
		/// creates the batch and gesture listener, picks the starting page from save data and
		/// queues an intro nudge.
		/// </summary>
		public void Init(Pyg_RectF pBounds)
		{
			//
			DIST_TO_NEXT_PAGE = Pyg_Graphics.mpInstance.GContext.Screen.Height * 0.55f;

			mpBounds = new Pyg_RectF(pBounds);

			mpoInputMutex = new object();

			//
			mprgItems = new CSelectorItem[NUM_ITEMS_PER_PAGE];
			mprgIncomingItems = new CSelectorItem[NUM_ITEMS_PER_PAGE];

			for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++)
			{
				mprgItems[i] = new CSelectorItem();
				mprgIncomingItems[i] = new CSelectorItem();
			}

			//currentpage is 0th page
			CalcOverlayCoords();
			// Both overlay passes here run with the default pages, current 0 and incoming 1; the
			// current page's overlays are rebuilt at the end once the real starting page is known.
			CalcOverlayCoords_OffScreen();

			//poll touch input externally. to fit structure
			mpv2TapPos = new Vector2(-1.0f, -1.0f);

			//
			float fSpacingHorzPx_Ref = mfSpacingHorzPx = SPACING_HORZ_PERCENT * mpBounds.Width;
			// The _Ref values keep the minimum spacing so that later widening can never go below
			// it.
			float fSpacingVertPx_Ref = mfSpacingVertPx = SPACING_VERT_PERCENT * mpBounds.Height;

			//
			float fTotalSpacingHorzPx = (NUM_COLS + 1) * mfSpacingHorzPx;
			float fTotalSpacingVertPx = (NUM_ROWS + 1) * mfSpacingVertPx;

			//
			float fTotalQuadWidthPx = NUM_COLS * mprgItems[0].mpPosRect.Width;
			// Sizes start from CSelectorItem's default rectangle; all eight slots share one size,
			// so slot 0 stands for all of them.
			float fTotalQuadHeightPx = NUM_ROWS * mprgItems[0].mpPosRect.Height;

			//
			float fTotalHorzPx = fTotalQuadWidthPx + fTotalSpacingHorzPx;
			float fTotalVertPx = fTotalQuadHeightPx + fTotalSpacingVertPx;

			//

			if (fTotalHorzPx > mpBounds.Width)
			{
				// Too wide: the width left after spacing is split over the four columns, and
				// height is scaled by the same factor to keep the aspect ratio. E.g. bounds 800
				// wide with 16-pixel gaps leave 800 - 80 = 720, so each tile is 180 wide.
				float fNewTotalQuadWidthPx = mpBounds.Width - fTotalSpacingHorzPx;

				float fNewQuadWidthPx = fNewTotalQuadWidthPx / NUM_COLS;

				//
				float fQuadWidthScalar = fNewQuadWidthPx / mprgItems[0].mpPosRect.Width;
				for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++)
				{
					mprgItems[i].mpPosRect.Width = fNewQuadWidthPx;
					mprgItems[i].mpPosRect.Height *= fQuadWidthScalar;
				}

				//
				fTotalQuadWidthPx = NUM_COLS * mprgItems[0].mpPosRect.Width;
				fTotalQuadHeightPx = NUM_ROWS * mprgItems[0].mpPosRect.Height;

				//It is necessary to increase vert spacing
				//if quads are going to end up so thin that
				//user cannot tap on them
				mfSpacingVertPx = Math.Max(fSpacingVertPx_Ref, ((mpBounds.Height - fTotalQuadHeightPx) / 2.0f));
				// Vertical spacing may grow to half the leftover height, so this check and the
				// next use the updated total.
				fTotalSpacingVertPx = (NUM_ROWS + 1) * mfSpacingVertPx;

				//
				fTotalHorzPx = fTotalQuadWidthPx + fTotalSpacingHorzPx;
				fTotalVertPx = fTotalQuadHeightPx + fTotalSpacingVertPx;
			}

			// Same fit, vertically: the height is split over the two rows and the width is scaled
			// to match.
			if (fTotalVertPx > mpBounds.Height)
			{
				float fNewTotalQuadHeightPx = mpBounds.Height - fTotalSpacingVertPx;

				float fNewQuadHeightPx = fNewTotalQuadHeightPx / NUM_ROWS;

				//
				float fQuadHeighttScalar = fNewQuadHeightPx / mprgItems[0].mpPosRect.Height;
				for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++)
				{
					mprgItems[i].mpPosRect.Width *= fQuadHeighttScalar;
					mprgItems[i].mpPosRect.Height = fNewQuadHeightPx;
				}

				//
				fTotalQuadWidthPx = NUM_COLS * mprgItems[0].mpPosRect.Width;
				fTotalQuadHeightPx = NUM_ROWS * mprgItems[0].mpPosRect.Height;

				//It is necessary to increase horz spacing
				//if quads are going to end up so thin that
				//user cannot tap on them
				mfSpacingHorzPx = Math.Max(fSpacingHorzPx_Ref, ((mpBounds.Width - fTotalQuadWidthPx) / NUM_COLS));
				// Horizontal spacing may grow to the leftover width divided by NUM_COLS.
				fTotalSpacingHorzPx = (NUM_COLS + 1) * mfSpacingHorzPx;

				//
				fTotalHorzPx = fTotalQuadWidthPx + fTotalSpacingHorzPx;
				fTotalVertPx = fTotalQuadHeightPx + fTotalSpacingVertPx;
			}

			// Final spacing always comes from the leftover space, overriding the values above;
			// e.g. width 960 with tiles totalling 800 gives 160 / 4 = 40 pixels.
			mfSpacingHorzPx = (mpBounds.Width - fTotalQuadWidthPx) / NUM_COLS;
			fTotalSpacingHorzPx = (NUM_COLS + 1) * mfSpacingHorzPx;

			mfSpacingVertPx = (mpBounds.Height - fTotalQuadHeightPx) / NUM_ROWS;
			fTotalSpacingVertPx = (NUM_ROWS + 1) * mfSpacingVertPx;

			//
			float fPosY = mfSpacingVertPx;
			// A gap is placed before each tile and row, and every position is offset by the
			// bounds' Left and Top.
			for (int iRow = 0; iRow < NUM_ROWS; iRow++)
			{
				float fPosX = mfSpacingHorzPx;
				for (int iCol = 0; iCol < NUM_COLS; iCol++)
				{
					int idx = iCol + (iRow * NUM_COLS);

					mprgItems[idx].mpPosRect.Left = fPosX + mpBounds.Left;
					mprgItems[idx].mpPosRect.Top = fPosY + mpBounds.Top;

					fPosX += mprgItems[idx].mpPosRect.Width + mfSpacingHorzPx;
				}

				fPosY += mprgItems[0].mpPosRect.Height + mfSpacingVertPx;
			}

			// Starting spot for the incoming tiles: one tile height plus DIST_TO_NEXT_PAGE below
			// the current slot. Update moves them above or below every frame.
			for (int idx = 0; idx < NUM_ITEMS_PER_PAGE; idx++)
			{
				mprgIncomingItems[idx].mpPosRect = new Pyg_RectF(mprgItems[idx].mpPosRect);
				mprgIncomingItems[idx].mpPosRect.Top = mprgIncomingItems[idx].mpPosRect.Top + (mprgIncomingItems[idx].mpPosRect.Height + DIST_TO_NEXT_PAGE);
			}

			//
			mpBatch = new Pyg_QuadBatch_PTC_424();
			// Capacity is 12 for each of the eight slots on both pages, 192 in all, because Update
			// adds quads for the current and incoming pages to this one batch.
			mpBatch.Init(12 * NUM_ITEMS_PER_PAGE * 2, true); //2nd 'page' for sliding ones off screen.
			mpBatch.Create(Pyg_Graphics.ShaderMgr.GetShader("PygShaderBasic.cgx"), Pyg_Graphics.TextureMgr.GetTexture("gamemenu.png"), Pyg_Graphics.TextureMgr.GetTextureID("gamemenu.png"));
			Pyg_Graphics.BatchMgr.Add(mpBatch);

			//
			mpListener = new Pyg_GestureListener();
			// Input covers the grid's horizontal span but the full screen height, so drags that
			// start above or below the tiles still scroll.
			Pyg_RectF pInputBounds = new Pyg_RectF(mpBounds.Left, 0.0f, mpBounds.Right, Pyg_Graphics.mpInstance.GContext.Screen.Height - 1);
			mpListener.Init(pInputBounds);

			//
			GestureEvent_DragMove dragmove = DragMoveHandler;
			GestureEvent_TapUp tapup = TapUpHandler;
			GestureEvent_DragEnd dragend = DragEndHandler;

			mpListener.RegisterDelegate(dragmove);
			mpListener.RegisterDelegate(tapup);
			mpListener.RegisterDelegate(dragend);

			// Only the drag-move and tap-up detectors are enabled here.
			mpListener.EnableDetector(DetectorType.PYG_GESTURE_DRAGMOVE);
			mpListener.EnableDetector(DetectorType.PYG_GESTURE_TAPUP);

			//rubberband below

			mpv2SlideOff_LerpDest = new Vector2 (0.0f, -mpBounds.Bottom);
			// These lerp vectors are rebuilt when their animations start; these values only give
			// them a defined start.
			mpv2SlideOff_LerpStart = new Vector2 (0.0f, 0.0f);

			mpv2RubberBand_LerpStart = new Vector2 (0.0f, 0.0f);
			mpv2RubberBand_LerpEnd = new Vector2 (0.0f, 0.0f);

			miCurrentPage = 0;
			// Opens on the page holding the stage just before the first locked one; stage 0 is not
			// checked. E.g. stages 0..12 unlocked and 13 locked gives (13 - 1) / 8 = page 1. If
			// none is locked, page 0 is used.
			for (int i = 1; i < NUM_TOTAL_ITEMS; i++) {
				if (CSaveData.miUnlockedStages [i] == 0) {
					miCurrentPage = (i - 1) / NUM_ITEMS_PER_PAGE;
					break;
				}
			}

			// Count of real stages on a page: full pages have 8; page 6 starts at 48, 48 + 8 - 50
			// = 6 overflow, so 8 - 6 = 2. Unused slots keep their old state and are never drawn or
			// hit-tested.
			int iFirstItemInPageIndex = miCurrentPage * NUM_ITEMS_PER_PAGE;
			int iItemsInPage = NUM_ITEMS_PER_PAGE;
			if ((iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
				iItemsInPage = NUM_ITEMS_PER_PAGE - (iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
			}
			for (int i = 0; i < iItemsInPage; i++) {
				if (CSaveData.miUnlockedStages [iFirstItemInPageIndex + i] == 0) {
					mprgItems [i].mbLocked = true;
				} else {
					mprgItems [i].mbLocked = false;
				}
			}

			// Intro animation: the nudge branch subtracts -350, shifting tiles +350 in Y, and the
			// rubberband (on by default) eases them back to 0 over 30 units.
			mfNudgeDelta = -350.0f;
			mbNudge = true;

			// Rebuilds the current page's overlays for the page chosen above.
			CalcOverlayCoords();
		}

		/// <summary>
		/// Only records where the finger lifted; Update reads it once and resets it to (-1,-1).
		/// While a drag or animation is active, taps are dropped.
		/// </summary>
		public void TapUpHandler(Vector2 v2StartPos, Vector2 v2EndPos)
		{
			if (CDebugSekai.mbDebug_ShowInputText)
				Console.WriteLine("Tap Up");

			if (mbIgnoreTaps)
				return;

			lock(mpoInputMutex)
			{
				mpv2TapPos = new Vector2(v2EndPos.X, v2EndPos.Y);
			}
		}

		/// <summary>
		/// Ends a drag. A vertical delta above the threshold launches a page change; otherwise the
		/// delta is applied as a nudge and a fresh rubberband starts.
		/// </summary>
		public void DragEndHandler(Vector2 v2FinalPos, Vector2 v2Delta)
		{
			if (CDebugSekai.mbDebug_ShowInputText)
				Console.WriteLine("Drag END");

			if (mbIgnoreDrags)
				return;

			// Threshold scales with the touch poll interval; a poll time of 10 would give 15.
			float fThreshold = 1.5f * Pyg_TouchInput.WAIT_POLL_TIME_MS;
			if (Math.Abs(v2Delta.Y) > fThreshold) {
				//LAUNCH!

				mbIgnoreTaps = true;
				mbIgnoreDrags = true;

				lock(mpoInputMutex) {
					// Update negates this sum, so a positive accumulated delta leads to the "up"
					// slide toward the next page.
					mfNudgeDelta += v2Delta.Y;
					mbScrollOffScreen = true;

					mbRubberBand = false;
					mfRubberBand_Count = 0.0f;
				}
			} else {
				//ACTUAL CODE BELOW:

				mbNudge = true;
				mbIgnoreTaps = true;

				lock(mpoInputMutex)
				{
					mfNudgeDelta += v2Delta.Y;
				}

				mbRubberBand = true;
				// A zero count makes Update take the current translation as the new rubberband
				// start.
				mfRubberBand_Count = 0.0f; //reset it even if in the middle of some rubberand
			}
		} //DRAGEND

		/// <summary>
		/// Mid-drag: a fast vertical move launches the page change at once and ignores the rest of
		/// the drag. A slow move accumulates a nudge, cancels any rubberband so the tiles follow
		/// the finger, and clicks now and then.
		/// </summary>
		public void DragMoveHandler(Vector2 v2Delta) 
		{
			if (CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine ("Drag Move");
			}

			if (mbIgnoreDrags)
				return;

			float fThreshold = 1.5f * Pyg_TouchInput.WAIT_POLL_TIME_MS;
			if (Math.Abs(v2Delta.Y) > fThreshold)
			{
				//time to yeet that baby out of there
				//wild way to change DragMove behavior
				mbIgnoreTaps = true;
				mbIgnoreDrags = true;

				lock(mpoInputMutex)
				{
					mfNudgeDelta += v2Delta.Y;
					mbScrollOffScreen = true;
					
					mbRubberBand = false;
					mfRubberBand_Count = 0.0f; //reset it even if in the middle of some rubberand
				}

			} else {
				//ACTUAL DRAGMOVE CODE BELOW

				mbNudge = true;
				mbIgnoreTaps = true;

				lock (mpoInputMutex) {
					mfNudgeDelta += v2Delta.Y;
				}
				
				mbRubberBand = false;
				mfRubberBand_Count = 0.0f; //reset it even if in the middle of some rubberand
			
			
				// Counts move events; the sound plays once the count passes 15 and the move is
				// longer than 3, and only then does the count reset.
				miTouchSoundCount++; 
				if (miTouchSoundCount > 15 && v2Delta.Length() > 3.0f) {
					Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect04_sWAV, 1.0f, true);
					miTouchSoundCount = 0;
				}
			}
		} //DRAGMOVE

		/// <summary>
		/// Chooses, for each stage on the current page, its number's sub-rectangle in the
		/// gamemenu.png texture: a 10-column grid of 47 by 77 pixel cells starting at (480, 600).
		/// E.g. stage 23 is col 3, row 2, giving left 621, top 754, right 621 + 47 - 1 = 667. The
		/// result is converted with ConvertPixelToRelative using 1023 for both axes.
		/// </summary>
		private void CalcOverlayCoords() {
			int iFirstItemInPageIndex = miCurrentPage * NUM_ITEMS_PER_PAGE;
			int iItemsInPage = NUM_ITEMS_PER_PAGE;
			if ((iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
				iItemsInPage = NUM_ITEMS_PER_PAGE - (iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
			}
			for (int i = 0; i < iItemsInPage; i++) {
				int itemIndex = iFirstItemInPageIndex + i;

				int numCols = 10;
				int col = itemIndex % numCols;
				int row = itemIndex / numCols;

				//gap between each number for aesthetics.
				float fPxGap = 1.0f; //used to be 2.
				// Right-edge trim: 7 pixels for stages 48 and 49, 4 for columns 5..9, 1 for all
				// others.
				if (itemIndex == 48 || itemIndex == 49) {
					fPxGap = 7.0f;
				} else if (col >= 5) {
					//and align right side of number set to the right side of number graphic
					fPxGap = 4.0f;
				}


				float fPx_Left = 480.0f + ((47.0f) * col);
				float fPx_Top = 600.0f + ((77.0f) * row);

				mprgItems [i].mpTexOpenOverlayRect = new Pyg_RectF (
					fPx_Left,
					fPx_Top,
					fPx_Left + 47.0f - fPxGap,
					fPx_Top + 77.0f
				);
				mprgItems [i].mpTexOpenOverlayRect.ConvertPixelToRelative (1023, 1023);
	
			}
		}

		/// <summary>
		/// Same texture grid for the incoming page, but with full 47-pixel cells and no trim.
		/// </summary>
		private void CalcOverlayCoords_OffScreen() {
			int iFirstItemInPageIndex = miIncomingPage * NUM_ITEMS_PER_PAGE;
			int iItemsInPage = NUM_ITEMS_PER_PAGE;
			if ((iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
				iItemsInPage = NUM_ITEMS_PER_PAGE - (iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
			}
			for (int i = 0; i < iItemsInPage; i++) {
				int itemIndex = iFirstItemInPageIndex + i;

				int numCols = 10;
				int col = itemIndex % numCols;
				int row = itemIndex / numCols;

				mprgIncomingItems [i].mpTexOpenOverlayRect = new Pyg_RectF (
					480 + (47 * col),
					600 + (77 * row),
					480 + (47 * col) + 47,
					600 + (77 * row) + 77
				);
				mprgIncomingItems [i].mpTexOpenOverlayRect.ConvertPixelToRelative (1023, 1023);
			}
		}

		/// <summary>
		/// The listener receives gestures only while registered; Init does not register it.
		/// </summary>
		public void EnableGestures()
		{
			Pyg_TouchInput.RegisterGestureListener(mpListener);
		}

		public void DisableGestures()
		{
			Pyg_TouchInput.DeregisterGestureListener(mpListener);
		}

		/// <summary>
		/// Clears the selection and fades every tile.
		/// </summary>
		public void UnselectAll() {
			mbItemSelected = false;
			miSelectedItemIdx = -1;
			for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++) {
				mprgItems [i].FadeOut = true;
			}
		}

		/// <summary>
		/// Clears the selection and returns every tile to its unfaded state.
		/// </summary>
		public void SetIdleAll() {
			mbItemSelected = false;
			miSelectedItemIdx = -1;
			for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++) {
				mprgItems [i].FadeOut = false;
			}
		}

		/// <summary>
		/// fTimeInterp is added to each animation counter, so slide-off and rubberband lengths are
		/// measured in its units. Phases must run in this order: tap, then slide-off or nudge, then
		/// rubberband, then incoming placement and quad output.
		/// </summary>
		public void Update(float fTimeInterp)
		{
			int iFirstItemInPageIndex = miCurrentPage * NUM_ITEMS_PER_PAGE;
			int iItemsInPage = NUM_ITEMS_PER_PAGE;
			if ((iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
				iItemsInPage = NUM_ITEMS_PER_PAGE - (iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
			}

			int iFirstItemInIncomingPageIndex = miIncomingPage * NUM_ITEMS_PER_PAGE;
			int iItemsInIncomingPage = NUM_ITEMS_PER_PAGE;
			if ((iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
				iItemsInIncomingPage = NUM_ITEMS_PER_PAGE - (iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
			}
			//
			Vector2 v2TapPos = new Vector2(mpv2TapPos.X, mpv2TapPos.Y);
			mpv2TapPos.X = -1.0f;
			mpv2TapPos.Y = -1.0f;

			if (CDebugSekai.mbDebug_VerboseUpdate)
				Console.WriteLine("U(): SS.UD: CD");
			Boolean tapWasOutsideSelectorItems = true;
			// Only unlocked tiles on the current page react; a tap on a locked tile is treated
			// like a tap outside.
			for (int i = 0; i < iItemsInPage; i++) {
				if (mprgItems [i].mpPosRect.Contains (v2TapPos) && !mprgItems [i].mbLocked) {
					Pyg_SoundManager.mpInstance.PlaySound (CSoundEffects.puu76_sWAV, 1.0f, true);

					// A first tap selects the tile and fades the others; a tap on the tile that is
					// already selected requests the stage instead.
					if (miSelectedItemIdx != i) {

						mbItemSelected = true;
						miSelectedItemIdx = i;

						for (int j = 0; j < NUM_ITEMS_PER_PAGE; j++) {
							if (miSelectedItemIdx != j) {
								mprgItems [j].FadeOut = true;
							} else {
								mprgItems [j].FadeOut = false;
							}
						}
					} else {
						//second touch on same tile. go to next stage
						mbMoveNextStage = true;
					}
					tapWasOutsideSelectorItems = false;
					break;
				}
			}
			// The X/Y test skips frames with no tap.
			if (tapWasOutsideSelectorItems && v2TapPos.X != -1 && v2TapPos.Y != -1) {
				if (miSelectedItemIdx != -1) {
					mbHackPlayDeselectSound = true;
				} else {
					mbHackPlayDeselectSound = false;
				}
				SetIdleAll ();
				mbClearMenuSelection = true;
			}

			//
			if (mbScrollOffScreen)
			{
				// The first frame of a slide-off sets it up: it takes the drag, clears the
				// selection, starts from the current translation, and picks a direction and an
				// incoming page.
				if (mfSlideOff_Count == 0.0f)
				{
					Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect05_sWAV, 1.0f, true);

					//reset the "bounce" factor; recalc lerp begin
					//start off the screen somewhere
					bool bLockAcquired = false;
					float fDragAmt;

					try
					{
						Monitor.Enter(mpoInputMutex, ref bLockAcquired);

						// Negated, so a positive accumulated drag gives a negative amount; zero
						// also counts as "up".
						fDragAmt = -mfNudgeDelta;

						mfNudgeDelta = 0.0f;

					} finally {
						if (bLockAcquired)
						{
							Monitor.Exit(mpoInputMutex);
						}
					}

					//reset overlay displays on quads
					foreach (CSelectorItem selectoritem in mprgItems) {
						selectoritem.FadeOut = false;
					}
					mbItemSelected = false;
					miSelectedItemIdx = -1;
					
					//
					mpv2SlideOff_LerpStart = new Vector2(mprgItems[0].mpv2Trans.X, mprgItems[0].mpv2Trans.Y);

					//
					float fSign = Math.Sign(fDragAmt);
					// Up moves Top - (Bottom + DIST) = -(height + DIST), down moves +(height +
					// DIST); e.g. height 200 and DIST 299.2 give ±499.2, exactly where the
					// incoming page sits.
					if (fSign <= 0.0f)
					{
						//up
						mpv2SlideOff_LerpDest = new Vector2(0.0f, mprgItems[0].mpPosRect.Top - (mprgItems[0].mpPosRect.Bottom + DIST_TO_NEXT_PAGE));
						miIncomingPage = miCurrentPage + 1;
					} else
					{
						//down
						mpv2SlideOff_LerpDest = new Vector2(0.0f, mprgItems[0].mpPosRect.Bottom - (mprgItems[0].mpPosRect.Top - DIST_TO_NEXT_PAGE));
						miIncomingPage = miCurrentPage - 1;
					}
					
					// Wraps across the seven pages, so page 6 up goes to page 0 and page 0 down
					// goes to page 6.
					if (miIncomingPage > 6) {
						//need to reconstruct num pages
						miIncomingPage = 0;
					} else if (miIncomingPage < 0) {
						miIncomingPage = 6;
					}

					//move overlays to the incoming page
					CalcOverlayCoords_OffScreen();

					//
					iFirstItemInIncomingPageIndex = miIncomingPage * NUM_ITEMS_PER_PAGE;
					iItemsInIncomingPage = NUM_ITEMS_PER_PAGE;
					if ((iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
						iItemsInIncomingPage = NUM_ITEMS_PER_PAGE - (iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
					}
					for (int i = 0; i < iItemsInIncomingPage; i++) {
						if (CSaveData.miUnlockedStages [iFirstItemInIncomingPageIndex + i] == 0) {
							mprgIncomingItems [i].mbLocked = true;
						} else {
							mprgIncomingItems [i].mbLocked = false;
						}
					}
					//reset highlight of tile if it was highlighted. for example we have touched a selector item in the "current"/prev frame. Before the tap / drag has been released.
					mbClearMenuSelection = true;
				}

				// The fraction is taken before the count advances, so the first frame shows the
				// start; it is clamped to 1.
				float fLerpInterp = mfSlideOff_Count / (float) miSlideOff_Time;
				if (fLerpInterp > 1.0f) {
					fLerpInterp = 1.0f;
				}
				Vector2 v2Lerped = mpv2SlideOff_LerpStart.Lerp(mpv2SlideOff_LerpDest, fLerpInterp);

				foreach (CSelectorItem selectoritem in mprgItems) {
					selectoritem.mpv2Trans.X = v2Lerped.X;
					selectoritem.mpv2Trans.Y = v2Lerped.Y;
				}

				mfSlideOff_Count += fTimeInterp;

				Boolean bDone;
				if (fLerpInterp >= 1.0f) {
					bDone = true;
				} else {
					bDone = false;
				}

				// At the end the incoming tiles rest where the current ones were, so resetting Y
				// to 0 and switching miCurrentPage to the incoming page leaves the picture
				// unchanged. The rubberband then starts from zero, finishes this same frame and
				// re-enables input.
				if (bDone) {
					mbScrollOffScreen = false;

					//reset the "mprgItems" ones to 0.
					foreach (CSelectorItem selectoritem in mprgItems) {
						selectoritem.mpv2Trans.Y = 0.0f;
					}

					//reset count
					mfSlideOff_Count = 0.0f;

					miCurrentPage = miIncomingPage;

					//
					iFirstItemInPageIndex = miCurrentPage * NUM_ITEMS_PER_PAGE;
					iItemsInPage = NUM_ITEMS_PER_PAGE;
					if ((iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
						iItemsInPage = NUM_ITEMS_PER_PAGE - (iFirstItemInPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
					}
					for (int i = 0; i < iItemsInPage; i++) {
						if (CSaveData.miUnlockedStages [iFirstItemInPageIndex + i] == 0) {
							mprgItems [i].mbLocked = true;
						} else {
							mprgItems [i].mbLocked = false;
						}
					}

					//eat crap overlay
					CalcOverlayCoords();

					//shakey shakey and everything
					mbRubberBand = true;
				}

			} else if (mbNudge)
			{
				// Plain drag: takes the accumulated delta under the lock and moves all current
				// tiles by its negation.
				bool bLockAcquired = false;
				float fDragAmt;
				
				try
				{
					Monitor.Enter(mpoInputMutex, ref bLockAcquired);
					
					fDragAmt = mfNudgeDelta;
					
					mfNudgeDelta = 0.0f;
					
				} finally {
					if (bLockAcquired)
					{
						Monitor.Exit(mpoInputMutex);
					}
				}

				foreach (CSelectorItem selectoritem in mprgItems) {
					selectoritem.mpv2Trans.Y -= fDragAmt;
				}

				mbNudge = false;
			}

			{
				//RUBBAAAAAAAAAND
				if (mbRubberBand && !mbScrollOffScreen){
					// A zero count marks a new rubberband, so the start is taken from slot 0's
					// current translation.
					if (mfRubberBand_Count == 0.0f)
					{
						mpv2RubberBand_LerpStart = new Vector2 (mprgItems [0].mpv2Trans.X, mprgItems [0].mpv2Trans.Y);
					}

					float fLerpInterp = mfRubberBand_Count / (float) miRubberBand_Time;
					if (fLerpInterp > 1.0f)
					{
						fLerpInterp = 1.0f;
					}

					Vector2 v2Lerped = mpv2RubberBand_LerpStart.Lerp(mpv2RubberBand_LerpEnd, fLerpInterp);

					foreach (CSelectorItem selectoritem in mprgItems) {
						selectoritem.mpv2Trans.X = v2Lerped.X;
						selectoritem.mpv2Trans.Y = v2Lerped.Y;

						//SPECIAL HARDCODED FORCE STOP
						if (selectoritem.mpv2Trans.Length () < 1.0f) {
							selectoritem.mpv2Trans.X = selectoritem.mpv2Trans.Y = 0.0f;
						}
					}
					
					mfRubberBand_Count += fTimeInterp;

					// Back at rest: all input blocks and animation flags clear.
					if (mprgItems[0].mpv2Trans.Y == 0.0f)
					{
						mbScrollOffScreen = false;
						mbNudge = false;
						mbIgnoreTaps = false;
						mbIgnoreDrags = false;

						mbRubberBand = false;
						mfRubberBand_Count = 0.0f;
					}

					//TOUCH RUBBERBAND SOUND:
					mfRubberbandSoundCount += fTimeInterp;
					// Clicks every 30 / 5 = 6 units while springing back; the counter carries over
					// between rubberbands.
					if (mfRubberbandSoundCount > ((float)miRubberBand_Time)/5.0f) {
						Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.kachi10_sWAV, 1.0f, true);
						mfRubberbandSoundCount = 0.0f;
					}
				}//RUBBERBANDJFK
			}

			{//AQUAAAAA
			
				// Every frame chooses the neighbour page from slot 0's translation: Y <= 0 gives
				// the next page, positive Y gives the previous one, both wrapped into 0..6.
				int iSign = 0;
				{
					//sfx

					//determine where those last items are going to be
					Vector2 v2LastSelectorPos = new Vector2(0.0f, 0.0f);
					v2LastSelectorPos.X = mprgItems[0].mpv2Trans.X;
					v2LastSelectorPos.Y = mprgItems[0].mpv2Trans.Y;

					if (v2LastSelectorPos.Y <= 0.0f) {
						iSign = 1;
					} else {
						iSign = -1;
					}

					miIncomingPage = miCurrentPage + iSign;
					if (miIncomingPage > 6) {
						//need to reconstruct num pages
						miIncomingPage = 0;
					} else if (miIncomingPage < 0) {
						miIncomingPage = 6;
					}

					//move overlays to the incoming page
					if (CDebugSekai.mbDebug_VerboseUpdate)
						Console.WriteLine("U(): SS.UD: CalcOL");
					CalcOverlayCoords_OffScreen(); //CRITCAL PONIT

					//
					iFirstItemInIncomingPageIndex = miIncomingPage * NUM_ITEMS_PER_PAGE;
					iItemsInIncomingPage = NUM_ITEMS_PER_PAGE;
					if ((iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE) > NUM_TOTAL_ITEMS) {
						iItemsInIncomingPage = NUM_ITEMS_PER_PAGE - (iFirstItemInIncomingPageIndex + NUM_ITEMS_PER_PAGE - NUM_TOTAL_ITEMS);
					}

					for (int i = 0; i < iItemsInIncomingPage; i++) {
						if (CSaveData.miUnlockedStages [iFirstItemInIncomingPageIndex + i] == 0) {
							mprgIncomingItems [i].mbLocked = true;
						} else {
							mprgIncomingItems [i].mbLocked = false;
						}

						// The incoming tiles take the current translation so both pages move
						// together.
						mprgIncomingItems [i].mpv2Trans.X = v2LastSelectorPos.X;
						mprgIncomingItems [i].mpv2Trans.Y = v2LastSelectorPos.Y;
					}

					//
					for (int i = 0; i < NUM_ITEMS_PER_PAGE; i++) {
						if (v2LastSelectorPos.Y < 0.0f)
						{
							//bring it down? or bounced all the way up because we came from the top.
							mprgIncomingItems[i].mpPosRect.Top = mprgItems[i].mpPosRect.Bottom + DIST_TO_NEXT_PAGE;
						} else {
							// Either way the incoming tile's top is height + DIST from the current
							// tile's top; below when Y < 0, otherwise above.
							mprgIncomingItems[i].mpPosRect.Top = mprgItems[i].mpPosRect.Top - DIST_TO_NEXT_PAGE - mprgIncomingItems[i].mpPosRect.Height;
						}
					}

					//move overlays to the incoming page
					if (CDebugSekai.mbDebug_VerboseUpdate)
						Console.WriteLine("U(): SS.UD: CalcOL2");
					CalcOverlayCoords_OffScreen(); //CRITCAL PONIT

					//START REALLY HERE. LOOP FOR EACH DISPLAY.
				}

				//
				for (int i = 0; i < iItemsInPage; i++)
				{
					//main = mprgItems, always on screen
					mprgItems[i].Update(fTimeInterp);
					// Only slots holding real stages emit quads; the selected one grows and the
					// others shrink each frame.
					mprgItems[i].AddQuads(mpBatch);

					if (i == miSelectedItemIdx) {
						mprgItems[i].GrowScale(fTimeInterp);
					} else {
						mprgItems[i].ShrinkScale(fTimeInterp);
					}
				}
				
				// Incoming tiles only add quads; they get no Update or scaling.
				for (int i = 0; i < iItemsInIncomingPage; i++)
				{
					mprgIncomingItems[i].AddQuads(mpBatch);
				}
			}
		}

		/// <summary>
		/// Uploads the projection-view matrix as the WVP uniform and draws everything Update added
		/// to the batch.
		/// </summary>
		public void Render()
		{
			//
			Pyg_UniformFormat_M4 pmMatrices = new Pyg_UniformFormat_M4();
			pmMatrices.mpm4WVP = Pyg_Graphics.mpInstance.mpm4PV;

			//
			mpBatch.SetUniformData(pmMatrices);
			mpBatch.RenderQuads();
		}

		/// <summary>
		/// Removes the batch from the batch manager and detaches the listener from touch input.
		/// </summary>
		public void Destroy()
		{
			if (mpBatch != null)
			{
				Pyg_Graphics.BatchMgr.RemoveBatch(mpBatch);
				mpBatch = null;
			}

			Pyg_TouchInput.DeregisterGestureListener(mpListener);
			mpListener = null;
		}

	}
}
