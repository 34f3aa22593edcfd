/*
 * Maps small integer indices used by the game to DorrevexLocalize.UIStringID keys, fetches the
 * localized text for them from DorrevexLocalize.UIStringTable, and chooses which language that
 * table serves. The static constructor fills four fixed-size lookup tables once, before any member
 * of the class is first used. The getters only index into these tables, so an index outside a
 * table's length throws IndexOutOfRangeException. GetAshuData also reads one record from
 * CharPara.mpParams and joins table strings with that record's values into a multi-line block.
 * AutoSetLanguage or either SetLanguage overload sets the table's language and the suffix exposed
 * through Ext; the getters never change that setting themselves.
 */
using System;

namespace PSM_Dorrevex
{
	public static class CLocalize
	{
		/// <summary>
		/// Suffix handed out through Ext. It starts as an empty string and is replaced only by a
		/// SetLanguage call with a non-empty extension, such as "_jp" or "_en".
		/// </summary>
		private static string mstrFilenameExtension;
		/// <summary>
		/// Indexed by iAshuIdx in GetAshuDescription: 50 slots, 0 to 49, each filled with a
		/// book_animal key.
		/// </summary>
		private static DorrevexLocalize.UIStringID[] mirgAshuEnumLookup;
		/// <summary>
		/// Indexed directly by iUIElement. Slots 0 to 49 hold challenge_stage_1 to
		/// challenge_stage_50, so each slot is the stage number minus one; slots 50 to 57 hold menu
		/// keys.
		/// </summary>
		private static DorrevexLocalize.UIStringID[] mirgChallenegeGUIEnumLookup;
		/// <summary>
		/// Indexed by stage number in GetMissionText. Each entry sits one slot after its partner in
		/// the GUI table: challenge_stage_1 is at GUI slot 0 and challenge_stage_mission_1 is at
		/// slot 1, and menu_free_mode at 56 pairs with free_mode_stage_mission at 57.
		/// </summary>
		private static DorrevexLocalize.UIStringID[] mirgMissionTextLookup;
		/// <summary>
		/// Indexed by stage number in GetHintText, with the same slot layout as the mission text
		/// table.
		/// </summary>
		private static DorrevexLocalize.UIStringID[] mirgMissionHintLookup;

		/// <summary>
		/// Returns the current suffix; it stays empty until the first SetLanguage call that passes
		/// a non-empty extension.
		/// </summary>
		public static string Ext
		{
			get
			{
				return mstrFilenameExtension;
			}
		}

