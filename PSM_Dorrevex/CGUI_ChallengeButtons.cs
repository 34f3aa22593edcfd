/*
 * Button that also carries a challenge number, -1 until assigned.
 */
using PSM_Pygmy_Lib;
using Sce.PlayStation.Core;

namespace PSM_Dorrevex
{
	public class CGUI_ChallengeButtons : CGUI_Button
	{
		public int miChallengeNumber = -1;
		
		public CGUI_ChallengeButtons ()
		{
			
		}
	}
}
