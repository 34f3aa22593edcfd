/*
 * Program entry point: records the main thread's ID, builds the single-app implementation and runs
 * it, calling Term only after Run returns.
 */
using System;
using System.Threading;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace PSM_Dorrevex
{
	public class EntryClass
	{
		static DorrevexApp mApp;
		public static int miThreadID;
		
		public static void Main (string[] args)
		{
			miThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			System.Console.WriteLine("Main Thread ID: " + miThreadID );

			mApp = new DorrevexApp_Single();
			
			mApp.Run();
			mApp.Term();
			
			
			System.Console.WriteLine("Main Thread TERMINATED!");
		}
		
		
	}
}
