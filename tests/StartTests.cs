using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Xunit;

using static PSM_Dorrevex.Tests.GameRun;

namespace PSM_Dorrevex.Tests
{
	// The start of the game: splash, title, its overlays, the language, the secret music, the way to the menu.
	public class StartTests
	{
		// A tap on each of the five logos skips it; the title then shows from about frame 330 and takes taps.
		const string SKIP_SPLASH = "30 down 480 272\n32 up 480 272\n90 down 480 272\n92 up 480 272\n150 down 480 272\n152 up 480 272\n"
			+ "210 down 480 272\n212 up 480 272\n270 down 480 272\n272 up 480 272\n";
		// Screen points of the title (CTitleScene.CreateButtons; CFloatingBanner.GetSakamotoKyoujuMojiRectangle, English)
		const string START = "243 504", CREDIT = "542 504", HELP = "778 504", LANGUAGE = "802 58", SAKAMOTO_EN = "78 100", MIDDLE = "480 272";

		// The screens in turn: the textures drawn each frame, repeats and empty frames dropped.
		static List<string> Screens(string strOut)
		{
			List<string> pScreens = new List<string>();
			foreach (string strLine in strOut.Split('\n'))
			{
				string[] strFields = strLine.Trim().Split(' ');
				// A frame line with no more than four fields drew nothing and is dropped; the
				// fields after the fourth are the textures.
				if (strFields[0] == "frame" && strFields.Length > 4)
				{
					string strScreen = string.Join(" ", strFields.Skip(4));
					// Only a change from the previous frame counts, so a screen held for many
					// frames appears once.
					if (pScreens.Count == 0 || pScreens[pScreens.Count - 1] != strScreen)
					{
						pScreens.Add(strScreen);
					}
				}
			}
			return pScreens;
		}

		[Fact]
		public void Launch_CreatesTheSaves_ShowsTheFiveLogosATapSkipping_ThenTheTitleWithItsMusic()
		{
			// The quit at frame 400 falls after the title shows, near frame 330.
			string strOut = GameRun.Play(SKIP_SPLASH + "400 quit\n");

			Assert.Equal(new string[] { "Logo_Pygmy.png", "logo_shin_black.png", "logo_rennerel_black.png", "Logo_PELMENIX.png", "Logo_Zalmevo.png",
				"title_en.png change_icon.png titlebanner_en.png" }, Screens(strOut));
			Assert.Equal(new string[] { "title_menu.mp3" }, Music(strOut));
			foreach (string strSave in new string[] { "moripow", "stageunlocks", "speciesunlocks" })
			{
				// A first launch writes each save as a copy of its default file in res/data.
				Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "res/data", strSave + "_default.dat")), GameRun.Save(strSave + ".dat"));
			}
			Assert.Equal("1,", GameRun.Save("language.dat"));	// the device's English
		}

		[Fact]
		public void TitleHelp_TurnsFivePagesAndCloses_TitleCredit_ClosesOnATap()
		{
			string strScript = SKIP_SPLASH + Tap(360, HELP);
			// Taps at frames 390 to 510, 30 apart: four turn help01 through help05 and the fifth
			// closes the help.
			for (int i = 0; i < 5; ++i)
			{
				strScript += Tap(390 + 30 * i, MIDDLE);
			}
			strScript += Tap(540, CREDIT) + Tap(570, MIDDLE) + "600 quit\n";

			List<string> pScreens = Screens(GameRun.Play(strScript));

			string strTitle = "title_en.png change_icon.png titlebanner_en.png";
			// Skip(5) drops the five splash logos.
			Assert.Equal(new string[] { strTitle, strTitle + " help01_en.png", strTitle + " help02_en.png", strTitle + " help03_en.png",
				strTitle + " help04_en.png", strTitle + " help05_en.png", strTitle, strTitle + " credit_en.png", strTitle }, pScreens.Skip(5));
		}

		[Fact]
		public void Language_FirstStartTakesTheDevices_NextStartTheSaved_TheButtonSwitchesAndSaves()
		{
			// The second argument is the device's language.
			string strOut = GameRun.Play(SKIP_SPLASH + "400 quit\n", "ja-JP");
			Assert.Equal("title_jp.png change_icon.png titlebanner_jp.png", Screens(strOut).Last());
			Assert.Equal("0,", GameRun.Save("language.dat"));

			// An English device now: the saved Japanese stands until the button switches to English
			strOut = GameRun.Play(SKIP_SPLASH + Tap(360, LANGUAGE) + "480 quit\n", "en-US", true);
			Assert.Equal(new string[] { "title_jp.png change_icon.png titlebanner_jp.png", "title_en.png change_icon.png titlebanner_en.png" },
				Screens(strOut).Skip(5));
			Assert.Equal("1,", GameRun.Save("language.dat"));
		}

		[Fact]
		public void SakamotoText_TogglesTheOtherTitleTrack_StartOpensTheMenu_WhichKeepsIt()
		{
			// Three taps toggle the track on, off and on again; an odd count leaves the other
			// track playing.
			string strOut = GameRun.Play(SKIP_SPLASH + Tap(360, SAKAMOTO_EN) + Tap(390, SAKAMOTO_EN) + Tap(420, SAKAMOTO_EN)
				+ Tap(450, START) + "560 quit\n");

			Assert.Contains("gamemenu.png gamemenu2.png gamemenu3.png", Screens(strOut).Last());
			// no title_menu after the last toggle: the menu read the flag
			Assert.Equal(new string[] { "title_menu.mp3", "20130407_PYGMY_PSKMT_1loop.mp3", "title_menu.mp3", "20130407_PYGMY_PSKMT_1loop.mp3" },
				Music(strOut));
		}
	}
}
