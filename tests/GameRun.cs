using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSM_Dorrevex.Tests
{
	// Starts the game as the player does (stubs/start.sh): /Application is the game's package content,
	// /Documents a writable folder, EntryClass.Main runs from /, driven by an input script.
	public static class GameRun
	{
		/// <summary>
		/// Named by process ID, so two test processes never share a folder.
		/// </summary>
		public static readonly string Documents = Path.Combine(Path.GetTempPath(), "dorrevex_documents_" + Environment.ProcessId);

		// The device's folders, as stubs/start.sh maps them, but in a mount namespace of the run's own, so that
		// runs don't disturb each other: /Application is the package content, /Documents a fresh folder unless bKeepDocuments.
		const string MAP_DEVICE = "for d in /Application /Documents; do [ -e $d ] || mkdir -p $(readlink -m $d); done; "
			+ "mount --bind \"$0\" /Application && mount --bind \"$1\" /Documents && cd / && exec dotnet /Application/PSM_Dorrevex.dll";

		// Runs the game to the script's quit; returns what it printed (with the frame trace).
		public static string Play(string strScript, string strLanguage = "en-US", bool bKeepDocuments = false)
		{
			if (!bKeepDocuments)
			{
				FreshDocuments();
			}
			Directory.CreateDirectory(Documents);
			// A file beside the folder, so FreshDocuments never deletes it and the game never
			// finds it in /Documents.
			string strScriptPath = Documents + ".input";
			File.WriteAllText(strScriptPath, strScript);

			// A private mount namespace: the bind mounts stay inside this run and vanish with it.
			ProcessStartInfo pInfo = new ProcessStartInfo("unshare", new string[] { "-m", "--propagation", "private", "sh", "-c", MAP_DEVICE, AppContext.BaseDirectory, Documents });
			pInfo.RedirectStandardOutput = true;
			pInfo.RedirectStandardError = true;
			pInfo.Environment["PSM_INPUT"] = strScriptPath;
			pInfo.Environment["PSM_TRACE"] = "1";
			pInfo.Environment["PSM_LANGUAGE"] = strLanguage;
			using (Process pGame = Process.Start(pInfo))
			{
				// Both streams are read before the wait, so a full pipe cannot stall the game
				// while WaitForExit blocks.
				System.Threading.Tasks.Task<string> pErr = pGame.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> pOut = pGame.StandardOutput.ReadToEndAsync();
				// 300000 ms, five minutes.
				if (!pGame.WaitForExit(300000))
				{
					// true also kills the child processes, so dotnet does not outlive the shell.
					pGame.Kill(true);
					Assert.Fail("the game did not reach the script's quit");
				}
				Assert.True(pGame.ExitCode == 0, "the game failed: " + pErr.Result);
				return pOut.Result;
			}
		}

		// A new device's empty /Documents.
		public static void FreshDocuments()
		{
			if (Directory.Exists(Documents))
			{
				Directory.Delete(Documents, true);
			}
			Directory.CreateDirectory(Documents);
		}

		// A finger down at the screen point "x y" on iFrame, up two frames later.
		public static string Tap(int iFrame, string strPoint)
		{
			return iFrame + " down " + strPoint + "\n" + (iFrame + 2) + " up " + strPoint + "\n";
		}

		// The music tracks in the order they started (the music manager's "Music: <file>" lines).
		public static List<string> Music(string strOut)
		{
			// Trim strips the line's trailing whitespace before GetFileName keeps just the track's
			// name.
			return strOut.Split('\n').Where(s => s.StartsWith("Music: ")).Select(s => Path.GetFileName(s.Trim())).ToList();
		}

		// Once the start check has passed (language.dat is the last save it writes), pSpoil spoils a save, as if by hand.
		public static Task AfterStartCheck(Action pSpoil)
		{
			return Task.Run(() =>
			{
				string strLanguage = Path.Combine(Documents, "language.dat");
				// Waits at most 3000 × 10 ms = 30 s; pSpoil runs even if language.dat never
				// appears.
				for (int i = 0; (i < 3000) && !File.Exists(strLanguage); i++)
				{
					Thread.Sleep(10);
				}
				pSpoil();
			});
		}

		public static string Save(string strName)
		{
			return File.ReadAllText(Path.Combine(Documents, strName));
		}
	}
}
