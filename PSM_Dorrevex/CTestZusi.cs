/*
 * Monster type whose constructor, per-frame Update and static Init are all empty.
 */
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

namespace PSM_Dorrevex
{
    public class CTestZusi : CTestEntity
    {
        public CTestZusi()
        {
        }

        public override void Update(float fTime)
        {
        }

        public static void Init()
        {
        }
    }
}
