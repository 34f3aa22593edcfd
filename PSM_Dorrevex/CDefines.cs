/*
 * Defines integer ID constants and enums that give other names to those IDs. CDefines holds the
 * base numbers, and EUnitKind, EUnitKindSub, EEffectKind and CUnitAgent take their values from it,
 * so changing a CDefines value changes every alias that refers to it. CUnitAgent's EFFECT1_
 * entries come from CUnitEffect.AnimStates instead. Numbers repeat across groups (GAME and
 * TIME_NIGHT are both 2), so a value only means something together with the field it came from.
 */
namespace PSM_Dorrevex
{
	public static class CDefines
	{
		public const int		LOGO			= 0;
		public const int		TITLE			= 1;
		public const int		GAME			= 2;
		public const int		MENU_1			= 3;
		public const int		MENU_2			= 4;
		public const int		MENU_3			= 5;
		public const int		GAMEOVER		= 6;
		public const int		STAGECLEAR		= 7;
		public const int		OPENING			= 8;
		public const int		ENDING			= 9;
		public const int		MENU_4			= 10;
		public const int		ZUKAN			= 11;
		
		public const int		TANE			= 20;
		public const int		TAMAGO			= 21;
		public const int		TEN				= 30;
		public const int		TAMATUKURI		= 31;
		public const int		THIRTEEN		= 32;
		public const int		ZUSI			= 33;
		public const int		GAMOU			= 34;
		public const int		TEN_RED			= 35;
		public const int		HANA			= 40;
		public const int		NAWATE			= 41;
		public const int		KONOHANA		= 42;
		public const int		NGK				= 43;
		public const int		KOBOREGUCHI		= 44;
		public const int		KARE			= 50;
		public const int		SHITAI			= 60;
		public const int		YOUBUN_S		= 70;
		public const int		YOUBUN_N		= 71;
		public const int		EFFE			= 80;
		
		public const int		BAKU1			= 290;
		public const int		KASU1			= 291;
		public const int		BAKU2			= 292;
		public const int		FIRE			= 293;
		public const int		LASER			= 294;
		public const int		TANPA			= 295;
		public const int		TAIKU			= 296;
		public const int		TANPAZ			= 297;
		public const int		BAKU_RED		= 298;
		public const int		CLEAR_E			= 299;
		public const int		GAMEOVER_E		= 300;
		public const int		CCLEAR_E		= 301;
		public const int		WARNING_E		= 302;
		public const int		BAKUHA			= 303;
		public const int		KEMURI			= 304;
		public const int		HPBAR			= 305;
		
		public const int		SUMI			= 100;
		public const int		SUMIYOSHI		= 101;
		public const int		SUMINOE			= 102;
		public const int		SUITA			= 103;
		public const int		DAINICHI		= 110;
		public const int		NAKAMOZU		= 111;
		public const int		TANIYON			= 112;
		public const int		TONDABAYASHI	= 113;
		public const int		TUTENKAKU		= 114;
		public const int		GURANSYATO		= 115;
		public const int		MARUBIRU		= 116;
		public const int		TAMA_E			= 120;
		public const int		TAMA			= 121;
		public const int		ROKET			= 130;
		public const int		BOMB			= 131;
		public const int		NUCLEAR			= 132;
		public const int		TAN				= 140;
		
		/// <summary>
		/// TIME_DAY and TIME_NIGHT reuse 1 and 2, the same numbers as TITLE and GAME, so code that
		/// compares them must know which group a value belongs to.
		/// </summary>
		public const int		TIME_NIGHT		= 2;
		public const int		TIME_DAY		= 1;
		
		/// <summary>
		/// These three start at 1000, above every other value in CDefines, so they cannot collide
		/// with a single kind ID.
		/// </summary>
		public const int		ENEMY_TYPE_ANY	= 1000;
		public const int		FRIEND_TYPE_ANY	= 1001;
		public const int		TYPE_ANY		= 1002;
	}
	
