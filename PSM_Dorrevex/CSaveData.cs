/*
 * Keeps the game's persistent progress in static fields and mirrors each part in its own one-line
 * text file under /Documents: a MoriPow counter, per-stage and per-species unlock flags, and a
 * language choice. Each file holds integers that each end in a comma, such as "1,0,1,".
 * InitializeSaveData runs first. For each of the four files it either copies a bundled default
 * from /Application/res/data when the file is absent, or loads it and, if that load fails,
 * replaces it with the default and loads once more. After that, the Load methods refill the static
 * fields from disk, and the Save methods clamp the fields and overwrite the files. Flags on
 * CDebugSekai turn on console tracing and unlock-everything overrides.
 */
namespace PSM_Dorrevex {
	using System;
	using System.IO;
	using System.Text.RegularExpressions;

	using PSM_Pygmy_Lib;

	/// <summary>
	/// All state is static, so there is one copy of the save data per process; callers read and
	/// change the arrays and fields directly and must call a Save method for a change to reach
	/// disk.
	/// </summary>
	public static class CSaveData {
		//Public Constants
		public const string DEFAULT_DATA_FILE_PATH = @"/Application/res/data/";
		public const string CURRENT_DATA_FILE_PATH = @"/Documents/";
		public const string TEMP_WRITE_FILE_PATH = @"/Documents/temp/";
		/// <summary>
		/// Also the exact number of entries stageunlocks.dat must hold; LoadUnlockedStages reports
		/// failure for any other count.
		/// </summary>
		public const int NUM_UNLOCKABLE_STAGES = 58;
		/// <summary>
		/// Also the exact number of entries speciesunlocks.dat must hold; LoadUnlockedSpecies
		/// reports failure for any other count.
		/// </summary>
		public const int NUM_UNLOCKABLE_SPECIES = 50;
		// 解放状態（ファイルには0か1のみ）
		public const int UNLOCK_STATUS_LOCKED = 0;
		public const int UNLOCK_STATUS_UNLOCKED__NOT_YET_VIEWED = 1;

		//Public Arrays
		public static int []miUnlockedAshu = new int[NUM_UNLOCKABLE_SPECIES];
		/// <summary>
		/// Indices 0, 50, 51, 56 and 57 are forced to 1 after every stage load and at the end of
		/// InitializeSaveData.
		/// </summary>
		public static int []miUnlockedStages = new int[NUM_UNLOCKABLE_STAGES];

		//Console Vars
		private static int miMoriPow;

		//LANGUAGE: 0 english 1 japanese
		public static int miLanguageSetting = -1;

		/// <summary>
		/// The setter clamps into 0..9999999, e.g. 12000000 is stored as 9999999 and -3 as 0;
		/// LoadMoriPowerFromDisk writes the field directly, so a loaded value skips this clamp
		/// until the next save.
		/// </summary>
		public static int MoriPow {
			get {
				return miMoriPow;
			}
			set {
				if(value < 0) {
					miMoriPow = 0;
				} else if(value > 9999999) {
					miMoriPow = 9999999;
				} else {
					miMoriPow = value;
				}
			}
		}

		/// <summary>
		/// Checks the files in a fixed order: moripow, stageunlocks, speciesunlocks, language. A
		/// failed write returns at once and leaves the later files unchecked, with
		/// bFileWriteException true. In that case bFileCorrupt is true when the write was replacing
		/// a corrupt file and false when it was creating a missing one. If every write succeeds,
		/// bFileWriteException is false and bFileCorrupt is true when any existing file failed its
		/// first load.
		/// </summary>
		public static void InitializeSaveData(out bool bFileCorrupt, out bool bFileWriteException) {
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Save Data Checker: Start");
			}
			bool bMoriPowActuallyLoaded, bUnlockStagesActuallyLoaded, bUnlockSpeciesActuallyLoaded, bLaguageActuallyLoaded;
			// Starting these at true means a missing file, which is simply replaced, is not
			// counted as corrupt in the final result.
			bMoriPowActuallyLoaded = bUnlockStagesActuallyLoaded = bUnlockSpeciesActuallyLoaded = bLaguageActuallyLoaded = true;
			bool bReloadSuccess = true;

			int iNumberOfTimesLoaded;

