/*
 * Runs the game on three threads: Run() renders on the calling thread, while InputLoop and
 * UpdateLoop, started at the end of Initialize(), poll input and advance the current scene. Scene
 * changes use a handshake on shared flags: the render thread sets mbSwitchScene, each worker sets
 * its done flag and spins until the switch flag clears, and the render thread waits for both done
 * flags before tearing down or building scenes. Run() chooses rendering, loading or one of three
 * switch sequences from the current scene's miState, and it stops once mbHalt is true. Term()
 * halts the loops through the scene and releases graphics and audio.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using PSM_Pygmy_Lib;
namespace PSM_Dorrevex
{
    public class DorrevexApp_MT : DorrevexApp
    {
        /// <summary>
        /// Background threads created in Initialize(); each loop ends when mbStopUpdate or
        /// mbStopInput is set.
        /// </summary>
        public Thread mpUpdateThread;
        public Thread mpInputThread;
        public Object mpDestroyInputMutex;
        public Object mpDestroyUpdateMutex;
        /// <summary>
        /// Set by each worker when it has parked for a scene switch and cleared when it resumes;
        /// the render thread waits until both are true.
        /// </summary>
        public bool mbInputDone;
        public bool mbUpdateDone;
        /// <summary>
        /// Raised by the render thread for the length of a scene switch; while it is true, both
        /// workers idle in a 1 ms sleep loop.
        /// </summary>
        public bool mbSwitchScene;
        /// <summary>
        /// Polled by the worker loops; volatile, so a write from another thread is seen without
        /// locking.
        /// </summary>
        protected volatile bool mbStopInput;
        protected volatile bool mbStopUpdate;
        public DorrevexApp_MT()
            : base()
        {
            mpDestroyInputMutex = new Object();
            mpDestroyUpdateMutex = new Object();
        }
        #region Start, Run functions
        /// <summary>
        /// Creates graphics, audio, the first scene and all shared assets, and starts the worker
        /// threads only at the end, so the first scene is already set when they begin.
        /// </summary>
        public void Initialize()
        {
            mpPygGraphics = new Pyg_Graphics();
            mpSoundMgr = new Pyg_SoundManager(64);
            mpMusicMgr = new Pyg_MusicManager();

            // Initial setup of graphics context and clear color
            mpPygGraphics.Init(PixelFormat.Rgba, PixelFormat.Depth24Stencil8);
            mpPygGraphics.GContext.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);

            // The first scene depends on storage: enough space and no existing data gives the
            // splash scene, low space gives the no-space error, existing data without low space
            // gives the data-corrupt error, and no disk space at all gives the no-space error.
            bool bSpaceAvail = CSaveData.DiskSpaceAvailable();
            bool bDataExists = false;
            bool bLowSpace = false;
            if (bSpaceAvail)
            {
                CSaveData.InitializeSaveData(out bDataExists, out bLowSpace);
                if (!bDataExists && !bLowSpace)
                {
                    CSplashScene pSplash = new CSplashScene();
                    pSplash.Initialize();
                    mpCurrentScene = pSplash;
                }
                else if (bLowSpace)
                {
                    CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
                    CErrorScene pError = new CErrorScene();
                    pError.Initialize();
                    mpCurrentScene = pError;
                }
                else
                {
                    CErrorScene.ErrorType = DorrevexError.ERROR_DATA_CORRUPT;
                    CErrorScene pError = new CErrorScene();
                    pError.Initialize();
                    mpCurrentScene = pError;
                }
            }
            else if (!bSpaceAvail)
            {
                CErrorScene.ErrorType = DorrevexError.ERROR_NO_SPACE;
                CErrorScene pErrorScene = new CErrorScene();
                pErrorScene.Initialize();
                mpCurrentScene = pErrorScene;
            }
            // Parameters, animations and sounds load after the first scene is chosen, whichever it
            // is, and before either worker thread starts.
            LoadCharacterParameters();
            CreateCharacterAnimations();
            LoadSounds();

            // Maps icon ids 0 and 34 to regions of the font icon image so that text drawing can
            // place them.
            Dictionary<int, Pyg_RectF> iconUVDict = new Dictionary<int, Pyg_RectF>();
            Pyg_RectF testRegOne = new Pyg_RectF(8.0f, 3.0f, new Vector2(14, 26));
            iconUVDict.Add(0, testRegOne);
            Pyg_RectF testRegTwo = new Pyg_RectF(37.0f, 7.0f, new Vector2(22, 17));
            iconUVDict.Add(34, testRegTwo);
            Pyg_Text.SetFontIcons("Application/res/image/font_icons.png", iconUVDict);

            // DEBUG
            if (CDebugSekai.mbDebug_MeasureUpdateEnabled || CDebugSekai.mbDebug_MeasureRenderEnabled)
            {
                // The performance helper exists only when a measure flag is on; the timing code in
                // UpdateLoop and RenderScene reads it under the same flags.
                Pyg_Debug.mpMTPerf = new CMTPerformance();
            }
            mpInputThread = new Thread(this.InputLoop);
            // Background threads do not keep the process alive after the foreground threads end.
            mpInputThread.IsBackground = true;
            mpInputThread.Start();
            mpUpdateThread = new Thread(this.UpdateLoop);
            mpUpdateThread.IsBackground = true;
            mpUpdateThread.Start();
        }
        /// <summary>
        /// Each pass handles system events, then either steps the scene once and sleeps to hold
        /// about 60 updates per second, or parks while a scene switch is under way.
        /// </summary>
        public void UpdateLoop()
        {
            if (Pyg_Debug.mbDebug_ThreadText)
            {
                Console.WriteLine("Update() thread START.");
            }
            while (!mbStopUpdate)
            {
                if (CDebugSekai.mbDebug_MeasureUpdateEnabled)
                {
                    Pyg_Debug.mpMTPerf.miTemp1 = Pyg_Debug.mpMTPerf.GetTimeStamp();
                }
                if (CDebugSekai.mbDebug_VerboseUpdate)
                {
                    Console.WriteLine("U(): Pre-CheckEvents");
                }
                SystemEvents.CheckEvents();

                if (!mbSwitchScene)
                {
                    if (mpCurrentScene != null)
                    {
                        // Interpolation is computed before UpdateScene and copied into
                        // CUtil.mfInterp so that other code can read it through that shared field.
                        mpCurrentScene.CalcInterpolation();
                        CUtil.mfInterp = mpCurrentScene.mfInterp;
                        mpCurrentScene.MeasureUpdateStart();
                        mpCurrentScene.UpdateScene();
                        mpCurrentScene.MeasureUpdateEnd();
                        // mlUpdateTime is in Stopwatch ticks, so dividing by Stopwatch.Frequency
                        // gives seconds, and the next line converts that to milliseconds.
                        double elapsedMs = (double)mpCurrentScene.mlUpdateTime / (double)Stopwatch.Frequency;
                        float elapsedFloat = (float)(elapsedMs * 1000);
                        // Pads each update to a 16.67 ms frame: a 5 ms update sleeps (int)11.67 =
                        // 11 ms, a 16.5 ms update truncates to 0 and sleeps the 1 ms minimum, and
                        // a 17 ms update does not sleep.
                        if (elapsedFloat < 16.666666f)
                        {
                            int sleepTime = Math.Max((int)(16.666666f - elapsedFloat), 1);
                            Thread.Sleep(sleepTime);
                        }
                    }
                }
                else
                {
                    // Tells the render thread this worker has parked; it stays in the loop below
                    // until mbSwitchScene clears, then clears its own flag before resuming.
                    mbUpdateDone = true;
                    if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("----- UPDATE WAITING SCENE SWITCH -----"); }
                    while (mbSwitchScene)
                    {
                        Thread.Sleep(1);
                    }
                    mbUpdateDone = false;
                    if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("----- UPDATE DONE WAIT -----"); }
                }
            }
            if (Pyg_Debug.mbDebug_ThreadText)
            {
                Console.WriteLine("Update() thread terminated.");
            }
        }
        /// <summary>
        /// Polls the current scene's input every Pyg_TouchInput.WAIT_POLL_TIME_MS milliseconds and
        /// parks in the same handshake as UpdateLoop during scene switches.
        /// </summary>
        public void InputLoop()
        {
            while (!mbStopInput)
            {
                if (Pyg_Debug.mbDebug_ThreadText)
                {
                    Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT START -----");
                }
                if (!mbSwitchScene)
                {
                    if (CDebugSekai.mbDebug_VerboseInput)
                    {
                        Console.WriteLine("\t\t\t\t\t\t\t\t\t\tI(): Start");
                    }
                    if (mpCurrentScene != null)
                    {
                        mpCurrentScene.InputScene();
                    }
                    if (CDebugSekai.mbDebug_VerboseInput)
                    {
                        Console.WriteLine("\t\t\t\t\t\t\t\t\t\tI(): Pre-Sleep");
                    }
                    Thread.Sleep(Pyg_TouchInput.WAIT_POLL_TIME_MS);
                    if (CDebugSekai.mbDebug_VerboseInput)
                    {
                        Console.WriteLine("\t\t\t\t\t\t\t\t\t\tI(): Wake");
                    }
                }
                else
                {
                    // Same park-and-wait handshake as the update thread; both done flags must be
                    // true before a switch sequence goes on.
                    mbInputDone = true;
                    if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT WAITING SCENE SWITCH -----"); }
                    while (mbSwitchScene)
                    {
                        Thread.Sleep(1);
                    }
                    mbInputDone = false;
                    if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT DONE WAIT -----"); }
                }

                if (Pyg_Debug.mbDebug_ThreadText) { Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT FINISH -----"); }
            }
            if (Pyg_Debug.mbDebug_ThreadText)
            {
                Console.WriteLine("\t\t\t\t\t\t\t\t\t\tInput() thread terminated.");
            }
        }
        /// <summary>
        /// Called from Run() on the main thread; it draws only when the scene reports pending work
        /// and calls WorkConsumed() afterwards, otherwise it sleeps 1 ms and counts the idle pass
        /// in miNumSleeps for the warning in Run().
        /// </summary>
        public void RenderScene()
        {
            if (mpCurrentScene.WorkExists())
            {
                if (CDebugSekai.mbDebug_MeasureRenderEnabled)
                {
                    Pyg_Debug.mpMTPerf.miTemp1R = Pyg_Debug.mpMTPerf.GetTimeStamp();
                }
                // Any rendered frame resets the idle count.
                miNumSleeps = 0;
                if (Pyg_Debug.mbDebug_ThreadText)
                {
                    Console.WriteLine("\t\t\t\t\t----- RENDER START -----");
                }
                // Lock mutex around building projection matrix and calling Render()
                // because we need a consistent camera state to determine what's visible.
                lock (mpCurrentScene.mpoInputMutex)
                {
                    Matrix4 projMtx = new Matrix4();
                    mpCurrentScene.mpCamera.CalcOrthoPerspective(ref projMtx);
                    Pyg_Graphics.mpInstance.SetProjectionMatrix(ref projMtx);
                }
                // A true result from Render() ends the Run() loop.
                mbHalt = mpCurrentScene.Render();
                if (Pyg_Debug.mbDebug_ThreadText)
                {
                    Console.WriteLine("\t\t\t\t\t----- RENDER FINISH ----- ");
                }
                if (CDebugSekai.mbDebug_VerboseRender)
                {
                    Console.WriteLine("\t\t\t\t\tR(): Pre-Consume");
                }

                if (CDebugSekai.mbDebug_MeasureRenderEnabled)
                {
                    Pyg_Debug.mpMTPerf.miTemp2R += (Pyg_Debug.mpMTPerf.GetTimeStamp() - Pyg_Debug.mpMTPerf.miTemp1R);
                    // Accumulates render time, and once the counter passes 60 it prints the total
                    // and the per-frame average, then restarts both counters.
                    if (Pyg_Debug.mpMTPerf.miTemp3R++ > 60)
                    {
                        Pyg_Debug.mpMTPerf.miTemp3R = 0;
                        float elapsedSeconds = (float)Pyg_Debug.mpMTPerf.miTemp2R / (float)Stopwatch.Frequency;
                        Pyg_Debug.mpMTPerf.miTemp2R = 0;
                        float elapsedMs = elapsedSeconds * 1000;
                        Console.WriteLine("\t\t\t\t\tRnd: 60 Frames in " + string.Format("{0:00.0}", elapsedMs) + "ms (" + string.Format("{0:00.0}", elapsedMs / 60) + "ms/f)");
                    }
                }

                mpCurrentScene.WorkConsumed();
            }
            else
            {
                Thread.Sleep(1);
                miNumSleeps++;
            }
        }
        /// <summary>
        /// Switch sequence that keeps the current scene in mpPrevScene so that
        /// RestoreStandByScene() can return to it; only the book case builds a new scene here,
        /// marked to return to the mission scene.
        /// </summary>
        public void StandByAndSwitchScene()
        {
            mbSwitchScene = true;
            // Stops the scene producing work, then waits for both worker threads to park before
            // shared graphics state is touched.
            mpCurrentScene.mbStopProducing = true;
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN WAITING FOR CHILDREN -----"); }
            while (!mbInputDone || !mbUpdateDone)
            {
                Thread.Sleep(1);
            }
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DO STANDBY -----"); }
            // Pending batches are flushed and the queue is reset; unlike the other two sequences,
            // the sprite and texture managers are not cleaned up here.
            Pyg_Graphics.BatchMgr.FlushAllUpdateAndRender();
            Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();
            // The kept scene's produced count and stop flag are reset so that it can produce work
            // again once it is restored.
            mpCurrentScene.miProduced = 0;
            mpCurrentScene.mbStopProducing = false;
            mpPrevScene = mpCurrentScene;
            switch (mpCurrentScene.miNextScene)
            {
                case CUtil.BOOK:
                    {
                        CBookScene pBookScene = new CBookScene();
                        pBookScene.miPrevScene = CUtil.MISSION;
                        mpCurrentScene = pBookScene;
                        break;
                    }
                case CUtil.TITLE:
                    break;
                case CUtil.CHALLENGE:
                    break;
                case CUtil.MISSION:
                    break;
                case CUtil.TEST:
                    break;
                default:
                    mpCurrentScene = null;
                    break;
            }
            mpCurrentScene.Initialize();
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DO STANDBY FINISHED-----"); }
            // Clearing the flag releases both workers, which resume with whatever mpCurrentScene
            // now holds.
            mbSwitchScene = false;
        }
        /// <summary>
        /// Ends a stand-by: destroys the current scene along with batches, sprites and textures,
        /// then makes the kept mpPrevScene current again in the running state and clears
        /// mpPrevScene.
        /// </summary>
        public void RestoreStandByScene()
        {
            mbSwitchScene = true;
            mpCurrentScene.mbStopProducing = true;
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN WAITING FOR CHILDREN -----"); }
            while (!mbInputDone || !mbUpdateDone)
            {
                Thread.Sleep(1);
            }
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DESTROY CURRENT SCENE-----"); }
            // Cleanup runs only after both workers have parked, so neither worker uses these
            // managers during teardown.
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
            mpCurrentScene.Destroy();
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- PREV SCENE RECOVER FROM STANDBY -----"); }
            mpCurrentScene = mpPrevScene;
            mpCurrentScene.miState = Pyg_Scene.STATE_RUNNING;
            Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();
            mpPrevScene = null;
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- PREV SCENE RECOVER FINISHED-----"); }
            mbSwitchScene = false;
        }
        /// <summary>
        /// Ends the current scene and builds the one named by its miNextScene; Run() uses this when
        /// no scene is kept in stand-by.
        /// </summary>
        public void CreateNextScene()
        {
            mbSwitchScene = true;
            mpCurrentScene.mbStopProducing = true;
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN WAITING FOR CHILDREN -----"); }
            while (!mbInputDone || !mbUpdateDone)
            {
                Thread.Sleep(1);
            }
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DESTROY START-----"); }
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
            mpCurrentScene.Destroy();

            Pyg_Graphics.mpInstance.mpSpriteMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpBatchMgr.CleanUp();
            Pyg_Graphics.mpInstance.mpTextureMgr.CleanUp();
            Pyg_Graphics.BatchMgr.ResetBatchQueueAndDrawData();
            // miNextScene is read from the scene that was just destroyed, so its value must
            // survive Destroy().
            switch (mpCurrentScene.miNextScene)
            {
                case CUtil.TEST:
                    mpCurrentScene = new CTestScene();
                    break;
                case CUtil.TITLE:
                    mpCurrentScene = new CTitleScene();
                    break;
                case CUtil.CHALLENGE:
                    mpCurrentScene = new CChallengeScene();
                    break;
                case CUtil.BOOK:
                    mpCurrentScene = new CBookScene();
                    break;
                case CUtil.MISSION:
                    // The stage number comes from the outgoing scene, which must be a
                    // CChallengeScene, or the cast throws InvalidCastException.
                    int iStageNum = ((CChallengeScene)mpCurrentScene).miNextStage;
                    mpCurrentScene = new CMissionScene();
                    ((CMissionScene)mpCurrentScene).miStageNum = iStageNum;
                    break;
                case CUtil.ERROR:
                    mpCurrentScene = new CErrorScene();
                    break;
                default:
                    mpCurrentScene = null;
                    break;
            }
            // Deferred graphics work is processed before the new scene's Initialize() runs.
            Pyg_Graphics.mpInstance.ForceDeferredProcessing();
            mpCurrentScene.Initialize();
            if (Pyg_Debug.mbDebug_SceneSwitchText) { Console.WriteLine("\t\t\t\t\t----- MAIN SCENE DESTROY END-----"); }
            mbSwitchScene = false;
        }
        /// <summary>
        /// Main-thread loop that runs until mbHalt is true; RenderScene sets it from the value
        /// Render() returns.
        /// </summary>
        public override void Run()
        {
            Initialize();
            while (!mbHalt)
            {
                if (mpCurrentScene != null)
                {
                    // State 1 does nothing on this thread; running and unlisted states render,
                    // loading calls Loading(), and the two stand-by states drive the switch
                    // sequences.
                    switch (mpCurrentScene.miState)
                    {
                        case 1:
                            break;
                        case Pyg_Scene.STATE_RUNNING:
                            RenderScene();
                            break;
                        case CUtil.SCENE_LOADING:
                            mpCurrentScene.Loading();
                            break;
                        case CUtil.SCENE_DOSTANDBY:
                            //normal scene switch sequence
                            StandByAndSwitchScene();
                            break;
                        case CUtil.SCENE_STANDBYFINISH:
                            //switch back scene with recovery sequence
                            RenderScene();
                            // After one last frame, a null mpPrevScene means nothing was kept in
                            // stand-by, so a fresh scene is built; otherwise the kept scene is
                            // restored.
                            if (mpPrevScene == null)
                                CreateNextScene();//means we are returnning to a null state from stand-by e.g. title will be null after exit
                            else
                                RestoreStandByScene();
                            break;
                        default:
                            RenderScene();
                            break;
                    }
                }
                // Each idle RenderScene pass sleeps about 1 ms, so 300 counts is roughly 300 ms
                // without work; system events are then also checked from this thread.
                if (miNumSleeps >= 300)
                {
                    Console.WriteLine("WARNING: Render thread has had no work for over 300ms!");
                    SystemEvents.CheckEvents();
                    miNumSleeps = 0;
                }
                // frameCount counts loop passes, not rendered frames, so memory use is printed
                // every 60 passes when the flag is on.
                if (frameCount % 60 == 0 && CDebugSekai.mbDebug_ShowMemUsage)
                {
                    Console.WriteLine("Managed Mem: " + string.Format("{0:###,###,###}", GC.GetTotalMemory(false)));
                }
                frameCount++;
            }
        }
        #endregion

        #region Initialization functions
        static long frameCount = 0;
        /// <summary>
        /// Stores each loaded sound in a static field of CSoundEffects and each music track's
        /// playlist id in CMusicIDs, where game code reads them.
        /// </summary>
        public void LoadSounds()
        {
            string strSoundFolder = "/Application/res/sound/";
            CSoundEffects.beep11_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "beep11.wav");
            CSoundEffects.beep12_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "beep12.wav");
            CSoundEffects.bom16_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "bom16.wav");
            CSoundEffects.bom17_b_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "bom17_b.wav");
            CSoundEffects.bom29_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "bom29.wav");
            CSoundEffects.bosu15_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "bosu15.wav");
            CSoundEffects.cursor11_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "cursor11.wav");
            CSoundEffects.eat02ex_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "eat02ex.wav");
            CSoundEffects.gun006ex_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "gun006ex.wav");
            CSoundEffects.gun006ex_a_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "gun006ex_a.wav");
            CSoundEffects.hit09_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit09.wav");
            CSoundEffects.hit27_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit27.wav");
            CSoundEffects.hit40_b_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit40_b.wav");
            CSoundEffects.hit44_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit44.wav");
            CSoundEffects.hit58_c_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit58_c.wav");
            CSoundEffects.hit61_b_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "hit61_b.wav");
            CSoundEffects.insect02_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "insect02.wav");
            CSoundEffects.insect04_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "insect04.wav");
            CSoundEffects.insect05_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "insect05.wav");
            CSoundEffects.kachi03_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "kachi03.wav");
            CSoundEffects.kachi10_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "kachi10.wav");
            CSoundEffects.kachi15_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "kachi15.wav");
            CSoundEffects.puu41_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "puu41.wav");
            CSoundEffects.puu76_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "puu76.wav");
            CSoundEffects.pyoro16_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "pyoro16.wav");
            CSoundEffects.saku04_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "saku04.wav");
            CSoundEffects.tm2_gun001ex_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "tm2_gun001ex.wav");
            CSoundEffects.tm2_laser002_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "tm2_laser002.wav");
            CSoundEffects.tm2_slash002_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "tm2_slash002.wav");
            CSoundEffects.clear_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "clear.wav");
            CSoundEffects.gameover_sWAV = mpSoundMgr.LoadSound(strSoundFolder + "gameover.wav");

            strSoundFolder = "/Application/res/music/mp3/";
            CMusicIDs.title_menu = mpMusicMgr.AddToPlaylist(strSoundFolder + "title_menu.mp3");
            CMusicIDs.campain1 = mpMusicMgr.AddToPlaylist(strSoundFolder + "campain1.mp3");
            CMusicIDs.campain2 = mpMusicMgr.AddToPlaylist(strSoundFolder + "campain2.mp3");
            CMusicIDs.campain3 = mpMusicMgr.AddToPlaylist(strSoundFolder + "campain3.mp3");
            CMusicIDs.chall_battle = mpMusicMgr.AddToPlaylist(strSoundFolder + "chall_battle.mp3");
            CMusicIDs.chall_finish = mpMusicMgr.AddToPlaylist(strSoundFolder + "chall_finish.mp3");
            CMusicIDs.chall_grow_start = mpMusicMgr.AddToPlaylist(strSoundFolder + "chall_grow_start.mp3");
            CMusicIDs.chall_grow_up = mpMusicMgr.AddToPlaylist(strSoundFolder + "chall_grow_up.mp3");
            CMusicIDs.sakamoto_kyoujuu_1 = mpMusicMgr.AddToPlaylist(strSoundFolder + "20130407_PYGMY_PSKMT_1loop.mp3");
        }
        public void LoadCharacterParameters()
        {
            CharPara.LoadParams();
        }
        /// <summary>
        /// Each unit class loads its own animations through a static LoadAnimations call;
        /// Initialize() runs this once before the threads start.
        /// </summary>
        public void CreateCharacterAnimations()
        {
            CUnitEffect.LoadAnimations();
            CUnitTama.LoadAnimations();
            CUnitYoubun.LoadAnimations();
            CUnitHana.LoadAnimations();
            CUnitKonohana.LoadAnimations();
            CUnitNGK.LoadAnimations();
            CUnitNawate.LoadAnimations();
            CUnitKoboreguchi.LoadAnimations();
            CUnitTen.LoadAnimations();
            CUnitTenRed.LoadAnimations();
            CUnitThirteen.LoadAnimations();
            CUnitGamou.LoadAnimations();
            CUnitTamatukuri.LoadAnimations();
            CUnitZusi.LoadAnimations();
            CUnitSumi.LoadAnimations();
            CUnitSumiyoshi.LoadAnimations();
            CUnitSuminoe.LoadAnimations();
            CUnitMarubiru.LoadAnimations();
            CUnitTutenkaku.LoadAnimations();
            CUnitDainichi.LoadAnimations();
            CUnitGuransyato.LoadAnimations();
            CUnitNakamozu.LoadAnimations();
            CUnitSuita.LoadAnimations();
            CUnitTaniyon.LoadAnimations();
            CUnitTondabayashi.LoadAnimations();
        }

        #endregion

        #region Termination functions
        /// <summary>
        /// Calls the scene's HaltInputLoop and HaltUpdateLoop before destroying it, then releases
        /// text, graphics and audio; mpSoundMgr and mpMusicMgr must be non-null here, as
        /// Initialize() creates them.
        /// </summary>
        public override void Term()
        {
            if (mpCurrentScene != null)
            {
                mpCurrentScene.HaltInputLoop();
                mpCurrentScene.HaltUpdateLoop();
                mpCurrentScene.Destroy();
                mpCurrentScene = null;

            }
            Pyg_Text.Destroy();
            if (mpPygGraphics != null)
            {
                mpPygGraphics.Dispose();
                mpPygGraphics = null;
            }
            mpSoundMgr.Destroy();
            mpSoundMgr = null;
            mpMusicMgr.Destroy();
            mpMusicMgr = null;
            mpInstance = null;
        }
        #endregion
    }
}
