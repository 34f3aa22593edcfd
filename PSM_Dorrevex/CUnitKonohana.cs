namespace PSM_Dorrevex
{
	// コノハナ：ハナとは異なる生物だが、育ち方・枯れ方・タネの落とし方はハナと同じ（シートもハナと同じ並び）
	public class CUnitKonohana : CUnitHana
	{
		public CUnitKonohana(int unitID, float posx, float posy) : base(unitID, posx, posy)
		{
			miUnitKind = CDefines.KONOHANA;
		}
	}
}
