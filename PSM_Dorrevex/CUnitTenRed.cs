/*
 * Drives one red unit kind in a top-down simulation: each one wanders, hunts enemies, eats food,
 * lays eggs and dies when its power runs out. LoadAnimations fills static tables and shared target
 * lists once, and the constructor and Update read them for every instance, so it must run before
 * the first unit is built. Update is a two-state machine: a roaming state, and a hungry state that
 * chases food, with power falling over time and healing from meals. After the behaviour, Update
 * moves the unit along its heading, picks a facing sprite and hands off to the base class.
 * UpdateAnimation advances frames, scaled by speed for the movement tables.
 */
using System;
using System.Collections.Generic;
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;
 
namespace PSM_Dorrevex
{
    public class CUnitTenRed : CUnitBase
    {
	public enum AnimationTypes {ADVANCE_BY_ONE, ADVANCE_BY_CUSTOM};
	/// <summary>
	/// Order matters: each action group lists UL, UR, DR, DL in that order, so adding a 0 to 3
	/// direction index to a group's UL value picks the right facing. Update relies on this when it
	/// indexes pAnimTables.
	/// </summary>
	public enum AnimStates {ANIM_WALK_UL,ANIM_WALK_UR,ANIM_WALK_DR,ANIM_WALK_DL,
                                ANIM_RUN_UL,ANIM_RUN_UR,ANIM_RUN_DR,ANIM_RUN_DL,
                                ANIM_ATTACK_UL,ANIM_ATTACK_UR,ANIM_ATTACK_DR,ANIM_ATTACK_DL,
                                ANIM_EAT_UL,ANIM_EAT_UR,ANIM_EAT_DR,ANIM_EAT_DL,
                                ANIM_DIE_LEFT,ANIM_DIE_RIGHT,
				ANIM_TAMAGO};
        /// <summary>
        /// Set from the count of AnimStates names, which is 19, and used to size both static
        /// arrays.
        /// </summary>
        public static int miNumAnimations;
        /// <summary>
        /// One table per AnimStates value, shared by every instance; several entries point at the
        /// same animation object.
        /// </summary>
        public static Pyg_SpriteAnimation[] pAnimTables;
        /// <summary>
        /// Both lists are created once in LoadAnimations and handed by reference to every instance,
        /// so all red units share the same List objects.
        /// </summary>
        public static List<int> mpSharedEatList;
        public static List<int> mpSharedTekiList;
        /// <summary>
        /// Per-animation flag read by UpdateAnimation: nonzero means frames advance by movement
        /// speed, 0 means by time alone.
        /// </summary>
        public static int[] mirgAnimHacks;
        
        
        
        /// <summary>
        /// Needs LoadAnimations to have run already, because it indexes pAnimTables and copies the
        /// shared lists; unitID also has to be a valid index into CharPara.mpParams.
        /// </summary>
        public CUnitTenRed(int unitID, float posx, float posy) : base()
	{        
		this.miUnitKind = (int)EUnitKind.UK_TENRED;
                this.miUnitID = unitID;
                
                this.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[this.miUnitID].msSpriteName1);
                this.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[this.miUnitID].msSpriteName2);
                
                // Every unit starts in the up-left walk table; Update swaps in the facing variant
                // on its first call.
                this.miEnumState = (int)AnimStates.ANIM_WALK_UL;
                this.mpAnimState.ChangeAnimation(pAnimTables[this.miEnumState]);
                
                
			
                this.mfPowerMax = CharPara.mpParams[this.miUnitID].miPowerMax;
                this.mfPower = CharPara.mpParams[this.miUnitID].miPowerStart;
                this.mfSize = CharPara.mpParams[this.miUnitID].mfSizeInitial;
			
		this.miAliveCount = 0;
		
		// The draw size comes from tile 0 of the first sprite and is copied onto any eggs this
		// unit lays.
		this.miDestWidth = this.mpRefSprite[0].GetTileWidth(0);
		this.miDestHeight = this.mpRefSprite[0].GetTileHeight(0);
		
                this.mfPosX = posx;
                this.mfPosY = posy;
                
                this.miExistsFlag = 1;
                
                
                // These two lines replace the CharPara power values read above, so every unit gets
                // a maximum of 30 and starts at half of it, 15.
                this.mfPowerMax = 30.0f;
                this.mfPower = this.mfPowerMax / 2.0f;
                
                this.miYoubunS_Eaten = 0;
                this.miYoubunN_Eaten = 0;
                
                this.mfQArcTan_Radians = 0.0f;
                
