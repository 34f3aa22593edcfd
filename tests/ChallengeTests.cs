using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xunit;

using static PSM_Dorrevex.Tests.GameRun;

namespace PSM_Dorrevex.Tests
{
	// The menu (CChallengeScene) as the player reaches it: splash (a tap skips each logo) → title → Start.
	public class ChallengeTests
	{
		// Frame from which the menu has faded in and takes taps.
		const int MENU = 320;

		// Where CChallengeScene.CreateButtons and CStageSelector.Init put the menu buttons and the selector's tiles.
		const string BOOK = "750 69", OPENING = "780 111", CAMPAIGN1 = "790 155", CAMPAIGN2 = "790 199", CAMPAIGN3 = "790 242";
		/// <summary>
		/// Screen points "x y", used as Tap's strPoint.
		/// </summary>
		const string ENDING = "760 285", FREE = "748 329", BACK = "740 383", TILE1 = "280 172", TILE2 = "394 172", EMPTY = "100 300";

		// Taps through the splash, then Start on the title; the script's lines follow at frames counted from MENU.
		static string Script(string strMenuLines, int iQuit)
		{
			StringBuilder pScript = new StringBuilder();
			// Twenty taps, 10 frames apart, from frame 10 to 200.
			for (int iFrame = 10; iFrame <= 200; iFrame += 10)
			{
				pScript.Append(Tap(iFrame, "480 272"));
			}
			pScript.Append(Tap(260, "240 504"));
			foreach (string strLine in strMenuLines.Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				// Each line is "offset x y". Split(' ', 2) keeps "x y" together: "20 790 199"
				// becomes Tap(340, "790 199").
				string[] rgstrWords = strLine.Split(' ', 2);
				pScript.Append(Tap(MENU + int.Parse(rgstrWords[0]), rgstrWords[1]));
			}
			// Quit is also counted from MENU: Script("", 100) quits at 420.
			return pScript.Append((MENU + iQuit) + " quit\n").ToString();
		}

		// A finger down at (430, iY) moving iStep px a frame: 5 px drags the tiles, 40 px flicks them off to the next page.
		static string Drag(int iFrame, int iY, int iStep)
		{
			StringBuilder pLines = new StringBuilder(iFrame + " down 430 " + iY + "\n");
			for (int i = 1; i <= 5; i++)
			{
				// The first move jumps 15 px in the direction of iStep, and each later move adds
				// iStep. For iY 300 and -5 this gives 285, 280, 275, 270, 265. For 40 it gives
				// 315, 355, 395, 435, 475. An iStep of 0 gives no motion.
				pLines.Append((iFrame + i) + " move 430 " + (iY + 15 * Math.Sign(iStep) + (i - 1) * iStep) + "\n");
			}
			// Lifted where the last move left the finger.
			return pLines.Append((iFrame + 6) + " up 430 " + (iY + 15 * Math.Sign(iStep) + 4 * iStep) + "\n").ToString();
		}

		// stageunlocks.dat as CSaveData reads it: 58 values "0," / "1,".
		static void WriteStageUnlocks(int iOpenStages, bool bCampaignsWon)
		{
			StringBuilder pFile = new StringBuilder();
			for (int i = 0; i < 58; i++)
			{
				// Indices are 0-based: the first iOpenStages, plus 50, 51, 56 and 57, and all of
				// 52 to 57 once campaigns are won.
				bool bOpen = (i < iOpenStages) || (i == 50) || (i == 51) || (i >= 56) || (bCampaignsWon && (i >= 52));
				pFile.Append(bOpen ? "1," : "0,");
			}
			// Cleared here, after the values are built and before the file is written, so no older
			// save survives.
			FreshDocuments();
			File.WriteAllText(Path.Combine(GameRun.Documents, "stageunlocks.dat"), pFile.ToString());
		}

