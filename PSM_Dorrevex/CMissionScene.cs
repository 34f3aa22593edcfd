/*
 * Runs one mission stage as a scene. Initialize prepares the camera, unit lists and helpers.
 * Loading then reads the stage's spawn table and starting positions, loads textures and sprites,
 * wires HUD buttons and touch gestures, places the starting eggs and seeds, and switches to the
 * running state. Each running update processes gestures, then advances a step machine whose
 * simulation step spawns table rows as stage time passes, applies tap and reticule zaps, updates
 * every unit list and tests the stage's clear and fail delegates. Leaving saves progress and picks
 * the next scene, and any save or disk-space failure goes to the error scene.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;


namespace PSM_Dorrevex {
	/// <summary>
	/// Mission Scene
	/// </summary>	
	public class CMissionScene : CDorrevex_SceneBase {
		
		#region Constants
		/// <summary>
		/// Step values drive the switches in Update_Running and Render_Running. The normal order is
		/// FADEIN, then SHOWFIRSTMISSION once the fade passes full alpha, then PAUSE while the
		/// mission panel is open, then WAIT, where the simulation actually runs. PAUSE returns to
		/// WAIT whenever the HUD reports it may unpause, so HUD panels reuse this same pause path.
		/// </summary>
		private const int STEP_MISN_FADEIN			= 1;
		private const int STEP_MISN_WAIT			= 2;
		private const int STEP_MISN_FADEOUT			= 3;
		private const int STEP_MISN_PAUSE			= 4;
		private const int STEP_MISN_SHOWFIRSTMISSION = 5;
		private const int STEP_MISN_SHOWHINT        = 6;
		
		/// <summary>
		/// UpdateScene only handles LOADING and RUNNING, and Render only handles EXIT and RUNNING.
		/// Once Update_Running sets EXIT or OPEN_BOOK, no update logic runs again, so the
		/// save-and-leave block cannot repeat. In EXIT the last running view keeps being drawn.
		/// </summary>
		private const int STATE_MISN_EXIT			= 2;
		private const int STATE_MISN_LOADING		= 3;
		private const int STATE_MISN_OPEN_BOOK		= 4;
		private const int STATE_MISN_RUNNING		= 100;
		
		/// <summary>
		/// Written to miNextScene when the mission ends. TITLE follows a normal exit, BICHO follows
		/// a book request from the HUD, and ERROR follows any failed save or a lack of disk space.
		/// </summary>
		private const int NEXT_SCENE_TITLE			= CUtil.CHALLENGE;	// 3
		private const int NEXT_SCENE_BICHO			= CUtil.BOOK;		// 5
		private const int NEXT_SCENE_ERROR			= CUtil.ERROR;		// 6
		
		/// <summary>
		/// Folder holding both per-stage data files, stage&lt;N&gt;.dat and stage_s&lt;N&gt;.dat,
		/// where N is miStageNum.
		/// </summary>
		private const string STAGE_FILE_PATH		= "/Application/res/stage/";
		
		/// <summary>
		/// The move handlers count events in miTouchSoundCount and play their sound only once the
		/// count exceeds this value. They then reset the count, so at most one move sound plays per
		/// 16 events.
		/// </summary>
		public const int TOUCH_SOUND_TIME			= 15;
		#endregion
		
		
		#region Variables
		#region Step Variables
		// Fade Variables
		
		float mfAlphaFade;
		/// <summary>
		/// FadeIn and FadeOut change mfAlphaFade by 255 / miFadeTime / 255 per update. With 20 that
		/// is 0.05 per step, so a full fade takes about 20 updates.
		/// </summary>
		int miFadeTime = 20;
		#endregion
		
		#region Mission Enemy Position Variables
		// Enemy Init Map Data and Enemy Entity Map Tables
		public static int miStageCount          = 0;
        /// <summary>
        /// mfStageCount advances by mfInterp on every WAIT update. mfPrevStageCount holds its value
        /// from before that advance, and miStageCount above is its truncated int. They are static
        /// so other classes can read stage time, and LoadMissionData resets all three to zero for
        /// each stage.
        /// </summary>
        public static float mfStageCount        = 0.0f;
        public static float mfPrevStageCount    = 0.0f;
	
		/// <summary>
		/// Selects the stage files, music, background, mission and hint text, clear and fail
		/// delegates, and the unlock slot saved on exit. It must hold the right value before
		/// Loading runs.
		/// </summary>
		public int miStageNum;
		
		//for enemy
		private int miNME_MapSize;
		/// <summary>
		/// Parallel arrays with one slot per row of stage&lt;N&gt;.dat, sized by the file header.
		/// Each row gives the stage time at which it fires, an X, a Y and a kind. miNME_MapSize is
		/// the row count that every loop over them uses.
		/// </summary>
		private int[] miNME_Count;
		private int[] miNME_MapX;
		private int[] miNME_MapY;
		private int[] miNME_Kind;
		
		//for position
		private int miPOS_MapSize;
		/// <summary>
		/// Parallel arrays from stage_s&lt;N&gt;.dat holding the X, Y and kind of each starting
		/// unit. CreateEntities turns these rows into eggs and seeds.
		/// </summary>
		private int[] miPOS_MapX;
		private int[] miPOS_MapY;
		private int[] miPOS_Kind;
		#endregion
		
		#region Mission Ending Variables
		// Mission Ending Position and Player Win/Lose state variables
		private CMissionEnd mpMissionChecks;
		
		/// <summary>
		/// Chosen per stage by CMissionEnd in LoadMissionData. WinLoseCheck calls them on each
		/// simulation update, and a true result means the stage is cleared or failed.
		/// </summary>
		private MissionClearCheck mdelClearCheck;
		private MissionFailCheck mdelFailCheck;
		
		/// <summary>
		/// Latched outcomes. Once either is true, WinLoseCheck stops calling both delegates, so a
		/// mission can't flip from win to lose.
		/// </summary>
		private bool mbMissionWin;
		private bool mbMissionLose;
		
		/// <summary>
		/// Time accumulated since the mission was won or lost. Zero marks the first frame of the
		/// ending sequence, which is when music stops and input is disabled.
		/// </summary>
		private float mfEndCount;
		
		/// <summary>
		/// mbSaveStageUnlocks tells the exit block whether to mark this stage in
		/// CSaveData.miUnlockedStages. mbExitScene, like the HUD's own flag of the same name,
		/// starts that exit block.
		/// </summary>
		private bool mbSaveMoriPower;
		private bool mbSaveStageUnlocks;
		
		private bool mbExitScene;
		#endregion
		
		#region Gesture/Touch Variables
		// Gesture and Touch Control Variables
		private Pyg_GestureListener mpListener;
		
		/// <summary>
		/// Finger positions from the previous pinch event. PinchMoveHandler replaces them after
		/// every move, so zoom direction and amount come from per-event change, not from the
		/// gesture's start.
		/// </summary>
		private Vector2 v2PinchA;
		private Vector2 v2PinchB;
		
		/// <summary>
		/// Midpoint of the two fingers when the pinch began. It stays the zoom focus for the whole
		/// pinch because PinchMoveHandler never updates it.
		/// </summary>
		private Vector2 v2PinchMP;
		
		/// <summary>
		/// Screen position of the long press. Each move event shifts it, and Render_Running points
		/// the PiP arrow at it.
		/// </summary>
		private Vector2 mpv2LongPressPos;
		
		/// <summary>
		/// Shared by the drag, pinch and long-press move handlers to throttle their sounds. A
		/// long-press start resets it to zero.
		/// </summary>
		private int miTouchSoundCount;
		#endregion
		
		#region ZapCenter Variables
		// Zap List
		public List<CGodZap> mpGodZapList;
		/// <summary>
		/// TapUpHandler appends to mpGodZapList. Each simulation update, CopyGodZaps moves
		/// everything into the copy, which CheckAllGodZaps, CheckAllSelection and ApplyGodZaps then
		/// read. Zaps queued during this update's ProcessGestures are therefore handled later in
		/// the same update.
		/// </summary>
		public List<CGodZap> mpGodZapList_Copy;
		
		// Inside Camera Ray Hit Box
		public Pyg_RectF mpSelectCollisionBox;
		
		// Selection
		public bool mbZapSelected;
		#endregion
		
		#region Entity and UI Variables
		// HUD
		private CHUD mpHUD;
		
		// Units
		private CUnitList mpSeed;
		/// <summary>
		/// mpSeed and mpTamago hold the starting seeds and eggs placed by CreateEntities. Every
		/// list here is also published through a static CUtil reference, and most are entered in
		/// CUtil.mpKindListLookup by CreateUnitLists.
		/// </summary>
		private CUnitList mpTamago;
		
		/// <summary>
		/// Registered under KIND_YOUBUN_KARE. CheckAllSelection drops any reticule selection of
		/// this kind.
		/// </summary>
		private CUnitList mpKare;
		
		/// <summary>
		/// mpShitai holds KIND_SHITAI units, which also can't stay selected. mpYoubun is registered
		/// under two plain numeric keys.
		/// </summary>
		private CUnitList mpShitai;
		private CUnitList mpYoubun;
		
		/// <summary>
		/// mpEffect holds KIND_EFFECT units. mpTama collects seven different kinds.
		/// </summary>
		private CUnitList mpEffect;
		private CUnitList mpTama;
		
		// Enemy Lists
		private CUnitList mpTeki;
		
		// Animals
		private CUnitList mpHana;
		/// <summary>
		/// One list per seed or egg kind. Each is updated, culled, zap-checked and
		/// selection-checked separately in the update methods below.
		/// </summary>
		private CUnitList mpKonohana;
		private CUnitList mpNGK;
		private CUnitList mpNawate;
		private CUnitList mpKoboreguchi;
		private CUnitList mpTen;
		private CUnitList mpTenRed;
		private CUnitList mpThirteen;
		private CUnitList mpGamou;
		private CUnitList mpTamatukuri;
		private CUnitList mpZusi;
		
		/// <summary>
		/// Units are added to these during the update. AddAllSpriteQuads turns them into quads, and
		/// every step clears them at its end. They are not in the kind lookup, so Destroy does not
		/// reach them.
		/// </summary>
		private CUnitList mpDrawList;
		private CUnitList mpPiPDrawList;
		
		private List<string> mpDestroySpriteList;
		
		// Arena
		private CArena mpArena;
		
		// CSelectReticule
		private CSelectReticule mpReticule;
		
		// CSecretEditor
		private CSecretEditor mpEditor;
		
		// CShadowMgr
		private CShadowMgr mpShadowMgr;
		#endregion
		
		#region Loading Screen
		/// <summary>
		/// Exists from Loading until Destroy. Update_Loading checks it for null and for
		/// mbInitFinished before updating it.
		/// </summary>
		private CLoadingScreen mpLoadingScreen;
		#endregion
		#endregion
		
		#region INITIALIZATION
		/// <summary>
		/// Prepares the scene before Loading. The view is 800 arena units wide with a height that
		/// follows the screen aspect, it is bounded by an 800 x 600 window, and it can zoom in to
		/// 300 units wide. The method then creates the unit lists and helper objects and sets
		/// LOADING/FADEIN. Loading does the file and texture work.
		/// </summary>
		public override void Initialize() {
			CUtil.mpCurTime = DateTime.Now;
			// Initialize Orthographic Camera and Matrices
			InitCamera();
			
			Pyg_RectF rect = new Pyg_RectF();
			rect.Left = 0;
			rect.Top = 0;
			rect.Width = 800.0f;
			// Dividing by the aspect ratio keeps the arena unstretched. A 960 x 544 screen, with
			// aspect about 1.765, gives a view of 800 x about 453.
			rect.Height = 800.0f / Pyg_Graphics.mpInstance.GContext.Screen.AspectRatio;
			
			mpCamera.SetViewRect(rect);
			
			rect.Width = 800.0f;
			rect.Height = 600.0f;
			// Camera limits: pans are bounded by the 800 x 600 rect, and zoom-in stops at 300
			// wide, which is about 170 tall on a 960 x 544 screen.
			mpCamera.SetViewBoundsWindow(rect);
			mpCamera.SetMinWidthHeight(300.0f, 300.0f / Pyg_Graphics.mpInstance.GContext.Screen.AspectRatio);
			
			InitMatrices();
			
			// Create Unit lists
			CreateUnitLists();
			
			// Set Startup background color to black (so our start title scene background shows)
			Pyg_Graphics.mpInstance.GContext.SetClearColor(0, 0, 0, 0);
			
			// The zap lists must exist before any gesture handler can queue a tap. Gestures are
			// only set up later in Loading.
			mpGodZapList 		= new List<CGodZap>();
			mpGodZapList_Copy 	= new List<CGodZap>();
			
			mpArena 			= new CArena();
			
			mpReticule			= new CSelectReticule();
			// Placeholder selection box at the origin. The long-press handlers replace it with a
			// 20 x 20 box centred in the PiP window.
			mpSelectCollisionBox = new Pyg_RectF(0, 0, 64, 64);
			
			mpShadowMgr			= new CShadowMgr();
			
			mpEditor			= new CSecretEditor();
			
			// Published so unit code elsewhere can reach this scene's shadow manager through
			// CUtil.
			CUtil.mpShadowMgrRef = this.mpShadowMgr;
			
			mbMissionWin		= false;
			mbMissionLose		= false;
			
			Pyg_Text.SetTextColor(255, 255, 255);
			
			mbProcessGesturesDuringWait = true;
			
			miStep 				= STEP_MISN_FADEIN;
			
			// In LOADING, UpdateScene runs only Update_Loading and Render draws nothing, until
			// Loading finishes and sets RUNNING.
			miState 			= STATE_MISN_LOADING;
		}
		
		/// <summary>
		/// Picks the background track from miStageNum through independent if tests. Stage values
		/// are distinct, so at most one test matches.
		/// </summary>
		private void StartBGM() {
			// When this CUtil flag is set, one fixed track plays and the per-stage choice is
			// skipped.
			if(CUtil.bPlaySakamotoMusic) {
				Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.sakamoto_kyoujuu_1);
				return;
			}
            // Stages 1 to 50 map to one of four challenge tracks, 53 to 55 each have their own
            // track, and 57 reuses a challenge track. Stages 51, 52, 56 and values outside 1 to 57
            // start no music.
            if(miStageNum == 1) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 2) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 3) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 4) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 5) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 6) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 7) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 8) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 9) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 10) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 11) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 12) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 13) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 14) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 15) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 16) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 17) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
            if(miStageNum == 18) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 19) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 20) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_finish);
            }
            if(miStageNum == 21) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_finish);
            }
            if(miStageNum == 22) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 23) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_finish);
            }
            if(miStageNum == 24) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 25) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 26) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 27) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_finish);
            }
            if(miStageNum == 28) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_finish);
            }
            if(miStageNum == 29) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 30) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 31) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 32) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 33) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 34) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 35) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 36) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 37) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 38) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 39) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 40) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 41) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 42) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 43) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 44) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 45) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 46) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 47) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 48) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 49) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_battle);
            }
            if(miStageNum == 50) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_up);
            }
            if(miStageNum == 53) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.campain1);
            }
            if(miStageNum == 54) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.campain2);
            }
            if(miStageNum == 55) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.campain3);
            }
            if(miStageNum == 57) {
			    Pyg_MusicManager.mpInstance.PlayMusic(CMusicIDs.chall_grow_start);
            }
			
		}
		#endregion
		
		
		#region LOADING
		/// <summary>
		/// Runs the whole load synchronously. It calls LoadingUpdateAndRender between steps so the
		/// loading screen keeps being drawn. The order matters. Mission data comes first because
		/// texture and sprite loading ask MapHasEnemy which enemy images are needed. Textures
		/// precede sprites because CreateEnemySprites only builds sprites for loaded textures.
		/// Gestures precede the HUD because button handlers use mpListener. Sprites precede
		/// entities because CreateEntities fetches tile sprites by name.
		/// </summary>
		public override void Loading() {
			mpLoadingScreen = new CLoadingScreen();
			mpLoadingScreen.Init();
			LoadingUpdateAndRender();
			
			// Fills the spawn table, the start positions, the clear and fail delegates and the
			// mission events that the later steps depend on.
			LoadMissionData();
			
			LoadingUpdateAndRender();
			
			// Includes the stage-dependent enemy textures, which are loaded last inside
			// LoadTextures.
			LoadTextures();
			LoadingUpdateAndRender();
			
			CreateBatches();
			LoadingUpdateAndRender();
			
			
			// Only builds the listener. It receives no touches until EnableTouchControls registers
			// it, which happens when the HUD requests it.
			InitGestures();
			LoadingUpdateAndRender();
			
			CreateHUD();
			LoadingUpdateAndRender();
			
			CreateSprites();
			LoadingUpdateAndRender();
			
			// Static sprite preloads of two unit classes. They run after CreateSprites, before any
			// unit of those kinds exists.
			CUnitEffect.PreLoadSprites();
			
			CUnitTama.PreLoadSprites();
			LoadingUpdateAndRender();
			
			// Needs the animation tables and tile sprites created above, because each starting
			// unit takes an animation and sprite reference immediately.
			CreateEntities();
			LoadingUpdateAndRender();
			
			CPiPFeature.Init();
			LoadingUpdateAndRender();
			
			mpReticule.InitReticule();
			mpShadowMgr.Init();
			mpEditor.Init();
			LoadingUpdateAndRender();
			
			//Start the BGM
			StartBGM();
			
			// Setting RUNNING last means the first Update_Running starts the fade from mfAlphaFade
			// at zero.
			miStep = STEP_MISN_FADEIN;
			
			miState = STATE_MISN_RUNNING;
		}
		#endregion
		
		
		#region RENDER CYCLE
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public override bool Render() {
			// EXIT keeps drawing the running view after the mission ends, even though updates have
			// stopped. LOADING draws nothing here because Loading renders its own frames.
			// Render_Running swaps the buffers itself and always returns false, which is passed
			// through unchanged.
			bool bDoSwap = false;
			
			switch(miState) {
				case STATE_MISN_EXIT:
					bDoSwap = Render_Running();
					break;
				
				case STATE_MISN_RUNNING:
					bDoSwap = Render_Running();
					break;
			}
			
			return bDoSwap;
		}
		#endregion
		
		
		#region STATE: UPDATE SCENE METHOD
		public override void UpdateScene() {
			
			// EXIT and OPEN_BOOK have no case, so once Update_Running sets either state, the
			// simulation and its exit handling stop running.
			switch(miState) {
				case STATE_MISN_LOADING:
					Update_Loading();
					break;
				
				case STATE_MISN_RUNNING:
					Update_Running();
					break;
			}
			
		}
		
		public override void UpdateLoop() {
			// Loops until mbStopUpdate is set. It pumps platform events before every scene update
			// so input and system notifications reach the gesture layer.
			while(mbStopUpdate == false) {
				SystemEvents.CheckEvents();
				UpdateScene();
			}
		}
		#endregion
		
		
		#region POSTRUN and CLEANUP
		/// <summary>
		/// Releases what Loading created. The HUD goes first, then batch and sprite data, fixed
		/// textures and the stage's enemy textures, then the PiP feature and every registered unit
		/// list. mpHUD must already exist, so this assumes Loading ran.
		/// </summary>
		public override void Destroy() {
			// This isn't really a singleton yet, so make sure we don't null it out in the middle of another thread's loading render
			if(mpLoadingScreen != null) {
				mpLoadingScreen.Destroy();
				mpLoadingScreen = null;
			}
			
			mpHUD.Destroy();
			
			DestroyBatches();
			
			DestroySprites();
			
			UnloadTextures();
			
			// The enemy textures are picked by scanning the spawn table, so the table must still
			// hold this stage's rows when this runs.
			UnloadEnemyTextures();
			
			CPiPFeature.Destroy();
			
			// Lists are destroyed through the kind lookup. A list registered under several keys,
			// such as mpTama under seven, receives Destroy once per key. Clearing the lookup lets
			// the next scene's CreateUnitLists start from an empty table.
			if(CUtil.mpKindListLookup != null) {
				foreach(KeyValuePair<int, CUnitList> kvp in CUtil.mpKindListLookup) {
					kvp.Value.Destroy();
				}
				CUtil.mpKindListLookup.Clear();
			}
		}
		#endregion
		
		
		#region UNIT CREATION METHODS
		/// <param name="unitKind">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <param name="iAshu">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <param name="posx">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="posy">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <returns>
		/// A <see cref="CUnitBase"/>
		/// </returns>
		public static CUnitBase CreateUnit(
			int unitKind,
			int iAshu,
			float posx,
			float posy
		) {
			// Maps a kind constant to a new unit at (posx, posy). Seed and egg kinds receive
			// iAshu. The KIND_TEKI_* kinds take only the position, so iAshu is ignored for them.
			// SpawnEnemies, the caller in this class, always passes 0 for it.
			CUnitBase rval = null;
			
			switch(unitKind) {
				// Seeds
				case CUtil.KIND_HANA:				rval = new CUnitHana(iAshu, posx, posy);				break;
				case CUtil.KIND_KONOHANA:			rval = new CUnitKonohana(iAshu, posx, posy);			break;
				case CUtil.KIND_NGK:				rval = new CUnitNGK(iAshu, posx, posy);					break;
				case CUtil.KIND_NAWATE:				rval = new CUnitNawate(iAshu, posx, posy);				break;
				case CUtil.KIND_KOBOREGUCHI:		rval = new CUnitKoboreguchi(iAshu, posx, posy);			break;
				
				// Eggs
				case CUtil.KIND_TEN:				rval = new CUnitTen(iAshu, posx, posy);					break;
				case CUtil.KIND_TEN_RED:			rval = new CUnitTenRed(iAshu, posx, posy);				break;
				case CUtil.KIND_THIRTEEN:			rval = new CUnitThirteen(iAshu, posx, posy);			break;
				case CUtil.KIND_GAMOU:				rval = new CUnitGamou(iAshu, posx, posy);				break;
				case CUtil.KIND_TAMATUKURI:			rval = new CUnitTamatukuri(iAshu, posx, posy);			break;
				case CUtil.KIND_ZUSI:				rval = new CUnitZusi(iAshu, posx, posy);				break;
				
				// Enemies
				case CUtil.KIND_TEKI_SUMI:			rval = new CUnitSumi(posx, posy);						break;
				case CUtil.KIND_TEKI_SUMIYOSHI:		rval = new CUnitSumiyoshi(posx, posy);					break;
				case CUtil.KIND_TEKI_SUMINOE:		rval = new CUnitSuminoe(posx, posy);					break;
				case CUtil.KIND_TEKI_MARUBIRU:		rval = new CUnitMarubiru(posx, posy);					break;
				case CUtil.KIND_TEKI_TUTENKAKU:		rval = new CUnitTutenkaku(posx, posy);					break;
				case CUtil.KIND_TEKI_DAINICHI:		rval = new CUnitDainichi(posx, posy);					break;
				case CUtil.KIND_TEKI_GURANSYATO:	rval = new CUnitGuransyato(posx, posy);					break;
				case CUtil.KIND_TEKI_NAKAMOZU:		rval = new CUnitNakamozu(posx, posy);					break;
				case CUtil.KIND_TEKI_SUITA:			rval = new CUnitSuita(posx, posy);						break;
				case CUtil.KIND_TEKI_TANIYON:		rval = new CUnitTaniyon(posx, posy);					break;
				case CUtil.KIND_TEKI_TONDABAYASHI:	rval = new CUnitTondabayashi(posx, posy);				break;
				
				// Any kind without a case is only logged, and the method returns null.
				default: Console.WriteLine("Tried to create invalid unit! Kind#:" + unitKind);	break;
			}
			
			return rval;
		}
		
		/// <summary>
		/// The stage number picks the background. 50 or below, including 0, gives haikei1.png; 53
		/// to 55 give haikei2.png; 57 gives haikei3.png. Other stages get an empty name.
		/// LoadTextures, CreateSprites and UnloadTextures all call this, so they agree on the file.
		/// </summary>
		private string GetBackgroundFilename() {
			string backgroundFilename = "";
			
			if(miStageNum <= 50) {
				backgroundFilename = "haikei1.png";
			}else if(miStageNum == 53 || miStageNum == 54 || miStageNum == 55) {
				backgroundFilename = "haikei2.png";
			}else if(miStageNum == 57) {
				backgroundFilename = "haikei3.png";
			}
			
			return backgroundFilename;
		}
		
		/// This List Lookup Requires You to add an entry for every enemy and egg kind
		private void CreateUnitLists() {
			
			// Creates every CUnitList and publishes it through a static CUtil reference, so units
			// and managers outside this class reach the same objects. The two draw lists are only
			// published. The others are also entered in CUtil.mpKindListLookup by kind, and
			// several kinds can share one list. This must run once per Initialize, after Destroy
			// has cleared the lookup.
			mpDrawList = new CUnitList();
			CUtil.mpDrawListRef = mpDrawList;
			
			mpPiPDrawList = new CUnitList();
			CUtil.mpPiPDrawListRef = mpPiPDrawList;
			
			mpSeed			= new CUnitList();
			CUtil.mpSeedListRef = mpSeed;
			CUtil.mpKindListLookup.Add(CUtil.KIND_SEED, 			mpSeed);
			
			mpTamago			= new CUnitList();
			CUtil.mpTamagoListRef = mpTamago;
			CUtil.mpKindListLookup.Add(CUtil.KIND_TAMAGO, 			mpTamago);
			
			mpYoubun 			= new CUnitList();
			CUtil.mpYoubunListRef = mpYoubun;
			// Two literal kind numbers, with no named constant here, both map to the same list.
			CUtil.mpKindListLookup.Add(71, 							mpYoubun);
			CUtil.mpKindListLookup.Add(70, 							mpYoubun);
			
			mpEffect			= new CUnitList();
			CUtil.mpEffectListRef = mpEffect;
			CUtil.mpKindListLookup.Add(CUtil.KIND_EFFECT, 			mpEffect);
			
			// Seven kinds share mpTama, so any lookup by one of these kinds reaches this single
			// list.
			mpTama				= new CUnitList();
			CUtil.mpTamaListRef = mpTama;
			CUtil.mpKindListLookup.Add(CUtil.KIND_EFFECT_TAMA, 		mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_EFFECT_TAMAHIT, 	mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TAMA, 			mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TAMA_RED, 		mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_FIRE, 			mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_SNOW, 			mpTama);
			CUtil.mpKindListLookup.Add(CUtil.KIND_BIRDHIT, 			mpTama);
			
			// Twelve KIND_TEKI_* keys share mpTeki. SpawnEnemies adds through CUtil.mpTekiListRef,
			// which is this same object.
			mpTeki				= new CUnitList();
			CUtil.mpTekiListRef = mpTeki;
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_SUMI, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_SUMIYOSHI, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_SUMINOE, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_SUITA, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_NAKAMOZU, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_TANIYON, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_TONDABAYASHI, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_TUTENKAKU, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_GURANSYATO, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_MARUBIRU, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_DAINICHI, mpTeki);
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEKI_MISSION_BEGIN, mpTeki);
			
			mpKare				= new CUnitList();
			CUtil.mpKareListRef = mpKare;
			CUtil.mpKindListLookup.Add(CUtil.KIND_YOUBUN_KARE, mpKare);
			
			mpHana				= new CUnitList();
			CUtil.mpHanaListRef = mpHana;
			CUtil.mpKindListLookup.Add(CUtil.KIND_HANA, mpHana);
			
			mpKonohana			= new CUnitList();
			CUtil.mpKonohanaListRef = mpKonohana;
			CUtil.mpKindListLookup.Add(CUtil.KIND_KONOHANA, mpKonohana);
			
			mpNGK				= new CUnitList();
			CUtil.mpNGKListRef = mpNGK;
			CUtil.mpKindListLookup.Add(CUtil.KIND_NGK, mpNGK);
			
			mpNawate			= new CUnitList();
			CUtil.mpNawateListRef = mpNawate;
			CUtil.mpKindListLookup.Add(CUtil.KIND_NAWATE, mpNawate);
			
			mpKoboreguchi		= new CUnitList();
			CUtil.mpKoboreguchiListRef = mpKoboreguchi;
			CUtil.mpKindListLookup.Add(CUtil.KIND_KOBOREGUCHI, mpKoboreguchi);
			
			mpTen				= new CUnitList();
			CUtil.mpTenListRef = mpTen;
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEN, mpTen);
			
			mpShitai			= new CUnitList();
			CUtil.mpShitaiListRef = mpShitai;
			CUtil.mpKindListLookup.Add(CUtil.KIND_SHITAI, mpShitai);
			
			mpTenRed			= new CUnitList();
			CUtil.mpTenRedListRef = mpTenRed;
			CUtil.mpKindListLookup.Add(CUtil.KIND_TEN_RED, mpTenRed);
			
			mpThirteen 			= new CUnitList();
			CUtil.mpThirteenListRef = mpThirteen;
			CUtil.mpKindListLookup.Add(CUtil.KIND_THIRTEEN, mpThirteen);
			
			mpGamou		 		= new CUnitList();
			CUtil.mpGamouListRef = mpGamou;
			CUtil.mpKindListLookup.Add(CUtil.KIND_GAMOU, mpGamou);
			
			mpZusi		 		= new CUnitList();
			CUtil.mpZusiListRef = mpZusi;
			CUtil.mpKindListLookup.Add(CUtil.KIND_ZUSI, mpZusi);
			
			mpTamatukuri 		= new CUnitList();
			CUtil.mpTamatukuriListRef = mpTamatukuri;
			CUtil.mpKindListLookup.Add(CUtil.KIND_TAMATUKURI, mpTamatukuri);
		}
		#endregion
		
		
		#region BATCH CREATION METHODS
		private void CreateBatches() {
			
			// Class-wide sprite batch setup, done once per load with 6000 as its argument.
			// DestroySprites later releases its shared data through ClearSharedData.
			Pyg_SpriteBatch.InitSpriteBatchClass(6000);
		}
		#endregion
		
		
		#region BATCH DESTRUCTION METHODS
		private void DestroyBatches() {
			
		}
		#endregion
		
		
		#region SPRITE CREATION
		#region ASSET LOADING METHODS
		/// <summary>
		/// Loads only the images the spawn table needs. Each KIND_TEKI_* kind found by MapHasEnemy
		/// loads its files, or every kind does when the debug flag is on. The IsTextureLoaded guard
		/// keeps a shared file from loading twice. Each group ends with a loading-screen frame.
		/// Kinds not tested here load nothing.
		/// </summary>
		private void LoadEnemyTextures() {
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("START - Enemy Smart Texture Loading");
			}
			
			// sumi01.png serves SUMI, SUMIYOSHI, SUMINOE and GURANSYATO, so a stage with all four
			// loads it once, on the first matching test.
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "sumi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMIYOSHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "sumi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMINOE) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "sumi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUITA) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("suita01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "suita01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_DAINICHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("dainichi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "dainichi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_NAKAMOZU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("nakamozu01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "nakamozu01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TANIYON) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("taniyon01a.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "taniyon01a.png", PixelFormat.Rgba);
				}
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("taniyon01b.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "taniyon01b.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TONDABAYASHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("tondabayashi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tondabayashi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TUTENKAKU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("tutenkaku01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tutenkaku01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			// This kind loads two sheets: its own and the shared sumi01.png.
			if(MapHasEnemy(CUtil.KIND_TEKI_GURANSYATO) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("guransyato01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "guransyato01.png", PixelFormat.Rgba);
				}
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "sumi01.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_MARUBIRU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("marubiru01a.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "marubiru01a.png", PixelFormat.Rgba);
				}
				if(!Pyg_Graphics.TextureMgr.IsTextureLoaded("marubiru01b.png")) {
					Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "marubiru01b.png", PixelFormat.Rgba);
				}
				LoadingUpdateAndRender();
			}
			
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("END - Enemy Smart Texture Loading");
			}
		}
		
		/// <summary>
		/// Loads the fixed set every stage uses: the background, the lupe, mask, black and stencil
		/// images, system and shadow sheets, the localized chart, the effect sheet, and the sheets
		/// of every seed and egg kind whether or not the stage uses them. UnloadTextures must
		/// remove the same names, so add new images to both.
		/// </summary>
		private void LoadTextures() {
			// Load Background
			string backgroundFilename = GetBackgroundFilename();
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + backgroundFilename, PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			// Load Border
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/lupe_256.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/lupemask_256.png", PixelFormat.Rgba);
			
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/black.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/stencil256.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			// Prepares the mission text during loading, using the same CLocalize string that
			// CreateHUD later passes to the HUD.
			Pyg_Text.PreloadStaticText(22, CLocalize.GetMissionText(miStageNum));
			
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/Combined1/system_gra.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture("/Application/res/image/Combined1/kage.png", PixelFormat.Rgba);

			// The locale suffix appears in both the folder and the file name. An Ext of "_x" gives
			// IMAGE_PATH + "_x/chart_x.png". UnloadTextures removes it as "chart_x.png".
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH + CLocalize.Ext + "/chart" + CLocalize.Ext + ".png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "effe.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "hana01.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "konohana01.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "ngk01.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "nawate01.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "nawate03.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "koboreguchi01.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "koboreguchi03.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "ten01.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "ten03.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "thirteen01a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "thirteen02a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "thirteen03a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "thirteen04a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou01a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou02a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou03a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou04a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou05a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou06a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou07a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "gamou08a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tamatukuri01a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tamatukuri02a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tamatukuri03a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "tamatukuri04a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi01a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi02a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi03a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi04a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi05a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi06a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi07a.png", PixelFormat.Rgba);
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "zusi08a.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			Pyg_Graphics.TextureMgr.LoadTexture(IMAGE_PATH_COMBINED + "ten_r01.png", PixelFormat.Rgba);
			LoadingUpdateAndRender();
			
			//load this last, since Enemy Spawns Occur instantly on stage load
			LoadEnemyTextures();
		}
		
		/// <param name="kind">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public bool MapHasEnemy(int kind) {
			// Linear scan of the kind column, stopping at the first match. It returns false for an
			// empty table (miNME_MapSize 0). The enemy loaders call it once per kind, so the cost
			// is rows × kinds.
			bool bHasEnemy = false;
			
			for(int i = 0; i < miNME_MapSize; i++) {
				if(miNME_Kind[i] == kind) {
					bHasEnemy = true;
					break;
				}
			}
			
			return bHasEnemy;
		}
		
		/// <summary>
		/// Mirrors LoadEnemyTextures test by test, so whatever that method loaded for this stage is
		/// removed here. It relies on the spawn table still holding the same rows.
		/// </summary>
		private void UnloadEnemyTextures() {
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("START - Enemy Smart Texture UNloading");
			}
			
			// The IsTextureLoaded guard lets the first kind using sumi01.png remove it, and the
			// later tests for shared users then skip it.
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("sumi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMIYOSHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("sumi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMINOE) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("sumi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_SUITA) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("suita01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("suita01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_DAINICHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("dainichi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("dainichi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_NAKAMOZU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("nakamozu01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("nakamozu01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TANIYON) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("taniyon01a.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("taniyon01a.png");
				}
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("taniyon01b.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("taniyon01b.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TONDABAYASHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("tondabayashi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("tondabayashi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_TUTENKAKU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("tutenkaku01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("tutenkaku01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_GURANSYATO) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("guransyato01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("guransyato01.png");
				}
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("sumi01.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("sumi01.png");
				}
			}
			if(MapHasEnemy(CUtil.KIND_TEKI_MARUBIRU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("marubiru01a.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("marubiru01a.png");
				}
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded("marubiru01b.png")) {
					Pyg_Graphics.TextureMgr.RemoveTexture("marubiru01b.png");
				}
			}
			
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("END - Enemy Smart Texture UNloading");
			}
		}
		
		/// <summary>
		/// Removes the fixed textures by bare file name, in the same groups LoadTextures used.
		/// Enemy textures are handled separately by UnloadEnemyTextures.
		/// </summary>
		protected override void UnloadTextures() {
			string backgroundFilename = "";
			backgroundFilename = GetBackgroundFilename();
			Pyg_Graphics.TextureMgr.RemoveTexture(backgroundFilename);
			
			Pyg_Graphics.TextureMgr.RemoveTexture("border-fatter.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("lupe_256.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("lupemask_256.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("black.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("stencil256.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("system_gra.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("chart" + CLocalize.Ext + ".png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("kage.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("effe.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("hana01.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("konohana01.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("ngk01.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("nawate01.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("nawate03.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("koboreguchi01.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("koboreguchi03.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("ten01.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("ten03.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("thirteen01a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("thirteen02a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("thirteen03a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("thirteen04a.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou01a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou02a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou03a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou04a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou05a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou06a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou07a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("gamou08a.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("tamatukuri01a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("tamatukuri02a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("tamatukuri03a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("tamatukuri04a.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi01a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi02a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi03a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi04a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi05a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi06a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi07a.png");
			Pyg_Graphics.TextureMgr.RemoveTexture("zusi08a.png");
			
			Pyg_Graphics.TextureMgr.RemoveTexture("ten_r01.png");
		}
		#endregion
		#endregion
		
		
		#region HUD METHODS
		/// <summary>
		/// Builds the HUD and hooks six buttons' touch-up events to the handlers below. It gives
		/// the HUD its mission text and, unless the localized hint is the sentinel "NONE.", its
		/// hint text. It then hands the HUD and the arena camera to CMissionEventManager so stage
		/// events can drive them.
		/// </summary>
		private void CreateHUD() {
			// Create HUD
			mpHUD = new CHUD();
			mpHUD.Create();
			mpHUD.miCurState = CHUD.STATE_NORMAL;
			
			// Each handler receives the touch start, the final position and an index, and it
			// checks the final position itself.
			mpHUD.mpBtnGiveUp.SetCustomTouchUp(BtnGiveUp_Up, -1);
			mpHUD.mpBtnYes.SetCustomTouchUp(BtnGiveUp_Yes_Up, -1);
			mpHUD.mpBtnNo.SetCustomTouchUp(BtnGiveUp_No_Up, -1);
			
			mpHUD.mpBtnChart.SetCustomTouchUp(BtnChart_Up, -1);
			mpHUD.mpBtnMission.SetCustomTouchUp(BtnMission_Up, -1);
			mpHUD.mpBtnBook.SetCustomTouchUp(BtnBook_Up, -1);
			
			mpHUD.SetMissionText(CLocalize.GetMissionText(miStageNum));
			
			string hintBoxText = CLocalize.GetHintText(miStageNum);
			if(hintBoxText != "NONE.") {
				mpHUD.SetHintText(hintBoxText);
			}
			
			// Static references shared with CMissionEventManager. They must be set before the
			// first WAIT update calls CheckAllEvents.
			CMissionEventManager.mrefHUD = mpHUD;
			
			CMissionEventManager.mprefArenaCamera = mpCamera;
		}
		#endregion
		
		
		#region WIN/LOSE METHODS
		/// <summary>
		/// Places the starting units read from stage_s&lt;N&gt;.dat. Kinds 30 to 39 become CUnitEgg
		/// in the tamago list, and kinds 40 to 49 become CUnitSeed in the seed list. Rows of any
		/// other kind are skipped. Locals are reset after each unit so one row's choice can't leak
		/// into the next.
		/// </summary>
		private void CreateEntities() {
			// Create Player Entities
			
			for(int i = 0; i < miPOS_MapSize; i++) {
				CUnitEgg unitEgg = null;
				CUnitSeed unitSeed = null;
				
				Pyg_SpriteAnimation animAdult = null;
				int characterKind = -1;
				
				// Eggs
				if(miPOS_Kind[i] >= 30 && miPOS_Kind[i] < 40) {
						
					// Inside the egg range, each of the six egg kinds sets its character kind and
					// a fixed animation-table entry: 18 for both Ten kinds and 6 for the other
					// four.
					if(miPOS_Kind[i] == CUtil.KIND_TEN) {
						characterKind = CUtil.CHARAE_TEN;
						animAdult = CUnitTen.pAnimTables[18];
					}
					if(miPOS_Kind[i] == CUtil.KIND_TAMATUKURI) {
						characterKind = CUtil.CHARAE_TAMATUKURI;
						animAdult = CUnitTamatukuri.pAnimTables[6];
					}
					if(miPOS_Kind[i] == CUtil.KIND_THIRTEEN) {
						characterKind = CUtil.CHARAE_13;
						animAdult = CUnitThirteen.pAnimTables[6];
					}
					if(miPOS_Kind[i] == CUtil.KIND_ZUSI) {
						characterKind = CUtil.CHARAE_ZUSI;
						animAdult = CUnitZusi.pAnimTables[6];
					}
					if(miPOS_Kind[i] == CUtil.KIND_GAMOU) {
						characterKind = CUtil.CHARAE_GAMOU;
						animAdult = CUnitGamou.pAnimTables[6];
					}
					if(miPOS_Kind[i] == CUtil.KIND_TEN_RED) {
						characterKind = CUtil.CHARAE_TEN_RED;
						animAdult = CUnitTenRed.pAnimTables[18];
					}
					
					// Built at (0, 0), then given its sprites, its size from tile 0 of the first
					// sprite, its animation and, below, its real position from the file.
					unitEgg = new CUnitEgg(characterKind, 0, 0);
					unitEgg.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[characterKind].msSpriteName1);
					unitEgg.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[characterKind].msSpriteName2);
					unitEgg.miDestWidth = unitEgg.mpRefSprite[0].GetTileWidth(0);
					unitEgg.miDestHeight = unitEgg.mpRefSprite[0].GetTileHeight(0);
					unitEgg.mpAnimState.ChangeAnimation(animAdult);
					
					// Every starting unit begins at half of a 30-point power maximum, that is 15,
					// with its eaten and alive counters at zero.
					unitEgg.mfPowerMax = 30;
					unitEgg.mfPower = unitEgg.mfPowerMax / 2;

					unitEgg.miYoubunS_Eaten = 0;
					unitEgg.miYoubunN_Eaten = 0;
					unitEgg.miAliveCount = 0;
					unitEgg.mfPosX = miPOS_MapX[i];
					unitEgg.mfPosY = miPOS_MapY[i];
					unitEgg.mfQArcTan_Radians = 0;
					
					CUtil.mpTamagoListRef.Add(unitEgg);
					
					unitEgg = null;
					characterKind = -1;
					animAdult = null;
				}
				
				// Seeds
				if(miPOS_Kind[i] >= 40 && miPOS_Kind[i] < 50) {
					
					// Inside the seed range, each of the five seed kinds selects its character
					// kind and animation entry: 1 for Hana, Konohana and NGK, and 3 for Nawate and
					// Koboreguchi.
					if(miPOS_Kind[i] == CUtil.KIND_HANA) {
						characterKind = CUtil.CHARAE_HANA;
						animAdult = CUnitHana.pAnimTables[1];
					}
					if(miPOS_Kind[i] == CUtil.KIND_NAWATE) {
						characterKind = CUtil.CHARAE_NAWATE;
						animAdult = CUnitNawate.pAnimTables[3];
					}
					if(miPOS_Kind[i] == CUtil.KIND_KONOHANA) {
						characterKind = CUtil.CHARAE_KONOHANA;
						animAdult = CUnitKonohana.pAnimTables[1];
					}
					if(miPOS_Kind[i] == CUtil.KIND_NGK) {
						characterKind = CUtil.CHARAE_NGK;
						animAdult = CUnitNGK.pAnimTables[1];
					}
					if(miPOS_Kind[i] == CUtil.KIND_KOBOREGUCHI) {
						characterKind = CUtil.CHARAE_KOBOREGUCHI;
						animAdult = CUnitKoboreguchi.pAnimTables[3];
					}
					
					unitSeed = new CUnitSeed(characterKind, 0, 0);
					unitSeed.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[characterKind].msSpriteName1);
					unitSeed.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[characterKind].msSpriteName2);
					unitSeed.miDestWidth = unitSeed.mpRefSprite[0].GetTileWidth(0);
					unitSeed.miDestHeight = unitSeed.mpRefSprite[0].GetTileHeight(0);
					unitSeed.mpAnimState.ChangeAnimation(animAdult);
					
					unitSeed.mfPowerMax = 30;
					unitSeed.mfPower = unitSeed.mfPowerMax / 2;
					
					unitSeed.miYoubunS_Eaten = 0;
					unitSeed.miYoubunN_Eaten = 0;
					unitSeed.miAliveCount = 0;
					unitSeed.mfPosX = miPOS_MapX[i];
					unitSeed.mfPosY = miPOS_MapY[i];
					unitSeed.mfQArcTan_Radians = 0;
					
					CUtil.mpSeedListRef.Add(unitSeed);
					
					unitSeed = null;
					characterKind = -1;
					animAdult = null;
				}
				
				// RESET
				characterKind = -1;
			}
		}
		#endregion
		
		#region ENEMY
		
		/// <summary>
		/// Reads stage&lt;N&gt;.dat. The first line's first comma-terminated number is the row
		/// count and sizes the four arrays. Each following line holds four comma-terminated
		/// integers: stage time, X, Y and kind. For example, "120,300,400,5," fills count 120, X
		/// 300, Y 400, kind 5. If the header doesn't match, nothing is allocated and the table
		/// keeps its earlier size.
		/// </summary>
		private void LoadEnemyData() {
			string inputLine;
			
			string fFile = "stage" + miStageNum + ".dat";
			
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading /Application/res/stage/" + fFile + "...");
			}
			
			TextReader tr = new StreamReader(STAGE_FILE_PATH + fFile);
			
			// [0-9-]* accepts digits and minus signs, so negative values parse. Regex.Match
			// searches the whole line, so text before the first number is skipped.
			Regex regexHeader = new Regex("([0-9-]*),");
			
			inputLine = tr.ReadLine();
			Match headerMatch =regexHeader.Match(inputLine);
			if (headerMatch.Success) {
				miNME_MapSize = Convert.ToInt32(headerMatch.Groups[1].Value.ToString());
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("READ: Header map size: " + miNME_MapSize);
				}
				
				miNME_Count = new int[miNME_MapSize];
				miNME_MapX = new int[miNME_MapSize];
				miNME_MapY = new int[miNME_MapSize];
				miNME_Kind = new int[miNME_MapSize];
			} else {
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("ERROR: Loading Header Regex FAILED: /Application/res/stage/" + fFile);
				}
			}
			
			// A row that fails to match keeps zeros in its slots and is reported only when the
			// debug flag is on. The loop still consumes one line per expected row.
			Regex regex = new Regex("([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),");
			for(int i=0; i<miNME_MapSize; i++) {
				inputLine = tr.ReadLine();
				Match match = regex.Match(inputLine);
				if (match.Success) {
					miNME_Count[i] = Convert.ToInt32(match.Groups[1].Value.ToString());
					miNME_MapX[i] = Convert.ToInt32(match.Groups[2].Value.ToString());
					miNME_MapY[i] = Convert.ToInt32(match.Groups[3].Value.ToString());
					miNME_Kind[i] = Convert.ToInt32(match.Groups[4].Value.ToString());
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("READ: Map Count: " + miNME_Count[i] + "MapXY: " + miNME_MapX[i] + ", " + miNME_MapY[i] + "Kind: " + miNME_Kind[i]);
					}
					
				} else {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("WARNING: Loading Data Regex FAILED: /Application/res/stage/" + fFile);
					}
				}
				
			}
			
			tr.Close();
		}
		
		/// <summary>
		/// Same file layout as LoadEnemyData but with three columns: X, Y and kind. For example,
		/// "200,150,31," puts a kind-31 unit at (200, 150). Header and row mismatches are handled
		/// the same way.
		/// </summary>
		private void LoadInitialPositionData() {
			string inputLine;
			
			string fFile = "stage_s" + miStageNum + ".dat";
			
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading /Application/res/stage/" + fFile + "...");
			}
			
			TextReader tr = new StreamReader(STAGE_FILE_PATH + fFile);
			
			Regex regexHeader = new Regex("([0-9-]*),");
			
			inputLine = tr.ReadLine();
			Match headerMatch =regexHeader.Match(inputLine);
			if (headerMatch.Success) {
				miPOS_MapSize = Convert.ToInt32(headerMatch.Groups[1].Value.ToString());
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("READ: Header POS map size: " + miPOS_MapSize);
				}
				
				miPOS_MapX = new int[miPOS_MapSize];
				miPOS_MapY = new int[miPOS_MapSize];
				miPOS_Kind = new int[miPOS_MapSize];
			} else {
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("ERROR: Loading Header Regex FAILED: /Application/res/stage/" + fFile);
				}
			}
			
			// Three comma-terminated integers per line. Values are stored as read, with no range
			// check on the kind, because CreateEntities filters by kind range instead.
			Regex regex = new Regex("([0-9-]*),([0-9-]*),([0-9-]*),");
			for(int i=0; i<miPOS_MapSize; i++) {
				inputLine = tr.ReadLine();
				Match match = regex.Match(inputLine);
				if (match.Success) {
					miPOS_MapX[i] = Convert.ToInt32(match.Groups[1].Value.ToString());
					miPOS_MapY[i] = Convert.ToInt32(match.Groups[2].Value.ToString());
					miPOS_Kind[i] = Convert.ToInt32(match.Groups[3].Value.ToString());
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("READ: MapXY: " + miPOS_MapX[i] + ", " + miPOS_MapY[i] + "Kind: " + miPOS_Kind[i]);
					}
					
				} else {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("WARNING: Loading Data Regex FAILED: /Application/res/stage/" + fFile);
					}
				}
				
			}
			
			tr.Close();
		}
		
		
		/// <summary>
		/// Resets the static stage counters so the spawn windows start from time 0. It reads both
		/// stage files, takes this stage's clear and fail delegates from a fresh CMissionEnd,
		/// zeroes mfEndCount and loads the stage's events. It must run before anything that calls
		/// MapHasEnemy.
		/// </summary>
		private void LoadMissionData() {
			
			mfStageCount = 0;
			miStageCount = 0;
			mfPrevStageCount = 0;
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("--- Load Mission Data ---");
			}
			
			LoadEnemyData();
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("--- END Enemy Data ---");
			}
			
			LoadInitialPositionData();
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("--- END Position Data ---");
			}
			
			mpMissionChecks = new CMissionEnd();
			// The delegates are fetched once here. WinLoseCheck invokes them directly, so they
			// must be non-null for every playable stage number.
			mdelClearCheck = mpMissionChecks.GetClearDelegate(miStageNum);
			mdelFailCheck  = mpMissionChecks.GetFailDelegate(miStageNum);
			
			mfEndCount = 0;
			
			CMissionEventManager.Init();
			CMissionEventManager.LoadEvents(miStageNum);
			
		}
		
		/// <summary>
		/// Produces one synchronous loading-screen frame between load steps: an update, which only
		/// acts once the loading screen has finished initializing, then a draw and a buffer swap.
		/// Each call costs a full frame.
		/// </summary>
		private void LoadingUpdateAndRender() {
			Update_Loading();
			Loading_Render();
		}
		#endregion

		#region DELEGATE METHODS
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnGiveUp_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Acts only if the finger lifts inside the button's listen rect, so sliding off the
			// button cancels the press. It disables the HUD buttons and arena gestures, starts the
			// give-up panel growing from 0.1 scale and pauses the scene. The HUD later raises
			// mbUnpauseOkay and mbEnableTouchControls to resume.
			Pyg_RectF included = mpHUD.mpBtnGiveUp.ListenRect;
			
			if(included.Contains(v2Final)) {
				
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				
				mpHUD.DisableObiButtons();
				DisableTouchControls();
				
				mpHUD.mfTexScale = 0.1f;
				mpHUD.miCurState = CHUD.STATE_GIVE_UP;
				mpHUD.miStep = CHUD.STEP_1_GROW;
				miStep = STEP_MISN_PAUSE;
			}
		}
		
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnGiveUp_Yes_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Only records the choice in the HUD. The exit block in Update_Running reacts to the
			// HUD's mbExitScene, not to this flag directly.
			Pyg_RectF included = mpHUD.mpBtnYes.ListenRect;
			
			if(included.Contains(v2Final)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				mpHUD.mbGiveUpYesSelected = true;
			}
		}
		
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnGiveUp_No_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Only records the choice. The HUD is responsible for closing the panel and, through
			// mbUnpauseOkay, letting the PAUSE step return to WAIT.
			Pyg_RectF included = mpHUD.mpBtnNo.ListenRect;
			
			if(included.Contains(v2Final)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				mpHUD.mbGiveUpNoSelected = true;
			}
		}
		
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnChart_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Same pause path as give-up, with the chart panel in its place.
			Pyg_RectF included = mpHUD.mpBtnChart.ListenRect;
			
			if(included.Contains(v2Final)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				
				mpHUD.DisableObiButtons();
				DisableTouchControls();
				
				mpHUD.mfTexScale = 0.1f;
				mpHUD.miCurState = CHUD.STATE_CHART;
				
				mpHUD.miStep = CHUD.STEP_1_GROW;
				miStep = STEP_MISN_PAUSE;
			}
		}
		
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnMission_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Same pause path, but mfTexScale is not reset here, so the panel grows from whatever
			// scale the HUD currently holds.
			Pyg_RectF included = mpHUD.mpBtnMission.ListenRect;
			
			if(included.Contains(v2Final)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				
				mpHUD.DisableObiButtons();
				DisableTouchControls();
				
				mpHUD.miCurState = CHUD.STATE_MISSION;
				
				mpHUD.miStep = CHUD.STEP_1_GROW;
				miStep = STEP_MISN_PAUSE;
			}
		}
		
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Final">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="idx">
		/// A <see cref="System.Int32"/>
		/// </param>
		public void BtnBook_Up(Vector2 v2start, Vector2 v2Final, int idx) {
			// Unlike the other panels this leaves miStep unchanged, so the scene is not paused
			// here. When the HUD later raises mbOpenBookScene, Update_Running saves species data
			// and switches to OPEN_BOOK.
			Pyg_RectF included = mpHUD.mpBtnBook.ListenRect;
			
			if(included.Contains(v2Final)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.cursor11_sWAV, 1.0f, true);
				
				mpHUD.DisableObiButtons();
				DisableTouchControls();
				
				mpHUD.miCurState = CHUD.STATE_BOOK;
				
				mpHUD.miStep = CHUD.STEP_1_GROW;
			}
		}
		#endregion
		
		#region TOUCH CONTROLS
		/// <param name="v2start">
		/// A <see cref="Vector2"/>
		/// </param>
		public void LongPressStartHandler(Vector2 v2start) {
			// Maps the press from screen pixels to arena units: the fraction across the screen
			// times the view size, plus the view's origin. For example, on a 960-wide screen a
			// press at x 480, with a view 400 wide starting at 100, gives arenaX 100 + 400 × 0.5 =
			// 300.
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("LongPress Start");
			}
			
			
			Pyg_RectF currentViewRect;
			mpCamera.GetViewRect(out currentViewRect);
			
			mpv2LongPressPos = new Vector2(v2start.X, v2start.Y);
			
			float xfloat = v2start.X / Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float yfloat = v2start.Y / Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			float arenaX = currentViewRect.Width * xfloat + currentViewRect.Left;
			float arenaY = currentViewRect.Height * yfloat + currentViewRect.Top;
				
			Pyg_RectF baseRect = new Pyg_RectF();
			baseRect.Left = v2start.X - 100.0f;
			baseRect.Top = v2start.Y - 100.0f;
			baseRect.Width = 200.0f;
			baseRect.Height = 200.0f;
				
			Pyg_RectF pipQuad = CPiPFeature.FitToWindow(v2start, baseRect);
				
			Pyg_RectF pipWindow;
			CPiPFeature.GetViewWindow(out pipWindow);
				
			// The PiP view window starts 50 units up and left of the arena point. Its on-screen
			// quad is a 200-pixel square around the finger, fitted by CPiPFeature.
			pipWindow.Left = arenaX - 50.0f;
			pipWindow.Top  = arenaY - 50.0f;
			
			// A 20 x 20 box centred on the PiP window. CheckAllSelection copies it each update to
			// validate and pick the reticule's selection.
			mpSelectCollisionBox = new Pyg_RectF(pipWindow.MidPointX - 10.0f, pipWindow.MidPointY - 10.0f, new Vector2(20.0f, 20.0f));
			CPiPFeature.SetViewWindow(pipWindow);
			CPiPFeature.SetQuadRect(pipQuad);
			
			//Long Press START - Reticule Only - Use this to activate editor secret
			if(CDebugSekai.mbDebug_EditorEnabled && mpEditor.mpDestRect.Contains(arenaX, arenaY)) {
				// With the editor enabled, a press inside the editor's rect toggles between spawn
				// and kill modes instead of opening the PiP. Both paths play the same sound and
				// restart the move-sound throttle.
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);
				
				miTouchSoundCount = 0;
				
				mpEditor.mbSpawnMode = !mpEditor.mbSpawnMode;
				
				if(mpEditor.mbSpawnMode) {
					mpEditor.SwitchToSpawnMode();
				}else {
					mpEditor.SwitchToKillMode();
				}
			} else {
				// The normal path opens the PiP and clears any pending cancel, so a quick re-press
				// is not closed by an earlier release still counting down.
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu76_sWAV, 1.0f, true);
				
				miTouchSoundCount = 0;
				// Standard Long Press Code
				CPiPFeature.mbShowPip = true;
				
				CPiPFeature.mbCancelPip = false;
				CPiPFeature.mfCancelCount = 0;
			}
		}
		
		/// <param name="v2FinalPos">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2Delta">
		/// A <see cref="Vector2"/>
		/// </param>
		public void LongPressEndHandler(Vector2 v2FinalPos, Vector2 v2Delta) {
			// Requests a PiP cancel with the count at 0 and flags a zap. The next
			// CheckAllSelection turns any current selection into an aimed zap and sets
			// mbDidDamageOnRelease, which makes Render_Running keep the PiP visible until
			// mfCancelCount reaches 30. With nothing selected, the PiP closes on the next render.
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("LongPress END");
			}
			
			CPiPFeature.mbCancelPip = true;
			
			CPiPFeature.mfCancelCount = 0;
			
			mbZapSelected = true;
			
		}
		
		public void LongPressCancelHandler(Vector2 v2FinalPos, Vector2 v2Delta) {
			// Hides the PiP at once and flags no zap. Setting the count to 30 also satisfies
			// Render_Running's linger test immediately.
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("LongPress CANCEL");
			}
			
			CPiPFeature.mbShowPip = false;
			CPiPFeature.mbCancelPip = true;
			
			CPiPFeature.mfCancelCount = 30;
			
			mbZapSelected = false;
		}
		
		/// <param name="v2delta">
		/// A <see cref="Vector2"/>
		/// </param>
		public void LongPressMoveHandler(Vector2 v2delta) {
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("LongPress Move");
			}
			
			// Shifts the stored press point by the event's delta, then repeats the start handler's
			// mapping so the PiP window, quad and selection box follow the finger.
			mpv2LongPressPos -= v2delta;
			
			Pyg_RectF currentViewRect;
			mpCamera.GetViewRect(out currentViewRect);
			
			float xfloat = mpv2LongPressPos.X / Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float yfloat = mpv2LongPressPos.Y / Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			float arenaX = currentViewRect.Width * xfloat + currentViewRect.Left;
			float arenaY = currentViewRect.Height * yfloat + currentViewRect.Top;
				
			Pyg_RectF baseRect = new Pyg_RectF();
			baseRect.Left = mpv2LongPressPos.X - 100.0f;
			baseRect.Top = mpv2LongPressPos.Y - 100.0f;
			baseRect.Width = 200.0f;
			baseRect.Height = 200.0f;
				
			Pyg_RectF pipQuad = CPiPFeature.FitToWindow(mpv2LongPressPos, baseRect);
				
			Pyg_RectF pipWindow;
			CPiPFeature.GetViewWindow(out pipWindow);
				
			pipWindow.Left = arenaX - 50.0f;
			pipWindow.Top  = arenaY - 50.0f;
			
			mpSelectCollisionBox = new Pyg_RectF(pipWindow.MidPointX - 10.0f, pipWindow.MidPointY - 10.0f, new Vector2(20.0f, 20.0f));
			CPiPFeature.SetViewWindow(pipWindow);
			CPiPFeature.SetQuadRect(pipQuad);
			
			miTouchSoundCount++;
			// Sound plays only after more than 15 move events and a delta longer than 3 pixels, so
			// holding still stays silent.
			if((miTouchSoundCount > TOUCH_SOUND_TIME) && (v2delta.Length() > 3)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect04_sWAV, 1.0f, true);
				miTouchSoundCount = 0;
			}
		}
		
		/// <param name="v2a">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2b">
		/// A <see cref="Vector2"/>
		/// </param>
		public void PinchStartHandler(Vector2 v2a, Vector2 v2b) {
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("PinchStart");
			}
			
			v2PinchA  = v2a;
			v2PinchB  = v2b;
			
			// Midpoint of the two touches, for example (100, 200) and (300, 400) giving (200,
			// 300).
			v2PinchMP = new Vector2((v2a.X + v2b.X) / 2, (v2a.Y + v2b.Y) / 2);
		}
		
		/// <param name="v2a">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2b">
		/// A <see cref="Vector2"/>
		/// </param>
		public void PinchMoveHandler(Vector2 v2a, Vector2 v2b) {
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("PinchMove");
			}
			
			// Compares the finger spacing with the previous event's. Spacing that grew gives sign
			// -1, and shrinking or equal spacing gives +1.
			float dist_a = Vector2.Distance(v2PinchA, v2PinchB);
			float dist_b = Vector2.Distance(v2a, v2b);
			
			float cameraSign = 0.0f;
			if(dist_b > dist_a) {
				// Exit
				cameraSign = -1.0f;
			} else {
				// Enter
				cameraSign = 1.0f;
			}
			
			float dist_a1 = Vector2.Distance(v2a, v2PinchA);
			float dist_b1 = Vector2.Distance(v2b, v2PinchB);
			
			// The amount is the average distance each finger moved since the last event. For
			// example, 10 and 20 pixels give 15, so ZoomTo receives 15 / 250 = 0.06 times the
			// sign.
			float zoomAmount = (dist_a1 + dist_b1) / 2;
			
			Pyg_RectF viewRect;
			mpCamera.GetViewRect(out viewRect);
			
			Vector2 zoomPoint = new Vector2(0,0);
			
			// Maps the start midpoint from listener-rect pixels into arena units, the same way the
			// long press maps screen pixels, so zoom stays centred where the pinch began.
			zoomPoint.X = v2PinchMP.X / mpListener.ListenRect.Width * viewRect.Width + viewRect.Left;
			zoomPoint.Y = v2PinchMP.Y / mpListener.ListenRect.Height * viewRect.Height + viewRect.Top;
			
			mpCamera.ZoomTo(zoomPoint, (zoomAmount / 250.0f) * cameraSign);
			
			// Stored after zooming, so the next event measures only its own movement.
			v2PinchA = v2a;
			v2PinchB = v2b;
			
			miTouchSoundCount++;
			if((miTouchSoundCount > TOUCH_SOUND_TIME) && (zoomAmount > 5)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect04_sWAV, 1.0f, true);
				miTouchSoundCount = 0;
			}
		}
		
		/// <param name="v2Delta">
		/// A <see cref="Vector2"/>
		/// </param>
		public void DragMoveHandler(Vector2 v2Delta) {
			if(CDebugSekai.mbDebug_ShowInputText) {
				Console.WriteLine("DragMove");
			}
			
			// Converts a pixel delta to arena units using the listener rect and the current view
			// size. For example, a 96-pixel drag on a 960-wide listener with a view 400 wide moves
			// the camera 40 units. Zooming in therefore makes the same drag move the camera less.
			float newX = v2Delta.X / mpListener.ListenRect.Width;
			float newY = v2Delta.Y / mpListener.ListenRect.Height;
			
			Pyg_RectF viewRect;
			mpCamera.GetViewRect(out viewRect);
			
			newX = newX * viewRect.Width;
			newY = newY * viewRect.Height;
			
			Vector2 v2NewDelta = new Vector2(newX, newY);
			
			mpCamera.Translate(v2NewDelta);
			
			miTouchSoundCount++;
			if((miTouchSoundCount > TOUCH_SOUND_TIME) && (v2Delta.Length() > 10)) {
				Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect04_sWAV, 1.0f, true);
				miTouchSoundCount = 0;
			}
		}
		
		/// <param name="v2StartPos">
		/// A <see cref="Vector2"/>
		/// </param>
		/// <param name="v2EndPos">
		/// A <see cref="Vector2"/>
		/// </param>
		public void TapUpHandler(Vector2 v2StartPos, Vector2 v2EndPos) {
			
			// Maps the tap's start point, not its end, into arena units, then checks in order. A
			// tap in the editor rect while in spawn mode cycles the spawn type. A tap outside
			// CUtil.mpArenaRect does nothing. Debug spawning or editor spawning places a unit.
			// Otherwise an untargeted zap is queued at the point.
			Pyg_RectF currentViewRect;
			mpCamera.GetViewRect(out currentViewRect);
			
			float xfloat = v2StartPos.X / Pyg_Graphics.mpInstance.GContext.Screen.Width;
			float yfloat = v2StartPos.Y / Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			float arenaX = currentViewRect.Width * xfloat + currentViewRect.Left;
			float arenaY = currentViewRect.Height * yfloat + currentViewRect.Top;
				
			//Tap tested to the editor, exit i
			if(mpEditor.mpDestRect.Contains(arenaX, arenaY) && CDebugSekai.mbDebug_EditorEnabled && mpEditor.mbSpawnMode) {
				mpEditor.CycleTypeUp();
				return;
			}
			
			
			if(CUtil.mpArenaRect.Contains(arenaX, arenaY)) {
				CGodZap zapper = new CGodZap();
				
				zapper.mpv2ZapPos = new Vector2(arenaX, arenaY);
				
					// Debug Mode Force Spawning
					if(CDebugSekai.mbDebugEnabled) {
						// In debug mode the debug spawner takes the tap. Otherwise editor spawn
						// mode does. Both return before the zap is queued.
						if(CDebugSekai.mbSpawnEnabled) {
							CDebugSekai.SpawnType(arenaX, arenaY);
							return;
						}
					} else {
						if(CDebugSekai.mbDebug_EditorEnabled && mpEditor.mbSpawnMode) {
							mpEditor.SpawnType(arenaX, arenaY);
							return;
						}
					}
				
					
				// Queued zaps carry only a position. ApplyGodZaps skips any whose mpTargetRef is
				// still null after the unit lists' CheckGodZaps.
				mpGodZapList.Add(zapper);
			}
			
		}
		
		public void EnableTouchControls() {
			// Registering and deregistering the listener is how arena gestures are switched off
			// while HUD panels or the ending sequence own the screen. UpdateOverlays re-enables
			// them when the HUD asks.
			Pyg_TouchInput.RegisterGestureListener(mpListener);
		}
		
		public void DisableTouchControls() {
			Pyg_TouchInput.DeregisterGestureListener(mpListener);
		}
		
		public void ProcessGestures() {
			Pyg_TouchInput.ProcessGestures();
		}
		
		private void InitGestures() {
			// The listener covers the full screen width but leaves out the last 61 pixel rows, so
			// touches there never become arena gestures. Pinch and drag scale by this rect, not by
			// the screen.
			mpListener = new Pyg_GestureListener();
			
			mpListener.Init(new Pyg_RectF(0,0, new Vector2(Pyg_Graphics.mpInstance.GContext.Screen.Width, Pyg_Graphics.mpInstance.GContext.Screen.Height - 61.0f)));
			
			GestureEvent_PinchMove d_PinchMove = PinchMoveHandler;
			GestureEvent_PinchStart d_PinchStart = PinchStartHandler;
			
			GestureEvent_DragMove d_DragMove = DragMoveHandler;
			
			GestureEvent_TapUp d_TapUp = TapUpHandler;
			
			GestureEvent_LongPStart d_LongPress = LongPressStartHandler;
			GestureEvent_LongPMove d_LongMove = LongPressMoveHandler;
			GestureEvent_LongPEnd d_LongEnd = LongPressEndHandler;
			GestureEvent_LongPCancel d_LongCancel = LongPressCancelHandler;
			
			mpListener.RegisterDelegate(d_PinchMove);
			mpListener.RegisterDelegate(d_PinchStart);
			
			mpListener.RegisterDelegate(d_DragMove);
			
			mpListener.RegisterDelegate(d_TapUp);
			
			mpListener.RegisterDelegate(d_LongPress);
			mpListener.RegisterDelegate(d_LongMove);
			mpListener.RegisterDelegate(d_LongEnd);
			mpListener.RegisterDelegate(d_LongCancel);
			
			// All four detectors must be enabled for the delegates registered above to fire. A
			// delegate whose detector is off never receives events.
			mpListener.EnableDetector(DetectorType.LONGPRESS);
			mpListener.EnableDetector(DetectorType.PINCH);
			mpListener.EnableDetector(DetectorType.DRAG);
			mpListener.EnableDetector(DetectorType.TAP);
		}
		#endregion
		
		
		#region RENDER METHODS
		public void Loading_Render() {
			// Draws one loading frame with its own screen-sized orthographic camera, so it doesn't
			// depend on the arena camera, and swaps immediately.
			Pyg_Graphics.mpInstance.GContext.Clear();
			
			if(Pyg_Debug.mbDebug_ThreadText) {
				Console.WriteLine("\t\t\t\t\t----- RENDER LOADING START -----");
			}
			
			Pyg_OrthoCamera loadCam = new Pyg_OrthoCamera();
			
			Pyg_RectF rect = new Pyg_RectF();
			rect.Left = 0;
			rect.Top  = 0;
			rect.Width = Pyg_Graphics.mpInstance.GContext.Screen.Width;
			rect.Height = Pyg_Graphics.mpInstance.GContext.Screen.Height;
			
			loadCam.SetViewRect(rect);
			
			Matrix4 ortho = new Matrix4();
			
			loadCam.CalcOrthoPerspective(ref ortho);
			
			Pyg_Graphics.mpInstance.SetProjectionMatrix(ref ortho);
			
			mpLoadingScreen.Render();
			
			Pyg_Graphics.mpInstance.GContext.SwapBuffers();
			
			if(Pyg_Debug.mbDebug_ThreadText) {
				Console.WriteLine("\t\t\t\t\t----- RENDER LOADING FINISH ----- ");
			}
		}
		
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		private bool Render_Running() {
			// Every handled step draws the same way: all quads built during the last update in one
			// sprite batch, then the PiP overlay, then the HUD on top. The buffers are swapped at
			// the end whatever the step.
			if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
				DorrevexApp.mpInstance.mPerf.Split("Render", false);
			}
			
			
			// Clear
			Pyg_Graphics.mpInstance.GContext.Clear();
			
			switch(miStep) {
				// Do standard rendering
				case STEP_MISN_FADEIN:
				case STEP_MISN_WAIT:
				case STEP_MISN_FADEOUT:
				case STEP_MISN_PAUSE:
				case STEP_MISN_SHOWFIRSTMISSION:
					if(CDebugSekai.mbDebug_VerboseRender) {
						Console.WriteLine("\t\t\t\t\tR(" + CDebugSekai.miMissionRenderFrameCount++ + "): Pre-VB Set");
					}
					
					// RENDERING OPERATIONS
					Pyg_SpriteBatch.StartSpriteDraw();
					
					if(CDebugSekai.mbDebug_VerboseRender) {
						Console.WriteLine("\t\t\t\t\tR(): Pre-DrawAll");
					}
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.DrawAll();
					
					Pyg_SpriteBatch.FinishSpriteDraw();
					
					// Advances by mfInterp per rendered frame. A release that damaged something
					// keeps the PiP up until the count reaches 30, for example 30 frames at an
					// mfInterp of 1.
					CPiPFeature.mfCancelCount += mfInterp;
					
					if(CPiPFeature.mbCancelPip) {
						
						if(mpReticule.mbDidDamageOnRelease) {
							if(CPiPFeature.mfCancelCount >= 30) {
								CPiPFeature.mbShowPip = false;
								mpReticule.mbDidDamageOnRelease = false;
								CPiPFeature.mfCancelCount = 0;
								CPiPFeature.mbCancelPip = false;
							}
						} else {
							// Without damage on release, the PiP closes on this frame and the
							// cancel state resets.
							CPiPFeature.mbShowPip = false;
							mpReticule.mbDidDamageOnRelease = false;
							CPiPFeature.mfCancelCount = 0;
							CPiPFeature.mbCancelPip = false;
						}
						
					}
					
					// The PiP arrow tracks the stored long-press screen point, which the move
					// handler updates.
					if(CPiPFeature.mbShowPip) {
						CPiPFeature.SetArrowPoint(mpv2LongPressPos);
						CPiPFeature.RenderPiP();
					}
					
					if(CDebugSekai.mbDebug_VerboseRender) {
						Console.WriteLine("\t\t\t\t\tR(): Pre-HUDRender");
					}
					
					mpHUD.Render();
					
					break;
			}
			
			
			
			if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
				DorrevexApp.mpInstance.mPerf.End();
				DorrevexApp.mpInstance.mPerf.DrawStats();
			}
			
			if(CDebugSekai.mbDebug_VerboseRender) {
				Console.WriteLine("\t\t\t\t\tR(): Pre-Swap");
			}
			
			Pyg_Graphics.mpInstance.GContext.SwapBuffers();
			
			return false;
		}
		
		private void UpdateOverlays() {
			// Gives the HUD the arena camera and the time step each update. When the HUD asks to
			// re-enable touch after a panel closes, the listener is registered again and the
			// one-shot flag is cleared.
			mpHUD.mpArenaCamera = mpCamera;
			mpHUD.Update(mfInterp);
			
			if(mpHUD.mbEnableTouchControls) {
				EnableTouchControls();
				mpHUD.mbEnableTouchControls = false;
			}
		}
		
		private void CopyGodZaps() {
			// The copy is cleared first, so zaps from the previous update are dropped whether or
			// not they found a target.
			mpGodZapList_Copy.Clear();
			
			// Moves zaps oldest first and leaves mpGodZapList empty, ready for the next update's
			// taps.
			while(mpGodZapList.Count != 0) {
				CGodZap curZap = mpGodZapList[0];
				mpGodZapList.RemoveAt(0);
				
				mpGodZapList_Copy.Add(curZap);
			}
		}
		#endregion
		
		#region UPDATE METHODS
		private void ApplyGodZaps() {
			// Runs after CheckAllGodZaps and CheckAllSelection, so it sees targets they filled and
			// the aimed zap CheckAllSelection may have appended.
			foreach(CGodZap zap in mpGodZapList_Copy) {
				if(zap.mpTargetRef != null) {
					zap.mpTargetRef.Zap(zap.mpv2ZapPos);
				}
			}
		}
		
		private void AddAllSpriteQuads() {
			
			if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
				DorrevexApp.mpInstance.mPerf.Split("AQSt", false);
			}
			// Rebuilds the quad data that Render_Running draws: start indices, background,
			// reticule, shadows and, with the editor enabled, its quads, then every unit in the
			// main and PiP draw lists.
			Pyg_Graphics.SpriteMgr.CalculateAllQuadStartIndices();
			
			if(CDebugSekai.mbDebug_SuperVerboseUpdate) {
				Console.WriteLine("U(): Pre-ArenaBGQuad");
			}
			mpArena.AddBGQuads();
			
			mpReticule.AddQuads();
			
			mpShadowMgr.AddAllShadowQuads();
			
			if(CDebugSekai.mbDebug_EditorEnabled) {
				mpEditor.AddQuads();
			}
			
			
			if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
				DorrevexApp.mpInstance.mPerf.Split("AQList", false);
			}
			
			if(CDebugSekai.mbDebug_SuperVerboseUpdate) {
				Console.WriteLine("U(): Pre-ListsAddQuads");
			}
			// Must run after the unit updates that fill the draw lists and before each step clears
			// them.
			mpDrawList.AddQuads();
			mpPiPDrawList.AddQuads_PiP();
		}
		
		private void CheckAllGodZaps() {
			// Skipped when nothing was queued. Otherwise the seed and egg lists and eleven
			// per-kind lists check the zaps. This runs before CheckAllSelection appends its aimed
			// zap, so that one isn't checked here.
			if(mpGodZapList_Copy.Count > 0) {
				mpSeed.CheckGodZaps(mpGodZapList_Copy);
				mpTamago.CheckGodZaps(mpGodZapList_Copy);
				
				mpHana.CheckGodZaps(mpGodZapList_Copy);
				mpKonohana.CheckGodZaps(mpGodZapList_Copy);
				mpNGK.CheckGodZaps(mpGodZapList_Copy);
				mpNawate.CheckGodZaps(mpGodZapList_Copy);
				mpKoboreguchi.CheckGodZaps(mpGodZapList_Copy);
				mpTen.CheckGodZaps(mpGodZapList_Copy);
				mpThirteen.CheckGodZaps(mpGodZapList_Copy);
				mpGamou.CheckGodZaps(mpGodZapList_Copy);
				mpTamatukuri.CheckGodZaps(mpGodZapList_Copy);
				mpZusi.CheckGodZaps(mpGodZapList_Copy);
				mpTenRed.CheckGodZaps(mpGodZapList_Copy);
			}
		}
		
		private void CheckAllSelection() {
			
			// Copies the current box so later changes by the long-press handlers don't alter the
			// reticule's rect mid-update.
			mpReticule.mpSelectCollisionBox = new Pyg_RectF(mpSelectCollisionBox);
			
			if(mpReticule.mpCurSelection != null) {
				// Drops the selection if the unit no longer exists (miExistsFlag 0), is of the
				// KARE or SHITAI kind, or has moved outside the box.
				if(mpReticule.mpCurSelection.miExistsFlag == 0 ||
					mpReticule.mpCurSelection.miUnitKind == CUtil.KIND_YOUBUN_KARE ||
					mpReticule.mpCurSelection.miUnitKind == CUtil.KIND_SHITAI ||
					!mpReticule.mpSelectCollisionBox.Contains(mpReticule.mpCurSelection.mfPosX, mpReticule.mpCurSelection.mfPosY)) {
						mpReticule.mpCurSelection = null;
				}
			}
			
			// The lists may pick a new selection only while the PiP is showing, so hidden long
			// presses select nothing.
			if(CPiPFeature.mbShowPip) {
				mpSeed.CheckSelected(mpReticule);
				mpTamago.CheckSelected(mpReticule);
				
				mpHana.CheckSelected(mpReticule);
				mpKonohana.CheckSelected(mpReticule);
				mpNGK.CheckSelected(mpReticule);
				mpNawate.CheckSelected(mpReticule);
				mpKoboreguchi.CheckSelected(mpReticule);
				mpTen.CheckSelected(mpReticule);
				mpThirteen.CheckSelected(mpReticule);
				mpGamou.CheckSelected(mpReticule);
				mpTamatukuri.CheckSelected(mpReticule);
				mpZusi.CheckSelected(mpReticule);
				mpTenRed.CheckSelected(mpReticule);
			}
			
			// Consumes the release flag set by LongPressEndHandler. A selected unit gets a zap
			// already aimed at it (mbHit true, target set), the selection is cleared, and
			// mbDidDamageOnRelease keeps the PiP open briefly.
			if(mbZapSelected) {
				mbZapSelected = false;
				
				if(mpReticule.mpCurSelection != null) {
					CGodZap zapper = new CGodZap();
					zapper.mbHit = true;
					
					zapper.mfTargetYVal = mpReticule.mpCurSelection.mfPosY;
					zapper.mpv2ZapPos = new Vector2(mpReticule.mpCurSelection.mfPosX, mpReticule.mpCurSelection.mfPosY);
					zapper.mpTargetRef = mpReticule.mpCurSelection;
					
					mpGodZapList_Copy.Add(zapper);
					
					mpReticule.mpCurSelection = null;
					
					mpReticule.mbDidDamageOnRelease = true;
				}
				
			}
		}
		
		private void SpawnEnemies() {
			
			// A debug flag suppresses all table spawns, including warnings.
			if(CDebugSekai.mbDebug_DisableEnemySpawns) {
				return;
			}
			
			for(int i = 0; i < miNME_MapSize; i++) {
				// Each row fires once, when its time falls in the half-open window [previous stage
				// time, current stage time). The windows join end to end, so no row repeats. For
				// example, with a previous time of 119.6 and a current time of 120.6, rows with
				// count 120 spawn. Row 0 fires on the second WAIT update, once time has advanced
				// past 0.
				if(miNME_Count[i] >= mfPrevStageCount && miNME_Count[i] < mfStageCount) {
					// This kind creates no unit; it shows the HUD warning instead.
					if(miNME_Kind[i] == CUtil.KIND_TEKI_EARTHQUAKE) {
						mpHUD.CreateWarning();
					} else {
						CUnitBase newEnemy = CreateUnit(miNME_Kind[i], 0, miNME_MapX[i], miNME_MapY[i]);
						CUtil.mpTekiListRef.Add(newEnemy);
					}
				}
			}
		}
		
		private void UpdateAnimalArenaCullingOnly() {
			// Used while paused. No unit logic runs, so there is no movement or stage time, but
			// sprite culling and shadows stay current for the frozen view.
			mpKare.CullSpriteQuads();
			mpShitai.CullSpriteQuads();
			mpYoubun.CullSpriteQuads();
			
			mpSeed.CullSpriteQuads();
			mpTamago.CullSpriteQuads();
			
			mpHana.CullSpriteQuads();
			mpKonohana.CullSpriteQuads();
			mpNGK.CullSpriteQuads();
			mpNawate.CullSpriteQuads();
			mpKoboreguchi.CullSpriteQuads();
			mpTen.CullSpriteQuads();
			mpThirteen.CullSpriteQuads();
			mpGamou.CullSpriteQuads();
			mpTamatukuri.CullSpriteQuads();
			mpZusi.CullSpriteQuads();
			mpTenRed.CullSpriteQuads();
			
			mpTeki.CullSpriteQuads();
			mpTama.CullSpriteQuads();
			mpEffect.CullSpriteQuads();
			
			mpShadowMgr.Update();
		}
		
		private void UpdateAnimalArena(float fTimeInterp) {
			// Zap checks come first so units can be targeted, then selection adds the aimed zap,
			// and then zaps are applied before any unit updates. Spawning comes next, so new units
			// update in this same pass.
			CheckAllGodZaps();
			
			CheckAllSelection();
			
			ApplyGodZaps();
			
			// Uses the stage window set by the previous update's advance, before this update's
			// time step.
			SpawnEnemies();
			
			// Sets the shared CUtil.mpCullingRect to the PiP view window before the lists update,
			// so unit code reading it sees this update's window.
			CPiPFeature.GetViewWindow(out CUtil.mpCullingRect);
			
			// Youbun first, then seeds, eggs, each per-kind list, kare, shitai, mpTeki, mpTama and
			// effects, with the shadow manager last.
			mpYoubun.Update(fTimeInterp);
			
			mpSeed.Update(fTimeInterp);
			mpTamago.Update(fTimeInterp);
			
			mpHana.Update(fTimeInterp);
			
			mpKonohana.Update(fTimeInterp);
			
			mpNGK.Update(fTimeInterp);
			
			mpNawate.Update(fTimeInterp);
			
			mpKoboreguchi.Update(fTimeInterp);
			
			mpTen.Update(fTimeInterp);
			
			mpThirteen.Update(fTimeInterp);
			
			mpGamou.Update(fTimeInterp);
			
			mpTamatukuri.Update(fTimeInterp);
			
			mpZusi.Update(fTimeInterp);
			
			mpTenRed.Update(fTimeInterp);
			
			mpKare.Update(fTimeInterp);
			mpShitai.Update(fTimeInterp);
			
			mpTeki.Update(fTimeInterp);
			mpTama.Update(fTimeInterp);
			mpEffect.Update(fTimeInterp);
			
			mpShadowMgr.Update();
		}
		
		private void FadeIn() {
			// Rises 0.05 per update when miFadeTime is 20. Passing 1 clamps the value and moves to
			// SHOWFIRSTMISSION.
			mfAlphaFade += 255.0f / miFadeTime / 255.0f;
			
			// A strict test, so the step changes only on the update that first exceeds 1.
			if(mfAlphaFade > 1) {
				
				mfAlphaFade = 1;
				
				miStep = STEP_MISN_SHOWFIRSTMISSION;
			}
		}
		
		private void FadeOut() {
			
			// Mirror of FadeIn. Dropping below 0 clamps the value and returns to FADEIN.
			mfAlphaFade -= 255.0f / miFadeTime / 255.0f;
			
			if(mfAlphaFade < 0) {
				
				mfAlphaFade = 0;
				
				miStep = STEP_MISN_FADEIN;
				
			}
		}
		
		public void StepShowFirstMission() {
			
			// Runs for exactly one update. It opens the mission panel with input disabled and goes
			// to PAUSE, so the simulation starts only when the HUD allows unpausing.
			mpHUD.DisableObiButtons();
			DisableTouchControls();
			
			mpHUD.miCurState = CHUD.STATE_MISSION;
			
			mpHUD.miStep = CHUD.STEP_1_GROW;
			miStep = STEP_MISN_PAUSE;
		}
		
		public void WinLoseCheck(float fTimeInterp) {
			// A debug flag disables the whole ending check.
			if(!CDebugSekai.mbDebug_DisableMissionEnd) {
				
				// The clear delegate is asked only while neither outcome is latched.
				if(!mbMissionWin && !mbMissionLose) {
					mbMissionWin = mdelClearCheck();
				}
				
				if(mbMissionWin) {
					mpHUD.EnableWinBanner();
					
					bool firstCount = false;
					
					// A zero count marks the first ending frame. Music stops, the clear sound
					// plays, and buttons and gestures are disabled, all once.
					if(mfEndCount == 0) {
						firstCount = true;
					}
					
					mfEndCount += fTimeInterp;
					
					if(firstCount) {
						mpHUD.DisableObiButtons();
						DisableTouchControls();
						
						Pyg_MusicManager.mpInstance.StopMusic();
						Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.clear_sWAV, 1.0f, false);
					}else {
						// The win banner shows for 210 time units and the lose banner for 140
						// before the exit flags are set. At an mfInterp of 1 per update, that is
						// 210 and 140 updates.
						if(mfEndCount >= 210.0f) {
							mbSaveStageUnlocks = true;
							mbSaveMoriPower = true;
							mbExitScene = true;
						}
					}
				}
				
				// The fail delegate is not asked once the mission is won, even on the same update.
				if(!mbMissionWin && !mbMissionLose) {
					mbMissionLose = mdelFailCheck();
				}
				
				if(mbMissionLose) {
					mpHUD.EnableLoseBanner();
					
					bool firstCount = false;
					
					if(mfEndCount == 0) {
						firstCount = true;
					}
					
					mfEndCount += fTimeInterp;
					
					if(firstCount) {
						mpHUD.DisableObiButtons();
						DisableTouchControls();
						
						Pyg_MusicManager.mpInstance.StopMusic();
						Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.gameover_sWAV, 1.0f, false);
					}else {
						// A loss still sets mbExitScene but leaves the stage unlock off.
						if(mfEndCount >= 140.0f) {
							mbSaveStageUnlocks = false;
							mbSaveMoriPower = true;
							mbExitScene = true;
						}
					}
				}
			}
		}

		public void Update_Loading() {
			// Runs between load steps and while the state is LOADING. The cleanup of the batch,
			// sprite and texture managers happens only once the loading screen has finished
			// initializing.
			if(mpLoadingScreen != null && mpLoadingScreen.mbInitFinished) {
				mpLoadingScreen.Update();
				Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
				Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
				Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			}
		}
		
		/// <summary>
		/// Update_Running
		/// Update animations
		/// Check for suspended state, render overlay only if it is
		/// Handle input
		/// 
		/// </summary>
		public void Update_Running() {
			if(Pyg_Debug.mbDebug_ThreadText) {
				Console.WriteLine("----- UPDATE START -----");
			}
			
			// Gestures are processed first, so taps, pinches and button touch-ups fire before the
			// step logic reads their results this update.
			ProcessGestures();
			
			if(CDebugSekai.mbDebug_ShowUnitCount) {
				CDebugSekai.miDebug_ShowUnitCount_Time += (int)mlUpdateTime;
				float elapsedTime = (float)(CDebugSekai.miDebug_ShowUnitCount_Time / Stopwatch.Frequency);
				
				if(elapsedTime > 1) {
					int allUnitCount = CUtil.GetAllCount();
					
					Console.WriteLine("Entity Count: " + allUnitCount);
					
					CDebugSekai.miDebug_ShowUnitCount_Time = 0;
				}
			}
			switch(miStep) {
				// Every non-simulation step still updates the arena, HUD, editor and animations
				// and rebuilds quads, so the screen stays live while paused or fading.
				case STEP_MISN_FADEIN:
					FadeIn();
					
					mpArena.Update();
					
					UpdateOverlays();
					mpEditor.Update(mpCamera);
                                        AddAllSpriteQuads();
					
					mpDrawList.UpdateAnimations(mfInterp);
					mpDrawList.mpUnits.Clear();
					mpPiPDrawList.mpUnits.Clear();
					
					break;
				
				case STEP_MISN_SHOWFIRSTMISSION:
					StepShowFirstMission();
					
					mpArena.Update();
					
					UpdateOverlays();
					mpEditor.Update(mpCamera);
					AddAllSpriteQuads();
					
					mpDrawList.UpdateAnimations(mfInterp);
					mpDrawList.mpUnits.Clear();
					mpPiPDrawList.mpUnits.Clear();
					
					break;
				
				// The only step where stage time advances, units act, table rows spawn and the
				// ending is checked.
				case STEP_MISN_WAIT:
					if(CDebugSekai.mbDebug_VerboseUpdate) {
						Console.WriteLine("U(): WaitState: Start");
					}
					
					if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
						DorrevexApp.mpInstance.mPerf.Split("Upd1", false);
					}
					
					// The event manager gets the stage time from before this update's advance, the
					// same upper bound SpawnEnemies uses.
					CMissionEventManager.mfStageCount = mfStageCount;
					CMissionEventManager.CheckAllEvents();
					
					mpArena.Update();
					
					UpdateOverlays();
					
					// Must come before UpdateAnimalArena, which reads the copy.
					CopyGodZaps();
					
					if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
						DorrevexApp.mpInstance.mPerf.Split("UAA", false);
					}
					UpdateAnimalArena(mfInterp);
					if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
						DorrevexApp.mpInstance.mPerf.Split("Upd2", false);
					}
					
					mpReticule.Update();
					mpEditor.Update(mpCamera);
					
					// Runs after the unit updates, so the delegates judge this update's final
					// state.
					WinLoseCheck(mfInterp);
					
					//---------------------------------------------------------------------
					
					if(CDebugSekai.mbDebug_VerboseUpdate) {
						Console.WriteLine("U(): WaitState: Pre-AddAllQuads()");
					}
					
					AddAllSpriteQuads();
					if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
						DorrevexApp.mpInstance.mPerf.Split("AfterAQ", false);
					}
					
					if(CDebugSekai.mbDebug_SuperVerboseUpdate) {
						Console.WriteLine("U(): Pre-UpdateAnimations");
					}
					mpDrawList.UpdateAnimations(mfInterp);
					
					// For example, 119.6 becomes 120.6 with an mfInterp of 1. The previous value
					// 119.6 and the new 120.6 form the next update's spawn window.
					mfPrevStageCount = mfStageCount;
					mfStageCount += (mfInterp * 1.0f);
					
					// miStageCount is the truncated copy, so 120.6 gives 120.
					miStageCount = (int)mfStageCount;
					
					
					if(CDebugSekai.mbDebug_SuperVerboseUpdate) {
						Console.WriteLine("U(): Pre-ListsClears");
					}
					mpDrawList.mpUnits.Clear();
					mpPiPDrawList.mpUnits.Clear();
					
					// In debug single-step mode, one simulated update runs, then the step drops
					// back to PAUSE and the request is consumed.
					if(CDebugSekai.mbDebugEnabled && CDebugSekai.mbDebug_PauseSingleStep) {
						miStep = STEP_MISN_PAUSE;
						CDebugSekai.mbDebug_PauseSingleStep = false;
					}
					
					if(CDebugSekai.mbDebug_VerboseUpdate) {
						Console.WriteLine("U(): WaitState: End");
					}
					
					break;
				
				case STEP_MISN_FADEOUT:
					FadeOut();
					mpArena.Update();
					
					UpdateOverlays();
					mpEditor.Update(mpCamera);
					AddAllSpriteQuads();
					
					mpDrawList.UpdateAnimations(mfInterp);
					mpDrawList.mpUnits.Clear();
					mpPiPDrawList.mpUnits.Clear();
					break;
				
				// The pause stays in place until the HUD sets mbUnpauseOkay, which this case
				// consumes on the way back to WAIT.
				case STEP_MISN_PAUSE:
					
					mpArena.Update();
					
					UpdateOverlays();
					
					// Culling only: unit state and stage time are frozen, so nothing spawns during
					// a pause.
					UpdateAnimalArenaCullingOnly();
					
					mpEditor.Update(mpCamera);
					AddAllSpriteQuads();
					
					mpDrawList.mpUnits.Clear();
					mpPiPDrawList.mpUnits.Clear();
					
					if(mpHUD.mbUnpauseOkay) {
						miStep = STEP_MISN_WAIT;
						mpHUD.mbUnpauseOkay = false;
					}
					
					if(CDebugSekai.mbDebugEnabled && CDebugSekai.mbDebug_PauseSingleStep) {
						miStep = STEP_MISN_WAIT;
					}
					
					break;
			}
			// Starts when WinLoseCheck or the HUD asks to leave. Mori power and unlocked species
			// are saved whenever a disk-space check passes, and each Save call's result is treated
			// as a failure flag. Setting EXIT stops further updates, so this block runs once.
			if(mbExitScene || mpHUD.mbExitScene) {
				bool diskCheck1 = CSaveData.DiskSpaceAvailable();
				bool moriPowerSaveFailed = false;
				if(diskCheck1) {
					moriPowerSaveFailed = CSaveData.SaveMoriPowerToDisk();
					mbSaveMoriPower = false;
				}
				
				bool diskCheck2 = CSaveData.DiskSpaceAvailable();
				bool speciesSaveFailed = false;
				if(diskCheck2) {
					speciesSaveFailed = CSaveData.SaveUnlockedSpecies();
				}
				
				bool diskCheck3 = true;
				bool stagesSaveFailed = false;
				// Only a win sets this, so a loss or a HUD exit leaves stage unlocks untouched.
				if(mbSaveStageUnlocks) {
					// The index is clamped at 57, so stage numbers above 57 use slot 57.
					int idx = Math.Min(miStageNum, 57);
					
					// The slot changes only from LOCKED to UNLOCKED__NOT_YET_VIEWED. Replaying a
					// cleared stage leaves it as it is and skips the disk write.
					if(CSaveData.miUnlockedStages[idx] == CSaveData.UNLOCK_STATUS_LOCKED) {
						CSaveData.miUnlockedStages[idx] = CSaveData.UNLOCK_STATUS_UNLOCKED__NOT_YET_VIEWED;
						
						diskCheck3 = CSaveData.DiskSpaceAvailable();
						
						if(diskCheck3) {
							stagesSaveFailed = CSaveData.SaveUnlockedStages();
						}
					}
					
					mbSaveStageUnlocks = false;
				}
				
				// Debug spawning is switched off on leaving, so it doesn't carry into the next
				// mission.
				if(CDebugSekai.mbSpawnEnabled) {
					CDebugSekai.mbSpawnEnabled = false;
				}
				
				
				// All three disk checks must pass and all three saves succeed to reach the title
				// scene. Any single failure sets the no-space error and goes to the error scene. A
				// skipped stage save counts as success.
				if(diskCheck1 && diskCheck2 != false && diskCheck3 != false && !moriPowerSaveFailed && !speciesSaveFailed && !stagesSaveFailed) {
					miState = STATE_MISN_EXIT;
					miNextScene = NEXT_SCENE_TITLE;
				}else {
					CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
					
					miState = STATE_MISN_EXIT;
					miNextScene = NEXT_SCENE_ERROR;
				}
			}
				
			// Runs after the exit block, so if both fire in one update, the book request decides
			// miState and miNextScene.
			if(mpHUD.mbOpenBookScene) {
				bool diskCheck = CSaveData.DiskSpaceAvailable();
				if(diskCheck) {
					bool speciesSaveFailed = CSaveData.SaveUnlockedSpecies();
					// A failed species save or a failed disk check both lead to the error scene
					// with the no-space error. Either way, the request flag is cleared below.
					if(!speciesSaveFailed) {
						miState = STATE_MISN_OPEN_BOOK;
						miNextScene = NEXT_SCENE_BICHO;
					}else {
						CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
						
						miState = STATE_MISN_EXIT;
						miNextScene = NEXT_SCENE_ERROR;
					}
				}else {
					CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
					
					miState = STATE_MISN_EXIT;
					miNextScene = NEXT_SCENE_ERROR;
				}
				
				mpHUD.mbOpenBookScene = false;
			}
			
			// Manager cleanup runs at the end of every running update, after all units and sprites
			// have changed.
			Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
			Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
			
			if(Pyg_Debug.mbDebug_ThreadText) {
				Console.WriteLine("----- UPDATE FINISH -----");
			}
			
			if(CDebugSekai.mbDebug_VerboseUpdate) {
				Console.WriteLine("U(): Pre-WorkProduced");
			}
			
			
			// Accumulates elapsed ticks and, once the frame counter passes 60, converts them to
			// milliseconds. For example, with a Frequency of 1,000,000, 50,000 ticks are 0.05 s,
			// which prints 50.0 ms and about 0.8 ms per frame.
			if(CDebugSekai.mbDebug_MeasureUpdateEnabled) {
				Pyg_Debug.mpMTPerf.miTemp2 += (Pyg_Debug.mpMTPerf.GetTimeStamp() - Pyg_Debug.mpMTPerf.miTemp1);
				
				
				if(Pyg_Debug.mpMTPerf.miTemp3++ > 60) {
					Pyg_Debug.mpMTPerf.miTemp3 = 0;
					
					float sec    = (float)Pyg_Debug.mpMTPerf.miTemp2 / (float)Stopwatch.Frequency;
					
					Pyg_Debug.mpMTPerf.miTemp2 = 0;
					
					float ms     = 1000.0f * sec;
					
					Console.WriteLine("Upd: 60 Frames in " + String.Format("{0:00.0}", ms) + "ms (" + String.Format("{0:00.0}", (ms / 60)) + "ms/f)");
				}
			}
			if(CDebugSekai.mbDebug_ProfilingSingleThreadEnabled) {
				DorrevexApp.mpInstance.mPerf.Split("UpdFin", false);
			}
		}
		#endregion
		
		
		#region SPRITES CREATION and DESTRUCTION METHODS
		private void DestroySprites() {
			// Frees the batch class's shared data and then every registered sprite. It must run
			// before UnloadTextures, which removes the textures these sprites use.
			Pyg_SpriteBatch.ClearSharedData();
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.RemoveAll();
		}
		
		private void CreateEnemySprites() {
			
			// Builds tile sprites only for enemy sheets that are loaded and not yet built, using
			// the same kind tests as LoadEnemyTextures. Sprites are registered under their
			// texture's file name, which is how CreateEntities and unit code look them up.
			string fileName = "";
			string shaderName = "PygShaderTileSprite.cgx";
			int tileSize = 64;
			Pyg_TileSprite newSprite = null;
			
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("START - Enemy Smart Sprite Creation");
			}
			
			// Whichever matching test runs first builds the shared sumi01.png sprite. Create
			// receives 100 when KIND_TEKI_SUMI is present, otherwise 20 if SUMIYOSHI or SUMINOE
			// is, otherwise 100 from the GURANSYATO branch.
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "sumi01.png";
				
				// Three horizontal bands of 64-pixel tiles at y 0, 128 and 256 follow, each with
				// its own offset rect passed as both rect arguments.
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 64;
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 100);
					
					Pyg_RectF offset = new Pyg_RectF(20.0f, 24.0f, new Vector2(20, 20 + 9));
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 512, 128), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 10.0f, new Vector2(26, 25 + 10));
					newSprite.CreateRegion(new Pyg_RectF(0, 128, 512, 256), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 17.0f, new Vector2(28, 19 + 17));
					newSprite.CreateRegion(new Pyg_RectF(0, 256, 512, 384), tileSize, tileSize, 4 * 16, offset, offset);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// Same three-band layout as the SUMI branch. IsSpriteCreated skips it when that branch
			// already ran.
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMIYOSHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "sumi01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 64;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					Pyg_RectF offset = new Pyg_RectF(20.0f, 24.0f, new Vector2(20, 20 + 9));
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 512, 128), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 10.0f, new Vector2(26, 25 + 10));
					newSprite.CreateRegion(new Pyg_RectF(0, 128, 512, 256), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 17.0f, new Vector2(28, 19 + 17));
					newSprite.CreateRegion(new Pyg_RectF(0, 256, 512, 384), tileSize, tileSize, 4 * 16, offset, offset);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			if(MapHasEnemy(CUtil.KIND_TEKI_SUMINOE) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "sumi01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 64;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					Pyg_RectF offset = new Pyg_RectF(20.0f, 24.0f, new Vector2(20, 20 + 9));
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 512, 128), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 10.0f, new Vector2(26, 25 + 10));
					newSprite.CreateRegion(new Pyg_RectF(0, 128, 512, 256), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 17.0f, new Vector2(28, 19 + 17));
					newSprite.CreateRegion(new Pyg_RectF(0, 256, 512, 384), tileSize, tileSize, 4 * 16, offset, offset);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// Two sheets. The first gets two regions over the same 1024 x 1024 area, one with 256
			// x 512 tiles and one with 256 x 256 tiles; the second gets only the tall layout.
			if(MapHasEnemy(CUtil.KIND_TEKI_MARUBIRU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "marubiru01a.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, 512, 4 * 2, null as Pyg_RectF, null as Pyg_RectF);
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, tileSize, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
				
				fileName = "marubiru01b.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, 512, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// One region whose 256 x 512 tile equals the whole area, so this sprite has a single
			// tile.
			if(MapHasEnemy(CUtil.KIND_TEKI_TUTENKAKU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "tutenkaku01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 256, 512), tileSize, 512, 4 * 2, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// 128-pixel tiles over a 1024 x 512 sheet, with no offset rects.
			if(MapHasEnemy(CUtil.KIND_TEKI_DAINICHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "dainichi01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 128;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512), tileSize, tileSize, 4 * 16, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// Besides its own sheet, this kind also builds the shared sumi01.png sprite if no
			// earlier branch did.
			if(MapHasEnemy(CUtil.KIND_TEKI_GURANSYATO) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "guransyato01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);

					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, 512, 4 * 16, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
				
				fileName = "sumi01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 64;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 100);
					
					Pyg_RectF offset = new Pyg_RectF(20.0f, 24.0f, new Vector2(20, 20 + 9));
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 512, 128), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 10.0f, new Vector2(26, 25 + 10));
					newSprite.CreateRegion(new Pyg_RectF(0, 128, 512, 256), tileSize, tileSize, 4 * 16, offset, offset);
					
					offset = new Pyg_RectF(18.0f, 17.0f, new Vector2(28, 19 + 17));
					newSprite.CreateRegion(new Pyg_RectF(0, 256, 512, 384), tileSize, tileSize, 4 * 16, offset, offset);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			if(MapHasEnemy(CUtil.KIND_TEKI_NAKAMOZU) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "nakamozu01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 128;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512), tileSize, tileSize, 4 * 16, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			if(MapHasEnemy(CUtil.KIND_TEKI_SUITA) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "suita01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 64;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					// 64-pixel tiles over a 512 x 512 sheet, with no offset rects.
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			// Two sheets with identical 256-pixel layouts, each registered under its own file
			// name.
			if(MapHasEnemy(CUtil.KIND_TEKI_TANIYON) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "taniyon01a.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, tileSize, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
				
				fileName = "taniyon01b.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, tileSize, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			if(MapHasEnemy(CUtil.KIND_TEKI_TONDABAYASHI) || CDebugSekai.mbDebug_LoadAllEnemyTextures) {
				fileName = "tondabayashi01.png";
				
				if(Pyg_Graphics.TextureMgr.IsTextureLoaded(fileName) && !Pyg_Graphics.SpriteMgr.IsSpriteCreated(fileName)) {
					tileSize = 256;
					
					newSprite = new Pyg_TileSprite();
					newSprite.Create(fileName, shaderName, 20);
					
					newSprite.CreateRegion(new Pyg_RectF(0, 0, 1024, 512 + 512), tileSize, tileSize, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
					
					Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileName, newSprite);
				}
			}
			
			if(CDebugSekai.mbDebug_SmartTextureLoadText) {
				Console.WriteLine("END - Enemy Smart Sprite Creation");
			}
		}
		
		/// <summary>
		/// Builds the sprites every stage uses: the arena background, the hana sheet, the shadow
		/// and effect sheets, each seed kind and each egg kind. It then builds the enemy sprites.
		/// Several sheets reuse the previous offset, rect and tile size, so changing one of those
		/// variables also changes the sheets that follow it.
		/// </summary>
		private void CreateSprites() {
			
			Pyg_TileSprite spriteMisc;
			
			Pyg_RectF offset;
			Pyg_RectF rect;
			
			string fileNameSP;
			string shaderNameSP = "PygShaderTileSprite.cgx";
			int tileSize = 0;
			
			#region Load Background Sprites
			// The arena builds its own sprite from the same background name that LoadTextures
			// loaded.
			fileNameSP = GetBackgroundFilename();
			mpArena.InitSprite(fileNameSP);
			#endregion
			
			#region Text Sprites
			
			// Offset and rect are passed as the two rect arguments of CreateRegion. The four hana
			// bands alternate between two offsets while sharing one rect.
			offset = new Pyg_RectF(20.0f, 35.0f, new Vector2(24, 12 + 5));
			rect   = new Pyg_RectF(25.0f, 39.0f, new Vector2(14, 0 + 13));
			
			fileNameSP = "hana01.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 1000);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 64), tileSize, tileSize, 4 * 2, offset, rect);
			
			offset = new Pyg_RectF(18.0f, 28.0f, new Vector2(29, 18 + 5));
			spriteMisc.CreateRegion(new Pyg_RectF(0, 64, 512, 128), tileSize, tileSize, 4 * 2, offset, rect);
			
			offset = new Pyg_RectF(20.0f, 35.0f, new Vector2(24, 12 + 5));
			spriteMisc.CreateRegion(new Pyg_RectF(0, 128, 512, 192), tileSize, tileSize, 4 * 2, offset, rect);
			
			offset = new Pyg_RectF(18.0f, 28.0f, new Vector2(29, 18 + 5));
			// The fourth band's rect ends at 255, where the bands above each end on a multiple of
			// 64.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 192, 512, 255), tileSize, tileSize, 4 * 2, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			#endregion
			
			#region Mori
			
			// A single 256-pixel tile with one offset rect used for both rect arguments.
			fileNameSP = "kage.png";
			tileSize = 256;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Offset rect built from left 71, top 163 and a size of 127 x 63, the differences
			// written inline.
			offset = new Pyg_RectF(71, 163, new Vector2((198 - 71), (163 - 100)));
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 256, 256), tileSize, tileSize, 1, offset, offset);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			#endregion
			
			#region EffectSprites
			// The effect sheet gets three regions over the same 256 x 256 area: the first without
			// rects, the next two with different offsets used for both arguments.
			fileNameSP = "effe.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			//Seed Birth FX
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 256, 256), tileSize, tileSize, 4 * 4, null as Pyg_RectF, null as Pyg_RectF);
			
			
			//Yuuga Attack FX
			offset = new Pyg_RectF(23.0f, 23.0f, new Vector2(17, 17));
			// Same tiles as the region above, differing only in the offset rect.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 256, 256), tileSize, tileSize, 4 * 4, offset, offset);
			
			//Yuuga Attack FX
			
			offset = new Pyg_RectF(18.0f, 38.0f, new Vector2(30, 19));
			// A third view of the same tiles, with a taller, offset collision shape.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 256, 256), tileSize, tileSize, 4 * 4, offset, offset);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			#endregion
			
			#region Seed Animals
			
			// Four bands of 64-pixel tiles. The first two share one offset and the last two share
			// another, and all four use one rect.
			fileNameSP = "konohana01.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Offset height written as 28 + 14, that is 42.
			offset = new Pyg_RectF(4.0f, 13.0f, new Vector2(59, 28 + 14));
			rect = new Pyg_RectF(23.0f, 38.0f, new Vector2(22, 15));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 128), tileSize, tileSize, 4 * 4, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 128, 512, 256), tileSize, tileSize, 4 * 4, offset, rect);
			
			// The offset changes for the lower two bands, and the rect stays the same.
			offset =  new Pyg_RectF(15f, 12f, new Vector2(35, 28 + 12));
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 384), tileSize, tileSize, 4 * 4, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 384, 512, 512), tileSize, tileSize, 4 * 4, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			
			// Four bands of 128-pixel tiles over a 1024-wide sheet, all sharing one offset and one
			// rect.
			fileNameSP = "ngk01.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			//NGK
			offset = new Pyg_RectF(3f, 0f, new Vector2(124, 111));
			rect = new Pyg_RectF(54.0f, 80.0f, new Vector2(20, 22));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 128), tileSize, tileSize, 4 * 2, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 128, 1024, 256), tileSize, tileSize, 4 * 2, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 1024, 384), tileSize, tileSize, 4 * 2, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 384, 1024, 512), tileSize, tileSize, 4 * 2, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			
			// Two 256-tall bands per sheet. The second Nawate sheet below reuses this tile size,
			// offset and rect unchanged.
			fileNameSP = "nawate01.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			//Nawate Brown
			offset = new Pyg_RectF(9f, 9f, new Vector2(47, 33 + 15));
			rect = new Pyg_RectF(21.0f, 32.0f, new Vector2(23, 21));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 512), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			//Nawate White
			fileNameSP = "nawate03.png";
			
			// Built exactly like nawate01.png, only from the other texture.
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 512), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			
			// 128-pixel tiles in two 512-tall bands. koboreguchi03.png below reuses the same
			// values.
			fileNameSP = "koboreguchi01.png";
			tileSize = 128;
			
			// Offset height written as 63 + 63, that is 126.
			offset = new Pyg_RectF(17.0f, 0.0f, new Vector2(97, 63 + 63));
			rect = new Pyg_RectF(52.0f, 80.0f, new Vector2(24, 22));
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			//Koboreguchi Brown
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 512), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 512, 1024, 1024), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			//Koboreguchi White
			fileNameSP = "koboreguchi03.png";
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// The second sheet uses the same regions and rects as the first.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 512), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 512, 1024, 1024), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			#endregion
			
			#region Egg Animals
			// These offset and rect values serve ten01.png and ten03.png, and the same values are
			// set again for ten_r01.png.
			offset = new Pyg_RectF(25.0f, 29.0f, new Vector2(18, 26));
			rect   = new Pyg_RectF(26.0f, 35.0f, new Vector2(12, 0 + 17));
			
			fileNameSP = "ten01.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 512), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// Same layout as ten01.png, built from the other texture.
			fileNameSP = "ten03.png";
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 512), tileSize, tileSize, 4 * 8, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// All four thirteen sheets share one 64-pixel layout and the offset and rect set
			// below.
			fileNameSP = "thirteen01a.png";
			tileSize = 64;
			
			// The shared offset and rect for all four thirteen sheets.
			offset = new Pyg_RectF(5.0f, 21.0f, new Vector2(52, 32));
			rect = new Pyg_RectF(22.0f, 29.0f, new Vector2(20, 23));
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "thirteen02a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "thirteen03a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "thirteen04a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// All eight gamou sheets use 128-pixel tiles over a 1024 x 1024 area with one shared
			// offset and rect.
			fileNameSP = "gamou01a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Offset height written as 69 + 25, that is 94.
			offset = new Pyg_RectF(10.0f, 25.0f, new Vector2(109, 69 + 25));
			rect = new Pyg_RectF(48.0f, 68.0f, new Vector2(32, 34));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// Gamou 02 to 08 repeat this same construction with the shared values.
			fileNameSP = "gamou02a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "gamou03a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "gamou04a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			
			fileNameSP = "gamou05a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "gamou06a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "gamou07a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "gamou08a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// Only tamatukuri01a.png gets two regions over the same tiles. The second uses a
			// different offset as both rect arguments.
			fileNameSP = "tamatukuri01a.png";
			tileSize = 64;
			
			offset = new Pyg_RectF(6.0f, 28.0f, new Vector2(45, 27 + 10));
			rect = new Pyg_RectF(22.0f, 24.0f, new Vector2(21, 31));
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			// Changing offset here changes it for the next sheet too, which is why the next sheet
			// sets it back.
			offset = new Pyg_RectF(19.0f, 18.0f, new Vector2(45, 27 + 10));
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, offset);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// Sheets 02 to 04 get one region each with the first offset restored and the rect set
			// for sheet 01.
			fileNameSP = "tamatukuri02a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Restores the first tamatukuri offset. The rect still comes from the setup of sheet
			// 01.
			offset = new Pyg_RectF(6.0f, 28.0f, new Vector2(45, 27 + 10));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "tamatukuri03a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "tamatukuri04a.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 512), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// All eight zusi sheets use 128-pixel tiles with the offset and rect set below.
			fileNameSP = "zusi01a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Offset height written as 82 + 18, that is 100.
			offset = new Pyg_RectF(15f, 18f, new Vector2(106, 82 + 18));
			rect = new Pyg_RectF(48.0f, 68.0f, new Vector2(33, 36));
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi02a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi03a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi04a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi05a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi06a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi07a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			fileNameSP = "zusi08a.png";
			tileSize = 128;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 1024, 1024), tileSize, tileSize, 4 * 16, offset, rect);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			
			// Sets the same values the Ten egg sheets used, so ten_r01.png lines up with them.
			offset = new Pyg_RectF(25.0f, 29.0f, new Vector2(18, 26));
			rect   = new Pyg_RectF(26.0f, 35.0f, new Vector2(12, 0 + 17));
			
			fileNameSP = "ten_r01.png";
			tileSize = 64;
			
			spriteMisc = new Pyg_TileSprite();
			spriteMisc.Create(fileNameSP, shaderNameSP, 100);
			
			// Two bands with offset and rect, then a third region repeating the first band with no
			// rects.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, offset, rect);
			spriteMisc.CreateRegion(new Pyg_RectF(0, 256, 512, 512), tileSize, tileSize, 4 * 8, offset, rect);
			// Same tiles as the first region above, without offset or rect.
			spriteMisc.CreateRegion(new Pyg_RectF(0, 0, 512, 256), tileSize, tileSize, 4 * 8, null as Pyg_RectF, null as Pyg_RectF);
			
			Pyg_Graphics.mpInstance.mpSpriteMgr.Add(fileNameSP, spriteMisc);
			#endregion
			
			#region Enemies

			// Runs last, after all textures are loaded, because each enemy sprite is built only
			// when its texture is present.
			CreateEnemySprites();

			#endregion
		}
		#endregion
	}
}
