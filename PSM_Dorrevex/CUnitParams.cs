namespace PSM_Dorrevex {
	/// <summary>
	/// Plain field holder with no constructor, so ints start at 0, floats at 0f and sprite names at
	/// null until assigned.
	/// </summary>
	public class CUnitParams {
		public int miKindOfEgg;// IDX
		public int miOriginalID;//IDX

		public int miAtkPow_Ground;
		public int miAtkTime_Ground;
		public int miAtkPow_Air;
		public int miAtkTime_Air;
		public int miEatHealAmt;//Add or Subtract
		public int miEatSpeed;
		public int miEatDistance;
		public int miPowerStart;
		public int miPowerMax;
		public int miPowerDownInterval;
		public int miHungerStartLimit;
		public int miHungerEndLimit;
		public int miBirthLimit;
		public float mfRandomWalkVV;
		public float mfChaseFoodVV;
		public float mfChaseEnemyVV;
		public float mfSizeInitial;
		public float mfSizeIncrement;
		public int miBirthChance;
		public int miBirthNear, miBirthFar;
		public int miBirthDamage;
		public int miFoodSearchRange;//Searching for food
		public int miEnemySearchRange;
		public int miYouBunS_DropAmt;//For Ash Yubun Pow when dropping
		public int miYouBunN_DropAmt;//For Ainu Yubun Pow when dropping
		public int miMoriUpChance;//% for up, 1-99 are the ranges
		public int miAshuTime;
		public int miAshuDay;
		public int miAshuMoriPowerReq;
		public int miAshuChance;
		public string msSpriteName1;
		public string msSpriteName2;

		public int miRegionNum;

		//Multiplication reduction:;
		public int miEatDistance_Squared;
		/// <summary>
		/// Nothing here derives this from miFoodSearchRange, so it must be set again whenever that
		/// field changes.
		/// </summary>
		public float miFoodSearchRange_Squared;
		public float miBirthNear_Squared;
	}
}
