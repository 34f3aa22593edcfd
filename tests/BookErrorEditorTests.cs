using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Xunit;

using static PSM_Dorrevex.Tests.GameRun;

namespace PSM_Dorrevex.Tests
{
	// The creature book, the error screen and the secret editor, played from the start.
	// Book: buttons at (167,100) species 0, (240,100) species 1, (313,100) species 2; Back (862,497).
	public class BookErrorEditorTests
	{
		// A tap skips each splash logo; the title's Start; the menu is up before frame 400.
		static string ToMenu()
		{
			StringBuilder pScript = new StringBuilder();
			// Eleven taps, 20 frames apart from frame 10 to 210, each lifted two frames after it
			// goes down.
			for (int iFrame = 10; iFrame <= 210; iFrame += 20)
			{
				pScript.Append(iFrame + " down 480 300\n" + (iFrame + 2) + " up 480 300\n");
			}
			// Start on the title at frame 300, after the last splash tap at 210.
			return pScript.Append("300 down 243 504\n304 up 243 504\n").ToString();
		}

		// Book on the menu: select, then confirm.
		const string BOOK_FROM_MENU = "400 down 751 70\n404 up 751 70\n430 down 751 70\n434 up 751 70\n";

		static string Frame(string strOut, int iFrame)
		{
			// The trailing " draws" keeps frame 53 from matching the line of frame 530. A frame
			// absent from the output makes IndexOf return -1, and Substring then throws.
			int iStart = strOut.IndexOf("frame " + iFrame + " draws");
			return strOut.Substring(iStart, strOut.IndexOf('\n', iStart) - iStart);
		}

		[Fact]
		public void Book_FromMenu_ShowsUnlockedSpeciesData_LockedStaysLocked_BackToMenu()
		{
			FreshDocuments();
			// "1," then 49 copies of "0,": 50 values, with only species 0 unlocked.
			File.WriteAllText(Path.Combine(GameRun.Documents, "speciesunlocks.dat"), "1," + new StringBuilder().Insert(0, "0,", 49));

			string strOut = GameRun.Play(ToMenu() + BOOK_FROM_MENU
				+ "540 down 240 100\n544 up 240 100\n"		// locked species 1
				+ "600 down 167 100\n604 up 167 100\n"		// species 0
				+ "660 down 480 450\n664 up 480 450\n"		// empty space
				+ "720 down 862 497\n724 up 862 497\n"		// Back
				+ "800 quit\n", "en-US", true);

			// The one unlocked species is drawn from book2.png; no data text (5 draws) until it is tapped (6 draws).
			Assert.Contains("draws 5 book.png book2.png (image)", Frame(strOut, 530));
			// Tapping the locked species 1 at 540 adds no data text.
			Assert.Contains("draws 5 ", Frame(strOut, 590));
			Assert.Contains("draws 6 ", Frame(strOut, 650));
			// The tap on empty space at 660 hides species 0's data again.
			Assert.Contains("draws 5 ", Frame(strOut, 710));
			Assert.Contains("gamemenu2.png", Frame(strOut, 790));
		}

