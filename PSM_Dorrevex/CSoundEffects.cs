/*
 * Holds one public static integer per sound effect, each starting at -1, plus one float. None are
 * readonly, so every reader sees whatever value was last written.
 */
namespace PSM_Dorrevex
{
  public class CSoundEffects
  {
    /// <summary>
    /// A float, unlike the integer fields below; because it is shared and writable, changing it
    /// affects every caller that reads it.
    /// </summary>
    public static float DESELECT_PITCH_CHANGE = 0.6f;
    /// <summary>
    /// Each field keeps -1 until assigned elsewhere. The class has no methods of its own to load or
    /// look up sounds.
    /// </summary>
    public static int beep11_sWAV = -1;
    public static int beep12_sWAV = -1;
    public static int bom16_sWAV = -1;
    public static int bom17_b_sWAV = -1;
    public static int bom29_sWAV = -1;
    public static int bosu15_sWAV = -1;
    public static int cursor11_sWAV = -1;
    public static int eat02ex_sWAV = -1;
    public static int gun006ex_sWAV = -1;
    public static int gun006ex_a_sWAV = -1;
    public static int hit09_sWAV = -1;
    public static int hit27_sWAV = -1;
    public static int hit40_b_sWAV = -1;
    public static int hit44_sWAV = -1;
    public static int hit58_c_sWAV = -1;
    public static int hit61_b_sWAV = -1;
    public static int insect02_sWAV = -1;
    public static int insect04_sWAV = -1;
    public static int insect05_sWAV = -1;
    public static int kachi03_sWAV = -1;
    public static int kachi10_sWAV = -1;
    public static int kachi15_sWAV = -1;
    public static int puu41_sWAV = -1;
    public static int puu76_sWAV = -1;
    public static int pyoro16_sWAV = -1;
    public static int saku04_sWAV = -1;
    public static int tm2_gun001ex_sWAV = -1;
    public static int tm2_laser002_sWAV = -1;
    public static int tm2_slash002_sWAV = -1;
    public static int clear_sWAV = -1;
    public static int gameover_sWAV = -1;
  }
}
