using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xunit;

using static PSM_Dorrevex.Tests.GameRun;

namespace PSM_Dorrevex.Tests
{
	// A stage (CMissionScene with CHUD) played from the start: splash → title → Start → menu → stage, to its end.
	// The stage loads from about frame 485, shows its mission text until a tap (640), then its hint if it has one (700).
	public class MissionTests
	{
		// Menu: stage tiles 1, 2; Campaign 1, Free. HUD bar (CHUD.CreateButtons): Mission, Chart, Give up; its Yes and No.
		const string TILE1 = "280 172", CAMPAIGN1 = "792 155", FREE = "748 329";
		const string MISSION = "316 522", CHART = "456 522", GIVEUP = "709 522", YES = "394 276", NO = "557 277", MIDDLE = "480 200";
		// stage_s1 Ten eggs (340,260) (400,260) (460,260) on the screen (arena × 1.2); the eight of stage_s53/57 at y 312 and 384.
		const string EGG1 = "408 312", EGG2 = "480 312", EGG3 = "552 312";
		/// <summary>
		/// Four columns 72 px apart, used at both y values.
		/// </summary>
		static readonly int[] FRIENDS_X = { 372, 444, 516, 588 };

		// A tap on each splash logo, Start on the title, then the menu item twice (select, play) and the mission text away.
		static string ToStage(string strMenuItem)
		{
			StringBuilder pScript = new StringBuilder();
			// Nine taps, 25 frames apart, from frame 30 to 230.
			for (int iFrame = 30; iFrame <= 230; iFrame += 25)
			{
				pScript.Append(Tap(iFrame, "480 272"));
			}
			// The first tap on the menu item selects it and the second plays it. The tap at 640
			// clears the mission text.
			return pScript.Append(Tap(300, "243 504") + Tap(420, strMenuItem) + Tap(450, strMenuItem) + Tap(640, MIDDLE)).ToString();
		}

		// The textures drawn in each frame from iFrom to iTo.
		static List<string> Frames(string strOut, int iFrom, int iTo)
		{
			List<string> pFrames = new List<string>();
			foreach (string strLine in strOut.Split('\n'))
			{
				string[] rgstrWords = strLine.Split(' ');
				// int.Parse runs only on "frame" lines; it throws if such a line has no number
				// after "frame".
				if (rgstrWords[0] == "frame" && int.Parse(rgstrWords[1]) >= iFrom && int.Parse(rgstrWords[1]) <= iTo)
				{
					// Skip(4) drops "frame", N, "draws" and the count, leaving the texture names.
					pFrames.Add(string.Join(" ", rgstrWords.Skip(4)));
				}
			}
			return pFrames;
		}

		[Fact]
		public void Stage1_HudPanels_GiveUpNo_LongPressAndTapsZapThreeTen_WinUnlocksStage2()
		{
			// The hint is cleared at 700. The press is held 60 frames and lifted on EGG2's point;
			// with the taps on EGG1 and EGG3 this gives the three Ten of the win check.
			string strOut = GameRun.Play(ToStage(TILE1) + Tap(700, MIDDLE)
				+ Tap(760, MISSION) + Tap(820, MIDDLE) + Tap(880, CHART) + Tap(940, MIDDLE) + Tap(1000, GIVEUP) + Tap(1040, NO)
				+ "1100 down 470 312\n1160 move 480 312\n1170 up 480 312\n"		// long press: the magnifier, moved onto the egg
				+ Tap(1250, EGG1) + Tap(1300, EGG3) + "1600 quit\n");

			Assert.Contains("loading.png", Frames(strOut, 480, 500));
			Assert.Equal(new string[] { "title_menu.mp3", "chall_grow_start.mp3", "title_menu.mp3" }, Music(strOut));
			string strArena = "haikei1.png hana01.png ten01.png system_gra.png";
			Assert.Contains(strArena + " (image)", Frames(strOut, 600, 630));				// the mission text
			Assert.Contains(strArena + " (image)", Frames(strOut, 790, 810));				// again from Mission
			Assert.Contains(strArena + " chart_en.png", Frames(strOut, 900, 930));
			Assert.Contains(strArena + " (image)", Frames(strOut, 1080, 1090));			// playing on after No; stage 1's balloon
			Assert.Contains("black.png", string.Join(" ", Frames(strOut, 1140, 1165)));	// the magnifier
			Assert.DoesNotContain("ten01.png", string.Join(" ", Frames(strOut, 1320, 1330)));	// three Ten zapped: won
			Assert.Contains("gamemenu2.png", Frames(strOut, 1590, 1600).Last());			// back to the menu after the banner
			// Index 1, stage 2, opened by the win.
			Assert.StartsWith("1,1,0,", GameRun.Save("stageunlocks.dat"));
		}

