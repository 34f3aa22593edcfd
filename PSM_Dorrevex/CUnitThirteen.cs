/*
 * Runs one kind of game unit (kind 32): its sprite animations are built once into static tables,
 * and its per-frame logic is a two-state hunger machine. LoadAnimations must run before any
 * instance is built, because the constructor reads pAnimTables and the shared eat and enemy lists
 * that it creates. Each frame, Update drains power and turns the unit into a corpse once power
 * goes negative. Otherwise it scans for friends, food and enemies, then wanders, attacks, chases,
 * bites or lays an egg, moves along its heading and picks the directional variant of its
 * animation. UpdateAnimation then advances that animation at a rate set by the per-state mode in
 * mirgAnimHacks.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    /// <summary>
    /// Every instance shares the static tables below, so per-unit state lives only in the CUnitBase
    /// fields set by the constructor and Update.
    /// </summary>
    public class CUnitThirteen : CUnitBase
    {
        /// <summary>
        /// Count of AnimStates names, set in LoadAnimations; it sizes both pAnimTables and
        /// mirgAnimHacks.
        /// </summary>
        public static int miNumAnimations;
        /// <summary>
        /// One animation per AnimStates value, indexed by the enum cast to int and shared by all
        /// units of this kind.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// Unit kinds this unit treats as food. Each instance's mpEatList points at this same list,
        /// so changing it affects every unit.
        /// </summary>
        public static List<int> mpSharedEatList;
        /// <summary>
        /// Unit kinds this unit treats as enemies, shared by reference with every instance in the
        /// same way as the eat list.
        /// </summary>
        public static List<int> mpSharedTekiList;
        /// <summary>
        /// Per-state advance mode, holding an AnimationTypes value cast to int, that
        /// UpdateAnimation reads to decide how fast the current animation moves.
        /// </summary>
        public static int[] mirgAnimHacks;
        
        //Enums here
        public enum AnimStates
        {
            /// <summary>
            /// The walk, attack and eat entries each come as four in the order UL, UR, DR, DL,
            /// because Update adds a direction index 0 to 3 to the UL value. Inserting or
            /// reordering members inside those runs would break that lookup.
            /// </summary>
            ANIM_WALK_UL = 0,
            ANIM_WALK_UR,
            ANIM_WALK_DR,
            ANIM_WALK_DL,
            ANIM_DIE_LEFT,
            ANIM_DIE_RIGHT,
            ANIM_TAMAGO,
            ANIM_ATTACK_UL,
            ANIM_ATTACK_UR,
            ANIM_ATTACK_DR,
            ANIM_ATTACK_DL,
            ANIM_EAT_UL,
            ANIM_EAT_UR,
            ANIM_EAT_DR,
            ANIM_EAT_DL
        }
        
        /// <summary>
        /// Values stored in mirgAnimHacks. States left unassigned keep 0, which is ADVANCE_BY_ONE.
        /// </summary>
        public enum AnimationTypes
        {
            /// <summary>
            /// Plays at normal rate using the frame interpolation value.
            /// </summary>
            ADVANCE_BY_ONE = 0,
            /// <summary>
            /// Advances by movement speed times the interpolation, so the animation follows
            /// distance walked.
            /// </summary>
            ADVANCE_BY_CUSTOM,
            /// <summary>
            /// Holds the animation until the last stretch of the eat timer, so the final frame
            /// lines up with miEatSpeed.
            /// </summary>
            ADVANCE_BY_ONE_EATSPEED,
            /// <summary>
            /// Like the eat mode, but lined up with miAtkTime_Ground.
            /// </summary>
            ADVANCE_BY_ONE_ATKSPEED_G,
            /// <summary>
            /// Like the ground attack mode, but lined up with miAtkTime_Air. LoadAnimations gives
            /// this mode to no state.
            /// </summary>
            ADVANCE_BY_ONE_ATKSPEED_A
        }
        
        /// <summary>
        /// Builds a unit from its parameter row in CharPara.mpParams. pAnimTables and the shared
        /// lists must already exist, or the animation lookup and list assignment fail.
        /// </summary>
        public CUnitThirteen(int unitID, float posx, float posy)
        {
            miUnitKind = 32;
            miUnitID = unitID;
            // Both sprites are looked up by name from the unit's parameter row. Slot 0 also gives
            // the draw size below.
            mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName1);
            mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[miUnitID].msSpriteName2);
            // Units start in the up-left walk animation. Update later adds the facing offset to
            // this base value.
            miEnumState = (int)(AnimStates.ANIM_WALK_UL);
            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
            mfPowerMax = CharPara.mpParams[miUnitID].miPowerMax;
            mfPower = CharPara.mpParams[miUnitID].miPowerStart;
            mfSize = CharPara.mpParams[miUnitID].mfSizeInitial;
            miAliveCount = 0;
            // Draw width and height come from tile 0 of the first sprite.
            miDestWidth = mpRefSprite[0].GetTileWidth(0);
            miDestHeight = mpRefSprite[0].GetTileHeight(0);
            mfPosX = posx;
            mfPosY = posy;
            // The first wander target is an offset of Rand%300-150 on each axis. When Rand is
            // non-negative this is -150 to 149, for example Rand 420 gives 120-150 = -30.
            mfDestX = mfPosX + CUtil.Rand%300-150;
            mfDestY = mfPosY + CUtil.Rand%300-150;
            // Assigning the lists copies only references, so all units of this kind share one eat
            // list and one enemy list.
            mpEatList = CUnitThirteen.mpSharedEatList;
            mpTekiList = CUnitThirteen.mpSharedTekiList;
            
            
        }
        /// <summary>
        /// Builds the shared kind lists and the fifteen animations, and sets the advance mode for
        /// each. It must be called once before any CUnitThirteen is constructed, and calling it
        /// again replaces every shared table.
        /// </summary>
        public static void LoadAnimations()
        {
            int i;
            float ft;
            
            // Food kinds: 60, 35, 30 and 31. Kind 60 is also one of the kinds the eat state bites
            // rather than attacks.
            mpSharedEatList = new List<int>();
            mpSharedEatList.Add(60);
            mpSharedEatList.Add(35);
            mpSharedEatList.Add(30);
            mpSharedEatList.Add(31);
            
            // The enemy list holds the single kind 1000.
            mpSharedTekiList = new List<int>();
            mpSharedTekiList.Add(1000);
            
            // Counting the enum names keeps the table size in step with AnimStates, 15 entries
            // now.
            miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            
            pAnimTables = new Pyg_SpriteAnimation[miNumAnimations];
            // The loop below sets every entry to ADVANCE_BY_ONE. The die and egg states keep that
            // mode, because the code below never overrides it for them.
            mirgAnimHacks = new int[miNumAnimations];
            
            for (i=0; i<miNumAnimations; i++)
            {
                mirgAnimHacks[i] = 0;
            }
            
            // Frame duration for the walk cycle. Under ADVANCE_BY_CUSTOM it is spent by speed
            // times interpolation, not by time alone.
            ft = 3;
            
            // Each walk direction uses six frames, stepping the second argument from 0 to 5 with
            // the third argument fixed. Up-left and up-right share the third argument 0.
            pAnimTables[(int)AnimStates.ANIM_WALK_UL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 0, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 1, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 2, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 3, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 4, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].AddFrame(0, 5, 0, ft);
            // Walk animations loop, so the cycle repeats as long as the unit moves.
            pAnimTables[(int)AnimStates.ANIM_WALK_UL].mbLoopAnim = true;
            // Walk frames advance with mfVV, so a unit standing still (mfVV 0) freezes on its
            // current walk frame.
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;

            pAnimTables[(int)AnimStates.ANIM_WALK_UR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].SetSpriteIndex(0);
            // Up-right repeats the up-left frame arguments through AddFrameFlipped instead of
            // AddFrame.
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 0, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 1, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 2, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 3, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 4, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].AddFrameFlipped(0, 5, 0, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_UR].mbLoopAnim = true;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_UR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            
            pAnimTables[(int)AnimStates.ANIM_WALK_DR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 0, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 1, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 2, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 3, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 4, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].AddFrame(0, 5, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DR].mbLoopAnim = true;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DR] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            
            pAnimTables[(int)AnimStates.ANIM_WALK_DL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 0, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 1, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 2, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 3, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 4, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].AddFrameFlipped(0, 5, 1, ft);
            pAnimTables[(int)AnimStates.ANIM_WALK_DL].mbLoopAnim = true;
            mirgAnimHacks[(int)AnimStates.ANIM_WALK_DL] = (int)AnimationTypes.ADVANCE_BY_CUSTOM;
            
            // Death and egg frames last 6 each and use the default ADVANCE_BY_ONE mode.
            ft = 6f;
            
            // Right and left deaths share the third argument 2; left uses the flipped calls.
            // mbLoopAnim is not set for them here.
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT].AddFrame(0, 0, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT].AddFrame(0, 1, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT].AddFrame(0, 2, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_RIGHT].AddFrame(0, 3, 2, ft);


            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT].AddFrameFlipped(0, 0, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT].AddFrameFlipped(0, 1, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT].AddFrameFlipped(0, 2, 2, ft);
            pAnimTables[(int)AnimStates.ANIM_DIE_LEFT].AddFrameFlipped(0, 3, 2, ft);
            
            // A single-frame animation. Update hands it to every new egg.
            pAnimTables[(int)AnimStates.ANIM_TAMAGO] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_TAMAGO].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_TAMAGO].AddFrame(0, 0, 3, ft);
            
            // Eat and attack frames last 4 each.
            ft = 4f;
            
            // Seven frames, 0,1,2,3,2,1,0, play forward and back to the start. The third argument
            // is 4 for the up pair and 5 for the down pair.
            pAnimTables[(int)AnimStates.ANIM_EAT_UL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 0, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 1, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 2, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 3, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 2, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 1, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].AddFrame(0, 0, 4, ft);
            // Eat animations play once per bite rather than looping.
            pAnimTables[(int)AnimStates.ANIM_EAT_UL].mbLoopAnim = false;
            // EATSPEED mode delays this animation so that it ends together with the bite timer
            // Update checks against miEatSpeed.
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;


            pAnimTables[(int)AnimStates.ANIM_EAT_UR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 0, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 1, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 2, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 3, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 2, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 1, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].AddFrameFlipped(0, 0, 4, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_UR].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;
            
            pAnimTables[(int)AnimStates.ANIM_EAT_DR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 0, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 1, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 2, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 3, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 2, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 1, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].AddFrame(0, 0, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DR].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

            pAnimTables[(int)AnimStates.ANIM_EAT_DL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 0, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 1, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 2, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 3, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 2, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 1, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].AddFrameFlipped(0, 0, 5, ft);
            pAnimTables[(int)AnimStates.ANIM_EAT_DL].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_EAT_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_EATSPEED;

            // Attack frames use the same duration of 4, with third argument 6 for the up pair and
            // 7 for the down pair.
            ft = 4;

            // Same forward-and-back seven-frame shape as the eat animations, played once.
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 0, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 1, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 2, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 3, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 2, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 1, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].AddFrame(0, 0, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UL].mbLoopAnim = false;
            // ATKSPEED_G mode lines this animation up with miAtkTime_Ground, the timer that ends
            // an attack in Update.
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;

            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 0, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 1, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 2, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 3, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 2, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 1, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].AddFrameFlipped(0, 0, 6, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_UR].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_UR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
            
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 0, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 1, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 2, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 3, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 2, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 1, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].AddFrame(0, 0, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DR].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DR] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;

            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL] = new Pyg_SpriteAnimation();
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].SetSpriteIndex(0);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 0, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 1, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 2, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 3, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 2, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 1, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].AddFrameFlipped(0, 0, 7, ft);
            pAnimTables[(int)AnimStates.ANIM_ATTACK_DL].mbLoopAnim = false;
            mirgAnimHacks[(int)AnimStates.ANIM_ATTACK_DL] = (int)AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G;
        }
        
        /// <summary>
        /// One simulation step. The steps are: power drain and death, scans, the search or eat
        /// state, egg laying, then movement, animation choice and the shared base updates. A death
        /// returns at once and skips all later steps.
        /// </summary>
        public override void Update(float fTimeInterp)
        {
            
            // Raises the global MoriPow count when RandInterp with this unit's chance returns 0.
            if (CUtil.RandInterp(CharPara.mpParams[miUnitID].miMoriUpChance) == 0)
            {
                CSaveData.MoriPow ++;
            }
            // Power drops by one each time AliveCountModulus reports that the power-down interval
            // has come round.
            if (AliveCountModulus(CharPara.mpParams[miUnitID].miPowerDownInterval))
            {
                mfPower --;
            }
            // Power below zero ends the unit; a value of exactly 0 still lives.
            if (mfPower < 0.0f)
            {
                int iQHIndex;
                CUnitShitai pSruggleCorpse;
                
                // 0.636942 is about 2/pi, so this turns the facing angle into quarter turns,
                // shifted by 2 and wrapped into 0 to 3. For example, angle 0 gives (0+2)%4 = 2,
                // and angle pi gives (2+2)%4 = 0.
                iQHIndex = (((int)(mfQHArcTan_Radians * 0.636942f)) + 2)%4;
                // Indexes 1 and 2 are the UR and DR slots, so units facing right play the
                // right-hand death. For example, angle 0 gives index 2, which plays
                // ANIM_DIE_RIGHT.
                if (iQHIndex == 1 || iQHIndex == 2)
                {
                    miEnumState = (int)(AnimStates.ANIM_DIE_RIGHT);
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else
                {
                    miEnumState = (int)(AnimStates.ANIM_DIE_LEFT);
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                
                // The corpse is built from this unit after the death animation is set and before
                // Destroy, so it sees the unit's final state.
                pSruggleCorpse = new CUnitShitai(this);
                CUtil.mpShitaiListRef.Add(pSruggleCorpse);
                // Clearing the exists flag and removing the unit from the thirteen list take it
                // out of later processing. The return skips movement and animation switching,
                // which would otherwise replace the death animation.
                miExistsFlag = 0;
                Destroy();
                CUtil.mpThirteenListRef.Remove(this);
                return;
                
            }
            
            // The friend scan runs on the first frame (mfAliveCount 0) and then only when
            // RandInterp(100) returns 0. This keeps the same friend lock for many frames.
            if (CUtil.RandInterp(100) == 0 || mfAliveCount == 0.0f)
            {
                float fTempSqDist14;
                FriendScan_SameType(out this.mpLockFriendRef, out fTempSqDist14);
            }
            
            // Food and enemy locks refresh every frame, before either state reads them.
            FoodScan_Type1();
            TekiScan_Type1();
            
            // Search state: leave for the eat state when hungry, else chase and attack enemies, or
            // wander.
            if (miUnitState == (int)(UnitStates.UNITSTATE_SEARCH))
            {
                // Hunger start and hunger end limits form a band. Below the start limit the unit
                // switches to eating and stays there until power rises above the end limit.
                if (mfPower < CharPara.mpParams[miUnitID].miHungerStartLimit)
                {
                    miUnitState = (int)(UnitStates.UNITSTATE_EAT);
                    ResetUnitStateCount();
                    miAnimState = 0;
                    ResetAnimStateCount();
                    miEnumState = (int)(AnimStates.ANIM_WALK_UL);
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else
                {
                    // TekiDetect replaces the 9999 default before it is read.
                    float fTempDist = 9999.0f;
                    float fWanderSqrHomeDist;
                    
                    fTempDist = TekiDetect();
                    // An attack already under way (miAnimState 2) keeps the chase branch active
                    // even if the target drifts out of search range.
                    if (miAnimState == 2 || (fTempDist < CharPara.mpParams[miUnitID].miEnemySearchRange && TekiTargetExists()))
                    {
                        mfVV = CharPara.mpParams[miUnitID].mfChaseEnemyVV;
                        // A new attack starts only from the idle sub-state 0 and when within
                        // miEatDistance. Distance here is compared without squaring, unlike the
                        // squared checks in the eat state.
                        if (miAnimState == 0 && fTempDist < CharPara.mpParams[miUnitID].miEatDistance)
                        {
                            miAnimState = 2;
                            ResetAnimStateCount();
                            miEnumState = (int)(AnimStates.ANIM_ATTACK_UL);
                            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                        }
                        // The unit stands still for the whole attack, which also freezes any
                        // speed-driven animation.
                        if (miAnimState == 2)
                        {
                            mfVV = 0.0f;
                        }
                        // The hit lands when the attack timer reaches miAtkTime_Ground. The swing
                        // sound plays even if the target is gone, but damage and effects need a
                        // live target.
                        if (miAnimState == 2 && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                        {
                            miAnimState = 0;
                            miEnumState = (int)(AnimStates.ANIM_WALK_UL);
                            mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.insect05_sWAV, 1.0f, true);
                            if (TekiTargetExists())
                            {
                                // Each hit subtracts the ground attack power from the enemy and
                                // restarts its damage-flash count.
                                mpLockTekiRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                                mpLockTekiRef.miTakingDamagedFlag = 1;
                                mpLockTekiRef.miTakingDamagedCount = 0;
                                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
                                if (mfPower > mfPowerMax)
                                {
                                    mfPower = mfPowerMax;
                                }
                                
                                // Three effect particles spawn at the hit target. The same block
                                // appears for bites and food attacks below.
                                for (int iK=0; iK<3; iK++)
                                {
                                    CUnitEffect pEff = new CUnitEffect(291, 1);
                                    pEff.miExistsFlag = (int)(UnitExistence.UNIT_RENDER);
                                    pEff.miUnitKind = CDefines.EFFE;
                                    pEff.miUnitKind2 = 291;
                                    pEff.mfSize = 1.0f;
                                    pEff.miAliveCount = 0;
                                    pEff.mfPosX = mpLockTekiRef.mfPosX;
                                    pEff.mfPosY = mpLockTekiRef.mfPosY;
                                    pEff.mfPosZ = 0.0f;
                                    pEff.mfQArcTan_Radians = 0.0f;
                                    // When Rand is non-negative, horizontal speed is -2.5 to 2.45,
                                    // vertical speed is -4.95 to 0, and spin is -1 to 1.45. For
                                    // example, Rand 80 gives 30/20 = 1.5 horizontally.
                                    pEff.mfVelX = (CUtil.Rand%100-50)/20.0f;
                                    pEff.mfVelY = -(CUtil.Rand%100*1.0f)/20.0f;
                                    pEff.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
                                    CUtil.mpEffectListRef.Add(pEff);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Squared distance to the wander target, so the test below against 32*32 =
                        // 1024 means within 32 units.
                        fWanderSqrHomeDist = (mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY);
                        // A new target is chosen when the old one is reached, at random when
                        // RandInterp(500) returns 0, or when the unit is outside x -20 to 820 or y
                        // -20 to 570.
                        if (fWanderSqrHomeDist < 32*32 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 800+20 || mfPosY < -20 || mfPosY > 528+42 )
                        {
                            mfDestX = mfPosX + CUtil.Rand%300-150;
                            mfDestY = mfPosY + CUtil.Rand%300-150;
                        }
                        // While wandering, movement heading and facing heading both point at the
                        // target.
                        mfQHArcTan_Radians = mfQArcTan_Radians = (float)(Math.Atan2(mfDestY-mfPosY, mfDestX-mfPosX));
                        mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
                    }
                    // Separation from the locked friend: within 16 units (squared below 256), on 8
                    // of every 50 alive counts, the unit moves directly away.
                    if (FriendTargetExists())
                    {
                        fWanderSqrHomeDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
                        if (fWanderSqrHomeDist < 16*16 && miAliveCount%50 < 8)
                        {
                            // Adding 3.14 reverses only the movement heading. Facing is left
                            // alone, so the unit steps back without turning its sprite.
                            mfQArcTan_Radians = (float)(Math.Atan2(mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX))+3.14f;
                        }
                    }
                }
                
            }
            
            // Eat state: return to search when full, else chase, bite or attack the locked food,
            // or wander when none is locked.
            if (miUnitState == (int)(UnitStates.UNITSTATE_EAT))
            {
                float fTempDist = 9999.0f;
                
                // The state counter runs only in the eat state.
                IncrementUnitStateCount(fTimeInterp);
                
                // Exceeding the hunger end limit ends the eat state, and the unit returns to
                // search with a fresh walk animation.
                if (mfPower > CharPara.mpParams[miUnitID].miHungerEndLimit)
                {
                    miUnitState = (int)(UnitStates.UNITSTATE_SEARCH);
                    ResetUnitStateCount();
                    miAnimState = 0;
                    ResetAnimStateCount();
                    miEnumState = (int)(AnimStates.ANIM_WALK_UL);
                    mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                
                else if (FoodTargetExists())
                {
                    // Squared distance to the food. It is compared below with
                    // miEatDistance_Squared.
                    fTempDist = (mfPosX-mpLockFoodRef.mfPosX)*(mfPosX-mpLockFoodRef.mfPosX)+(mfPosY-mpLockFoodRef.mfPosY)*(mfPosY-mpLockFoodRef.mfPosY);
                    // Both headings point at the food, so facing tracks it while the unit closes
                    // in.
                    mfQHArcTan_Radians = mfQArcTan_Radians = (float)(Math.Atan2(mpLockFoodRef.mfPosY-mfPosY, mpLockFoodRef.mfPosX-mfPosX));
                    mfVV = CharPara.mpParams[miUnitID].mfChaseFoodVV;
                    
                    // The same friend separation as in the search state, applied while chasing
                    // food.
                    if (FriendTargetExists())
                    {
                        float fFrDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
                        if (fFrDist < 16*16 && miAliveCount%50 < 8)
                        {
                            mfQArcTan_Radians = (float)(Math.Atan2(mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX))+3.14f;
                        }
                    }
                    
                    // Within eat range the unit stops. The food's kind decides between the bite
                    // animation (sub-state 1) and the attack animation (sub-state 2).
                    if (fTempDist < CharPara.mpParams[miUnitID].miEatDistance_Squared && FoodTargetExists())
                    {
                        mfVV = 0.0f;
                        // These four kinds are bitten. Every other food kind is attacked instead.
                        if (mpLockFoodRef.miUnitKind == CDefines.HANA ||
                            mpLockFoodRef.miUnitKind == 60 ||
                            mpLockFoodRef.miUnitKind == CDefines.KONOHANA ||
                            mpLockFoodRef.miUnitKind == CDefines.NAWATE)
                        {
                            //animate eating a nanobot
                            if (miAnimState == 0)
                            {
                                miAnimState = 1;
                                ResetAnimStateCount();
                                miEnumState = (int)(AnimStates.ANIM_EAT_UL);
                                mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                            }
                        }
                        else
                        {
                            //eat this alien
                            if (fTempDist < CharPara.mpParams[miUnitID].miEatDistance_Squared && miAnimState == 0)
                            {
                                miAnimState = 2;
                                ResetAnimStateCount();
                                miEnumState = (int)(AnimStates.ANIM_ATTACK_UL);
                                mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                            }
                        }
                    }
                    
                    // A bite resolves when the animation timer reaches miEatSpeed. The heal and
                    // growth below apply only if the food is still in range at that moment.
                    if (miAnimState == 1 && miAnimState_Count >= CharPara.mpParams[miUnitID].miEatSpeed)
                    {
                        miAnimState = 0;
                        miEnumState = (int)(AnimStates.ANIM_WALK_UL);
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                        mfVV = 0.0f;
                        if (fTempDist < CharPara.mpParams[miUnitID].miEatDistance_Squared)
                        {
                            Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.eat02ex_sWAV, 1.0f, true);
                            // Healing is clamped to mfPowerMax just after it is added.
                            mfPower += CharPara.mpParams[miUnitID].miEatHealAmt;
                            // Each bite takes 0.1 off the food's size, so food of size 1.0 lasts
                            // about ten bites.
                            mpLockFoodRef.mfSize -= 0.1f;
                            mpLockFoodRef.miTakingDamagedFlag = 1;
                            mpLockFoodRef.miTakingDamagedCount = 0;
                            if (mfPower > mfPowerMax)
                            {
                                mfPower = mfPowerMax;
                            }
                            // Size grows by the increment per bite and is capped at 1.0.
                            mfSize += CharPara.mpParams[miUnitID].mfSizeIncrement;
                            if (mfSize > 1.0f)
                            {
                                mfSize = 1.0f;
                            }
                            
                            for (int iK=0; iK<3; iK++)
                            {
                                CUnitEffect pEff = new CUnitEffect(291, 1);
                                pEff.miExistsFlag = (int)(UnitExistence.UNIT_RENDER);
                                pEff.miUnitKind = CDefines.EFFE;
                                pEff.miUnitKind2 = 291;
                                pEff.mfSize = 1.0f;
                                pEff.miAliveCount = 0;
                                pEff.mfPosX = mpLockFoodRef.mfPosX;
                                pEff.mfPosY = mpLockFoodRef.mfPosY;
                                pEff.mfPosZ = 0.0f;
                                pEff.mfQArcTan_Radians = 0.0f;
                                pEff.mfVelX = (CUtil.Rand%100-50)/20.0f;
                                pEff.mfVelY = -(CUtil.Rand%100*1.0f)/20.0f;
                                pEff.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
                                CUtil.mpEffectListRef.Add(pEff);
                            }
                        }
                        // Food is removed only after a bite that leaves its size at or below zero.
                        // It is flagged none, taken out of its kind list, destroyed and unlocked.
                        if (mpLockFoodRef.mfSize <= 0.0f)
                        {
                            mpLockFoodRef.miExistsFlag = (int)(UnitExistence.UNIT_NONE);
                            CUtil.mpKindListLookup[mpLockFoodRef.miUnitKind].Remove(mpLockFoodRef);
                            mpLockFoodRef.Destroy();
                            mpLockFoodRef = null;
                            // Besides the null reference, the lock ID is reset to 1501.
                            miLockFoodID = 1501;
                        }
                    }
                    // An attack on non-bitten food lands after miAtkTime_Ground. It lowers the
                    // food's power rather than its size, so the food's own update decides whether
                    // it dies.
                    if (miAnimState == 2 && miAnimState_Count >= CharPara.mpParams[miUnitID].miAtkTime_Ground)
                    {
                        miAnimState = 0;
                        miEnumState = (int)(AnimStates.ANIM_WALK_UL);
                        mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                        mfVV = 0.0f;
                        // This reads mpLockFoodRef without checking that the lock still exists.
                        mpLockFoodRef.mfPower -= CharPara.mpParams[miUnitID].miAtkPow_Ground;
                        mpLockFoodRef.miTakingDamagedFlag = 1;
                        mpLockFoodRef.miTakingDamagedCount = 0;
                        Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
                        if (mfPower > mfPowerMax)
                        {
                            mfPower = mfPowerMax;
                        }
                        for (int iK=0; iK<3; iK++)
                        {
                            CUnitEffect pEff = new CUnitEffect(291, 1);
                            pEff.miExistsFlag = (int)(UnitExistence.UNIT_RENDER);
                            pEff.miUnitKind = CDefines.EFFE;
                            pEff.miUnitKind2 = 291;
                            pEff.mfSize = 1.0f;
                            pEff.miAliveCount = 0;
                            pEff.mfPosX = mpLockFoodRef.mfPosX;
                            pEff.mfPosY = mpLockFoodRef.mfPosY;
                            pEff.mfPosZ = 0.0f;
                            pEff.mfQArcTan_Radians = 0.0f;
                            pEff.mfVelX = (CUtil.Rand%100-50)/20.0f;
                            pEff.mfVelY = -(CUtil.Rand%100*1.0f)/20.0f;
                            pEff.mfQVArcTan_Radians = (CUtil.Rand%50-20)/20.0f;
                            CUtil.mpEffectListRef.Add(pEff);
                        }
                    }
                }
                else
                {
                    // Wander logic identical to the search state, used while hungry and no food is
                    // locked.
                    float fWanderSqrHomeDist;
                   	fWanderSqrHomeDist = (mfPosX-mfDestX)*(mfPosX-mfDestX)+(mfPosY-mfDestY)*(mfPosY-mfDestY);
                    if (fWanderSqrHomeDist < 32*32 || CUtil.RandInterp(500) == 0 || mfPosX < -20 || mfPosX > 800+20 || mfPosY < -20 || mfPosY > 528+42 )
                    {
                        mfDestX = mfPosX + CUtil.Rand%300-150;
                        mfDestY = mfPosY + CUtil.Rand%300-150;
                    }
                    mfQHArcTan_Radians = mfQArcTan_Radians = (float)(Math.Atan2(mfDestY-mfPosY, mfDestX-mfPosX));
                    mfVV = CharPara.mpParams[miUnitID].mfRandomWalkVV;
                    if (FriendTargetExists())
                    {
                        fWanderSqrHomeDist = (mfPosX-mpLockFriendRef.mfPosX)*(mfPosX-mpLockFriendRef.mfPosX)+(mfPosY-mpLockFriendRef.mfPosY)*(mfPosY-mpLockFriendRef.mfPosY);
                        if (fWanderSqrHomeDist < 16*16 && miAliveCount%50 < 8)
                        {
                            mfQArcTan_Radians = (float)(Math.Atan2(mpLockFriendRef.mfPosY-mfPosY, mpLockFriendRef.mfPosX-mfPosX))+3.14f;
                        }
                    }
                }
                
            }
            
            //tamago birth
            if (miAliveCount > 1000 && CUtil.RandInterp(CharPara.mpParams[miUnitID].miBirthChance) == 0 && mfPower > CharPara.mpParams[miUnitID].miBirthLimit)
            {
                // Egg laying needs more than 1000 alive counts, a random hit from RandInterp with
                // the birth chance, and power above the birth limit. It costs miBirthDamage power.
                Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV, 1.0f, true);
                mfPower -= CharPara.mpParams[miUnitID].miBirthDamage;
                CUnitEgg pEgg;
                // The egg is built at the origin and then moved next to this unit.
                pEgg = new CUnitEgg(miUnitID, 0.0f, 0.0f);
                pEgg.miExistsFlag = (int)(UnitExistence.UNIT_RENDER);
                pEgg.miUnitKind = CDefines.TAMAGO;
                pEgg.miUnitKind2 = CharPara.mpParams[miUnitID].miKindOfEgg;
                // Offset is Rand % (2*far) - far on each axis. For example, with far 40 and Rand
                // 100 this gives 100%80-40 = -20.
                pEgg.mfPosX = mfPosX + CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;
                pEgg.mfPosY = mfPosY + CUtil.Rand%(CharPara.mpParams[miUnitID].miBirthFar*2)-CharPara.mpParams[miUnitID].miBirthFar;
                // The egg's sprites come from the parameter row of the egg's own miUnitID.
                pEgg.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[pEgg.miUnitID].msSpriteName1);
                pEgg.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[pEgg.miUnitID].msSpriteName2);
                pEgg.miDestWidth = miDestWidth;
                pEgg.miDestHeight = miDestHeight;
                // Eggs take this class's shared single-frame egg animation and its draw size.
                pEgg.mpAnimState.ChangeAnimation(pAnimTables[(int)(AnimStates.ANIM_TAMAGO)]);
                CUtil.mpTamagoListRef.Add(pEgg);
            }
            
            
            // Atan2 returns -pi to pi, so one addition of 6.28 brings a negative heading to 0 to
            // about 6.28. This keeps the quarter-turn index below 4.
            if (mfQArcTan_Radians < 0.0f)
            {
                mfQArcTan_Radians += 6.28f;
            }
            if (mfQHArcTan_Radians < 0.0f)
            {
                mfQHArcTan_Radians += 6.28f;
            }
            // Movement follows the movement heading, which may differ from facing during friend
            // separation.
            mfPosX += (float)Math.Cos(mfQArcTan_Radians)*mfVV*fTimeInterp;
            mfPosY += (float)Math.Sin(mfQArcTan_Radians)*mfVV*fTimeInterp;
            
            // Same quarter-turn index as at death. Angle 4.712 gives 3.0014, so (3+2)%4 = 1 and
            // the UR slot is chosen.
            int iUpIndex = (((int)(mfQHArcTan_Radians * 0.636942f)) + 2)%4;
            // miEnumState always holds a UL base value here (walk, attack or eat), so adding 0 to
            // 3 picks the matching direction from the four-entry group.
            mpAnimState.SwitchAnimation(pAnimTables[miEnumState+iUpIndex]);
            // mfAni adds up speed each frame, giving a running distance total.
            mfAni += mfVV;
            // Bounds, the common base update and culling run after the position change, in this
            // order.
            WanderBoundsCheck();
            UpdateCommon(fTimeInterp);
            CullQuad();
            
        }
        
        /// <summary>
        /// Advances the current animation according to the mode stored for miEnumState. Because
        /// Update keeps miEnumState at the UL base, the base entry's mode also applies to its three
        /// directional variants.
        /// </summary>
        public override void UpdateAnimation(float fTimeInterp)
        {
            // A state of -1 has no table entry, so it plays at the normal rate.
            if (miEnumState == -1)
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }
            
            if (mirgAnimHacks[miEnumState] == (int)(AnimationTypes.ADVANCE_BY_ONE))
            {
                mpAnimState.Update(fTimeInterp);
                return;
            }
            
            // Speed-driven advance. With frame time 3, mfVV 1.5 and interpolation 1, each call
            // adds 1.5, so each walk frame spans two calls.
            if (mirgAnimHacks[miEnumState] == (int)(AnimationTypes.ADVANCE_BY_CUSTOM))
            {
                mpAnimState.Update(mfVV*fTimeInterp);
                return;
            }

            // The animation holds until the counter passes miEatSpeed minus the total animation
            // time. For example, with miEatSpeed 60 and total time 28, playback starts after the
            // count passes 32 and finishes near 60.
            if (mirgAnimHacks[miEnumState] == (int)(AnimationTypes.ADVANCE_BY_ONE_EATSPEED))
            {
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miEatSpeed-mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
                
            }

            // The same delay against miAtkTime_Ground makes the attack's last frame coincide with
            // the hit in Update.
            if (mirgAnimHacks[miEnumState] == (int)(AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_G))
            {
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Ground-mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
                
            }

            // The same delay against miAtkTime_Air. A mode value outside all five cases leaves the
            // animation unchanged.
            if (mirgAnimHacks[miEnumState] == (int)(AnimationTypes.ADVANCE_BY_ONE_ATKSPEED_A))
            {
                if (miAnimState_Count > CharPara.mpParams[miUnitID].miAtkTime_Air-mpAnimState.GetTotalAnimationTime())
                {
                    mpAnimState.Update(fTimeInterp);
                }
                return;
                
            }
        }
        
    }
}