	// names the unit classes use for the kinds above
	public enum EUnitKind
	{
		/// <summary>
		/// Several members share one value: UK_EGG and KIND_TAMAGO are both 21, and 40 backs
		/// UK_KAITARYOU, KIND_FOOD and KIND_YASAI. C# compares enum values by number, so aliases
		/// are equal, and ToString on a shared value is not guaranteed to return a particular name.
		/// </summary>
		UK_TENRED				= CDefines.TEN_RED,
		UK_EFFECT				= CDefines.EFFE,
		UK_EGG					= CDefines.TAMAGO,
		UK_KAITARYOU			= CDefines.HANA,
		UK_NUKARYOU				= CDefines.SHITAI,
		UK_WARARYOU				= CDefines.KONOHANA,
		UK_SUNARYOU				= CDefines.NAWATE,
		/// <summary>
		/// UK_KAKESU is 1000, the ENEMY_TYPE_ANY value, not a single kind ID.
		/// </summary>
		UK_KAKESU				= CDefines.ENEMY_TYPE_ANY,
		
		KIND_TAMATUKURI			= CDefines.TAMATUKURI,
		KIND_TAMAGO				= CDefines.TAMAGO,
		KIND_EFFECT_PANEL		= CDefines.EFFE,
		KIND_PSITAMA			= CDefines.TAMA,
		KIND_FOOD				= CDefines.HANA,
		KIND_FOOD_WOOD			= CDefines.SHITAI,
		KIND_FOOD_IRON			= CDefines.KONOHANA,
		KIND_FOOD_STONE			= CDefines.NAWATE,
		
		KIND_KOBOREGUCHI		= CDefines.KOBOREGUCHI,
		KIND_YASAIGI			= CDefines.TAMATUKURI,
		KIND_MOONWORM			= CDefines.TEN,
		KIND_GEJI				= CDefines.TEN_RED,
		KIND_PRPR				= CDefines.SHITAI,
		KIND_GUNSO				= CDefines.THIRTEEN,
		KIND_GOKIBURI			= CDefines.ZUSI,
		KIND_GUNSONEST			= CDefines.GAMOU,
		KIND_YASAI				= CDefines.HANA,
		KIND_SHIKZEMI			= CDefines.KONOHANA,
		KIND_KAREI				= CDefines.NAWATE,
		KIND_EFFECT				= CDefines.EFFE,
	}
	
	public enum EUnitKindSub
	{
		/// <summary>
		/// KIND_ET_CATKFRAME, EEffectKind.EFFECT_MORI_MORI and CUnitAgent.UNIT2_TEKI_HIT1 all equal
		/// KASU1 (291).
		/// </summary>
		KIND_ET_CATKFRAME		= CDefines.KASU1,
	}
	
	public enum EEffectKind
	{
		EFFECT_MORI_MORI		= CDefines.KASU1,
	}
	
	public static class CUnitAgent
	{
		public const int		UNIT_TAMA				= CDefines.TAMA_E;
		public const int		UNIT2_TEKI_ROCKET		= CDefines.ROKET;
		public const int		UNIT2_TEKI_BOMB			= CDefines.BOMB;
		public const int		UNIT2_TEKI_NUCLEAR		= CDefines.NUCLEAR;
		public const int		UNIT2_TEKI_SPIT			= CDefines.TAN;
		public const int		UNIT2_TEKI_ANTI_AIR		= CDefines.TAIKU;
		public const int		UNIT2_TEKI_HIT1			= CDefines.KASU1;
		public const int		UNIT2_TEKI_SMOKE		= CDefines.KEMURI;
		/// <summary>
		/// The EFFECT1_ entries are the int values of CUnitEffect.AnimStates members, so they
		/// follow that enum rather than CDefines.
		/// </summary>
		public const int		EFFECT1_SPIT			= (int)CUnitEffect.AnimStates.ANIM_TANPA;
		public const int		EFFECT1_ANTIAIR0		= (int)CUnitEffect.AnimStates.ANIM_TANPAZ_1;
		public const int		EFFECT1_ANTIAIR1		= (int)CUnitEffect.AnimStates.ANIM_TANPAZ_2;
		public const int		EFFECT1_ANTIAIR2		= (int)CUnitEffect.AnimStates.ANIM_TANPAZ_3;
		public const int		EFFECT1_ANTIAIR3		= (int)CUnitEffect.AnimStates.ANIM_TANPAZ_4;
	}
	
	public enum UnitAnim
	{
		Idle,
	}

	public static class testasdf
	{
		public const int		poo				= 0;
	}
}