		/// <summary>
		/// Runs once before the first use of any static member, so every table is filled before a
		/// getter can read it. Entries are written by index into arrays of fixed length; nothing is
		/// appended.
		/// </summary>
		static CLocalize()
		{
			CLocalize.mstrFilenameExtension = "";
			// Fifty slots, all assigned below; the array length is the valid index range for
			// GetAshuDescription.
			CLocalize.mirgAshuEnumLookup = new DorrevexLocalize.UIStringID[50];
			CLocalize.mirgAshuEnumLookup[0] = DorrevexLocalize.UIStringID.book_animal_ten;
			CLocalize.mirgAshuEnumLookup[1] = DorrevexLocalize.UIStringID.book_animal_bobuten;
			CLocalize.mirgAshuEnumLookup[2] = DorrevexLocalize.UIStringID.book_animal_metalten;
			CLocalize.mirgAshuEnumLookup[3] = DorrevexLocalize.UIStringID.book_animal_goruten;
			CLocalize.mirgAshuEnumLookup[4] = DorrevexLocalize.UIStringID.book_animal_sekime;
			CLocalize.mirgAshuEnumLookup[5] = DorrevexLocalize.UIStringID.book_animal_akasekime;
			CLocalize.mirgAshuEnumLookup[6] = DorrevexLocalize.UIStringID.book_animal_tamatukuri;
			CLocalize.mirgAshuEnumLookup[7] = DorrevexLocalize.UIStringID.book_animal_shakutamatukuri;
			CLocalize.mirgAshuEnumLookup[8] = DorrevexLocalize.UIStringID.book_animal_aotamatukuri;
			CLocalize.mirgAshuEnumLookup[9] = DorrevexLocalize.UIStringID.book_animal_tamatamatukuri;
			CLocalize.mirgAshuEnumLookup[10] = DorrevexLocalize.UIStringID.book_animal_saatiin;
			CLocalize.mirgAshuEnumLookup[11] = DorrevexLocalize.UIStringID.book_animal_asaatiin;
			CLocalize.mirgAshuEnumLookup[12] = DorrevexLocalize.UIStringID.book_animal_yonsaatiin;
			CLocalize.mirgAshuEnumLookup[13] = DorrevexLocalize.UIStringID.book_animal_tuusaatiin;
			CLocalize.mirgAshuEnumLookup[14] = DorrevexLocalize.UIStringID.book_animal_zusi;
			CLocalize.mirgAshuEnumLookup[15] = DorrevexLocalize.UIStringID.book_animal_zusikingu;
			CLocalize.mirgAshuEnumLookup[16] = DorrevexLocalize.UIStringID.book_animal_minizusi;
			CLocalize.mirgAshuEnumLookup[17] = DorrevexLocalize.UIStringID.book_animal_zuzusi;
			CLocalize.mirgAshuEnumLookup[18] = DorrevexLocalize.UIStringID.book_animal_tunozusi;
			CLocalize.mirgAshuEnumLookup[19] = DorrevexLocalize.UIStringID.book_animal_mazaazusi;
			CLocalize.mirgAshuEnumLookup[20] = DorrevexLocalize.UIStringID.book_animal_nebusokuzusi;
			CLocalize.mirgAshuEnumLookup[21] = DorrevexLocalize.UIStringID.book_animal_zusin;
			CLocalize.mirgAshuEnumLookup[22] = DorrevexLocalize.UIStringID.book_animal_gamou;
			CLocalize.mirgAshuEnumLookup[23] = DorrevexLocalize.UIStringID.book_animal_gagamou;
			CLocalize.mirgAshuEnumLookup[24] = DorrevexLocalize.UIStringID.book_animal_suupaagamou;
			CLocalize.mirgAshuEnumLookup[25] = DorrevexLocalize.UIStringID.book_animal_goronegamou;
			CLocalize.mirgAshuEnumLookup[26] = DorrevexLocalize.UIStringID.book_animal_hanakingamou;
			CLocalize.mirgAshuEnumLookup[27] = DorrevexLocalize.UIStringID.book_animal_fujigamou;
			CLocalize.mirgAshuEnumLookup[28] = DorrevexLocalize.UIStringID.book_animal_tukigamou;
			CLocalize.mirgAshuEnumLookup[29] = DorrevexLocalize.UIStringID.book_animal_ritorugamou;
			CLocalize.mirgAshuEnumLookup[30] = DorrevexLocalize.UIStringID.book_animal_hana;
			CLocalize.mirgAshuEnumLookup[31] = DorrevexLocalize.UIStringID.book_animal_hanaji;
			CLocalize.mirgAshuEnumLookup[32] = DorrevexLocalize.UIStringID.book_animal_hanawa;
			CLocalize.mirgAshuEnumLookup[33] = DorrevexLocalize.UIStringID.book_animal_hanamasa;
			CLocalize.mirgAshuEnumLookup[34] = DorrevexLocalize.UIStringID.book_animal_nawate;
			CLocalize.mirgAshuEnumLookup[35] = DorrevexLocalize.UIStringID.book_animal_burunawate;
			CLocalize.mirgAshuEnumLookup[36] = DorrevexLocalize.UIStringID.book_animal_nawaten;
			CLocalize.mirgAshuEnumLookup[37] = DorrevexLocalize.UIStringID.book_animal_nawanwate;
			CLocalize.mirgAshuEnumLookup[38] = DorrevexLocalize.UIStringID.book_animal_konohana;
			CLocalize.mirgAshuEnumLookup[39] = DorrevexLocalize.UIStringID.book_animal_anokonohana;
			CLocalize.mirgAshuEnumLookup[40] = DorrevexLocalize.UIStringID.book_animal_sonokonohana;
			CLocalize.mirgAshuEnumLookup[41] = DorrevexLocalize.UIStringID.book_animal_donokonohana;
			CLocalize.mirgAshuEnumLookup[42] = DorrevexLocalize.UIStringID.book_animal_ngk;
			CLocalize.mirgAshuEnumLookup[43] = DorrevexLocalize.UIStringID.book_animal_ngkmodoki;
			CLocalize.mirgAshuEnumLookup[44] = DorrevexLocalize.UIStringID.book_animal_ngk2;
			CLocalize.mirgAshuEnumLookup[45] = DorrevexLocalize.UIStringID.book_animal_hayagarengk;
			CLocalize.mirgAshuEnumLookup[46] = DorrevexLocalize.UIStringID.book_animal_koboreguchi;
			CLocalize.mirgAshuEnumLookup[47] = DorrevexLocalize.UIStringID.book_animal_magumakoboreguchi;
			CLocalize.mirgAshuEnumLookup[48] = DorrevexLocalize.UIStringID.book_animal_momomokoboreguchi;
			CLocalize.mirgAshuEnumLookup[49] = DorrevexLocalize.UIStringID.book_animal_numakoboreguchi;
			// 58 slots: the first 50 are the numbered challenge stages and the last eight are menu
			// entries.
			CLocalize.mirgChallenegeGUIEnumLookup = new DorrevexLocalize.UIStringID[58];
			CLocalize.mirgChallenegeGUIEnumLookup[0] = DorrevexLocalize.UIStringID.challenge_stage_1;
			CLocalize.mirgChallenegeGUIEnumLookup[1] = DorrevexLocalize.UIStringID.challenge_stage_2;
			CLocalize.mirgChallenegeGUIEnumLookup[2] = DorrevexLocalize.UIStringID.challenge_stage_3;
			CLocalize.mirgChallenegeGUIEnumLookup[3] = DorrevexLocalize.UIStringID.challenge_stage_4;
			CLocalize.mirgChallenegeGUIEnumLookup[4] = DorrevexLocalize.UIStringID.challenge_stage_5;
			CLocalize.mirgChallenegeGUIEnumLookup[5] = DorrevexLocalize.UIStringID.challenge_stage_6;
			CLocalize.mirgChallenegeGUIEnumLookup[6] = DorrevexLocalize.UIStringID.challenge_stage_7;
			CLocalize.mirgChallenegeGUIEnumLookup[7] = DorrevexLocalize.UIStringID.challenge_stage_8;
			CLocalize.mirgChallenegeGUIEnumLookup[8] = DorrevexLocalize.UIStringID.challenge_stage_9;
			CLocalize.mirgChallenegeGUIEnumLookup[9] = DorrevexLocalize.UIStringID.challenge_stage_10;
			CLocalize.mirgChallenegeGUIEnumLookup[10] = DorrevexLocalize.UIStringID.challenge_stage_11;
			CLocalize.mirgChallenegeGUIEnumLookup[11] = DorrevexLocalize.UIStringID.challenge_stage_12;
			CLocalize.mirgChallenegeGUIEnumLookup[12] = DorrevexLocalize.UIStringID.challenge_stage_13;
			CLocalize.mirgChallenegeGUIEnumLookup[13] = DorrevexLocalize.UIStringID.challenge_stage_14;
			CLocalize.mirgChallenegeGUIEnumLookup[14] = DorrevexLocalize.UIStringID.challenge_stage_15;
			CLocalize.mirgChallenegeGUIEnumLookup[15] = DorrevexLocalize.UIStringID.challenge_stage_16;
			CLocalize.mirgChallenegeGUIEnumLookup[16] = DorrevexLocalize.UIStringID.challenge_stage_17;
			CLocalize.mirgChallenegeGUIEnumLookup[17] = DorrevexLocalize.UIStringID.challenge_stage_18;
			CLocalize.mirgChallenegeGUIEnumLookup[18] = DorrevexLocalize.UIStringID.challenge_stage_19;
			CLocalize.mirgChallenegeGUIEnumLookup[19] = DorrevexLocalize.UIStringID.challenge_stage_20;
			CLocalize.mirgChallenegeGUIEnumLookup[20] = DorrevexLocalize.UIStringID.challenge_stage_21;
			CLocalize.mirgChallenegeGUIEnumLookup[21] = DorrevexLocalize.UIStringID.challenge_stage_22;
			CLocalize.mirgChallenegeGUIEnumLookup[22] = DorrevexLocalize.UIStringID.challenge_stage_23;
			CLocalize.mirgChallenegeGUIEnumLookup[23] = DorrevexLocalize.UIStringID.challenge_stage_24;
			CLocalize.mirgChallenegeGUIEnumLookup[24] = DorrevexLocalize.UIStringID.challenge_stage_25;
			CLocalize.mirgChallenegeGUIEnumLookup[25] = DorrevexLocalize.UIStringID.challenge_stage_26;
			CLocalize.mirgChallenegeGUIEnumLookup[26] = DorrevexLocalize.UIStringID.challenge_stage_27;
			CLocalize.mirgChallenegeGUIEnumLookup[27] = DorrevexLocalize.UIStringID.challenge_stage_28;
			CLocalize.mirgChallenegeGUIEnumLookup[28] = DorrevexLocalize.UIStringID.challenge_stage_29;
			CLocalize.mirgChallenegeGUIEnumLookup[29] = DorrevexLocalize.UIStringID.challenge_stage_30;
			CLocalize.mirgChallenegeGUIEnumLookup[30] = DorrevexLocalize.UIStringID.challenge_stage_31;
			CLocalize.mirgChallenegeGUIEnumLookup[31] = DorrevexLocalize.UIStringID.challenge_stage_32;
			CLocalize.mirgChallenegeGUIEnumLookup[32] = DorrevexLocalize.UIStringID.challenge_stage_33;
			CLocalize.mirgChallenegeGUIEnumLookup[33] = DorrevexLocalize.UIStringID.challenge_stage_34;
			CLocalize.mirgChallenegeGUIEnumLookup[34] = DorrevexLocalize.UIStringID.challenge_stage_35;
			CLocalize.mirgChallenegeGUIEnumLookup[35] = DorrevexLocalize.UIStringID.challenge_stage_36;
			CLocalize.mirgChallenegeGUIEnumLookup[36] = DorrevexLocalize.UIStringID.challenge_stage_37;
			CLocalize.mirgChallenegeGUIEnumLookup[37] = DorrevexLocalize.UIStringID.challenge_stage_38;
			CLocalize.mirgChallenegeGUIEnumLookup[38] = DorrevexLocalize.UIStringID.challenge_stage_39;
			CLocalize.mirgChallenegeGUIEnumLookup[39] = DorrevexLocalize.UIStringID.challenge_stage_40;
			CLocalize.mirgChallenegeGUIEnumLookup[40] = DorrevexLocalize.UIStringID.challenge_stage_41;
			CLocalize.mirgChallenegeGUIEnumLookup[41] = DorrevexLocalize.UIStringID.challenge_stage_42;
			CLocalize.mirgChallenegeGUIEnumLookup[42] = DorrevexLocalize.UIStringID.challenge_stage_43;
			CLocalize.mirgChallenegeGUIEnumLookup[43] = DorrevexLocalize.UIStringID.challenge_stage_44;
			CLocalize.mirgChallenegeGUIEnumLookup[44] = DorrevexLocalize.UIStringID.challenge_stage_45;
			CLocalize.mirgChallenegeGUIEnumLookup[45] = DorrevexLocalize.UIStringID.challenge_stage_46;
			CLocalize.mirgChallenegeGUIEnumLookup[46] = DorrevexLocalize.UIStringID.challenge_stage_47;
			CLocalize.mirgChallenegeGUIEnumLookup[47] = DorrevexLocalize.UIStringID.challenge_stage_48;
			CLocalize.mirgChallenegeGUIEnumLookup[48] = DorrevexLocalize.UIStringID.challenge_stage_49;
			CLocalize.mirgChallenegeGUIEnumLookup[49] = DorrevexLocalize.UIStringID.challenge_stage_50;
			// From here on the table holds menu items rather than stages; index 50 is the first
			// slot that is not a stage.
			CLocalize.mirgChallenegeGUIEnumLookup[50] = DorrevexLocalize.UIStringID.menu_book_text;
			CLocalize.mirgChallenegeGUIEnumLookup[51] = DorrevexLocalize.UIStringID.menu_opening_text;
			CLocalize.mirgChallenegeGUIEnumLookup[52] = DorrevexLocalize.UIStringID.menu_campaign_1;
			CLocalize.mirgChallenegeGUIEnumLookup[53] = DorrevexLocalize.UIStringID.menu_campaign_2;
			CLocalize.mirgChallenegeGUIEnumLookup[54] = DorrevexLocalize.UIStringID.menu_campaign_3;
			CLocalize.mirgChallenegeGUIEnumLookup[55] = DorrevexLocalize.UIStringID.menu_ending;
			CLocalize.mirgChallenegeGUIEnumLookup[56] = DorrevexLocalize.UIStringID.menu_free_mode;
			CLocalize.mirgChallenegeGUIEnumLookup[57] = DorrevexLocalize.UIStringID.menu_back;
			// Same length as the GUI table, but slot 0 and slots 51, 52 and 56 are never assigned,
			// so they keep default(UIStringID).
			CLocalize.mirgMissionTextLookup = new DorrevexLocalize.UIStringID[58];
			// Stage numbers start at 1 here, so challenge stage n is read at index n, not n - 1.
			CLocalize.mirgMissionTextLookup[1] = DorrevexLocalize.UIStringID.challenge_stage_mission_1;
			CLocalize.mirgMissionTextLookup[2] = DorrevexLocalize.UIStringID.challenge_stage_mission_2;
			CLocalize.mirgMissionTextLookup[3] = DorrevexLocalize.UIStringID.challenge_stage_mission_3;
			CLocalize.mirgMissionTextLookup[4] = DorrevexLocalize.UIStringID.challenge_stage_mission_4;
			CLocalize.mirgMissionTextLookup[5] = DorrevexLocalize.UIStringID.challenge_stage_mission_5;
			CLocalize.mirgMissionTextLookup[6] = DorrevexLocalize.UIStringID.challenge_stage_mission_6;
			CLocalize.mirgMissionTextLookup[7] = DorrevexLocalize.UIStringID.challenge_stage_mission_7;
			CLocalize.mirgMissionTextLookup[8] = DorrevexLocalize.UIStringID.challenge_stage_mission_8;
			CLocalize.mirgMissionTextLookup[9] = DorrevexLocalize.UIStringID.challenge_stage_mission_9;
			CLocalize.mirgMissionTextLookup[10] = DorrevexLocalize.UIStringID.challenge_stage_mission_10;
			CLocalize.mirgMissionTextLookup[11] = DorrevexLocalize.UIStringID.challenge_stage_mission_11;
			CLocalize.mirgMissionTextLookup[12] = DorrevexLocalize.UIStringID.challenge_stage_mission_12;
			CLocalize.mirgMissionTextLookup[13] = DorrevexLocalize.UIStringID.challenge_stage_mission_13;
			CLocalize.mirgMissionTextLookup[14] = DorrevexLocalize.UIStringID.challenge_stage_mission_14;
			CLocalize.mirgMissionTextLookup[15] = DorrevexLocalize.UIStringID.challenge_stage_mission_15;
			CLocalize.mirgMissionTextLookup[16] = DorrevexLocalize.UIStringID.challenge_stage_mission_16;
			CLocalize.mirgMissionTextLookup[17] = DorrevexLocalize.UIStringID.challenge_stage_mission_17;
			CLocalize.mirgMissionTextLookup[18] = DorrevexLocalize.UIStringID.challenge_stage_mission_18;
			CLocalize.mirgMissionTextLookup[19] = DorrevexLocalize.UIStringID.challenge_stage_mission_19;
			CLocalize.mirgMissionTextLookup[20] = DorrevexLocalize.UIStringID.challenge_stage_mission_20;
			CLocalize.mirgMissionTextLookup[21] = DorrevexLocalize.UIStringID.challenge_stage_mission_21;
			CLocalize.mirgMissionTextLookup[22] = DorrevexLocalize.UIStringID.challenge_stage_mission_22;
			CLocalize.mirgMissionTextLookup[23] = DorrevexLocalize.UIStringID.challenge_stage_mission_23;
			CLocalize.mirgMissionTextLookup[24] = DorrevexLocalize.UIStringID.challenge_stage_mission_24;
			CLocalize.mirgMissionTextLookup[25] = DorrevexLocalize.UIStringID.challenge_stage_mission_25;
			CLocalize.mirgMissionTextLookup[26] = DorrevexLocalize.UIStringID.challenge_stage_mission_26;
			CLocalize.mirgMissionTextLookup[27] = DorrevexLocalize.UIStringID.challenge_stage_mission_27;
			CLocalize.mirgMissionTextLookup[28] = DorrevexLocalize.UIStringID.challenge_stage_mission_28;
			CLocalize.mirgMissionTextLookup[29] = DorrevexLocalize.UIStringID.challenge_stage_mission_29;
			CLocalize.mirgMissionTextLookup[30] = DorrevexLocalize.UIStringID.challenge_stage_mission_30;
			CLocalize.mirgMissionTextLookup[31] = DorrevexLocalize.UIStringID.challenge_stage_mission_31;
			CLocalize.mirgMissionTextLookup[32] = DorrevexLocalize.UIStringID.challenge_stage_mission_32;
			CLocalize.mirgMissionTextLookup[33] = DorrevexLocalize.UIStringID.challenge_stage_mission_33;
			CLocalize.mirgMissionTextLookup[34] = DorrevexLocalize.UIStringID.challenge_stage_mission_34;
			CLocalize.mirgMissionTextLookup[35] = DorrevexLocalize.UIStringID.challenge_stage_mission_35;
			CLocalize.mirgMissionTextLookup[36] = DorrevexLocalize.UIStringID.challenge_stage_mission_36;
			CLocalize.mirgMissionTextLookup[37] = DorrevexLocalize.UIStringID.challenge_stage_mission_37;
			CLocalize.mirgMissionTextLookup[38] = DorrevexLocalize.UIStringID.challenge_stage_mission_38;
			CLocalize.mirgMissionTextLookup[39] = DorrevexLocalize.UIStringID.challenge_stage_mission_39;
			CLocalize.mirgMissionTextLookup[40] = DorrevexLocalize.UIStringID.challenge_stage_mission_40;
			CLocalize.mirgMissionTextLookup[41] = DorrevexLocalize.UIStringID.challenge_stage_mission_41;
			CLocalize.mirgMissionTextLookup[42] = DorrevexLocalize.UIStringID.challenge_stage_mission_42;
			CLocalize.mirgMissionTextLookup[43] = DorrevexLocalize.UIStringID.challenge_stage_mission_43;
			CLocalize.mirgMissionTextLookup[44] = DorrevexLocalize.UIStringID.challenge_stage_mission_44;
			CLocalize.mirgMissionTextLookup[45] = DorrevexLocalize.UIStringID.challenge_stage_mission_45;
			CLocalize.mirgMissionTextLookup[46] = DorrevexLocalize.UIStringID.challenge_stage_mission_46;
			CLocalize.mirgMissionTextLookup[47] = DorrevexLocalize.UIStringID.challenge_stage_mission_47;
			CLocalize.mirgMissionTextLookup[48] = DorrevexLocalize.UIStringID.challenge_stage_mission_48;
			CLocalize.mirgMissionTextLookup[49] = DorrevexLocalize.UIStringID.challenge_stage_mission_49;
			CLocalize.mirgMissionTextLookup[50] = DorrevexLocalize.UIStringID.challenge_stage_mission_50;
			// Slots 53 to 55 pair with menu_campaign_1 to menu_campaign_3 at slots 52 to 54 of the
			// GUI table, one slot further along.
			CLocalize.mirgMissionTextLookup[53] = DorrevexLocalize.UIStringID.campaign_stage_mission_1;
			CLocalize.mirgMissionTextLookup[54] = DorrevexLocalize.UIStringID.campaign_stage_mission_2;
			CLocalize.mirgMissionTextLookup[55] = DorrevexLocalize.UIStringID.campaign_stage_mission_3;
			// Pairs with menu_free_mode at slot 56 of the GUI table.
			CLocalize.mirgMissionTextLookup[57] = DorrevexLocalize.UIStringID.free_mode_stage_mission;
			// Same layout as the mission text table: the same indices are assigned, and 0, 51, 52
			// and 56 are left at their default value.
			CLocalize.mirgMissionHintLookup = new DorrevexLocalize.UIStringID[58];
			// Only stages 1 to 3 get their own hint key; every other assigned slot points to
			// challenge_hint_none.
			CLocalize.mirgMissionHintLookup[1] = DorrevexLocalize.UIStringID.challenge_hint_1_intro;
			CLocalize.mirgMissionHintLookup[2] = DorrevexLocalize.UIStringID.challenge_hint_2_intro;
			CLocalize.mirgMissionHintLookup[3] = DorrevexLocalize.UIStringID.challenge_hint_3_intro;
			CLocalize.mirgMissionHintLookup[4] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[5] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[6] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[7] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[8] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[9] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[10] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[11] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[12] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[13] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[14] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[15] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[16] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[17] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[18] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[19] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[20] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[21] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[22] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[23] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[24] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[25] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[26] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[27] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[28] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[29] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[30] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[31] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[32] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[33] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[34] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[35] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[36] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[37] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[38] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[39] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[40] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[41] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[42] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[43] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[44] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[45] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[46] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[47] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[48] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[49] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[50] = DorrevexLocalize.UIStringID.challenge_hint_none;
			// The campaign and free-mode slots also point to challenge_hint_none.
			CLocalize.mirgMissionHintLookup[53] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[54] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[55] = DorrevexLocalize.UIStringID.challenge_hint_none;
			CLocalize.mirgMissionHintLookup[57] = DorrevexLocalize.UIStringID.challenge_hint_none;
		}

