using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Sce.PlayStation.Core;

namespace PSM_Pygmy_Lib
{
	public abstract class Pyg_Scene
	{
		//The values scene_state can hold.
		public const int STATE_START	=1;
		public const int STATE_FINISH	=2;
		public const int STATE_LOADING	=3;
		public const int STATE_STANDBY	=4;

		public const int STATE_RUNNING	=100;
		public const int STATE_ERROR	=999;

		//TVs are 60FPS, so we'd refresh at 60 hertz
		public const float TARGET_FPS = 60.0f;
		/// <summary>
		/// 1000 / 60 gives about 16.67 ms per frame, the baseline that mfInterp is measured
		/// against.
		/// </summary>
		public const float TARGET_MS_PER_FRAME = (float)(1000.0f / TARGET_FPS);
		public const float MIN_INTERP = 1.0f; // Absolute minimum
		public const float MAX_INTERP = 100.0f; //Absolute maximum

		/// <summary>
		/// Kept between MIN_INTERP and MAX_INTERP by CalcInterpolation.
		/// </summary>
		public float mfInterp = 1.0f; //This is decimal that lag may cause an update execute two or three times. 1 normal

		/// <summary>
		/// Guards miProduced together with the batch manager's queue and draw switches, so the
		/// count and the buffers always change as one step.
		/// </summary>
		public volatile System.Object mpoSceneMutex = new System.Object();
		public volatile System.Object mpoInputMutex = new System.Object();

		public int		miPrevScene;
		public int		miNextScene;
		public int		miState;
		public int		miNextState;
		public int		miPrevState;
		public int		miStep;
		
		protected volatile bool mbStopInput;
		[Obsolete("Part of old thread system. No longer used")]
		protected volatile bool mbStopUpdate;
		/// <summary>
		/// Set from another thread to let WorkProduced leave its wait loop without a free slot.
		/// </summary>
		public volatile bool mbStopProducing;
		volatile bool mbWaitForFreeWorkSlot = false;

		public int			miLoadPercent;
		public int			miMainTimeOut;
		public long			mlUpdateStartTime;
		public long			mlUpdateTime;
		public long			mlRenderStartTime;
		public long			mlRenderTime;
		public Stopwatch	mpStopWatch;
		public bool			mbProcessGesturesDuringWait;
		public int			miUpdateWaitCount;
		public volatile int miProduced;

		public Pyg_OrthoCamera mpCamera;

		public abstract void Initialize();//INITIAL INIT
		public abstract void Loading();//SCENE START INIT
		public abstract void UpdateScene();
		[Obsolete("No longer used due to thread bug.")]
		public abstract void UpdateLoop();
		public abstract bool Render();
		public abstract void Destroy();

		/// <summary>
		/// Starts the timestamp stopwatch and forces a full collection plus finalizers, so every
		/// scene construction pays that cost before loading.
		/// </summary>
		public Pyg_Scene ()
		{
			mpStopWatch = new Stopwatch(); //Running time stamp
			mpStopWatch.Start();

			miState = Pyg_Scene.STATE_START;

			//Collect garbage so we have the most memory we can have.
			Console.WriteLine("Pre-GC: " + String.Format("{0:###,###,###}", System.GC.GetTotalMemory(false)));
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			Console.WriteLine("Post-GC: " + String.Format("{0:###,###,###}", System.GC.GetTotalMemory(false)));
		}

		//OLD THREAD SYSTEM. NO LONGER USED. ON PSM THREAD BUG.
		public void HaltInputLoop()
		{
			mbStopInput = true;
		}

		public void HaltUpdateLoop()
		{
			mbStopUpdate = true;
		}

		/// <summary>
		/// Producer side. After counting one more frame it blocks until at most one frame is
		/// unconsumed (miProduced &lt;= 1) or producing is stopped.
		/// </summary>
		public void WorkProduced()
		{
			//Indicate we produced new render data by incrementing mi_Produced and switching SIDs
			lock (mpoSceneMutex)
			{
				++miProduced;
				if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("Update: PRODUCED QI(" + Pyg_BatchManager.miQueueIdx + ") Cur: " + miProduced);

				//Flip all BatchCounters, and indicate all batches in current(new) queue must use these counters
				Pyg_Graphics.mpInstance.mpBatchMgr.SwitchAllQueueData();
			}

			//Request using a free shared work slot
			mbWaitForFreeWorkSlot = true;

			//Do waiting if we arent allocated a batch[currently considered free] OR if we request to stop producing
			while (mbWaitForFreeWorkSlot == true)
			{
				//If we use less than 2 workslots(allows testing THREAD VALUE of 2)
				if (miProduced <= 1)
				{
					// Reset so the stuck-wait counter only measures the current wait.
					miUpdateWaitCount = 0;

					//Moving on, so this is off
					mbWaitForFreeWorkSlot = false;
					if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("Update: Make New OKAY on QI(" + Pyg_BatchManager.miQueueIdx + ") Cur amt:" + miProduced);
				}

				if (mbWaitForFreeWorkSlot == true)
				{
					//Just incase we need to know if a while loop is stuck. Even at 60fps this is a crazy value to hit
					++miUpdateWaitCount;
					// Yields 1 ms per pass so the render thread can call WorkConsumed and lower
					// miProduced.
					Thread.Sleep(1);
					// Prints when the counter reaches 299, 599 and so on, as a sign of a long
					// stall.
					if ((miUpdateWaitCount + 1) % 300 == 0) Console.WriteLine("Waited 300 ticks in WorkProduced!");

					//Allow gestures to process if user specified
					if (mbProcessGesturesDuringWait == true && ((miUpdateWaitCount + 1) % Pyg_TouchInput.WAIT_POLL_TIME_MS) == 0)
					{
						// Runs only every WAIT_POLL_TIME_MS passes, so touch stays responsive
						// during a long wait without polling on every pass.
						Pyg_TouchInput.ProcessGestures();
					}
				}

				//Shutdown mechanism
				if (mbStopProducing == true)
				{
					// Ends the wait even with no free slot, so shutdown cannot hang here.
					mbWaitForFreeWorkSlot = false;
				}
			}
		}

