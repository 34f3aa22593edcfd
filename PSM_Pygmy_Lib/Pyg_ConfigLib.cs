using Sce.PlayStation.Core;


namespace PSM_Pygmy_Lib
{
    //this static class simply holds a collection of global tweakable settings for the library which won't change per-exe,
    //but which we've decided should be publically exposed.
    public class Pyg_ConfigLib
    {
        //verified working on Psm.
        public static bool mbMultiThreading = true;

        /// <summary>
        /// Static and writable, so a change applies library-wide.
        /// </summary>
        public static int miNumDataBuffers = 2;
    }
}