		/// <summary>
		/// Looks the index up in the 50-entry table and returns the table's string for that key. An
		/// index below 0 or above 49 throws IndexOutOfRangeException.
		/// </summary>
		public static string GetAshuDescription(int iAshuIdx)
		{
			string str = "";
			str = "Invalid ashu";
			str = DorrevexLocalize.UIStringTable.Get(CLocalize.mirgAshuEnumLookup[iAshuIdx]);
			return str;
		}

		/// <summary>
		/// Builds a five-line text block for one entry. It holds three title strings from the
		/// table, the entry's power requirement and chance from CharPara.mpParams[iAshuIdx], then a
		/// time-of-day line and a day line chosen from that same record. The index must be valid
		/// for CharPara.mpParams as well.
		/// </summary>
		public static string GetAshuData(int iAshuIdx)
		{
			string str = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_title_req);
			string str1 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_title_powerreq);
			string str2 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_title_chance);
			string str3 = "";
			// miAshuTime selects the time line: 0 gives any, 1 gives day and 2 gives night. Any
			// other value leaves str3 empty, so that line of the result is blank.
			if (CharPara.mpParams[iAshuIdx].miAshuTime == 0)
			{
				str3 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_time_any);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuTime == 1)
			{
				str3 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_time_day);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuTime == 2)
			{
				str3 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_time_night);
			}
			string str4 = "";
			// miAshuDay 0 selects book_day_any, and values 1 to 7 select book_day_0 to book_day_6,
			// shifted down by one. Any other value leaves the last line empty.
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 0)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_any);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 1)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_0);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 2)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_1);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 3)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_2);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 4)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_3);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 5)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_4);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 6)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_5);
			}
			if (CharPara.mpParams[iAshuIdx].miAshuDay == 7)
			{
				str4 = DorrevexLocalize.UIStringTable.Get(DorrevexLocalize.UIStringID.book_day_6);
			}
			string str5 = "";
			// Order: the req title, a newline, the power title followed directly by the power
			// value, a newline, the chance title followed by "1/" and the chance value, a newline,
			// the time line, a newline, the day line. For example, power 30, chance 8, time 2 and
			// day 3 give the req title, then the power title plus "30", then the chance title plus
			// "1/8", then the night text, then the book_day_2 text.
			object[] mpParams = new object[] { str, "\n", str1, CharPara.mpParams[iAshuIdx].miAshuMoriPowerReq, "\n", str2, "1/", CharPara.mpParams[iAshuIdx].miAshuChance, "\n", str3, "\n", str4 };
			// string.Concat(object[]) converts each element with ToString and treats null elements
			// as empty. The CharPara values are therefore appended as their ToString text, with no
			// separator after the title before them.
			str5 = string.Concat(mpParams);
			return str5;
		}

		/// <summary>
		/// Returns the table string for a GUI slot. Slots 0 to 49 give the challenge stage titles,
		/// where slot n is stage n + 1, and slots 50 to 57 give the menu entries. Any other index
		/// throws IndexOutOfRangeException.
		/// </summary>
		public static string GetChallengeUIString(int iUIElement)
		{
			string str = "";
			str = DorrevexLocalize.UIStringTable.Get(CLocalize.mirgChallenegeGUIEnumLookup[iUIElement]);
			return str;
		}

		/// <summary>
		/// Takes a 1-based stage number: 1 to 50 for challenges, 53 to 55 for campaign and 57 for
		/// free mode. Slots 0, 51, 52 and 56 exist but hold the default key, and values outside 0
		/// to 57 throw IndexOutOfRangeException.
		/// </summary>
		public static string GetHintText(int stageNum)
		{
			string str = "";
			str = DorrevexLocalize.UIStringTable.Get(CLocalize.mirgMissionHintLookup[stageNum]);
			return str;
		}

		/// <summary>
		/// Uses the same 1-based numbering as GetHintText, so the stage number is one more than the
		/// matching GetChallengeUIString index. For example, GUI slot 52 (menu_campaign_1) matches
		/// mission slot 53 (campaign_stage_mission_1).
		/// </summary>
		public static string GetMissionText(int stageNum)
		{
			string str = "";
			str = DorrevexLocalize.UIStringTable.Get(CLocalize.mirgMissionTextLookup[stageNum]);
			return str;
		}

		/// <summary>
		/// Picks the UI language from the device's system language string, read through the
		/// PlayStation Mobile SDK's SystemParameters, and logs what it found. Only exact matches
		/// are recognised: "ja-JP" gives Japanese, and "en-US" and "en-GB" give English. Anything
		/// else, including null or a tag such as "en-AU", falls through to the default English
		/// setting.
		/// </summary>
		public static void AutoSetLanguage()
		{
			string language = Sce.PlayStation.Core.Environment.SystemParameters.Language;
			Console.WriteLine(string.Concat("Language Detected: ", language));
			// A null language skips every comparison and reaches the default call at the end.
			if (language != null)
			{
				if (language == "ja-JP")
				{
					// Goes through the one-argument overload, which supplies the display name and
					// the "_jp" suffix.
					CLocalize.SetLanguage(DorrevexLocalize.UILanguage.Japanese);
					return;
				}
				if (language == "en-US")
				{
					// Through the one-argument overload this logs "English" rather than the
					// "(default) English" label used at the end; the suffix is "_en" either way.
					CLocalize.SetLanguage(DorrevexLocalize.UILanguage.English);
					return;
				}
				if (language == "en-GB")
				{
					CLocalize.SetLanguage(DorrevexLocalize.UILanguage.English);
					return;
				}
			}
			// Fallback for every unmatched or null language; it calls the three-argument overload
			// directly with the default label.
			CLocalize.SetLanguage(DorrevexLocalize.UILanguage.English, "(default) English", "_en");
		}

		/// <summary>
		/// Turns a language value into the display name and suffix pair for the three-argument
		/// overload. Only Japanese and English are handled. Any other enum value is replaced by
		/// English with the "(default) English" label, so this path never passes any other language
		/// to the table.
		/// </summary>
		public static void SetLanguage(DorrevexLocalize.UILanguage eLanguage)
		{
			DorrevexLocalize.UILanguage uILanguage = eLanguage;
			if (uILanguage == DorrevexLocalize.UILanguage.Japanese)
			{
				CLocalize.SetLanguage(DorrevexLocalize.UILanguage.Japanese, "Japanese", "_jp");
				return;
			}
			if (uILanguage != DorrevexLocalize.UILanguage.English)
			{
				CLocalize.SetLanguage(DorrevexLocalize.UILanguage.English, "(default) English", "_en");
				return;
			}
			CLocalize.SetLanguage(DorrevexLocalize.UILanguage.English, "English", "_en");
		}

		/// <summary>
		/// Logs languageName, stores fileExtension for Ext when it is non-empty, then sets the
		/// language on DorrevexLocalize.UIStringTable. An empty extension keeps the previous
		/// suffix. A null extension throws NullReferenceException at the Length check, after the
		/// log but before the suffix or language is changed.
		/// </summary>
		public static void SetLanguage(DorrevexLocalize.UILanguage eLanguage, string languageName, string fileExtension)
		{
			Console.WriteLine(string.Concat("Setting language to: ", languageName));
			if (fileExtension.Length > 0)
			{
				CLocalize.mstrFilenameExtension = fileExtension;
			}
			// This is the only place the class changes the table's language. The getters keep no
			// copies of text in this class, so every later call asks the table again.
			DorrevexLocalize.UIStringTable.UILanguage = eLanguage;
		}
	}
}