			//DETERMINE MORIPOW STATUS
			if(!File.Exists(@"/Documents/moripow.dat")) {//No exist
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: No moripow.dat file in Documents!");
				}

				//MORIPOW
				byte []CopyByteArray;
				// On this path the default is only copied, not loaded, so miMoriPow keeps the
				// value it already holds in memory.
				CopyByteArray = File.ReadAllBytes(@"/Application/res/data/moripow_default.dat");
				try {
					File.WriteAllBytes(@"/Documents/moripow.dat", CopyByteArray);
				} catch(System.Exception) {
					bFileCorrupt = false;
					bFileWriteException = true;
					return;
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: Copied moripow_default.dat");
				}

			} else {
				//If the file is there, is it corrupt?
				bMoriPowActuallyLoaded = LoadMoriPowerFromDisk();
				if(!bMoriPowActuallyLoaded) {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: moripow.dat file CORRUPT!");
					}
					// A failed MoriPow load leaves the file in place, so it is removed here before
					// the default is written over it.
					File.Delete(@"/Documents/moripow.dat");
					byte []CopyByteArray;
					CopyByteArray = File.ReadAllBytes(@"/Application/res/data/moripow_default.dat");
					try {
						File.WriteAllBytes(@"/Documents/moripow.dat", CopyByteArray);
					} catch(System.Exception) {
						bFileCorrupt = true;
						bFileWriteException = true;
						return;
					}
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: Copied moripow_default.dat!");
					}