		[Fact]
		public void Campaign1_LostWithNoFriends_ThenFree_HatchesAndGivesUp_SavesSpeciesAndMoriPower()
		{
			FreshDocuments();
			// Campaign 1 open (index 52), as after the Opening
			StringBuilder pUnlocks = new StringBuilder();
			for (int i = 0; i < 58; i++)
			{
				// Index 0 (stage 1), 50, 51, 52 (Campaign 1), 56 and 57.
				pUnlocks.Append((i == 0 || i == 50 || i == 51 || i == 52 || i >= 56) ? "1," : "0,");
			}
			File.WriteAllText(Path.Combine(GameRun.Documents, "stageunlocks.dat"), pUnlocks.ToString());
			File.WriteAllText(Path.Combine(GameRun.Documents, "moripow.dat"), "05,");	// Mori power 5, written as the game never writes it
			StringBuilder pScript = new StringBuilder(ToStage(CAMPAIGN1));
			for (int i = 0; i < 8; i++)
			{
				// Taps at 760, 780 … 900. The first four are at y 312 and the next four at 384, so
				// i = 5 lands on (444,384).
				pScript.Append(Tap(760 + 20 * i, FRIENDS_X[i % 4] + " " + (i < 4 ? 312 : 384)));
			}
			// Free is selected and played at 1120 and 1150, its mission text cleared at 1330, then
			// Give up and Yes.
			pScript.Append(Tap(1120, FREE) + Tap(1150, FREE) + Tap(1330, MIDDLE) + Tap(2420, GIVEUP) + Tap(2480, YES) + "2650 quit\n");

			// bKeepDocuments keeps the planted stage and Mori power files.
			string strOut = GameRun.Play(pScript.ToString(), "en-US", true);

			Assert.Equal(new string[] { "title_menu.mp3", "campain1.mp3", "title_menu.mp3", "chall_grow_start.mp3", "title_menu.mp3" }, Music(strOut));
			Assert.Contains("haikei2.png hana01.png ten01.png system_gra.png", Frames(strOut, 700, 750));
			Assert.Equal("haikei2.png system_gra.png", Frames(strOut, 940, 950).Last());		// no friends left: lost
			Assert.Contains("gamemenu2.png", Frames(strOut, 1100, 1110).Last());
			Assert.Contains("haikei3.png", Frames(strOut, 2400, 2410).Last());
			Assert.Contains("gamemenu2.png", Frames(strOut, 2640, 2650).Last());
			string[] rgstrStages = GameRun.Save("stageunlocks.dat").Split(',');
			Assert.Equal("0", rgstrStages[53]);						// a loss opens no Campaign 2
			string[] rgstrSpecies = GameRun.Save("speciesunlocks.dat").Split(',');
			Assert.Equal("1", rgstrSpecies[0]);						// Ten hatched
			Assert.Equal("1", rgstrSpecies[30]);					// Hana grown
			string strMoriPower = GameRun.Save("moripow.dat");			// saved: the 5 loaded, and what the living added
			Assert.Matches("^[0-9]+,$", strMoriPower);
			// The leading zero makes any rewrite of the file show, even one that keeps the value
			// 5.
			Assert.NotEqual("05,", strMoriPower);
			Assert.True(int.Parse(strMoriPower.TrimEnd(',')) >= 5);
		}

		[Fact]
		public async Task Stage1_GiveUpYes_SaveFails_ShowsErrorScreen()
		{
			FreshDocuments();
			// After the start check, moripow.dat can't be written.
			Task pBlock = AfterStartCheck(() =>
			{
				File.Delete(Path.Combine(GameRun.Documents, "moripow.dat"));
				// The file is replaced by a directory of the same name, so the save on giving up
				// fails.
				Directory.CreateDirectory(Path.Combine(GameRun.Documents, "moripow.dat"));
			});

			string strOut = GameRun.Play(ToStage(TILE1) + Tap(700, MIDDLE) + Tap(760, GIVEUP) + Tap(820, YES) + "950 quit\n", "en-US", true);
			await pBlock;

			Assert.Contains("gamou01a.png", Frames(strOut, 940, 950).Last());
			// The failed save leads to the error screen, never back to the menu.
			Assert.DoesNotContain("gamemenu", string.Join(" ", Frames(strOut, 700, 950)));
		}
	}
}
