/*
 * Abstract base for the application. The constructor stores each new instance in the static
 * mpInstance, giving global access to its scenes, managers and halt flag, while subclasses supply
 * Run and Term.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;
using MeasurePerformance;

namespace PSM_Dorrevex
{
	public abstract class DorrevexApp
	{
		static public DorrevexApp mpInstance;
		
		public Pyg_Scene mpCurrentScene;
		public Pyg_Scene mpPrevScene;
		
		protected Pyg_Graphics mpPygGraphics;
		protected Pyg_SoundManager mpSoundMgr;
		protected Pyg_MusicManager mpMusicMgr;
		
		public bool mbHalt = false;
		
		public int miNumSleeps;
		public CPerformance mPerf;
				
		public abstract void Run();
		public abstract void Term();
		public DorrevexApp()
		{
			DorrevexApp.mpInstance = this;
		}
	}
}
