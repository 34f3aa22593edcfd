/*
 * Developer debug controls for a mission: public static switches and counters, a console bar chart
 * of unit counts, and a hand-driven spawner. The spawner keeps one cursor, miSpawnTypeIdx.
 * CycleTypeUp and CycleTypeDown step it through 0 to NUM_TYPES - 1 and print the label GetTypeName
 * gives for it. SpawnType then turns the cursor into a unit at a given position. Most cursor
 * values map to a unit kind passed to CMissionScene.CreateUnit together with the cursor itself,
 * and two values build CUnitYoubun objects directly. Nothing is spawned until mbSpawnEnabled is
 * set.
 */
using System;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public static class CDebugSekai
    {
        /// <summary>
        /// Count of spawnable types; GetTypeName labels indices 0 through 62 and SpawnType has a
        /// branch for each, so this value is one past the last valid cursor.
        /// </summary>
        public const int NUM_TYPES = 63;

        /// <summary>
        /// Master debug switch; like the other flags here it starts off and is public static, so
        /// any code can toggle it without an instance.
        /// </summary>
        static public bool mbDebugEnabled = false;
        static public bool mbDebug_ProfilingSingleThreadEnabled = false;
        static public bool mbDebug_MeasureUpdateEnabled = false;
        static public bool mbDebug_MeasureRenderEnabled = false;

        static public bool mbDebug_ShowMemUsage = false;
        static public bool mbDebug_FileLoadText = false;
        static public bool mbDebug_SmartTextureLoadText = false;
        static public bool mbDebug_LoadAllEnemyTextures = false;

        static public bool mbDebug_ShowInputText = false;
        static public bool mbDebug_DisableMissionEnd = false;
        static public bool mbDebug_DisableEnemySpawns = false;
        static public bool mbDebug_EnableUnitBreakdown = false;
        /// <summary>
        /// Spawn cursor, kept within 0 to NUM_TYPES - 1 by the two cycle methods; assigning it
        /// directly skips that wrap, and a value outside the range gives an empty label and makes
        /// SpawnType do nothing.
        /// </summary>
        static public int miSpawnTypeIdx = 0;
        /// <summary>
        /// Checked first in SpawnType; while false, a spawn request returns before anything is
        /// created.
        /// </summary>
        static public bool mbSpawnEnabled = false;
        static public bool mbUnlockAll = false;

        static public bool mbDebug_VerboseUpdate = false;
        static public bool mbDebug_VerboseRender = false;
        static public bool mbDebug_VerboseInput = false;
        static public bool mbDebug_SuperVerboseRender = false;
        static public bool mbDebug_SuperVerboseUpdate = false;

        static public int miControllerWaitCount = 0;

        static public bool mbUseCornerPiP = false;


        static public bool mbDebug_PauseSingleStep = false;

        static public int miMissionRenderFrameCount = 0;

        static public bool mbDebug_SpecialProcessing = false;


        static public bool mbDebug_EditorEnabled = false;

        static public bool mbDebug_ShowUnitCount = false;
        static public int miDebug_ShowUnitCount_Time = 0;

        static public int miDebug_SingleThreadFrameCount = 0;
        static public long miDebug_SingleThreadTickCount = 0;

        static public bool mbDebug_SkipSplash = false;

        /// <summary>
        /// Prints one console line such as "Units: 40 [...]" with a bar of roughly 30 characters: A
        /// for friends, E for effects and O for everything else, all counted through CUtil.
        /// </summary>
        static public void UnitListOutput()
        {
            // When CUtil.mpTekiListRef is null the method returns before counting or printing
            // anything.
            if (CUtil.mpTekiListRef == null)
            {
                return;
            }

            int totalUnits = CUtil.GetAllCount();
            int effectCount = CUtil.GetEffectCount();
            int friendCount = CUtil.GetFriendCount();
            // Other is whatever is left after friends and effects, so the three parts sum to the
            // total.
            int otherCount = totalUnits - (friendCount + effectCount);

            // The counts are cast to float so the ratios are fractions and are not truncated to
            // zero by integer division.
            float fRatioFriend = (float)friendCount / (float)(totalUnits);
            float fRatioEffect = (float)effectCount / (float)(totalUnits);
            float fRatioOther = (float)otherCount / (float)(totalUnits);

            // Each ratio is scaled to a 30-character bar, and the loops below run while i <
            // length, so a fractional length rounds up: with 40 units, 10 friends and 20 effects
            // the lengths are 7.5, 15 and 7.5, giving 8 A, 15 E and 8 O, a bar of 31.
            float fLengthFriend = fRatioFriend * 30;
            float fLengthEffect = fRatioEffect * 30;
            float fLengthOther = fRatioOther * 30;

            string outstr = "Units: " + totalUnits.ToString() + " [";

            for (int i = 0; i < fLengthFriend; i++)
            {
                outstr += "A";
            }
            for (int i = 0; i < fLengthEffect; i++)
            {
                outstr += "E";
            }
            for (int i = 0; i < fLengthOther; i++)
            {
                outstr += "O";
            }

            outstr += "]";

            // The result goes to the console only; nothing is stored or returned.
            Console.WriteLine(outstr);
        }

        /// <summary>
        /// Maps a spawn cursor value to its display label through a fixed chain of comparisons; the
        /// cycle methods print this label after each step.
        /// </summary>
        public static string GetTypeName(int typeIdx)
        {
            string returnStr = "";

            // The order of this chain fixes the numbering SpawnType relies on, so inserting a
            // label in the middle shifts every later index and must be matched in SpawnType and
            // NUM_TYPES.
            if (typeIdx == 0)
            {
                returnStr = "TEN";
            }
            else if (typeIdx == 1)
            {
                returnStr = "BOBUTEN";
            }
            else if (typeIdx == 2)
            {
                returnStr = "METARUTEN";
            }
            else if (typeIdx == 3)
            {
                returnStr = "GOORUTEN";
            }
            else if (typeIdx == 4)
            {
                returnStr = "SEKIME";
            }
            else if (typeIdx == 5)
            {
                returnStr = "AKASEKIME";
            }
            else if (typeIdx == 6)
            {
                returnStr = "TAMATUKURI";
            }
            else if (typeIdx == 7)
            {
                returnStr = "SHAKUTAMATUKURI";
            }
            else if (typeIdx == 8)
            {
                returnStr = "AOTAMATUKURI";
            }
            else if (typeIdx == 9)
            {
                returnStr = "TAMATAMATUKURI";
            }
            else if (typeIdx == 10)
            {
                returnStr = "SAATIIN";
            }
            else if (typeIdx == 11)
            {
                returnStr = "ASSAATIIN";
            }
            else if (typeIdx == 12)
            {
                returnStr = "YONSATIIN";
            }
            else if (typeIdx == 13)
            {
                returnStr = "TUUSAATIIN";
            }
            else if (typeIdx == 14)
            {
                returnStr = "ZUSI";
            }
            else if (typeIdx == 15)
            {
                returnStr = "ZUSIKINGU";
            }
            else if (typeIdx == 16)
            {
                returnStr = "MINIZUSI";
            }
            else if (typeIdx == 17)
            {
                returnStr = "ZUZUSI";
            }
            else if (typeIdx == 18)
            {
                returnStr = "TUNOZUSI";
            }
            else if (typeIdx == 19)
            {
                returnStr = "MAZAAZUSI";
            }
            else if (typeIdx == 20)
            {
                returnStr = "NEBUSOKUZUSI";
            }
            else if (typeIdx == 21)
            {
                returnStr = "ZUSIN";
            }
            else if (typeIdx == 22)
            {
                returnStr = "GAMOU";
            }
            else if (typeIdx == 23)
            {
                returnStr = "GAGAMOU";
            }
            else if (typeIdx == 24)
            {
                returnStr = "SUUPAAGAMOU";
            }
            else if (typeIdx == 25)
            {
                returnStr = "GORONEGAMOU";
            }
            else if (typeIdx == 26)
            {
                returnStr = "HANAKINGAMOU";
            }
            else if (typeIdx == 27)
            {
                returnStr = "BUSIGAMOU";
            }
            else if (typeIdx == 28)
            {
                returnStr = "TUKIGAMOU";
            }
            else if (typeIdx == 29)
            {
                returnStr = "RITORUGAMOU";
            }
            else if (typeIdx == 30)
            {
                returnStr = "HANA";
            }
            else if (typeIdx == 31)
            {
                returnStr = "HANAJI";
            }
            else if (typeIdx == 32)
            {
                returnStr = "HANAWA";
            }
            else if (typeIdx == 33)
            {
                returnStr = "HANAMASA";
            }
            else if (typeIdx == 34)
            {
                returnStr = "NAWATE";
            }
            else if (typeIdx == 35)
            {
                returnStr = "BURUNAWATE";
            }
            else if (typeIdx == 36)
            {
                returnStr = "NAWATEN";
            }
            else if (typeIdx == 37)
            {
                returnStr = "NAWANAWATE";
            }
            else if (typeIdx == 38)
            {
                returnStr = "KONOHANA";
            }
            else if (typeIdx == 39)
            {
                returnStr = "ANOKONOHANA";
            }
            else if (typeIdx == 40)
            {
                returnStr = "SONOKONOHANA";
            }
            else if (typeIdx == 41)
            {
                returnStr = "DONOKONOHANA";
            }
            else if (typeIdx == 42)
            {
                returnStr = "N.G.K.";
            }
            else if (typeIdx == 43)
            {
                returnStr = "N.G.K.MODOKI";
            }
            else if (typeIdx == 44)
            {
                returnStr = "N.G.K.2";
            }
            else if (typeIdx == 45)
            {
                returnStr = "HAYAGARE N.G.K.";
            }
            else if (typeIdx == 46)
            {
                returnStr = "KOBOREGUCHI";
            }
            else if (typeIdx == 47)
            {
                returnStr = "MAGUMAKOBOREGUCHI";
            }
            else if (typeIdx == 48)
            {
                returnStr = "MOMOMOKOBOREGUCHI";
            }
            else if (typeIdx == 49)
            {
                returnStr = "NUMAKOBOREGUCHI";
            }
            else if (typeIdx == 50)
            {
                returnStr = "YOUBUN S";
            }
            else if (typeIdx == 51)
            {
                returnStr = "YOUBUN N";
            }
            else if (typeIdx == 52)
            {
                returnStr = "SUMI";
            }
            else if (typeIdx == 53)
            {
                returnStr = "SUMIYOSHI";
            }
            else if (typeIdx == 54)
            {
                returnStr = "SUMINOE";
            }
            else if (typeIdx == 55)
            {
                returnStr = "MARUBIRU";
            }
            else if (typeIdx == 56)
            {
                returnStr = "TUTENKAKU";
            }
            else if (typeIdx == 57)
            {
                returnStr = "DAINICHI";
            }
            else if (typeIdx == 58)
            {
                returnStr = "GURANSYATO";
            }
            else if (typeIdx == 59)
            {
                returnStr = "NAKAMOZU";
            }
            else if (typeIdx == 60)
            {
                returnStr = "SUITA";
            }
            else if (typeIdx == 61)
            {
                returnStr = "TANIYON";
            }
            else if (typeIdx == 62)
            {
                returnStr = "TONDABAYASHI";
            }
            else
            {
                // An index below 0 or above 62 falls through to an empty label rather than
                // throwing.
                returnStr = "";
            }

            return returnStr;
        }

        /// <summary>
        /// Advances the cursor by one and wraps from 62 back to 0, then prints the new index and
        /// its label; for example, 62 becomes 0 and the line reads "New Type #: 0 Type Name: TEN".
        /// </summary>
        public static void CycleTypeUp()
        {
            miSpawnTypeIdx++;
            if (miSpawnTypeIdx >= NUM_TYPES)
            {
                miSpawnTypeIdx = 0;
            }

            string newTypeName = GetTypeName(miSpawnTypeIdx);

            Console.WriteLine("New Type #: " + miSpawnTypeIdx + " Type Name: " + newTypeName);
        }

        /// <summary>
        /// Steps the cursor back by one and wraps from 0 to 62, the same last index as NUM_TYPES -
        /// 1; the wrap target is a literal, so it and NUM_TYPES must stay in step for both
        /// directions to cover the same range.
        /// </summary>
        public static void CycleTypeDown()
        {
            miSpawnTypeIdx--;
            if (miSpawnTypeIdx < 0)
            {
                miSpawnTypeIdx = 62;
            }

            string newTypeName = GetTypeName(miSpawnTypeIdx);

            Console.WriteLine("New Type #: " + miSpawnTypeIdx + " Type Name: " + newTypeName);
        }

        /// <summary>
        /// Builds a unit of the given kind through CMissionScene.CreateUnit, passing the current
        /// cursor as the type index. It files the result in CUtil.mpKindListLookup under the kind
        /// the new unit reports in miUnitKind, not under the unitKind argument.
        /// </summary>
        public static void SpawnCreature(int unitKind, float posx, float posy)
        {
            // The -1 is overwritten at once, so the type index sent to CreateUnit is always the
            // cursor.
            int typeIndex = -1;
            typeIndex = miSpawnTypeIdx;

            CUnitBase pUnit = CMissionScene.CreateUnit(unitKind, typeIndex, posx, posy);
            CUtil.mpKindListLookup[pUnit.miUnitKind].Add(pUnit);
        }

        /// <summary>
        /// Adds CUnitYoubun units built with true as the first constructor argument to
        /// CUtil.mpYoubunListRef, bypassing CreateUnit and the kind lookup; with amount fixed at 1
        /// the unit lands exactly at the given position.
        /// </summary>
        public static void SpawnYoubunN(float fposx, float fposy)
        {
            int amount = 1;
            for (int i = 0; i < amount; i++)
            {
                float posx;
                float posy;
                if (amount == 1)
                {
                    posx = fposx;
                    posy = fposy;
                }
                else
                {
                    // Scatter path, reached only when amount is above 1: each axis is offset by
                    // (CUtil.Rand % 20) - 10 so several units do not stack on one point.
                    posx = fposx + (((CUtil.Rand) % 20) - 10);
                    posy = fposy + (((CUtil.Rand) % 20) - 10);
                }

                CUnitYoubun pUnit = new CUnitYoubun(true, posx, posy);
                CUtil.mpYoubunListRef.Add(pUnit);
            }
        }

        /// <summary>
        /// Same as SpawnYoubunN except that the CUnitYoubun constructor receives false; that
        /// argument is the only difference between cursor values 50 and 51.
        /// </summary>
        public static void SpawnYoubunS(float fposx, float fposy)
        {
            int amount = 1;
            for (int i = 0; i < amount; i++)
            {
                float posx;
                float posy;
                if (amount == 1)
                {
                    posx = fposx;
                    posy = fposy;
                }
                else
                {
                    posx = fposx + (((CUtil.Rand) % 20) - 10);
                    posy = fposy + (((CUtil.Rand) % 20) - 10);
                }

                CUnitYoubun pUnit = new CUnitYoubun(false, posx, posy);
                CUtil.mpYoubunListRef.Add(pUnit);
            }
        }

        /// <summary>
        /// Turns the cursor into a spawn at the given point. Bands of cursor values share one unit
        /// kind, and CreateUnit receives the cursor to tell them apart: cursor 16 falls in the 14
        /// to 21 band, so SpawnCreature(33, ...) runs with type index 16. Values 52 to 62 each have
        /// a kind of their own, and 50 and 51 go to the CUnitYoubun helpers.
        /// </summary>
        public static void SpawnType(float posx, float posy)
        {
            if (mbSpawnEnabled == false)
            {
                return;
            }

            // The branches are checked in order and do not overlap; a cursor outside 0 to 62
            // matches none of them, so the call returns without spawning.
            if (miSpawnTypeIdx == 0 || miSpawnTypeIdx == 1 || miSpawnTypeIdx == 2 || miSpawnTypeIdx == 3)
            {
                SpawnCreature(30, posx, posy);
            }
            else if (miSpawnTypeIdx == 4 || miSpawnTypeIdx == 5)
            {
                SpawnCreature(35, posx, posy);
            }
            else if (miSpawnTypeIdx == 6 || miSpawnTypeIdx == 7 || miSpawnTypeIdx == 8 || miSpawnTypeIdx == 9)
            {
                SpawnCreature(31, posx, posy);
            }
            else if (miSpawnTypeIdx == 10 || miSpawnTypeIdx == 11 || miSpawnTypeIdx == 12 || miSpawnTypeIdx == 13)
            {
                SpawnCreature(32, posx, posy);
            }
            else if (miSpawnTypeIdx == 14 || miSpawnTypeIdx == 15 || miSpawnTypeIdx == 16 || miSpawnTypeIdx == 17 || miSpawnTypeIdx == 18 || miSpawnTypeIdx == 19 || miSpawnTypeIdx == 20 || miSpawnTypeIdx == 21)
            {
                SpawnCreature(33, posx, posy);
            }
            else if (miSpawnTypeIdx == 22 || miSpawnTypeIdx == 23 || miSpawnTypeIdx == 24 || miSpawnTypeIdx == 25 || miSpawnTypeIdx == 26 || miSpawnTypeIdx == 27 || miSpawnTypeIdx == 28 || miSpawnTypeIdx == 29)
            {
                SpawnCreature(34, posx, posy);
            }
            else if (miSpawnTypeIdx == 30 || miSpawnTypeIdx == 31 || miSpawnTypeIdx == 32 || miSpawnTypeIdx == 33)
            {
                SpawnCreature(40, posx, posy);
            }
            else if (miSpawnTypeIdx == 34 || miSpawnTypeIdx == 35 || miSpawnTypeIdx == 36 || miSpawnTypeIdx == 37)
            {
                SpawnCreature(41, posx, posy);
            }
            else if (miSpawnTypeIdx == 38 || miSpawnTypeIdx == 39 || miSpawnTypeIdx == 40 || miSpawnTypeIdx == 41)
            {
                SpawnCreature(42, posx, posy);
            }
            else if (miSpawnTypeIdx == 42 || miSpawnTypeIdx == 43 || miSpawnTypeIdx == 44 || miSpawnTypeIdx == 45)
            {
                SpawnCreature(43, posx, posy);
            }
            else if (miSpawnTypeIdx == 46 || miSpawnTypeIdx == 47 || miSpawnTypeIdx == 48 || miSpawnTypeIdx == 49)
            {
                SpawnCreature(44, posx, posy);
            }
            else if (miSpawnTypeIdx == 50)
            {
                // Cursor 50 is labelled YOUBUN S and 51 YOUBUN N in GetTypeName, and each is
                // routed to the helper whose name ends in the same letter.
                SpawnYoubunS(posx, posy);
            }
            else if (miSpawnTypeIdx == 51)
            {
                SpawnYoubunN(posx, posy);
            }
            else if (miSpawnTypeIdx == 52)
            {
                SpawnCreature(100, posx, posy);
            }
            else if (miSpawnTypeIdx == 53)
            {
                SpawnCreature(101, posx, posy);
            }
            else if (miSpawnTypeIdx == 54)
            {
                SpawnCreature(102, posx, posy);
            }
            else if (miSpawnTypeIdx == 55)
            {
                SpawnCreature(116, posx, posy);
            }
            else if (miSpawnTypeIdx == 56)
            {
                SpawnCreature(114, posx, posy);
            }
            else if (miSpawnTypeIdx == 57)
            {
                SpawnCreature(110, posx, posy);
            }
            else if (miSpawnTypeIdx == 58)
            {
                SpawnCreature(115, posx, posy);
            }
            else if (miSpawnTypeIdx == 59)
            {
                SpawnCreature(111, posx, posy);
            }
            else if (miSpawnTypeIdx == 60)
            {
                SpawnCreature(103, posx, posy);
            }
            else if (miSpawnTypeIdx == 61)
            {
                SpawnCreature(112, posx, posy);
            }
            else if (miSpawnTypeIdx == 62)
            {
                SpawnCreature(113, posx, posy);
            }
        }
    }
}
