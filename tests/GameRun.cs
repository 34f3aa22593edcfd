using System;
using System.Diagnostics;
using System.IO;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSM_Dorrevex.Tests
{
	// Starts the game as the player does (stubs/start.sh): /Application is the game's package content,
	// /Documents a writable folder, EntryClass.Main runs from /, driven by an input script.
	public static class GameRun
	{
		public static readonly string Documents = Path.Combine(Path.GetTempPath(), "dorrevex_documents");

		// Fresh /Documents (as on a new device), unless bKeepDocuments.
		public static void MapDevice(bool bKeepDocuments)
		{
			if (!bKeepDocuments && Directory.Exists(Documents))
			{
				Directory.Delete(Documents, true);
			}
			Directory.CreateDirectory(Documents);
			Link("/Application", AppContext.BaseDirectory.TrimEnd('/'));
			Link("/Documents", Documents);
		}

		static void Link(string strLink, string strTarget)
		{
			if (File.Exists(strLink) || Directory.Exists(strLink))
			{
				if (new FileInfo(strLink).LinkTarget == strTarget)
				{
					return;
				}
				File.Delete(strLink);
			}
			File.CreateSymbolicLink(strLink, strTarget);
		}

		// Runs the game to the script's quit; returns what it printed (with the frame trace).
		public static string Play(string strScript, string strLanguage = "en-US", bool bKeepDocuments = false)
		{
			MapDevice(bKeepDocuments);
			string strScriptPath = Path.Combine(Path.GetTempPath(), "dorrevex_input.txt");
			File.WriteAllText(strScriptPath, strScript);

			ProcessStartInfo pInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PSM_Dorrevex.dll"));
			pInfo.WorkingDirectory = "/";
			pInfo.RedirectStandardOutput = true;
			pInfo.RedirectStandardError = true;
			pInfo.Environment["PSM_INPUT"] = strScriptPath;
			pInfo.Environment["PSM_TRACE"] = "1";
			pInfo.Environment["PSM_LANGUAGE"] = strLanguage;
			using (Process pGame = Process.Start(pInfo))
			{
				System.Threading.Tasks.Task<string> pErr = pGame.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> pOut = pGame.StandardOutput.ReadToEndAsync();
				if (!pGame.WaitForExit(300000))
				{
					pGame.Kill(true);
					Assert.Fail("the game did not reach the script's quit");
				}
				Assert.True(pGame.ExitCode == 0, "the game failed: " + pErr.Result);
				return pOut.Result;
			}
		}

		public static string Save(string strName)
		{
			return File.ReadAllText(Path.Combine(Documents, strName));
		}
	}
}
