/*
 * Game-wide constants and shared state: unit kind codes, base parameter rows, draw depths, scene
 * and scene-state IDs, a random source, references to the unit lists, and prebuilt quad corner
 * offsets. The static constructor fills the three offset arrays from their matching offset vectors
 * and creates the random source, kind lookup dictionary and arena rect. The list references are
 * never set here; they must be assigned before the count helpers run, since those read each list's
 * mpUnits. The remaining helpers convert Y to draw depth, pick interpolation-scaled random numbers
 * and letterbox a rect onto the screen.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;



namespace PSM_Dorrevex
{
	public static class CUtil
	{
        // ユニットの種類（CDefinesの値）
        public const int KIND_SEED = CDefines.TANE;
        public const int KIND_TAMAGO = CDefines.TAMAGO;
        public const int KIND_TEN = CDefines.TEN;
        public const int KIND_TAMATUKURI = CDefines.TAMATUKURI;
        public const int KIND_THIRTEEN = CDefines.THIRTEEN;
        public const int KIND_ZUSI = CDefines.ZUSI;
        public const int KIND_GAMOU = CDefines.GAMOU;
        public const int KIND_TEN_RED = CDefines.TEN_RED;
        public const int KIND_HANA = CDefines.HANA;
        public const int KIND_NAWATE = CDefines.NAWATE;
        public const int KIND_KONOHANA = CDefines.KONOHANA;
        public const int KIND_NGK = CDefines.NGK;
        public const int KIND_KOBOREGUCHI = CDefines.KOBOREGUCHI;
        public const int KIND_YOUBUN_KARE = CDefines.KARE;
        public const int KIND_SHITAI = CDefines.SHITAI;
        public const int KIND_EFFECT = CDefines.EFFE;
        public const int KIND_TAMA = CDefines.TAMA;
        public const int KIND_TEKI_SUMI = CDefines.SUMI;
        public const int KIND_TEKI_SUMIYOSHI = CDefines.SUMIYOSHI;
        public const int KIND_TEKI_SUMINOE = CDefines.SUMINOE;
        public const int KIND_TEKI_SUITA = CDefines.SUITA;
        public const int KIND_TEKI_DAINICHI = CDefines.DAINICHI;
        public const int KIND_TEKI_NAKAMOZU = CDefines.NAKAMOZU;
        public const int KIND_TEKI_TANIYON = CDefines.TANIYON;
        public const int KIND_TEKI_TONDABAYASHI = CDefines.TONDABAYASHI;
        public const int KIND_TEKI_TUTENKAKU = CDefines.TUTENKAKU;
        public const int KIND_TEKI_GURANSYATO = CDefines.GURANSYATO;
        public const int KIND_TEKI_MARUBIRU = CDefines.MARUBIRU;
        // CDefinesに無い種類（mpKindListLookupのキーと重ならない値）
        public const int KIND_EFFECT_TAMA = 122;
        public const int KIND_EFFECT_TAMAHIT = 123;
        public const int KIND_TAMA_RED = 124;
        public const int KIND_FIRE = 125;
        public const int KIND_SNOW = 126;
        public const int KIND_BIRDHIT = 127;
        /// <summary>
        /// These two sit below the 122-127 block, so a new value must avoid 118-119 and 122-127 as
        /// well as the CDefines codes.
        /// </summary>
        public const int KIND_TEKI_MISSION_BEGIN = 118;
        public const int KIND_TEKI_EARTHQUAKE = 119;

        // 種の基本のCharPara行
        public const int CHARAE_TEN = CharPara.SwampTurtle;
        public const int CHARAE_TEN_RED = CharPara.RedDesertTurtle;
        public const int CHARAE_TAMATUKURI = CharPara.BlockTurtle;
        public const int CHARAE_13 = CharPara.WhiteAnt;
        public const int CHARAE_ZUSI = CharPara.YakShark;
        public const int CHARAE_GAMOU = CharPara.LavaToad;
        public const int CHARAE_HANA = CharPara.PropellaFlower;
        public const int CHARAE_NAWATE = CharPara.SaltMountainGrass;
        public const int CHARAE_KONOHANA = CharPara.SaltMountainShrubForest;
        public const int CHARAE_NGK = CharPara.CactusFlower;
        public const int CHARAE_KOBOREGUCHI = CharPara.TailorplantFly;

        /// <summary>
        /// Members take their values from CDefines and CUnitEffect, so each casts to the same int
        /// as the matching constant (Kinds.ZUSI equals KIND_ZUSI); NONE is the only literal.
        /// </summary>
        public enum Kinds
        {
            ZUSI = CDefines.ZUSI,
            TAMAGO = CDefines.TAMAGO,
            EFFECT = CDefines.EFFE,
            GRASSEFFECT = (int)CUnitEffect.AnimStates.ANIM_KASU1,
            NONE = 1501,
            UNIT_SMALL = CDefines.HANA,
            CARE = CDefines.SHITAI
        }

        public enum UnitIDs
        {
            PUCHI2 = CDefines.KONOHANA,
            PUROPURO2 = CDefines.NAWATE,
            KEMUSHI = CDefines.KASU1
        }

        /// <summary>
        /// Math.PI / 2.0 is evaluated in double and narrowed to float at compile time.
        /// </summary>
        public const float PI_OVER_TWO = (float)(Math.PI / 2.0);
        public const float FOUR_OVER_TWOPI = 0.636942f;

        public const int miUnit_Num = 1500;/// 現在使われていないユニットの最大数（ManagedObjectでは最大値はない１）
        public const int miUnit_Num2 = 1300;/// パーティクル用に新たに確保するユニットの最大数

        /// <summary>
        /// Arena depths run from 0.8 for the background to 0.08 for the front HUD layer;
        /// YPosToZDepth keeps animals between 0.79 and 0.20, matching ANIMALS_BACK and
        /// ANIMALS_FRONT.
        /// </summary>
        public const float ZDEPTH_ARENA_BG = 0.8f;
        public const float ZDEPTH_ARENA_ANIMALS_BACK = 0.79f;
        public const float ZDEPTH_ARENA_ANIMALS_FRONT = 0.2f;
        public const float ZDEPTH_ARENA_PROJECTILES = 0.18f; // 飛翔体/Zsi用
        public const float ZDEPTH_ARENA_EFFECTS = 0.16f;  // 全画面エフェクト用
        public const float ZDEPTH_HUD_FADE = 0.14f;
        public const float ZDEPTH_HUD_BAR = 0.12f;
        public const float ZDEPTH_HUD_BUTTONS = 0.10f;
        public const float ZDEPTH_HUD_FRONT = 0.08f;

        /// <summary>
        /// Book values share the arena's scale; ZDEPTH_BOOK_BG equals ZDEPTH_ARENA_BG.
        /// </summary>
        public const float ZDEPTH_BOOK_BG = 0.8f;
        public const float ZDEPTH_BOOK_BTN_BG = 0.7f;
        public const float ZDEPTH_BOOK_BTN_OVERLAY = 0.6f;
        public const float ZDEPTH_BOOK_TEXT_BOX = 0.5f;
        public const float ZDEPTH_BOOK_BTN_BACK = 0.4f;


        /// <summary>
        /// Created once in the static constructor and shared by every caller of Rand.
        /// </summary>
        private static Random mpRandom;
        /// <summary>
        /// Next(32767) excludes its bound, so values run from 0 to 32766 and are never negative.
        /// </summary>
        public static int Rand
        {
            get
            {
                return mpRandom.Next(32767);
            }
        }

        // UnitListは参照を扱うようにしています
        public static CUnitList mpDrawListRef;
        public static CUnitList mpPiPDrawListRef;
        public static CUnitList mpSeedListRef;
        public static CUnitList mpTamagoListRef;
        public static CUnitList mpYoubunListRef;
        public static CUnitList mpEffectListRef;
		
        /// <summary>
        /// Nothing in this class assigns these fields, so they stay null until set elsewhere;
        /// GetAllCount and GetFriendCount throw NullReferenceException if any list they read is
        /// still null.
        /// </summary>
        public static CUnitList mpTekiListRef;
        public static CUnitList mpTamaListRef;
        public static CUnitList mpKareListRef;
        public static CUnitList mpHanaListRef;
        public static CUnitList mpKonohanaListRef;
        public static CUnitList mpNGKListRef;
        public static CUnitList mpKoboreguchiListRef;
        public static CUnitList mpNawateListRef;
        public static CUnitList mpShitaiListRef;
        public static CUnitList mpTenListRef;
        public static CUnitList mpTenRedListRef;
        public static CUnitList mpTamatukuriListRef;
        public static CUnitList mpZusiListRef;

        public static CUnitList mpThirteenListRef;
        public static CUnitList mpGamouListRef;

        /// <summary>
        /// Set by the static constructor to an 800x600 rectangle at the origin.
        /// </summary>
        public static Pyg_RectF mpArenaRect;
        public static CShadowMgr mpShadowMgrRef;

        /// <summary>
        /// These vectors shift the quad corners built in the static constructor; CTestGamou also
        /// passes mpv2HalfOffset straight to AddQuad.
        /// </summary>
        public static Vector2 mpv2Center = new Vector2(0.0f, 0.0f);
        public static Vector2 mpv2HalfOffset = new Vector2(0.0f, -0.25f);
        public static Vector2 mpv2BigOffset = new Vector2(0.0f, -0.375f);

        /// <summary>
        /// Each array is four rows of x, y, z, w, one row per corner of a unit square, with z 0 and
        /// w 1, shifted by the matching offset vector.
        /// </summary>
        public static float[] mrgf16_OffsetCenter;
        public static float[] mrgf16_OffsetHalf;
        public static float[] mrgf16_OffsetBig;

        /// <summary>
        /// Captured as the wall-clock time when the class is first initialized.
        /// </summary>
        public static DateTime mpCurTime;
        /// <summary>
        /// Read by RandInterp; smaller values widen its range.
        /// </summary>
        public static float mfInterp = 1.0f;

        public static Pyg_RectF mpCullingRect;

        /// <summary>
        /// Created empty in the static constructor and filled elsewhere, keyed by kind code.
        /// </summary>
        public static Dictionary<int, CUnitList> mpKindListLookup;

        public static bool bPlaySakamotoMusic = false;

        /// <summary>
        /// Static field initializers run before this body, so the mpv2 vectors read below already
        /// hold their values.
        /// </summary>
        static CUtil()
        {
            mrgf16_OffsetCenter = new float[16]{
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f};
            // Corners are written in the order (-0.5,-0.5), (0.5,-0.5), (0.5,0.5), (-0.5,0.5) plus
            // the offset; with mpv2Center at zero this is the plain centred square.
            mrgf16_OffsetCenter[0] = -0.5f + mpv2Center.X;
            mrgf16_OffsetCenter[1] = -0.5f + mpv2Center.Y;
            mrgf16_OffsetCenter[4] = 0.5f + mpv2Center.X;
            mrgf16_OffsetCenter[5] = -0.5f + mpv2Center.Y;
            mrgf16_OffsetCenter[8] = 0.5f + mpv2Center.X;
            mrgf16_OffsetCenter[9] = 0.5f + mpv2Center.Y;
            mrgf16_OffsetCenter[12] = -0.5f + mpv2Center.X;
            mrgf16_OffsetCenter[13] = 0.5f + mpv2Center.Y;
            //
            mrgf16_OffsetHalf = new float[16]{
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f};
            // With mpv2HalfOffset (0, -0.25) the Y values become -0.75 and 0.25, shifting the
            // square by -0.25 in Y.
            mrgf16_OffsetHalf[0] = -0.5f + mpv2HalfOffset.X;
            mrgf16_OffsetHalf[1] = -0.5f + mpv2HalfOffset.Y;
            mrgf16_OffsetHalf[4] = 0.5f + mpv2HalfOffset.X;
            mrgf16_OffsetHalf[5] = -0.5f + mpv2HalfOffset.Y;
            mrgf16_OffsetHalf[8] = 0.5f + mpv2HalfOffset.X;
            mrgf16_OffsetHalf[9] = 0.5f + mpv2HalfOffset.Y;
            mrgf16_OffsetHalf[12] = -0.5f + mpv2HalfOffset.X;
            mrgf16_OffsetHalf[13] = 0.5f + mpv2HalfOffset.Y;
            //
            mrgf16_OffsetBig = new float[16]{
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f,
					 0.0f,  0.0f,  0.0f,  1.0f};
            // mpv2BigOffset (0, -0.375) gives Y values of -0.875 and 0.125.
            mrgf16_OffsetBig[0] = -0.5f + mpv2BigOffset.X;
            mrgf16_OffsetBig[1] = -0.5f + mpv2BigOffset.Y;
            mrgf16_OffsetBig[4] = 0.5f + mpv2BigOffset.X;
            mrgf16_OffsetBig[5] = -0.5f + mpv2BigOffset.Y;
            mrgf16_OffsetBig[8] = 0.5f + mpv2BigOffset.X;
            mrgf16_OffsetBig[9] = 0.5f + mpv2BigOffset.Y;
            mrgf16_OffsetBig[12] = -0.5f + mpv2BigOffset.X;
            mrgf16_OffsetBig[13] = 0.5f + mpv2BigOffset.Y;
            

            // インスタンス化やっつけ...
            mpRandom = new Random();
            mpCurTime = DateTime.Now;
            mpKindListLookup = new Dictionary<int, CUnitList>();
            mpArenaRect = new Pyg_RectF(0.0f, 0.0f, 800.0f, 600.0f);
        }

        /// <summary>
        /// 0.8 - 0.21 = 0.59, so depths span 0.79 down to 0.20 over the clamped Y range.
        /// </summary>
        private static float mfArenaDepthRange = 0.8f - 0.21f; // 0.59
        /// <summary>
        /// Y 0 gives 0.79, Y 275 gives 0.79 - 0.59 * 0.5 = 0.495, and any Y of 550 or more gives
        /// 0.20. Only the top is clamped: Y -55 gives 0.849, beyond ANIMALS_BACK.
        /// </summary>
        public static float YPosToZDepth(float yPos)
        {
            float yClamp = Math.Min(550.0f, yPos);

            return ZDEPTH_ARENA_ANIMALS_BACK - mfArenaDepthRange * (yClamp / 550.0f);
        }

        /// <summary>
        /// Sums 19 lists; mpDrawListRef and mpPiPDrawListRef are left out.
        /// </summary>
        public static int GetAllCount()
        {
            int iCount = 0;

            iCount += mpSeedListRef.mpUnits.Count;
            iCount += mpTamagoListRef.mpUnits.Count;
            iCount += mpEffectListRef.mpUnits.Count;
            iCount += mpTekiListRef.mpUnits.Count;
            iCount += mpTamaListRef.mpUnits.Count;
            iCount += mpKareListRef.mpUnits.Count;
            iCount += mpShitaiListRef.mpUnits.Count;

            iCount += mpYoubunListRef.mpUnits.Count;
            iCount += mpHanaListRef.mpUnits.Count;
            iCount += mpKonohanaListRef.mpUnits.Count;
            iCount += mpNGKListRef.mpUnits.Count;
            iCount += mpKoboreguchiListRef.mpUnits.Count;
            iCount += mpNawateListRef.mpUnits.Count;
            iCount += mpTenListRef.mpUnits.Count;
            iCount += mpTenRedListRef.mpUnits.Count;
            iCount += mpTamatukuriListRef.mpUnits.Count;
            iCount += mpZusiListRef.mpUnits.Count;
            iCount += mpThirteenListRef.mpUnits.Count;
            iCount += mpGamouListRef.mpUnits.Count;

            return iCount;
        }

        public static int GetEffectCount()
        {
            int iCount = 0;
            iCount += mpEffectListRef.mpUnits.Count;
            return iCount;
        }

        /// <summary>
        /// Counts 13 of the lists read by GetAllCount, leaving out the effect, teki, tama, kare,
        /// shitai and youbun lists.
        /// </summary>
        public static int GetFriendCount()
        {
            int iCount = 0;

            iCount += mpSeedListRef.mpUnits.Count;
            iCount += mpTamagoListRef.mpUnits.Count;

            iCount += mpHanaListRef.mpUnits.Count;
            iCount += mpKonohanaListRef.mpUnits.Count;
            iCount += mpNGKListRef.mpUnits.Count;
            iCount += mpKoboreguchiListRef.mpUnits.Count;
            iCount += mpNawateListRef.mpUnits.Count;
            iCount += mpTenListRef.mpUnits.Count;
            iCount += mpTenRedListRef.mpUnits.Count;
            iCount += mpTamatukuriListRef.mpUnits.Count;
            iCount += mpZusiListRef.mpUnits.Count;
            iCount += mpThirteenListRef.mpUnits.Count;
            iCount += mpGamouListRef.mpUnits.Count;

            return iCount;
        }

        /// <summary>
        /// Maps index ranges to fixed codes: 0-3 to 30, 4-5 to 35, 6-9 to 31, 10-13 to 32, 14-21 to
        /// 33 and 22-29 to 34, then each block of four from 30 to 49 gives 40 through 44 in turn.
        /// Negative indices and anything above 49 give -1, so callers must check for it.
        /// </summary>
        public static int GetTypeAnimalTypeFromAnimalIndex(int idx)
        {
            if (idx == 0 || idx == 1 || idx == 2 || idx == 3)
            {
                return 30;
            }
            else if (idx == 4 || idx == 5)
            {
                return 35;
            }
            else if (idx == 6 || idx == 7 || idx == 8 || idx == 9)
            {
                return 31;
            }
            else if (idx == 10 || idx == 11 || idx == 12 || idx == 13)
            {
                return 32;
            }
            else if (idx == 14 || idx == 15 || idx == 16 || idx == 17 || idx == 18 || idx == 19 || idx == 20 || idx == 21)
            {
                return 33;
            }
            else if (idx == 22 || idx == 23 || idx == 24 || idx == 25 || idx == 26 || idx == 27 || idx == 28 || idx == 29)
            {
                return 34;
            }
            else if (idx == 30 || idx == 31 || idx == 32 || idx == 33)
            {
                return 40;
            }
            else if (idx == 34 || idx == 35 || idx == 36 || idx == 37)
            {
                return 41;
            }
            else if (idx == 38 || idx == 39 || idx == 40 || idx == 41)
            {
                return 42;
            }
            else if (idx == 42 || idx == 43 || idx == 44 || idx == 45)
            {
                return 43;
            }
            else if (idx == 46 || idx == 47 || idx == 48 || idx == 49)
            {
                return 44;
            }

            return -1;
        }

        /// <summary>
        /// iNum is floor(iDivisor / mfInterp) but at least 1, and the result is Rand % iNum, so it
        /// lies between 0 and iNum-1. With mfInterp 1 and iDivisor 4 it is 0-3, and with mfInterp
        /// 0.5 it is 0-7. While mfInterp is positive, a divisor of zero or below gives iNum 1 and
        /// always returns 0.
        /// </summary>
        public static int RandInterp(int iDivisor)
        {
            int iNum = (int)Math.Max(1, Math.Floor(1.0f / (mfInterp / iDivisor)));
            return CUtil.Rand % iNum;
        }

        // 固定座標テストの為暫定
        public static Pyg_RectF FitRectToScreen(Pyg_RectF pRect)
        {
            float fScreenWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float fScreenHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;
            float fScreenAspect = Pyg_Graphics.mpInstance.GContext.Screen.AspectRatio;
            float fNewWidth = 1.0f;
            float fNewHeight = 1.0f;
            float fNewX = 0.0f;
            float fNewY = 0.0f;
            float fViewAspect = pRect.AspectRatio;
            float fDecidedScale = 0.0f;

            if (fScreenAspect >= fViewAspect)
            {
                // 高さいっぱいに拡大
                fNewHeight = fScreenHeight;
                fDecidedScale = fNewHeight / pRect.Height;
                fNewWidth = pRect.Width * fDecidedScale;
                fNewX = fScreenWidth / 2.0f - fNewWidth / 2.0f;
            }
            else if (fViewAspect > fScreenAspect)
            {
                // 幅いっぱいに拡大
                fNewWidth = fScreenWidth;
                fDecidedScale = fNewWidth / pRect.Width;
                fNewHeight = pRect.Height * fDecidedScale;
                fNewY = fScreenHeight / 2.0f - fNewHeight / 2.0f;
            }

            // The filled axis keeps its offset of 0, so on that axis the rect spans the screen
            // from edge to edge.
            return new Pyg_RectF(fNewX, fNewY, new Vector2(fNewWidth, fNewHeight)); 
        }

        // シーンID（AllScenesの番号）：miNextScene / miPrevScene
        public const int TITLE = (int)AllScenes.SCENE_TITLE;
        public const int CHALLENGE = (int)AllScenes.SCENE_CHALLENGE;
        public const int MISSION = (int)AllScenes.SCENE_MISSION;
        public const int BOOK = (int)AllScenes.SCENE_BOOK;
        public const int ERROR = (int)AllScenes.SCENE_ERROR;
        public const int TEST = (int)AllScenes.SCENE_TEST;

        // シーン状態：miState
        public const int SCENE_WAIT = Pyg_Scene.STATE_START;
        public const int SCENE_LOADING = Pyg_Scene.STATE_LOADING;
        public const int SCENE_DOSTANDBY = Pyg_Scene.STATE_STANDBY;
        public const int SCENE_STANDBYFINISH = Pyg_Scene.STATE_FINISH;
	}
}
