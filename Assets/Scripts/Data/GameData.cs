/*
 * Plain record of a string, an int and a key.
 */
namespace Data
{
	public class GameData
	{
		public string dataString;
		public int dataInt;
		public string key;
	}
}
