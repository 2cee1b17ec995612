using UnityEngine;

namespace Data
{
	public class Pack2
	{
		public int packIdx;
		public string name;
		public Level2[] levels;
		public string iapName;
		public string displayName;
		public int difficulty;
		public int requireCoin;
		public string key;

		/// <summary>
		/// The player's progress in this pack, kept in PlayerPrefs under the pack's key. Not part of
		/// the level file.
		/// </summary>
		public class Record
		{
			public int clearCount;
		}

		private Record _record;

		/// <summary>
		/// Read from PlayerPrefs on first use; changes are kept only after SaveContext.
		/// </summary>
		public Record record
		{
			get
			{
				if (_record == null)
				{
					_record = new Record();
					_record.clearCount = PlayerPrefs.GetInt(key, 0);
				}
				return _record;
			}
		}

		public void SaveContext()
		{
			PlayerPrefs.SetInt(key, record.clearCount);
			PlayerPrefs.Save();
		}
	}
}