		[Fact]
		public void CornerCode_EditorCyclesTogglesAndSpawns_BookFromMissionReturnsToIt()
		{
			// The corner code (TL, BR, BL, TR) is tapped on the title in place of Start, which
			// moves to frame 360.
			string strOut = GameRun.Play(ToMenu().Replace("300 down 243 504\n304 up 243 504\n",
				"270 down 20 20\n272 up 20 20\n290 down 940 524\n292 up 940 524\n"	// corners TL, BR,
				+ "310 down 20 524\n312 up 20 524\n330 down 940 20\n332 up 940 20\n"	// BL, TR
				+ "360 down 243 504\n364 up 243 504\n")
				+ "460 down 748 330\n464 up 748 330\n490 down 748 330\n494 up 748 330\n"	// Free mode (stage 57)
				+ "620 down 480 300\n624 up 480 300\n"			// start play
				+ "700 down 40 40\n704 up 40 40\n760 down 40 40\n764 up 40 40\n"	// editor icon: species 1, 2
				+ "820 down 40 40\n900 up 40 40\n"				// long press: kill mode
				+ "1020 down 40 40\n1100 up 40 40\n"			// long press: spawn mode
				+ "1160 down 480 250\n1164 up 480 250\n"		// spawn species 2
				+ "1240 down 580 515\n1244 up 580 515\n"		// HUD Book
				+ "1400 down 313 100\n1404 up 313 100\n"		// species 2
				+ "1480 down 862 497\n1484 up 862 497\n"		// Back
				+ "1580 quit\n");

			// Before the editor icon's first tap at 700.
			Assert.DoesNotContain("ten03.png", Frame(strOut, 690));
			Assert.Contains("ten03.png", Frame(strOut, 800));	// the icon shows species 2
			// The press held from 820 to 900 is 80 frames, long enough to count as a long press
			// and not a tap.
			Assert.Contains("effe.png", Frame(strOut, 1000));	// kill mode
			Assert.DoesNotContain("ten03.png", Frame(strOut, 1000));
			Assert.Contains("ten03.png", Frame(strOut, 1200));
			// The spawned species 2 is unlocked: saved when the book opened, its data shown when tapped.
			Assert.StartsWith("0,0,1,", GameRun.Save("speciesunlocks.dat"));
			Assert.Contains("draws 6 book.png book2.png", Frame(strOut, 1450));
			// Back to the same mission: drawn again without loading it anew.
			Assert.Contains("haikei3.png", Frame(strOut, 1570));
			// Searched only after frame 1450, where the book is open.
			Assert.DoesNotContain("loading.png", strOut.Substring(strOut.IndexOf("frame 1450 ")));
		}

		[Theory]
		[InlineData(false, "Japanese", "ERROR_DATA_CORRUPT")]	// corrupt moripow.dat; Japanese saved, on an English device
		[InlineData(true, "English", "ERROR_NO_SPACE")]		// moripow.dat can't be written; no language read yet: the device's
		public void BadSaveAtStart_ShowsErrorScreen_InTheLanguage(bool bUnwritable, string strLanguage, string strError)
		{
			FreshDocuments();
			if (bUnwritable)
			{
				// A directory named moripow.dat makes every write of that file fail.
				Directory.CreateDirectory(Path.Combine(GameRun.Documents, "moripow.dat"));
			}
			else
			{
				File.WriteAllText(Path.Combine(GameRun.Documents, "moripow.dat"), "garbage");
				// Without this file the device's en-US would decide the language.
				File.WriteAllText(Path.Combine(GameRun.Documents, "language.dat"), "0,");
			}

			// bKeepDocuments keeps the files planted above.
			string strOut = GameRun.Play("10 down 480 300\n12 up 480 300\n100 quit\n", "en-US", true);

			// The language is set before the error scene is chosen, so the error text uses it.
			Assert.Contains("Setting language to: " + strLanguage + "\nError scene: " + strError + "\n", strOut);
			Assert.Contains("gamou01a.png (image)", Frame(strOut, 90));
		}

		[Fact]
		public async Task Book_SpeciesFileCorruptedAfterStart_ShowsErrorScreen()
		{
			FreshDocuments();
			Task pCorrupt = AfterStartCheck(() => File.WriteAllText(Path.Combine(GameRun.Documents, "speciesunlocks.dat"), "garbage"));

			string strOut = GameRun.Play(ToMenu() + BOOK_FROM_MENU + "540 quit\n", "en-US", true);
			// Awaited after Play, so an exception thrown while spoiling fails the test.
			await pCorrupt;

			Assert.Contains("Error scene: ERROR_DATA_CORRUPT\n", strOut);
			Assert.Contains("gamou01a.png", Frame(strOut, 530));
			// The corrupt file is found before the book is ever drawn.
			Assert.DoesNotContain("book.png", strOut);
		}
	}
}