		[Fact]
		public void FreshDevice_LockedStagesAndCampaigns_SelectDeselect_OpeningUnlocksCampaign1()
		{
			string strOut = GameRun.Play(Script(
				"0 " + TILE2 + "\n20 " + TILE2 + "\n"								// stage 2 is locked: two taps start nothing
				+ "40 " + TILE1 + "\n60 " + EMPTY + "\n80 " + TILE1 + "\n"			// select, deselect, select again: no start
				+ "100 " + CAMPAIGN2 + "\n120 " + CAMPAIGN2 + "\n140 " + CAMPAIGN3 + "\n160 " + CAMPAIGN3 + "\n"
				+ "180 " + ENDING + "\n200 " + ENDING + "\n"
				+ "220 " + OPENING + "\n240 " + OPENING + "\n270 " + EMPTY + "\n300 " + EMPTY + "\n330 " + EMPTY + "\n360 " + EMPTY + "\n"
				+ "400 " + CAMPAIGN1 + "\n420 " + CAMPAIGN1 + "\n", 540));

			int iOpening = strOut.IndexOf("opening02_en.png");
			Assert.True(iOpening > 0, "the opening did not show");
			Assert.True(strOut.IndexOf("opening03_en.png") > iOpening && strOut.IndexOf("opening05_en.png") > strOut.IndexOf("opening04_en.png"));
			Assert.DoesNotContain("haikei1.png", strOut);
			Assert.DoesNotContain("ending01_en.png", strOut);
			// Campaign 1 (stage 53): the second background and its own track
			Assert.True(strOut.IndexOf("haikei2.png") > strOut.IndexOf("opening05_en.png"), "campaign 1 did not start after the opening");
			Assert.Contains("Music: /Application/res/music/mp3/campain1.mp3", strOut);
			// Index 0 and 50 to 52 are open (52 is Campaign 1, opened by the opening); 53 to 55
			// stay closed, and 56 and 57 are open.
			Assert.StartsWith("1," + string.Concat(Enumerable.Repeat("0,", 49)) + "1,1,1,0,0,0,1,1,", GameRun.Save("stageunlocks.dat"));
		}

		[Fact]
		public void SavedUnlocks_EndingShows_DragKeepsPage_FlickTurnsPage_TwoTapsStartStage()
		{
			// Stages 1-20 open: the selector opens on page 3 (stages 17-24); a flick down turns to page 2 (stages 9-16).
			WriteStageUnlocks(20, true);
			// bKeepDocuments keeps the stageunlocks.dat just written.
			string strOut = GameRun.Play(Script(
				"0 " + ENDING + "\n20 " + ENDING + "\n50 " + EMPTY + "\n80 " + EMPTY + "\n110 " + EMPTY + "\n"
				+ "260 " + TILE1 + "\n290 " + TILE1 + "\n", 420)
				+ Drag(MENU + 150, 300, -5) + Drag(MENU + 200, 300, 40), "en-US", true);

			Assert.True(strOut.IndexOf("ending03_en.png") > strOut.IndexOf("ending02_en.png") && strOut.IndexOf("ending02_en.png") > strOut.IndexOf("ending01_en.png"));
			// Stage 9's creatures (stage_s9.dat)
			Assert.Contains("draws 6 haikei1.png hana01.png ten01.png thirteen01a.png gamou01a.png system_gra.png", strOut);
		}

		[Fact]
		public void BookThenBack_ToTitle_ThenFreePlay()
		{
			string strOut = GameRun.Play(Script(
				"0 " + BOOK + "\n20 " + BOOK + "\n120 862 497\n"					// the book's Back returns to the menu
				+ "200 " + BACK + "\n220 " + BACK + "\n300 240 504\n"				// Back, then Start on the title again
				+ "370 " + FREE + "\n390 " + FREE + "\n", 500));

			int iBook = strOut.IndexOf("book.png");
			int iTitle = strOut.IndexOf("title_en.png", iBook);
			Assert.True(iBook > 0 && iTitle > iBook, "book, then title");
			// Free play (stage 57) is played on the third background
			Assert.True(strOut.IndexOf("haikei3.png") > strOut.IndexOf("gamemenu.png", iTitle));
		}

		[Fact]
		public async Task CorruptStageUnlocks_OnEnteringTheMenu_ErrorSceneAndFileDeleted()
		{
			FreshDocuments();
			// spoiled after the start check, on the title
			Task pCorrupt = AfterStartCheck(() => File.WriteAllText(Path.Combine(GameRun.Documents, "stageunlocks.dat"), "1,0,x,"));
			string strOut = GameRun.Play(Script("", 100), "en-US", true);
			await pCorrupt;

			Assert.True(strOut.IndexOf("gamou01a.png") > strOut.IndexOf("title_en.png"), "the error scene did not follow the title");
			Assert.DoesNotContain("gamemenu2.png", strOut);
			// The unreadable file is removed, not left for the next start.
			Assert.False(File.Exists(Path.Combine(GameRun.Documents, "stageunlocks.dat")));
		}
	}
}