                // These are the shared static lists, not copies, so adding to one instance's list
                // changes it for all red units.
                this.mpEatList = CUnitTenRed.mpSharedEatList;
                this.mpTekiList = CUnitTenRed.mpSharedTekiList;
                
	}
        
        /// <summary>
        /// Builds the shared lists and animation tables for the whole class, and must be called
        /// once before any CUnitTenRed is constructed. The enemy list starts with one kind,
        /// UK_KAKESU; the eat list starts empty.
        /// </summary>
        public static void LoadAnimations()
        {
            CUnitTenRed.mpSharedEatList = new List<int>();
            CUnitTenRed.mpSharedTekiList = new List<int>();
            CUnitTenRed.mpSharedTekiList.Add((int)(EUnitKind.UK_KAKESU));
            
            CUnitTenRed.miNumAnimations = Enum.GetNames(typeof(AnimStates)).Length;
            
            CUnitTenRed.pAnimTables = new Pyg_SpriteAnimation[CUnitTenRed.miNumAnimations];
            
            CUnitTenRed.mirgAnimHacks = new int[CUnitTenRed.miNumAnimations];
            int i;
            // All flags start at 0 so that the die and egg tables, which are never marked, advance
            // by time alone in UpdateAnimation.
            for(i=0; i<CUnitTenRed.miNumAnimations; i++)
            {
                CUnitTenRed.mirgAnimHacks[i] = 0;
            }
           
	    
            
	    float fDefaultFrameRate = 4;
            float fDefaultFrameRateTama;
	    // This overwrites the 4 above, so every looping walk, run, eat and attack frame is added
	    // with 1 as its last argument.
	    fDefaultFrameRate = 1;
	   
	    Pyg_SpriteAnimation pTmp;
         // Builds the first facing set. Walk, run, eat and attack for one facing all point at this
         // one object, so changing it changes all four tables.
         pTmp = new Pyg_SpriteAnimation();
            pTmp.SetSpriteIndex(0);
            pTmp.AddFrame(0,0,0,fDefaultFrameRate);
            pTmp.AddFrame(0,1,0,fDefaultFrameRate);
            pTmp.AddFrame(0,2,0,fDefaultFrameRate);
            pTmp.AddFrame(0,3,0,fDefaultFrameRate);
            pTmp.AddFrame(0,4,0,fDefaultFrameRate);
            pTmp.AddFrame(0,5,0,fDefaultFrameRate);
            pTmp.mbLoopAnim = true;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_WALK_UL)] = pTmp;
            // Marking the table with 1 makes UpdateAnimation advance it by mfVV, so a unit
            // standing still also stops its walk cycle.
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_WALK_UL)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_RUN_UL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_RUN_UL)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_EAT_UL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_EAT_UL)] = 1;

            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_ATTACK_UL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_ATTACK_UL)] = 1;
          
	    //==========
	    
               pTmp = new Pyg_SpriteAnimation();
            // The same six frames as the up-left set, added through AddFrameFlipped, give the
            // up-right facing.
            pTmp.SetSpriteIndex(0);
         pTmp.AddFrameFlipped(0,0,0,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,1,0,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,2,0,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,3,0,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,4,0,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,5,0,fDefaultFrameRate);
            pTmp.mbLoopAnim = true;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_WALK_UR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_WALK_UR)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_RUN_UR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_RUN_UR)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_EAT_UR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_EAT_UR)] = 1;
                      

            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_ATTACK_UR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_ATTACK_UR)] = 1;
            
            //===========
            
            
               pTmp = new Pyg_SpriteAnimation();
            // Here the third argument is 1 instead of 0; this unflipped set fills the down-right
            // facing.
            pTmp.SetSpriteIndex(0);
       pTmp.AddFrame(0,0,1,fDefaultFrameRate);
            pTmp.AddFrame(0,1,1,fDefaultFrameRate);
            pTmp.AddFrame(0,2,1,fDefaultFrameRate);
            pTmp.AddFrame(0,3,1,fDefaultFrameRate);
            pTmp.AddFrame(0,4,1,fDefaultFrameRate);
            pTmp.AddFrame(0,5,1,fDefaultFrameRate);
            pTmp.mbLoopAnim = true;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_WALK_DR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_WALK_DR)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_RUN_DR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_RUN_DR)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_EAT_DR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_EAT_DR)] = 1;
                      

            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_ATTACK_DR)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_ATTACK_DR)] = 1;

            //===============
            
	   pTmp = new Pyg_SpriteAnimation();
            // The flipped version of the down-right frames fills the down-left facing.
            pTmp.SetSpriteIndex(0);
            pTmp.AddFrameFlipped(0,0,1,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,1,1,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,2,1,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,3,1,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,4,1,fDefaultFrameRate);
            pTmp.AddFrameFlipped(0,5,1,fDefaultFrameRate);
            pTmp.mbLoopAnim = true;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_WALK_DL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_WALK_DL)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_RUN_DL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_RUN_DL)] = 1;
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_EAT_DL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_EAT_DL)] = 1;

            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_ATTACK_DL)] = pTmp;
            CUnitTenRed.mirgAnimHacks[(int)(AnimStates.ANIM_ATTACK_DL)] = 1;
           
            //===============
            
              pTmp = new Pyg_SpriteAnimation();
            // A single frame used as the egg's look; Update hands it to each new CUnitEgg.
            pTmp.SetSpriteIndex(0);
            pTmp.AddFrame(0,0,3,fDefaultFrameRate);
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_TAMAGO)] = pTmp;
	    
	    
	    //=============
	    fDefaultFrameRateTama = 6;
	    // The death frames use 6 as their last argument, and mbLoopAnim is never set on either
	    // death table.
	    pTmp = new Pyg_SpriteAnimation();
            pTmp.SetSpriteIndex(0);
            pTmp.AddFrame(0,0,2,fDefaultFrameRateTama);
            pTmp.AddFrame(0,1,2,fDefaultFrameRateTama);
            pTmp.AddFrame(0,2,2,fDefaultFrameRateTama);
            pTmp.AddFrame(0,3,2,fDefaultFrameRateTama);
            
            CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_DIE_RIGHT)] = pTmp;
	    
		    
	    fDefaultFrameRateTama = 6;
	     pTmp = new Pyg_SpriteAnimation();
            pTmp.SetSpriteIndex(0);
            pTmp.AddFrameFlipped(0,0,2,fDefaultFrameRateTama);
            pTmp.AddFrameFlipped(0,1,2,fDefaultFrameRateTama);
            pTmp.AddFrameFlipped(0,2,2,fDefaultFrameRateTama);
            pTmp.AddFrameFlipped(0,3,2,fDefaultFrameRateTama);
            
	    
	    CUnitTenRed.pAnimTables[(int)(AnimStates.ANIM_DIE_LEFT)] = pTmp;
	    
            
        }
        
                
	/// <summary>
	/// Runs one tick of behaviour and movement. It can destroy this unit and remove it from
	/// CUtil.mpTenRedListRef part way through, in which case it returns at once and skips movement
	/// and UpdateCommon.
	/// </summary>
	public override void Update(float fTimeInterp)
	{
            float fTmp;
            
	    // A random roll on each tick, using this unit's chance setting, adds one to the saved
	    // MoriPow counter whenever CUtil.RandInterp returns 0.
	    if(CUtil.RandInterp(CharPara.mpParams[this.miUnitID].miMoriUpChance) == 0)
            {
                CSaveData.MoriPow += 1;
            }
            
	    // Power drains by 1 on each tick where AliveCountModulus is true for the configured
	    // interval; meals are the only thing in this class that adds it back.
	    if(this.AliveCountModulus(CharPara.mpParams[this.miUnitID].miPowerDownInterval)==true)
	    {
		this.mfPower = this.mfPower - 1.0f;
	    }
	    
            if(this.mfPower < 0.0f)
            {
                
                
                int i;
                // Picks a death facing from the facing angle left by the last tick. For example, 0
                // rad gives (0 + 2) % 4 = 2, which is right; 3.0 rad gives int(1.91) = 1, then 3,
                // which is left; 5.0 rad gives int(3.18) = 3, then 1, which is right.
                i = ((int)(this.mfQHArcTan_Radians * 0.636942f) + 2) % 4;
                
                if(i == 1 || i == 2)
                {
                    this.miEnumState = (int)AnimStates.ANIM_DIE_RIGHT;
                    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                else
                {
                    this.miEnumState = (int)AnimStates.ANIM_DIE_LEFT;
                    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
                }
                
                // A corpse unit built from this one goes into the corpse list before this unit is
                // destroyed and unlisted, and the return stops later code from touching the
                // removed unit.
                CUnitShitai pTmp = new CUnitShitai(this);
	        CUtil.mpShitaiListRef.Add(pTmp);
                this.miExistsFlag = 0;
                this.Destroy();
                CUtil.mpTenRedListRef.Remove(this);
                return;//キミハシヌノダ
            }
            
	    // The friend lock is refreshed on any tick where CUtil.Rand % 100 is 0, and also when
	    // mfAliveCount is 0.
	    if(CUtil.Rand % 100 == 0 || this.mfAliveCount == 0)
            {	
		this.FriendScan_SameType(out this.mpLockFriendRef, out fTmp);
            }
	    
	    this.TekiScan_Type1();
	    
	    
	    // Roaming state. If power falls below miHungerStartLimit it switches to the hungry state.
	    // Power has to rise above miHungerEndLimit in that state before the unit comes back here.
	    if(this.miUnitState == (int)(UnitStates.GENYOU))
	    {
	        if(this.mfPower < CharPara.mpParams[this.miUnitID].miHungerStartLimit)
	        {//おなかがすいてきたら
	        
		    this.miUnitState = (int)(UnitStates.BAKU);
		    this.ResetUnitStateCount();
		    
		    this.miAnimState = (int)(AnimStates.ANIM_WALK_UL);
		    this.ResetAnimStateCount();
	        }
	        else
	        {//おなかがすいてなかったら
	            float fSearchRange;
	            
	            fSearchRange = 9999.0f;
	           
		    
		    //敵が近かったら攻撃する
	            fSearchRange = this.TekiDetect();
		    // The chase branch is taken if an attack animation is already running, or if the
		    // nearest enemy distance from TekiDetect is inside the search range while a target
		    // exists. Only the speed is set here, not the heading.
		    if(this.miAnimState==(int)(CUnitBase.AnimStates.ANIM_ATTACK) || (fSearchRange < CharPara.mpParams[this.miUnitID].miEnemySearchRange && this.TekiTargetExists()))
		    {//敵がサーチレンジ内に入っていたら
		    
		        this.mfVV = CharPara.mpParams[this.miUnitID].mfChaseEnemyVV;
		        
			if(TekiTargetExists())
			{
                        // Once the target is under 16 units away, the unit stops and sets off a
                        // blast effect at its own position. It then destroys itself below, whether
                        // or not the blast reached the target.
                        if(fSearchRange < 16 && this.mpLockTekiRef.miExistsFlag == 1)
		        {
			    this.mfVV = 0.0f;
			    
			    CUnitEffect pTmpEffect;
			    
			    pTmpEffect = new CUnitEffect((int)(298),10);
			    pTmpEffect.miExistsFlag = 1;
			    pTmpEffect.miUnitKind = (int)(EUnitKind.UK_EFFECT);
			    pTmpEffect.miUnitKind2 = (int)(298);
			    pTmpEffect.mfSize = 0.2f;
			    pTmpEffect.miAliveCount = 0;
			    pTmpEffect.mfPosX = this.mfPosX;
			    pTmpEffect.mfPosY = this.mfPosY;
			    pTmpEffect.mfQArcTan_Radians = 0.0f;
			    pTmpEffect.mfVelX = 0.0f;
			    pTmpEffect.mfVelY = 0.0f;
			    pTmpEffect.mfQVArcTan_Radians = 0.0f;
			    CUtil.mpEffectListRef.Add(pTmpEffect);
			    
			    // Squared distance to the target. Damage applies only below 50 * 50 = 2500, so a
			    // target 40 units away, at 1600, is hit and one 60 away, at 3600, is not.
			    fTmp = (this.mpLockTekiRef.mfPosX - this.mfPosX)*(this.mpLockTekiRef.mfPosX - this.mfPosX) 
				 + (this.mpLockTekiRef.mfPosY - this.mfPosY)*(this.mpLockTekiRef.mfPosY - this.mfPosY);
			    if(fTmp < 50.0f * 50.0f)
			    {

				 Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.bom17_b_sWAV, 1.0f, true);
				this.mpLockTekiRef.mfPower -= CharPara.mpParams[this.miUnitID].miAtkPow_Ground;
				this.mpLockTekiRef.miTakingDamagedFlag = 1;
	                        this.mpLockTekiRef.miTakingDamagedCount = 0;
                                
				 Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
				int ii;
				for(ii=0;ii<6;ii++)
				{
				    pTmpEffect = new CUnitEffect((int)(291),1);
				    pTmpEffect.miExistsFlag = 1;
				    pTmpEffect.miUnitKind = (int)(EUnitKind.UK_EFFECT);
				    pTmpEffect.miUnitKind2 = (int)(291);
				    pTmpEffect.mfSize = 1.0f;
				    pTmpEffect.miAliveCount = 0;
				    pTmpEffect.mfPosX = this.mpLockTekiRef.mfPosX;
				    pTmpEffect.mfPosY = this.mpLockTekiRef.mfPosY;
				    pTmpEffect.mfQArcTan_Radians = 0.0f;
				    // Six particles get random velocities: X from (Rand%100 - 50)/20, about -2.5
				    // to 2.45; Y always zero or upward as -(Rand%100)/20. This assumes CUtil.Rand
				    // is non-negative.
				    pTmpEffect.mfVelX = (float)(((CUtil.Rand%100) - 50)/20.0f);
				    pTmpEffect.mfVelY = -(float)((CUtil.Rand%100))/20.0f;
				    pTmpEffect.mfQVArcTan_Radians = (float)(((CUtil.Rand%50) - 20)/20.0f);
				    CUtil.mpEffectListRef.Add(pTmpEffect);
				    
				}
			    }
                        
                            // The unit is removed after the blast on every path through this
                            // branch, and the return keeps movement from running on it.
                            this.miExistsFlag = 0;
                            this.Destroy();//ひどいでしょ
	                    CUtil.mpTenRedListRef.Remove(this);
                            return;
			}//end if "katteni more"
		    }//end if "teki mittakara chikazuku"
		    }
		    else
		    {//個々の部分はまよいたいむ（歩き回る）
			
                        // Wandering picks a new destination when it is within 32 units (squared
                        // 1024), on a random 1-in-500 roll of RandInterp, or when the unit has
                        // left the box from -20 to 820 in X and -20 to 570 in Y.
                        fTmp = (this.mfPosX - this.mfDestX)*(this.mfPosX - this.mfDestX) + (this.mfPosY - this.mfDestY)*(this.mfPosY - this.mfDestY);
                        if( fTmp < 32.0f*32.0f || CUtil.RandInterp(500)==0
                            || mfPosX < -20.0f || mfPosX > 820.0f
                            || mfPosY < - 20.0f || mfPosY > 570.0f)
                        {
                            // Each new destination is offset by Rand % 300 - 150 per axis. For
                            // example, a remainder of 40 moves it 110 units left of the current
                            // position.
                            this.mfDestX = this.mfPosX + CUtil.Rand % (150 *2) - 150;
                            this.mfDestY = this.mfPosY + CUtil.Rand % (150 *2) - 150;
                        }
                        
		        // Both the move heading and the facing angle point at the destination; the friend
		        // check below may turn only the move heading.
		        this.mfQHArcTan_Radians = this.mfQArcTan_Radians = 
                          (float) Math.Atan2((this.mfDestY - this.mfPosY),(this.mfDestX - this.mfPosX));
			  
                        this.mfVV = CharPara.mpParams[this.miUnitID].mfRandomWalkVV;
		    }//end else "tekimoitenakysateru"
		    
		    
		    if(this.FriendTargetExists())
		    {
			fTmp = (this.mfPosX - this.mpLockFriendRef.mfPosX) * (this.mfPosX - this.mpLockFriendRef.mfPosX)
				 + (this.mfPosY - this.mpLockFriendRef.mfPosY) * (this.mfPosY - this.mpLockFriendRef.mfPosY);
			
			// When a friend is closer than 16 units (squared 256), for 8 of every 50 alive counts
			// the move heading is turned to point away from the friend, adding 3.14 to the
			// bearing. The facing angle is not changed, so the sprite keeps facing its destination
			// while it steps aside.
			if(fTmp < 16.0f*16.0f && this.miAliveCount %50 < 8)
			{//ねむいし、９だとぶつかりそうにおもった
			    this.mfQArcTan_Radians = (float)Math.Atan2(this.mpLockFriendRef.mfPosY - this.mfPosY,this.mpLockFriendRef.mfPosX - this.mfPosX) + 3.14f;
			}
		    }
	        }//end else "hunger"
	    }//end if "GENYOU"
	    // Hungry state. It is checked after the roaming block, so a unit that just switched to
	    // hunger in this tick starts looking for food in the same tick.
	    if(this.miUnitState == (int)(UnitStates.BAKU))
	    {
		this.IncrementUnitStateCount(fTimeInterp);
		// Leaving hunger resets both the behaviour phase and the animation table to walking
		// up-left, so the next hungry spell starts from the walk phase.
		if(this.mfPower > CharPara.mpParams[this.miUnitID].miHungerEndLimit)
	        {//おなかがいっぱいになったら
	        
		    this.miUnitState = (int)(UnitStates.GENYOU);
		    this.ResetUnitStateCount();
		    
		    this.miAnimState = (int)(AnimStates.ANIM_WALK_UL);
		    this.ResetAnimStateCount();
		    this.miEnumState = (int)AnimStates.ANIM_WALK_UL;
		    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
		}
		else
		{//ごはんをたべましょう
		    if(this.FoodTargetExists())
		    {//targetがいたら
		    	// The unit heads straight for the locked food and uses the food-chase speed.
		    	this.mfQHArcTan_Radians = this.mfQArcTan_Radians =
				(float) Math.Atan2((this.mpLockFoodRef.mfPosY - this.mfPosY),(this.mpLockFoodRef.mfPosX - this.mfPosX));
		    
		     	this.mfVV = CharPara.mpParams[this.miUnitID].mfChaseFoodVV;
		     	
			float fDisSqd;
		        fDisSqd = (this.mfPosX - this.mpLockFoodRef.mfPosX)*(this.mfPosX - this.mpLockFoodRef.mfPosX)
		                  + (this.mfPosY - this.mpLockFoodRef.mfPosY)*(this.mfPosY - this.mpLockFoodRef.mfPosY);
			
			if(this.FriendTargetExists())
			{
			    fTmp = (this.mfPosX - this.mpLockFriendRef.mfPosX) * (this.mfPosX - this.mpLockFriendRef.mfPosX)
				     + (this.mfPosY - this.mpLockFriendRef.mfPosY) * (this.mfPosY - this.mpLockFriendRef.mfPosY);
			
			    if(fTmp < 16.0f*16.0f && this.miAliveCount %50 < 8)
			    {//ねむいし、９だとぶつかりそうにおもった
				this.mfQArcTan_Radians = (float)Math.Atan2(this.mpLockFriendRef.mfPosY - this.mfPosY,this.mpLockFriendRef.mfPosX - this.mfPosX) + 3.14f;
			    }
			}
		     	
		     	// Inside eating distance the unit stops. One of the four food kinds listed below
		     	// starts the eat phase, and any other locked target starts the attack phase.
		     	// Either phase can begin only from the walk phase, so a meal or attack in progress
		     	// is not restarted.
		     	if(fDisSqd < CharPara.mpParams[this.miUnitID].miEatDistance_Squared && this.FoodTargetExists()==true)
		     	{
			    this.mfVV = 0.0f;
			    if(this.mpLockFoodRef.miUnitKind == (int)EUnitKind.UK_KAITARYOU || this.mpLockFoodRef.miUnitKind == (int)EUnitKind.UK_NUKARYOU  || this.mpLockFoodRef.miUnitKind == (int)EUnitKind.UK_WARARYOU  || this.mpLockFoodRef.miUnitKind == (int)EUnitKind.UK_SUNARYOU)
			    {
				if(this.miAnimState==(int)(AnimStates.ANIM_WALK_UL))
		        	{
		            	    this.miAnimState = (int)(CUnitBase.AnimStates.ANIM_EAT);		            		
				    this.ResetAnimStateCount();
		                    this.miEnumState = (int)AnimStates.ANIM_EAT_UL;
		                    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
		            	}
			    }
		            else
		            if(fDisSqd < CharPara.mpParams[this.miUnitID].miEatDistance_Squared
				   && this.miAnimState==(int)(AnimStates.ANIM_WALK_UL))
				{//テキでたべられるもの
		            	    this.miAnimState = (int)(CUnitBase.AnimStates.ANIM_ATTACK);		            		
				    this.ResetAnimStateCount();
		                    this.miEnumState = (int)AnimStates.ANIM_ATTACK_UL;
		                    this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
		            	}
			}
		        
		        // The eat phase finishes once the phase counter reaches miEatSpeed. The unit goes
		        // back to walking, and the meal counts only if it is still within eating distance.
		        if(this.miAnimState==(int)(CUnitBase.AnimStates.ANIM_EAT) && this.miAnimState_Count >= CharPara.mpParams[this.miUnitID].miEatSpeed)
		        {//たべる場面
		            this.miAnimState = (int)(AnimStates.ANIM_WALK_UL);
		            
		            this.miEnumState = (int)AnimStates.ANIM_WALK_UL;
		            this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
		            
		            
		            this.mfVV = 0.0f;
		            if(fDisSqd < CharPara.mpParams[this.miUnitID].miEatDistance_Squared)
		            {//ほんとうにたべるんかい
	                        // A meal heals miEatHealAmt, capped at mfPowerMax, and shrinks the
	                        // food by 0.1. Food of size 0.3 therefore lasts three meals, and the
	                        // third takes it to about 0 or below.
	                        this.mfPower += CharPara.mpParams[this.miUnitID].miEatHealAmt;
	                        this.mpLockFoodRef.mfSize -= 0.1f;
				this.mpLockFoodRef.miTakingDamagedFlag = 1;
	                        this.mpLockFoodRef.miTakingDamagedCount = 0;
				
				
	                        if(this.mfPower > this.mfPowerMax)
				{
				    this.mfPower = this.mfPowerMax;
				}
				
				
				// Each meal grows the unit by mfSizeIncrement, capped at 1.0.
				this.mfSize += CharPara.mpParams[this.miUnitID].mfSizeIncrement;
				
				if(this.mfSize > 1.0f)
				{
				    this.mfSize = 1.0f;
				}
				
                                
				int ii;
				for(ii=0;ii<3;ii++)
				{
				    CUnitEffect pTmpEffect;
				    pTmpEffect = new CUnitEffect((int)(291),1);
				    pTmpEffect.miExistsFlag = 1;
				    pTmpEffect.miUnitKind = (int)(EUnitKind.UK_EFFECT);
				    pTmpEffect.miUnitKind2 = (int)(291);
				    pTmpEffect.mfSize = 1.0f;
				    pTmpEffect.miAliveCount = 0;
				    pTmpEffect.mfPosX = this.mpLockFoodRef.mfPosX;
				    pTmpEffect.mfPosY = this.mpLockFoodRef.mfPosY;
				    pTmpEffect.mfPosZ = 0.0f;
				    pTmpEffect.mfQArcTan_Radians = 0.0f;
				    pTmpEffect.mfVelX = (float)(((CUtil.Rand%100) - 50)/20.0f);
				    pTmpEffect.mfVelY = -(float)((CUtil.Rand%100))/20.0f;
				    pTmpEffect.mfQVArcTan_Radians = (float)(((CUtil.Rand%50) - 20)/20.0f);
				    CUtil.mpEffectListRef.Add(pTmpEffect);
				    
				}
		            }
			    
		            // Food that has shrunk to 0 or below is flagged gone, taken out of its kind's
		            // list, destroyed and unlocked, so the next hungry tick has to lock new food.
		            if(this.mpLockFoodRef.mfSize <= 0.0f)
		            {
		                this.mpLockFoodRef.miExistsFlag = 0;
    		                CUtil.mpKindListLookup[this.mpLockFoodRef.miUnitKind].Remove(this.mpLockFoodRef);
                                this.mpLockFoodRef.Destroy();
                                this.mpLockFoodRef = null;
                                this.miLockFoodID = 1501;
		            }
		        }//end ごはんをたべる場面
		        
		        // The attack phase finishes after miAtkTime_Ground counts. It damages the locked
		        // target's power rather than its size and does not heal this unit.
		        if(this.miAnimState==(int)(CUnitBase.AnimStates.ANIM_ATTACK) && this.miAnimState_Count >= CharPara.mpParams[this.miUnitID].miAtkTime_Ground)
		        {//teki wo kougeki
		            this.miAnimState = (int)(AnimStates.ANIM_WALK_UL);
		            
		            this.miEnumState = (int)AnimStates.ANIM_WALK_UL;
		            this.mpAnimState.ChangeAnimation(pAnimTables[miEnumState]);
		            
		            
		            this.mfVV = 0.0f;
	                    // The target is marked as hurt with its hurt counter reset to 0.
	                    this.mpLockFoodRef.mfPower -= CharPara.mpParams[this.miUnitID].miAtkPow_Ground;
			    this.mpLockFoodRef.miTakingDamagedFlag = 1;
	                    this.mpLockFoodRef.miTakingDamagedCount = 0;
			    
			     Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.hit40_b_sWAV, 1.0f, true);
			    
	                    if(this.mfPower > this.mfPowerMax)
			    {
				this.mfPower = this.mfPowerMax;
			    }
			    
                            
			    int ii;
				for(ii=0;ii<3;ii++)
				{
				    CUnitEffect pTmpEffect;
				    pTmpEffect = new CUnitEffect((int)(291),1);
				    pTmpEffect.miExistsFlag = 1;
				    pTmpEffect.miUnitKind = (int)(EUnitKind.UK_EFFECT);
				    pTmpEffect.miUnitKind2 = (int)(291);
				    pTmpEffect.mfSize = 1.0f;
				    pTmpEffect.miAliveCount = 0;
				    pTmpEffect.mfPosX = this.mpLockFoodRef.mfPosX;
				    pTmpEffect.mfPosY = this.mpLockFoodRef.mfPosY;
				    pTmpEffect.mfPosZ = 0.0f;
				    pTmpEffect.mfQArcTan_Radians = 0.0f;
				    pTmpEffect.mfVelX = (float)(((CUtil.Rand%100) - 50)/20.0f);
				    pTmpEffect.mfVelY = -(float)((CUtil.Rand%100))/20.0f;
				    pTmpEffect.mfQVArcTan_Radians = (float)(((CUtil.Rand%50) - 20)/20.0f);
				    CUtil.mpEffectListRef.Add(pTmpEffect);
				    
				}
		        }//end if "アタックタイム"
		        
		        
		    }//end if "food wo mitakara tabemono ni kougeki"
		    else
		    {//targetsarehe
	                // With no food locked, the hungry unit wanders by the same destination rules
	                // as the roaming state, including the step aside from a nearby friend.
	                fTmp = (this.mfPosX - this.mfDestX)*(this.mfPosX - this.mfDestX) + (this.mfPosY - this.mfDestY)*(this.mfPosY - this.mfDestY);
                        if( fTmp < 32.0f*32.0f || CUtil.RandInterp(500)==0
                            || mfPosX < -20.0f || mfPosX > 820.0f
                            || mfPosY < - 20.0f || mfPosY > 570.0f)
                        {
                            this.mfDestX = this.mfPosX + CUtil.Rand % (150 *2) - 150;
                            this.mfDestY = this.mfPosY + CUtil.Rand % (150 *2) - 150;
                        }
                        
		        this.mfQHArcTan_Radians = this.mfQArcTan_Radians = 
                          (float) Math.Atan2((this.mfDestY - this.mfPosY),(this.mfDestX - this.mfPosX));
			  
                        this.mfVV = CharPara.mpParams[this.miUnitID].mfRandomWalkVV;
		        
		        if(this.FriendTargetExists())
			{
			    fTmp = (this.mfPosX - this.mpLockFriendRef.mfPosX) * (this.mfPosX - this.mpLockFriendRef.mfPosX)
				     + (this.mfPosY - this.mpLockFriendRef.mfPosY) * (this.mfPosY - this.mpLockFriendRef.mfPosY);
			
			    if(fTmp < 16.0f*16.0f && this.miAliveCount %50 < 8)
			    {//ねむいし、９だとぶつかりそうにおもった
				this.mfQArcTan_Radians = (float)Math.Atan2(this.mpLockFriendRef.mfPosY - this.mfPosY,this.mpLockFriendRef.mfPosX - this.mfPosX) + 3.14f;
			    }
			}
		    }
		}//end ELSE "おなかがへってる"
	    }//end if "BAKU"
	    
            // Egg laying is possible only after 1000 alive counts, when the RandInterp roll
            // returns 0 and power is above miBirthLimit; it costs miBirthDamage power.
            if(this.miAliveCount > 1000  && CUtil.RandInterp(CharPara.mpParams[this.miUnitID].miBirthChance)==0)
	    {
              if(this.mfPower > CharPara.mpParams[this.miUnitID].miBirthLimit)
              {
		Pyg_SoundManager.mpInstance.PlaySound(CSoundEffects.puu41_sWAV, 1.0f, true);
                this.mfPower -= CharPara.mpParams[this.miUnitID].miBirthDamage;
		
                CUnitEgg eggTmp = new CUnitEgg(this.miUnitID,0.0f,0.0f);
                eggTmp.miExistsFlag = 1;
                eggTmp.miUnitKind = (int)(EUnitKind.UK_EGG);
                eggTmp.miUnitKind2 = (int)(CharPara.mpParams[this.miUnitID].miKindOfEgg);
                
                // The egg lands within miBirthFar of the parent on each axis. With miBirthFar 20,
                // Rand % 40 - 20 gives an offset from -20 to 19.
                eggTmp.mfPosX = this.mfPosX + (CUtil.Rand % (CharPara.mpParams[this.miUnitID].miBirthFar * 2)) - CharPara.mpParams[this.miUnitID].miBirthFar;
                eggTmp.mfPosY = this.mfPosY + (CUtil.Rand % (CharPara.mpParams[this.miUnitID].miBirthFar * 2)) - CharPara.mpParams[this.miUnitID].miBirthFar;
                
                
                // The egg's sprites are looked up through its own miUnitID, and its size is copied
                // from the parent.
                eggTmp.mpRefSprite[0] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[eggTmp.miUnitID].msSpriteName1);
                eggTmp.mpRefSprite[1] = Pyg_Graphics.SpriteMgr.GetTileSprite(CharPara.mpParams[eggTmp.miUnitID].msSpriteName2);
                eggTmp.miDestWidth = this.miDestWidth;
		eggTmp.miDestHeight = this.miDestHeight;
		
                eggTmp.mpAnimState.ChangeAnimation(pAnimTables[(int)(AnimStates.ANIM_TAMAGO)]);
                
                CUtil.mpTamagoListRef.Add(eggTmp);
              }
            }
	    
	    
            // Lifts negative atan2 results by 6.28, so a heading of -1.57 becomes 4.71. The
            // direction index and death facing then work with non-negative angles.
            if(this.mfQArcTan_Radians < 0.0f)
            {
                this.mfQArcTan_Radians += 6.28f;
            }
            if(this.mfQHArcTan_Radians < 0.0f)
            {
                this.mfQHArcTan_Radians += 6.28f;
            }
            
	    
            // Moves the unit along its heading by speed times the tick's time step. With mfVV 2
            // and fTimeInterp 0.5 it moves 1 unit.
            this.mfPosX += (float)Math.Cos(this.mfQArcTan_Radians) * this.mfVV
			* fTimeInterp;
            this.mfPosY += (float)Math.Sin(this.mfQArcTan_Radians) * this.mfVV
			* fTimeInterp;

            int iDirIndex;
	    // Adds a 0 to 3 facing offset to the current action's up-left value. For example, the walk
	    // base 0 with a facing of 0 rad gives index 2, the down-right walk table.
	    iDirIndex = ((int)(this.mfQHArcTan_Radians * 0.636942f) + 2) % 4;
                this.mpAnimState.SwitchAnimation(pAnimTables[this.miEnumState + iDirIndex]);
            
            // mfAni keeps a running total of speed.
            this.mfAni += this.mfVV;
            
            // The bounds check and shared update run after the position change, so they see this
            // tick's movement.
            this.WanderBoundsCheck();
            
            this.UpdateCommon(fTimeInterp);
            
            this.CullQuad();
	}//関数結び
	
    /// <summary>
    /// Advances the current animation each tick. Tables flagged in mirgAnimHacks advance by mfVV *
    /// fTimeInterp, so a unit at speed 0.5 plays half as fast and one stopped to eat or attack is
    /// frozen on its frame.
    /// </summary>
    public override void UpdateAnimation(float fTimeInterp)
        {
            
            // An enum state of -1 has no table entry, so it advances by time alone without
            // touching mirgAnimHacks.
            if (this.miEnumState == -1)
            {//シンダリハダカダリ
                    this.mpAnimState.Update(fTimeInterp);
                return;
            }
            // The death and egg tables are never flagged, so they always advance by time alone.
            if (CUnitTenRed.mirgAnimHacks[this.miEnumState] == 0)
            {
                this.mpAnimState.Update(fTimeInterp);
            }
            else
            {
                this.mpAnimState.Update(this.mfVV * fTimeInterp);
            }
        }
	
	
	
    }//end CUnitTenRed
}//end psm_dorrevex
