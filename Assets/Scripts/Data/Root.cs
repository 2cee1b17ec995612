/*
 * Top of the level data: game data, regular and bought packs.
 */
namespace Data
{
	public class Root
	{
		public GameData gameData;
		public Pack2[] packs;
		public Pack2[] packs2;
	}
}