		//Attempt to get a new work in "thread safe" way(endless render loop causes exception on new work)
		public bool WorkExists()
		{
			bool ret = false;
			// Only reads the count; work is not taken until WorkConsumed.
			lock (mpoSceneMutex)
			{
				if (miProduced > 0)
				{
					ret = true;
					if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("\t\t\t\t\tRender: New Work! DI(" + Pyg_BatchManager.miDrawIdx + ") Rem: " + miProduced);
				}
			}
			return ret;
		}

		/// <summary>
		/// Consumer side. Call only after WorkExists returned true, otherwise miProduced drops
		/// below zero.
		/// </summary>
		public void WorkConsumed()
		{
			//Indicate we consumed new render data by decrementing miProduced
			lock (mpoSceneMutex)
			{
				//Indicate we have consumed the work
				--miProduced;

				if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("\t\t\t\t\tRender: CONSUMED DI(" + Pyg_BatchManager.miDrawIdx + "). Rem: " + miProduced);

				//Flip all BatchCounters, and indicate all batches in current(new) queue must use these counters
				Pyg_Graphics.mpInstance.mpBatchMgr.SwitchAllDrawData();
			}
		}

		[Obsolete("PSMスレッドのバグで、使わないでください。InputSceneを使ってください。")]
		public virtual void InputLoop()
		{
			//do input
			while (this.mbStopInput == false)
			{
				if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT START -----");

				//Process Touch
				Pyg_TouchInput.ProcessTouch();

				if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("\t\t\t\t\t\t\t\t\t\t----- INPUT FINISH -----");
				Thread.Sleep(50);
			}

			if (Pyg_Debug.mbDebug_ThreadText) Console.WriteLine("\t\t\t\t\t\t\t\t\t\tInput() thread terminated.");
		}
		
		/// <summary>
		/// One touch pass per call, run on the caller's thread instead of a separate loop.
		/// </summary>
		public virtual void InputScene()
		{
			//Process Touch
			Pyg_TouchInput.ProcessTouch();
		}

		/// <summary>
		/// Ticks, not milliseconds; convert with Stopwatch.Frequency as CalcInterpolation does.
		/// </summary>
		public void MeasureUpdateStart()
		{
			mlUpdateStartTime = mpStopWatch.ElapsedTicks;
		}

		public void MeasureUpdateEnd()
		{
			// Must follow MeasureUpdateStart in the same frame, since CalcInterpolation reads only
			// mlUpdateTime.
			mlUpdateTime = mpStopWatch.ElapsedTicks - mlUpdateStartTime;
		}

		public void CalcInterpolation_SingleThread()
		{
			//Simply combines MEasureUpdateEnd and MEasureUpdateStart into one step
			long tempTicks = mpStopWatch.ElapsedTicks;
			mlUpdateTime = tempTicks - mlUpdateStartTime;
			// Reuses the same tick sample as the next start, so no time between calls is lost or
			// counted twice.
			mlUpdateStartTime = tempTicks;

			//This is how seconds it took
			double ticksToSeconds = (double)mlUpdateTime / (double)Stopwatch.Frequency;
			//This is update time in ms(conversion factor)
			float timeTakenFloat = (float)(1000.0f * ticksToSeconds);

			//Avoid to low means fast, high interpolation(2 would be twice as fast)
			float newInterp = Math.Max(timeTakenFloat, Pyg_Scene.TARGET_MS_PER_FRAME);

			//Bound to max ms, otherwise it causes network, initialization and other lag
			newInterp = Math.Min(newInterp, (1000.0f / (Pyg_Scene.TARGET_FPS / Pyg_Scene.MAX_INTERP)));

			//Initialization, physics calc (like collision) could slow down lag
			mfInterp = newInterp / Pyg_Scene.TARGET_MS_PER_FRAME;
		}

		/// <summary>
		/// The update time is clamped to 16.67–1666.67 ms (1000 / (60 / 100)) and divided by 16.67.
		/// For example, 33.3 ms gives mfInterp 2.0, 5 ms gives 1.0, and 3000 ms gives 100.
		/// </summary>
		public void CalcInterpolation()
		{
			//This is how seconds it took
			double ticksToSeconds = (double)mlUpdateTime / (double)Stopwatch.Frequency;
			//This is update time in ms(conversion factor)
			float timeTakenFloat = (float)(1000.0f * ticksToSeconds);

			//Avoid to low means fast, high interpolation(2 would be twice as fast)
			float newInterp = Math.Max(timeTakenFloat, Pyg_Scene.TARGET_MS_PER_FRAME);

			//Bound to max ms, otherwise it causes network, initialization and other lag
			newInterp = Math.Min(newInterp, (1000.0f / (Pyg_Scene.TARGET_FPS / Pyg_Scene.MAX_INTERP)));

			//Initialization, physics calc (like collision) could slow down lag
			mfInterp = newInterp / Pyg_Scene.TARGET_MS_PER_FRAME;
		}
	}
}
