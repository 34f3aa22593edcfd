/*
 * Maps stage numbers to parameterless boolean checks that decide whether a mission has failed or
 * been cleared. The constructor fills one dictionary of fail checks and one of clear checks with
 * delegates bound to this instance's private methods. Callers fetch a check by stage number
 * through GetFailDelegate or GetClearDelegate and invoke it. Each check reads shared static state:
 * CUtil unit lists and friend count, the CMissionScene.miStageCount tick counter, and
 * CMissionEventManager zap counters. Time limits are products of 30, minutes and 60, compared with
 * a strict greater-than.
 */
using System.Collections.Generic;

namespace PSM_Dorrevex
{
  public class CMissionEnd
  {
    /// <summary>
    /// Keyed by stage number. Most stages share FailCheck_NoFriends, and stages 17, 39, 41, 44 and
    /// 50 have their own checks.
    /// </summary>
    public Dictionary< int, MissionFailCheck > mpDictMissionFail;
    /// <summary>
    /// Has the same keys as the fail dictionary: 1 to 50, 53, 54, 55 and 57.
    /// </summary>
    public Dictionary< int, MissionClearCheck > mpDictMissionClear;

    #region Fail Checks
    /// <summary>
    /// Using &lt;= rather than == also treats a negative friend count as failure.
    /// </summary>
    private bool FailCheck_NoFriends()
    {
      int friendCount = CUtil.GetFriendCount();

      if (friendCount <= 0)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Each side counts its list's units plus matching CountKindTwo entries in the Tamago list, so
    /// those entries keep a side alive. Failure needs one side at zero and more than 30 * 60 + 10 =
    /// 1810 ticks, so an empty side during the first 1810 ticks does not fail.
    /// </summary>
    private bool FailCheck_Mission17()
    {

      int amntOfIchiGo = CUtil.mpGamouListRef.mpUnits.Count + CUtil.mpTamagoListRef.CountKindTwo(34);
      int amntOfZusi   = CUtil.mpZusiListRef.mpUnits.Count + CUtil.mpTamagoListRef.CountKindTwo(33);

      if (amntOfIchiGo == 0 || amntOfZusi == 0)
      {
        if (CMissionScene.miStageCount > (30 * 60) + 10)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Fails on zero friends or past 30 * 20 * 60 = 36000 ticks; this limit has no +10 added.
    /// ClearCheck_Mission39 needs 500 friends before then.
    /// </summary>
    private bool FailCheck_Mission39()
    {
      int friendCount = CUtil.GetFriendCount();
      if (friendCount == 0 || CMissionScene.miStageCount > 30 * 20 * 60)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Same shape as Mission39 with an 18000-tick limit; ClearCheck_Mission41 clears as soon as one
    /// matching Konohana unit exists.
    /// </summary>
    private bool FailCheck_Mission41()
    {
      int friendCount = CUtil.GetFriendCount();
      if (friendCount == 0 || CMissionScene.miStageCount > 30 * 10 * 60) //30fs * 60s * 10 min
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Zero friends alone does not fail here. It fails only when fewer than 50 friends remain after
    /// 3600 ticks: 49 friends at tick 3601 fails, 49 at tick 3600 does not.
    /// </summary>
    private bool FailCheck_Mission44()
    {
      int friendCount = CUtil.GetFriendCount();
      if (friendCount < 50 && CMissionScene.miStageCount > 30 * 2 * 60)
      {
        return true;
      }

      return false;
    }
    /// <summary>
    /// Fails on zero friends or past 30 * 40 * 60 = 72000 ticks, the tick count at which
    /// ClearCheck_Mission50 stops mattering.
    /// </summary>
    private bool FailCheck_Mission50()
    {
      int friendCount = CUtil.GetFriendCount();
      if (friendCount == 0 || CMissionScene.miStageCount > 30 * 40 * 60)
      {
        return true;
      }

      return false;
    }

    #endregion

    #region Clear Checks
    /// <summary>
    /// Reads a counter held by CMissionEventManager rather than any unit list; clears once it
    /// reaches 3.
    /// </summary>
    private bool ClearCheck_Mission1()
    {
      if (CMissionEventManager.miHack_TenZapCount >= 3)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Same pattern as Mission1, using miHack_HanaZapCount and a threshold of 5.
    /// </summary>
    private bool ClearCheck_Mission2()
    {
      if (CMissionEventManager.miHack_HanaZapCount >= 5)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Missions 3 to 6 each clear when one list holds at least 5 units. Count is read on every
    /// call, so the result goes back to false if the list shrinks.
    /// </summary>
    private bool ClearCheck_Mission3()
    {
      int amnt = CUtil.mpKonohanaListRef.mpUnits.Count;

      if (amnt >= 5)
      {
        return true;
      }

      return false;
    }

    private bool ClearCheck_Mission4()
    {
      int amnt = CUtil.mpTamatukuriListRef.mpUnits.Count;

      if (amnt >= 5)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission5()
    {
      int amnt = CUtil.mpThirteenListRef.mpUnits.Count;

      if (amnt >= 5)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission6()
    {
      int amnt = CUtil.mpNawateListRef.mpUnits.Count;

      if (amnt >= 5)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Needs no CountKindOne(100) units and more than 30 * 10 * 60 + 10 = 18010 ticks on the same
    /// call. Removing them early still waits until tick 18011.
    /// </summary>
    private bool ClearCheck_Mission7()
    {
      int amntOfShadowManG = CUtil.mpTekiListRef.CountKindOne(100);

      if (
           amntOfShadowManG == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Missions 8 to 11 follow the Mission3 pattern with a threshold of 3.
    /// </summary>
    private bool ClearCheck_Mission8()
    {
      int amnt = CUtil.mpNGKListRef.mpUnits.Count;

      if (amnt >= 3)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission9()
    {
      int amnt = CUtil.mpGamouListRef.mpUnits.Count;

      if (amnt >= 3)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission10()
    {
      int amnt = CUtil.mpZusiListRef.mpUnits.Count;

      if (amnt >= 3)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission11()
    {
      int amnt = CUtil.mpKoboreguchiListRef.mpUnits.Count;

      if (amnt >= 3)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Same condition as ClearCheck_Mission7: kind 100 gone and more than 18010 ticks.
    /// </summary>
    private bool ClearCheck_Mission12()
    {
      int amntOfShadowManG = CUtil.mpTekiListRef.CountKindOne(100);

      if (
           amntOfShadowManG == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 102 gone and more than 18010 ticks.
    /// </summary>
    private bool ClearCheck_Mission13()
    {
      int amntOfShadowManBat = CUtil.mpTekiListRef.CountKindOne(102);

      if (
           amntOfShadowManBat == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 101 gone and more than 18010 ticks.
    /// </summary>
    private bool ClearCheck_Mission14()
    {
      int amntOfShadowManManG = CUtil.mpTekiListRef.CountKindOne(101);

      if (
           amntOfShadowManManG == 0 
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10 
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 110 gone and more than 18010 ticks.
    /// </summary>
    private bool ClearCheck_Mission15()
    {
      int amntOfShadowManYokozawa = CUtil.mpTekiListRef.CountKindOne(110);

      if (
           amntOfShadowManYokozawa == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 111 gone and more than 18010 ticks.
    /// </summary>
    private bool ClearCheck_Mission16()
    {
      int amntOfPinkner = CUtil.mpTekiListRef.CountKindOne(111);

      if (
           amntOfPinkner == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Needs at least one unit in both the Gamou and Zusi lists after 36010 ticks. Unlike
    /// FailCheck_Mission17 it ignores Tamago counts, so units counted only there prevent failure
    /// but do not help clear.
    /// </summary>
    private bool ClearCheck_Mission17()
    {

      int amntOfIchiGo = CUtil.mpGamouListRef.mpUnits.Count;
      int amntOfZusi   = CUtil.mpZusiListRef.mpUnits.Count;

      if (
           amntOfIchiGo >= 1
           && amntOfZusi >= 1
           && CMissionScene.miStageCount > (30 * 20 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 112 gone and more than 30 * 14 * 60 + 10 = 25210 ticks.
    /// </summary>
    private bool ClearCheck_Mission18()
    {
      int amntOfRakunan = CUtil.mpTekiListRef.CountKindOne(112);

      if (
           amntOfRakunan == 0
           && CMissionScene.miStageCount > (30 * 14 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kind 113 gone and more than 36010 ticks.
    /// </summary>
    private bool ClearCheck_Mission19()
    {
      int amntOfKabashima = CUtil.mpTekiListRef.CountKindOne(113);

      if (
           amntOfKabashima == 0
           && CMissionScene.miStageCount > (30 * 20 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Missions 20 and 21 need 10 units in one list, with no time condition.
    /// </summary>
    private bool ClearCheck_Mission20()
    {
      int amnt = CUtil.mpHanaListRef.mpUnits.Count;

      if (amnt >= 10)
      {
        return true;
      }
      return false;
    }

    private bool ClearCheck_Mission21()
    {
      int amnt = CUtil.mpTenListRef.mpUnits.Count;

      if (amnt >= 10)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Counts every unit in the Teki list rather than one kind, so any remaining member blocks
    /// clearing; the limit is 30 * 18 * 60 + 10 = 32410.
    /// </summary>
    private bool ClearCheck_Mission22()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 18 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All ten friendly lists must be non-empty at once, after 1810 ticks. Because &amp;&amp;
    /// short-circuits, the first empty list ends the test.
    /// </summary>
    private bool ClearCheck_Mission23()
    {

      if (
           CUtil.mpTenListRef.mpUnits.Count > 0
           && CUtil.mpTamatukuriListRef.mpUnits.Count > 0
           && CUtil.mpThirteenListRef.mpUnits.Count > 0
           && CUtil.mpZusiListRef.mpUnits.Count > 0
           && CUtil.mpGamouListRef.mpUnits.Count > 0
           && CUtil.mpHanaListRef.mpUnits.Count > 0
           && CUtil.mpNawateListRef.mpUnits.Count > 0
           && CUtil.mpKonohanaListRef.mpUnits.Count > 0
           && CUtil.mpNGKListRef.mpUnits.Count > 0
           && CUtil.mpKoboreguchiListRef.mpUnits.Count > 0
           && CMissionScene.miStageCount > (30 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Both kinds 100 and 110 must be gone, after 30 * 16 * 60 + 10 = 28810 ticks.
    /// </summary>
    private bool ClearCheck_Mission24()
    {
      int amntOfShadowManG = CUtil.mpTekiListRef.CountKindOne(100);
      int amntOfKabashima = CUtil.mpTekiListRef.CountKindOne(110);

      if (
           amntOfShadowManG == 0
           && amntOfKabashima == 0
           && CMissionScene.miStageCount > (30 * 16 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kinds 110 and 111 gone and more than 21610 ticks.
    /// </summary>
    private bool ClearCheck_Mission25()
    {
      int amntOfKabashima = CUtil.mpTekiListRef.CountKindOne(110);
      int amntOfPinkner = CUtil.mpTekiListRef.CountKindOne(111);

      if (
           amntOfKabashima == 0
           && amntOfPinkner == 0
           && CMissionScene.miStageCount > (30 * 12 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Kinds 111 and 112 gone and more than 25210 ticks.
    /// </summary>
    private bool ClearCheck_Mission26()
    {
      int amntOfPinkner = CUtil.mpTekiListRef.CountKindOne(111);
      int amntOfRakunan = CUtil.mpTekiListRef.CountKindOne(112);

      if (
           amntOfPinkner == 0
           && amntOfRakunan == 0
           && CMissionScene.miStageCount > (30 * 14 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Needs 300 Ten units; the product 10 * 30 is just that count.
    /// </summary>
    private bool ClearCheck_Mission27()
    {
      int amnt = CUtil.mpTenListRef.mpUnits.Count;

      if (amnt >= (10 * 30))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Clears at 200 friends, using the same GetFriendCount total the fail checks read.
    /// </summary>
    private bool ClearCheck_Mission28()
    {
      int amnt = CUtil.GetFriendCount();

      if (amnt >= (2 * 100))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Kind 103 gone and more than 30 * 2 * 60 + 10 = 3610 ticks.
    /// </summary>
    private bool ClearCheck_Mission29()
    {
      int amntOfNGK = CUtil.mpTekiListRef.CountKindOne(103);

      if (
           amntOfNGK == 0
           && CMissionScene.miStageCount > (30 * 2 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Needs 20 Gamou units, with no time condition.
    /// </summary>
    private bool ClearCheck_Mission30()
    {
      int amnt = CUtil.mpGamouListRef.mpUnits.Count;

      if (amnt >= (2 * 10))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// The Hana and Ten lists must each hold at least 20 units.
    /// </summary>
    private bool ClearCheck_Mission31()
    {
      int amntOfHanaAndTen = CUtil.mpHanaListRef.mpUnits.Count;
      int amntOfTen = CUtil.mpTenListRef.mpUnits.Count;

      if (amntOfHanaAndTen >= 2*10 && amntOfTen >= 2*10)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 30 * 13 * 60 + 10 = 23410 ticks.
    /// </summary>
    private bool ClearCheck_Mission32()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 13 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Gamou and NGK lists each need 10 units.
    /// </summary>
    private bool ClearCheck_Mission33()
    {
      int amnt = CUtil.mpGamouListRef.mpUnits.Count;
      int amntOfNGK = CUtil.mpNGKListRef.mpUnits.Count;

      if (amnt >= 10 && amntOfNGK >= 10)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Without parentheses, precedence still gives (30 * 6 * 60) + 10 = 10810.
    /// </summary>
    private bool ClearCheck_Mission34()
    {
      int amntOfKabashima = CUtil.mpTekiListRef.CountKindOne(110);

      if (
           amntOfKabashima == 0
           && CMissionScene.miStageCount > 30 * 6 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 30 * 8 * 60 + 10 = 14410 ticks.
    /// </summary>
    private bool ClearCheck_Mission35()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 8 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 21610 ticks.
    /// </summary>
    private bool ClearCheck_Mission36()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 12 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 25210 ticks.
    /// </summary>
    private bool ClearCheck_Mission37()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 14 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 28810 ticks.
    /// </summary>
    private bool ClearCheck_Mission38()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 16 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Clears at 500 friends, racing FailCheck_Mission39's 36000-tick limit.
    /// </summary>
    private bool ClearCheck_Mission39()
    {
      int amnt = CUtil.GetFriendCount();

      if (amnt >= 5 * 100)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 25210 ticks.
    /// </summary>
    private bool ClearCheck_Mission40()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 14 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Counts Konohana units whose miUnitID is 39; one match clears. An empty list leaves amnt at 0
    /// and returns false.
    /// </summary>
    private bool ClearCheck_Mission41()
    {
      int amnt = 0;
      foreach (CUnitBase currUnit in CUtil.mpKonohanaListRef.mpUnits)
      {
        if (currUnit.miUnitID == 39)
        {
          amnt++;
        }
      }

      if (amnt >= 1)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Clears as soon as the Ten list holds any unit.
    /// </summary>
    private bool ClearCheck_Mission42()
    {
      int amnt = CUtil.mpTenListRef.mpUnits.Count;

      if (amnt >= 1)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 21610 ticks.
    /// </summary>
    private bool ClearCheck_Mission43()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > 30 * 12 * 60 + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 18010 ticks. FailCheck_Mission44 already starts testing
    /// the 50-friend minimum at 3600.
    /// </summary>
    private bool ClearCheck_Mission44()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 10 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Missions 45 to 47 each need all Teki units gone and more than 30 * 20 * 60 + 10 = 36010
    /// ticks.
    /// </summary>
    private bool ClearCheck_Mission45()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 20 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    private bool ClearCheck_Mission46()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 20 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    private bool ClearCheck_Mission47()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 20 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 21610 ticks.
    /// </summary>
    private bool ClearCheck_Mission48()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 12 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The longest limit here: 30 * 50 * 60 + 10 = 90010 ticks.
    /// </summary>
    private bool ClearCheck_Mission49()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 50 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Counts Tamatukuri units whose miUnitID is 8 and needs 30. FailCheck_Mission50 fails after
    /// 72000 ticks, so they must be reached before then.
    /// </summary>
    private bool ClearCheck_Mission50()
    {
      int amnt = 0;
      foreach (CUnitBase currUnit in CUtil.mpTamatukuriListRef.mpUnits)
      {
        if (currUnit.miUnitID == 8)
        {
          amnt++;
        }
      }

      if (amnt >= (30))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 30 * 40 * 60 + 10 = 72010 ticks.
    /// </summary>
    private bool ClearCheck_Mission53()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 40 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 30 * 30 * 60 + 10 = 54010 ticks.
    /// </summary>
    private bool ClearCheck_Mission54()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 30 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// All Teki units gone and more than 72010 ticks.
    /// </summary>
    private bool ClearCheck_Mission55()
    {
      int amntOfEvil = CUtil.mpTekiListRef.mpUnits.Count;

      if (
           amntOfEvil == 0
           && CMissionScene.miStageCount > (30 * 40 * 60) + 10
         )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false on every call, so stage 57 never reports cleared through this dictionary.
    /// </summary>
    private bool ClearCheck_Mission57()
    {

      return false;
    }
    #endregion

    /// <summary>
    /// Registers method-group delegates bound to this instance. Dictionary.Add throws on a
    /// duplicate key, so each stage number may appear only once per dictionary; stages 51, 52 and
    /// 56 get no entry in either.
    /// </summary>
    public CMissionEnd()
    {
      mpDictMissionFail = new Dictionary< int, MissionFailCheck >();
      mpDictMissionClear = new Dictionary< int, MissionClearCheck >();

      mpDictMissionFail.Add(1, FailCheck_NoFriends);
      mpDictMissionFail.Add(2, FailCheck_NoFriends);
      mpDictMissionFail.Add(3, FailCheck_NoFriends);
      mpDictMissionFail.Add(4, FailCheck_NoFriends);
      mpDictMissionFail.Add(5, FailCheck_NoFriends);
      mpDictMissionFail.Add(6, FailCheck_NoFriends);
      mpDictMissionFail.Add(7, FailCheck_NoFriends);
      mpDictMissionFail.Add(8, FailCheck_NoFriends);
      mpDictMissionFail.Add(9, FailCheck_NoFriends);
      mpDictMissionFail.Add(10, FailCheck_NoFriends);
      mpDictMissionFail.Add(11, FailCheck_NoFriends);
      mpDictMissionFail.Add(12, FailCheck_NoFriends);
      mpDictMissionFail.Add(13, FailCheck_NoFriends);
      mpDictMissionFail.Add(14, FailCheck_NoFriends);
      mpDictMissionFail.Add(15, FailCheck_NoFriends);
      mpDictMissionFail.Add(16, FailCheck_NoFriends);
      mpDictMissionFail.Add(17, FailCheck_Mission17);
      mpDictMissionFail.Add(18, FailCheck_NoFriends);
      mpDictMissionFail.Add(19, FailCheck_NoFriends);
      mpDictMissionFail.Add(20, FailCheck_NoFriends);
      mpDictMissionFail.Add(21, FailCheck_NoFriends);
      mpDictMissionFail.Add(22, FailCheck_NoFriends);
      mpDictMissionFail.Add(23, FailCheck_NoFriends);
      mpDictMissionFail.Add(24, FailCheck_NoFriends);
      mpDictMissionFail.Add(25, FailCheck_NoFriends);
      mpDictMissionFail.Add(26, FailCheck_NoFriends);
      mpDictMissionFail.Add(27, FailCheck_NoFriends);
      mpDictMissionFail.Add(28, FailCheck_NoFriends);
      mpDictMissionFail.Add(29, FailCheck_NoFriends);
      mpDictMissionFail.Add(30, FailCheck_NoFriends);
      mpDictMissionFail.Add(31, FailCheck_NoFriends);
      mpDictMissionFail.Add(32, FailCheck_NoFriends);
      mpDictMissionFail.Add(33, FailCheck_NoFriends);
      mpDictMissionFail.Add(34, FailCheck_NoFriends);
      mpDictMissionFail.Add(35, FailCheck_NoFriends);
      mpDictMissionFail.Add(36, FailCheck_NoFriends);
      mpDictMissionFail.Add(37, FailCheck_NoFriends);
      mpDictMissionFail.Add(38, FailCheck_NoFriends);
      mpDictMissionFail.Add(39, FailCheck_Mission39);
      mpDictMissionFail.Add(40, FailCheck_NoFriends);
      mpDictMissionFail.Add(41, FailCheck_Mission41);
      mpDictMissionFail.Add(42, FailCheck_NoFriends);
      mpDictMissionFail.Add(43, FailCheck_NoFriends);
      mpDictMissionFail.Add(44, FailCheck_Mission44);
      mpDictMissionFail.Add(45, FailCheck_NoFriends);
      mpDictMissionFail.Add(46, FailCheck_NoFriends);
      mpDictMissionFail.Add(47, FailCheck_NoFriends);
      mpDictMissionFail.Add(48, FailCheck_NoFriends);
      mpDictMissionFail.Add(49, FailCheck_NoFriends);
      mpDictMissionFail.Add(50, FailCheck_Mission50);
      mpDictMissionFail.Add(53, FailCheck_NoFriends);
      mpDictMissionFail.Add(54, FailCheck_NoFriends);
      mpDictMissionFail.Add(55, FailCheck_NoFriends);
      mpDictMissionFail.Add(57, FailCheck_NoFriends);

      mpDictMissionClear.Add(1, ClearCheck_Mission1);
      mpDictMissionClear.Add(2, ClearCheck_Mission2);
      mpDictMissionClear.Add(3, ClearCheck_Mission3);
      mpDictMissionClear.Add(4, ClearCheck_Mission4);
      mpDictMissionClear.Add(5, ClearCheck_Mission5);
      mpDictMissionClear.Add(6, ClearCheck_Mission6);
      mpDictMissionClear.Add(7, ClearCheck_Mission7);
      mpDictMissionClear.Add(8, ClearCheck_Mission8);
      mpDictMissionClear.Add(9, ClearCheck_Mission9);
      mpDictMissionClear.Add(10, ClearCheck_Mission10);
      mpDictMissionClear.Add(11, ClearCheck_Mission11);
      mpDictMissionClear.Add(12, ClearCheck_Mission12);
      mpDictMissionClear.Add(13, ClearCheck_Mission13);
      mpDictMissionClear.Add(14, ClearCheck_Mission14);
      mpDictMissionClear.Add(15, ClearCheck_Mission15);
      mpDictMissionClear.Add(16, ClearCheck_Mission16);
      mpDictMissionClear.Add(17, ClearCheck_Mission17);
      mpDictMissionClear.Add(18, ClearCheck_Mission18);
      mpDictMissionClear.Add(19, ClearCheck_Mission19);
      mpDictMissionClear.Add(20, ClearCheck_Mission20);
      mpDictMissionClear.Add(21, ClearCheck_Mission21);
      mpDictMissionClear.Add(22, ClearCheck_Mission22);
      mpDictMissionClear.Add(23, ClearCheck_Mission23);
      mpDictMissionClear.Add(24, ClearCheck_Mission24);
      mpDictMissionClear.Add(25, ClearCheck_Mission25);
      mpDictMissionClear.Add(26, ClearCheck_Mission26);
      mpDictMissionClear.Add(27, ClearCheck_Mission27);
      mpDictMissionClear.Add(28, ClearCheck_Mission28);
      mpDictMissionClear.Add(29, ClearCheck_Mission29);
      mpDictMissionClear.Add(30, ClearCheck_Mission30);
      mpDictMissionClear.Add(31, ClearCheck_Mission31);
      mpDictMissionClear.Add(32, ClearCheck_Mission32);
      mpDictMissionClear.Add(33, ClearCheck_Mission33);
      mpDictMissionClear.Add(34, ClearCheck_Mission34);
      mpDictMissionClear.Add(35, ClearCheck_Mission35);
      mpDictMissionClear.Add(36, ClearCheck_Mission36);
      mpDictMissionClear.Add(37, ClearCheck_Mission37);
      mpDictMissionClear.Add(38, ClearCheck_Mission38);
      mpDictMissionClear.Add(39, ClearCheck_Mission39);
      mpDictMissionClear.Add(40, ClearCheck_Mission40);
      mpDictMissionClear.Add(41, ClearCheck_Mission41);
      mpDictMissionClear.Add(42, ClearCheck_Mission42);
      mpDictMissionClear.Add(43, ClearCheck_Mission43);
      mpDictMissionClear.Add(44, ClearCheck_Mission44);
      mpDictMissionClear.Add(45, ClearCheck_Mission45);
      mpDictMissionClear.Add(46, ClearCheck_Mission46);
      mpDictMissionClear.Add(47, ClearCheck_Mission47);
      mpDictMissionClear.Add(48, ClearCheck_Mission48);
      mpDictMissionClear.Add(49, ClearCheck_Mission49);
      mpDictMissionClear.Add(50, ClearCheck_Mission50);
      mpDictMissionClear.Add(53, ClearCheck_Mission53);
      mpDictMissionClear.Add(54, ClearCheck_Mission54);
      mpDictMissionClear.Add(55, ClearCheck_Mission55);
      mpDictMissionClear.Add(57, ClearCheck_Mission57);

    }

    /// <summary>
    /// Uses the indexer, so an unregistered stage number such as 51 throws KeyNotFoundException
    /// rather than returning null.
    /// </summary>
    public MissionClearCheck GetClearDelegate( int stageNum )
    {
      return mpDictMissionClear[ stageNum ];
    }

    /// <summary>
    /// Same lookup rule as GetClearDelegate, against the fail dictionary.
    /// </summary>
    public MissionFailCheck GetFailDelegate(int stageNum)
    {
      return mpDictMissionFail[stageNum];
    }
  }
}
