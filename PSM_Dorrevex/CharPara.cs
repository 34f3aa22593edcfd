using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PSM_Dorrevex {
	/// <summary>
	/// Static table of per-species unit parameters, indexed by the constants below and filled by
	/// LoadParams.
	/// </summary>
	public static class CharPara {
		/// <summary>
		/// File names are appended to this directly, so it must end with '/'.
		/// </summary>
		public const string DATA_FILE_PATH = "/Application/res/data/";
		/// <summary>
		/// Must equal the number of species constants, the number of data-file lines read, and the
		/// number of rows LoadFilenames writes, which indexes up to 49 directly.
		/// </summary>
		public const int NUM_PARAMS = 50;

		// species rows of mpParams
		public const int SwampTurtle = 0;
		public const int DesertTurtle = 1;
		public const int RiverTurtle = 2;
		public const int MountainTurtle = 3;

		public const int RedDesertTurtle = 4;
		public const int RedMountainTurtle = 5;

		public const int BlockTurtle = 6;
		public const int ShellTurtle = 7;
		public const int SwampTerrapin = 8;
		public const int RiverTerrapin = 9;

		public const int WhiteAnt = 10;
		public const int Tiger = 11;
		public const int Tatiana = 12;
		public const int Platypus = 13;

		public const int YakShark = 14;
		public const int YakSnake = 15;
		public const int YakScoprion = 16;
		public const int DesertSandworm = 17;
		public const int MountainSandworm = 18;
		public const int SwampSandworm = 19;
		public const int BlockSnake = 20;
		public const int RiverSnake = 21;

		public const int LavaToad = 22;
		public const int DesertGrassTree = 23;
		public const int SwampToad = 24;
		public const int SaltForestToad = 25;
		public const int MountainToad = 26;
		public const int DarkBrownToad = 27;
		public const int DesertToad = 28;
		public const int RedDesertToad = 29;

		public const int PropellaFlower = 30;
		public const int RedFlower = 31;
		public const int ArnicaFlower = 32;
		public const int Diebus2Flower = 33;

		public const int SaltMountainGrass = 34;
		public const int CoronaGrass = 35;
		public const int AdonisGrass = 36;
		public const int MaleGlassGrass = 37;

		public const int SaltMountainShrubForest = 38;
		public const int InkiShrubForest = 39;
		public const int DarkBrownShrubForest = 40;
		public const int AngyoShrubForest = 41;

		public const int CactusFlower = 42;
		public const int OrchidCactus = 43;
		public const int RedCactus = 44;
		public const int UmbrellaGrasslandCactus = 45;

		public const int TailorplantFly = 46;
		public const int ArnicaFly = 47;
		public const int ShabonBug = 48;
		public const int WoodBug = 49;

		public static CUnitParams[] mpParams;

		public static int miMoriPow;

		/// <summary>
		/// Every row gets an object here, before any load, so rows the loader skips are never null.
		/// </summary>
		static CharPara ( ) {
			miMoriPow = 0;

			mpParams = new CUnitParams[NUM_PARAMS];
			for ( int i=0; i<NUM_PARAMS; ++i ) {
				mpParams[i] = new CUnitParams();
			}
		}

		/// <summary>
		/// Rows that share a sprite sheet differ only by miRegionNum. For example, rows 30 to 33
		/// all use hana01.png with regions 0 to 3. The indexes are literal, so they must follow the
		/// species constants above.
		/// </summary>
		static void LoadFilenames ( ) {
			mpParams[0].msSpriteName1 = "ten01.png";
			mpParams[0].msSpriteName2 = "ten01.png";
			mpParams[0].miRegionNum = 0;

			mpParams[1].msSpriteName1 = "ten01.png";
			mpParams[1].msSpriteName2 = "ten01.png";
			mpParams[1].miRegionNum = 1;

			mpParams[2].msSpriteName1 = "ten03.png";
			mpParams[2].msSpriteName2 = "ten03.png";
			mpParams[2].miRegionNum = 0;

			mpParams[3].msSpriteName1 = "ten03.png";
			mpParams[3].msSpriteName2 = "ten03.png";
			mpParams[3].miRegionNum = 1;

			mpParams[4].msSpriteName1 = "ten_r01.png";
			mpParams[4].msSpriteName2 = "ten_r01.png";
			mpParams[4].miRegionNum = 0;

			mpParams[5].msSpriteName1 = "ten_r01.png";
			mpParams[5].msSpriteName2 = "ten_r01.png";
			mpParams[5].miRegionNum = 1;

			mpParams[6].msSpriteName1 = "tamatukuri01a.png";
			mpParams[6].msSpriteName2 = "tamatukuri01a.png";
			mpParams[6].miRegionNum = 0;

			mpParams[7].msSpriteName1 = "tamatukuri02a.png";
			mpParams[7].msSpriteName2 = "tamatukuri02a.png";
			mpParams[7].miRegionNum = 0;

			mpParams[8].msSpriteName1 = "tamatukuri03a.png";
			mpParams[8].msSpriteName2 = "tamatukuri03a.png";
			mpParams[8].miRegionNum = 0;

			mpParams[9].msSpriteName1 = "tamatukuri04a.png";
			mpParams[9].msSpriteName2 = "tamatukuri04a.png";
			mpParams[9].miRegionNum = 0;

			mpParams[10].msSpriteName1 = "thirteen01a.png";
			mpParams[10].msSpriteName2 = "thirteen01a.png";
			mpParams[10].miRegionNum = 0;

			mpParams[11].msSpriteName1 = "thirteen02a.png";
			mpParams[11].msSpriteName2 = "thirteen02a.png";
			mpParams[11].miRegionNum = 0;

			mpParams[12].msSpriteName1 = "thirteen03a.png";
			mpParams[12].msSpriteName2 = "thirteen03a.png";
			mpParams[12].miRegionNum = 0;

			mpParams[13].msSpriteName1 = "thirteen04a.png";
			mpParams[13].msSpriteName2 = "thirteen04a.png";
			mpParams[13].miRegionNum = 0;

			mpParams[14].msSpriteName1 = "zusi01a.png";
			mpParams[14].msSpriteName2 = "zusi01a.png";
			mpParams[14].miRegionNum = 0;

			mpParams[15].msSpriteName1 = "zusi02a.png";
			mpParams[15].msSpriteName2 = "zusi02a.png";
			mpParams[15].miRegionNum = 0;

			mpParams[16].msSpriteName1 = "zusi03a.png";
			mpParams[16].msSpriteName2 = "zusi03a.png";
			mpParams[16].miRegionNum = 0;

			mpParams[17].msSpriteName1 = "zusi04a.png";
			mpParams[17].msSpriteName2 = "zusi04a.png";
			mpParams[17].miRegionNum = 0;

			mpParams[18].msSpriteName1 = "zusi05a.png";
			mpParams[18].msSpriteName2 = "zusi05a.png";
			mpParams[18].miRegionNum = 0;

			mpParams[19].msSpriteName1 = "zusi06a.png";
			mpParams[19].msSpriteName2 = "zusi06a.png";
			mpParams[19].miRegionNum = 0;

			mpParams[20].msSpriteName1 = "zusi07a.png";
			mpParams[20].msSpriteName2 = "zusi07a.png";
			mpParams[20].miRegionNum = 0;

			mpParams[21].msSpriteName1 = "zusi08a.png";
			mpParams[21].msSpriteName2 = "zusi08a.png";
			mpParams[21].miRegionNum = 0;

			mpParams[22].msSpriteName1 = "gamou01a.png";
			mpParams[22].msSpriteName2 = "gamou01a.png";
			mpParams[22].miRegionNum = 0;

			mpParams[23].msSpriteName1 = "gamou02a.png";
			mpParams[23].msSpriteName2 = "gamou02a.png";
			mpParams[23].miRegionNum = 0;

			mpParams[24].msSpriteName1 = "gamou03a.png";
			mpParams[24].msSpriteName2 = "gamou03a.png";
			mpParams[24].miRegionNum = 0;

			mpParams[25].msSpriteName1 = "gamou04a.png";
			mpParams[25].msSpriteName2 = "gamou04a.png";
			mpParams[25].miRegionNum = 0;

			mpParams[26].msSpriteName1 = "gamou05a.png";
			mpParams[26].msSpriteName2 = "gamou05a.png";
			mpParams[26].miRegionNum = 0;

			mpParams[27].msSpriteName1 = "gamou06a.png";
			mpParams[27].msSpriteName2 = "gamou06a.png";
			mpParams[27].miRegionNum = 0;

			mpParams[28].msSpriteName1 = "gamou07a.png";
			mpParams[28].msSpriteName2 = "gamou07a.png";
			mpParams[28].miRegionNum = 0;

			mpParams[29].msSpriteName1 = "gamou08a.png";
			mpParams[29].msSpriteName2 = "gamou08a.png";
			mpParams[29].miRegionNum = 0;

			mpParams[30].msSpriteName1 = "hana01.png";
			mpParams[30].msSpriteName2 = "hana01.png";
			mpParams[30].miRegionNum = 0;

			mpParams[31].msSpriteName1 = "hana01.png";
			mpParams[31].msSpriteName2 = "hana01.png";
			mpParams[31].miRegionNum = 1;

			mpParams[32].msSpriteName1 = "hana01.png";
			mpParams[32].msSpriteName2 = "hana01.png";
			mpParams[32].miRegionNum = 2;

			mpParams[33].msSpriteName1 = "hana01.png";
			mpParams[33].msSpriteName2 = "hana01.png";
			mpParams[33].miRegionNum = 3;

			mpParams[34].msSpriteName1 = "nawate01.png";
			mpParams[34].msSpriteName2 = "nawate01.png";
			mpParams[34].miRegionNum = 0;

			mpParams[35].msSpriteName1 = "nawate01.png";
			mpParams[35].msSpriteName2 = "nawate01.png";
			mpParams[35].miRegionNum = 1;

			mpParams[36].msSpriteName1 = "nawate03.png";
			mpParams[36].msSpriteName2 = "nawate03.png";
			mpParams[36].miRegionNum = 0;

			mpParams[37].msSpriteName1 = "nawate03.png";
			mpParams[37].msSpriteName2 = "nawate03.png";
			mpParams[37].miRegionNum = 1;

			mpParams[38].msSpriteName1 = "konohana01.png";
			mpParams[38].msSpriteName2 = "konohana01.png";
			mpParams[38].miRegionNum = 0;

			mpParams[39].msSpriteName1 = "konohana01.png";
			mpParams[39].msSpriteName2 = "konohana01.png";
			mpParams[39].miRegionNum = 1;

			mpParams[40].msSpriteName1 = "konohana01.png";
			mpParams[40].msSpriteName2 = "konohana01.png";
			mpParams[40].miRegionNum = 2;

			mpParams[41].msSpriteName1 = "konohana01.png";
			mpParams[41].msSpriteName2 = "konohana01.png";
			mpParams[41].miRegionNum = 3;

			mpParams[42].msSpriteName1 = "ngk01.png";
			mpParams[42].msSpriteName2 = "ngk01.png";
			mpParams[42].miRegionNum = 0;

			mpParams[43].msSpriteName1 = "ngk01.png";
			mpParams[43].msSpriteName2 = "ngk01.png";
			mpParams[43].miRegionNum = 1;

			mpParams[44].msSpriteName1 = "ngk01.png";
			mpParams[44].msSpriteName2 = "ngk01.png";
			mpParams[44].miRegionNum = 2;

			mpParams[45].msSpriteName1 = "ngk01.png";
			mpParams[45].msSpriteName2 = "ngk01.png";
			mpParams[45].miRegionNum = 3;

			mpParams[46].msSpriteName1 = "koboreguchi01.png";
			mpParams[46].msSpriteName2 = "koboreguchi01.png";
			mpParams[46].miRegionNum = 0;

			mpParams[47].msSpriteName1 = "koboreguchi01.png";
			mpParams[47].msSpriteName2 = "koboreguchi01.png";
			mpParams[47].miRegionNum = 1;

			mpParams[48].msSpriteName1 = "koboreguchi03.png";
			mpParams[48].msSpriteName2 = "koboreguchi03.png";
			mpParams[48].miRegionNum = 0;

			mpParams[49].msSpriteName1 = "koboreguchi03.png";
			mpParams[49].msSpriteName2 = "koboreguchi03.png";
			mpParams[49].miRegionNum = 1;
		}

		public static void LoadParams ( ) {
			string s;
			string sFileName = "char_para.dat";
			if ( CDebugSekai.mbDebug_FileLoadText ) {
				Console.WriteLine("Loading " + DATA_FILE_PATH + sFileName + "...");
			}

			// A missing data file makes StreamReader throw FileNotFoundException.
			TextReader tr = new StreamReader(DATA_FILE_PATH + sFileName);

			Match mc;
			// Thirty-five comma-separated columns: 1 to 15 and 21 to 35 are integers, and 16 to 20
			// may hold a decimal point. The pattern is not anchored, so any columns past the 35th
			// are ignored. It also matches empty fields, but Convert.ToInt32 and Convert.ToSingle
			// throw FormatException on an empty string, so every column must hold a number.
			Regex regex = new Regex("([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*\\.?[0-9]*),([0-9-]*\\.?[0-9]*),([0-9-]*\\.?[0-9]*),([0-9-]*\\.?[0-9]*),([0-9-]*\\.?[0-9]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*),([0-9-]*)");
			int j;

			// Line i of the file fills row i, with no header line skipped, so the file order must
			// match the species constants. The file needs at least NUM_PARAMS lines: past the end
			// ReadLine returns null, and Regex.Match throws ArgumentNullException on null.
			for ( int i=0; i<NUM_PARAMS; ++i ) {
				s = tr.ReadLine();
				mc = regex.Match(s);

				// A line that fails the pattern leaves row i with whatever it held before and is
				// reported only when the debug flag is on. The loop still advances, so later rows
				// stay aligned with their lines.
				if ( mc.Success ) {
					j = 1;

					mpParams[i].miKindOfEgg = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miOriginalID = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAtkPow_Ground = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAtkTime_Ground = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAtkPow_Air = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAtkTime_Air = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miEatHealAmt = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miEatSpeed = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miEatDistance = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					// This is int arithmetic: a distance of 40 stores 1600, and any value above
					// 46340 overflows int. The same holds for the other _Squared fields below.
					mpParams[i].miEatDistance_Squared = mpParams[i].miEatDistance * mpParams[i].miEatDistance;
					mpParams[i].miPowerStart = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miPowerMax = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miPowerDownInterval = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miHungerStartLimit = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miHungerEndLimit = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miBirthLimit = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					// InvariantCulture makes '.' the decimal separator whatever the device locale
					// is, so "0.5" reads as 0.5 everywhere.
					mpParams[i].mfRandomWalkVV = System.Convert.ToSingle(mc.Groups[j++].Value.ToString(), CultureInfo.InvariantCulture);
					mpParams[i].mfChaseFoodVV = System.Convert.ToSingle(mc.Groups[j++].Value.ToString(), CultureInfo.InvariantCulture);
					mpParams[i].mfChaseEnemyVV = System.Convert.ToSingle(mc.Groups[j++].Value.ToString(), CultureInfo.InvariantCulture);
					mpParams[i].mfSizeInitial = System.Convert.ToSingle(mc.Groups[j++].Value.ToString(), CultureInfo.InvariantCulture);
					mpParams[i].mfSizeIncrement = System.Convert.ToSingle(mc.Groups[j++].Value.ToString(), CultureInfo.InvariantCulture);
					mpParams[i].miBirthChance = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miBirthNear = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miBirthNear_Squared = mpParams[i].miBirthNear * mpParams[i].miBirthNear;
					mpParams[i].miBirthFar = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miBirthDamage = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miFoodSearchRange = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miFoodSearchRange_Squared = mpParams[i].miFoodSearchRange * mpParams[i].miFoodSearchRange;
					mpParams[i].miEnemySearchRange = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miYouBunS_DropAmt = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miYouBunN_DropAmt = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miMoriUpChance = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					// Columns 30 and 31 are parsed and thrown away, but they still advance j and
					// must still be numeric. Dropping these two lines would shift every later
					// column onto the wrong field.
					System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAshuTime = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAshuDay = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAshuMoriPowerReq = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());
					mpParams[i].miAshuChance = System.Convert.ToInt32(mc.Groups[j++].Value.ToString());

					// LoadFilenames refills both sprite names after the loop. It must stay the
					// last step of LoadParams, or every row keeps these empty names.
					mpParams[i].msSpriteName1 = "";
					mpParams[i].msSpriteName2 = "";

					if ( CDebugSekai.mbDebug_FileLoadText ) {
						Console.WriteLine("READ: Animal Array#: " + i + " OriginalID: " + mpParams[i].miOriginalID);
					}
				}
				else {
					if ( CDebugSekai.mbDebug_FileLoadText ) {
						Console.WriteLine("WARNING: Loading Animal Data Regex FAILED: " + DATA_FILE_PATH + sFileName);
					}
				}
			}

			tr.Close();

			LoadFilenames();
		}
	}
}
