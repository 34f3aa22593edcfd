/*
 * Holds one public static integer per music track, each starting at -1 and writable by any code.
 */
namespace PSM_Dorrevex
{
  public class CMusicIDs
  {
    public static int title_menu = -1;
    public static int campain1 = -1;
    public static int campain2 = -1;
    public static int campain3 = -1;
    public static int chall_battle = -1;
    public static int chall_finish = -1;
    public static int chall_grow_start = -1;
    public static int chall_grow_up = -1;
    public static int sakamoto_kyoujuu_1 = -1;
  }
}
