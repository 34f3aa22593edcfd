/*
 * Groups conditions into one mission event and runs its handler when every condition holds at the
 * moment CheckAndFire() is called. Conditions are tested in registration order, and testing stops
 * at the first one that fails, so later conditions are not evaluated on that call.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using PSM_Pygmy_Lib;
namespace PSM_Dorrevex
{
    // CMissionEvent class body
    public class CMissionEvent
    {
        private List<CEventCondition> mpListConditions;
        /// <summary>
        /// Only one handler is kept; registering another replaces it, and a null handler is
        /// ignored.
        /// </summary>
        private MissionEvent_Handler mpdelHandler;
        public CMissionEvent()
        {
            mpListConditions = new List<CEventCondition>();
        }
        public void RegisterCondition(CEventCondition pCondition)
        {
            if (pCondition != null)
                mpListConditions.Add(pCondition);
        }
        public void RegisterEventHandler(MissionEvent_Handler pdelHandler)
        {
            if (pdelHandler != null)
                mpdelHandler = pdelHandler;
        }
        public void CheckAndFire()
        {
            bool bPassed = true;
            foreach (CEventCondition pCondition in mpListConditions)
            {
                bPassed = pCondition.CheckCondition();
                if (!bPassed)
                    break;
            }
            // With no conditions registered, bPassed stays true and the handler fires on every
            // call; it receives the whole condition list.
            if (bPassed && mpdelHandler != null)
                mpdelHandler(mpListConditions);
        }
    }
}
