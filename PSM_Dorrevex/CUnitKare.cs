namespace PSM_Dorrevex
{
	// 枯れた植物：死体と同じく、しばらくすると養分を落として消える
	public class CUnitKare : CUnitShitai
	{
		/// <summary>
		/// miUnitKind2 ends up holding the parent's kind from before it withered.
		/// </summary>
		public CUnitKare(CUnitBase pParent) : base(pParent)
		{
			// Hana and NGK have already turned themselves into kind 50 and keep their own kind in miUnitKind2
			miUnitKind2 = (pParent.miUnitKind == CDefines.KARE) ? pParent.miUnitKind2 : pParent.miUnitKind;
			miUnitKind = CDefines.KARE;
		}
	}
}
