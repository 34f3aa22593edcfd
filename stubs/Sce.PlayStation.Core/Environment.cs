// Stand-in for the PSM runtime (Sce.PlayStation.Core.Environment): the device language and the end of the app.
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		// The user closes the app at the input script's "quit": the process ends with exit code 0.
		public static void CheckEvents()
		{
			lock (InputScript.mpLock)
			{
				InputScript.Load();
				if (GraphicsContext.miFrame - InputScript.miStartFrame >= InputScript.miQuit)
				{
					Console.Out.Flush();
					System.Environment.Exit(0);
				}
			}
		}
	}

	public static class SystemParameters
	{
		public static string Language
		{
			get
			{
				string strLanguage = System.Environment.GetEnvironmentVariable("PSM_LANGUAGE");
				return string.IsNullOrEmpty(strLanguage) ? "en-US" : strLanguage;
			}
		}
	}
}