					//See if after the copy it still doesnt load
					iNumberOfTimesLoaded = 0;
					// The loop body runs exactly once: a single reload of the freshly copied
					// default.
					while(iNumberOfTimesLoaded < 1) {
						bReloadSuccess = LoadMoriPowerFromDisk();
						if(!bReloadSuccess) {
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("Save Data Checker: moripow.dat STILL CORRUPT!");
							}
							// If even the default will not parse, the in-memory value falls back
							// to zero while the copied file stays on disk.
							miMoriPow = 0; // they're poor now. Sad.
						}
						iNumberOfTimesLoaded++;
					}
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					if(bMoriPowActuallyLoaded) {
						Console.WriteLine("Save Data Checker: moripow.dat OKAY");
					}
				}
			}//End Check MoriPow
			
			
			
			//DETERMINE UNLOCKED STAGES
			if(!File.Exists(@"/Documents/stageunlocks.dat")) {//No exist
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: No stageunlocks.dat file in Documents!");
				}

				//STAGE UNLOCKS
				byte []CopyByteArray;
				CopyByteArray = File.ReadAllBytes(@"/Application/res/data/stageunlocks_default.dat");
				try {
					File.WriteAllBytes(@"/Documents/stageunlocks.dat", CopyByteArray);
				} catch(System.Exception) {
					bFileCorrupt = false;
					bFileWriteException = true;
					return;
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: Copied stageunlocks_default.dat");
				}
				//End Write File
			} else {
				//If the file is there, is it corrupt?
				bUnlockStagesActuallyLoaded = LoadUnlockedStages();
				if(!bUnlockStagesActuallyLoaded) {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: stageunlocks.dat file CORRUPT!");
					}
					// LoadUnlockedStages has usually deleted this file already on failure;
					// File.Delete on an absent path does not throw, so this is harmless.
					File.Delete(@"/Documents/stageunlocks.dat");
					byte []CopyByteArray;
					CopyByteArray = File.ReadAllBytes(@"/Application/res/data/stageunlocks_default.dat");
					try {
						File.WriteAllBytes(@"/Documents/stageunlocks.dat", CopyByteArray);
					} catch(System.Exception) {
						bFileCorrupt = true;
						bFileWriteException = true;
						return;
					}
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: Copied stageunlocks_default.dat!");
					}

					//See if after the copy it still doesnt load
					iNumberOfTimesLoaded = 0;
					while(iNumberOfTimesLoaded < 1) {
						bReloadSuccess = LoadUnlockedStages();
						if(!bReloadSuccess) {
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("Save Data Checker: stageunlocks.dat STILL CORRUPT!");
							}
							// Zeroing locks every stage, including the default-open ones; those
							// are reopened near the end of this method.
							for(int i = 0; i < NUM_UNLOCKABLE_STAGES; i++) {
								miUnlockedStages[i] = 0;
							}
						}
						iNumberOfTimesLoaded++;
					}
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					if(bUnlockStagesActuallyLoaded) {
						Console.WriteLine("Save Data Checker: stageunlocks.dat OKAY");
					}
				}
			}//End Check

			//DETERMINE UNLOCKED SPECIES
			if(!File.Exists(@"/Documents/speciesunlocks.dat")) {//No exist
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: No speciesunlocks.dat file in Documents!");
				}

				//SPECIES UNLOCKS
				byte []CopyByteArray;
				CopyByteArray = File.ReadAllBytes(@"/Application/res/data/speciesunlocks_default.dat");
				try {
					File.WriteAllBytes(@"/Documents/speciesunlocks.dat", CopyByteArray);
				} catch(System.Exception) {
					bFileCorrupt = false;
					bFileWriteException = true;
					return;
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: Copied speciesunlocks_default.dat");
				}
				//End Write File
			} else {
				//If the file is there, is it corrupt?
				bUnlockSpeciesActuallyLoaded = LoadUnlockedSpecies();
				if(!bUnlockSpeciesActuallyLoaded) {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: speciesunlocks.dat file CORRUPT!");
					}
					// LoadUnlockedSpecies has usually deleted this file already on failure, as
					// with stage unlocks.
					File.Delete(@"/Documents/speciesunlocks.dat");
					byte []CopyByteArray;
					CopyByteArray = File.ReadAllBytes(@"/Application/res/data/speciesunlocks_default.dat");
					try {
						File.WriteAllBytes(@"/Documents/speciesunlocks.dat", CopyByteArray);
					} catch(System.Exception) {
						bFileCorrupt = true;
						bFileWriteException = true;
						return;
					}
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: Copied speciesunlocks_default.dat!");
					}

					//See if after the copy it still doesnt load
					iNumberOfTimesLoaded = 0;
					while(iNumberOfTimesLoaded < 1) {
						bReloadSuccess = LoadUnlockedSpecies();
						if(!bReloadSuccess) {
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("Save Data Checker: speciesunlocks.dat STILL CORRUPT!");
							}
							for(int i = 0; i < NUM_UNLOCKABLE_SPECIES; i++) {
								// Unlike stages, no species is reopened afterwards, so a failed
								// reload leaves all species locked.
								miUnlockedAshu[i] = 0;
							}
						}
						iNumberOfTimesLoaded++;
					}
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					if(bUnlockSpeciesActuallyLoaded) {
						Console.WriteLine("Save Data Checker: speciesunlocks.dat OKAY");
					}
				}
			}//End Check
			
			
			
			// The language file follows the same create-or-repair pattern as the three files
			// above.
			if(!File.Exists(@"/Documents/language.dat")) {//No exist
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: No language.dat file in Documents!");
				}

				//LANGUAGE
				byte []CopyByteArray;
				CopyByteArray = File.ReadAllBytes(@"/Application/res/data/language_default.dat");
				try {
					File.WriteAllBytes(@"/Documents/language.dat", CopyByteArray);
				} catch(System.Exception) {
					bFileCorrupt = false;
					bFileWriteException = true;
					return;
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("Save Data Checker: Copied language_default.dat");
				}
				//End Write File
			} else {
				//If the file is there, is it corrupt?
				bLaguageActuallyLoaded = LoadLanguageSettings();
				if(!bLaguageActuallyLoaded) {
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: language.dat file CORRUPT!");
					}
					File.Delete(@"/Documents/language.dat");
					byte []CopyByteArray;
					CopyByteArray = File.ReadAllBytes(@"/Application/res/data/language_default.dat");
					try {
						File.WriteAllBytes(@"/Documents/language.dat", CopyByteArray);
					} catch(System.Exception) {
						bFileCorrupt = true;
						bFileWriteException = true;
						return;
					}
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("Save Data Checker: Copied language_default.dat!");
					}

					//See if after the copy it still doesnt load
					iNumberOfTimesLoaded = 0;
					while(iNumberOfTimesLoaded < 1) {
						bReloadSuccess = LoadLanguageSettings();
						if(!bReloadSuccess) {
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("Save Data Checker: language.dat STILL CORRUPT!");
							}
							// Falls back to 1, the same value SaveLanguageSettings uses for any
							// out-of-range setting.
							miLanguageSetting = 1;
						}
						iNumberOfTimesLoaded++;
					}
				}
				if(CDebugSekai.mbDebug_FileLoadText) {
					if(bLaguageActuallyLoaded) {
						Console.WriteLine("Save Data Checker: language.dat OKAY");
					}
				}
			}//End Check
			
			
			
			
			
			
			
			
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Save Data Checker: Done");
			}

			// Repeated here because the missing-file path never calls LoadUnlockedStages and the
			// zero-fill after a failed reload clears these. This guarantees these five stages are
			// open once the method finishes.
			miUnlockedStages[0] = 1;//Training Open
			miUnlockedStages[50] = 1;//Tutorial Open
			miUnlockedStages[51] = 1;//Super Mori Hotel
			miUnlockedStages[56] = 1;//Theater
			miUnlockedStages[57] = 1;//Mori Village

			// Only the first load of each existing file decides corruption; a successful reload of
			// the default still reports the file as corrupt.
			if((!bUnlockSpeciesActuallyLoaded) || (!bUnlockStagesActuallyLoaded) || (!bMoriPowActuallyLoaded) || (!bLaguageActuallyLoaded)) {
				bFileCorrupt = true;
				bFileWriteException = false;
				return;
			} else {
				bFileCorrupt = false;
				bFileWriteException = false;
				return;
			}

		}//End InitializeSaveData

		/************************/
		/* LOAD/WRITE FUNCTIONS */
		/************************/
		public static bool LoadMoriPowerFromDisk() {
			// Reads only the first line and takes the first run of digits or minus signs followed
			// by a comma. For example, "12345," gives 12345. An empty file, a line with no match,
			// or a match int.TryParse rejects, such as "1-2," or a number beyond int range,
			// returns false and leaves miMoriPow unchanged.
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading " + CURRENT_DATA_FILE_PATH + @"moripow.dat" + "...");
			}

			string strReadValue;
			string strCurrentFileName = "moripow.dat";
			bool bSuccessLoading = true;

			//File extension: moripow.dat
			TextReader SaveFileReader = new StreamReader(CURRENT_DATA_FILE_PATH + strCurrentFileName);

			Regex ValueReader = new Regex(@"([0-9-]+),");
			strReadValue = SaveFileReader.ReadLine();
			if(strReadValue != null) {
				Match TestMatch = ValueReader.Match(strReadValue);
				int iReadValue;
				if(TestMatch.Success && int.TryParse(TestMatch.Groups[1].Value, out iReadValue)) {
					miMoriPow = iReadValue;
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("READ: MoriPower: " + miMoriPow);
					}
				} else {//Couldnt pull out values from a line
					bSuccessLoading = false;
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("ERROR: Loading MoriPower!!: " + CURRENT_DATA_FILE_PATH + strCurrentFileName);
					}
				}
			} else {//Couldnt pull out values from a line
				bSuccessLoading = false;
			}
			SaveFileReader.Close();//Done reading Mori Power/
			// The unlock-all override applies after parsing whether or not parsing succeeded; the
			// return value still reports only the parse.
			if(CDebugSekai.mbUnlockAll) {
				miMoriPow = 2000000;
			}
			return bSuccessLoading;
		}//End LoadMoriPowerFromDisk

		public static bool DiskSpaceAvailable() {
			return true;
		}

		/// <summary>
		/// The return convention is the reverse of the loaders: true when opening or writing the
		/// file throws, false on success. The value is clamped to the same range as the MoriPow
		/// property, then written as one line such as "4500,", replacing the old contents.
		/// </summary>
		public static bool SaveMoriPowerToDisk() {
			TextWriter SaveFileWriter;

			if(miMoriPow < 0) {
				miMoriPow = 0;
			} else if(miMoriPow > 9999999) {
				miMoriPow = 9999999;
			}

			//Write Mori Power
			string strMoriPowToWrite = miMoriPow.ToString() + ",";

			//Write to Disk
			try {
				SaveFileWriter = new StreamWriter(@"/Documents/moripow.dat", false);
				SaveFileWriter.Write(strMoriPowToWrite);
			} catch(System.Exception) {
				return true;
			}

			//Debug
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("WRITE: MoriPower: " + miMoriPow);
			}

			//Close
			SaveFileWriter.Close();

			return false;

		}//End SaveMoriPowerToDisk

		/// <summary>
		/// Clamps each flag into 0 or 1 (5 becomes 1, -2 becomes 0) before writing. It then writes
		/// all 58 entries, each followed by a comma, on one line, which is exactly the count
		/// LoadUnlockedStages requires. It returns true on a write exception and false on success.
		/// </summary>
		public static bool SaveUnlockedStages() {
			string strCurrentFileName = "stageunlocks.dat";

			//Check to see if values are proper
			for(int i = 0; i < NUM_UNLOCKABLE_STAGES; i++) {
				if(miUnlockedStages[i] < 0) {
					miUnlockedStages[i] = 0;
				} else if(miUnlockedStages[i] > 1) {
					miUnlockedStages[i] = 1;
				}
			}

			//Write UnlockedStages
			string strUnlocksToWrite = "";
			for(int i = 0; i < NUM_UNLOCKABLE_STAGES; i++) {
				strUnlocksToWrite += miUnlockedStages[i].ToString() + ",";
			}

			TextWriter SaveFileWriter;

			//Write to Disk
			try {
				SaveFileWriter = new StreamWriter(CURRENT_DATA_FILE_PATH + strCurrentFileName, false);
				SaveFileWriter.Write(strUnlocksToWrite);
			} catch(System.Exception) {
				return true;
			}

			//Close
			SaveFileWriter.Close();

			//Debug
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("WRITE: Unlock Stage Data.");
			}

			return false;

		}//End SaveUnlockedStages

		/// <summary>
		/// Same scheme as SaveUnlockedStages with 50 entries: flags are clamped to 0 or 1 and
		/// written comma-terminated on one line, and the method returns true when writing throws.
		/// </summary>
		public static bool SaveUnlockedSpecies() {
			string strCurrentFileName = "speciesunlocks.dat";

			//Check to see if values are proper
			for(int i = 0; i < NUM_UNLOCKABLE_SPECIES; i++) {
				if(miUnlockedAshu[i] < 0) {
					miUnlockedAshu[i] = 0;
				} else if(miUnlockedAshu[i] > 1) {
					miUnlockedAshu[i] = 1;
				}
			}

			//Write UnlockedSpecies
			string strUnlocksToWrite = "";
			for(int i = 0; i < NUM_UNLOCKABLE_SPECIES; i++) {
				strUnlocksToWrite += miUnlockedAshu[i].ToString() + ",";
			}

			TextWriter SaveFileWriter;

			//Write to Disk
			try {
				SaveFileWriter = new StreamWriter(CURRENT_DATA_FILE_PATH + strCurrentFileName, false);
				SaveFileWriter.Write(strUnlocksToWrite);
			} catch(System.Exception) {
				return true;
			}

			//Close
			SaveFileWriter.Close();


			//Debug
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("WRITE: Unlock Species Data.");
			}

			return false;

		}//End SaveUnlockedSpecies

		/// <summary>
		/// Both out-of-range sides become 1, so the initial -1 is saved as "1,"; only 0 and 1
		/// survive unchanged. It returns true on a write exception and false on success.
		/// </summary>
		public static bool SaveLanguageSettings() {
			TextWriter SaveFileWriter;

			if(miLanguageSetting < 0) {
				miLanguageSetting = 1;//default Japanese
			} else if(miLanguageSetting > 1) {
				miLanguageSetting = 1;//default Japanese
			}

			//Write Language
			string strLanguageSetting = miLanguageSetting.ToString() + ",";

			//Write to Disk
			try {
				SaveFileWriter = new StreamWriter(@"/Documents/language.dat", false);
				SaveFileWriter.Write(strLanguageSetting);
			} catch(System.Exception) {
				return true;
			}

			//Debug
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("WRITE: Language Data: " + miLanguageSetting);
			}

			//Close
			SaveFileWriter.Close();

			return false;

		}//End SaveLanguageSettings

		/***************/
		/* Load Levels */
		/***************/
		public static bool LoadUnlockedStages() {
			// Collects every "0," or "1," on the first line in order, writing each into the next
			// array slot while i counts them. Values are written as they are read, so a failing
			// file still leaves its parsed entries in the array. For example, a line of 57 entries
			// leaves i at 57, which fails the count check.
			string strReadValue;
			string strCurrentFileName = "stageunlocks.dat";
			bool bSuccessLoading = true;

			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading " + CURRENT_DATA_FILE_PATH + strCurrentFileName + "...");
			}

			//File extension: stageunlocks.dat
			System.IO.TextReader SaveFileReader = new StreamReader(CURRENT_DATA_FILE_PATH + strCurrentFileName);
			// Other characters between entries are skipped, so "1, 0," still yields two matches, 1
			// and 0.
			Regex ValueReader = new Regex(@"([01]),");
			strReadValue = SaveFileReader.ReadLine();
			int i = 0;
			if(strReadValue != null) {
				foreach(Match TestMatch in ValueReader.Matches(strReadValue)) {
					if(TestMatch.Success) {
						// Keeps the write inside the array when there are more than 58 matches:
						// surplus values all land in the last slot. i keeps counting, though, so
						// e.g. 60 entries still fail the count check below.
						int iStageIdx = Math.Min(i, NUM_UNLOCKABLE_STAGES - 1);
						miUnlockedStages[iStageIdx] = Convert.ToInt32(TestMatch.Groups[1].Value.ToString());
						if(CDebugSekai.mbDebug_FileLoadText) {
							string strOpen = "";
							if(miUnlockedStages[iStageIdx] == 1) {
								strOpen = " open";
							} else {
								strOpen = " locked";
							}
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("READ: Stage Unlocks: Stage#" + iStageIdx + strOpen);
							}
						}
						i++;
					} else {//Couldnt pull out values from a line
						bSuccessLoading = false;
						if(CDebugSekai.mbDebug_FileLoadText) {
							Console.WriteLine("ERROR: Loading  Stage Unlocks!!: " + CURRENT_DATA_FILE_PATH + strCurrentFileName + " stageIdx: " + i);
						}
					}
				}	//for each
			} else {//Couldnt pull out values from a line
				bSuccessLoading = false;
			}

			//Done reading UnlockedStages/
			SaveFileReader.Close();

			//Check to see if error in reading data
			if(!(i == NUM_UNLOCKABLE_STAGES)) {
				bSuccessLoading = false;
			}
			// The loader deletes a bad file itself, so the next InitializeSaveData sees it as
			// missing and copies the default.
			if(!bSuccessLoading) {
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("READ: stageunlocks.dat file CORRUPT! DELETING!");
				}
				File.Delete(@"/Documents/stageunlocks.dat");
			}

			//Default Locks auto open
			miUnlockedStages[0] = 1;//Training Open
			// Together with index 0 above, these stages are forced open after every load,
			// successful or not, so a 0 stored for them in the file is ignored.
			miUnlockedStages[50] = 1;//Tutorial Open
			miUnlockedStages[51] = 1;//Super Mori Hotel
			miUnlockedStages[56] = 1;//Theater
			miUnlockedStages[57] = 1;//Mori Village

			//DEBUG: unlock EVERYTHING!
			if(CDebugSekai.mbUnlockAll) {
				// The debug override opens every stage, after the count check, so the return value
				// still reflects the file.
				for(i = 0; i < NUM_UNLOCKABLE_STAGES; i++) {
					miUnlockedStages[i] = 1;
				}
			}

			return bSuccessLoading;
		}//End LoadUnlockedStages

		/// <summary>
		/// Parses and validates the same way as LoadUnlockedStages, requiring exactly 50 "0," or
		/// "1," entries and deleting the file on failure, but it forces no species open.
		/// </summary>
		public static bool LoadUnlockedSpecies() {
			string strReadValue;
			string strCurrentFileName = "speciesunlocks.dat";
			bool bSuccessLoading = true;

			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading " + CURRENT_DATA_FILE_PATH + strCurrentFileName + "...");
			}

			//File extension: speciesunlocks.dat
			System.IO.TextReader SaveFileReader = new StreamReader(CURRENT_DATA_FILE_PATH + strCurrentFileName);
			Regex ValueReader = new Regex(@"([01]),");
			strReadValue = SaveFileReader.ReadLine();
			int i = 0;
			if(strReadValue != null) {
				foreach(Match TestMatch in ValueReader.Matches(strReadValue)) {
					if(TestMatch.Success) {
						int iSpeciesIdx = Math.Min(i, NUM_UNLOCKABLE_SPECIES - 1);
						miUnlockedAshu[iSpeciesIdx] = Convert.ToInt32(TestMatch.Groups[1].Value.ToString());
						if(CDebugSekai.mbDebug_FileLoadText) {
							string strOpen = "";
							if(miUnlockedAshu[iSpeciesIdx] == 1) {
								strOpen = " open";
							} else {
								strOpen = " LOCK";
							}
							// The species name lookup is used only for the trace line.
							string strAshu = CDebugSekai.GetTypeName(iSpeciesIdx);
							if(CDebugSekai.mbDebug_FileLoadText) {
								Console.WriteLine("READ: Species Unlocks: " + strOpen + " Ashu#" + iSpeciesIdx + " " + strAshu);
							}
						}
						i++;
					} else {//Couldnt pull out values from a line
						bSuccessLoading = false;
						if(CDebugSekai.mbDebug_FileLoadText) {
							Console.WriteLine("ERROR: Loading Species Unlocks!!: " + CURRENT_DATA_FILE_PATH + strCurrentFileName + " speciesIdx: " + i);
						}
					}
				}	//for each
			} else {//Couldnt pull out values from a line
				bSuccessLoading = false;
			}
			//Done reading UnlockedSpecies
			SaveFileReader.Close();

			//Check to see if error in reading data
			if(!(i == NUM_UNLOCKABLE_SPECIES)) {
				bSuccessLoading = false;
			}
			if(!bSuccessLoading) {
				if(CDebugSekai.mbDebug_FileLoadText) {
					Console.WriteLine("READ: speciesunlocks.dat file CORRUPT! DELETING!");
				}
				File.Delete(@"/Documents/speciesunlocks.dat");
			}

			//DEBUG: unlock EVERYTHING!
			if(CDebugSekai.mbUnlockAll) {
				for(i = 0; i < NUM_UNLOCKABLE_SPECIES; i++) {
					miUnlockedAshu[i] = 1;
				}
			}

			return bSuccessLoading;
		}//End LoadUnlockedSpecies

		/// <summary>
		/// Parses the first line the same way as LoadMoriPowerFromDisk, but does not delete the
		/// file on failure and has no unlock-all override. Any integer is accepted without
		/// clamping, e.g. "7," loads 7, which SaveLanguageSettings would later write back as 1.
		/// </summary>
		public static bool LoadLanguageSettings() {
			if(CDebugSekai.mbDebug_FileLoadText) {
				Console.WriteLine("Loading " + CURRENT_DATA_FILE_PATH + @"language.dat" + "...");
			}

			string strReadValue;
			string strCurrentFileName = "language.dat";
			bool bSuccessLoading = true;

			//File extension: language.dat
			TextReader SaveFileReader = new StreamReader(CURRENT_DATA_FILE_PATH + strCurrentFileName);

			Regex ValueReader = new Regex(@"([0-9-]+),");
			strReadValue = SaveFileReader.ReadLine();
			if(strReadValue != null) {
				Match TestMatch = ValueReader.Match(strReadValue);
				int iReadValue;
				if(TestMatch.Success && int.TryParse(TestMatch.Groups[1].Value, out iReadValue)) {
					miLanguageSetting = iReadValue;
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("READ: Language Data: " + miLanguageSetting);
					}
				} else {//Couldnt pull out values from a line
					bSuccessLoading = false;
					if(CDebugSekai.mbDebug_FileLoadText) {
						Console.WriteLine("ERROR: Loading Language Data!!: " + CURRENT_DATA_FILE_PATH + strCurrentFileName);
					}
				}
			} else {//Couldnt pull out values from a line
				bSuccessLoading = false;
			}
			SaveFileReader.Close();//Done reading Language
			return bSuccessLoading;
		}//End LoadLanguageSettings
	}//End save data
}
