/// <summary>
/// The pack being played: a bought pack (packs2) while onPlayPurchasePack, else a regular one
/// (packs), at Director.selectPackIdx.
/// </summary>
public static class PackageSceneHandler
{
	public static bool onPlayPurchasePack = false;

	public static Data.Pack2 GetCurrentPack
	{
		get
		{
			Data.Root root = DataContainer<Data.Root>.Data;
			return onPlayPurchasePack ? root.packs2[Director.selectPackIdx] : root.packs[Director.selectPackIdx];
		}
	}
}
